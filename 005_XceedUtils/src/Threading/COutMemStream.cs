/*
 * Buffers a worker's output in fixed-size blocks taken from a memory manager shared by all
 * workers, and can switch to writing straight to a real output stream. Writes fill the current
 * block; when the blocks run out, the writer waits for a stop request, a switch-to-real-stream
 * request, or the shared semaphore that hands out a new block. CreateEvents must run before Init,
 * because Init resets one of those events. Init must run before each new item, because it clears
 * the block list and the write position. The buffered blocks are later written out by
 * WriteToRealStream or handed over by DetachData.
 */
using System;
using System.IO;
using System.Threading;
using Xceed.Utils.Exceptions;

namespace Xceed.Utils.Threading
{
  internal class COutMemStream : Stream, IWriteStream, ISequentialWriteStream, IDisposable, ISeekStream
  {
    /// <summary>
    /// Returns the buffered blocks to the shared manager, then sets LockMode so that a write that
    /// runs out of blocks also waits on the manager's semaphore.
    /// </summary>
    public void Free()
    {
      Blocks.Free( _memManager );
      Blocks.LockMode = true;
    }

    /// <summary>
    /// Clears any pending switch request, so a new item starts in memory mode, and moves the
    /// position back to the start of the first block.
    /// </summary>
    public void Init()
    {
      WriteToRealStreamEvent.Reset();
      _unlockEventWasSent = false;
      _realStreamMode = false;
      Free();
      _curBlockPos = 0;
      _curBlockIndex = 0;
    }

    /// <summary>
    /// Hands the buffered blocks over to the given container through the manager, then calls Free
    /// to reset this stream's own block list.
    /// </summary>
    public void DetachData( CMemLockBlocks blocks )
    {
      Blocks.Detach( blocks, _memManager );
      Free();
    }

    /// <summary>
    /// Writes the buffered blocks to OutSeqStream and then frees them; a nonzero result code from
    /// the block writer becomes an IOException.
    /// </summary>
    public void WriteToRealStream()
    {
      UInt32 res = Blocks.WriteToStream( _memManager, _memManager.GetBlockSize(), OutSeqStream );
      if( res != 0 )
        throw new IOException( "Writing buffered blocks to the output stream failed with code " + res + "." );
      Blocks.Free( _memManager );
    }

    /// <summary>
    /// A short count is accepted only in real-stream mode; otherwise it means StopWriting
    /// interrupted the write, and the stop code is reported in hex.
    /// </summary>
    public override void Write( byte[] data, int offset, int size )
    {
      ISequentialWriteStream iwrite = this;
      int written = iwrite.Write( data, offset, size );
      if( written < size && !_realStreamMode )
      {
        throw new IOException( "Writing was stopped with result 0x" + StopWriteResult.ToString( "X8" ) + "." );
      }
    }

    public override bool CanRead
    {
      get { return false; }
    }

    /// <summary>
    /// Copies block by block into shared memory. Example with 65536-byte blocks: at position 65000,
    /// a 1000-byte write copies 536 bytes, moves to the next block at position 0, and copies the
    /// remaining 464 bytes there if a block exists or else waits for one.
    /// </summary>
    int ISequentialWriteStream.Write( byte[] data, int offset, int size )
    {
      if( _realStreamMode )
      {
        // write to OutSeqStream
        return OutSeqStream.Write( data, offset, size );
      }

      int WriteSize = 0;

      while( size != 0 )
      {
        if( _curBlockIndex < Blocks.Blocks.Size() )
        {
          byte[] dest = _memManager.Data;
          // The stored block entry plus the in-block position gives the byte offset into the
          // manager's shared Data array.
          uint relPos = checked( Blocks.Blocks[ _curBlockIndex ] + _curBlockPos );
          uint needSize = checked( _memManager.GetBlockSize() - _curBlockPos );
          if( (uint)size < needSize )
          {
            needSize = checked( (uint)size );
          }
          else
          {
            size.ToString();
          }

          checked
          {
            System.Buffer.BlockCopy( data, offset, dest, (int)relPos, (int)needSize );
          }

          WriteSize = checked( WriteSize + (int)needSize );

          offset = checked( offset + (int)needSize );
          size = checked( size - (int)needSize );

          _curBlockPos = checked( _curBlockPos + needSize );

          // TotalSize keeps the highest position reached, so rewinding with Seek and writing again
          // does not shrink it.
          ulong pos = this.GetPos();
          if( pos > Blocks.TotalSize )
          {
            Blocks.TotalSize = pos;
          }

          if( _curBlockPos == _memManager.GetBlockSize() )
          {
            _curBlockIndex = checked( _curBlockIndex + 1 );
            _curBlockPos = 0;
          }
        }
        else
        {
          WaitHandle[] waitHandles;

          // The semaphore joins the wait set only while LockMode is set; otherwise only a stop or
          // switch request can wake the writer.
          if( Blocks.LockMode )
          {
            waitHandles = new WaitHandle[ 3 ] { StopWritingEvent, WriteToRealStreamEvent, _memManager.Semaphore };
          }
          else
          {
            waitHandles = new WaitHandle[ 2 ] { StopWritingEvent, WriteToRealStreamEvent };
          }

          // When several handles are signaled, WaitAny returns the lowest index, so a stop wins
          // over a switch and a switch wins over a new block.
          int responsableObject = WaitHandle.WaitAny( waitHandles, Timeout.Infinite );

          switch( responsableObject )
          {
            case 0:
              return WriteSize;

            case 1:
              {
                // The buffered blocks are written first so the real stream receives bytes in
                // order; the rest of this call then goes straight through.
                _realStreamMode = true;
                WriteToRealStream();
                int realProcessedSize = OutSeqStream.Write( data, offset, size );
                WriteSize = checked( WriteSize + realProcessedSize );
                return WriteSize;
              }

            case 2:
              {
                // _memManager.Semaphore signaled:

                uint blockIndex = _memManager.AllocateBlock();
                // The new block is appended and the loop retries the copy with it.
                Blocks.Blocks.Add( blockIndex );
                if( Blocks.Blocks.Back() == uint.MaxValue )
                {
                  throw new Exception();
                }

                break;
              }

            default:
              return WriteSize;
          }
        }
      }

      return WriteSize;
    }

