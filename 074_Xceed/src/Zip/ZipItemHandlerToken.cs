/*
 * Wraps a ZipItemHandler in the generic StorageItemHandlerToken, adding no members of its own.
 */
using Xceed.Utils.Storage;

namespace Xceed.Zip
{
  internal sealed class ZipItemHandlerToken : StorageItemHandlerToken<ZipItemHandler>
  {
    public ZipItemHandlerToken( ZipItemHandler itemHandler )
      :
      base( itemHandler )
    {
    }
  }
}
