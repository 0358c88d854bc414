/*
 * Buffers bytes written by one worker into fixed-size blocks taken from a shared block manager,
 * and can switch at any time to passing writes straight to a real output stream. Write copies into
 * the current block, and when the blocks run out it waits on events. A stop signal ends the write
 * early. The real-stream signal flushes the buffered blocks and writes the rest directly. The
 * manager's semaphore, used only in lock mode, lets it take one more block. CreateEvents must run
 * once before Write and Init before each new job, while DetachData hands the filled blocks to a
 * caller-owned object.
 */
using System;
using System.IO;
using System.Threading;
using Xceed.Utils.Threading;

namespace Xceed.Utils.Threading
{
  internal class COutMemStream : Stream, IWriteStream, ISeekStream
  {
    private CMemBlockManagerMt _memManager;
    /// <summary>
    /// _curBlockIndex indexes into Blocks.Blocks and _curBlockPos is the byte offset inside that
    /// block; together they give the write position computed by GetPos.
    /// </summary>
    volatile UInt32 _curBlockIndex;
    volatile UInt32 _curBlockPos;
    /// <summary>
    /// Once true, every write bypasses the blocks and goes to OutSeqStream.
    /// </summary>
    volatile bool _realStreamMode;

    volatile bool _disposed;
    /// <summary>
    /// Set by SetRealStreamMode and cleared by Init, so the manager switches a given job to direct
    /// writing only once.
    /// </summary>
    volatile bool _unlockEventWasSent;
    
    ManualResetEvent StopWritingEvent;    
    ManualResetEvent WriteToRealStreamEvent;
    UInt32 StopWriteResult;

    CMemLockBlocks Blocks;
    volatile ISequentialWriteStream OutSeqStream;
    volatile IWriteStream OutStream;        
    
    /// <summary>
    /// Wait order matters: index 0 is stop, 1 is write-to-real-stream, 2 is the block semaphore;
    /// the no-lock array omits the semaphore, so in that mode a full buffer can only wait for a
    /// stop or a switch.
    /// </summary>
    WaitHandle[] m_lockModeEvents;
    WaitHandle[] m_noLockModeEvents;
    
    public void Free ()
    {
      Blocks.Free(_memManager);
      // Lock mode makes a writer with no free block wait on the manager's semaphore for a new one.
      Blocks.LockMode = true;
    }

    public void Init()
    {
      // Resets only the real-stream event, drops any blocks left from the previous job and rewinds
      // to position zero.
      WriteToRealStreamEvent.Reset();

      _unlockEventWasSent = false;
      _realStreamMode = false;
      _disposed = false;

      Free();
      _curBlockPos = 0;
      _curBlockIndex = 0;
    }

    public void DetachData(CMemLockBlocks blocks)
    {
        Blocks.Detach(blocks, _memManager);
        // Free runs after Detach so this stream starts empty and in lock mode again.
        Free();
    }

    public void WriteToRealStream()
    {
      // Writes the buffered blocks to OutSeqStream; a nonzero result code raises IOException and
      // leaves the blocks unfreed.
      UInt32 res = Blocks.WriteToStream(_memManager, _memManager.GetBlockSize(), OutSeqStream);
      if (res != 0)
        throw new IOException("Writing buffered blocks to the output stream failed with code " + res + ".");
      Blocks.Free(_memManager);
      // Signalling the event also lets a writer blocked in Write take the direct path.
      SetRealStreamMode();
    }

    public override void Write(byte[] data, int offset, int size)
    {
      ((ISequentialWriteStream)this).Write(data, offset, size);
    }

    int ISequentialWriteStream.Write(byte[] data, int offset, int size)
    {
      // Checked before _disposed, so a stream already switched to direct mode keeps forwarding
      // writes.
      if (_realStreamMode)
      {
        return OutSeqStream.Write(data, offset, size);
      }

      if (_disposed)
        throw new ObjectDisposedException("OutMemStream");

      Int32 totalWritten = 0;

      while (size != 0)
      {
        if (_curBlockIndex < Blocks.Blocks.Size())
        {
          Byte[] _data = _memManager.Data;

          // Example with 65536-byte blocks: at _curBlockPos 60000 a 10000-byte write copies rem =
          // 5536 bytes here, moves to the next block, and copies the remaining 4464 on the next
          // loop pass.
          UInt32 offs = Blocks.Blocks[_curBlockIndex] + _curBlockPos;
          UInt32 rem = _memManager.GetBlockSize() - _curBlockPos;

          if (size < rem)
            rem = ( UInt32 )size;

          Buffer.BlockCopy( data, offset, _data, ( int )offs, ( int )rem );

          totalWritten += ( int )rem;
          offset += ( int )rem;
          size -= ( int )rem;
          _curBlockPos += rem;

          // TotalSize keeps the highest position reached, since Seek to Begin can rewind and later
          // writes may not go as far.
          UInt64 relPos = GetPos();
          if ( relPos > Blocks.TotalSize )
            Blocks.TotalSize = relPos;

          if (_curBlockPos == _memManager.GetBlockSize())
          {
            _curBlockIndex++;
            _curBlockPos = 0;
          }

          continue;
        }

        // All existing blocks are full; wait for a stop, a switch to direct writing, or a free
        // block.
        WaitHandle[] events;

        if ( Blocks.LockMode )
        {
            events = m_lockModeEvents;
        }
        else
        {
            events = m_noLockModeEvents;
        }
        
        int waitIndex = WaitHandle.WaitAny( events );

        switch ( waitIndex )
        {
          case 0:
            // Stopped: report only the bytes copied so far.
            return totalWritten;
          case 1:
            // Buffered blocks are flushed first so the direct write lands after them, keeping the
            // output in order.
            _realStreamMode = true;
            WriteToRealStream();
            int res1 = OutSeqStream.Write(data, offset, size);
            totalWritten += res1;
            return totalWritten;

          case 2:
            UInt32 newBlock = _memManager.AllocateBlock();
            Blocks.Blocks.Add(newBlock);
            // A block index of UInt32.MaxValue counts as no memory; it has already been added to
            // the list at this point.
            if (Blocks.Blocks.Back() == UInt32.MaxValue)
              throw new OutOfMemoryException();

            break;
          
          default:
              // weird error
            return totalWritten;
        }
      }

      return totalWritten;
    }

