/*
 * Maps a ZIP archive onto the generic storage layer: it reads the end header and central directory
 * into items, sizes each item's header, data and footer, detects a self-extractor prefix, and
 * drives writing, moving, updating and disk changes for split or spanned archives. Reading runs
 * DoReadItems, which calls the base loop, which calls ReadItem once per central header until the
 * end header's count is reached; CalculateItemsSizes then derives each item's layout from the
 * offsets. While writing, m_nextDisk and m_nextOffset carry the position where the next item or
 * the central directory should go. Progress of every phase is reported to a ZipEventsSession when
 * the session is one.
 */
using System;
using System.IO;
using Xceed.FileSystem;
using Xceed.Utils;
using Xceed.Utils.Storage;
using Xceed.Utils.Streams;

namespace Xceed.Zip
{
  internal class ZipStorage : Storage
  {
    /// <summary>
    /// Name format used for the parts this storage writes; it is copied from the handler when
    /// writing starts or a commit runs, and read by DoChangeDisk.
    /// </summary>
    private SplitNameFormat m_splitNameFormat;
    /// <summary>
    /// Disk on which the next write should go; null means the current disk, as NextDisk shows.
    /// </summary>
    private uint? m_nextDisk;
    /// <summary>
    /// Offset where the next write should start; null lets OnGetNextOffset fall back to the base
    /// calculation.
    /// </summary>
    private ulong? m_nextOffset;

    public ZipStorage( ZipHandler handler, AbstractFile storageFile )
      : base( handler, storageFile, 0xFFFFFFFFU )
    {
    }


    /// <summary>
    /// Reads the archive's catalogue: end header first, then the central directory, then the sizes
    /// of each item and any prefix before the first local header; the order matters because every
    /// later step uses positions taken from the end header.
    /// </summary>
    protected override void DoReadItems( FileSystemEventsSession session, ReadItemsSession readItemsSession, Stream source, ISpannedStream spannedStream )
    {
      ZipReadItemsSession zipReadItemsSession = readItemsSession as ZipReadItemsSession;
      if( zipReadItemsSession == null )
        throw new ArgumentException( "source must be of type ZipReadItemsSession" );

      BinaryReader readBinaryReader = zipReadItemsSession.BinaryReader;
      ZipHandler handler = this.ZipHandler;
      // The end header is also stored in the read session, because ReadItem compares the number of
      // headers read so far against its CentralHeadersTotal.
      EndHeader endHeader = zipReadItemsSession.EndHeader = handler.ReadEndHeader( readBinaryReader, source, spannedStream );
      this.SetCurrentDiskNumber( endHeader.DiskNumber );

      this.ZipHandler.OnReadingCentralDirectory( this );

      // Check if we need to use the proper disk.
      if( endHeader.CentralDiskNumber != spannedStream.DiskNumber )
      {
        // Start reading TagItems at correct Disk
        spannedStream.ChangeDisk( endHeader.CentralDiskNumber, Xceed.Utils.Storage.DiskRequiredReason.Reading );
      }


      // FirstHeaderDisk and FirstHeaderOffset start at the end header's own position, so an
      // archive with no items still has an upper bound; ReadItem lowers them to the earliest local
      // header it meets.
      try
      {
        zipReadItemsSession.FirstHeaderDisk = endHeader.DiskNumber;
        zipReadItemsSession.FirstHeaderOffset = endHeader.Offset;

        // Add '/' folder for every archive
        ZipItemHandler itemHandler = (ZipItemHandler)handler.GetItem( Xceed.Utils.Paths.Path.DirectorySeparatorString, true );

        //Ensure the progression counts for all the 'know' physical header, local ones,
        //that have been accounted for in BinaryReader.Read...()'s progression handlers
        ZipEventsSession zipSession = session as ZipEventsSession;
        if( zipSession != null )
        {
          // Each item advances item progress twice, once in OnItemRead and once in
          // CalculateItemsSizes, so the total is doubled; for example 5 central headers give 10
          // steps.
          zipSession.InitializeTotalItems( (long)endHeader.CentralHeadersTotal * 2 );
        }

        // Only when there are headers is the reader moved to the central directory, and the
        // earliest-header bound is lowered to that position.
        if( endHeader.CentralHeadersTotal > 0 )
        {
          zipReadItemsSession.FirstHeaderDisk = endHeader.CentralDiskNumber;
          zipReadItemsSession.FirstHeaderOffset = endHeader.CentralDirectoryOffset;
          source.Seek( endHeader.CentralDirectoryOffset, SeekOrigin.Begin );
          // Unnamed files are placed under a folder called "noname" followed by the storage file's
          // last write time in yyyyMMddHHmmss form, and numbered from 1.
          zipReadItemsSession.NonameFolder = Xceed.Utils.Paths.Path.DirectorySeparatorString + "noname" + this.StorageFile.LastWriteDateTime.ToString( "yyyyMMddHHmmss" );
          zipReadItemsSession.NonameIndex = 1;
        }

        // The base loop calls ReadItem for each central header and OnItemRead after each.
        base.DoReadItems( session, readItemsSession, source, spannedStream );

        // Sizes are derived only after all items are read, since each item's extent is bounded by
        // the position of the item after it.
        this.CalculateItemsSizes( zipSession, endHeader );

        // If a session is active, notify it of the 'end of indexing' phase.
        if( zipSession != null )
          zipSession.OnReadingZipItemCompletion();

        // Detect prefix.
        if( ( zipReadItemsSession.FirstHeaderDisk > 0 || zipReadItemsSession.FirstHeaderOffset > 0 ) && ( zipReadItemsSession.FirstHeaderDisk != 0 || zipReadItemsSession.FirstHeaderOffset != 4 ) )
        {
          // A prefix is taken only when the end header is on disk 0; the test above excludes a
          // first header at exactly offset 4 on disk 0, so four leading bytes alone do not count
          // as a prefix. For example, a first local header at offset 30000 makes a 30000-byte
          // prefix copied from the start of the file.
          if( endHeader.DiskNumber == 0 )
          {
            source.Seek( 0, SeekOrigin.Begin );

            // The prefix is copied into memory from position 0 up to the first local header, so
            // the reader must be rewound first.
            Sfx.SfxPrefix sfxPrefix = Sfx.SfxPrefix.CreateSfxPrefix( source, zipReadItemsSession.FirstHeaderOffset );
            if( sfxPrefix == null )
              throw new FileSystemInternalException( "Default prefix could not be created." );

            handler.SetSfxPrefix( sfxPrefix );

            // The prefix is registered as an up-to-date item whose header size equals its byte
            // length, so moves and updates keep it in front of the first entry.
            StorageItem item = handler.SfxPrefixStorageItem;
            item.State = StorageItemState.UpToDate;
            item.Location.Storage = this;
            item.Location.HeaderSize = zipReadItemsSession.FirstHeaderOffset;
            zipReadItemsSession.Items.Add( item.Location, item );
          }
        }

      }
      catch( FileSystemIOException ex )
      {
        // Both file-system and plain I/O failures are rethrown as ZipIOException carrying the
        // storage file.
        throw new ZipIOException( this.StorageFile, ex );
      }
      catch( IOException ex )
      {
        throw new ZipIOException( this.StorageFile, ex );
      }
    }

