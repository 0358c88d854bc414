/*
 * Declares a Storage subclass built from a ZipHandler and a storage file, whose CreateItem refuses
 * to create items by throwing NotSupportedException.
 */
using System;
using Xceed.FileSystem;
using Xceed.Compression;
using Xceed.Utils.Storage;
using Xceed.Utils.Streams;

namespace Xceed.Zip
{
  internal class ZipPrefixStorage : Storage
  {
    public ZipPrefixStorage( ZipHandler handler, AbstractFile storageFile )
      : base( handler, storageFile )
    {
    }

    protected override StorageItem CreateItem()
    {
      throw new NotSupportedException();
    }
  }
}