    /// <summary>
    /// In memory mode only offset 0 works: Current reports the position, Begin rewinds to the first
    /// block, and End throws. In real-stream mode the call goes to OutStream, which is null when
    /// the output was set through SetSeqOutStream.
    /// </summary>
    public override long Seek( long offset, SeekOrigin seekOrigin )
    {
      long pos = 0;
      pos = 0;
      if( _realStreamMode )
      {
        if( OutStream == null )
        {
          throw new ArgumentNullException( "OutStream" );
        }

        return OutStream.Seek( offset, seekOrigin );
      }

      if( seekOrigin == SeekOrigin.Current )
      {
        if( offset != 0 )
        {
          throw new NotImplementedException( "offset != 0 with SeekOrigin.Current" );
        }
      }
      else if( seekOrigin == SeekOrigin.Begin )
      {
        if( offset != 0 )
        {
          throw new NotImplementedException( "offset != 0 with SeekOrigin.Begin" );
        }

        _curBlockIndex = 0;
        _curBlockPos = 0;
      }
      else
      {
        throw new NotImplementedException();
      }

      pos = checked( (long)this.GetPos() );
      return pos;
    }

    /// <summary>
    /// In real-stream mode the real stream is resized too; TotalSize is set in both modes, and a
    /// negative size throws OverflowException from the checked cast.
    /// </summary>
    public void SetSize( long newSize )
    {
      if( _realStreamMode )
      {
        if( OutStream == null )
        {
          throw new ArgumentNullException( "OutStream" );
        }

        OutStream.SetSize( newSize );
      }

      Blocks.TotalSize = checked( (ulong)newSize );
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

    public override void Flush()
    {
    }

    public override long Length
    {
      get
      {
        throw new NotImplementedException();
      }
    }

    public override void SetLength( long value )
    {
      SetSize( value );
    }

    public override int Read( byte[] buffer, int offset, int count )
    {
      throw new NotSupportedException();
    }

    private ulong GetPos()
    {
      // Example with 65536-byte blocks: block index 2 at offset 100 gives 2 * 65536 + 100 =
      // 131172.
      return checked( ( (ulong)_curBlockIndex * _memManager.GetBlockSize() + _curBlockPos ) );
    }

    /// <summary>
    /// Events are created only if missing, so handles already placed in wait sets stay the same;
    /// the first nonzero result is returned.
    /// </summary>
    public uint CreateEvents()
    {
      uint result;
      result = Threads.AutoResetEvent_CreateIfNotCreated( ref StopWritingEvent );

      if( result != MyWindows.S_OK )
      {
        return result;
      }

      return Threads.AutoResetEvent_CreateIfNotCreated( ref WriteToRealStreamEvent );
    }

    public void SetOutStream( IWriteStream outStream )
    {
      this.OutStream = outStream;
      OutSeqStream = outStream;
    }

    /// <summary>
    /// Sequential-only output clears OutStream, so Seek and SetSize in real-stream mode then throw
    /// ArgumentNullException.
    /// </summary>
    public void SetSeqOutStream( ISequentialWriteStream outStream )
    {
      OutStream = null;
      OutSeqStream = outStream;
    }

    public void ReleaseOutStream()
    {
    }

    public COutMemStream( CMemBlockManagerMt memManager )
    {
      Blocks = new CMemLockBlocks();

      this._memManager = memManager;
    }

    protected override void Dispose( bool explicitDispose )
    {
      if( this.OutStream != null )
      {
        this.OutStream.Dispose();
        OutStream = null;
      }

      if( this.OutSeqStream != null )
      {
        this.OutSeqStream.Dispose();
        OutSeqStream = null;
      }
    }

    /// <summary>
    /// Lets the manager send the switch request once per item; Init clears the flag.
    /// </summary>
    public bool WasUnlockEventSent()
    {
      return _unlockEventWasSent;
    }

    /// <summary>
    /// The writer picks this up the next time it runs out of blocks; until then it keeps buffering
    /// in memory.
    /// </summary>
    public void SetRealStreamMode()
    {
      _unlockEventWasSent = true;
      WriteToRealStreamEvent.Set();
    }

    /// <summary>
    /// The code is stored before the event is signaled, so the interrupted Write can report it.
    /// </summary>
    public void StopWriting( uint res )
    {
      StopWriteResult = res;
      StopWritingEvent.Set();
    }

    public override bool CanWrite
    {
      get { return true; }
    }

    public override bool CanSeek
    {
      get { return true; }
    }

    private CMemBlockManagerMt _memManager;

    /// <summary>
    /// Current write position: an index into Blocks.Blocks and a byte offset inside that block.
    /// </summary>
    uint _curBlockIndex;
    uint _curBlockPos;

    bool _realStreamMode;
    bool _unlockEventWasSent;

    AutoResetEvent StopWritingEvent;
    AutoResetEvent WriteToRealStreamEvent;
    uint StopWriteResult;

    CMemLockBlocks Blocks;

    ISequentialWriteStream OutSeqStream;
    IWriteStream OutStream;
  }
}