    /// <summary>
    /// Gets the storage's handler.
    /// </summary>
    public ZipHandler ZipHandler
    {
      get
      {
        return this.Handler as ZipHandler;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating the name format Xceed Zip for .NET should use for split archives.
    /// </summary>
    /// <remarks>
    /// <para>
    /// <b>WinZip</b> format (.zip, .z01, .z02... .z99, .z100...). <b>PkZip2 Version 2.5</b> (.zip, .z01, .z02 ...
    /// .z98, .z99, .exe). <b>PkZipPK87r</b> (.zip, .pk2, .pk3 ... .pk99, .pk100...). Finally, Xceed Zip for .NET provides a
    /// naming scheme, <b>PkWare</b> (.zip, .zip.001, .zip.002... .zip.999, .zip.1000...).
    /// </para>
    /// </remarks>
    public SplitNameFormat SplitNameFormat
    {
      get
      {
        return m_splitNameFormat;
      }
      set
      {
        m_splitNameFormat = value;
      }
    }

    /// <summary>
    /// Returns m_nextDisk when set by OnStorageFileOpened or OnClosingUpToDateWriteStream;
    /// otherwise the disk currently open.
    /// </summary>
    protected override uint NextDisk
    {
      get
      {
        uint nextDisk = this.CurrentDiskNumber;
        if( m_nextDisk.HasValue )
          nextDisk = m_nextDisk.Value;
        return nextDisk;
      }
    }

    /// <summary>
    /// Tells the base storage that this format ends with a trailing header, which DoReadItems reads
    /// before any item.
    /// </summary>
    protected override bool HasEndingHeader
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Re-reads an item's local header at its recorded offset to replace guessed layout sizes with
    /// real ones; used when moving items whose header size is still a placeholder.
    /// </summary>
    protected void ReadLocalHeader( Stream readStream, ItemHeader itemHeader )
    {
      readStream.Seek( itemHeader.LocalHeaderOffset, SeekOrigin.Begin );

      byte[] diskBytes = new byte[ 4 ];
      readStream.Read( diskBytes, 0, diskBytes.Length );
      int tSig = System.BitConverter.ToInt32( diskBytes, 0 );
      // Compares the first four bytes against the ZIP local header signature and refuses to
      // continue on anything else.
      if( tSig != 0x04034b50 )
        throw new InvalidZipStructureException( "Could not find a local header where one was expected in the zip file.", this.ZipHandler.LastZipFile );

      using( BinaryReader localReader = new BinaryReader( new TransientStream( readStream ) ) )
      {
        int dataOffset;
        itemHeader.ReadLocalHeader( localReader, out dataOffset );

        //recompute the data length
        StorageKey key = itemHeader.Location;
        // The 4 signature bytes were read before ItemHeader.ReadLocalHeader, so they are added to
        // the offset it reports to get the full header size.
        key.HeaderSize = 4 + dataOffset;
        key.DataSize = itemHeader.CompressedSize;
        // A data descriptor after the data counts as footer: 12 bytes with 32-bit sizes, 20 when
        // the item carries Zip64 sizes.
        if( itemHeader.HasDescriptorHeader )
        {
          if( itemHeader.HasZip64ExtraHeader == false )
            key.FooterSize = 12;
          else
            key.FooterSize = 20;
        }
      }
    }

    /// <summary>
    /// Lazily fixes the layout of items that CalculateItemsSizes could only estimate, reading their
    /// local header just before their data is read; items in any other state pass through
    /// untouched.
    /// </summary>
    protected override System.IO.Stream OnPreparingReadStream( FileSystemEventsSession session,
      StorageItem item, Stream readStream, object context )
    {
      readStream = base.OnPreparingReadStream( session, item, readStream, context );

      StorageItemState state = item.State;
      // Only items marked NeedInitialization, which CalculateItemsSizes sets for items on another
      // disk than the one after them, need this step.
      if( state != StorageItemState.NeedInitialization )
        return readStream;

      ItemHeader itemHeader = (ItemHeader)item;

      readStream.Seek( itemHeader.LocalHeaderOffset, SeekOrigin.Begin );

      byte[] diskBytes = new byte[ 4 ];
      readStream.Read( diskBytes, 0, diskBytes.Length );
      uint tSig = System.BitConverter.ToUInt32( diskBytes, 0 );
      if( tSig != ItemHeader.LocalSignature )
        throw new InvalidZipStructureException( string.Format( "Could not find a local header where one was expected in the zip file. Expected 0x{0:x8} but got 0x{1:x8}", ItemHeader.LocalSignature, tSig ), this.ZipHandler.LastZipFile );

      using( BinaryReader localReader = new BinaryReader( new TransientStream( readStream ) ) )
      {
        int dataOffset;
        itemHeader.ReadLocalHeader( localReader, out dataOffset );

        //recompute the data length
        StorageKey key = item.Location;
        // Same layout rule as ReadLocalHeader: header is signature plus the reported offset, data
        // is the compressed size, footer depends on the descriptor and Zip64.
        key.HeaderSize = 4 + dataOffset;
        key.DataSize = itemHeader.CompressedSize;
        if( itemHeader.HasDescriptorHeader )
        {
          if( itemHeader.HasZip64ExtraHeader == false )
            key.FooterSize = 12;
          else
            key.FooterSize = 20;
        }
      }

      // Marking the item up to date keeps the local header from being read again on later reads.
      item.State = StorageItemState.UpToDate;

      return readStream;
    }

    /// <summary>
    /// Captures the handler's split name format when a storage file is opened for writing, for use
    /// by DoChangeDisk.
    /// </summary>
    protected override void OnOpeningWriteStorageFile( FileSystemEventsSession session, StorageItem item )
    {
      SplitNameFormat splitNameFormat = this.ZipHandler.SplitNameFormat;
      m_splitNameFormat = splitNameFormat;
    }

    protected override Stream OnStorageFileOpened( FileSystemEventsSession session, Stream stream, bool writing )
    {
      stream = base.OnStorageFileOpened( session, stream, writing );
      ZipHandler zipHandler = this.ZipHandler;
      zipHandler.OnStorageFileOpened( session );

      // Only the master storage, and only when writing, sets the resume position and lets the
      // handler wrap the stream.
      if( writing && !this.Slave )
      {
        EndHeader endHeader = zipHandler.EndHeader;
        // When the existing central directory is on a disk other than 0, writing resumes at its
        // disk and offset; otherwise both positions are cleared so the base decides where to
        // write.
        if( endHeader != null && endHeader.CentralDiskNumber != 0 )
        {
          m_nextDisk = endHeader.CentralDiskNumber;
          m_nextOffset = (ulong)endHeader.CentralDirectoryOffset;
        }
        else
        {
          m_nextDisk = null;
          m_nextOffset = null;
        }
        stream = zipHandler.OnStorageFileModified( session, stream );
      }

      return stream;
    }

    /// <summary>
    /// Every chunk written through the notify stream adds its byte count to the item's compressed
    /// size, so the size equals what was actually written; the stream's user data must be the
    /// item's ItemHeader.
    /// </summary>
    protected override void OnWritingToStream( NotifyStream stream, DataNotifyStreamArgs args )
    {
      ( args.UserData as ItemHeader ).CompressedSizeUnsigned += (ulong)args.Count;
    }

    /// <summary>
    /// An update is needed when the base says so or when this storage has flagged items through
    /// RequiresUpdate.
    /// </summary>
    protected override bool OnUpdateIsUpdateNeeded( FileSystemEventsSession session, bool needUpdate, ref bool needUpdateInPlace )
    {
      needUpdate = base.OnUpdateIsUpdateNeeded( session, needUpdate, ref needUpdateInPlace );
      needUpdate = needUpdate || this.DoesRequireUpdate;
      return needUpdate;
    }

    protected override AbstractFile OnUpdateCreatingCommitFile( FileSystemEventsSession session, AbstractFile matchingFile, AbstractFolder alternateWorkingFolder )
    {
      return base.OnUpdateCreatingCommitFile( session, matchingFile, alternateWorkingFolder );
    }

    /// <summary>
    /// Finds where an item's data begins before it is moved; a header size under 26 is treated as
    /// not yet known, such as the 4-byte value CalculateItemsSizes gives items on another disk.
    /// </summary>
    protected override long OnMoveItemsSeekToData( FileSystemEventsSession session, Stream sourceStream, StorageItem item )
    {
      // Known header sizes are trusted and the base computes the data position.
      if( item.Location.HeaderSize >= 26 )
        return base.OnMoveItemsSeekToData( session, sourceStream, item );

      ItemHeader itemHeader = item as ItemHeader;
      long headerPosition = sourceStream.Seek( item.Location.Offset, SeekOrigin.Begin );
      this.ReadLocalHeader( sourceStream, itemHeader );
      return headerPosition + item.Location.HeaderSize;
    }

    protected override void OnClosingWriteStream( NotifyStream notifyStream, System.IO.Stream destStream, StorageItem item )
    {
      base.OnClosingWriteStream( notifyStream, destStream, item );

      ItemHeader itemHeader = item as ItemHeader;
      if( itemHeader == null )
      {
        item.State = StorageItemState.UpToDate;
        return;
      }

      // Once an item's data is written, its layout and header flags are settled here; items that
      // are not ItemHeader are simply marked up to date above.
      item.Location.DataSize = itemHeader.CompressedSize;

      itemHeader.LocalFooterDisk = CurrentDiskNumber;
      if( itemHeader.IsFolder )
      {
        itemHeader.HasDescriptorHeader = false;
      }

      //2.2
      if( itemHeader.CompressedSize == 0 )
      {
        //If it is encrypted and its an aes encryption then it needs a header
        if( itemHeader.Encrypted && itemHeader.EncryptionMethod == EncryptionMethod.WinZipAes )
        {
          // An empty AES-encrypted item drops its known header size because the encryption is
          // switched off below and the header length changes.
          itemHeader.KnowsHeaderSize = false;
        }
        // An item with no data is stored uncompressed and unencrypted, and flagged so its local
        // header is rewritten with these values.
        itemHeader.CompressionMethod = ZipCompressionMethod.Stored;
        itemHeader.CompressionLevel = Xceed.Compression.CompressionLevel.None;
        itemHeader.Encrypted = false;
        itemHeader.State = StorageItemState.NeedUpdate;
      }


      // Timestamps are refreshed except for Compatible-encrypted items, which instead keep the
      // encryption key they were written with as their original key.
      if( !itemHeader.Encrypted || itemHeader.EncryptionMethod != EncryptionMethod.Compatible )
      {
        itemHeader.LastModifiedDateTime = DateTime.Now;
        itemHeader.LastAccessedDateTime = itemHeader.LastModifiedDateTime;
      }
      else
      {
        itemHeader.OriginalEncryptionKey = itemHeader.EncryptionKey;
      }

      // The descriptor is dropped, and the local header flagged for rewriting, when there was none
      // to begin with or when the stream can seek back to the header, the header is still on the
      // current disk or spanning is off, and the item is not Compatible-encrypted; otherwise the
      // descriptor is kept after the data.
      if( !itemHeader.HasDescriptorHeader ||
          ( destStream.CanSeek && ( CurrentDiskNumber == itemHeader.LocalHeaderDisk || !AllowSpanning ) && ( !itemHeader.Encrypted || itemHeader.EncryptionMethod != EncryptionMethod.Compatible ) ) )
      {
        if( itemHeader.HasDescriptorHeader )
        {
          itemHeader.HasDescriptorHeader = false;
          itemHeader.State = StorageItemState.NeedUpdate;
        }
        else
        {
          itemHeader.State = StorageItemState.UpToDate;
        }
      }
      else
      {
        itemHeader.HasDescriptorHeader = true;
        itemHeader.State = StorageItemState.UpToDate;
      }

      // Once the written sizes require Zip64 fields, the local header gains the Zip64 extra header
      // and must be rewritten.
      if( !itemHeader.HasZip64ExtraHeader
          && Zip64ExtraHeader.NeedsZip64LocalExtraHeader( itemHeader ) )
      {
        itemHeader.HasZip64ExtraHeader = true;
        itemHeader.State = StorageItemState.NeedUpdate;
      }
    }

    /// <summary>
    /// Records the disk and stream position just after the finished item, so the next item and the
    /// end of file start there.
    /// </summary>
    protected override void OnClosingUpToDateWriteStream( NotifyStream notifyStream, System.IO.Stream destStream, StorageItem item )
    {
      m_nextDisk = this.CurrentDiskNumber;
      m_nextOffset = (ulong)destStream.Position;

      // Items that still need their header rewritten are queued so the later update pass visits
      // them.
      if( ( item.State & StorageItemState.NeedUpdate ) != 0 )
        RequiresUpdate( item );
    }

    /// <summary>
    /// A recorded position from writing or from an existing central directory takes precedence over
    /// the base calculation.
    /// </summary>
    protected override long OnGetNextOffset( System.Collections.Generic.IList<StorageItem> items, int count )
    {
      if( m_nextOffset.HasValue )
        return (long)m_nextOffset.Value;

      return base.OnGetNextOffset( items, count );
    }

    /// <summary>
    /// Reports the recorded end position; both values stay null when nothing has set them.
    /// </summary>
    protected override void GetEndOfFile( out uint? diskNumber, out ulong? offset )
    {
      diskNumber = m_nextDisk;
      offset = m_nextOffset;
    }

    /// <summary>
    /// Chooses the name format and last disk number for a disk change, then lets the handler find
    /// or request the part; the storage reason is converted to the zip reason by its numeric value.
    /// </summary>
    public override void DoChangeDisk( FileSystemEventsSession session, ref uint diskNumber, Xceed.Utils.Storage.DiskRequiredReason reason, ref AbstractFile storageFile )
    {
      ZipEventsSession zipSession = session as ZipEventsSession;
      ZipHandler zipHandler = this.ZipHandler;
      Xceed.Zip.DiskRequiredReason zipReason = (Xceed.Zip.DiskRequiredReason)reason;

      switch( reason )
      {
        // Reasons that touch the existing archive use the handler's active format and the last
        // disk number of the archive as it was.
        case Xceed.Utils.Storage.DiskRequiredReason.Reading:
        case Xceed.Utils.Storage.DiskRequiredReason.Deleting:
        case Xceed.Utils.Storage.DiskRequiredReason.MovingExistingItems:
        case Xceed.Utils.Storage.DiskRequiredReason.Renaming:
          SplitNameFormat splitNameFormat = zipHandler.ActiveSplitNameFormat;
          uint lastDiskNumber = zipHandler.PreviousLastDiskNumber;
          zipHandler.DoChangeDisk( zipSession, this, ref diskNumber, lastDiskNumber, zipReason, splitNameFormat, ref storageFile );
          return;
      }

      { // writing
        // Any other reason is a write, which uses the format captured for this storage and its own
        // last disk number.
        SplitNameFormat splitNameFormat = m_splitNameFormat;
        uint lastDiskNumber = this.LastDiskNumber;
        zipHandler.DoChangeDisk( zipSession, this, ref diskNumber, lastDiskNumber, zipReason, splitNameFormat, ref storageFile );
      }
    }

    /// <summary>
    /// Commits pending changes, framing the base update with zip progress events and handler
    /// notifications.
    /// </summary>
    public override void Update( FileSystemEventsSession session )
    {
      ZipEventsSession zipSession = session as ZipEventsSession;

      // A commit writes without opening the storage file first (OnOpeningWriteStorageFile), so the
      // name format of the parts it places is taken here.
      m_splitNameFormat = this.ZipHandler.SplitNameFormat;

      if( zipSession != null )
      {
        // We don't know the amount of expected progression so we initialize both counts to zero.
        zipSession.InitializeTotalItems( 0 );
        zipSession.InitializeTotalBytes( 0 );
      }

      // The split name format is set before this call, as the base may change disks while writing
      // parts.
      base.Update( session );

      ZipHandler zipHandler = this.ZipHandler;
      // Split or spanned writes get an extra notification naming the storage file before the
      // general one.
      if( this.IsSplittingOrSpanning )
        zipHandler.OnSplitSpannedWritingFilesCompleted( this.StorageFile );
      zipHandler.OnStorageUpdated( session );

      // If a session is active, notify it of the 'end of zip' phase.
      if( zipSession != null )
        zipSession.OnBuildingZipItemCompletion();
    }

    /// <summary>
    /// Before the base copies items to another storage, adds the sizes and counts of items still
    /// needing work in this storage and every slave to the session's running totals.
    /// </summary>
    protected override void MoveItems( FileSystemEventsSession session, System.IO.Stream destStream, Storage destStorage )
    {
      ZipEventsSession zipSession = session as ZipEventsSession;
      if( zipSession != null )
      {
        // Starts from the session's existing totals so the new amounts add to them.
        long itemCount = zipSession.ZipAllItems.Total;
        long byteCount = zipSession.ZipAllFileBytes.Total;
        CalculateMoveTotals( this, ref byteCount, ref itemCount );
        foreach( Storage slave in this.Slaves )
          CalculateMoveTotals( slave, ref byteCount, ref itemCount );
        zipSession.InitializeTotalItems( byteCount );
        zipSession.InitializeTotalBytes( itemCount );
      }

      base.MoveItems( session, destStream, destStorage );
    }

    /// <summary>
    /// Resets the per-item byte total to the item's size and announces the item before the base
    /// moves it.
    /// </summary>
    protected override void OnPreparingItemMove( FileSystemEventsSession session, StorageItem item, long itemSize, Stream destStream )
    {
      ZipEventsSession zipSession = session as ZipEventsSession;
      if( zipSession != null )
      {
        zipSession.InitializeCurrentTotalBytes( itemSize );
        zipSession.OnBuildingZipItemProgression( this.StorageFile );
      }

      base.OnPreparingItemMove( session, item, itemSize, destStream );
    }

    protected override void OnMovingItem( FileSystemEventsSession session, long bytesWritten )
    {
      ZipEventsSession zipSession = session as ZipEventsSession;
      if( zipSession != null )
      {
        zipSession.OnBuildingZipByteProgression( bytesWritten );
      }

      base.OnMovingItem( session, bytesWritten );
    }

    protected override void OnItemMoved( FileSystemEventsSession session, StorageItem item, Stream destStream )
    {
      base.OnItemMoved( session, item, destStream );

      ZipEventsSession zipSession = session as ZipEventsSession;
      if( zipSession != null )
      {
        zipSession.OnBuildingZipByteCompletion();
      }
    }

    /// <summary>
    /// Like MoveItems, but counts this storage's items with CalculateUpdateTotals before the base
    /// rewrites headers in place.
    /// </summary>
    protected override void UpdateItems( FileSystemEventsSession session, System.IO.Stream destStream )
    {
      ZipEventsSession zipSession = session as ZipEventsSession;
      if( zipSession != null )
      {
        // Existing totals are kept and the amounts for this storage and each slave are added to
        // them.
        long itemCount = zipSession.ZipAllItems.Total;
        long byteCount = zipSession.ZipAllFileBytes.Total;
        CalculateUpdateTotals( this, ref byteCount, ref itemCount );
        foreach( Storage slave in this.Slaves )
          CalculateMoveTotals( slave, ref byteCount, ref itemCount );
        zipSession.InitializeTotalItems( byteCount );
        zipSession.InitializeTotalBytes( itemCount );
      }

      base.UpdateItems( session, destStream );
    }

    protected override void OnPrepartingItemUpdate( FileSystemEventsSession session, StorageItem item, long itemSize, System.IO.Stream destStream )
    {
      ZipEventsSession zipSession = session as ZipEventsSession;
      if( zipSession != null )
      {
        zipSession.InitializeCurrentTotalBytes( itemSize );
        zipSession.OnBuildingZipItemProgression( this.StorageFile );
      }

      base.OnPrepartingItemUpdate( session, item, itemSize, destStream );
    }

    protected override void OnUpdatingItem( FileSystemEventsSession session, StorageItem item, long bytesWritten )
    {
      ZipEventsSession zipSession = session as ZipEventsSession;
      if( zipSession != null )
      {
        zipSession.OnBuildingZipByteProgression( bytesWritten );
      }

      base.OnUpdatingItem( session, item, bytesWritten );
    }

    protected override void OnItemUpdated( FileSystemEventsSession session, StorageItem item, Stream destStream )
    {
      base.OnItemUpdated( session, item, destStream );

      ZipEventsSession zipSession = session as ZipEventsSession;
      if( zipSession != null )
      {
        zipSession.OnBuildingZipByteCompletion();
      }
    }

    /// <summary>
    /// Finishes writing by letting the handler flush through the spanned stream found in the stream
    /// stack; when that stream has no storage, this storage is used.
    /// </summary>
    protected override void Complete( FileSystemEventsSession session, System.IO.Stream stream )
    {
      // A missing spanned stream is treated as an internal error, since the flush needs disk
      // information.
      ISpannedStream spannedStream = PassThroughStream.Find<ISpannedStream>( stream );
      if( spannedStream == null )
        throw new FileSystemInternalException( "stream must contain a ISpannedStream somewhere in the stack" );

      ISpannedStorage spannedStorage = spannedStream.Storage;
      if( spannedStorage == null )
        spannedStorage = this;

      this.ZipHandler.Flush( session, spannedStorage, stream, spannedStream );
    }

    /// <summary>
    /// Every item created here is an ItemHeader, which is why other members cast items to
    /// ItemHeader.
    /// </summary>
    protected override StorageItem CreateItem()
    {
      return new ItemHeader();
    }

    /// <summary>
    /// One BinaryReader over the source is shared by DoReadItems and every ReadItem call, so they
    /// all read from the same position.
    /// </summary>
    protected override ReadItemsSession CreateReadItemsSession( FileSystemEventsSession session, Stream source )
    {
      return new ZipReadItemsSession()
      {
        BinaryReader = new BinaryReader( source )
      };
    }

    /// <summary>
    /// Reads one central header, checking its signature first, gives unnamed files a generated
    /// name, and tracks the earliest local header position seen.
    /// </summary>
    protected override StorageItem ReadItem( FileSystemEventsSession session, ReadItemsSession readItemsSession, Stream source, ISpannedStream spannedStream, ref bool endOfStorage )
    {
      ZipReadItemsSession zipReadItemsSession = readItemsSession as ZipReadItemsSession;
      if( zipReadItemsSession == null )
        throw new ArgumentException( "readItemsSession must be of type ZipReadItemsSession" );

      // Reading stops once as many headers as the end header declares have been read, even if more
      // bytes follow.
      endOfStorage = zipReadItemsSession.NumHeadersRead >= zipReadItemsSession.EndHeader.CentralHeadersTotal;
      if( endOfStorage == true )
        return null;

      // A short read or a wrong signature means the central directory does not match the end
      // header, and both throw.
      byte[] diskBytes = zipReadItemsSession.BinaryReader.ReadBytes( 4 );
      if( diskBytes.Length != 4 )
        throw new InvalidZipStructureException( "Could not find a central header where one was expected in the zip file.", this.StorageFile );
      if( System.BitConverter.ToInt32( diskBytes, 0 ) != 0x02014b50 )
        throw new InvalidZipStructureException( "Could not find a central header where one was expected in the zip file.", this.StorageFile );

      ItemHeader itemHeader = base.ReadItem( session, readItemsSession, source, spannedStream, ref endOfStorage ) as ItemHeader;

      zipReadItemsSession.NumHeadersRead++;

      // Only files get generated names; an unnamed folder keeps its empty name and is then skipped
      // by the earliest-header check below.
      if( ( itemHeader.FileName.Length == 0 ) && ( itemHeader.IsFolder == false ) )
      {
        int index = zipReadItemsSession.NonameIndex;
        itemHeader.FileName = zipReadItemsSession.NonameFolder + Xceed.Utils.Paths.Path.DirectorySeparatorString + "noname" + index.ToString();
        zipReadItemsSession.NonameIndex++;
      }

      // Find the start of the archive

      if( itemHeader.FileName.Length > 0 )
      {
        // Lowers the earliest known position when this item's local header is on an earlier disk,
        // or on the same disk at a lower offset.
        if( zipReadItemsSession.FirstHeaderDisk > itemHeader.LocalHeaderDisk ||
          ( zipReadItemsSession.FirstHeaderDisk == itemHeader.LocalHeaderDisk && zipReadItemsSession.FirstHeaderOffset > itemHeader.LocalHeaderOffset ) )
        {
          zipReadItemsSession.FirstHeaderDisk = itemHeader.LocalHeaderDisk;
          zipReadItemsSession.FirstHeaderOffset = itemHeader.LocalHeaderOffset;
        }
      }

      return itemHeader;
    }

    protected override void OnItemRead( FileSystemEventsSession session, ReadItemsSession readItemsSession, Stream source, ISpannedStream spannedStream, StorageItemHandler itemHandler )
    {
      base.OnItemRead( session, readItemsSession, source, spannedStream, itemHandler );

      ZipEventsSession zipSession = session as ZipEventsSession;
      if( zipSession != null )
      {
        zipSession.OnReadingZipItemProgression( itemHandler );
      }
    }

    /// <summary>
    /// Works backwards from the central directory, treating the position of the item after each
    /// one, or the central directory for the last, as where that item ends. Example on one disk:
    /// central directory at 1000, last item at 600 with data size 350 and a descriptor gives total
    /// 400, footer 16, header 400 - 16 - 350 = 34, data 350.
    /// </summary>
    private void CalculateItemsSizes( ZipEventsSession zipSession, EndHeader endHeader )
    {
      uint itemDisk = endHeader.CentralDiskNumber;
      long itemOffset = endHeader.CentralDirectoryOffset;

      // Walking from last to first lets itemDisk and itemOffset always hold the start of the item
      // that follows.
      for( int i = ( this.Items.Count - 1 ); i >= 0; i-- )
      {
        ItemHeader itemHeader = (ItemHeader)this.Items[ i ];
        StorageKey location = itemHeader.Location;
        long totalSize;
        bool sameDisk;

        // The span to the next item is exact only when both lie on the same disk.
        if( itemHeader.LocalHeaderDisk == itemDisk )
        {
          totalSize = itemOffset - location.Offset;
          sameDisk = true;
        }
        else
        {
          // This is an approximation, but we just don't know the size of the whole end
          // section of the central directory if it is on a different disk.
          totalSize = ( 64 * 1024 ) + location.DataSize + 20;
          sameDisk = false;
        }

        // In this calculation the descriptor counts 16 bytes, or 24 with Zip64, and is subtracted
        // before the header is derived.
        if( itemHeader.HasDescriptorHeader == true )
        {
          long descriptorSize;
          if( itemHeader.HasZip64ExtraHeader == false )
            descriptorSize = 16;
          else
            descriptorSize = 24;
          location.FooterSize = descriptorSize;
          totalSize -= descriptorSize;
        }

        // On the same disk the header is whatever remains after data and footer; otherwise only
        // the 4 signature bytes are assumed.
        if( sameDisk )
        {
          long headerSize = totalSize - location.DataSize;
          location.HeaderSize = headerSize;
          totalSize -= headerSize;
        }
        else
        {
          // The 4-byte header is a placeholder below the 26-byte threshold in
          // OnMoveItemsSeekToData, so moves re-read the real header.
          location.HeaderSize = 4;
          totalSize -= 4;
          // The sizes are guesses: the local header is read before the data (OnPreparingReadStream).
          itemHeader.State = StorageItemState.NeedInitialization;
        }
        location.DataSize = totalSize;

        // This item's start becomes the end bound for the item before it.
        itemDisk = itemHeader.LocalHeaderDisk;
        itemOffset = location.Offset;

        // ZipEventsSession.OnReadingCompletion should not be called here because we want
        // the session to stay in ReadingFinished state when read a second time.
        if( zipSession != null )
        {
          zipSession.OnReadingZipItemProgression( this.StorageFile );
        }
      }

    }

    /// <summary>
    /// Adds header, data and footer bytes, and one item, for every item that still needs
    /// initialization or an update.
    /// </summary>
    private static void CalculateMoveTotals( Storage storage, ref long itemCount, ref long byteCount )
    {
      foreach( StorageItem item in storage.Items )
      {
        // NeedUpdate is a flag, so it is tested with a mask, while NeedInitialization is compared
        // as a whole value.
        if( item.State == StorageItemState.NeedInitialization || ( item.State & StorageItemState.NeedUpdate ) != 0 )
        {
          byteCount += item.CurrentHeaderSize;
          byteCount += item.Location.DataSize;
          byteCount += item.CurrentFooterSize;
          itemCount++;
        }
      }
    }

    /// <summary>
    /// Counts only header and footer bytes of items flagged for update; items whose header and
    /// footer sizes are both zero add nothing.
    /// </summary>
    private static void CalculateUpdateTotals( Storage storage, ref long itemCount, ref long byteCount )
    {
      foreach( StorageItem item in storage.Items )
      {
        if( ( item.State & StorageItemState.NeedUpdate ) != 0 )
        {
          // Data is not counted because an update rewrites only header and footer around data
          // already in place.
          long size = item.Location.HeaderSize + item.Location.FooterSize;
          if( size > 0 )
          {
            byteCount += size;
            itemCount++;
          }
        }
      }
    }
  }
}
