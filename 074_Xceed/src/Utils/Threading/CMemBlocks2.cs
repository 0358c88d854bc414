/*
 * Adds a Defined flag and a multithread item to a lock-mode block list.
 */
using Xceed.FileSystem.Threading;

namespace Xceed.Utils.Threading
{
  internal class CMemBlocks2 : CMemLockBlocks
  {
    public bool Defined = false;
    public IMultiThreadItem Item;
  }
}
