/*
 * Defines the grid's general exception type on ApplicationException, adding only pass-through
 * constructors, including the protected one runtime serialization uses to rebuild instances.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Xceed.Grid
{
   [Serializable]
   public class GridException : ApplicationException
   {
      public GridException( string message ) : base( message )
      {

      }

      public GridException( string message, Exception inner ): base( message, inner )
      {

      }

      protected GridException( SerializationInfo info, StreamingContext context ) : base( info, context )
      {

      }
   }
}
