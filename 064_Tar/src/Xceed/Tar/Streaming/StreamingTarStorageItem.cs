/*
 * Gives an item's data size from its block count without reading the source stream.
 */
using System.IO;
using Xceed.Utils.Storage;

namespace Xceed.Tar.Streaming
{
  internal class StreamingTarStorageItem : TarStorageItem
  {
    public override long SkipData( ReadItemsSession readItemsSession, Stream source )
    {
      // Both casts make the multiplication 64-bit, so large block counts cannot overflow.
      return ( long )TarStorageHandler.BlockSize * ( long )DataBlockCount;
    }
  }
}
