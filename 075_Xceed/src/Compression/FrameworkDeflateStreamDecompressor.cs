/*
 * Decompresses deflate data pushed in by the caller by running the framework's DeflateStream on a
 * background thread. Decompress writes compressed bytes into a PipeStream, and the thread reads
 * decompressed chunks from a DeflateStream layered on that pipe and appends them to a memory
 * stream. Later Decompress calls drain that memory stream and return its contents. The memory
 * stream, the completion flag and any exception caught on the thread are shared, and each access
 * to them happens while holding m_outputStreamLock.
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
    /// <summary>
    /// Default chunk size, 32 KB, that the background thread asks for on each DeflateStream.Read
    /// call.
    /// </summary>
    private const int TargetDecompressedBufferSize = 32 * 1024;

    private Thread m_thread;
    private object m_outputStreamLock;
    private PipeStream m_pipeStream;
    private bool m_completed;
    private Exception m_exception;

    private MemoryStream m_outputStream;
    private Stream m_deflateStream;
    private byte[] m_buffer;
    private int m_bufferSize;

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
      // With a thread running, the pipe's end of data is signalled before Join waits for the
      // thread to finish. Only then is the pipe closed.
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

    private void DecompressorThread()
    {
      object lockStream;
      bool lockTaken;

      try
      {
        // Reads decompressed chunks of up to m_bufferSize bytes into the start of m_buffer until
        // DeflateStream.Read returns 0. Each chunk is copied into the shared memory stream under
        // the lock before the buffer is reused.
        int bufferOffset = 0;
        int read = m_bufferSize;
        int count = m_deflateStream.Read( m_buffer, bufferOffset, read );
        while( count > 0 )
        {
          lockStream = m_outputStreamLock;
          lockTaken = false;
          try
          {
            System.Threading.Monitor.Enter( lockStream, ref lockTaken );
            m_outputStream.Write( m_buffer, bufferOffset, count );
          }
          finally
          {
            if( lockTaken )
              System.Threading.Monitor.Exit( lockStream );
          }

          count = m_deflateStream.Read( m_buffer, bufferOffset, read );
        }
      }
      catch( Exception exception )
      {
        // A failure is stored rather than rethrown here. Decompress checks for it and rethrows it
        // wrapped in a CompressionException.
        lockStream = m_outputStreamLock;
        lockTaken = false;
        try
        {
          System.Threading.Monitor.Enter( lockStream, ref lockTaken );
          m_exception = exception;
        }
        finally
        {
          if( lockTaken )
            System.Threading.Monitor.Exit( lockStream );
        }
      }

      // Completion is set after the loop ends or a failure is caught, and only after that is
      // ReleaseWrite called on the pipe.
      lockStream = m_outputStreamLock;
      lockTaken = false;
      try
      {
        System.Threading.Monitor.Enter( lockStream, ref lockTaken );
        m_completed = true;
      }
      finally
      {
        if( lockTaken )
          System.Threading.Monitor.Exit( lockStream );
      }

      m_pipeStream.ReleaseWrite();
    }

    public override int Decompress( byte[] buffer, int offset, int count, ref bool endOfData, out byte[] decompressed, out int remaining )
    {
      // A null buffer is accepted only when count is 0, so a caller can signal end of data or
      // collect pending output without supplying input.
      if( ( buffer == null ) && ( count > 0 ) )
        throw new System.ArgumentNullException( "buffer", "The buffer parameter cannot be null." );

      if( offset < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset parameter must be zero." );

      if( count < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter cannot be less than zero." );

      if( buffer != null )
      {
        if( count > ( buffer.Length - offset ) )
          ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter exceeds the buffer's remaining length after offset." );
      }

      // On the first call, or the first after Dispose, this builds the chunk buffer, pipe, lock,
      // output stream and a DeflateStream reading from the pipe; the background thread is then
      // started.
      if( m_deflateStream == null )
      {
        m_buffer = new byte[ m_bufferSize ];
        m_pipeStream = new PipeStream();
        m_outputStreamLock = new object();

        m_outputStream = new MemoryStream();
        m_deflateStream = this.CreateDecompressorStream( m_pipeStream );
      }

      if( m_thread == null )
      {
        m_thread = new System.Threading.Thread( this.DecompressorThread );
        m_thread.IsBackground = true;
        m_thread.Start();
      }

      int decompressedCount = 0;

      decompressed = null;
      remaining = 0;

      try
      {
        bool completed;
        Exception exception;

        object lockCompleted = m_outputStreamLock;
        bool lockCompletedTaken = false;
        try
        {
          System.Threading.Monitor.Enter( lockCompleted, ref lockCompletedTaken );
          completed = m_completed;
          exception = m_exception;
        }
        finally
        {
          if( lockCompletedTaken )
            System.Threading.Monitor.Exit( lockCompleted );
        }

        if( exception != null )
        {
          throw new CompressionException( "An exception was thrown in the framework decompresser background thread. See the InnerException for details. ", exception );
        }

        // If the thread has already finished while the caller has not signalled end, the deflate
        // data is over. endOfData is therefore turned on, none of this call's input is consumed,
        // and all count bytes go back as remaining.
        if( !endOfData && completed )
        {
          endOfData = true;
          remaining = count;
        }
        else
        {
          if( count > 0 )
          {
            // Otherwise the input goes to the pipe. At end of data the pipe is signalled and Join
            // waits for the thread, so all output is in the memory stream before it is drained
            // below.
            m_pipeStream.Write( buffer, offset, count, true );
          }

          if( endOfData )
          {
            m_pipeStream.SignalEndOfData( false );

            m_thread.Join();
          }
        }

        // State is read a second time because writing input or joining may have let the thread
        // finish or fail since the first check.
        lockCompleted = m_outputStreamLock;
        lockCompletedTaken = false;
        try
        {
          System.Threading.Monitor.Enter( lockCompleted, ref lockCompletedTaken );
          completed = m_completed;
          exception = m_exception;
        }
        finally
        {
          if( lockCompletedTaken )
            System.Threading.Monitor.Exit( lockCompleted );
        }

        if( exception != null )
        {
          throw new CompressionException( "An exception was thrown in the framework decompresser background thread. See the InnerException for details. ", exception );
        }

        // Once the thread has completed, bytes still in the pipe were never consumed by the
        // deflate stream, so they are added to remaining. For example, 100 bytes handed back above
        // plus 12 left in the pipe give remaining 112.
        if( completed )
        {
          remaining += m_pipeStream.Count;
        }

        byte[] outputBuffer = null;
        object lockOutputStream = m_outputStreamLock;
        bool lockOutputStreamTaken = false;
        long length;
        try
        {
          System.Threading.Monitor.Enter( lockOutputStream, ref lockOutputStreamTaken );
          length = m_outputStream.Length;

          if( length > 0 )
          {
            // The caller receives the memory stream's own buffer, in which the returned count of
            // bytes is valid. Resetting the length empties the stream for the thread's next
            // writes.
            outputBuffer = m_outputStream.GetBuffer();

            if( length > Int32.MaxValue )
            {
              length = Int32.MaxValue;
              m_outputStream.Position = Int32.MaxValue;
            }
            else
            {
              m_outputStream.Position = 0;
              m_outputStream.SetLength( 0 );
            }
          }
        }
        finally
        {
          if( lockOutputStreamTaken )
            System.Threading.Monitor.Exit( lockOutputStream );
        }

        decompressedCount = (int)length;

        if( decompressedCount > 0 )
        {
          decompressed = outputBuffer;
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

      return decompressedCount;
    }
  }
}
