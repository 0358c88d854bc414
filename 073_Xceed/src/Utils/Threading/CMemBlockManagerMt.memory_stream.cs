/*
 * Buffers writes in fixed-size blocks taken from a shared block manager, then switches to a real
 * output stream when told to. Write fills the current block and moves to the next one. When no
 * block is left it waits on events: a stop signal ends the write, a real-stream signal flushes all
 * buffered blocks to the output and carries on there, and the manager's semaphore lets it allocate
 * one more block. Init prepares the stream for a new item, DetachData hands the buffered blocks to
 * another holder, and Seek can only rewind to the start or report the position.
 */
using System;
using System.IO;
using System.Threading;

namespace Xceed.Utils.Threading
{
  internal partial class COutMemStream : Stream, IWriteStream, ISequentialWriteStream, IDisposable, ISeekStream
  {
    /// <summary>
    /// Hands the blocks back through the manager and turns lock mode on, so a later Write that runs
    /// past its blocks also waits on the manager's semaphore before allocating.
    /// </summary>
    public void Free()
    {
      this.Blocks.Free( this._memManager );
      this.Blocks.LockMode = true;
    }

    public void Init()
    {
      // Cleared first so that a real-stream signal left over from the previous item does not send
      // the next item straight to the output stream.
      this.WriteToRealStreamEvent.Reset();

      this._unlockEventWasSent = false;
      this._realStreamMode = false;
      this._disposed = false;

      // Free also turns lock mode back on; the cursor is reset after it, so the next Write starts
      // at offset zero of the first block.
      this.Free();

      this._curBlockPos = 0;
      this._curBlockIndex = 0;
    }

    public void DetachData( CMemLockBlocks blocks )
    {
      // Passes the buffered blocks into blocks through Detach; the Free that follows leaves this
      // stream empty and in lock mode for its next item.
      this.Blocks.Detach( blocks, this._memManager );
      this.Free();
    }

    public void WriteToRealStream()
    {
      // Copies the buffered bytes, one block size at a time, into the sequential output; a nonzero
      // result code becomes an IOException and leaves the blocks and the mode unchanged.
      uint res = this.Blocks.WriteToStream( this._memManager, this._memManager.GetBlockSize(), this.OutSeqStream );
      if( res != 0 )
        throw new IOException( "Writing buffered blocks to the output stream failed with code " + res + "." );
      this.Blocks.Free( this._memManager );
      // This also sets the real-stream event, so any Write waiting for blocks wakes up and
      // continues on the output stream.
      this.SetRealStreamMode();
    }

    /// <summary>
    /// Routes Stream.Write through the interface method; the count of bytes that method accepted is
    /// not passed on.
    /// </summary>
    public override void Write( byte[] data, int offset, int size )
    {
      ( ( ISequentialWriteStream ) this ).Write( data, offset, size );
    }

