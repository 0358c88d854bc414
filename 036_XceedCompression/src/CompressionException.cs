/*
 * Base exception for compression failures; it derives from IOException, so handlers that catch
 * IOException, including CompressedStream's, receive it unchanged.
 */
using System;

namespace Xceed.Compression
{
  public class CompressionException : System.IO.IOException
  {
    #region Public Constructors

    public CompressionException( string message )
      : base( message )
    {
    }

    public CompressionException( string message, Exception inner )
      : base( message, inner )
    {
    }

    #endregion Public Constructors
  }
}
