/*
 * Wraps the base Storage around a ZipHandler and a storage file, but refuses to build items:
 * CreateItem always throws NotSupportedException.
 */
using System;
using Xceed.FileSystem;
using Xceed.Utils.Storage;

namespace Xceed.Zip
{
  internal class ZipPrefixStorage : Storage
  {
    public ZipPrefixStorage( ZipHandler handler,
                             AbstractFile storageFile )
        : base( handler, storageFile )
    {
    }

    protected override StorageItem CreateItem()
    {
      throw new NotSupportedException();
    }
  }
}