    int ISequentialWriteStream.Write( byte[] data, int offset, int size )
    {
      // In real-stream mode bytes skip the block buffer and go straight to the output stream, and
      // the disposed check below is not reached.
      if( this._realStreamMode )
      {
        return this.OutSeqStream.Write( data, offset, size );
      }

      if( this._disposed )
        throw new ObjectDisposedException( "OutMemStream" );

      int processedSize = 0;

      // Each pass copies as much as fits in the current block; when the cursor has moved past the
      // last allocated block, the pass waits for an event instead.
      while( size != 0 )
      {
        if( this._curBlockIndex < this.Blocks.Blocks.Size() )
        {
          byte[] outBuffer = this._memManager.Data;
          // Block entries are offsets into the manager's shared Data array; for example, block
          // offset 131072 with cursor 100 writes at 131172.
          UInt32 outBufferOffset = this.Blocks.Blocks[ this._curBlockIndex ] + this._curBlockPos;
          // Room left in the current block, clipped to size: with a block size of 65536, cursor
          // 65000 and size 1000, 536 bytes are copied and 464 are carried to the next block.
          UInt32 localProcessedSize = this._memManager.GetBlockSize() - this._curBlockPos;
          if (size < ( Int64 )localProcessedSize)
            localProcessedSize = ( UInt32 )size;

          System.Buffer.BlockCopy( data, offset, outBuffer, ( Int32 )outBufferOffset, ( Int32 )localProcessedSize );

          processedSize += ( Int32 )localProcessedSize;
          offset += ( Int32 )localProcessedSize;
          size -= ( Int32 )localProcessedSize;

          this._curBlockPos += localProcessedSize;

          // TotalSize only grows here, so writing again after a rewind does not shrink the
          // recorded length.
          UInt64 actualPosition = this.GetPos();
          if( actualPosition > this.Blocks.TotalSize )
            this.Blocks.TotalSize = actualPosition;

          // A full block moves the cursor to offset zero of the next index, which may not be
          // allocated yet; the next pass then waits.
          if( this._curBlockPos == this._memManager.GetBlockSize() )
          {
            this._curBlockIndex++;
            this._curBlockPos = 0;
          }
        }
        else
        {
          // In lock mode the wait includes the manager's semaphore at index 2, so a block is
          // allocated only when one is granted; without lock mode only the stop and real-stream
          // signals can wake it.
          System.Threading.WaitHandle[] events = this.Blocks.LockMode ? this.m_lockModeEvents : this.m_noLockModeEvents;

          int handle = System.Threading.WaitHandle.WaitAny( events );

          switch( handle )
          {
            // Stop signal: returns the count already buffered by this call.
            case 0:
              return processedSize;
            case 1:
              // Real-stream signal: the buffered blocks are flushed first so the output keeps its
              // order, then the rest of data goes directly to the output.
              this._realStreamMode = true;
              this.WriteToRealStream();

              Int32 processedSizeTemp = this.OutSeqStream.Write( data, offset, size );
              processedSize += processedSizeTemp;
              return processedSize;
            case 2:
              UInt32 newBlock = this._memManager.AllocateBlock();

              this.Blocks.Blocks.Add( newBlock );

              // A block offset of UInt32.MaxValue is treated as a failed allocation; the check
              // runs after the value has been added to the list.
              if( this.Blocks.Blocks.Back() == UInt32.MaxValue )
                throw new OutOfMemoryException();

              break;
            default:
              return processedSize;
          }
        }
      }

      return processedSize;
    }

    /// <summary>
    /// In buffered mode only two requests are accepted: Current with offset 0 reports the position,
    /// and Begin with offset 0 rewinds to block 0. Any other request throws. In real-stream mode
    /// the call goes to OutStream, which only SetOutStream fills.
    /// </summary>
    public override long Seek( long offset, SeekOrigin seekOrigin )
    {
      Int64 newPositionLong = 0;

      newPositionLong = 0;

      if( this._realStreamMode )
      {
        if( this.OutStream == null )
          throw new ArgumentNullException( "OutStream" );

        return ( ( ISeekStream )this.OutStream ).Seek( offset, seekOrigin );
      }
      else if( seekOrigin == SeekOrigin.Current )
      {
        if( offset != 0 )
          throw new NotImplementedException( "offset != 0 with SeekOrigin.Current" );
      }
      else if( seekOrigin == SeekOrigin.Begin )
      {
        if( offset != 0 )
          throw new NotImplementedException( "offset != 0 with SeekOrigin.Begin" );

        this._curBlockIndex = 0;
        this._curBlockPos = 0;
      }
      else
      {
        throw new NotImplementedException();
      }

      newPositionLong = ( Int64 )GetPos();

      return newPositionLong;
    }

    /// <summary>
    /// In real-stream mode the output stream is resized as well; in either mode the buffered
    /// TotalSize is then overwritten with newSize.
    /// </summary>
    public void SetSize( Int64 newSize )
    {
      if( this._realStreamMode )
      {
        if( this.OutStream == null )
          throw new ArgumentNullException( "OutStream" );

        ( ( ISeekStream )this.OutStream ).SetSize( newSize );
      }

      this.Blocks.TotalSize = ( UInt64 )newSize;
    }

    private UInt64 GetPos()
    {
      // For example, block index 2 with cursor 10 and a block size of 65536 gives 131082.
      return ( UInt64 )this._curBlockIndex * this._memManager.GetBlockSize() + this._curBlockPos;
    }
  }
}
