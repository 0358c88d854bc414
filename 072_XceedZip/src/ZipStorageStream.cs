/*
 * Storage stream for zip archives that hands the session, storage, inner stream and writing flag
 * to its base and keeps the owning handler for derived types.
 */
using System.IO;
using Xceed.FileSystem;
using Xceed.Utils.Storage;
using Xceed.Utils.Streams;

namespace Xceed.Zip
{
  internal class ZipStorageStream : StorageStream
  {
    protected ZipHandler ZipHandlerInternal;

    public ZipStorageStream( ZipHandler zipHandler, FileSystemEventsSession session, ISpannedStorage storage, Stream stream, bool writing )
      : base( session, storage, stream, writing )
    {
      ZipHandlerInternal = zipHandler;
    }
  }
}
