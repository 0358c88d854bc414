using System;
using System.IO;

namespace Xceed.Utils.Streams
{
  /// <summary>
  /// Buffered copy of a number of bytes (-1: up to the end of the source), reporting each write.
  /// </summary>
  internal static class StreamCopy
  {
    /// <summary>
    /// Receives the size of the single write just made, not a running total.
    /// </summary>
    public delegate void OnBytesWritten( long bytesWritten );

    public const int DefaultBufferSize = 32768;

    public static long Copy( Stream source, Stream destination, long count )
    {
      return StreamCopy.Copy( source, destination, count, new byte[ DefaultBufferSize ], null );
    }

    public static long Copy( Stream source, Stream destination, long count, int bufferSize, OnBytesWritten bytesWritten )
    {
      // A bufferSize of zero or less falls back to DefaultBufferSize.
      return StreamCopy.Copy( source, destination, count, new byte[ ( bufferSize > 0 ) ? bufferSize : DefaultBufferSize ], bytesWritten );
    }

    /// <summary>
    /// Throws when the source ends before count bytes were copied.
    /// </summary>
    public static long Copy( Stream source, Stream destination, long count, byte[] buffer, OnBytesWritten bytesWritten )
    {
      if( source == null )
        throw new ArgumentNullException( "source" );

      if( destination == null )
        throw new ArgumentNullException( "destination" );

      if( ( buffer == null ) || ( buffer.Length == 0 ) )
        buffer = new byte[ DefaultBufferSize ];

      long copied = 0;

      // A negative count copies until the source ends. A count of 0 reads nothing and returns 0.
      while( ( count < 0 ) || ( copied < count ) )
      {
        int toRead = buffer.Length;

        if( ( count >= 0 ) && ( count - copied < toRead ) )
          toRead = ( int )( count - copied );

        int read = source.Read( buffer, 0, toRead );

        if( read == 0 )
        {
          // Bytes already copied stay in destination when this throws.
          if( count >= 0 )
            throw new EndOfStreamException( "The source stream ended before the expected number of bytes could be copied." );

          break;
        }

        destination.Write( buffer, 0, read );
        copied += read;

        if( bytesWritten != null )
          bytesWritten( read );
      }

      return copied;
    }
  }
}
