/*
 * Extends a pass-through, transient stream with its session and spanned storage, a settable switch
 * that allows breaks across disks, a write that does not break, locking, and disk changes.
 */
using System.IO;

using Xceed.FileSystem;
using Xceed.Utils.Streams;

namespace Xceed.Utils.Storage
{
  internal interface ISpannedStream : IPassThroughStream, ITransientStream
  {
    FileSystemEventsSession Session
    {
      get;
    }

    ISpannedStorage Storage
    {
      get;
    }

    #region Methods\Public

    #region Properties\Public

    bool AllowBreak
    {
      get;
      set;
    }

    #endregion

    #endregion

    void WriteNoBreak( Stream outerStream, byte[] buffer, int offset, int count );
    void Lock( long lockCount );

    #region Methods\Public

    #region Properties\Public

    #region Properties\Public

    uint DiskNumber
    {
      get;
    }

    #endregion

    #endregion

    #endregion

    #region Methods\Public

    /// <summary>
    /// Unlike ISpannedStorage.ChangeDisk, this takes no session, since the stream exposes its own
    /// Session.
    /// </summary>
    void ChangeDisk( uint diskNumber, DiskRequiredReason reason );

    #endregion
  }
}
