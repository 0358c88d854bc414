using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace Xceed.Compression
{
  // Uses the .NET framework's implementation of compressing deflate streams, which is faster.
  internal class FrameworkDeflateStreamCompressor : Compressor
  {
    #region Constructors

    /// <summary>
    /// leaveOpen keeps m_outputStream usable after the DeflateStream is closed at the end of data,
    /// so the final bytes can still be returned. The level argument is not passed to DeflateStream.
    /// </summary>
    public FrameworkDeflateStreamCompressor(int compressionLevel)
    {
      // Since we're deflating, we usually get really good results,
      // so a small initial capacity is enough.
      m_outputStream = new MemoryStream(8192);

      try
      {
        m_deflateStream = new System.IO.Compression.DeflateStream(
          m_outputStream,
          System.IO.Compression.CompressionMode.Compress,
          true // leaveOpen
          );
      }
      catch ( Exception ex )
      {
        if ( Utils.Exceptions.ExceptionFilter.IsPublicException(ex) )
        {
          throw;
        }

        throw new CompressionInternalException(ex);
      }
    }

    #endregion

    #region Base Compressor Overrides

    [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults")]
    public override int Compress(byte[] buffer, int offset, int count, bool endOfData, out byte[] compressed)
    {
      if ( buffer == null )
      {
        throw new ArgumentNullException("buffer", "The buffer parameter cannot be null.");
      }

      if ( offset < 0 )
      {
        Utils.Exceptions.ThrowException.ThrowArgumentOutOfRangeException("offset", offset, "The offset parameter must be zero.");
      }

      if ( count < 0 )
      {
        Utils.Exceptions.ThrowException.ThrowArgumentOutOfRangeException("count", count, "The count parameter cannot be less than zero.");
      }

      if ( count > (buffer.Length - offset) )
      {
        Utils.Exceptions.ThrowException.ThrowArgumentOutOfRangeException("count", count, "The count parameter exceeds the buffer's remaining length after offset.");
      }

      int result = 0;
      // Compressed stays null and 0 is returned while less than 4096 bytes are buffered in the
      // middle of the data.
      compressed = null;

      try
      {
        if ( count > 0 )
        {
          m_deflateStream.Write( buffer, offset, count );
        }

        // To make the implementation here and in ManagedDeflateCompressor appear
        // the same, translate the parameters passed to this method to the flush
        // type to use for .NET Framework's DeflateStream. ManagedDeflateCompressor
        // uses compressedBufferLength to indicate how much data to buffer before
        // returning a chunk of compressed data. This behaviour is replicated
        // here, except the memory stream (m_outputStream) will autogrow its
        // capacity if need be.

        int compressedBufferLength;

        if ( endOfData )
        {
          compressedBufferLength = 0;

          // We close the deflate stream as flushing .NET Framework's DeflateStream
          // does NOT write out the CLOSE marker to the buffer, so Closing the stream
          // is what actually writes out that marker.
          m_deflateStream.Close();
          // The stream is left null, so any Compress call after endOfData fails and comes back
          // wrapped as an internal exception.
          m_deflateStream = null;
        }
        else if (count == 0 )
        {
          compressedBufferLength = 0;

          // Flush all pending output
          m_deflateStream.Flush();
        }
        else
        {
          compressedBufferLength = TargetCompressedBufferSize;
        }

        // The threshold 0 on end or flush returns everything buffered. Otherwise output waits
        // until at least 4096 bytes are buffered.
        if ( m_outputStream.Length >= compressedBufferLength )
        {
          // GetBuffer returns the internal array, which can be longer than the valid data. Only
          // result bytes are valid.
          compressed = m_outputStream.GetBuffer();
          long lengthOfOutputStream = m_outputStream.Length;

          // Handle case where we have greater than int.MaxValue bytes in our
          // compressed output buffer. Not sure if this case will ever really
          // happen since we buffer 4K in compressed buffer until we return
          // data, but just to be safe.
          if ( lengthOfOutputStream > Int32.MaxValue )
          {
            if ( endOfData )
            {
              // We really can't handle this case too well but luckily this
              // case will never happen anyway due to the comment above.
              throw new CompressionException("Output stream length is > int.MaxValue and endOfData is true.");
            }
            else
            {
              result = Int32.MaxValue;
              // Fixup the length of our output stream so just the remaining bytes are
              // left over and will automatically be written out to the buffer
              // on the next iteration.
              m_outputStream.SetLength(lengthOfOutputStream - (Int64)Int32.MaxValue);
            }
          }
          else
          {
            // Copy the returned bytes and empty m_outputStream so the next chunk holds only new bytes.
            compressed = m_outputStream.ToArray();
            result = (int)lengthOfOutputStream;
            m_outputStream.SetLength(0);
          }
        }
      }
      catch ( CompressionException )
      {
        throw;
      }
      catch ( Exception ex )
      {
        if ( Utils.Exceptions.ExceptionFilter.IsPublicException(ex) )
        {
          // An exception that is a public type of exception should be re-thrown as is.
          throw;
        }
        throw new CompressionInternalException(ex);
      }

      return result;
    }

    #endregion

    #region Constants

    private const int TargetCompressedBufferSize = 4096;

    #endregion Constants

    #region Internal Variables

    MemoryStream m_outputStream;
    System.IO.Compression.DeflateStream m_deflateStream;

    #endregion Internal Variables
  }
}
