/*
 * Extends a block list with a lock mode that decides whether freeing a block also releases the
 * manager's semaphore.
 */
using System;

namespace Xceed.Utils.Threading
{
  internal class CMemLockBlocks : CMemBlocks
  {
    public bool LockMode=true;
   
    public void FreeBlock(int index, CMemBlockManagerMt memManager)
    {
	    memManager.FreeBlock(Blocks[index], LockMode);
	    // Marking the slot with UInt32.MaxValue makes any later free of it a no-op in the manager.
	    Blocks[index] = UInt32.MaxValue;
    }

    new public void Free(CMemBlockManagerMt memManager)
    {
	    while (Blocks.Size() > 0)
	    {
		    FreeBlock((int)(Blocks.Size()-1), memManager);
		    Blocks.DeleteBack();
	    }
	    TotalSize = 0;
    }

    public UInt32 SwitchToNoLockMode(CMemBlockManagerMt memManager)
    {
	    if (this.LockMode)
	    {
		    if (Blocks.Size() > 0)
		    {
			    UInt32 error;
			    // Releases the semaphore once per held block, since their later frees in no-lock
			    // mode will not.
			    if((error=memManager.ReleaseLockedBlocks( (int)Blocks.Size() ))!=0)
			    {
				    return error;
			    }
		    }
	    }
	    LockMode = false;
	    return 0;
    }

    public void Detach(CMemLockBlocks blocks, CMemBlockManagerMt memManager)
    {
	    blocks.Free(memManager);
	    blocks.LockMode = LockMode;
	    ulong totalSize = 0;
	    UInt32 blockSize = memManager.GetBlockSize();
	    for (int i=0, cnt = (int)Blocks.Size(); i<cnt; i++)
	    {
		    // Moves only the blocks needed for TotalSize: with 1 MiB blocks, a TotalSize of 1.5
		    // MiB and three blocks, two move and the third is freed.
		    if (totalSize < TotalSize)
			    blocks.Blocks.Add(Blocks[i]);
		    else
			    FreeBlock(i, memManager);
		    Blocks[i] = UInt32.MaxValue;
		    totalSize += blockSize;
	    }

      blocks.TotalSize = TotalSize;

      this.Free(memManager);
    }
  }
}
