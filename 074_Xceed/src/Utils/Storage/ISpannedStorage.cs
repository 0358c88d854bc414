/*
 * Describes storage that may span several disks: the file for the current disk, the split size,
 * whether spanning is allowed, and disk numbers with flags saying whether each is known.
 * ChangeDisk takes the target disk number by value. DoChangeDisk takes the number and the storage
 * file by ref, so an implementation can hand back a different number and file.
 */
using System.IO;



using Xceed.FileSystem;

namespace Xceed.Utils.Storage
{
  internal interface ISpannedStorage
  {
    #region Methods\Public

    AbstractFile StorageFile
    {
      get;
    }

    ulong SplitSize
    {
      get;
    }


    bool AllowSpanning
    {
      get;
    }

    uint CurrentDiskNumber
    {
      get;
    }

    bool IsOnLastDisk
    {
      get;
    }

    /// <summary>
    /// Each Have flag says whether the matching number property holds a known value.
    /// </summary>
    bool HaveCurrentDiskNumber
    {
      get;
    }

    uint LastDiskNumber
    {
      get;
    }

    bool HaveLastDiskNumber
    {
      get;
    }

    void ChangeDisk( FileSystemEventsSession session, uint diskNumber, DiskRequiredReason reason );
    void DoChangeDisk( FileSystemEventsSession session, ref uint diskNumber, DiskRequiredReason reason, ref AbstractFile storageFile );

    Stream OpenStorageFileForWriting();
    Stream OpenStorageFileForReading();

    #endregion
  }
}
