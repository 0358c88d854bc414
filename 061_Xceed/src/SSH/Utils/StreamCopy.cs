using System;
using System.IO;

namespace Xceed.SSH.Utils
{
  /// <summary>
  /// Copies in chunks through one buffer, reading no more than what is left of size: size 20000
  /// with an 8192-byte buffer reads 8192, 8192, then 3616.
  /// </summary>
  public class StreamCopy
  {
    #region delegates

    /// <summary>
    /// Receives the byte count of one batch, not a running total.
    /// </summary>
    public delegate void OnBytesWritten( Int64 bytesWritten );

    #endregion

    #region public sync methods

    /// <summary>
    /// Copy a stream to another; Allocate a buffer of 8KB and use it to read
    /// from one stream and write to 
    /// </summary>
    /// <param name="source">Stream that will be read from</param>
    /// <param name="dest">Stream to be written to</param>
    /// <returns>Number of bytes transfered</returns>
    public static Int64 Copy( Stream source, Stream dest )
    {
      return Copy( source, dest, -1, 8192, null );
    }

    /// <summary>
    /// Copy a stream to another; Allocate a buffer of 8KB and use it to read
    /// from one stream and write to 
    /// </summary>
    /// <param name="source">Stream that will be read from</param>
    /// <param name="dest">Stream to be written to</param>
    /// <param name="size">Number of bytes to copy; if set to zero, consider it invalid agrument exception; 
    /// if set to -1 (no argument specified), it will transfer till end of stream.</param>
    /// <returns>Number of bytes transfered</returns>
    public static Int64 Copy( Stream source, Stream dest, Int64 size )
    {
      return Copy( source, dest, size, 8192, null );
    }

    /// <summary>
    /// Copy a stream to another; Allocate a buffer of 8KB and use it to read
    /// from one stream and write to 
    /// </summary>
    /// <param name="source">Stream that will be read from</param>
    /// <param name="dest">Stream to be written to</param>
    /// <param name="size">Number of bytes to copy; if set to zero, consider it as an invalid argument; 
    /// if set to -1 (no argument specified), it will transfer till end of stream.</param>
    /// <param name="bufferSize">like the nae says, the size of the buffer</param>
    /// <returns>Number of bytes transfered</returns>
    public static Int64 Copy( Stream source, Stream dest, Int64 size, Int32 bufferSize )
    {
      return Copy( source, dest, size, bufferSize, null );
    }

    /// <summary>
    /// Copy a stream to another; Allocate a buffer of 8KB and use it to read
    /// from one stream and write to 
    /// </summary>
    /// <param name="source">Stream that will be read from</param>
    /// <param name="dest">Stream to be written to</param>
    /// <param name="size">Number of bytes to copy; if set to zero, consider it invalid agrument exception; 
    /// if set to -1 (no argument specified), it will transfer till end of stream.</param>
    /// <param name="onBytesWritten">if not null, this method will be called after eash batch os bytes are written</param>
    /// <returns>Number of bytes transfered</returns>
    public static Int64 Copy( Stream source, Stream dest, Int64 size, OnBytesWritten onBytesWritten )
    {
      return Copy( source, dest, size, 8192, onBytesWritten );
    }

    /// <summary>
    /// Copy a stream to another;
    /// </summary>
    /// <param name="source">Stream that will be read from</param>
    /// <param name="dest">Stream to be written to</param>
    /// <param name="size">Number of bytes to copy; if set to zero, consider it invalid agrument exception; 
    /// if set to -1 (no argument specified), it will transfer till end of stream.</param>
    /// <param name="bufferSize">like the nae says, the size of the buffer</param>
    /// <param name="onBytesWritten">if not null, this method will be called after eash batch os bytes are written</param>
    /// <returns>Number of bytes transfered</returns>
    public static Int64 Copy( Stream source, Stream dest, Int64 size, Int32 bufferSize, OnBytesWritten onBytesWritten )
    {
      if( source == null )
        throw new ArgumentNullException( "source" );
      if( dest == null )
        throw new ArgumentNullException( "dest" );
      // Zero is rejected rather than treated as a no-op; any value below -1 is refused as well.
      if( size < -1 || size == 0 )
        throw new ArgumentOutOfRangeException( "size", "The size can be -1 for up to end-of-stream copy, or a value greater than 0." );

      Byte[] buffer = new Byte[ bufferSize ];
      Int64 totalRead = 0;

      // With -1 the loop ends only when a read returns 0 and size is set to the count copied.
      while( size == -1 || totalRead < size )
      {
        Int32 toRead = buffer.Length;

        // The remaining count is smaller than buffer.Length here, so the cast to int cannot lose
        // value.
        if( ( size != -1 ) && ( toRead > ( size - totalRead ) ) )
          toRead = ( int )( size - totalRead );

        // Read may return fewer bytes than asked; the loop simply asks again for the rest.
        Int32 read = source.Read( buffer, 0, toRead );
        if( read == 0 )
        {
          // An empty source with -1 returns 0; with a positive size, a short source throws
          // EndOfStreamException after the bytes read so far are already written.
          if( size == -1 )
            size = totalRead;
          else
            throw new EndOfStreamException( "Premature end of stream reached." );
        }
        else
        {
          dest.Write( buffer, 0, read );
          if( onBytesWritten != null )
            onBytesWritten( read );
          totalRead += read;
        }
      }

      // Equals the total bytes written: the requested size, or the count reached at end of stream.
      return size;
    }

    #endregion
  }
}
