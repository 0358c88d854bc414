using System;

namespace Xceed.Compression
{
  // This class represents the exception that is thrown
  // when an unexpected internal failure occurs that
  // prevents the CompressedStream from continuing its
  // work.
  public class CompressionInternalException : CompressionException
  {
    public CompressionInternalException()
      : base( _defaultMessage )
    {
    }

    public CompressionInternalException( Exception inner )
      : base( _defaultMessage, inner )
    {
    }

    public CompressionInternalException( string message )
      : base( message )
    {
    }

    public CompressionInternalException( string message, Exception inner )
      : base( message, inner )
    {
    }

    /// <summary>
    /// Used by the constructors that take no message.
    /// </summary>
    private const string _defaultMessage = "An unexpected internal failure occurred in the compression engine.";
  }
}
