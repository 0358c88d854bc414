/*
 * Lists the blocks that together hold TotalSize bytes, each named by its byte offset in a block
 * manager's data array. The list can return its blocks to the manager or write them out in list
 * order.
 */
using System;

namespace Xceed.Utils.Threading
{
  internal class CMemBlocks
  {
    public CRecordVector<UInt32> Blocks = new CRecordVector<uint>();
    public UInt64 TotalSize;

    private void Free(CMemBlockManagerMt manager)
    {
      while (Blocks.Size() > 0)
      {
        manager.FreeBlock(Blocks.Back());
        Blocks.DeleteBack();
      }
      TotalSize = 0;
    }

    public void FreeOpt(CMemBlockManagerMt manager)
    {
      Free(manager);
      Blocks.ClearAndFree();
    }

    /// <summary>
    /// Every block but the last supplies blockSize bytes: with blockSize 1048576 and TotalSize
    /// 2500000, three blocks are written, the last with 402848 bytes.
    /// </summary>
    public UInt32 WriteToStream(CMemBlockManager manager, UInt32 blockSize, ISequentialWriteStream outStream)
    {
      UInt64 totalSize = TotalSize;
      UInt32 blockIndex = 0;

      while (totalSize > 0)
      {
        uint curSize = blockSize;
        
        if (totalSize < curSize)
        {
          curSize = (UInt32)totalSize;
        }


        if (blockIndex >= Blocks.Size())
        {
          return 0x80004005; // the buffer is not big enough
        }

        UInt32 error;
        if ((error = StreamUtils.WriteStream(outStream, manager.Data, (Int32)(Blocks[(Int32)blockIndex]), curSize)) != 0)
        {
          return error;
        }

        totalSize -= curSize;
        blockIndex++;
      }

      return 0;
    }
  }
}
