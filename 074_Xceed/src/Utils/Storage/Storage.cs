/*
 * Keeps the items of one storage file in a list sorted by disk and offset. It serves a reader a
 * window over one item's data, appends a new item's data through a write stream, and on Update
 * either rewrites headers and footers where they stand or rebuilds everything into a commit file.
 * When the file can't take a write directly, the item goes to a slave or prefix storage created by
 * the handler; those storages are moved in later, prefix items before this storage's items and
 * slave items after them. One cached read stream and one cached write stream are reused between
 * calls, with busy counts kept under the handler's lock token. Each public operation takes a
 * handler reference and gives it back, and each stream handed out keeps one reference until it is
 * closed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;

using Xceed.FileSystem;
using Xceed.Utils.Streams;

namespace Xceed.Utils.Storage
{
  [DebuggerDisplay("D={m_currentDisk} S={m_slave} {m_storageFile}")]
  internal abstract class Storage : IBatchUpdateable, ISpannedStorage
  {
    /// <summary>
    /// Sentinel with all bits set, meaning the disk number is not known; HaveCurrentDiskNumber,
    /// HaveLastDiskNumber and IsOnLastDisk compare against it.
    /// </summary>
    public const uint UnknownDiskNumberIndicator = 0xFFFFFFFF;
    public const uint LastDiskNumberIndicator = 0x00000000;

    /// <summary>
    /// Owner that supplies the lock token, reference counting, split and spanning settings, temp
    /// folder, item handlers, new slave storages and commit files.
    /// </summary>
    private StorageHandler m_handler;
    /// <summary>
    /// File that currently backs this storage; ChangeDisk, DiskChanged and the full-rewrite path of
    /// Update replace it.
    /// </summary>
    private AbstractFile m_storageFile;
    /// <summary>
    /// Batch-update object obtained by reflection in the constructor; BeginUpdate and EndUpdate
    /// forward to it only when it is non-null.
    /// </summary>
    private IBatchUpdateable m_storageBatch;

    /// <summary>
    /// One raw storage-file stream kept after a read window closes, so the next OpenRead on the
    /// same disk can skip reopening the file.
    /// </summary>
    private Stream m_cachedReadStream;
    /// <summary>
    /// Number of read windows handed out and not yet closed; Available needs it to be zero.
    /// </summary>
    private int m_busyReadStreams;
    /// <summary>
    /// Write stream kept after an item's write stream closes; the next OpenWrite or Update picks it
    /// up instead of opening the file again.
    /// </summary>
    private Stream m_cachedWriteStream;
    /// <summary>
    /// The one write stream in use; while it is set, OpenWrite won't write in place and sends the
    /// item to a slave storage.
    /// </summary>
    private Stream m_busyWriteStream;

    /// <summary>
    /// Sorted by StorageKey through mg_keyComparer, so Values is in key order; it also holds
    /// DiscardedStorageItem placeholders that still take up bytes.
    /// </summary>
    private SortedList<StorageKey, StorageItem> m_items;

    private bool m_requiresUpdate;
    /// <summary>
    /// Starts true and is only ever cleared by RequiresUpdate, RemoveItem and OpenWrite's removal;
    /// Update sets it back to true in its finally block.
    /// </summary>
    private bool m_canUpdateInPlace;

    /// <summary>
    /// Storages that hold prefix items; MoveItems moves their items to the destination before this
    /// storage's own items.
    /// </summary>
    private Queue<Storage> m_prefixStorages;
    /// <summary>
    /// Storages that take items OpenWrite could not write here; their items are moved after this
    /// storage's items by UpdateItems or MoveItems.
    /// </summary>
    private Queue<Storage> m_slaveStorages;

    private uint m_currentDisk;
    /// <summary>
    /// A slave reports no split size, no spanning, last disk 0 and always being on the last disk.
    /// </summary>
    private bool m_slave;

    /// <summary>
    /// When non-null, its location marks where MoveItems stops keeping items as they are and where
    /// a split commit file begins.
    /// </summary>
    private StorageItem m_firstUpdatedItem;
    /// <summary>
    /// Items that have a key (from AddItem) but no bytes written yet; UpdateEmptyItems writes a
    /// header, empty data and footer for each.
    /// </summary>
    private List<StorageItem> m_emptyItems;

    protected abstract StorageItem CreateItem();

    public Storage(StorageHandler handler, AbstractFile storageFile)
      : this(handler, storageFile, UnknownDiskNumberIndicator, false)
    {
    }
    public Storage(StorageHandler handler, AbstractFile storageFile, uint diskNumber)
      : this(handler, storageFile, diskNumber, false)
    {
    }
    /// <summary>
    /// Both handler and storageFile must be non-null. The static key comparer is already set up
    /// here even though it is declared at the end of the class, because static initializers run
    /// before the first instance is built.
    /// </summary>
    public Storage(StorageHandler handler, AbstractFile storageFile, uint diskNumber, bool slave)
    {
      if (handler == null)
        throw new ArgumentNullException("handler");
      if (storageFile == null)
        throw new ArgumentNullException("storageFile");

      m_slave = slave;
      m_items = new SortedList<StorageKey, StorageItem>(mg_keyComparer);
      m_emptyItems = new List<StorageItem>();
      m_canUpdateInPlace = true;
      m_prefixStorages = new Queue<Storage>();
      m_slaveStorages = new Queue<Storage>();

      m_handler = handler;
      m_storageFile = storageFile;
      m_currentDisk = diskNumber;

      try
      {
        // Reads the file's non-public instance property "BatchUpdateable". If the property is
        // missing, pi is null and the exception that follows sends control to the catch.
        PropertyInfo pi = storageFile.GetType().GetProperty("BatchUpdateable", BindingFlags.NonPublic | BindingFlags.Instance);
        m_storageBatch = pi.GetGetMethod(true).Invoke(m_storageFile, null) as IBatchUpdateable;
      }
      catch
      {
        //just to keep compatibility with old FileSystem dlls
        m_storageBatch = m_storageFile.RootFolder as IBatchUpdateable;
      }
    }

    /// <summary>
    /// A live view of the sorted list in key order, placeholders included; it reflects later
    /// additions and removals.
    /// </summary>
    public IList<StorageItem> Items
    {
      get
      {
        return m_items.Values;
      }
    }

    public IEnumerable<Storage> Slaves
    {
      get
      {
        return m_slaveStorages;
      }
    }

    public bool Slave
    {
      get
      {
        return m_slave;
      }
    }

    /// <summary>
    /// True only when no write stream and no read window is open; FindSlaveStorage and
    /// FindPrefixStorage reuse a storage only when it is Available.
    /// </summary>
    public bool Available
    {
      get
      {
        return m_busyWriteStream == null && m_busyReadStreams == 0;
      }
    }

    public bool CanUpdateInPlace
    {
      get
      {
        return m_canUpdateInPlace;
      }
    }

    public bool DoesRequireUpdate
    {
      get
      {
        return m_requiresUpdate;
      }
    }

    /// <summary>
    /// Only the first item in key order can be returned: it is kept if its Offset is not above 0,
    /// and later items can't replace it. The result is null when the list is empty or the first
    /// item starts past offset 0.
    /// </summary>
    public StorageItem FirstItem
    {
      get
      {
        StorageItem firstItem = null;

        foreach (StorageItem item in m_items.Values)
        {
          if (item.Location.Offset > 0)
            break;

          if (firstItem == null)
            firstItem = item;

          if (item.Location.TotalSize > 0)
            break;
        }

        return firstItem;
      }
    }

    public StorageHandler Handler
    {
      get
      {
        return m_handler;
      }
    }

    public ulong SplitSize
    {
      get
      {
        return this.Slave ? 0 : this.Handler.SplitSize;
      }
    }

    public bool AllowSpanning
    {
      get
      {
        return this.Slave ? false : this.Handler.AllowSpanning;
      }
    }

    public uint CurrentDiskNumber
    {
      get
      {
        return m_currentDisk;
      }
    }

    public uint LastDiskNumber
    {
      get
      {
        return this.Slave ? 0 : this.Handler.LastDiskNumber;
      }
    }

    /// <summary>
    /// Slaves are always on the last disk, and so is any storage with an unknown current or last
    /// disk. Example: last disk 3 and current disk 1 give false, which makes OpenWrite switch to
    /// disk 3 before appending.
    /// </summary>
    public bool IsOnLastDisk
    {
      get
      {
        if (this.Slave)
          return true;

        uint lastDiskNumber = this.LastDiskNumber;

        return
          (lastDiskNumber == UnknownDiskNumberIndicator) ||
          (m_currentDisk == UnknownDiskNumberIndicator) ||
          (m_currentDisk == lastDiskNumber);
      }
    }

    public bool HaveCurrentDiskNumber
    {
      get
      {
        return (m_currentDisk != UnknownDiskNumberIndicator);
      }
    }

    public bool HaveLastDiskNumber
    {
      get
      {
        return (this.LastDiskNumber != UnknownDiskNumberIndicator);
      }
    }

    /// <summary>
    /// Turns an unknown last disk number into 0, so ChangeDisk always gets a real disk index.
    /// </summary>
    public uint GetSafeLastDiskNumber()
    {
      uint lastDiskNumber = this.LastDiskNumber;

      if(lastDiskNumber != UnknownDiskNumberIndicator)
        return lastDiskNumber;
      else
        return 0;
    }

    public bool IsSplittingOrSpanning
    {
      get
      {
        return this.Slave ? false : m_handler.IsSplittingOrSpanning;
      }
    }

    public bool IsSplitOrSpanned
    {
      get
      {
        return this.Slave ? false : m_handler.IsSplitOrSpanned;
      }
    }

    /// <summary>
    /// The read session may be null (the base CreateReadItemsSession returns null); when it exists
    /// it gets the live item list. Any spanned stream found in the source's wrapper stack is passed
    /// down so readers can follow disk changes.
    /// </summary>
    public void ReadItems(FileSystemEventsSession session, Stream source)
    {
      if (source == null)
        throw new ArgumentNullException("source");

      ReadItemsSession readItemsSession = this.CreateReadItemsSession(session, source);

      if (readItemsSession != null)
        readItemsSession.Items = m_items;

      ISpannedStream ss = PassThroughStream.Find<ISpannedStream>(source);

      this.DoReadItems(session, readItemsSession, source, ss);
    }

    /// <summary>
    /// Reads items one after another until ReadItem reports the end of the storage. For each item
    /// it records the disk, skips the data to measure its size, reads the footer, registers the
    /// item under its key, and lets the handler attach an item handler that is then passed to
    /// OnItemRead.
    /// </summary>
    protected virtual void DoReadItems(FileSystemEventsSession session, ReadItemsSession readItemsSession, Stream source, ISpannedStream spannedStream)
    {
      bool endOfStorage = false;

      while (!endOfStorage)
      {
        StorageItem item = this.ReadItem(session, readItemsSession, source, spannedStream, ref endOfStorage);

        if (item != null)
        {
          StorageKey location = item.Location;

          // An override of ReadItem can return a final item with endOfStorage already set; that
          // item keeps only its offset and header size, and its data and footer are not read.
          if (!endOfStorage)
          {
            location.DiskNumber = item.DiskNumber();
            location.DataSize = item.SkipData(readItemsSession, source);
            location.FooterSize = item.ReadFooter(readItemsSession, source);
          }

          location.Storage = this;
          // Throws ArgumentException if another item already has an equal key under the comparer.
          m_items.Add(location, item);

          StorageItemHandler itemHandler;
          this.Handler.AddItem(item, out itemHandler);

          this.OnItemRead(session, readItemsSession, source, spannedStream, itemHandler);
        }
      }
    }

    /// <summary>
    /// Returns a stream limited to the item's data bytes, whose Close goes back through
    /// NotifyStream_ClosingReadStream. The reference and busy count taken here are given back
    /// there, or in the outer catch if opening fails.
    /// </summary>
    public Stream OpenRead(FileSystemEventsSession session, StorageItem item, object context)
    {
      StorageKey location = item.Location;

      if (!m_items.ContainsKey(location))
        throw new FileSystemInternalException("Item not found.");

      uint currentDisk = this.CurrentDiskNumber;
      uint requestedDisk = location.DiskNumber;
      long offset = location.Offset + location.HeaderSize;
      long size = location.DataSize;

      this.Handler.AddReference();
      // Completes and closes any cached write stream before the file is opened for reading.
      this.CloseCachedStreams(true);

      try
      {
        Stream stream;
        Stream processedStream = null;

        using (this.Handler.AcquireLockToken())
        {
          // Counted under the lock before any stream work, so Available is false while the open is
          // in progress.
          ++m_busyReadStreams;

          stream = null;

          if (m_cachedReadStream != null)
          {
            stream = m_cachedReadStream;
            m_cachedReadStream = null;

            // A cached stream can't be used from another disk, or if it is forward-only and
            // already past the data. Example: a forward-only stream at position 5000 can't reach
            // data that starts at 1200, so it is closed.
            if ((requestedDisk != currentDisk) ||
              ((stream is ForwardSeekableStream) && (offset < stream.Position)))
            {
              //ChangeDisk() will need to be made, dispose of the cached stream
              stream.Close();
              stream = null;
            }
          }
        }

        if (stream == null)
        {
          if (requestedDisk != currentDisk)
            this.ChangeDisk(session, requestedDisk, DiskRequiredReason.Reading);

          // Opened only after any disk change, so m_storageFile already names the requested disk's
          // file.
          stream = this.OnOpenReadOpenStorageFile();
        }

        try
        {
          processedStream = this.OnStorageFileOpened(session, stream, false);
          processedStream = this.OnReadStreamOpened(session, item, processedStream, context);

          processedStream = this.OnPreparingReadStream(session, item, processedStream, context);

          // Computed again after the hooks, which receive the item and may change its location.
          offset = location.Offset + location.HeaderSize;
          size = location.DataSize;

          if (processedStream.Position != offset)
          {
            // A forward-only stream can still move ahead to the offset; only a stream that can't
            // seek and is already past the offset fails.
            if (processedStream.CanSeek || (processedStream.Position < offset))
              processedStream.Seek(offset, SeekOrigin.Begin);
            else
              throw new FileSystemInternalException("A non-seekable stream was open on a file, with a position already behind the target offset.");
          }

          // The raw storage stream is attached as user data so the closing handler can cache it or
          // close it; the processed wrappers are not kept.
          NotifyStream ns = new NotifyStream(processedStream, stream);
          ns.Transient = true;
          ns.ClosingStream += this.NotifyStream_ClosingReadStream;

          // The window starts at offset and covers size bytes, so the reader sees only this item's
          // data.
          return new WindowStream(ns, offset, size);
        }
        catch(Exception exception)
        {
          // Closing the outermost stream that exists also covers the raw stream, because the
          // processed stream was built on top of it.
          if (processedStream != null)
            processedStream.Close();
          else
            stream.Close();

          // This wrapped exception is caught and wrapped again by the outer catch below, which
          // also undoes the busy count and the reference.
          throw new Exception("Storage.OpenRead(): When attempting to prepare the opened stream for reading.",
                              exception);
        }
      }
      catch(Exception exception)
      {
        using(this.Handler.AcquireLockToken())
        {
          --m_busyReadStreams;
        }
        this.Handler.ReleaseReference();

        throw new Exception("Storage.OpenRead(): When attempting to open the stream.", exception);
      }
    }

    /// <summary>
    /// Tries to open the file with read-and-write sharing, then read sharing only, then no sharing;
    /// it steps down only when the file system reports the mode as not supported. Any other
    /// exception reaches the caller. A stream that can't seek is wrapped so forward seeks still
    /// work.
    /// </summary>
    public Stream OnOpenReadOpenStorageFile()
    {
      Stream stream = null;
      FileSystemEvents fileSystemEvents = FileSystemEvents.Empty;
      FileOptions opts = FileOptions.SequentialScan;

      try
      {
        //Normal archive access
        stream = m_storageFile.OpenRead(fileSystemEvents,
                                        null,
                                        FileShare.Read | FileShare.Write,
                                        opts);
      }
      catch(FileSystemNotSupportedException)
      {
        try
        {
          stream = m_storageFile.OpenRead(fileSystemEvents,
                                          null,
                                          FileShare.Read,
                                          opts);
        }
        catch(FileSystemNotSupportedException)
        {
          stream = m_storageFile.OpenRead(fileSystemEvents,
                                          null,
                                          FileShare.None,
                                          opts);
        }
      }

      if ((!stream.CanSeek) && !(stream is ForwardSeekableStream))
        stream = new ForwardSeekableStream(stream);

      return stream;
    }

    public void RequiresUpdate(StorageItem item)
    {
      this.RequiresUpdate(item, true);
    }

    /// <summary>
    /// Marks the storage as needing Update and decides whether Update may still write in place. A
    /// null item only sets the flags and notifies the handler.
    /// </summary>
    public void RequiresUpdate(StorageItem item, bool allowAdd)
    {
      this.Handler.AddReference();
      try
      {
        m_requiresUpdate = true;

        if (item != null)
        {
          StorageKey location = item.Location;

          // RemoveItem below also turns off in-place update if the discarded item took up bytes,
          // because a placeholder then takes its key.
          if (item.State == StorageItemState.Discarded)
          {
            //can't update in-place if we have data or we are split/spanned

            m_canUpdateInPlace &= (location.TotalSize == 0) ||
                                  (!this.IsSplitOrSpanned && !this.IsSplittingOrSpanning);

            this.RemoveItem(item);
          }
          else if ((item.State & StorageItemState.NeedUpdate) != 0)
          {
            // An item with no storage is given a key after the current last item and waits in
            // m_emptyItems; when allowAdd is false it stays out of the list.
            if (allowAdd && (location.Storage == null))
              this.AddItem(item);

            // A repacked item's data may change size, so its bytes can't be rewritten where they
            // stand.
            m_canUpdateInPlace &= (item.State != StorageItemState.NeedRepack);

            // A prefix item must come before the other items. Updating in place stays possible
            // only if this item is the first item or sorts before it.
            if (item.IsPrefixItem && m_canUpdateInPlace)
            {
              StorageItem firstItem = this.FirstItem;

              if ((firstItem != null) && (firstItem != item))
                m_canUpdateInPlace = (location < firstItem.Location);
            }

            //can't update in-place if we have data or we are split/spanned
            m_canUpdateInPlace &= (!this.IsSplitOrSpanned && !this.IsSplittingOrSpanning);

            // A header is rewritten only into the bytes it already holds. Example: a header stored
            // as 46 bytes that now needs 50 blocks in-place update; a HeaderSize of 0 means
            // nothing is written yet, so there is no limit.
            m_canUpdateInPlace = m_canUpdateInPlace &&
                                 ((location.HeaderSize == 0) || (location.HeaderSize == item.CurrentHeaderSize));
          }
        }

        this.Handler.RequiresUpdate();
      }
      finally
      {
        this.Handler.ReleaseReference();
      }
    }

    public Stream CreateWrite(FileSystemEventsSession session, StorageItem item)
    {
      return this.OpenWrite(session, item, true);
    }

    public Stream OpenWrite(FileSystemEventsSession session, StorageItem item)
    {
      return this.OpenWrite(session, item, false);
    }

    /// <summary>
    /// With createWrite false the item must already belong to this storage and is removed first. If
    /// it already took up bytes, that leaves a placeholder and turns off in-place update, so its
    /// new data goes to a slave storage.
    /// </summary>
    public virtual Stream OpenWrite(FileSystemEventsSession session, StorageItem item, bool createWrite)
    {
      if (!createWrite && (item.Location.Storage != this))
        throw new FileSystemInternalException("Opening invalid storage for writing.");

      this.Handler.AddReference();
      try
      {
        Stream result = null;

        if (!createWrite)
          this.RemoveItem(item);

        // Only one write stream may be open at a time; a busy write stream or in-place being off
        // sends the item to a slave.
        if (m_canUpdateInPlace && (m_busyWriteStream == null))
        {
          //maybe we can update in place..
          try
          {
            if (m_cachedWriteStream != null)
            {
              result = m_cachedWriteStream;
              m_cachedWriteStream = null;
            }
            else
            {
              // New data is appended after the last item, so a storage that is not on its last
              // disk must move there first, unless the hook clears the flag.
              bool needsUpdatingEvent = !this.IsOnLastDisk;

              this.OnDeterminingStorageFileForWriting(session, item, ref needsUpdatingEvent);

              if (needsUpdatingEvent)
              {
                uint lastDisk = this.GetSafeLastDiskNumber();
                this.ChangeDisk(session, lastDisk, DiskRequiredReason.Updating);
              }

              result = this.OpenWriteStorageFile();

              if (result != null)
                result = this.OnStorageFileOpened(session, result, true);
            }
          }
          catch
          {
            result = null;
          }
        }

        if (result == null)
        {
          //use a new storage
          Storage slave = this.FindSlaveStorage(item);

          // The item is reset to an unplaced NeedUpdate item so that the slave's RequiresUpdate
          // adds it when its location has no storage; the slave's OpenWrite then checks that the
          // item belongs to it.
          item.Location.Clear();
          item.State = StorageItemState.NeedUpdate;
          slave.RequiresUpdate(item);

          result = slave.OpenWrite(session, item);

          return result;
        }

        uint requestedDisk = this.NextDisk;
        // The end of the last item in key order, or 0 when there are no items.
        long offset = this.NextOffset;

        // A seekable stream moves to the offset. A PositionedStream must already be there. Any
        // other stream is wrapped so its reported positions start at the offset, which DataSize
        // and later offsets depend on.
        if (result.CanSeek)
          result.Seek(offset, SeekOrigin.Begin);
        else if (result is PositionedStream)
        {
          if (offset != result.Position)
            throw new FileSystemInternalException("Invalid position while writing item to a non-seekable stream.");
        }
        else
          result = new PositionedStream(result, offset);

        // Stored before the transient wrapper is added; when the item's stream closes, this inner
        // stream becomes the cached write stream.
        m_busyWriteStream = result;

        result = new TransientStream(result);

        // Copied because UpdateEmptyItems removes entries from m_emptyItems while it walks the
        // list. Pending empty items are written first, and the new item starts where they end.
        List<StorageItem> emptyItems = new List<StorageItem>(m_emptyItems);
        offset = this.UpdateEmptyItems(emptyItems, result, offset);

        //specifically set here so we can access ProcessedHeader
        item.Location.Clear();
        item.Location.Offset = offset;
        // The header goes to the unprepared stream before OnPreparingWriteStream wraps it, so only
        // the item's data passes through the prepared wrapper.
        item.Location.HeaderSize = item.WriteHeader(result);

        result = this.OnPreparingWriteStream(result);

        NotifyStream ns = new NotifyStream(result, item);
        ns.Transient = true;
        ns.WritingToStream += this.NotifyStream_WritingToStream;
        ns.ClosingStream += this.NotifyStream_ClosingWriteStream;

        // Taken for the returned stream and given back in NotifyStream_ClosingWriteStream; the
        // reference taken at the top is given back in finally.
        this.Handler.AddReference();   //for this write stream

        return ns;
      }
      finally
      {
        this.Handler.ReleaseReference();
      }
    }

    /// <summary>
    /// Can return null: when an existing, non-empty file would be opened without seeking but the
    /// format has an ending header. For a missing or empty file it creates the file, falls back
    /// from read sharing to no sharing, and deletes the file if no stream was obtained.
    /// </summary>
    public Stream OpenWriteStorageFile()
    {
      Stream result = null;

      FileSystemEvents fileSystemEvents = FileSystemEvents.Empty;
      FileOptions opts = FileOptions.SequentialScan;

      if (m_storageFile.Exists && (m_storageFile.Size != 0))
      {
        result = m_storageFile.OpenWrite(fileSystemEvents,
                                         null,
                                         false,
                                         FileShare.Read,
                                         opts);

        // A format with an ending header is not written through a stream that can't seek, so null
        // is returned and the caller uses a slave storage.
        if (this.HasEndingHeader && !result.CanSeek)
        {
          result.Close();
          result = null;
        }
      }
      else
      {
        // Creating and opening the file is grouped as one batch on the storage's file system
        // object.
        using (new AutoBatchUpdate(m_storageBatch))
        {
          if (!m_storageFile.Exists)
          {
            this.OnCreatingStorageFile();

            m_storageFile.Create();
          }

          // Files with a host file are opened without sharing; others first try to allow readers.
          FileShare fileShare = (m_storageFile.HostFile == null) ? FileShare.Read : FileShare.None;

          try
          {
            result = m_storageFile.OpenWrite(fileSystemEvents,
                                             null,
                                             true,
                                             fileShare,
                                             opts);
          }
          catch
          {
            if (fileShare == FileShare.None)
              throw;
            else
            {
              // try without sharing at this point
              result = m_storageFile.OpenWrite(fileSystemEvents,
                                                null,
                                                true,
                                                FileShare.None,
                                                opts);
            }
          }
          finally
          {
            // Runs on both success and failure, so a file created for a write that never got a
            // stream is removed before any exception reaches the caller. Errors from the delete
            // are not reported.
            if (result == null)
            {
              try
              {
                m_storageFile.Delete();
              }
              catch( Exception ex )
              {
                ex.GetType();   //just here to remove an unread & undiagnosable warning
              }
            }
          }
        }
      }

      
      return result;
    }

    /// <summary>
    /// Writes pending changes either in place, by patching headers and footers and appending new
    /// items, or by rebuilding the whole storage into a commit file with MoveItems. Both paths end
    /// with Complete on the update stream. The finally block closes that stream and resets the
    /// update flags even when an error is thrown.
    /// </summary>
    public virtual void Update(FileSystemEventsSession session)
    {
      CommitFile commitFile = null;
      Stream updateStream = null;
      FileSystemEvents fileSystemEvents = FileSystemEvents.Empty;
      FileShare fileShare = FileShare.None;
      FileOptions opts = FileOptions.SequentialScan;

      try
      {
        if (m_canUpdateInPlace)
        {
          // Items waiting in slave storages must be moved in, so their presence alone makes an
          // update necessary.
          bool needUpdate = (m_slaveStorages.Count > 0);
          bool needUpdateInPlace = false;

          foreach (StorageItem itemToUpdate in m_items.Values)
          {
            if ((itemToUpdate.State & StorageItemState.NeedUpdate) != 0)
            {
              needUpdate = true;

              // A flagged item that already has bytes on disk needs a seek back to rewrite its
              // header; a repacked item can't be patched in place, so it doesn't count.
              if ((itemToUpdate.State != StorageItemState.NeedRepack) && (itemToUpdate.Location.TotalSize > 0))
              {
                needUpdateInPlace = true;
                break;
              }
            }
          }

          needUpdate = this.OnUpdateIsUpdateNeeded(session, needUpdate, ref needUpdateInPlace);

          // Nothing to write: any cached write stream is completed and closed, and the finally
          // block still resets the flags.
          if (!needUpdate)
          {
            this.CloseCachedStreams(true);
            return;
          }

          //regardless of needUpdateInPlace we will need to update the cached stream with the new offset values

          if (m_cachedWriteStream != null)
          {
            updateStream = m_cachedWriteStream;
            m_cachedWriteStream = null;
          }
          else
          {
            long origSize = 0;

            if (m_storageFile.Exists)
            {
              origSize = m_storageFile.Size;

              try
              {
                // If the existing file can't be opened for writing, updateStream stays null and
                // the full rewrite into a commit file runs instead.
                updateStream = m_storageFile.OpenWrite(fileSystemEvents,
                                                       null,
                                                       false,
                                                       fileShare,
                                                       opts);
              }
              catch
              {
                //we'll just try for a full update in a temp file
                updateStream = null;
              }
            }
            else
            {
              this.OnCreatingStorageFile();
              updateStream = m_storageFile.CreateWrite(fileSystemEvents,
                                                       null,
                                                       fileShare,
                                                       opts);
            }

            if (updateStream != null)
            {
              updateStream = this.OnStorageFileOpened(session, updateStream, true);
              updateStream = this.OnUpdateStreamOpened(session, updateStream, null);
            }

            // Without seeking, the old size must be known (-1 means unknown) and no ending header
            // may need rewriting. The stream is then wrapped so positions start at the old end of
            // the file. Example: a 4096-byte file makes the stream report position 4096.
            if ((updateStream != null) && !updateStream.CanSeek)
            {
              if ((origSize == -1) || ((origSize > 0) && this.HasEndingHeader))
              {
                updateStream.Close();
                updateStream = null;
              }
              else
                updateStream = new PositionedStream(updateStream, origSize);
            }
          }

          // Appending alone can work without seeking, but rewriting a header that is already on
          // disk can't, so the full rewrite is used.
          if ((updateStream != null) && !updateStream.CanSeek)
          {
            if (needUpdateInPlace)
            {
              updateStream.Close();
              updateStream = null;
            }
          }
        }

        if (updateStream == null)
        {
          this.CloseCachedStreams(session, true);

          bool isSplittingOrSpanning = this.IsSplittingOrSpanning;
          bool isSplitOrSpanned = this.IsSplitOrSpanned;

          m_storageFile = this.OnUpdateCreatingCommitFile(session,
                                                          this.m_storageFile,
                                                          this.Handler.TempFolder);

          // A storage that isn't split or spanned rebuilds into a commit file matching its storage
          // file. A split or spanned one starts its commit file at the first updated item's disk,
          // or disk 0.
          if (!isSplittingOrSpanning && !isSplitOrSpanned)
            commitFile = this.Handler.CreateNewCommitFile(m_storageFile, this.Handler.TempFolder);
          else
          {
            uint firstDisk;
            if (m_firstUpdatedItem != null)
              firstDisk = m_firstUpdatedItem.Location.DiskNumber;
            else
              firstDisk = 0;

            commitFile = this.Handler.CreateNewCommitFile(session,
                                                          this,
                                                          firstDisk,
                                                          this.Handler.TempFolder);
          }

          updateStream = commitFile.OpenWrite(fileSystemEvents,
                                              null,
                                              true,
                                              fileShare,
                                              opts);

          updateStream = this.OnUpdateStreamOpened(session, updateStream, commitFile);

          if (!updateStream.CanSeek)
            updateStream = new PositionedStream(updateStream);

          // This storage is both the source and the destination: MoveItems clears its list and
          // adds each item back with its new location.
          this.MoveItems(session, updateStream, this);
        }
        else
        {
          if ((!updateStream.CanSeek) && !(updateStream is PositionedStream))
            updateStream = new PositionedStream(updateStream);

          this.UpdateItems(session, updateStream);
        }

        

        // Runs only after a successful update; the finally block below runs either way.
        this.Complete(session, updateStream);
      }
      finally
      {
        if (updateStream != null)
          updateStream.Close();

        m_requiresUpdate = false;
        m_canUpdateInPlace = true;
        m_firstUpdatedItem = null;
      }
    }

    /// <summary>
    /// Closes the cached read stream of this storage and, recursively, of its slave storages;
    /// cached write streams and prefix storages are not touched.
    /// </summary>
    public void FinalRelease()
    {
      if (m_cachedReadStream != null)
      {
        m_cachedReadStream.Close();
        m_cachedReadStream = null;
      }

      foreach (Storage slave in m_slaveStorages)
        slave.FinalRelease();
    }

    /// <summary>
    /// Dequeues every prefix and slave storage, so both queues are empty afterwards; each one is
    /// cleaned up recursively together with its own slaves.
    /// </summary>
    public void CleanUpSlaveStorages()
    {
      while (m_prefixStorages.Count > 0)
      {
        Storage slave = m_prefixStorages.Dequeue();
        this.CleanUpSlaveStorage(slave);
      }

      while (m_slaveStorages.Count > 0)
      {
        Storage slave = m_slaveStorages.Dequeue();
        this.CleanUpSlaveStorage(slave);
      }
    }

    private void CleanUpSlaveStorage(Storage slave)
    {
      slave.CleanUpSlaveStorages();
      // The slave's cached write stream is closed without Complete, since the slave's file is
      // deleted next.
      slave.CloseCachedStreams(false);

      //delete the file, even if we updated in place.
      if (slave.m_storageFile.Exists)
        slave.m_storageFile.Delete();
    }

    /// <summary>
    /// Records a disk switch made elsewhere. The cached read stream is dropped because it belongs
    /// to the old file; the cached write stream is kept.
    /// </summary>
    public virtual void DiskChanged(bool writing, uint diskNumber, AbstractFile storageFile)
    {
      m_storageFile = storageFile;
      m_currentDisk = diskNumber;

      this.CloseCachedReadStreams();
    }

    /// <summary>
    /// Prefix items go to a prefix storage, so their data ends up before this storage's items when
    /// storages are merged; other items go to a slave storage.
    /// </summary>
    public Storage FindSlaveStorage(StorageItem item)
    {
      Storage result;

      if (!item.IsPrefixItem)
        result = this.FindSlaveStorage();
      else
        result = this.FindPrefixStorage();

      return result;
    }

    public void BeginUpdate(FileSystemEvents events, object userData)
    {
      if (m_storageBatch != null)
        m_storageBatch.BeginUpdate(events, userData);
    }

    public void BeginUpdate()
    {
      if (m_storageBatch != null)
        m_storageBatch.BeginUpdate();
    }

    public void EndUpdate(FileSystemEvents events, object userData)
    {
      if (m_storageBatch != null)
        m_storageBatch.EndUpdate(events, userData);
    }

    public void EndUpdate()
    {
      if (m_storageBatch != null)
        m_storageBatch.EndUpdate();
    }

    protected virtual bool HasEndingHeader
    {
      get
      {
        return false;
      }
    }

    protected AbstractFile StorageFile
    {
      get
      {
        return m_storageFile;
      }
    }

    /// <summary>
    /// Gives a new item a zero-size key after the last item, on that item's disk, and queues it as
    /// empty until UpdateEmptyItems writes its bytes. Adding throws if the key collides under the
    /// comparer.
    /// </summary>
    protected virtual void AddItem(StorageItem item)
    {
      this.Handler.AddReference();
      try
      {
        item.Location.Clear();
        item.Location.DiskNumber = this.NextDisk;
        item.Location.Offset = this.NextOffset;
        item.Location.Storage = this;

        m_items.Add(item.Location, item);
        m_emptyItems.Add(item);
      }
      finally
      {
        this.Handler.ReleaseReference();
      }
    }

    /// <summary>
    /// Removes the item from the list and from the empty queue, leaves it Unassigned, and clears
    /// its storage.
    /// </summary>
    protected virtual void RemoveItem(StorageItem item)
    {
      this.Handler.AddReference();
      try
      {
        StorageKey location = item.Location;

        m_items.Remove(location);
        m_emptyItems.Remove(item);

        if (location.TotalSize > 0)
        {
          //Ideally, you would want to re-use these locations, but that's not implemented
          DiscardedStorageItem dsi = new DiscardedStorageItem(item);

          // The placeholder keeps the removed bytes in the list, so NextOffset still points past
          // them. Turning off in-place update sends the next Update through the full rewrite.
          m_items.Add(dsi.Location, dsi);
          m_canUpdateInPlace = false;
        }

        item.State = StorageItemState.Unassigned;
        location.Storage = null;
      }
      finally
      {
        this.Handler.ReleaseReference();
      }
    }

    protected virtual ReadItemsSession CreateReadItemsSession(FileSystemEventsSession session, Stream source)
    {
      return null;
    }

    /// <summary>
    /// The offset is taken before the header is read, so it points at the header's first byte. A
    /// header size of 0 means no more items, and nothing is returned.
    /// </summary>
    protected virtual StorageItem ReadItem(FileSystemEventsSession session, ReadItemsSession readItemsSession, Stream source, ISpannedStream spannedStream, ref bool endOfStorage)
    {
      StorageItem item = this.CreateItem();

      item.Location.Offset = source.Position;
      item.Location.HeaderSize = item.ReadHeader(readItemsSession, source);

      if (item.Location.HeaderSize == 0)
      {
        endOfStorage = true;
        return null;
      }

      return item;
    }

    /// <summary>
    /// Builds an empty event session so the Complete hook always gets a non-null one.
    /// </summary>
    protected virtual void CloseCachedStreams(bool complete)
    {
      FileSystemEventsSession session = FileSystemEvents.Empty.CreateSession(null, null);
      this.CloseCachedStreams(session, complete);
    }

    /// <summary>
    /// With complete true, the Complete hook finishes the cached write stream before it is closed.
    /// The stream is closed and cleared even if Complete throws.
    /// </summary>
    protected virtual void CloseCachedStreams(FileSystemEventsSession session, bool complete)
    {
      using (this.Handler.AcquireLockToken())
      {
        if (m_cachedWriteStream != null)
        {
          try
          {
            if (complete)
              this.Complete(session, m_cachedWriteStream);
          }
          finally
          {
            m_cachedWriteStream.Close();
            m_cachedWriteStream = null;
          }
        }
      }
    }

    protected virtual void CloseCachedReadStreams()
    {
      using (this.Handler.AcquireLockToken())
      {
        if (m_cachedReadStream != null)
        {
          m_cachedReadStream.Close();
          m_cachedReadStream = null;
        }
      }
    }

    protected virtual void Complete(FileSystemEventsSession session, Stream stream)
    {

    }

    /// <summary>
    /// Walks the given items in order and removes each one from both collections, since its key
    /// changes. Items flagged NeedUpdate are written at the running offset and added back under
    /// their new key; Discarded items are dropped; any other state throws. Example: offset 2000
    /// with a 30-byte header, no data and a 16-byte footer moves the offset to 2046.
    /// </summary>
    protected virtual long UpdateEmptyItems(IEnumerable<StorageItem> emptyItems, Stream destStream, long offset)
    {
      foreach (StorageItem emptyItem in emptyItems)
      {
        StorageKey location = emptyItem.Location;

        m_items.Remove(location);
        m_emptyItems.Remove(emptyItem);

        if ((emptyItem.State & StorageItemState.NeedUpdate) != 0)
        {
          location.Offset = offset;
          location.HeaderSize = emptyItem.WriteHeader(destStream);
          location.DataSize = emptyItem.WriteEmptyData(destStream);
          location.FooterSize = emptyItem.WriteFooter(destStream);

          offset += location.TotalSize;

          m_items.Add(location, emptyItem);
        }
        else if (emptyItem.State != StorageItemState.Discarded)
          throw new FileSystemInternalException("Unexpected item state: '" + emptyItem.State.ToString() + "'.");
      }

      return offset;
    }

    /// <summary>
    /// Patches flagged items that already have bytes, in their existing header and footer space,
    /// leaving their data alone. Items with no bytes and discarded items are gathered, written or
    /// dropped after the last item, and then slave storages are appended. Event hooks are skipped
    /// when session is null.
    /// </summary>
    protected virtual void UpdateItems(FileSystemEventsSession session, Stream destStream)
    {
      IList<StorageItem> noLocationItems = new List<StorageItem>();
      long lastOffset = 0;

      // Cleared because the empty items are still in m_items and are handled below through
      // noLocationItems.
      m_emptyItems.Clear();

      foreach (StorageItem item in m_items.Values)
      {
        if ((item.State & StorageItemState.NeedUpdate) != 0)
        {
          if (item.Location.TotalSize == 0)
            noLocationItems.Add(item);
          else
          {
            if (session != null)
              this.OnPrepartingItemUpdate(session, item, item.Location.HeaderSize + item.Location.FooterSize, destStream);

            if (this.CurrentDiskNumber != item.Location.DiskNumber)
              this.ChangeDisk(session, item.Location.DiskNumber, DiskRequiredReason.Updating);

            //originally we updated all data at the same time, instead of header, then footer
            //it was split up to assist with data repacking wrt changing data size

            destStream.Seek(item.Location.Offset, SeekOrigin.Begin);
            // Written into the existing header size; RequiresUpdate only allowed in-place update
            // when the new header matches that size.
            item.WriteHeader(destStream, item.Location.HeaderSize);

            if (session != null)
              this.OnUpdatingItem(session, item, item.Location.HeaderSize);

            if (item.Location.FooterSize > 0)
            {
              // Skips the data bytes, which aren't rewritten, to reach the footer.
              destStream.Seek(item.Location.DataSize, SeekOrigin.Current);
              item.WriteFooter(destStream, item.Location.FooterSize);

              if (session != null)
                this.OnUpdatingItem(session, item, item.Location.FooterSize);
            }

            if (session != null)
              this.OnItemUpdated(session, item, destStream);
          }
        }
        else if (item.State == StorageItemState.Discarded)
          noLocationItems.Add(item);

        // Ends up as the end offset of the last item in key order that has bytes, which is where
        // new items are appended.
        if (item.Location.TotalSize > 0)
          lastOffset = item.Location.Offset + item.Location.TotalSize;
      }

      if (lastOffset > 0)
      {
        if (destStream.CanSeek)
          destStream.Seek(lastOffset, SeekOrigin.Begin);
        else if (destStream.Position != lastOffset)
          throw new FileSystemInternalException("A non-seekable stream was used to update an archive in-place.");
      }

      lastOffset = this.UpdateEmptyItems(noLocationItems, destStream, lastOffset);
      this.MoveSlaveStorages(session, destStream, this);
    }

    /// <summary>
    /// Copies items into destStream and adds them to destStorage with their new locations.
    /// Unchanged items are gathered into runs copied as raw bytes; flagged items get a new header,
    /// their data (repacked if needed) and a new footer. Prefix storages are moved first and slave
    /// storages last, and the source stream is closed even on failure.
    /// </summary>
    protected virtual void MoveItems(FileSystemEventsSession session, Stream destStream, Storage destStorage)
    {
      Stream sourceStream = null;

      try
      {
        // Snapshot taken before the list is cleared, because destStorage may be this storage and
        // its list receives the items again.
        SortedList<StorageKey, StorageItem> origItems = new SortedList<StorageKey, StorageItem>(m_items, mg_keyComparer);
        m_items.Clear();
        this.MovePrefixStorages(session, destStream, destStorage);

        StorageKey firstUpdatedLocation = null;

        if (m_firstUpdatedItem != null)
          firstUpdatedLocation = m_firstUpdatedItem.Location;

        uint firstDisk;
        if (firstUpdatedLocation != null)
          firstDisk = firstUpdatedLocation.DiskNumber;
        else
          firstDisk = 0;

        if(this.HaveCurrentDiskNumber && (this.CurrentDiskNumber != firstDisk))
          this.ChangeDisk(session, firstDisk, DiskRequiredReason.MovingExistingItems);

        ISpannedStream destSpannedStream = null;
        ISpannedStream sourceSpannedStream = null;

        destSpannedStream = PassThroughStream.Find<ISpannedStream>(destStream);

        long destOffset = 0;
        long sourceOffset = 0;

        uint sourceDisk = 0;
        long sourceLength = 0;

        // Seeding destOffset with the first updated item's offset makes the bytes before it part
        // of the first pending copy, read from source offset 0.
        if (firstUpdatedLocation != null)
          destOffset = firstUpdatedLocation.Offset;

        IList<StorageItem> origList = origItems.Values;
        int i = 0;
        int itemCount = origList.Count;

        if (firstUpdatedLocation != null)
        {
          // Items sorting before the first updated location keep their offsets and are only handed
          // to destStorage; their bytes are covered by the seeded pending copy.
          for (; i < itemCount; ++i)
          {
            StorageItem item = origList[i];

            if (!(item.Location < firstUpdatedLocation))
              break;

            if (session != null)
            {
              long size = item.Location.TotalSize;
              this.OnPreparingItemMove(session, item, size, destStream);
              this.OnMovingItem(session, size);
            }

            item.Location.Storage = destStorage;

            try
            {
              destStorage.m_items.Add(item.Location, item);
            }
            catch (ArgumentException ae)
            {
              throw this.BuildAddItemException("FirstUpdatedLocation loop.", ae, destStorage, item);
            }
          }
        }

        byte[] data = new byte[AbstractFile.DefaultStreamBufferSize];
        StreamCopy.OnBytesWritten OnBytesCopied = null;

        if (session != null)
          OnBytesCopied = delegate(long bytesWritten) { this.OnMovingItem(session, bytesWritten); };

        while (i < itemCount)
        {
          StorageItem item = origList[i];
          StorageItemState state = item.State;
          bool requiresUpdate = item.RequiresUpdateOnMove;

          // An unchanged item joins the current run of pending bytes. When a run starts, the
          // source offset, the source disk and the destination position are recorded. Example: a
          // run starting at destination 500 from source 800 with items of 100 and 200 bytes gives
          // new offsets 500 and 600 and 300 pending bytes.
          if ((state == StorageItemState.None) && !requiresUpdate)
          {
            if (session != null)
              this.OnPreparingItemMove(session, item, 0, destStream);

            if (destOffset == 0)
            {
              sourceOffset = item.Location.Offset;
              sourceDisk = item.Location.DiskNumber;
              sourceLength = destStream.Position;
            }

            item.Location.Offset = sourceLength + destOffset;
            item.Location.Storage = destStorage;

            try
            {
              destStorage.m_items.Add(item.Location, item);
            }
            catch (ArgumentException ae)
            {
              throw this.BuildAddItemException("Main loop, UpToDate section.", ae, destStorage, item);
            }

            destOffset += item.Location.TotalSize;

            if (session != null)
              this.OnItemMoved(session, item, destStream);
          }
          else
          {
            // Items that match neither this update case nor the unchanged case are not written and
            // not added to destStorage.
            bool needsUpdate = ((state & StorageItemState.NeedUpdate) != 0) || ((state == StorageItemState.UpToDate) && requiresUpdate);

            if (sourceStream == null)
            {
              // The source file is opened only when there is something to read from it.
              if (needsUpdate || (destOffset > 0))
                sourceStream = this.OnMoveItemsOpenSourceStream(session, out sourceSpannedStream);
            }

            if (session != null)
            {
              // Counts the pending bytes and this item's new size in one event, which keeps the
              // number of events low.
              long itemSize = destOffset;

              //reduce the number of events as much as possible
              if (needsUpdate)
                itemSize += item.CurrentHeaderSize + item.CurrentFooterSize + item.Location.DataSize;

              this.OnPreparingItemMove(session, item, itemSize, destStream);
            }

            //flush out any pending copies
            if (destOffset != 0)
            {
              if (sourceDisk != this.CurrentDiskNumber)
              {
                if (sourceSpannedStream == null)
                  throw new ArgumentException("Source stream must contain a ISpannedStream somewhere in the stream stack.");

                sourceSpannedStream.ChangeDisk(sourceDisk, DiskRequiredReason.Reading);
              }

              if (sourceOffset != 0)
                sourceStream.Seek(sourceOffset, SeekOrigin.Begin);

              StreamCopy.Copy(sourceStream, destStream, destOffset, data, OnBytesCopied);

              destOffset = 0;
            }

            if (needsUpdate)
            {
              if (item.Location.DataSize > 0)
              {
                uint diskIndex = item.Location.DiskNumber;

                if (diskIndex != this.CurrentDiskNumber)
                {
                  if (sourceSpannedStream == null)
                    throw new ArgumentException("Source stream must contain a ISpannedStream somewhere in the stream stack.");

                  sourceSpannedStream.ChangeDisk(diskIndex, DiskRequiredReason.MovingExistingItems);
                }

                this.OnMoveItemsSeekToData(session, sourceStream, item);
              }

              // The new disk comes from the destination's spanned stream when there is one,
              // because the stream may have moved to another disk while writing.
              if (destSpannedStream != null)
                item.Location.DiskNumber = destSpannedStream.DiskNumber;
              else
                item.Location.DiskNumber = destStorage.CurrentDiskNumber;

              item.Location.Offset = destStream.Position;

              Stream repackReadStream = null;
              Stream repackWriteStream = null;

              Stream itemReadStream = sourceStream;
              Stream itemWriteStream = destStream;

              try
              {
                // For a repacked item, the handler supplies read and write streams that change the
                // data. The header goes to the repack write stream before PrepareRepackWriteStream
                // wraps it.
                if (state == StorageItemState.NeedRepack)
                {
                  string fullName = item.FullName;

                  StorageItemHandler ih = this.m_handler.GetExistingItem(fullName);

                  itemReadStream = repackReadStream = ih.OpenRepackReadStream(session, sourceStream);
                  itemWriteStream = repackWriteStream = ih.OpenRepackWriteStream(session, destStream);
                  item.Location.HeaderSize = item.WriteHeader(itemWriteStream);

                  itemWriteStream = repackWriteStream = ih.PrepareRepackWriteStream(session, destStream, itemWriteStream);
                }
                else
                  item.Location.HeaderSize = item.WriteHeader(itemWriteStream);

                if (session != null)
                  this.OnMovingItem(session, item.Location.HeaderSize);

                // Data is copied for DataSize bytes; an item with no data gets empty data written
                // and DataSize set from that.
                if (item.Location.DataSize > 0)
                  StreamCopy.Copy(itemReadStream, itemWriteStream, item.Location.DataSize, data, OnBytesCopied);
                else
                  item.Location.DataSize = item.WriteEmptyData(itemWriteStream);
              }
              finally
              {
                if (repackReadStream != null)
                  repackReadStream.Close();
                if (repackWriteStream != null)
                  repackWriteStream.Close();
              }

              // The footer goes straight to destStream after the repack streams are closed.
              item.Location.FooterSize = item.WriteFooter(destStream);

              if (session != null)
                this.OnMovingItem(session, item.Location.FooterSize);

              item.Location.Storage = destStorage;

              try
              {
                destStorage.m_items.Add(item.Location, item);
              }
              catch (ArgumentException ae)
              {
                throw this.BuildAddItemException("Main loop, !UpToDate section.", ae, destStorage, item);
              }

              if (session != null)
                this.OnItemMoved(session, item, destStream);
            }
          }

          ++i;
        }

        // Copies any run still pending after the last item; no progress callback is passed for
        // this final copy.
        if (destOffset != 0)
        {
          if (sourceStream == null)
            sourceStream = this.OnMoveItemsOpenSourceStream(session, out sourceSpannedStream);

          if (sourceDisk != this.CurrentDiskNumber)
          {
            if (sourceSpannedStream == null)
              throw new ArgumentException("Source stream must contain a ISpannedStream somewhere in the stream stack.");

            sourceSpannedStream.ChangeDisk(sourceDisk, DiskRequiredReason.Updating);
          }

          if (sourceOffset != 0)
            sourceStream.Seek(sourceOffset, SeekOrigin.Begin);

          StreamCopy.Copy(sourceStream, destStream, destOffset, data, null);
        }
      }
      finally
      {
        if (sourceStream != null)
          sourceStream.Close();
      }

      // Runs after the source stream is closed, so slave items land after all of this storage's
      // items.
      this.MoveSlaveStorages(session, destStream, destStorage);
    }

    /// <summary>
    /// Builds the message for a duplicate-key failure, naming the item, its location and the
    /// nearest item in the destination.
    /// </summary>
    private Exception BuildAddItemException(string section, Exception innerException, Storage destStorage, StorageItem item)
    {
      string message = "Adding an item to storage failed because an existing item overlaps the computed location.";

      StorageItem existingItem = Storage.FindNearestItem(destStorage.m_items, item.Location);

      if (existingItem != null)
      {
        int itemIndex = m_items.IndexOfKey(existingItem.Location);

        message = string.Format("{0} {1}\nItem: '{2}'. at {3}. Nearest item is {4}/{5}, '{6}' {{{7}}} at {8}.",
                                message,
                                section,
                                item.FullName, item.Location,
                                itemIndex, m_items.Count,
                                existingItem.FullName, existingItem.GetType().Name, existingItem.Location);
      }
      else
      {
        message = string.Format("{0} {1}\nItem: '{2}'. at {3}. Nearest item not found. {4} total.",
                                message,
                                section,
                                item.FullName, item.Location,
                                m_items.Count);
      }

      return new FileSystemInternalException(message, innerException);
    }

    /// <summary>
    /// Returns the first item whose key sorts after location, or the last item if none does;
    /// returns null when location is null or the list is empty.
    /// </summary>
    private static StorageItem FindNearestItem(IDictionary<StorageKey, StorageItem> items, StorageKey location)
    {
      if (location == null)
        return null;

      StorageItem result = null;

      foreach (KeyValuePair<StorageKey, StorageItem> kvp in items)
      {
        StorageKey key = kvp.Key;
        result = kvp.Value;

        if (StorageKeyComparer.Compare(key, location) > 0)
          return result;
      }

      return result;
    }

    /// <summary>
    /// Opens the current storage file for reading with read sharing and wraps it as a storage
    /// stream. The spanned stream is looked up before a stream that can't seek gets its
    /// forward-only wrapper.
    /// </summary>
    private Stream OnMoveItemsOpenSourceStream(FileSystemEventsSession session, out ISpannedStream spannedSourceStream)
    {
      FileSystemEvents fileSystemEvents = FileSystemEvents.Empty;
      FileOptions opts = FileOptions.SequentialScan;

      Stream sourceStream = m_storageFile.OpenRead(fileSystemEvents,
                                                    null,
                                                    FileShare.Read,
                                                    opts);

      sourceStream = this.OnStorageFileOpened(session, sourceStream, false);
      spannedSourceStream = PassThroughStream.Find<ISpannedStream>(sourceStream);

      if (!sourceStream.CanSeek)
        sourceStream = new ForwardSeekableStream(sourceStream);

      return sourceStream;
    }

    /// <summary>
    /// Reuses the first prefix storage that is Available and can update in place. Otherwise the
    /// handler creates one, which is marked as a slave and queued; queue order is the order in
    /// which the storages are moved later.
    /// </summary>
    protected virtual Storage FindPrefixStorage()
    {
      foreach (Storage prefixStorage in m_prefixStorages)
      {
        if (prefixStorage.Available && prefixStorage.CanUpdateInPlace)
          return prefixStorage;
      }

      Storage result = this.Handler.CreateNewPrefixStorage();
      result.m_slave = true;

      m_prefixStorages.Enqueue(result);

      return result;
    }

    /// <summary>
    /// Same policy as FindPrefixStorage, but for regular slave storages created with
    /// Handler.CreateNewStorage.
    /// </summary>
    protected virtual Storage FindSlaveStorage()
    {
      foreach (Storage slave in m_slaveStorages)
      {
        if (slave.Available && slave.CanUpdateInPlace)
          return slave;
      }

      Storage result = this.Handler.CreateNewStorage();
      result.m_slave = true;

      m_slaveStorages.Enqueue(result);

      return result;
    }

    /// <summary>
    /// Each prefix storage's cached write stream is closed without Complete before its items are
    /// moved, and its own prefix and slave storages are moved along with it.
    /// </summary>
    protected virtual void MovePrefixStorages(FileSystemEventsSession session, Stream destStream, Storage destStorage)
    {
      foreach (Storage prefixStorage in m_prefixStorages)
      {
        prefixStorage.CloseCachedStreams(false);

        prefixStorage.MoveItems(session, destStream, destStorage);
      }
    }

    protected virtual void MoveSlaveStorages(FileSystemEventsSession session, Stream destStream, Storage destStorage)
    {
      foreach (Storage slave in m_slaveStorages)
      {
        slave.CloseCachedStreams(false);

        slave.MoveItems(session, destStream, destStorage);
      }
    }

    protected virtual Stream OnReadStreamOpened(FileSystemEventsSession session, StorageItem item, Stream stream, object context)
    {
      return stream;
    }

    protected virtual Stream OnPreparingReadStream(FileSystemEventsSession session, StorageItem item, Stream stream, object context)
    {
      return stream;
    }

    protected virtual  void OnDeterminingStorageFileForWriting(FileSystemEventsSession session, StorageItem item, ref bool needsUpdatingEvent)
    {

    }

    protected virtual AbstractFile OnOpenWriteOpeningStorageFile(FileSystemEventsSession session, StorageItem item, AbstractFile storageFile, object context)
    {
      return storageFile;
    }

    /// <summary>
    /// The first write to a storage whose disk is unknown sets it to disk 0. The handler then wraps
    /// the raw stream for this storage.
    /// </summary>
    protected virtual Stream OnStorageFileOpened(FileSystemEventsSession session, Stream stream, bool writing)
    {
      if (writing && (m_currentDisk == UnknownDiskNumberIndicator))
        m_currentDisk = 0;

      stream = this.Handler.CreateNewStorageStream(session,
                                                   this,
                                                   stream,
                                                   writing);

      return stream;
    }

    protected virtual Stream OnClosingReadStream(NotifyStream notifyStream, Stream stream)
    {
      return stream;
    }

    protected virtual void OnCreatingStorageFile()
    {
    }

    protected virtual Stream OnPreparingWriteStream(Stream stream)
    {
      return stream;
    }

    protected virtual void OnWritingToStream(NotifyStream stream, DataNotifyStreamArgs args)
    {
    }

    protected virtual void OnClosingWriteStream(NotifyStream notifyStream, Stream destStream, StorageItem item)
    {
    }

    protected virtual void OnClosingUpToDateWriteStream(NotifyStream notifyStream, Stream destStream, StorageItem item)
    {
    }

    protected virtual bool OnUpdateIsUpdateNeeded(FileSystemEventsSession session, bool needUpdate, ref bool needUpdateInPlace)
    {
      return needUpdate;
    }

    protected virtual AbstractFile OnUpdateCreatingCommitFile(FileSystemEventsSession session, AbstractFile matchingFile, AbstractFolder alternateWorkingFolder)
    {
      return matchingFile;
    }

    protected virtual Stream OnUpdateStreamOpened(FileSystemEventsSession session, Stream stream, CommitFile commitFile)
    {
      return stream;
    }

    protected virtual long OnMoveItemsSeekToData(FileSystemEventsSession session, Stream sourceStream, StorageItem item)
    {
      return sourceStream.Seek(item.Location.Offset + item.Location.HeaderSize, SeekOrigin.Begin);
    }

    protected virtual void OnPreparingItemMove(FileSystemEventsSession session, StorageItem item, long itemSize, Stream destStream)
    {
    }

    protected virtual void OnMovingItem(FileSystemEventsSession session, long bytesWritten)
    {
    }

    protected virtual void OnItemMoved(FileSystemEventsSession session, StorageItem item, Stream destStream)
    {
    }

    protected virtual void OnPrepartingItemUpdate(FileSystemEventsSession session, StorageItem item, long itemSize, Stream destStream)
    {
    }

    protected virtual void OnUpdatingItem(FileSystemEventsSession session, StorageItem item, long bytesWritten)
    {
    }

    protected virtual void OnItemUpdated(FileSystemEventsSession session, StorageItem item, Stream destStream)
    {
    }

    protected virtual void OnItemRead(FileSystemEventsSession session, ReadItemsSession readItemsSession, Stream source, ISpannedStream spannedStream, StorageItemHandler itemHandler)
    {
    }

    /// <summary>
    /// Next free position is the end of the last item in key order. Example: last item at 1000 with
    /// 546 bytes gives 1546. Callers pass a count of at least 1.
    /// </summary>
    protected virtual long OnGetNextOffset(IList<StorageItem> items, int count)
    {
      StorageItem lastItem = items[count - 1];
      return lastItem.Location.Offset + lastItem.Location.TotalSize;
    }

    /// <summary>
    /// Closes the cached streams without completing them, lets DoChangeDisk choose the file and may
    /// adjust the disk number, and only then records both. If DoChangeDisk throws, the disk and
    /// file stay as they were.
    /// </summary>
    public void ChangeDisk(FileSystemEventsSession session, uint diskNumber, DiskRequiredReason reason)
    {
      this.PreventStreams(session);
      try
      {
        AbstractFile storageFile = this.Handler.MainFile;
        this.DoChangeDisk(session, ref diskNumber, reason, ref storageFile);
        m_currentDisk = diskNumber;
        m_storageFile = storageFile;
      }
      finally
      {
        this.AllowStreams();
      }
    }

    public virtual void DoChangeDisk(FileSystemEventsSession session, ref uint diskNumber, DiskRequiredReason reason, ref AbstractFile storageFile)
    {
      throw new InvalidOperationException("Base implementation of Storage.ChangeDiskCore() has been called");
    }

    /// <summary>
    /// Sets the disk number alone, without changing the file or closing cached streams.
    /// </summary>
    protected void SetCurrentDiskNumber(uint value)
    {
      m_currentDisk = value;
    }

    /// <summary>
    /// The cached write stream is closed without Complete.
    /// </summary>
    public void PreventStreams(FileSystemEventsSession session)
    {
      this.CloseCachedStreams(session, false);
      this.CloseCachedReadStreams();
    }

    public void AllowStreams()
    {
    }

    /// <summary>
    /// Disk of the last item in key order, or 0 when there are no items; AddItem puts new items
    /// there.
    /// </summary>
    protected virtual uint NextDisk
    {
      get
      {
        IList<StorageItem> values = m_items.Values;
        int count = values.Count;

        if (count == 0)
          return 0;

        return values[count - 1].Location.DiskNumber;
      }
    }

    /// <summary>
    /// 0 when there are no items; otherwise OnGetNextOffset decides, so subclasses can change where
    /// new items start.
    /// </summary>
    private long NextOffset
    {
      get
      {
        IList<StorageItem> values = m_items.Values;
        int count = values.Count;

        if (count == 0)
          return 0;

        return this.OnGetNextOffset(values, count);
      }
    }
    #region Event Handlers

    /// <summary>
    /// Receives the raw stream attached in OpenRead. It is kept as the cached read stream only when
    /// none is cached and the storage is neither split nor spanned; otherwise it is closed. The
    /// busy count and the reference from OpenRead are given back here.
    /// </summary>
    private void NotifyStream_ClosingReadStream(object sender, NotifyStreamArgs args)
    {
      Stream stream = args.UserData as Stream;
      stream = this.OnClosingReadStream(sender as NotifyStream, stream);

      try
      {
        using (this.Handler.AcquireLockToken())
        {
          if ((m_cachedReadStream == null)
              && !this.IsSplitOrSpanned
              && !this.IsSplittingOrSpanning)
          {
            m_cachedReadStream = stream;
            stream = null;
          }
          else
            stream.Close();

          --m_busyReadStreams;
        }
      }
      finally
      {
        this.Handler.ReleaseReference();
      }
    }

    private void NotifyStream_WritingToStream(object sender, Xceed.Utils.Streams.DataNotifyStreamArgs args)
    {
      this.OnWritingToStream(sender as NotifyStream, args);
    }

    /// <summary>
    /// Finishes an item written through OpenWrite. DataSize comes from the end position, then the
    /// footer is written and the item is registered. Example: offset 1000, header 46 and end
    /// position 5046 give 4000 data bytes. The inner stream becomes the cached write stream, and
    /// the reference taken for the stream is given back.
    /// </summary>
    private void NotifyStream_ClosingWriteStream(object sender, NotifyStreamArgs args)
    {
      try
      {
        NotifyStream stream = sender as NotifyStream;
        Stream destStream = stream.InnerStream;

        try
        {
          StorageItem item = args.UserData as StorageItem;
          StorageKey location = item.Location;

          //item.Location.Offset - set when opening the item for write
          //item.Location.HeaderSize - set when opening the item for write
          location.DataSize = destStream.Position - location.Offset - location.HeaderSize;

          this.OnClosingWriteStream(stream, destStream, item);
          location.FooterSize = item.WriteFooter(destStream);
          location.Storage = this;

          // The key is only added now, after the sizes are set, since OpenWrite removed the item
          // from the list.
          m_items.Add(location, item);

          this.OnClosingUpToDateWriteStream(stream, destStream, item);
        }
        finally
        {
          destStream.Close();
          // The stream stored as busy in OpenWrite becomes the cached write stream, so the next
          // OpenWrite or Update can reuse it.
          m_cachedWriteStream = m_busyWriteStream;
          m_busyWriteStream = null;
        }
      }
      finally
      {
        this.Handler.ReleaseReference();
      }
    }

    #endregion Event Handlers
    #region ISpannedStorage Members

    /// <summary>
    /// The explicit ISpannedStorage members forward to the class's own members. Spanned streams
    /// therefore see the slave values (no split size, no spanning, always on the last disk), and
    /// writing may return null just as OpenWriteStorageFile does.
    /// </summary>
    AbstractFile ISpannedStorage.StorageFile
    {
      get
      {
        return this.StorageFile;
      }
    }

    ulong ISpannedStorage.SplitSize
    {
      get
      {
        return this.SplitSize;
      }
    }

    bool ISpannedStorage.AllowSpanning
    {
      get
      {
        return this.AllowSpanning;
      }
    }

    uint ISpannedStorage.CurrentDiskNumber
    {
      get
      {
        return this.CurrentDiskNumber;
      }
    }

    bool ISpannedStorage.IsOnLastDisk
    {
      get
      {
        return this.IsOnLastDisk;
      }
    }

    bool ISpannedStorage.HaveCurrentDiskNumber
    {
      get
      {
        return HaveCurrentDiskNumber;
      }
    }

    uint ISpannedStorage.LastDiskNumber
    {
      get
      {
        return this.LastDiskNumber;
      }
    }

    bool ISpannedStorage.HaveLastDiskNumber
    {
      get
      {
        return this.HaveLastDiskNumber;
      }
    }

    void ISpannedStorage.ChangeDisk(FileSystemEventsSession session, uint diskNumber, DiskRequiredReason reason)
    {
      this.ChangeDisk(session, diskNumber, reason);
    }

    Stream ISpannedStorage.OpenStorageFileForWriting()
    {
      return this.OpenWriteStorageFile();
    }

    Stream ISpannedStorage.OpenStorageFileForReading()
    {
      return this.OnOpenReadOpenStorageFile();
    }

    #endregion ISpannedStorage Members

    /// <summary>
    /// Key comparer shared by every item list that this class creates.
    /// </summary>
    private static StorageKeyComparer mg_keyComparer = new StorageKeyComparer();
  }
}
