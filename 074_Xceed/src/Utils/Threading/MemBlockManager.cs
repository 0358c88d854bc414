/*
 * Hands out fixed-size blocks of one large byte array, each named by its byte offset, and keeps
 * the free ones in a list threaded through the array itself. The first four bytes of each free
 * block hold the offset of the next, and UInt32.MaxValue ends the list. The multithreaded subclass
 * guards the list with a lock and counts free lock-mode blocks in a semaphore and a counter. It
 * signals OutOfMemoryEvent when the counter reaches zero.
 */
using System;
using System.Threading;
using Xceed.FileSystem.Threading;

namespace Xceed.Utils.Threading
{
  internal class CMemBlockManager
  {
    public bool AllocateSpace(UInt32 numBlocks)
    {
      FreeSpace();
      // Each free block must hold a four-byte link, so blocks under 4 bytes are refused.
      if (_blockSize < 4 || numBlocks < 1)
        return false;

      UInt32 numReqBytes = numBlocks * _blockSize;

      // Catches 32-bit overflow: 4096 blocks of 1 MiB make 2^32, which wraps to 0, and 0 / 1048576
      // is not 4096.
      if (numReqBytes / _blockSize != numBlocks)
        return false;

      _data = new byte[numReqBytes];  //can throw OutOfMemoryException
      if (_data == null)
        return false;
      UInt32 currOffset = 0;
      UInt32 currBlock = 0;
      // Chains every block to the next: with 1 MiB blocks and three blocks, offset 0 holds
      // 1048576, offset 1048576 holds 2097152, and offset 2097152 holds the end marker.
      while (currBlock + 1 < numBlocks)
      {
        Buffer.BlockCopy(BitConverter.GetBytes(currOffset + _blockSize), 0, _data, (int)currOffset, sizeof(UInt32));
        currBlock++;
        currOffset += _blockSize;
      }
      Buffer.BlockCopy(BitConverter.GetBytes(UInt32.MaxValue), 0, _data, (int)currOffset, sizeof(UInt32));
      _headFree = 0;
      return true;
    }

    public void FreeSpace()
    {
      _data = null;
      _headFree = UInt32.MaxValue;
    }

    #region Extra CHROME Lines
    /// <summary>
    /// Pops the list head and makes its stored link the new head, and returns UInt32.MaxValue when
    /// no block is free. It is not synchronized by itself.
    /// </summary>
    public UInt32 _AllocateBlock()
    {
      if (_headFree == UInt32.MaxValue)
        return UInt32.MaxValue;

      UInt32 returnBlock = _headFree;

      _headFree = BitConverter.ToUInt32(_data, (Int32)_headFree);
      return returnBlock;
    }

    public void _FreeBlock(UInt32 p)
    {
      if (p == UInt32.MaxValue)
        return;

      // Pushes the block back by storing the old head in its first four bytes.
      Buffer.BlockCopy(BitConverter.GetBytes(_headFree), 0, _data, (int)p, sizeof(UInt32));
      _headFree = p;
    }
    #endregion Extra CHROME Lines

    public CMemBlockManager()
        : this(1 << 20)
    {
    }

    public CMemBlockManager(UInt32 blockSize)
    {
      _data = null;
      _blockSize = blockSize;
      _headFree = UInt32.MaxValue;
    }

    public UInt32 GetBlockSize()
    {
      return _blockSize;
    }

    public Byte[] Data
    {
      get { return _data; }
    }

    private Byte[] _data;
    private UInt32 _blockSize;
    private UInt32 _headFree;
  }

  internal class CMemBlockManagerMt : CMemBlockManager, IDisposable
  {
    public Semaphore Semaphore;
    public AutoResetEvent OutOfMemoryEvent;

    private object _criticalSection;

    private uint m_numFreeBlocks;
    /// <summary>
    /// The number of free blocks.
    /// </summary>
    public uint NumFreeBlocks
    {
      get { return m_numFreeBlocks; }
    }

    private uint m_numFreeBlocksThreshold;

    private bool m_numFreeBlocksThresholdMet; //This flag will not reset as long as it is not set to false by the AllocateBlock function.
    /// <summary>
    /// Returns true if the number of free blocks exceeds the determined threshold (1% of Size of the manager).
    /// </summary>
    public bool NumFreeBlocksThresholdMet
    {
      get { return m_numFreeBlocksThresholdMet; }
    }

