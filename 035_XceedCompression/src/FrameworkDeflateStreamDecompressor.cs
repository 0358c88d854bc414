/*
 * Runs the framework DeflateStream on a background thread. Decompress feeds compressed input into
 * a PipeStream that the DeflateStream reads. The thread writes inflated bytes into a MemoryStream
 * under m_outputStreamLock, and each Decompress call hands back whatever output has built up.
 * m_completed and m_exception, guarded by the same lock, carry the thread's end and failure back
 * to the caller, where a failure is rethrown as CompressionException. The first Decompress call
 * starts the thread, and a call with endOfData set ends the pipe and joins the thread so that all
 * output is present.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Streams;

namespace Xceed.Compression
{
  internal class FrameworkDeflateStreamDecompressor : Decompressor
  {
    /// <summary>
    /// The default size of the chunk the background thread asks DeflateStream for on each Read.
    /// </summary>
    private const int TargetDecompressedBufferSize = 32768;

    public FrameworkDeflateStreamDecompressor()
      : this( TargetDecompressedBufferSize )
    {
    }

    public FrameworkDeflateStreamDecompressor( int bufferSize )
    {
      this.m_buffer = new byte[ bufferSize ];
      this.m_bufferSize = bufferSize;
      this.m_pipeStream = new PipeStream();
      this.m_outputStreamLock = new object();
      this.m_outputStream = new MemoryStream();

      try
      {
        // Passing true for leaveOpen keeps m_pipeStream open when the DeflateStream is closed.
        this.m_deflateStream = new DeflateStream( this.m_pipeStream, CompressionMode.Decompress, true );
      }
      catch( Exception e )
      {
        if( Xceed.Utils.Exceptions.ExceptionFilter.IsPublicException( e ) )
          throw;

        throw new CompressionInternalException( e );
      }
    }

    /// <summary>
    /// Loops until DeflateStream.Read returns 0. Each chunk is appended under the lock because
    /// Decompress may measure or replace m_outputStream at the same moment.
    /// </summary>
    private void DecompressorThread()
    {
      try
      {
        int offset = 0;
        int count = this.m_bufferSize;
        int decompressed = this.m_deflateStream.Read( this.m_buffer, offset, count );

        while( decompressed > 0 )
        {
          object temp = this.m_outputStreamLock;
          bool lockTaken = false;
          try
          {
            // Entering with lockTaken and exiting in finally releases the lock only if it was
            // actually taken, even when Write throws.
            System.Threading.Monitor.Enter( temp, ref lockTaken );
            this.m_outputStream.Write( this.m_buffer, offset, decompressed );
          }
          finally
          {
            if( lockTaken )
              System.Threading.Monitor.Exit( temp );
          }

          decompressed = this.m_deflateStream.Read( this.m_buffer, offset, count );
        }
      }
      catch( Exception e )
      {
        // A failure, such as from corrupt input, is stored so that Decompress can rethrow it on
        // the caller's thread.
        object temp = this.m_outputStreamLock;
        bool lockTaken = false;
        try
        {
          System.Threading.Monitor.Enter( temp, ref lockTaken );
          this.m_exception = e;
        }
        finally
        {
          if( lockTaken )
            System.Threading.Monitor.Exit( temp );
        }
      }

      {
        // Reached after both a normal end and a failure, so Decompress sees completion either way.
        object temp = this.m_outputStreamLock;
        bool lockTaken = false;
        try
        {
          System.Threading.Monitor.Enter( temp, ref lockTaken );
          this.m_completed = true;
        }
        finally
        {
          if( lockTaken )
            System.Threading.Monitor.Exit( temp );
        }

      }
      // That lets Deflate() know it can break it's wait for incoming decompressed data knowing that the
      // decompressor is over and let us know the real outputstream size.
      this.m_pipeStream.ReleaseWrite();
    }

    public override int Decompress(
      byte[] buffer,
      int offset,
      int count,
      ref bool endOfData,
      out byte[] decompressed,
      out int remaining )
    {
      if( buffer == null )
        throw new ArgumentNullException( "buffer", "The buffer parameter cannot be null." );

      if( offset < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset parameter must be zero." );

      if( count < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter cannot be less than zero." );

      if( count > ( buffer.Length - offset ) )
        Xceed.Utils.Exceptions.ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter exceeds the buffer's remaining length after offset." );

      if( this.m_thread == null )
      {
        // Must be started after the constructor because otherwise the Thread initialisation can better itself even before
        // the base class constructors completion. This would cause a NullReferenceException in timing issues.
        this.m_thread = new Thread( this.DecompressorThread );
        // As a background thread, it does not keep the process alive.
        this.m_thread.IsBackground = true;
        this.m_thread.Start();
      }

      int result = 0;

      decompressed = null;
      remaining = 0;
      // endOfData keeps the caller's value, so the test below sees whether the input has ended.

      try
      {
        object temp = this.m_outputStreamLock;
        bool lockTaken = false;

        bool hasCompleted;
        Exception ex;
        try
        {
          System.Threading.Monitor.Enter( temp, ref lockTaken );

          // Both values are read under one lock, so they describe the same moment.
          hasCompleted = this.m_completed;
          ex = this.m_exception;
        }
        finally
        {
          if( lockTaken )
            System.Threading.Monitor.Exit( temp );
        }

        // A failure from an earlier chunk surfaces here, before more input is fed in.
        if( ex != null )
          throw new CompressionException( "An exception was thrown in the framework decompresser background thread. See the InnerException for details. ", ex );

        // If the thread finished while the caller still has input, none of this chunk is consumed.
        // For example, count 1024 gives remaining 1024, plus any bytes still in the pipe below.
        if( ( endOfData == false ) && hasCompleted )
        {
          // The background decompressor is done: report the end of the data.
          endOfData = true;
          remaining = count;
        }
        else
        {
          // Empty chunks are not written to the pipe.
          if( count > 0 )
            this.m_pipeStream.Write( buffer, offset, count, true );

          if( endOfData )
          {
            // Ending the pipe lets the thread's reads finish, and Join waits until it has written
            // all output and set m_completed.
            this.m_pipeStream.SignalEndOfData( false );
            this.m_thread.Join();
          }
        }

        {
          object temp2 = this.m_outputStreamLock;
          bool lockTaken2 = false;
          try
          {
            System.Threading.Monitor.Enter( temp2, ref lockTaken2 );
            // Read again after writing, since the thread may have finished or failed in the
            // meantime.
            hasCompleted = this.m_completed;
            ex = this.m_exception;
          }
          finally
          {
            if( lockTaken2 )
              System.Threading.Monitor.Exit( temp2 );
          }

          if( ex != null )
            throw new CompressionException( "An exception was thrown in the framework decompresser background thread. See the InnerException for details. ", ex );

          // Input still in the pipe after completion belongs after the deflate data.
          if( hasCompleted )
            remaining += this.m_pipeStream.Count;
        }

        byte[] data = null;
        long size;

        {
          object temp3 = this.m_outputStreamLock;
          bool lockTaken3 = false;
          try
          {
            System.Threading.Monitor.Enter( temp3, ref lockTaken3 );

            // The size is taken under the lock, so the thread cannot append between measuring and
            // handing over.
            size = this.m_outputStream.Length;

            if( size > 0 )
            {
              // Do not use this.m_outputStream.ToArray() because it "clones"
              // the internal buffer before returning it.
              data = this.m_outputStream.GetBuffer();

              if( size > int.MaxValue )
              {
                // No more than int.MaxValue bytes can be returned at once.
                size = int.MaxValue;
                this.m_outputStream.Position = int.MaxValue;
              }
              else
              {
                // A new stream keeps the returned buffer apart from later output of the thread.
                this.m_outputStream = new MemoryStream();
              }

            }

          }
          finally
          {
            if( lockTaken3 )
              System.Threading.Monitor.Exit( temp3 );
          }
        }

        // A zero size leaves decompressed null, so the caller gets 0 and no array.
        result = (int)size;

        if( result > 0 )
          decompressed = data;
      }
      catch( CompressionException )
      {
        // CompressionException, including wrapped thread failures, passes through unchanged. Other
        // non-public exceptions become CompressionInternalException.
        throw;
      }
      catch( Exception e )
      {
        if( Xceed.Utils.Exceptions.ExceptionFilter.IsPublicException( e ) )
          throw;

        throw new CompressionInternalException( e );
      }

      return result;
    }

    private Thread m_thread;
    /// <summary>
    /// Guards m_outputStream, m_completed and m_exception, which both threads access.
    /// </summary>
    private object m_outputStreamLock;

    /// <summary>
    /// Carries compressed input from Decompress to the DeflateStream read on the background thread.
    /// </summary>
    private PipeStream m_pipeStream;

    private bool m_completed;
    private Exception m_exception;

    /// <summary>
    /// Accumulates inflated bytes between Decompress calls and is replaced, not cleared, after each
    /// handover.
    /// </summary>
    private MemoryStream m_outputStream;
    private DeflateStream m_deflateStream;

    private byte[] m_buffer;
    private int m_bufferSize;
  }
}
