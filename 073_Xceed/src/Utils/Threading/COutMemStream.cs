/*
 * Holds the state of the block-buffered write stream and how it signals with other threads.
 * CreateEvents must run before Write so that the wait arrays exist. Other threads end a pending
 * Write through StopWriting or SetRealStreamMode. Disposing through Stream only marks the stream
 * disposed; Destroy also closes the events.
 */
using System.IO;
using System.Threading;
using System;

namespace Xceed.Utils.Threading
{
  internal partial class COutMemStream : Stream, IWriteStream, ISequentialWriteStream, IDisposable, ISeekStream
  {
    private CMemBlockManagerMt _memManager;

    /// <summary>
    /// Write cursor: an index into the block list and a byte offset inside that block.
    /// </summary>
    private volatile UInt32 _curBlockIndex;
    private volatile UInt32 _curBlockPos;

    private volatile bool _realStreamMode;
    private volatile bool _disposed;

    /// <summary>
    /// Set once the switch to real-stream mode has been signalled; the manager checks it so that
    /// one item's destination is opened only once.
    /// </summary>
    private volatile bool _unlockEventWasSent;

    private ManualResetEvent StopWritingEvent;
    private ManualResetEvent WriteToRealStreamEvent;

    /// <summary>
    /// Result code passed in through StopWriting.
    /// </summary>
    private UInt32 StopWriteResult;

    private CMemLockBlocks Blocks;

    private volatile ISequentialWriteStream OutSeqStream;
    private volatile IWriteStream OutStream;

    private WaitHandle[] m_lockModeEvents;
    private WaitHandle[] m_noLockModeEvents;

    public uint CreateEvents()
    {
      UInt32 result = Threads.ManualResetEvent_CreateIfNotCreated( ref this.StopWritingEvent );
      // If creating an event fails, its code is returned before any wait array is built.
      if( result != 0 )
        return result;

      result = Threads.ManualResetEvent_CreateIfNotCreated( ref this.WriteToRealStreamEvent );

      // Order matters: Write maps WaitAny index 0 to stop, 1 to real-stream and 2 to block
      // allocation, and the no-lock array leaves out index 2.
      this.m_lockModeEvents = new WaitHandle[] { this.StopWritingEvent, WriteToRealStreamEvent, this._memManager.Semaphore };
      this.m_noLockModeEvents = new WaitHandle[] { this.StopWritingEvent, this.WriteToRealStreamEvent };
      return result;
    }


    /// <summary>
    /// Both fields are set, so Seek and SetSize can reach the random-access stream in real-stream
    /// mode.
    /// </summary>
    public void SetOutStream( IWriteStream outStream )
    {
      this.OutStream = outStream;
      this.OutSeqStream = outStream;
    }

    public void SetSeqOutStream( ISequentialWriteStream outStream )
    {
      // With OutStream null, Seek and SetSize throw ArgumentNullException in real-stream mode.
      this.OutStream = null;
      this.OutSeqStream = outStream;
    }

    public void ReleaseOutStream()
    {
      // After SetOutStream both fields hold the same object, so Dispose is called on it through
      // each field.
      if( this.OutStream != null )
      {
        this.OutStream.Dispose();
        this.OutStream = null;
      }

      if( this.OutSeqStream != null )
      {
        this.OutSeqStream.Dispose();
        this.OutSeqStream = null;
      }
    }


    public COutMemStream( CMemBlockManagerMt memManager )
    {
      this.Blocks = new CMemLockBlocks();

      this._memManager = memManager;
    }

    public void Destroy()
    {
      this.Dispose( true, true );
    }

    protected override void Dispose( bool explicitDispose )
    {
      Dispose( explicitDispose, false );
    }

    protected void Dispose( bool explicitDispose, bool real)
    {
      // Only with real set are the events closed and the base Stream disposed; otherwise just the
      // disposed flag is set, and Init clears that flag again.
      if ( real )
      {
        if (explicitDispose & real)
        {
          Threads.Event_Close(ref this.StopWritingEvent);
          Threads.Event_Close(ref this.WriteToRealStreamEvent);
        }


        base.Dispose(explicitDispose);
      }
      this._disposed = true;
    }

    #region called from other threads

    public bool WasUnlockEventSent()
    {
      return this._unlockEventWasSent;
    }

    public void SetRealStreamMode()
    {
      // Marks the switch as sent before waking a Write that is waiting for blocks.
      this._unlockEventWasSent = true;
      this.WriteToRealStreamEvent.Set();
    }

    public void StopWriting( UInt32 res )
    {
      this.StopWriteResult = res;
      // Wakes a waiting Write at index 0, which returns the count buffered so far.
      this.StopWritingEvent.Set();
    }

    #endregion

    #region Stream overrides

    public override void Flush()
    {
      
    }
    public override void SetLength( long value )
    {
      this.SetSize( value );
    }
    public override int Read( byte[] buffer, int offset, int count )
    {
      throw new NotSupportedException();
    }

    public override long Position
    {
      get
      {
        throw new NotImplementedException();
      }
      set
      {
        throw new NotImplementedException();
      }
    }
    public override long Length
    {
      get
      {
        throw new NotImplementedException();
      }
    }
    public override bool CanWrite
    {
      get
      {
        return true; // - yes it can always be written to, COutMemStream implements IWriteStream
      }
    }
    public override bool CanRead
    {
      get
      {
        return false;
      }
    }
    public override bool CanSeek
    {
      get
      {
        return true;
      }
    }

    #endregion
  }
}
