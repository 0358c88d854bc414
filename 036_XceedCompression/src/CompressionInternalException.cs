/*
 * Wraps unexpected internal failures. The parameterless and inner-only constructors use a fixed
 * default message. Being a CompressionException, it is also an IOException, so the IOException
 * handlers in CompressedStream pass it through without wrapping it again.
 */
using System;

namespace Xceed.Compression
{
  public class CompressionInternalException : CompressionException
  {
    #region Constructors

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

    #endregion Constructors

    #region Private Fields

    private const string m_defaultMessage = "An unexpected internal failure occurred in the compression engine.";

    #endregion Private Fields
  }
}