    #region ISeekStream Members

    public override long Seek( long offset, SeekOrigin seekOrigin )
    {
      // Seeking in direct mode needs the seekable OutStream, which SetSeqOutStream leaves null.
      if( _realStreamMode )
      {
        if( OutStream == null )
          throw new ArgumentNullException( "OutStream" );

        return OutStream.Seek( offset, seekOrigin );
      }

      // In buffered mode only the current position can be read and only a rewind to the start is
      // supported; any other offset or origin throws.
      if (seekOrigin == SeekOrigin.Current )
      {
        if (offset != 0)
          throw new NotImplementedException("offset != 0 with SeekOrigin.Current");
        return (long)GetPos();
      }

      if (seekOrigin == SeekOrigin.Begin )
      {
        if (offset != 0)
          throw new NotImplementedException("offset != 0 with SeekOrigin.Begin");
        _curBlockIndex = 0;
        _curBlockPos = 0;
        return (long)GetPos();
      }

      throw new NotImplementedException();
    }

    public void SetSize( Int64 newSize )
    {
      if (_realStreamMode)
      {
        if (OutStream == null)
          throw new ArgumentNullException("OutStream");

        OutStream.SetSize( newSize );
      }

      // Runs in both modes, so the buffered size is updated even after forwarding.
      Blocks.TotalSize = (UInt64)newSize;
    }

    private UInt64 GetPos()
    {
      // Example: block 2 at position 100 with 65536-byte blocks gives 2 × 65536 + 100 = 131172.
      return (UInt64)_curBlockIndex * _memManager.GetBlockSize() + _curBlockPos;
    }

    #endregion
    
    public UInt32 CreateEvents()
    {
        // Must run before any Write that reaches the wait, since the wait arrays used there are
        // built here around the shared manager's semaphore.
        UInt32 res = Threads.ManualResetEvent_CreateIfNotCreated(ref StopWritingEvent);
        if (res != 0) return res;
        res = Threads.ManualResetEvent_CreateIfNotCreated(ref WriteToRealStreamEvent);
        m_lockModeEvents = new WaitHandle[] { StopWritingEvent, WriteToRealStreamEvent, _memManager.Semaphore };
        m_noLockModeEvents = new WaitHandle[] { StopWritingEvent, WriteToRealStreamEvent };

        return res;
    }
    
    public void SetOutStream(IWriteStream outStream)
    {
      OutStream = outStream;
      OutSeqStream = outStream;
    }
    
    /// <summary>
    /// Direct writing then goes to a stream that is only written in order, so Seek and SetSize in
    /// direct mode will throw.
    /// </summary>
    public void SetSeqOutStream( ISequentialWriteStream outStream )
    {
        this.OutStream = null;
        this.OutSeqStream = outStream;
    }

    /// <summary>
    /// Disposes the output streams and clears both references, so the next job needs a new one.
    /// </summary>
    public void ReleaseOutStream()
    {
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
      Blocks = new CMemLockBlocks();
      this._memManager = memManager;
    }

    public void Destroy()
    {
      // Destroy is the only path that closes the events and runs Stream disposal; plain Dispose
      // only marks the stream disposed.
      this.Dispose( true, true );
    }

    protected override void  Dispose(bool explicitDispose)
    {
      Dispose(explicitDispose, false);
    }

    protected void Dispose(bool explicitDispose, bool real )
    {
      if(real)
      {
        if (explicitDispose & real)
        {
          Threads.Event_Close( ref StopWritingEvent );
          Threads.Event_Close( ref WriteToRealStreamEvent );
        }

        base.Dispose( explicitDispose );
      }

      // After this, buffered writes throw ObjectDisposedException until Init clears the flag.
      _disposed = true;
    }

    public bool WasUnlockEventSent()
    {
      return _unlockEventWasSent;
    }

    public void SetRealStreamMode()
    {
      _unlockEventWasSent = true;
      WriteToRealStreamEvent.Set();
    }

    public void StopWriting( UInt32 res )
    {
      StopWriteResult = res;
      // Setting the event makes a writer waiting for blocks return with a partial count.
      StopWritingEvent.Set();
    }

    #region Stream Members

    /// <summary>
    /// Does nothing; buffered blocks are only written out by WriteToRealStream.
    /// </summary>
    public override void Flush()
    {

    }

    public override void SetLength(long value)
    {
      SetSize( value );
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Position and Length are not available; Seek(0, SeekOrigin.Current) returns the write
    /// position instead.
    /// </summary>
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
        get { throw new NotImplementedException(); }
    }


    public override bool CanWrite
    {
        get { return true; }
    }

    public override bool CanRead
    {
        get { return false; }
    }

    public override bool CanSeek
    {
        get { return true; }
    }

    #endregion
  }
}
