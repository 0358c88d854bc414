/*
 * Runs the framework DeflateStream on a background thread so that decompression can be driven by
 * pushing compressed chunks through Decompress. Each call writes its input into a PipeStream that
 * the DeflateStream reads from. The worker reads decompressed blocks into m_buffer and appends
 * them to a MemoryStream, which Decompress drains under m_outputStreamLock. The worker records its
 * exception and completion flag under the same lock, and Decompress rethrows any stored exception
 * wrapped in a CompressionException. Dispose signals end of data, joins the worker, and closes the
 * pipe and the deflate stream.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Streams;


namespace Xceed.Compression
{
	internal class FrameworkDeflateStreamDecompressor : Decompressor, IDisposable
	{
		public FrameworkDeflateStreamDecompressor()
			: this( TargetDecompressedBufferSize )
		{
		}

		public FrameworkDeflateStreamDecompressor( int bufferSize )
		{
			m_bufferSize = bufferSize;
		}

		public void Dispose()
		{
			if( m_thread != null )
			{
				m_pipeStream.SignalEndOfData( false );
				m_thread.Join();
				m_thread = null;

				m_pipeStream.Close();
				m_pipeStream = null;
			}

			if( m_deflateStream != null )
			{
				m_deflateStream.Close();
				m_deflateStream = null;
			}
		}

		public override Stream CreateDecompressorStream( Stream stream )
		{
			return new DeflateStream( stream, CompressionMode.Decompress, true );
		}

		/// <summary>
		/// Worker loop that ends when a Read returns zero bytes, which happens once the deflate
		/// stream has no more output.
		/// </summary>
		private void DecompressorThread()
		{
			try
			{
				int offset = 0;
				int count = m_bufferSize;
				int decompressed = m_deflateStream.Read( m_buffer, offset, count );

				while( decompressed > 0 )
				{
					lock( m_outputStreamLock )
						m_outputStream.Write( m_buffer, offset, decompressed );

					decompressed = m_deflateStream.Read( m_buffer, offset, count );
				}
			}
			catch( Exception ex )
			{
				// The exception is stored rather than thrown because nothing on this thread would
				// observe it; Decompress checks m_exception both before and after feeding input.
				lock( m_outputStreamLock )
					m_exception = ex;
			}


			lock( m_outputStreamLock )
				m_completed = true;

			m_pipeStream.ReleaseWrite();
		}

    public override int Decompress( byte[] buffer, int offset, int count, ref bool endOfData,
                                    out byte[] decompressed, out int remaining )
    {
      if( ( buffer == null ) && ( count > 0 ) )
        throw new ArgumentNullException( "buffer", "The buffer parameter cannot be null." );

      if( offset < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset parameter must be zero." );

      if( count < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter cannot be less than zero." );

      if( ( buffer != null ) && ( count > ( buffer.Length - offset ) ) )
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter exceeds the buffer's remaining length after offset." );

      // Lazy set-up on the first call creates the buffer, pipe, lock, output stream and deflate
      // stream, which later calls reuse.
      if( m_deflateStream == null )
      {
        m_buffer = new byte[ m_bufferSize ];
        m_pipeStream = new PipeStream();
        m_outputStreamLock = new object();
        m_outputStream = new MemoryStream();
        m_deflateStream = CreateDecompressorStream( m_pipeStream );
      }

      if( m_thread == null )
      {
        m_thread = new Thread( DecompressorThread );

        // We use a background thread because it will be shut down when the .NET app ends (a foreground thread will not).
        // See the Dispose() method for managing this class, which closes the thread.
        m_thread.IsBackground = true;
        m_thread.Start();
      }

      int decompressedSize = 0;

      decompressed = null;
      remaining = 0;

			try
			{
				bool completed;
				Exception ex;

				lock( m_outputStreamLock )
				{
					completed = m_completed;
					ex = m_exception;
				}

				if( ex != null )
					throw new CompressionException( "An exception was thrown in the framework decompresser background thread. See the InnerException for details. ", ex );

        // If the worker has already finished and the caller did not ask for end of data, the input
        // is not written. Instead endOfData is set to true and all count bytes are reported as
        // remaining; for example, count 500 gives remaining 500 plus the pipe's Count below.
        if( !endOfData && completed )
        {
          endOfData = true;
          remaining = count;
        }
        else
        {
          if( count > 0 )
            m_pipeStream.Write( buffer, offset, count, true );

          if( endOfData )
          {
            // Signalling end of data lets the worker's reads finish, and Join waits until all
            // output is in m_outputStream before it is drained below.
            m_pipeStream.SignalEndOfData( false );
            m_thread.Join();
          }
        }

				lock( m_outputStreamLock )
				{
					completed = m_completed;
					ex = m_exception;
				}

				if( ex != null )
					throw new CompressionException( "An exception was thrown in the framework decompresser background thread. See the InnerException for details. ", ex );

        // Once the worker is done, the pipe's Count is added to remaining, so input that was
        // written but not consumed by the deflate stream is reported back.
        if( completed )
          remaining += m_pipeStream.Count;

        byte[] decompressedBuffer = null;
        long decompressedLength;

				lock( m_outputStreamLock )
				{
          decompressedLength = m_outputStream.Length;

					if( decompressedLength > 0 )
					{
						// A copy: the worker thread writes into the stream's own buffer once it is emptied.
						decompressedBuffer = m_outputStream.ToArray();

						// When more than Int32.MaxValue bytes are waiting, Int32.MaxValue is
						// reported and Position is moved to that point instead of clearing the
						// stream.
						if( decompressedLength > Int32.MaxValue )
						{
							decompressedLength = Int32.MaxValue;
							m_outputStream.Position = Int32.MaxValue;
						}
						else
						{
							m_outputStream.Position = 0;
							m_outputStream.SetLength( 0 );
						}
					}
				}

				decompressedSize = (int)decompressedLength;

				if( decompressedSize > 0 )
					decompressed = decompressedBuffer;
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

      return decompressedSize;
    }

		private const int TargetDecompressedBufferSize = 32768;


		private Thread m_thread;
		private object m_outputStreamLock;

    private PipeStream m_pipeStream;
    private bool m_completed;
    private Exception m_exception;
    private MemoryStream m_outputStream;
    private Stream m_deflateStream;
		private byte[] m_buffer;
		private int m_bufferSize;
 	}
}
