/*
 * Defines an exception for unexpected internal failures as a GridException subtype. Its
 * parameterless and inner-only constructors supply a fixed default message.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Xceed.Grid
{
	[Serializable]
	public class GridInternalException : GridException
	{
		private const string DefaultMessage = "An unexpected internal failure occurred in the Xceed Grid control.";

		public GridInternalException() : this( "An unexpected internal failure occurred in the Xceed Grid control." )
		{

		}

		public GridInternalException( string message ) : base( message )
		{

		}

		/// <summary>
		/// Wraps another exception under the default message, keeping the original as
		/// InnerException.
		/// </summary>
		public GridInternalException( Exception inner ) : this( "An unexpected internal failure occurred in the Xceed Grid control.", inner )
		{

		}

		public GridInternalException( string message, Exception inner ) : base( message, inner )
		{

		}

		protected GridInternalException( SerializationInfo info, StreamingContext context ) : base( info, context )
		{

		}
	}
}
