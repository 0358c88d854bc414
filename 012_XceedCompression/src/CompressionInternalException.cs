/*
 * Marks unexpected failures inside the compression engine.
 */
using System;

namespace Xceed.Compression
{
  /// <summary>
  /// Inherits from CompressionException and therefore IOException, so catch blocks written for I/O
  /// errors also receive it.
  /// </summary>
  public class CompressionInternalException : CompressionException
  {
    /// <summary>
    /// Used by the two constructors that take no message.
    /// </summary>
    private const string m_defaultMessage = "An unexpected internal failure occurred in the compression engine.";

    public CompressionInternalException()
      : base( m_defaultMessage )
    {
    }

    public CompressionInternalException( Exception inner )
      : base( m_defaultMessage, inner )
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
  }
}
