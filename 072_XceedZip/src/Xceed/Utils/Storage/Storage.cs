/*
 * Keeps an ordered map of the items stored in one storage file, which may be split or spanned
 * across disks. It reads items from a source stream, opens read and write streams for single
 * items, and rewrites the file when Update runs. Items are keyed by their StorageKey location in
 * m_items, so new writes are appended after the last item when the file can be updated in place.
 * When it cannot, writes go to slave or prefix storages, and Update later copies everything into a
 * commit file through MoveItems. Returned streams are NotifyStream wrappers whose close handlers
 * put the underlying stream back into a one-slot cache; for writes, the handler also records the
 * item's data size and footer. Each public operation is bracketed by Handler
 * AddReference/ReleaseReference, and changes to the caches and the busy-read counter happen under
 * the handler's lock token.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;

using Xceed.FileSystem;
using Xceed.Utils.Streams;

namespace Xceed.Utils.Storage
{
  /// <summary>
  /// The debugger view shows the current disk, whether this is a slave storage, and the backing
  /// file. The class is abstract: subclasses supply CreateItem, DoChangeDisk and the On... hooks
  /// that wrap streams and report progress.
  /// </summary>
  [DebuggerDisplay( "D={m_currentDisk} S={m_slave} {m_storageFile}" )]
  internal abstract class Storage : IBatchUpdateable, ISpannedStorage
  {
    #region Ctor
    /// <summary>
    /// The disk starts as UnknownDiskNumberIndicator. It becomes 0 on the first write stream opened
    /// (OnStorageFileOpened) or takes a real value through ChangeDisk or DiskChanged.
    /// </summary>
    public Storage( StorageHandler handler, AbstractFile storageFile )
      : this( handler, storageFile, UnknownDiskNumberIndicator, false )
    {
    }

    public Storage( StorageHandler handler, AbstractFile storageFile, uint diskNumber )
      : this( handler, storageFile, diskNumber, false )
    {
    }

    /// <summary>
    /// Both handler and storageFile are required. m_canUpdateInPlace starts true, so the first
    /// writes try to append to the existing file before falling back to a slave storage.
    /// </summary>
    public Storage( StorageHandler handler, AbstractFile storageFile, uint diskNumber, bool slave )
    {
      if( handler == null )
        throw new ArgumentNullException( "handler" );

      if( storageFile == null )
        throw new ArgumentNullException( "storageFile" );

      m_slave = slave;
      // The shared comparer keeps Values in location order. NextDisk, NextOffset, FirstItem and
      // MoveItems all rely on the last entry being the item that ends furthest into the storage.
      m_items = new SortedList<StorageKey, StorageItem>( mg_keyComparer );
      // Holds items placed by AddItem whose header has not been written yet. The next OpenWrite or
      // UpdateItems writes them through UpdateEmptyItems before anything else.
      m_emptyItems = new List<StorageItem>();
      m_canUpdateInPlace = true;
      m_prefixStorages = new Queue<Storage>();
      m_slaveStorages = new Queue<Storage>();

      m_handler = handler;
      m_storageFile = storageFile;
      m_currentDisk = diskNumber;

      // Looks up a non-public instance property named BatchUpdateable on the file's runtime type
      // and invokes its getter. If the property does not exist, pi is null, the call throws, and
      // the catch falls back to the root folder. If that is not an IBatchUpdateable either,
      // m_storageBatch stays null and every BeginUpdate/EndUpdate overload does nothing.
      try
      {
        PropertyInfo pi = storageFile.GetType().GetProperty( "BatchUpdateable", BindingFlags.NonPublic | BindingFlags.Instance );
        m_storageBatch = pi.GetGetMethod( true ).Invoke( storageFile, null ) as IBatchUpdateable;
      }
      catch
      {
        m_storageBatch = storageFile.RootFolder as IBatchUpdateable;
      }
    }
    #endregion

    #region Public Properties

    /// <summary>
    /// Returns the live Values view of the sorted list, in location order, so callers see later
    /// adds and removes.
    /// </summary>
    public IList<StorageItem> Items
    {
      get
      {
        return m_items.Values;
      }
    }

    /// <summary>
    /// Only the regular slaves are exposed; prefix storages are kept in a separate queue.
    /// </summary>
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
    /// A storage is available only while no item write stream is open and the read counter is zero.
    /// FindSlaveStorage and FindPrefixStorage reuse only available storages.
    /// </summary>
    public bool Available
    {
      get
      {
        return ( m_busyWriteStream == null ) && ( m_busyReadStreams == 0 );
      }
    }

    /// <summary>
    /// Cleared by RequiresUpdate and RemoveItem, and set back to true at the end of every Update,
    /// whether Update succeeds or fails.
    /// </summary>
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
    /// Returns the first item, in list order, whose offset is 0, or null when the list is empty or
    /// its first entry starts past 0. The scan stops at the first zero-offset item that occupies
    /// bytes. Example: items at offsets 0 (size 0), 0 (size 30), 30 yield the size-0 item.
    /// </summary>
    public StorageItem FirstItem
    {
      get
      {
        StorageItem item = null;

        foreach( StorageItem storageItem in m_items.Values )
        {
          if( storageItem.Location.Offset > 0 )
            break;

          if( item == null )
            item = storageItem;

          if( storageItem.Location.TotalSize > 0 )
            break;
        }

        return item;
      }
    }

    public StorageHandler Handler
    {
      get
      {
        return m_handler;
      }
    }

    /// <summary>
    /// Slave storages are never split, so they report 0 whatever the handler says.
    /// </summary>
    public ulong SplitSize
    {
      get
      {
        if( !Slave )
          return Handler.SplitSize;

        return 0;
      }
    }

    public bool AllowSpanning
    {
      get
      {
        return !Slave && this.Handler.AllowSpanning;
      }
    }

    public uint CurrentDiskNumber
    {
      get
      {
        return m_currentDisk;
      }
    }

    /// <summary>
    /// Slaves report 0, the same value as LastDiskNumberIndicator.
    /// </summary>
    public uint LastDiskNumber
    {
      get
      {
        if( !Slave )
          return Handler.LastDiskNumber;
        else
          return 0;
      }
    }

    /// <summary>
    /// Treats an unknown last or current disk as being on the last disk. Example: current 2 and
    /// last 4 give false; current Unknown gives true. Slaves are always on their last disk.
    /// </summary>
    public bool IsOnLastDisk
    {
      get
      {
        if( !Slave )
        {
          uint lastDisk = LastDiskNumber;

          return ( ( lastDisk == UnknownDiskNumberIndicator )
            || ( m_currentDisk == UnknownDiskNumberIndicator )
            || ( m_currentDisk == lastDisk ) );
        }

        return true;
      }
    }

    public bool HaveCurrentDiskNumber
    {
      get
      {
        return ( m_currentDisk != UnknownDiskNumberIndicator );
      }
    }

    public bool HaveLastDiskNumber
    {
      get
      {
        return ( LastDiskNumber != UnknownDiskNumberIndicator );
      }
    }

    /// <summary>
    /// Maps an unknown last disk to 0. OpenWrite uses this to pick the disk to append to.
    /// </summary>
    public uint GetSafeLastDiskNumber()
    {
      uint lastDisk = LastDiskNumber;
      if( lastDisk != UnknownDiskNumberIndicator )
        return lastDisk;

      return 0;
    }

    /// <summary>
    /// Slaves never split or span, even when the handler does.
    /// </summary>
    public bool IsSplittingOrSpanning
    {
      get
      {
        return !Slave && Handler.IsSplittingOrSpanning;
      }
    }

    public bool IsSplitOrSpanned
    {
      get
      {
        return !Slave && Handler.IsSplitOrSpanned;
      }
    }
    #endregion Public Properties

    #region Public Methods


    /// <summary>
    /// Only source is validated; session is passed through as is. The read session, if a subclass
    /// creates one, shares this storage's own item map. The ISpannedStream is searched for in the
    /// source's wrapper chain and may be null.
    /// </summary>
    public void ReadItems( FileSystemEventsSession session, Stream source )
    {
      if( source == null )
        throw new ArgumentNullException( "source" );

      ReadItemsSession readItemsSession = this.CreateReadItemsSession( session, source );
      if( readItemsSession != null )
        readItemsSession.Items = m_items;

      ISpannedStream spannedStream = PassThroughStream.Find<ISpannedStream>( source );

      DoReadItems( session, readItemsSession, source, spannedStream );
    }

    /// <summary>
    /// Reads items one after another until ReadItem signals the end. For each item, the disk number
    /// is set, SkipData reads the data size and ReadFooter reads the footer size; these calls must
    /// leave source at the next header, because the following ReadItem takes source.Position as the
    /// next offset.
    /// </summary>
    protected virtual void DoReadItems( FileSystemEventsSession session, ReadItemsSession readItemsSession, Stream source, ISpannedStream spannedStream )
    {
      bool endOfStorage = false;

      while( !endOfStorage )
      {
        StorageItem item = this.ReadItem( session, readItemsSession, source, spannedStream, ref endOfStorage );
        if( item != null )
        {
          StorageKey location = item.Location;

          // If an override returns an item together with endOfStorage, the item keeps only its
          // offset and header size: no data or footer is read for it.
          if( !endOfStorage )
          {
            location.DiskNumber = item.DiskNumber();
            location.DataSize = item.SkipData( readItemsSession, source );
            location.FooterSize = item.ReadFooter( readItemsSession, source );
          }

          // A rejected item is not registered, but the source has already been advanced past it.
          // m_items.Add throws ArgumentException if two items produce equal keys.
          if( this.OnAddingItem( session, readItemsSession, source, spannedStream, item ) )
          {
            location.Storage = this;
            m_items.Add( location, item );

            StorageItemHandler itemHandler;
            this.Handler.AddItem( item, out itemHandler );

            this.OnItemRead( session, readItemsSession, source, spannedStream, itemHandler );
          }
        }
      }
    }

    /// <summary>
    /// The item's location must be a key in this storage, otherwise the call throws. The returned
    /// stream is a window of DataSize bytes starting just after the header.
    /// </summary>
    public Stream OpenRead( FileSystemEventsSession session, StorageItem item, object context )
    {
      StorageKey location = item.Location;

      if( !m_items.ContainsKey( location ) )
        throw new FileSystemInternalException( "Item not found." );

      uint currentDisk = this.CurrentDiskNumber;
      uint itemDisk = location.DiskNumber;
      // These values are read again after the hooks below, which receive the item and may change
      // its location.
      long itemOffSet = location.Offset + location.HeaderSize;
      long itemDataSize = location.DataSize;

      // This reference is held by the returned stream. It is released in
      // NotifyStream_ClosingReadStream when that stream closes, or in the outer catch if opening
      // fails.
      this.Handler.AddReference();

      // Ensure the cached read streams are closed and any potential bits waiting to be 
      // write-back in a writing dangling stream are flushed out.
      CloseCachedStreams( true );

      try
      {
        Stream stream = null;
        Stream readStream = null;
        // The lock covers taking the cached read stream and incrementing the busy counter. Two
        // concurrent OpenRead calls therefore cannot both take the same cached stream.
        IDisposable lockToken = this.Handler.AcquireLockToken();
        try
        {
          // Incremented before the lock is released, so Available turns false as soon as a read is
          // under way.
          m_busyReadStreams++;

          // The cached stream is discarded when the item lies on another disk, or when it is
          // forward-only and already past the item's data (it cannot seek back).
          if( m_cachedReadStream != null )
          {
            stream = m_cachedReadStream;
            m_cachedReadStream = null;

            if( ( itemDisk != currentDisk )                             // Not on the same disk, we need to prepare a change disk
              || ( ( stream is ForwardSeekableStream ) && ( itemOffSet < stream.Position ) ) ) // One of better seek back and avoid caching.
            {
              stream.Close();
              stream = null;
            }
          }
        }
        finally
        {
          if( lockToken != null )
            lockToken.Dispose();
        }

        // With no usable cached stream, the disk is switched first when needed, because opening
        // the storage file afterwards depends on m_storageFile, which ChangeDisk replaces.
        if( stream == null )
        {
          if( itemDisk != currentDisk )
          {
            this.ChangeDisk( session, itemDisk, DiskRequiredReason.Reading );
          }

          stream = this.OnOpenReadOpenStorageFile();
        }

        try
        {
          // The raw stream is wrapped by the handler's storage stream and then by the two read
          // hooks; each may return a new outer stream.
          readStream = this.OnStorageFileOpened( session, stream, false );
          readStream = this.OnReadStreamOpened( session, item, readStream, context );
          readStream = this.OnPreparingReadStream( session, item, readStream, context );

          itemOffSet = location.Offset + location.HeaderSize;
          itemDataSize = location.DataSize;
          // A stream that cannot seek may still move forward. Example: position 100 with target
          // 250 seeks forward, while position 300 with target 250 throws.
          if( readStream.Position != itemOffSet )
          {
            if( readStream.CanSeek || ( readStream.Position < itemOffSet ) )
            {
              // We can seek forward or backward or the stream cannot seek but the position is currently behind the offset,
              // we can walk forward on the stream.
              readStream.Seek( itemOffSet, SeekOrigin.Begin );
            }
            else
            {
              throw new FileSystemInternalException( "A non-seekable stream was open on a file, with a position already behind the target offset." );
            }
          }

          // The raw stream travels as user data, so the close handler can cache the raw stream
          // itself rather than the wrapper chain.
          Xceed.Utils.Streams.NotifyStream busyReadStream = new Xceed.Utils.Streams.NotifyStream( readStream, stream );
          busyReadStream.Transient = true;
          busyReadStream.ClosingStream += new ClosingStreamEventHandler( NotifyStream_ClosingReadStream );          
          
          // Callers see only the item's data range, offset to offset plus DataSize.
          return new WindowStream( busyReadStream, itemOffSet, itemDataSize );
        }
        catch( Exception ex )
        {
          // readStream is still null when OnStorageFileOpened throws, so the raw stream is closed
          // instead.
          if( readStream != null )
            readStream.Close();
          else if( stream != null )
            stream.Close();

          // This wrapped exception is caught again by the outer catch, which rolls back the
          // counter and reference and wraps it once more.
          throw new Exception( "Storage.OpenRead(): When attempting to prepare the opened stream for reading.", ex );
        }
      }
      catch( Exception ex )
      {
        // Rollback of the busy counter and handler reference taken above, so a failed open does
        // not leave the storage unavailable.
        IDisposable lockToken = this.Handler.AcquireLockToken();
        try
        {
          m_busyReadStreams--;
        }
        finally
        {
          if( lockToken != null )
            lockToken.Dispose();
        }

        this.Handler.ReleaseReference();

        throw new Exception( "Storage.OpenRead(): When attempting to open the stream.", ex );
      }
    }

    /// <summary>
    /// Tries share modes from most to least permissive (Read|Write, then Read, then None), moving
    /// on only when FileSystemNotSupportedException is thrown. A non-seekable result is wrapped in
    /// ForwardSeekableStream so OpenRead can still seek forward to an item.
    /// </summary>
    public Stream OnOpenReadOpenStorageFile()
    {
      Stream stream = null;
      FileSystemEvents events = FileSystemEvents.Empty;
      FileOptions fileOptions = FileOptions.RandomAccess;

      try
      {
        stream = this.m_storageFile.OpenRead( events, null, FileShare.Read | FileShare.Write, fileOptions );
      }
      catch( FileSystemNotSupportedException )
      {
        try
        {
          stream = this.m_storageFile.OpenRead( events, null, FileShare.Read, fileOptions );
        }
        catch( FileSystemNotSupportedException )
        {
          stream = this.m_storageFile.OpenRead( events, null, FileShare.None, fileOptions );
        }
      }

      if( !stream.CanSeek )
      {
        if( !( stream is ForwardSeekableStream ) )
        {
          stream = new ForwardSeekableStream( stream );
        }
      }

      return stream;
    }

    /// <summary>
    /// Same as passing allowAdd true: an item not yet placed in any storage is added here.
    /// </summary>
    public void RequiresUpdate( StorageItem item )
    {
      this.RequiresUpdate( item, true );
    }

    /// <summary>
    /// Marks this storage as needing Update and decides whether the pending change still allows
    /// updating in place. Every rule below only ever turns m_canUpdateInPlace off; only Update
    /// turns it back on.
    /// </summary>
    public void RequiresUpdate( StorageItem item, bool allowAdd )
    {
      this.Handler.AddReference();

      try
      {
        m_requiresUpdate = true;

        if( item != null )
        {
          StorageKey location = item.Location;

          // A discarded item keeps in-place updating possible only if it occupied no bytes, or if
          // the archive is neither split nor spanned.
          if( item.State == StorageItemState.Discarded )
          {
            m_canUpdateInPlace = m_canUpdateInPlace && ( ( location.TotalSize == 0 )
              || ( !IsSplitOrSpanned && !IsSplittingOrSpanning ) ); // Everything that is loaded from a splitted/spanned archived will have to be re-writen at once.

            this.RemoveItem( item );
          }
          else if( ( item.State & StorageItemState.NeedUpdate ) != 0 )
          {
            if( allowAdd && ( item.Location.Storage == null ) )
              this.AddItem( item );

            // A repack rewrites the item's data, which cannot be done within its current bytes.
            m_canUpdateInPlace = m_canUpdateInPlace && ( item.State != StorageItemState.NeedRepack );

            // Example: a prefix item at offset 0 on disk 0, before a first item at offset 0 on
            // disk 1, keeps in place. Any location comparing at or after the first item clears it.
            if( ( item.IsPrefixItem ) && m_canUpdateInPlace )
            {
              StorageItem firstItem = this.FirstItem;

              if( ( firstItem != null ) && ( (Object)firstItem != (Object)item ) )
              {
                // A prefix entry may stay in place only if it is located before the current first
                // entry. A prefix placed after that entry requires a full rewrite.
                m_canUpdateInPlace = ( location < firstItem.Location );
              }
            }

            // Must still make sure the header fits in the same room as the existing one.
            m_canUpdateInPlace = m_canUpdateInPlace && ( ( location.HeaderSize == 0 ) || ( location.HeaderSize == item.CurrentHeaderSize ) );

            // On split or spanned archives, an item whose header is already on disk must have no
            // footer, because UpdateItems refuses to seek over data to a footer of a split/spanned
            // item.
            if( this.IsSplitOrSpanned || this.IsSplittingOrSpanning )
            {
              m_canUpdateInPlace = m_canUpdateInPlace && ( ( location.HeaderSize == 0 ) || ( item.CurrentFooterSize == 0 ) );
            }
          }
        }

        // The handler is told as well, whether or not an item was given.
        this.Handler.RequiresUpdate();
      }
      finally
      {
        this.Handler.ReleaseReference();
      }
    }

    /// <summary>
    /// Opens a storage item only to write to it. This is meant to be the "Default" write method, that should
    /// favor inserting/updating the item within the existing managable storages, and only open a new one if necessary.
    /// </summary>
    public Stream CreateWrite( FileSystemEventsSession session, StorageItem item )
    {
      // With createWrite true, the item need not belong to this storage yet and is not removed
      // first.
      return this.OpenWrite( session, item, true );
    }

    /// <summary>
    /// Opens a storage item only to write in already existing items. This is meant to be called with an item that has been previously created with
    /// AddItem etc.
    /// </summary>
    public Stream OpenWrite( FileSystemEventsSession session, StorageItem item )
    {
      // The item must already belong to this storage (for example, placed by AddItem), otherwise
      // OpenWrite throws.
      return this.OpenWrite( session, item, false );
    }

    /// <summary>
    /// Returns a NotifyStream positioned just after the newly written header. Closing it runs
    /// NotifyStream_ClosingWriteStream, which sets DataSize, writes the footer and registers the
    /// item under its final location.
    /// </summary>
    public virtual Stream OpenWrite( FileSystemEventsSession session, StorageItem item, bool createWrite )
    {
      if( ( !createWrite ) && ( item.Location.Storage != this ) )
        throw new FileSystemInternalException( "Opening invalid storage for writing." );

      // This reference covers the call and is released in finally. A second reference, taken just
      // before returning, belongs to the returned stream.
      this.Handler.AddReference();

      try
      {
        Stream destStream = null;

        // No matter what, let's remove the item, even if we fail, there's nothing left there we want to keep.
        if( !createWrite )
          RemoveItem( item );

        // Only one item write stream can be open per storage at a time; a second writer or a
        // storage that cannot update in place goes straight to a slave. Any exception while
        // reusing or opening the file is swallowed, and destStream stays null so the slave path is
        // taken.
        if( ( m_canUpdateInPlace ) && ( m_busyWriteStream == null ) )
        {
          try
          {
            // Reuse the the existing stream.
            if( m_cachedWriteStream != null )
            {
              destStream = m_cachedWriteStream;
              m_cachedWriteStream = null;
            }
            else
            {
              // A new stream must be requested.
              bool containsSpannedItems = IsSplittingOrSpanning || IsSplitOrSpanned || ( !IsOnLastDisk );

              // The hook may change whether the write must first move to the last disk.
              OnDeterminingStorageFileForWriting( session, item, ref containsSpannedItems );
              this.OnOpeningWriteStorageFile( session, item );

              if( containsSpannedItems )          // Always want to go to the proper disk.
              {
                // Appends always go on the last disk, with an unknown last disk treated as disk 0.
                uint safeLastDisk = this.GetSafeLastDiskNumber();
                this.ChangeDisk( session, safeLastDisk, DiskRequiredReason.Updating );
              }

              // OpenWriteStorageFile can return null, for an existing non-empty file with an
              // ending header on a non-seekable stream. Null skips the wrapping and leads to the
              // slave path.
              destStream = this.OpenWriteStorageFile();

              if( destStream != null )
                destStream = this.OnStorageFileOpened( session, destStream, true );
            }
          }
          catch
          {
            // Stream cannot be reopened.
            destStream = null;
          }
        }

        // The item gets a cleared location and NeedUpdate state. RequiresUpdate on the slave
        // appends it there, which satisfies the ownership check in the slave's OpenWrite; that
        // OpenWrite then removes it again and writes it at the slave's end.
        if( destStream == null )
        {
          // There's no existing more "manageable" storage to handle the write, we look into creating a new slave storage for it, be
          // it a prefix or a common slave.
          Storage slave = this.FindSlaveStorage( item );

          item.Location.Clear();

          item.State = StorageItemState.NeedUpdate;

          slave.RequiresUpdate( item );

          this.OnOpeningWriteStorageFile( session, item );
          destStream = slave.OpenWrite( session, item );

          return destStream;
        }

        // The destination is taken from the items before this one is written: the disk and end
        // offset of the last entry in location order.
        uint destDisk = this.NextDisk;
        long destOffset = this.NextOffset;

        // A non-seekable stream is wrapped in PositionedStream starting at destOffset, so Position
        // reports file offsets. A stream that is already positioned must sit exactly at
        // destOffset.
        if( destStream.CanSeek )
          destStream.Seek( destOffset, SeekOrigin.Begin );
        else
        {
          if( destStream is PositionedStream )
          {
            if( destOffset != destStream.Position )
              throw new FileSystemInternalException( "Invalid position while writing item to a non-seekable stream." );
          }
          else
            destStream = new PositionedStream( destStream, destOffset );
        }

        // Holding the raw stream here makes Available false. When the item stream closes, this
        // stream moves into the write cache for reuse.
        m_busyWriteStream = destStream;

        destStream = new TransientStream( destStream );

        // A copy is iterated because UpdateEmptyItems removes entries from m_emptyItems. Pending
        // empty items are written first, and the new item starts after them. Example: destOffset
        // 1000 and one empty item of 46 bytes give the new item offset 1046.
        IList<StorageItem> OldEmptyItems = new List<StorageItem>( m_emptyItems );
        destOffset = this.UpdateEmptyItems( OldEmptyItems, destStream, destOffset );

        // Location is not in m_items at this point, so its fields can be changed freely. Data and
        // footer sizes are filled in when the stream closes.
        item.Location.Clear();
        item.Location.DiskNumber = destDisk;
        item.Location.Offset = destOffset;
        item.Location.HeaderSize = item.WriteHeader( destStream );

        destStream = this.OnPreparingWriteStream( destStream );

        // The item is the NotifyStream's user data; the closing handler reads it back to finish
        // the location.
        Xceed.Utils.Streams.NotifyStream busyWriteStream = new Xceed.Utils.Streams.NotifyStream( destStream, item );
        busyWriteStream.Transient = true;
        busyWriteStream.WritingToStream += new WritingToStreamEventHandler( NotifyStream_WritingToStream );
        busyWriteStream.ClosingStream += new ClosingStreamEventHandler( NotifyStream_ClosingWriteStream );
        
        this.Handler.AddReference();

        return busyWriteStream;
      }
      finally
      {
        this.Handler.ReleaseReference();
      }
    }

    /// <summary>
    /// An existing non-empty file is opened with FileShare.Read, and null is returned when the
    /// format has an ending header and the stream cannot seek. Otherwise the file is created if
    /// needed inside a batch update and opened FileShare.Read, or FileShare.None when it lives in a
    /// host file. A failed Read attempt is retried with None. If no stream results, the file is
    /// deleted, errors ignored, even if it already existed empty.
    /// </summary>
    public Stream OpenWriteStorageFile()
    {
      Stream stream = null;
      FileSystemEvents events = FileSystemEvents.Empty;
      FileOptions fileOptions = FileOptions.RandomAccess;

      if( ( m_storageFile.Exists ) && ( m_storageFile.Size != 0 ) )
      {
        stream = m_storageFile.OpenWrite( events, null, false, FileShare.Read, fileOptions );
        if( HasEndingHeader && !stream.CanSeek )
        {
          stream.Close();
          stream = null;
        }
      }
      else
      {
        using( new AutoBatchUpdate( m_storageBatch ) )
        {
          if( !m_storageFile.Exists )
          {
            OnCreatingStorageFile();
            m_storageFile.Create();
          }

          FileShare fileShare = ( m_storageFile.HostFile == null ) ? FileShare.Read : FileShare.None;

          try
          {
            stream = m_storageFile.OpenWrite( events, null, true, fileShare, fileOptions );
          }
          catch
          {
            if( fileShare == FileShare.None )
              throw;

            stream = m_storageFile.OpenWrite( events, null, true, FileShare.None, fileOptions );
          }
          finally
          {
            if( stream == null )
            {
              try
              {
                m_storageFile.Delete();
              }
              catch
              {
              }
            }
          }
        }
      }

      return stream;
    }

    /// <summary>
    /// Writes pending changes either in place, over the existing file, or by rebuilding the whole
    /// storage into a commit file. Whatever happens, finally closes the stream and resets the
    /// update flags.
    /// </summary>
    public virtual void Update( FileSystemEventsSession session )
    {
      CommitFile commitFile = null;
      Stream destStream = null;
      FileSystemEvents events = FileSystemEvents.Empty;
      FileShare fileShare = FileShare.None; // Commit files are always exclusive.
      FileOptions fileOptions = FileOptions.RandomAccess;

      try
      {
        // needUpdate is true if any slave exists or any item has NeedUpdate bits.
        // needUpdateInPlace is true if such an item is not a repack and already has bytes on disk,
        // because its header must be overwritten where it stands.
        if( m_canUpdateInPlace )
        {
          bool needUpdate = ( m_slaveStorages.Count > 0 );

          bool needUpdateInPlace = false;
          foreach( StorageItem item in m_items.Values )
          {
            if( ( item.State & StorageItemState.NeedUpdate ) != 0 )
            {
              needUpdate = true;

              if( ( item.State != StorageItemState.NeedRepack )
                && ( item.Location.TotalSize > 0 ) )
              {
                needUpdateInPlace = true;
                break;
              }
            }
          }

          needUpdate = this.OnUpdateIsUpdateNeeded( session, needUpdate, ref needUpdateInPlace );

          // With nothing to write, the cached write stream is still completed and closed before
          // returning.
          if( !needUpdate )
          {
            this.CloseCachedStreams( true );
            return;
          }

          if( m_cachedWriteStream != null )
          {
            // The same stream will be reused.
            destStream = m_cachedWriteStream;
            m_cachedWriteStream = null;
          }
          else
          {
            FileSystemEvents updateEvents = FileSystemEvents.Empty;
            FileShare updateFileShare = FileShare.None; // Always insure we can write on it.
            FileOptions updateFileOptions = FileOptions.RandomAccess;

            long lastFileSize = 0;

            // The existing file is opened exclusively. A failure leaves destStream null, which
            // sends Update to the commit-file route.
            if( this.m_storageFile.Exists )
            {
              lastFileSize = this.m_storageFile.Size;

              try
              {
                destStream = this.m_storageFile.OpenWrite( updateEvents, null, false, updateFileShare, updateFileOptions );
              }
              catch
              {
                destStream = null;
              }
            }
            else
            {
              OnCreatingStorageFile();
              destStream = this.m_storageFile.CreateWrite( updateEvents, null, updateFileShare, updateFileOptions );
            }

            if( destStream != null )
            {
              destStream = this.OnStorageFileOpened( session, destStream, true );

              destStream = OnUpdateStreamOpened( session, destStream, null );
            }

            // A non-seekable stream is dropped when the size is unknown (-1) or the file has data
            // plus an ending header. Otherwise it is wrapped to report positions from the current
            // end; for example, a 5000-byte file starts at position 5000.
            if( ( destStream != null ) && !destStream.CanSeek )
            {
              if( ( lastFileSize == -1 ) || ( ( lastFileSize > 0 ) && HasEndingHeader ) )
              {
                destStream.Close();
                destStream = null;
              }
              else
              {
                destStream = new PositionedStream( destStream, lastFileSize );
              }
            }
          }

          // Rewriting headers of items already on disk requires seeking, so a non-seekable stream
          // cannot serve an in-place update.
          if( ( destStream != null ) && !destStream.CanSeek )
          {
            if( needUpdateInPlace )
            {
              destStream.Close();
              destStream = null;
            }
          }
        }

        // Full rewrite: cached streams are completed and closed, the hook may replace the storage
        // file, and a commit file is created. The split-aware overload also receives this storage
        // and a starting disk. MoveItems then copies every item, prefix storage and slave into it.
        if( destStream == null )
        {
          this.CloseCachedStreams( session, true );

          bool isSplittingOrSpanning = this.IsSplittingOrSpanning;
          bool isSplitOrSpanned = this.IsSplitOrSpanned;

          this.m_storageFile = this.OnUpdateCreatingCommitFile( session, m_storageFile, this.Handler.TempFolder );

          if( !isSplittingOrSpanning && !isSplitOrSpanned )
          {
            commitFile = Handler.CreateNewCommitFile( m_storageFile, this.Handler.TempFolder );
          }
          else
          {
            // Disk 0 unless m_firstUpdatedItem is set, in which case the first disk is the disk of
            // that item.
            uint firstDiskNumber = ( ( m_firstUpdatedItem != null ) ? m_firstUpdatedItem.Location.DiskNumber : 0 );

            commitFile = this.Handler.CreateNewCommitFile( session, this, firstDiskNumber, this.Handler.TempFolder );
          }

          destStream = commitFile.OpenWrite( events, null, true, fileShare, fileOptions );

          destStream = OnUpdateStreamOpened( session, destStream, commitFile );

          if( !destStream.CanSeek )
          {
            destStream = new PositionedStream( destStream );
          }

          this.MoveItems( session, destStream, this );
        }
        else
        {
          // The in-place route rewrites headers and footers over existing bytes and appends new
          // items through UpdateItems.
          if( !destStream.CanSeek && !( destStream is PositionedStream ) )
          {
            destStream = new PositionedStream( destStream );
          }

          this.UpdateItems( session, destStream );
        }

        // Subclasses finish the written storage here, for example with a trailing directory.
        this.Complete( session, destStream );
      }
      finally
      {
        // The flags are reset even when Update throws, so after a failure the next RequiresUpdate
        // calls start again from an in-place assumption.
        if( destStream != null )
          destStream.Close();

        m_requiresUpdate = false;
        m_canUpdateInPlace = true;
        m_firstUpdatedItem = null;
      }
    }

    /// <summary>
    /// Closes the cached read stream here and in each regular slave, recursively. Prefix storages
    /// are not visited, and cached write streams are left open.
    /// </summary>
    public void FinalRelease()
    {
      // this method will be called on the main storage only after all references are released
      // so we can safely get rid of the streams here.

      if( m_cachedReadStream != null )
      {
        // There should be no second thread using us while we are here.
        m_cachedReadStream.Close();
        m_cachedReadStream = null;
      }

      foreach( Storage storage in m_slaveStorages )
      {
        storage.FinalRelease();
      }
    }

    /// <summary>
    /// Drains the prefix queue, then the slave queue. Each dequeued storage is cleaned recursively
    /// and has its cached write stream closed without Complete. Its file is then deleted if it
    /// exists.
    /// </summary>
    public void CleanUpSlaveStorages()
    {
      while( m_prefixStorages.Count > 0 )
      {
        Storage slave = m_prefixStorages.Dequeue();
        CleanUpSlaveStorage( slave );
      }

      while( m_slaveStorages.Count > 0 )
      {
        Storage slave = m_slaveStorages.Dequeue();
        CleanUpSlaveStorage( slave );
      }
    }

    private void CleanUpSlaveStorage( Storage slave )
    {
      slave.CleanUpSlaveStorages();
      slave.CloseCachedStreams( false );

      if( slave.m_storageFile.Exists )
      {
        slave.m_storageFile.Delete();
      }
    }

    /// <summary>
    /// Only the cached read stream is dropped, since it belongs to the previous disk's file; the
    /// cached write stream is kept.
    /// </summary>
    public virtual void DiskChanged( bool writing, uint diskNumber, AbstractFile storageFile )
    {
      m_storageFile = storageFile;
      m_currentDisk = diskNumber;
      this.CloseCachedReadStreams();
    }

    /// <summary>
    /// Prefix items go to a prefix storage, all others to a regular slave.
    /// </summary>
    public Storage FindSlaveStorage( StorageItem item )
    {
      Storage slaveStorage;

      if( !item.IsPrefixItem )
      {
        slaveStorage = this.FindSlaveStorage();
      }
      else
      {
        slaveStorage = this.FindPrefixStorage();
      }

      return slaveStorage;
    }

    /// <summary>
    /// All BeginUpdate and EndUpdate overloads forward to the batch target found in the constructor
    /// and do nothing when there is none.
    /// </summary>
    public void BeginUpdate( FileSystemEvents events, Object userData, Object options )
    {
      if( m_storageBatch != null )
        m_storageBatch.BeginUpdate( events, userData, options );
    }

    public void BeginUpdate( FileSystemEvents events, Object userData )
    {
      if( m_storageBatch != null )
        m_storageBatch.BeginUpdate( events, userData );
    }

    public void BeginUpdate( Object options )
    {
      if( m_storageBatch != null )
        m_storageBatch.BeginUpdate( options );
    }

    public void BeginUpdate()
    {
      if( m_storageBatch != null )
        m_storageBatch.BeginUpdate();
    }

    public void EndUpdate( FileSystemEvents events, Object userData, Object options )
    {
      if( m_storageBatch != null )
        m_storageBatch.EndUpdate( events, userData, options );
    }

    public void EndUpdate( FileSystemEvents events, Object userData )
    {
      if( m_storageBatch != null )
        m_storageBatch.EndUpdate( events, userData );
    }

    public void EndUpdate( Object options )
    {
      if( m_storageBatch != null )
        m_storageBatch.EndUpdate( options );
    }

    public void EndUpdate()
    {
      if( m_storageBatch != null )
        m_storageBatch.EndUpdate();
    }
    #endregion

    #region Protected Methods

    /// <summary>
    /// Subclasses return a blank item of their format; ReadItem fills it by reading a header.
    /// </summary>
    abstract protected StorageItem CreateItem();

    /// <summary>
    /// Subclasses return true when their format ends with a header. Writing to an existing
    /// non-empty file then requires a seekable stream.
    /// </summary>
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
    /// The item's Location object itself becomes the key in m_items. Its fields must therefore not
    /// change while it is in the list, which is why UpdateEmptyItems removes the key before
    /// changing it and adds it back afterwards. The item is also queued as empty until its header
    /// is written.
    /// </summary>
    protected virtual void AddItem( StorageItem item )
    {
      this.Handler.AddReference();

      try
      {
        item.Location.Clear();
        item.Location.DiskNumber = this.NextDisk;
        item.Location.Offset = this.NextOffset;
        item.Location.Storage = this;
        m_items.Add( item.Location, item );
        m_emptyItems.Add( item );
      }
      finally
      {
        this.Handler.ReleaseReference();
      }
    }

    /// <summary>
    /// An item that occupied bytes is replaced by a DiscardedStorageItem at the same location, so
    /// NextOffset still lands past those bytes. Because a gap now exists, in-place updating is
    /// turned off. Removing an item absent from m_items only changes its state and storage.
    /// </summary>
    protected virtual void RemoveItem( StorageItem item )
    {
      this.Handler.AddReference();

      try
      {
        StorageKey location = item.Location;

        m_items.Remove( location );
        m_emptyItems.Remove( item );

        if( location.TotalSize > 0 )
        {
          // Must keep a dummy item because it cannot overlap the the next one.
          DiscardedStorageItem discarded = new DiscardedStorageItem( item );
          m_items.Add( discarded.Location, discarded );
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

    /// <summary>
    /// Returning null means DoReadItems receives no read session, and the base item reads get none
    /// either.
    /// </summary>
    protected virtual ReadItemsSession CreateReadItemsSession( FileSystemEventsSession session, Stream source )
    {
      return null;
    }

    /// <summary>
    /// The offset is the source position before the header is read. A header size of 0 marks the
    /// end of the items: the blank item is dropped and null is returned.
    /// </summary>
    protected virtual StorageItem ReadItem( FileSystemEventsSession session, ReadItemsSession readItemsSession, Stream source, ISpannedStream spannedStream, ref bool endOfStorage )
    {
      StorageItem item = CreateItem();

      item.Location.Offset = source.Position;
      item.Location.HeaderSize = item.ReadHeader( readItemsSession, source );

      if( item.Location.HeaderSize == 0 )
      {
        endOfStorage = true;

        return null;
      }

      return item;
    }

    /// <summary>
    /// Uses a session without listeners, so Complete raises no visible events.
    /// </summary>
    protected virtual void CloseCachedStreams( bool complete )
    {
      FileSystemEventsSession session = FileSystemEvents.Empty.CreateSession( null, null );
      CloseCachedStreams( session, complete );
    }

    /// <summary>
    /// Only the cached write stream is handled. It is closed even when Complete throws, and the
    /// exception still propagates.
    /// </summary>
    protected virtual void CloseCachedStreams( FileSystemEventsSession session, bool complete )
    {
      using( this.Handler.AcquireLockToken() )
      {
        if( m_cachedWriteStream != null )
        {
          try
          {
            if( complete )
              this.Complete( session, m_cachedWriteStream );
          }
          finally
          {
            // We want to make sure the stream is closed whatever happens.
            m_cachedWriteStream.Close();
            m_cachedWriteStream = null;
          }
        }
      }
    }

    protected virtual void CloseCachedReadStreams()
    {
      using( this.Handler.AcquireLockToken() )
      {
        if( m_cachedReadStream != null )
        {
          m_cachedReadStream.Close();
          m_cachedReadStream = null;
        }
      }
    }

    /// <summary>
    /// Notifies the storage to complete an operation.
    /// </summary>
    protected virtual void Complete( FileSystemEventsSession session, Stream stream )
    {
    }

    /// <summary>
    /// Writes each pending NeedUpdate item at offset as header, empty data and footer, and re-adds
    /// it under its new key. Discarded items are just dropped, and any other state throws. Example:
    /// offset 2000 with a 30-byte header and no data or footer returns 2030. destStream must
    /// already be at offset, because nothing here seeks.
    /// </summary>
    protected virtual long UpdateEmptyItems( IEnumerable<StorageItem> emptyItems, Stream destStream, long offset )
    {
      foreach( StorageItem emptyItem in emptyItems )
      {
        StorageKey key = emptyItem.Location;

        // These items were empty at the time it was added
        // They need to be re-added with the proper location
        m_items.Remove( key );
        m_emptyItems.Remove( emptyItem );

        if( ( emptyItem.State & StorageItemState.NeedUpdate ) != 0 )
        {
          key.Offset = offset;
          // The disk is the storage's current disk, not the disk of the stream; any disk change
          // must happen before this call.
          key.DiskNumber = this.CurrentDiskNumber;

          key.HeaderSize = emptyItem.WriteHeader( destStream );
          key.DataSize = emptyItem.WriteEmptyData( destStream );
          key.FooterSize = emptyItem.WriteFooter( destStream );

          offset += key.TotalSize;
          m_items.Add( key, emptyItem );
        }
        else
        {
          if( emptyItem.State != StorageItemState.Discarded )
            throw new FileSystemInternalException( "Unexpected item state: '" + emptyItem.State.ToString() + "'." );
        }
      }

      return offset;
    }

    /// <summary>
    /// Overwrites headers and footers of changed items in their existing slots, passing the old
    /// header size, which RequiresUpdate required to match the new one. Size-0 changed items and
    /// discarded items are collected and handled at the end of the file by UpdateEmptyItems. Slave
    /// storages are then moved after them.
    /// </summary>
    protected virtual void UpdateItems( FileSystemEventsSession session, Stream destStream )
    {
      IList<StorageItem> discarded = new List<StorageItem>();
      long lastOffset = 0;

      // Empty items are found again by the scan of m_items, so the separate list would be
      // redundant here.
      m_emptyItems.Clear();

      StorageKey location;

      ISpannedStream spannedStream = PassThroughStream.Find<ISpannedStream>( destStream );

      foreach( StorageItem item in m_items.Values )
      {
        location = item.Location;

        // The list cannot change during the foreach, so removals are deferred to UpdateEmptyItems
        // after the loop.
        if( ( item.State & StorageItemState.NeedUpdate ) != 0 )
        {
          if( location.TotalSize == 0 ) // deal with it later
          {
            discarded.Add( item );          // can't remove while enumerating
          }
          else
          {
            if( session != null )
              this.OnPrepartingItemUpdate( session, item, location.HeaderSize + location.FooterSize, destStream );

            // Items on another disk need the spanned stream to switch disks, and a plain stream
            // throws.
            if( this.CurrentDiskNumber != location.DiskNumber )
            {
              if( spannedStream == null )
                throw new FileSystemInternalException( "The destination stream does not support the ISpannedStream interface" );

              spannedStream.ChangeDisk( location.DiskNumber, DiskRequiredReason.Updating );
            }

            destStream.Seek( location.Offset, SeekOrigin.Begin );
            item.WriteHeader( destStream, location.HeaderSize );

            if( session != null )
              this.OnUpdatingItem( session, item, location.HeaderSize );

            // After rewriting the header the stream sits at the data, so a relative seek of
            // DataSize reaches the footer.
            if( location.FooterSize > 0 )
            {
              if( item.IsSplitOrSpanned.GetValueOrDefault( false ) )
                throw new FileSystemInternalException( "Trying to seek to a footer on a split/spanned item." );

              destStream.Seek( location.DataSize, SeekOrigin.Current );
              item.WriteFooter( destStream, location.FooterSize );

              if( session != null )
                this.OnUpdatingItem( session, item, location.FooterSize );
            }

            if( session != null )
              this.OnItemUpdated( session, item, destStream );
          }
        }
        else if( item.State == StorageItemState.Discarded )
        {
          discarded.Add( item );   // can't remove while enumerating
        }

        // lastOffset is used to detect if we are appending items at the end of the file.
        if( location.TotalSize > 0 )
          lastOffset = location.Offset + location.TotalSize;
      }

      System.Nullable<uint> endDisk;
      System.Nullable<ulong> endOffset;

      // The base returns nulls. lastOffset then stays at the end of the last item that has bytes,
      // and only disk 0 is accepted.
      GetEndOfFile( out endDisk, out endOffset );

      if( endOffset != null )
      {
        lastOffset = (long)endOffset;

        if( ( endDisk != null ) )
        {
          if( CurrentDiskNumber != endDisk.Value )
          {
            if( spannedStream == null )
              throw new FileSystemInternalException( "The destination stream does not support the ISpannedStream interface" );

            spannedStream.ChangeDisk( endDisk.Value, DiskRequiredReason.Updating );
          }
        }
      }
      else
      {
        if( this.CurrentDiskNumber != 0 )
          throw new FileSystemInternalException( "Cannot compute the location of the end of file in split/spanned archive." );
      }

      // With lastOffset 0, for an empty storage, the stream is left where it is. Otherwise
      // appending starts exactly at lastOffset, which a non-seekable stream must already have
      // reached.
      if( ( lastOffset > 0 ) && ( destStream.Position != lastOffset ) )
      {
        if( destStream.CanSeek )
        {
          destStream.Seek( lastOffset, SeekOrigin.Begin );
        }
        else
        {
          if( destStream.Position != lastOffset )
            throw new FileSystemInternalException( "A non-seekable stream was used to update an archive in-place." );
        }
      }

      // Pending new items are appended at lastOffset and discarded ones dropped, before any slave
      // data follows.
      lastOffset = UpdateEmptyItems( discarded, destStream, lastOffset );

      MoveSlaveStorages( session, destStream, this );
    }

    /// <summary>
    /// Rebuilds this storage's items into destStream for destStorage. The list is snapshotted and
    /// cleared, and prefix storages are moved first so their items precede the others. Runs of
    /// unchanged items are copied in one block; changed items are rewritten one by one. Items are
    /// re-added to destStorage under their new locations.
    /// </summary>
    protected virtual void MoveItems( FileSystemEventsSession session, Stream destStream, Storage destStorage )
    {
      Stream sourceStream = null;

      try
      {
        SortedList<StorageKey, StorageItem> items = new SortedList<StorageKey, StorageItem>( m_items, mg_keyComparer );

        m_items.Clear();

        this.MovePrefixStorages( session, destStream, destStorage );

        StorageKey firstUpdate = null;

        if( m_firstUpdatedItem != null )
          firstUpdate = m_firstUpdatedItem.Location;

        // Disk 0 when m_firstUpdatedItem is null; the storage first switches to that disk.
        uint slaveDestDisk = ( firstUpdate != null ? firstUpdate.DiskNumber : 0 );

        if( HaveCurrentDiskNumber && ( CurrentDiskNumber != slaveDestDisk ) )
        {
          this.ChangeDisk( session, slaveDestDisk, DiskRequiredReason.MovingExistingItems );
        }

        ISpannedStream sourceSpannedStream = null;
        ISpannedStream spannedStream = null;

        spannedStream = PassThroughStream.Find<ISpannedStream>( destStream );

        // startOfData is the destination position where the current run of unchanged items begins.
        // sourceOffset and sourceDisk mark where that run starts in the source. sessionOffset is
        // the run's length in bytes.
        long startOfData = 0;

        // holds info about one or many chunks that needs to be copied.
        long sourceOffset = 0;
        uint sourceDisk = 0;

        long sessionOffset = 0;
        // When m_firstUpdatedItem is set, its offset seeds sessionOffset and items before it are
        // only re-registered, not copied.
        if( firstUpdate != null )
          sessionOffset = firstUpdate.Offset;

        IList<StorageItem> values = items.Values;
        int i = 0;
        int count = values.Count;

        if( firstUpdate != null )
        {
          for( ; i < count; i++ )
          {
            StorageItem storageItem = values[i];
            if( !( storageItem.Location < firstUpdate ) )
              break;

            if( session != null )
            {
              long itemSize = storageItem.Location.TotalSize;
              this.OnPreparingItemMove( session, storageItem, itemSize, destStream );
              this.OnMovingItem( session, itemSize );
            }

            storageItem.Location.Storage = destStorage;

            try
            {
              destStorage.m_items.Add( storageItem.Location, storageItem );
            }
            catch( ArgumentException ex )
            {
              throw this.BuildAddItemException( "FirstUpdatedLocation loop.", ex, destStorage, storageItem );
            }
          }
        }

        // One buffer is shared by every copy in this call.
        byte[] streamBuffer = new byte[AbstractFile.DefaultStreamBufferSize];
        StreamCopy.OnBytesWritten bytesWritten = null;

        // Progress events for copied bytes are raised only when a session is given.
        if( session != null )
        {
          // Delegate to handle event for all items in the list
          bytesWritten =
            delegate( long bw )
            {
              this.OnMovingItem( session, bw );
            };
        }

        while( i < count )
        {
          StorageItem item = values[i];
          StorageItemState itemState = item.State;

          bool needsUpdate = item.RequiresUpdateOnMove;

          // An unchanged item starts or extends the current run and is placed at startOfData plus
          // the run length. Example: a run starting at destination 500 places items of 100 and 60
          // bytes at 500 and 600. The run assumes these items are contiguous in the source.
          if( ( itemState == StorageItemState.UpToDate ) && ( !needsUpdate ) )
          {
            if( session != null )
            {
              this.OnPreparingItemMove( session, item, 0, destStream );
            }

            if( sessionOffset == 0 )
            {
              sourceOffset = item.Location.Offset;
              sourceDisk = item.Location.DiskNumber;
              startOfData = destStream.Position;
            }

            item.Location.Offset = startOfData + sessionOffset;
            item.Location.Storage = destStorage;

            try
            {
              destStorage.m_items.Add( item.Location, item );
            }
            catch( ArgumentException ex )
            {
              throw this.BuildAddItemException( "Main loop, UpToDate section.", ex, destStorage, item );
            }

            sessionOffset += item.Location.TotalSize;

            if( session != null )
            {
              this.OnItemMoved( session, item, destStream );
            }
          }
          else
          {
            // Items needing new bytes (updated, to be initialized, or flagged by
            // RequiresUpdateOnMove) need the source. A discarded item also comes here with
            // needSource false: it flushes the run and is neither copied nor re-added, so its
            // bytes drop out.
            bool needSource = ( ( itemState & StorageItemState.NeedUpdate ) != 0 ) ||
                             ( itemState == StorageItemState.NeedInitialization ) ||
                             ( ( itemState == StorageItemState.UpToDate ) && needsUpdate );

            // The source is opened lazily, only when a run must be flushed or item data copied.
            if( ( sourceStream == null ) && ( ( sessionOffset > 0 ) || needSource ) )
            {
              sourceStream = OnMoveItemsOpenSourceStream( session, out sourceSpannedStream );
            }

            if( session != null )
            {
              long pendingSize = sessionOffset;
              if( needSource )
              {
                pendingSize += item.CurrentHeaderSize
                  + item.CurrentFooterSize
                  + item.Location.DataSize;
              }

              this.OnPreparingItemMove( session, item, pendingSize, destStream );
            }

            // Copies the pending run as one block, after switching to its disk and seeking to its
            // start when sourceOffset is nonzero.
            if( sessionOffset != 0 )
            {
              if( sourceDisk != CurrentDiskNumber )
              {
                if( sourceSpannedStream == null )
                  throw new ArgumentException( "Source stream must contain a ISpannedStream somewhere in the stream stack." );

                sourceSpannedStream.ChangeDisk( sourceDisk, DiskRequiredReason.Reading );
              }

              if( sourceOffset != 0 )
                sourceStream.Seek( sourceOffset, SeekOrigin.Begin );

              // commit all unchanged items before this one
              StreamCopy.Copy( sourceStream, destStream, sessionOffset, streamBuffer, bytesWritten );
              sessionOffset = 0;
            }

            // The new location is taken from the destination position, and the disk from the
            // spanned stream when there is one.
            if( needSource )
            {
              if( item.Location.DataSize > 0 )
              {
                uint destDisk = item.Location.DiskNumber;

                if( destDisk != CurrentDiskNumber )
                {
                  if( sourceSpannedStream == null )
                    throw new ArgumentException( "Source stream must contain a ISpannedStream somewhere in the stream stack." );

                  sourceSpannedStream.ChangeDisk( destDisk, DiskRequiredReason.MovingExistingItems );
                }

                this.OnMoveItemsSeekToData( session, sourceStream, item );
              }

              if( spannedStream != null )
              {
                item.Location.DiskNumber = spannedStream.DiskNumber;
              }
              else
              {
                item.Location.DiskNumber = destStorage.CurrentDiskNumber;
              }
              item.Location.Offset = destStream.Position;

              Stream sourceRepackReadStream = null;
              Stream sourceRepackWriteStream = null;
              Stream itemSource = sourceStream;
              Stream itemDest = destStream;

              try
              {
                // A repack reads through the existing item's repack read stream and writes through
                // its repack write stream. The header goes through the first write stream, which
                // is then replaced by the one PrepareRepackWriteStream returns.
                if( itemState == StorageItemState.NeedRepack )
                {
                  string itemName = item.FullName;
                  StorageItemHandler existingItem = m_handler.GetExistingItem( itemName );

                  itemSource = sourceRepackReadStream = existingItem.OpenRepackReadStream( session, sourceStream );
                  itemDest = sourceRepackWriteStream = existingItem.OpenRepackWriteStream( session, destStream );

                  item.Location.HeaderSize = item.WriteHeader( itemDest );
                  itemDest = sourceRepackWriteStream = existingItem.PrepareRepackWriteStream( session, destStream, itemDest );
                }
                else
                  item.Location.HeaderSize = item.WriteHeader( itemDest );

                if( session != null )
                  this.OnMovingItem( session, item.Location.HeaderSize );

                // Copies the stored data bytes, or writes empty data when the item has none and
                // records its size.
                if( item.Location.DataSize > 0 )
                {
                  StreamCopy.Copy( itemSource, itemDest, item.Location.DataSize, streamBuffer, bytesWritten );
                }
                else
                {
                  item.Location.DataSize = item.WriteEmptyData( itemDest );
                }
              }
              finally
              {
                // Repack streams are closed even when copying fails, before the footer goes to
                // destStream directly.
                if( sourceRepackReadStream != null )
                  sourceRepackReadStream.Close();

                if( sourceRepackWriteStream != null )
                  sourceRepackWriteStream.Close();
              }
              item.Location.FooterSize = item.WriteFooter( destStream );

              if( session != null )
                this.OnMovingItem( session, item.Location.FooterSize );

              item.Location.Storage = destStorage;

              try
              {
                destStorage.m_items.Add( item.Location, item );
              }
              catch( ArgumentException ex )
              {
                throw this.BuildAddItemException( "Main loop, !UpToDate section.", ex, destStorage, item );
              }

              if( session != null )
                this.OnItemMoved( session, item, destStream );
            }
          }

          i++;
        }

        // The final run is flushed after the loop, without progress callbacks.
        if( sessionOffset != 0 )
        {
          if( sourceStream == null )
            sourceStream = OnMoveItemsOpenSourceStream( session, out sourceSpannedStream );

          if( sourceDisk != CurrentDiskNumber )
          {
            if( sourceSpannedStream == null )
              throw new ArgumentException( "Source stream must contain a ISpannedStream somewhere in the stream stack." );

            sourceSpannedStream.ChangeDisk( sourceDisk, DiskRequiredReason.Updating );
          }

          if( sourceOffset != 0 )
            sourceStream.Seek( sourceOffset, SeekOrigin.Begin );

          // commit all unchanged items before this one
          StreamCopy.Copy( sourceStream, destStream, sessionOffset, streamBuffer, null );
        }
      }
      finally
      {
        // The source is closed on every path, before slaves are moved.
        if( sourceStream != null )
        {
          sourceStream.Close();
        }
      }

      // Regular slaves are appended after this storage's items, into the same destination.
      this.MoveSlaveStorages( session, destStream, destStorage );
    }

    /// <summary>
    /// Builds a detailed message for a duplicate-key failure. The index shown is looked up in this
    /// storage's own list and is -1 when the nearest item is not there.
    /// </summary>
    private Exception BuildAddItemException( string section, Exception innerException, Storage destStorage, StorageItem item )
    {
      string message = "Adding an item to storage failed because an existing item overlaps the computed location.";

      StorageItem nearest = FindNearestItem( destStorage.m_items, item.Location );

      if( nearest != null )
      {
        int index = this.m_items.IndexOfKey( nearest.Location );
        message = string.Format( "{0} {1}\nItem: '{2}'. at {3}. Nearest item is {4}/{5}, '{6}' {{{7}}} at {8}.",
                                 message, section, item.FullName, item.Location, index, m_items.Count, nearest.FullName, nearest.GetType().Name, nearest.Location );
      }
      else
      {
        message = string.Format( "{0} {1}\nItem: '{2}'. at {3}. Nearest item not found. {4} total.",
                                 message, section, item.FullName, item.Location, m_items.Count );
      }

      return new FileSystemInternalException( message, innerException );
    }

    /// <summary>
    /// Returns the first item whose key compares greater than location, or the last item when none
    /// does. Returns null for a null location or an empty map.
    /// </summary>
    private static StorageItem FindNearestItem( IDictionary<StorageKey, StorageItem> items, StorageKey location )
    {
      if( location == null )
        return null;

      StorageItem nearest = null;

      foreach( KeyValuePair<StorageKey, StorageItem> pair in items )
      {
        StorageKey key = pair.Key; nearest = pair.Value;
        if( StorageKeyComparer.Compare( key, location ) > 0 )
          return nearest;
      }

      return nearest;
    }

    /// <summary>
    /// Opens the storage file for reading with FileShare.Read through the handler's storage stream,
    /// and reports any ISpannedStream in the chain, which may be null.
    /// </summary>
    private Stream OnMoveItemsOpenSourceStream( FileSystemEventsSession session, out ISpannedStream spannedSourceStream )
    {
      FileSystemEvents events = FileSystemEvents.Empty;
      FileOptions fileOptions = FileOptions.RandomAccess;

      Stream stream = m_storageFile.OpenRead( events, null, FileShare.Read, fileOptions );
      stream = this.OnStorageFileOpened( session, stream, false );
      spannedSourceStream = PassThroughStream.Find<ISpannedStream>( stream );

      if( !stream.CanSeek )
      {
        stream = new ForwardSeekableStream( stream );
      }

      return stream;
    }

    /// <summary>
    /// Reuses the first prefix storage that is free and can still update in place. Otherwise the
    /// handler creates one, which is marked as a slave and queued.
    /// </summary>
    protected virtual Storage FindPrefixStorage()
    {
      foreach( Storage storage in m_prefixStorages )
      {
        if( storage.Available && storage.CanUpdateInPlace )
        {
          return storage;
        }
      }

      Storage newStorage = this.Handler.CreateNewPrefixStorage();
      Debug.Assert( newStorage != null );
      newStorage.m_slave = true;
      m_prefixStorages.Enqueue( newStorage );
      return newStorage;
    }

    /// <summary>
    /// Same reuse rule as prefix storages, but for regular slaves. New storages are marked slave,
    /// so they never split or span.
    /// </summary>
    protected virtual Storage FindSlaveStorage()
    {
      foreach( Storage storage in m_slaveStorages )
      {
        if( storage.Available && storage.CanUpdateInPlace )
        {
          return storage;
        }
      }

      Storage newStorage = this.Handler.CreateNewStorage();
      Debug.Assert( newStorage != null );
      newStorage.m_slave = true;
      m_slaveStorages.Enqueue( newStorage );
      return newStorage;
    }

    /// <summary>
    /// Each slave's cached write stream is closed without Complete before its items are copied into
    /// destStream.
    /// </summary>
    protected virtual void MovePrefixStorages( FileSystemEventsSession session, Stream destStream, Storage destStorage )
    {
      foreach( Storage slave in m_prefixStorages )
      {
        slave.CloseCachedStreams( false );
        slave.MoveItems( session, destStream, destStorage );
      }
    }

    protected virtual void MoveSlaveStorages( FileSystemEventsSession session, Stream destStream, Storage destStorage )
    {
      foreach( Storage slave in m_slaveStorages )
      {
        slave.CloseCachedStreams( false );
        slave.MoveItems( session, destStream, destStorage );
      }
    }

    /// <summary>
    /// Read hooks: each receives the current outer stream and returns the stream to use next; the
    /// base returns it unchanged.
    /// </summary>
    protected virtual Stream OnReadStreamOpened( FileSystemEventsSession session, StorageItem item, Stream stream, object context )
    {
      return stream;
    }

    protected virtual Stream OnPreparingReadStream( FileSystemEventsSession session, StorageItem item, Stream stream, object context )
    {
      return stream;
    }

    /// <summary>
    /// Write hooks called by OpenWrite before opening the file; the first may change whether a move
    /// to the last disk is required.
    /// </summary>
    protected virtual void OnDeterminingStorageFileForWriting( FileSystemEventsSession session, StorageItem item, ref bool needsUpdatingEvent )
    {
    }

    protected virtual void OnOpeningWriteStorageFile( FileSystemEventsSession session, StorageItem item )
    {
    }

    protected virtual AbstractFile OnOpenWriteOpeningStorageFile( FileSystemEventsSession session, StorageItem item, AbstractFile storageFile, object context )
    {
      return storageFile;
    }

    /// <summary>
    /// The first stream opened for writing fixes an unknown disk to 0. Every opened stream, read or
    /// write, is then wrapped by the handler.
    /// </summary>
    protected virtual Stream OnStorageFileOpened( FileSystemEventsSession session, Stream stream, bool writing )
    {
      if( writing && ( m_currentDisk == UnknownDiskNumberIndicator ) )
      {
        m_currentDisk = 0;
      }

      stream = this.Handler.CreateNewStorageStream( session, this, stream, writing );

      return stream;
    }

    /// <summary>
    /// Lets subclasses replace the raw stream before it is cached or discarded when a read stream
    /// closes.
    /// </summary>
    protected virtual Stream OnClosingReadStream( NotifyStream notifyStream, Stream stream )
    {
      return stream;
    }

    protected virtual void OnCreatingStorageFile()
    {
    }

    protected virtual Stream OnPreparingWriteStream( Stream stream )
    {
      return stream;
    }

    protected virtual void OnWritingToStream( NotifyStream stream, DataNotifyStreamArgs args )
    {
    }

    /// <summary>
    /// Called from the write close handler: the first before the footer is written, the second
    /// after the item is registered.
    /// </summary>
    protected virtual void OnClosingWriteStream( NotifyStream notifyStream, Stream destStream, StorageItem item )
    {
    }

    protected virtual void OnClosingUpToDateWriteStream( NotifyStream notifyStream, Stream destStream, StorageItem item )
    {
    }

    /// <summary>
    /// The base keeps the decision computed by Update; overrides may change it and the in-place
    /// flag.
    /// </summary>
    protected virtual bool OnUpdateIsUpdateNeeded( FileSystemEventsSession session, bool needUpdate, ref bool needUpdateInPlace )
    {
      return needUpdate;
    }

    protected virtual AbstractFile OnUpdateCreatingCommitFile( FileSystemEventsSession session, AbstractFile matchingFile, AbstractFolder alternateWorkingFolder )
    {
      return matchingFile;
    }

    protected virtual Stream OnUpdateStreamOpened( FileSystemEventsSession session, Stream stream, CommitFile commitFile )
    {
      return stream;
    }

    /// <summary>
    /// Positions the source at the item's data, just past its header, and returns the new position.
    /// </summary>
    protected virtual long OnMoveItemsSeekToData( FileSystemEventsSession session, Stream sourceStream, StorageItem item )
    {
      return sourceStream.Seek( item.Location.Offset + item.Location.HeaderSize, SeekOrigin.Begin );
    }

    /// <summary>
    /// Progress hooks for MoveItems and UpdateItems; the base ignores them.
    /// </summary>
    protected virtual void OnPreparingItemMove( FileSystemEventsSession session, StorageItem item, long itemSize, Stream destStream )
    {
    }

    protected virtual void OnMovingItem( FileSystemEventsSession session, long bytesWritten )
    {
    }

    protected virtual void OnItemMoved( FileSystemEventsSession session, StorageItem item, Stream destStream )
    {
    }

    protected virtual void OnPrepartingItemUpdate( FileSystemEventsSession session, StorageItem item, long itemSize, Stream destStream )
    {
    }

    protected virtual void OnUpdatingItem( FileSystemEventsSession session, StorageItem item, long bytesWritten )
    {
    }

    protected virtual void OnItemUpdated( FileSystemEventsSession session, StorageItem item, Stream destStream )
    {
    }

    /// <summary>
    /// Returning false makes DoReadItems skip registering the item.
    /// </summary>
    protected virtual bool OnAddingItem( FileSystemEventsSession session, ReadItemsSession readItemsSession, Stream source, ISpannedStream spannedStream, StorageItem item )
    {
      return true;
    }

    protected virtual void OnItemRead( FileSystemEventsSession session, ReadItemsSession readItemsSession, Stream source, ISpannedStream spannedStream, StorageItemHandler itemHandler )
    {
    }

    /// <summary>
    /// The next free offset is the end of the last item in location order. count must be at least
    /// 1, which NextOffset ensures.
    /// </summary>
    protected virtual long OnGetNextOffset( IList<StorageItem> items, int count )
    {
      StorageItem lastItem = items[count - 1];
      return lastItem.Location.Offset + lastItem.Location.TotalSize;
    }

    /// <summary>
    /// Subclasses that know where the storage ends report it here. Nulls mean the end is derived
    /// from the items.
    /// </summary>
    protected virtual void GetEndOfFile( out System.Nullable<uint> diskNumber, out System.Nullable<ulong> offset )
    {
      diskNumber = null;
      offset = null;
    }
    #endregion

    #region ISpannedStorage Members

    /// <summary>
    /// Cached read and write streams are closed first, without Complete, since they belong to the
    /// old disk's file. DoChangeDisk starts from the main file and may adjust both the disk number
    /// and the file that are recorded.
    /// </summary>
    public void ChangeDisk( FileSystemEventsSession session, uint diskNumber, DiskRequiredReason reason )
    {
      PreventStreams( session );
      try
      {
        AbstractFile abstractFile = this.Handler.MainFile;

        DoChangeDisk( session, ref diskNumber, reason, ref abstractFile );

        m_currentDisk = diskNumber;
        m_storageFile = abstractFile;
      }
      finally
      {
        AllowStreams();
      }
    }

    /// <summary>
    /// Storages that support disks must override this; the base always throws.
    /// </summary>
    public virtual void DoChangeDisk( FileSystemEventsSession session, ref uint diskNumber, DiskRequiredReason reason, ref AbstractFile storageFile )
    {
      throw new InvalidOperationException( "Base implementation of Storage.ChangeDiskCore() has been called" );
    }

    /// <summary>
    /// The ISpannedStorage members forward to the public members of the same name.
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
        return this.HaveCurrentDiskNumber;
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

    void ISpannedStorage.ChangeDisk( FileSystemEventsSession session, uint diskNumber, DiskRequiredReason reason )
    {
      this.ChangeDisk( session, diskNumber, reason );
    }

    Stream ISpannedStorage.OpenStorageFileForWriting()
    {
      return OpenWriteStorageFile();
    }

    Stream ISpannedStorage.OpenStorageFileForReading()
    {
      return OnOpenReadOpenStorageFile();
    }

    /// <summary>
    /// Sets the disk without closing any cached stream, unlike ChangeDisk and DiskChanged.
    /// </summary>
    protected void SetCurrentDiskNumber( uint value )
    {
      m_currentDisk = value;
    }

    /// <summary>
    /// Closes both caches without completing the write stream. AllowStreams does nothing in the
    /// base.
    /// </summary>
    public void PreventStreams( FileSystemEventsSession session )
    {
      this.CloseCachedStreams( session, false );
      this.CloseCachedReadStreams();
    }

    public void AllowStreams()
    {
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// Disk of the last item in location order, or 0 when there are none.
    /// </summary>
    protected virtual uint NextDisk
    {
      get
      {
        IList<StorageItem> items = m_items.Values;
        int count = items.Count;

        if( count == 0 )
          return 0;

        StorageItem stream = items[count - 1];
        return stream.Location.DiskNumber;
      }
    }

    /// <summary>
    /// 0 for an empty storage; otherwise OnGetNextOffset decides, by default the end of the last
    /// item.
    /// </summary>
    private long NextOffset
    {
      get
      {
        IList<StorageItem> items = m_items.Values;
        int count = items.Count;

        if( count == 0 )
          return 0;

        return this.OnGetNextOffset( items, count );
      }
    }

    /// <summary>
    /// Runs when a stream returned by OpenRead closes. Under the lock, the raw stream is kept as
    /// the cached read stream only if the slot is empty and the archive is neither split nor
    /// spanned; otherwise the NotifyStream's inner stream is closed. The busy counter drops and the
    /// reference taken by OpenRead is released.
    /// </summary>
    private void NotifyStream_ClosingReadStream( object sender, NotifyStreamArgs args )
    {
      Stream stream = args.UserData as Stream;

      NotifyStream nStream = (NotifyStream)sender;
      stream = this.OnClosingReadStream( nStream, stream );

      try
      {
        IDisposable syncHandle = this.Handler.AcquireLockToken();

        try
        {
          // Take this stream for cache ownership.
          if( ( m_cachedReadStream == null )
            && !this.IsSplitOrSpanned && !this.IsSplittingOrSpanning )
          {
            m_cachedReadStream = stream;
            stream = null;
          }
          else
          {
            // Close the stream, we don't need it.
            nStream.InnerStream.Close();
          }
          m_busyReadStreams--;
        }
        finally
        {
          if( syncHandle != null )
            syncHandle.Dispose();
        }
      }
      finally
      {
        this.Handler.ReleaseReference();
      }
    }

    private void NotifyStream_WritingToStream( object sender, DataNotifyStreamArgs args )
    {
      OnWritingToStream( sender as NotifyStream, args );
    }

    /// <summary>
    /// Runs when a stream returned by OpenWrite closes. DataSize is position minus offset minus
    /// header, computed only if the disk did not change. Example: offset 1000, header 46 and
    /// position 5046 give 4000. The footer is then written and the item registered under its now
    /// final key.
    /// </summary>
    private void NotifyStream_ClosingWriteStream( object sender, NotifyStreamArgs args )
    {
      try
      {
        NotifyStream nStream = sender as NotifyStream;
        Stream destStream = nStream.InnerStream;

        try
        {
          StorageItem item = args.UserData as StorageItem;
          StorageKey location = item.Location;

          if( location.DiskNumber == this.CurrentDiskNumber )
          {
            location.DataSize = destStream.Position - location.Offset - location.HeaderSize;
          }

          this.OnClosingWriteStream( nStream, destStream, item );

          location.FooterSize = item.WriteFooter( destStream );
          location.Storage = this;

          m_items.Add( location, item );

          this.OnClosingUpToDateWriteStream( nStream, destStream, item );
        }
        finally
        {
          // Whatever happened, the inner stream is closed and the raw stream becomes the cached
          // write stream. The handler reference taken by OpenWrite is released last.
          destStream.Close();

          m_cachedWriteStream = m_busyWriteStream;
          m_busyWriteStream = null;
        }
      }
      finally
      {
        this.Handler.ReleaseReference();
      }
    }

    #endregion

    #region Private Fields

    /// <summary>
    /// Shared by every storage, so all item lists sort the same way.
    /// </summary>
    private static StorageKeyComparer mg_keyComparer = new StorageKeyComparer();

    /// <summary>
    /// Sentinel for an unknown disk number, with all 32 bits set.
    /// </summary>
    public const uint UnknownDiskNumberIndicator = 0xFFFFFFFF;
    public const uint LastDiskNumberIndicator = 0;

    private StorageHandler m_handler;
    private AbstractFile m_storageFile;
    private IBatchUpdateable m_storageBatch;

    /// <summary>
    /// One-slot read cache, and the number of read streams currently open from OpenRead.
    /// </summary>
    private Stream m_cachedReadStream;
    private int m_busyReadStreams;

    /// <summary>
    /// One-slot write cache, and the raw stream under the item write stream that is currently open,
    /// if any.
    /// </summary>
    private Stream m_cachedWriteStream;
    private Stream m_busyWriteStream;

    private SortedList<StorageKey, StorageItem> m_items;

    private bool m_requiresUpdate;
    private bool m_canUpdateInPlace;

    /// <summary>
    /// Prefix storages are moved ahead of this storage's items by MoveItems, and regular slaves
    /// after them.
    /// </summary>
    private Queue<Storage> m_prefixStorages;
    private Queue<Storage> m_slaveStorages;

    private uint m_currentDisk;

    private bool m_slave;

    /// <summary>
    /// When set, MoveItems keeps items before this item's location without copying, and Update
    /// picks the commit file's first disk from it.
    /// </summary>
    private StorageItem m_firstUpdatedItem;
    private List<StorageItem> m_emptyItems;

    #endregion
  }
}
