/*
 * Compresses data incrementally through the framework's DeflateStream. Each Compress call writes
 * its input into a deflate stream that fills an in-memory output buffer, and hands that buffer
 * back only once enough output has piled up, on a flush, or at end of data. The deflate stream and
 * its memory buffer are created lazily on the first call and kept across calls, so successive
 * calls form one compressed stream. After a call passes endOfData, the next call starts a new
 * stream.
 */
using System;
using System.IO;
using System.IO.Compression;
using Xceed.Utils.Exceptions;

namespace Xceed.Compression
{
  internal class FrameworkDeflateStreamCompressor : Compressor, IDisposable
  {
    /// <summary>
    /// A normal call returns nothing until at least this much compressed output is buffered. The
    /// memory stream starts at twice this size, 91750 bytes.
    /// </summary>
    private const int TargetCompressedBufferSize = 45875;

    private int m_compressionLevel;

    private MemoryStream m_outputStream;
    private Stream m_deflateStream;

    public FrameworkDeflateStreamCompressor( int compressionLevel )
    {
      m_compressionLevel = compressionLevel;
    }

    public void Dispose()
    {
      if( m_deflateStream != null )
      {
        m_deflateStream.Close();
        m_deflateStream = null;
      }
    }

    public override Stream CreateCompressorStream( Stream stream )
    {
      System.IO.Compression.CompressionLevel compressionLevel;
      // Maps the integer level to the framework enum: 0 or below gives NoCompression, 1 to 4 gives
      // Fastest, and anything higher gives Optimal. For example, level 6 gives Optimal.
      if( m_compressionLevel <= 0 )
      {
        compressionLevel = System.IO.Compression.CompressionLevel.NoCompression;
      }
      else if( ( m_compressionLevel >= 1 ) && ( m_compressionLevel <= 4 ) )
      {
        compressionLevel = System.IO.Compression.CompressionLevel.Fastest;
      }
      else
      {
        compressionLevel = System.IO.Compression.CompressionLevel.Optimal;
      }

      // leaveOpen is true, so closing the deflate stream at end of data leaves the memory stream
      // open for reading the final output.
      return new DeflateStream( stream, compressionLevel, true );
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
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter exceeds the buffer's remaining length after offset." );

      int compressedCount = 0;

      compressed = null;

      if( m_deflateStream == null )
      {
        m_outputStream = new MemoryStream( 91750 );
        m_deflateStream = this.CreateCompressorStream( m_outputStream );
      }

      try
      {
        if( count > 0 )
        {
          m_deflateStream.Write( buffer, offset, count );
        }

        int minimumBufferLength;
        // At end of data, closing the deflate stream writes its last block into the memory stream,
        // and nulling it makes the next call start fresh. A zero count without endOfData flushes
        // instead, so pending output becomes available; in both cases any buffered amount is
        // returned.
        if( endOfData || count == 0 )
        {
          minimumBufferLength = 0;

          if( endOfData )
          {
            m_deflateStream.Close();
            m_deflateStream = null;
          }
          else
          {
            m_deflateStream.Flush();
          }
        }
        else
        {
          minimumBufferLength = TargetCompressedBufferSize;
        }

        if( m_outputStream.Length >= minimumBufferLength )
        {
          // The returned array is the memory stream's own buffer and may be longer than the data,
          // so only the returned count is valid. Resetting the length lets the next call overwrite
          // it.
          compressed = m_outputStream.GetBuffer();

          long outputLength = m_outputStream.Length;
          if( outputLength > Int32.MaxValue )
          {
            if( endOfData )
              throw new CompressionException( "Output stream length is > int.MaxValue and endOfData is true." );

            compressedCount = Int32.MaxValue;
            m_outputStream.SetLength( outputLength - (long)Int32.MaxValue );
          }
          else
          {
            compressedCount = (int)outputLength;
            m_outputStream.SetLength( 0 );
          }
        }
      }
      catch( CompressionException )
      {
        throw;
      }
      catch( Exception exception )
      {
        if( ExceptionFilter.IsPublicException( exception ) )
          throw;

        throw new CompressionInternalException( exception );
      }

      return compressedCount;
    }
  }
}