    //Returns 0 if succeed or an error code otherwise.
    public UInt32 AllocateSpace(UInt32 numBlocks, UInt32 numNoLockBlocks)
    {
      if (numNoLockBlocks > numBlocks)
      {
        return 0x80070057; // Incorrect argument.
      }

      if (!AllocateSpace(numBlocks))
      {
        return 0x8007000E; // Not Enough memory
      }

      // No-lock blocks are allocated but kept out of the counter and the semaphore, which both
      // start at the lock-block count.
      UInt32 numLockBlocks = numBlocks - numNoLockBlocks;
      this.m_numFreeBlocks = numLockBlocks;

      this.m_numFreeBlocksThresholdMet = true;
      // One percent of the lock blocks, truncated, with a floor of 1: 250 blocks give 2 and 50
      // blocks give 1.
      this.m_numFreeBlocksThreshold = (UInt32)(numLockBlocks * .01);

      if (this.m_numFreeBlocksThreshold == 0)
      {
        this.m_numFreeBlocksThreshold = 1;
      }

      Threads.Semaphore_Close(ref this.Semaphore);
      return Threads.Semaphore_Create(ref this.Semaphore, numLockBlocks, numLockBlocks);
    }

    //Returns 0 if succeed or an error code otherwise.
    public UInt32 AllocateSpaceAlways(UInt32 desiredNumberOfBlocks, UInt32 numNoLockBlocks)
    {
      if (numNoLockBlocks > desiredNumberOfBlocks)
      {
        return 0x80070057; // Incorrect argument.
      }

      for (; ; )
      {
        if (this.AllocateSpace(desiredNumberOfBlocks, numNoLockBlocks) == 0)
        {
          break;
        }

        if (desiredNumberOfBlocks == numNoLockBlocks)
        {
          return 0x8007000E; // Not Enough memory.
        }

        // Halves only the lock-block part on each failure: 100 wanted with 4 no-lock blocks tries
        // 52, 28, 16, 10, 7, 5 and then 4, after which a failure returns the error.
        desiredNumberOfBlocks = numNoLockBlocks + (desiredNumberOfBlocks - numNoLockBlocks) / 2;
      }

      return 0;
    }

    new public void FreeSpace()
    {
      Threads.Semaphore_Close(ref this.Semaphore);
      base.FreeSpace();
    }

    /// <summary>
    /// Allocate a block if one available.
    /// </summary>
    /// <returns>uint: The number of the block allocated or UInt32.MaxValue</returns>
    public UInt32 AllocateBlock()
    {
      uint blockNumber;
      UInt32 numFreeBlocks = UInt32.MaxValue;
      lock (this._criticalSection)
      {
        blockNumber = this._AllocateBlock();
        numFreeBlocks = --this.m_numFreeBlocks;
      }

      // The event fires once when the count drops to zero, and again only after FreeBlock lifts
      // the count back to the threshold.
      if (numFreeBlocks == 0 && this.m_numFreeBlocksThresholdMet)
      {
        this.m_numFreeBlocksThresholdMet = false;
        this.OutOfMemoryEvent.Set();
      }

      return blockNumber;
    }

    public void FreeBlock(UInt32 p)
    {
      this.FreeBlock(p, true);
    }

    public void FreeBlock(UInt32 p, bool lockMode)
    {
      if (p == UInt32.MaxValue)
      {
        return;
      }

      lock (this._criticalSection)
      {
        this._FreeBlock(p);
        this.m_numFreeBlocks++;

        if (this.m_numFreeBlocks >= this.m_numFreeBlocksThreshold)
        {
          if (!this.m_numFreeBlocksThresholdMet)
          {
            this.m_numFreeBlocksThresholdMet = true;
          }
        }
      }

      // The semaphore release is skipped in no-lock mode, since SwitchToNoLockMode already
      // released those counts.
      if (lockMode)
      {
        Threads.Semaphore_Release1(this.Semaphore);
      }
    }

    public CMemBlockManagerMt()
        : this(1 << 20)
    {
    }

    public CMemBlockManagerMt(uint blockSize)
        : base(blockSize)
    {
      Threads.CriticalSection_Init(ref this._criticalSection);
      this.OutOfMemoryEvent = new AutoResetEvent(false);
    }

    #region IDisposable Members

    ~CMemBlockManagerMt()
    {
      this.Dispose(false);
    }

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Only explicit disposal closes the event and frees the array and semaphore; the null check
    /// makes a second call do nothing.
    /// </summary>
    protected virtual void Dispose(bool explicitDispose)
    {
      if (explicitDispose)
      {
        if (this.OutOfMemoryEvent != null)
        {
          this.OutOfMemoryEvent.Close();
          this.FreeSpace();
        }
      }

      this.OutOfMemoryEvent = null;
      this.Semaphore = null;
    }

    #endregion

    public UInt32 ReleaseLockedBlocks(Int32 number)
    {
      return Threads.Semaphore_ReleaseN(this.Semaphore, (UInt32)number);
    }
  }
}
