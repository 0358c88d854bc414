using System;
using System.IO;
using System.IO.Compression;
using Xceed.Utils.Exceptions;

namespace Xceed.Compression
{
  internal class FrameworkDeflateStreamCompressor : Compressor
  {
    private const int TargetCompressedBufferSize = 4096;

    /// <summary>
    /// The level is not given to the framework stream because the two scales differ, so output is
    /// the same at every level.
    /// </summary>
    public FrameworkDeflateStreamCompressor( int compressionLevel )
    {
      this.m_outputStream = new MemoryStream( 8192 );

      try
      {
        //Not passing the compression level value to the framework DeflateStream because it uses 0 as the Normal level,
        //while the legacy code uses 6 as the Normal level

        this.m_deflateStream = new DeflateStream( this.m_outputStream, CompressionMode.Compress, true );
      }
      catch( Exception e )
      {
        if( Xceed.Utils.Exceptions.ExceptionFilter.IsPublicException( e ) )
          throw;

        throw new CompressionInternalException( e );
      }
    }

    public override int Compress( byte[] buffer, int offset, int count, bool endOfData, out byte[] compressed )
    {
      if( buffer == null )
        throw new ArgumentNullException( "buffer", "The buffer parameter cannot be null." );

      if( offset < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset parameter must be zero." );

      if( count < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter cannot be less than zero." );

      if( count > ( buffer.Length - offset ) )
        Xceed.Utils.Exceptions.ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter exceeds the buffer's remaining length after offset." );

      int compressed_size = 0;

      compressed = null;

      try
      {
        if( count > 0 )
          this.m_deflateStream.Write( buffer, offset, count );

        // Set flushLevel to 0 if the inner DeflateStream is finished or the count is 0.
        int flushLevel;

        // A flush level of 0 hands out whatever is buffered; otherwise output waits until 4096
        // bytes have built up.
        if( endOfData || ( count == 0 ) )
        {
          flushLevel = 0;

          if( endOfData )
          {
            // Closing writes the final deflate block; after this the compressor cannot be used
            // again.
            this.m_deflateStream.Close();
            this.m_deflateStream = null;
          }
          else
          {
            this.m_deflateStream.Flush();
          }
        }
        else
        {
          // Only return compressed data once at least 4096 bytes are available.
          flushLevel = TargetCompressedBufferSize;
        }

        if( this.m_outputStream.Length >= flushLevel )
        {
          // Do not use this.m_outputStream.ToArray() because it "clones"
          // the internal buffer before returning it.
          compressed = this.m_outputStream.GetBuffer();
          long size = this.m_outputStream.Length;

          // Guards the int return value: a buffer larger than int.MaxValue is handed out in parts,
          // and that is refused at the end of data.
          if( size > int.MaxValue )
          {
            if( endOfData )
              throw new CompressionException( "Output stream length is > int.MaxValue and endOfData is true." );

            compressed_size = (int)int.MaxValue;
            this.m_outputStream.SetLength( ( size - int.MaxValue ) );
          }
          else
          {
            compressed_size = (int)size;
            // The returned data is handed out once; start over for the next call.
            this.m_outputStream.SetLength( 0 );
          }
        }
      }
      catch( CompressionException )
      {
        throw;
      }
      catch( Exception e )
      {
        if( Xceed.Utils.Exceptions.ExceptionFilter.IsPublicException( e ) )
          throw;

        throw new CompressionInternalException( e );
      }

      return compressed_size;
    }

    private MemoryStream m_outputStream;
    private DeflateStream m_deflateStream;
  }
}
