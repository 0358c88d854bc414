/*
 * Adapts the framework DeflateStream to the chunked Compress contract. The first call creates a
 * MemoryStream and a DeflateStream that writes into it, and each later call pushes its input
 * through that deflate stream. Compressed bytes are handed back once enough have accumulated, or
 * whenever the caller flushes or finishes. The deflate stream persists across calls until
 * endOfData closes it, so the next call starts a fresh stream; Dispose closes a stream that is
 * still open.
 */
using System;
using System.IO;
using System.IO.Compression;
using Xceed.Utils.Exceptions;

namespace Xceed.Compression
{
	internal class FrameworkDeflateStreamCompressor : Compressor, IDisposable
	{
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
			System.IO.Compression.CompressionLevel level;
			// Maps the integer level to the framework enum: 0 or less gives NoCompression, 1 to 4
			// gives Fastest, and 5 or more gives Optimal (for example, 6 yields Optimal).
			if( m_compressionLevel <= 0 )
				level = System.IO.Compression.CompressionLevel.NoCompression;
			else if( m_compressionLevel <= 4 )
				level = System.IO.Compression.CompressionLevel.Fastest;
			else
				level = System.IO.Compression.CompressionLevel.Optimal;

			// leaveOpen is true, so closing the deflate stream at end of data writes its final
			// output without closing m_outputStream, which Compress still reads afterwards.
			return new DeflateStream( stream, level, true );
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

      int compressedSize = 0;
      compressed = null;

      if( m_deflateStream == null )
      {
        m_outputStream = new MemoryStream( TargetCompressedBufferSize * 2 );
        m_deflateStream = CreateCompressorStream( m_outputStream );
      }

			try
			{
				if( count > 0 )
					m_deflateStream.Write( buffer, offset, count );

        int targetBufferSize;

        // A zero count flushes pending deflate data, and endOfData closes the stream to write the
        // final block. In both cases a target of 0 returns the output whatever its size; otherwise
        // output is held back until it reaches 45875 bytes.
        if( endOfData || ( count == 0 ) )
        {
          targetBufferSize = 0;

          if( endOfData )
          {
            m_deflateStream.Close();
            m_deflateStream = null;
          }
          else
            m_deflateStream.Flush();
        }
        else
          targetBufferSize = TargetCompressedBufferSize;

        if( m_outputStream.Length >= targetBufferSize )
        {
          // GetBuffer returns the stream's internal array, which can be longer than the data, so
          // callers must rely on the returned size. Because SetLength(0) keeps the capacity, the
          // next call writes into the same array.
          compressed = m_outputStream.GetBuffer();

          long outputLength = m_outputStream.Length;

          if( outputLength > Int32.MaxValue )
          {
            if( endOfData )
              throw new CompressionException( "Output stream length is > int.MaxValue and endOfData is true." );

            compressedSize = Int32.MaxValue;

            m_outputStream.SetLength( outputLength - Int32.MaxValue );
          }
          else
          {
            compressedSize = (int)outputLength;
            m_outputStream.SetLength( 0 );
          }
        }
      }
			catch( CompressionException )
			{
				throw;
			}
			catch( Exception ex )
			{
				if( ExceptionFilter.IsPublicException( ex ) )
					throw;

				throw new CompressionInternalException( ex );
			}

			return compressedSize;
		}

		private const int TargetCompressedBufferSize = 45875;

		private int m_compressionLevel;
		private MemoryStream m_outputStream;
		private Stream m_deflateStream;
	}
}
