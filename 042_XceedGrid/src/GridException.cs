/*
 * Defines the grid's exception types: GridException carries a message and an optional inner
 * exception, and GridInternalException, derived from it, falls back to a fixed message when none
 * is given. Both keep the serialization constructor that serializable exceptions need when they
 * are deserialized.
 */
using System;
using System.Runtime.Serialization;

namespace Xceed.Grid
{
  [Serializable]
  public class GridException : ApplicationException
  {
    public GridException( string message ) : base( message )
    {
    }

    public GridException( string message, Exception inner )
      : base( message, inner )
    {
    }
    protected GridException( SerializationInfo info, StreamingContext context )
      : base( info, context )
    {
    }
  }

  [Serializable]
  public class GridInternalException : GridException
  {
    /// <summary>
    /// Used by the parameterless constructor and by the constructor that takes only an inner
    /// exception.
    /// </summary>
    private const string DefaultMessage = "An unexpected internal failure occurred in the Xceed Grid control.";

    public GridInternalException()
      : this( GridInternalException.DefaultMessage )

    {
    }

    public GridInternalException( string message )
      : base( message )
    {
    }

    public GridInternalException( Exception inner )
      : this( GridInternalException.DefaultMessage, inner )
    {
    }

    public GridInternalException( string message, Exception inner )
      : base( message, inner )
    {
    }
    protected GridInternalException( SerializationInfo info, StreamingContext context )
      : base( info, context )
    {
    }
  }
}
