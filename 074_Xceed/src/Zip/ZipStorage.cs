using System;
using System.Collections.Generic;
using System.IO;
using Xceed.FileSystem;
using Xceed.Utils.Attributes;
using Xceed.Utils.Paths;
using Xceed.Utils.Storage;
using Xceed.Utils.Streams;
using System.Runtime;
#if !(FX35 || FX40 || NETCORE || NETFX_CORE || XAMARIN)
using System.Drawing.Design;
using System.Security.Permissions;
#endif

namespace Xceed.Zip
{
   internal class ZipStorage : Storage
   {
      public ZipStorage ( ZipHandler handler, AbstractFile storageFile )
         : base( handler, storageFile, UInt32.MaxValue )
      {
      }

      #region Base Class Overrides

      protected override void DoReadItems( FileSystemEventsSession session, ReadItemsSession readItemsSession, Stream source, ISpannedStream spannedStream )
      {
         ZipReadItemsSession zipReadItemsSession = readItemsSession as ZipReadItemsSession;
         if( zipReadItemsSession == null )
            throw new ArgumentException( "source must be of type ZipReadItemsSession" );

         BinaryReader binaryReader = zipReadItemsSession.BinaryReader;
         ZipHandler zipHandler = this.ZipHandler;

         EndHeader endHeader = zipReadItemsSession.EndHeader = zipHandler.ReadEndHeader( binaryReader, source, spannedStream );
         SetCurrentDiskNumber( endHeader.DiskNumber );

         // Notify that the ZipHandler is reading the central directory.
         this.ZipHandler.OnReadingCentralDirectory( this );

         // Move to the starting disk of the central directory.
         if( endHeader.CentralDiskNumber != spannedStream.DiskNumber )
            spannedStream.ChangeDisk( endHeader.CentralDiskNumber, Xceed.Utils.Storage.DiskRequiredReason.Reading );

         try
         {
            zipReadItemsSession.FirstHeaderDisk = endHeader.DiskNumber;
            zipReadItemsSession.FirstHeaderOffset = endHeader.Offset;

            // Simulate a virtual root directory.
            ZipItemHandler folderEntry = (ZipItemHandler)zipHandler.GetItem( Xceed.Utils.Paths.Path.DirectorySeparatorString, true );

            ZipEventsSession localSession = session as ZipEventsSession;

            if( localSession != null )
            {
               // we process all the items (headers) 2 times
               // 1 for the reading and 1 for the progress
               localSession.InitializeTotalItems( (long)endHeader.CentralHeadersTotal * 2 );
            }

            if( endHeader.CentralHeadersTotal > 0 )
            {
               zipReadItemsSession.FirstHeaderDisk = endHeader.CentralDiskNumber;
               zipReadItemsSession.FirstHeaderOffset = endHeader.CentralDirectoryOffset;

               source.Seek( endHeader.CentralDirectoryOffset, SeekOrigin.Begin );

               //create the name of the noname folder by using the last modified datetime of the current zip file
               zipReadItemsSession.NonameFolder = Xceed.Utils.Paths.Path.DirectorySeparatorString + "noname" + this.StorageFile.LastWriteDateTime.ToString( "yyyyMMddHHmmss" );
               zipReadItemsSession.NonameIndex = 1;
            }

            base.DoReadItems( session, readItemsSession, source, spannedStream );

            // compute the size of each item
            CalculateItemsSizes( localSession, endHeader );


            if( localSession != null )
               localSession.OnReadingZipItemCompletion();


            // Do generate the SfxPrefix only if the first header we found isn't the first header in the first disk.
            // In this case, we have a prefix and we need to create it.
            if( zipReadItemsSession.FirstHeaderDisk > 0 || zipReadItemsSession.FirstHeaderOffset > 0 )
            {
               if( !( zipReadItemsSession.FirstHeaderDisk == 0 && zipReadItemsSession.FirstHeaderOffset == 4 ) )
               {
                  // if endHeader.DiskNumber is more than 0 it means the archive is a multipart. we dont support SFX in multipart archive.
                  if( endHeader.DiskNumber <= 0 )
                  {
                     source.Seek( 0, SeekOrigin.Begin );
                     Sfx.SfxPrefix prefix = Sfx.SfxPrefix.CreateSfxPrefix( source, zipReadItemsSession.FirstHeaderOffset );
                     if( prefix == null )
                        throw new FileSystemInternalException( "Default prefix could not be created." );

                     zipHandler.SetSfxPrefix( prefix );

                     StorageItem sfxItem = zipHandler.SfxPrefixStorageItem;

                     sfxItem.State = StorageItemState.UpToDate;
                     sfxItem.Location.Storage = this;
                     sfxItem.Location.HeaderSize = zipReadItemsSession.FirstHeaderOffset;

                     zipReadItemsSession.Items.Add( sfxItem.Location, sfxItem );
                  }
               }
            }
         }
         catch( FileSystemIOException ex )
         {
            throw new ZipIOException( this.StorageFile, ex );
         }
         catch( IOException ex )
         {
            throw new ZipIOException( this.StorageFile, ex );
         }
      }

      public ZipHandler ZipHandler
      {
         get
         {
            return this.Handler as ZipHandler;
         }
      }

      protected override bool HasEndingHeader
      {
         get
         {
            return true;
         }
      }


      #region onWrittingStreamRead methods

      protected void ReadLocalHeader( Stream readStream, ItemHeader itemHeader )
      {
         readStream.Seek( itemHeader.LocalHeaderOffset, SeekOrigin.Begin );
         Byte[] headerSignature = new Byte[ 4 ];
         readStream.Read( headerSignature, 0, headerSignature.Length );
         if( BitConverter.ToInt32( headerSignature, 0 ) != ZipFormat.HeaderSignatures.LocalHeaderSignature )
         {
            throw new InvalidZipStructureException( "Could not find a local header where one was expected in the zip file.", this.ZipHandler.LastZipFile );
         }

         BinaryReader readStreamBinReader = new BinaryReader( new TransientStream( readStream ) );
         try
         {
            int headerSize;
            itemHeader.ReadLocalHeader( readStreamBinReader, out headerSize );

            StorageKey key = itemHeader.Location;
            key.HeaderSize = headerSize + 4; //the headerSize was read w/o the sig so we add it here.
            key.DataSize = itemHeader.CompressedSize;

            if( itemHeader.HasDescriptorHeader )
            {
               if( itemHeader.HasZip64ExtraHeader == false )
                  key.FooterSize = 12;
               else
                  key.FooterSize = 20;
            }
         }
         finally
         {
            readStreamBinReader.Close();
         }


      }

      protected override Stream OnPreparingReadStream( FileSystemEventsSession session, StorageItem item, Stream readStream, Object context )
      {
         readStream = base.OnPreparingReadStream( session, item, readStream, context );

         if( item.State != default( StorageItemState ) )
            return readStream;

         ItemHeader itemHeader = (ItemHeader)item;
         readStream.Seek( itemHeader.LocalHeaderOffset, SeekOrigin.Begin );
         Byte[] headerSignature = new Byte[ 4 ];
         readStream.Read( headerSignature, 0, headerSignature.Length );
         UInt32 sig = BitConverter.ToUInt32( headerSignature, 0 );
         if( sig != ZipFormat.HeaderSignatures.LocalHeaderSignature )
         {
            throw new InvalidZipStructureException( string.Format( "Could not find a local header where one was expected in the zip file. Expected 0x{0:x8} but got 0x{1:x8}", ZipFormat.HeaderSignatures.LocalHeaderSignature, sig ), this.ZipHandler.LastZipFile );
         }

         BinaryReader readStreamBinReader = new BinaryReader( new TransientStream( readStream ) );
         try
         {
            int headerSize;
            itemHeader.ReadLocalHeader( readStreamBinReader, out headerSize );

            StorageKey key = item.Location;
            key.HeaderSize = headerSize + 4; //the headerSize was read w/o the sig so we add it here.
            key.DataSize = itemHeader.CompressedSize;

            if( itemHeader.HasDescriptorHeader )
            {
               if( itemHeader.HasZip64ExtraHeader == false )
                  key.FooterSize = 12;
               else
                  key.FooterSize = 20;
            }

         }
         finally
         {
            readStreamBinReader.Close();
         }


         return readStream;
      }


      #endregion

      protected override Stream OnStorageFileOpened( FileSystemEventsSession session, Stream stream, bool writing )
      {
         stream = base.OnStorageFileOpened( session, stream, writing );

         // ZipHandler must be notified to check if it has an Sfx prefix.
         // This information is retrieved when a ZipFile is read,
         // at the time of the creation of the ZipStorage.
         ZipHandler zipHandler = this.ZipHandler;

         zipHandler.OnStorageFileOpened( session );

         if( writing && !this.Slave )
            stream = zipHandler.OnStorageFileModified( session, stream );

         return stream;
      }

      protected override void OnWritingToStream( NotifyStream stream, DataNotifyStreamArgs args )
      {
         ( args.UserData as ItemHeader ).CompressedSizeUnsigned += (UInt64)args.Count;
      }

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

      protected override long OnMoveItemsSeekToData( FileSystemEventsSession session, Stream sourceStream, StorageItem item )
      {
         // If the item doesn't know its header size, we must read it.
         // This happens with derived items or embedded zips.
         if( item.Location.HeaderSize < Xceed.Zip.ZipFormat.Headers.LocalFileHeader.HeaderSize_NoSignature )
         {
            ZipHandler zipHandler = this.ZipHandler;
            ItemHeader itemHeader = item as ItemHeader;

            Int64 dataOffset = sourceStream.Seek( item.Location.Offset, SeekOrigin.Begin );
            this.ReadLocalHeader( sourceStream, itemHeader );

            return dataOffset + item.Location.HeaderSize;
         }

         return base.OnMoveItemsSeekToData( session, sourceStream, item );
      }

      protected override void Complete( FileSystemEventsSession session, Stream stream )
      {
         ISpannedStream spannedStream = PassThroughStream.Find<ISpannedStream>( stream );

         if( spannedStream == null )
            throw new FileSystemInternalException( "stream must contain a ISpannedStream somewhere in the stack" );

         ISpannedStorage storage = spannedStream.Storage;

         if( storage == null )
            storage = this;

         this.ZipHandler.Flush( session, storage, stream, spannedStream );
      }

      protected override StorageItem CreateItem()
      {
         return new ItemHeader();
      }

      protected override ReadItemsSession CreateReadItemsSession( FileSystemEventsSession session, Stream source )
      {
         return new ZipReadItemsSession()
         {
            BinaryReader = new BinaryReader( source )
         };
      }

      protected override StorageItem ReadItem( FileSystemEventsSession session, ReadItemsSession readItemsSession, Stream source, ISpannedStream spannedStream, ref Boolean endOfStorage )
      {
         ZipReadItemsSession zipReadItemsSession = readItemsSession as ZipReadItemsSession;
         if( zipReadItemsSession == null )
            throw new ArgumentException( "readItemsSession must be of type ZipReadItemsSession" );

         endOfStorage = zipReadItemsSession.NumHeadersRead >= zipReadItemsSession.EndHeader.CentralHeadersTotal;

         if( endOfStorage )
            return null;

         Byte[] headerSig = zipReadItemsSession.BinaryReader.ReadBytes( 4 );

         if( headerSig.Length != 4 )
            throw new InvalidZipStructureException( "Could not find a central header where one was expected in the zip file.", this.StorageFile );

         if( BitConverter.ToInt32( headerSig, 0 ) != ZipFormat.HeaderSignatures.CentralHeaderSignature )
            throw new InvalidZipStructureException( "Could not find a central header where one was expected in the zip file.", this.StorageFile );

         ItemHeader storageItem = base.ReadItem( session, readItemsSession, source, spannedStream, ref endOfStorage ) as ItemHeader;
         zipReadItemsSession.NumHeadersRead++;

         // we need to handle the no name folder

         if( ( storageItem.FileName.Length == 0 ) &&
            ( storageItem.IsFolder == false ) )
         {
            int noNameIndex = zipReadItemsSession.NonameIndex;
            storageItem.FileName = ( zipReadItemsSession.NonameFolder + Xceed.Utils.Paths.Path.DirectorySeparatorString + "noname" + noNameIndex.ToString() );

            zipReadItemsSession.NonameIndex++;
         }

         if( ( storageItem.FileName.Length > 0 ) &&
            ( zipReadItemsSession.FirstHeaderDisk > storageItem.LocalHeaderDisk
            || ( zipReadItemsSession.FirstHeaderDisk == storageItem.LocalHeaderDisk && zipReadItemsSession.FirstHeaderOffset > storageItem.LocalHeaderOffset ) ) )
         {
            // Found a new lowest header, store values.
            zipReadItemsSession.FirstHeaderDisk = storageItem.LocalHeaderDisk;
            zipReadItemsSession.FirstHeaderOffset = storageItem.LocalHeaderOffset;
         }

         return storageItem;
      }

      protected override void OnItemRead( FileSystemEventsSession session, ReadItemsSession readItemsSession, Stream source, ISpannedStream spannedStream, StorageItemHandler itemHandler )
      {
         base.OnItemRead( session, readItemsSession, source, spannedStream, itemHandler );

         var zipSession = session as ZipEventsSession;
         if( zipSession != null )
            zipSession.OnReadingZipItemProgression( itemHandler );
      }

      protected override void OnClosingWriteStream( NotifyStream notifyStream, Stream destStream, StorageItem item )
      {
         base.OnClosingWriteStream( notifyStream, destStream, item );

         ItemHeader itemHeader = item as ItemHeader;
         if( itemHeader == null )
         {
            item.State = StorageItemState.UpToDate;
            return;
         }

         item.Location.DataSize = itemHeader.CompressedSize;

         // HasDescriptorHeader, ignored if IsFolder
         if( itemHeader.IsFolder == true )
            itemHeader.HasDescriptorHeader = false;

         //avoid to use high compression method and encryption when the file length is 0
         if( itemHeader.CompressedSize == 0 )
         {
            if( itemHeader.Encrypted == true && itemHeader.EncryptionMethod == Xceed.Zip.EncryptionMethod.WinZipAes )
            {
               // this mean that we created an archive and have a zero length file with a high compression level that was forced to be stored.
               // we dont know the actual headersize
               itemHeader.KnowsHeaderSize = false;
            }

            itemHeader.CompressionMethod = Xceed.Zip.ZipCompressionMethod.Stored;
            itemHeader.CompressionLevel = Xceed.Compression.CompressionLevel.None;
            itemHeader.Encrypted = false;

            itemHeader.State = StorageItemState.NeedUpdate;
         }

         if( ( itemHeader.Encrypted == false ) ||
            ( itemHeader.EncryptionMethod != EncryptionMethod.Compatible ) )
         {
            itemHeader.LastModifiedDateTime = DateTime.Now;
            itemHeader.LastAccessedDateTime = itemHeader.LastModifiedDateTime;
         }
         else
         {
            itemHeader.OriginalEncryptionKey = itemHeader.EncryptionKey;
         }

         // Determine if we have to add descriptor data (CRC, Sizes).
         // Only if we can't rely on sequential data,
         // otherwise we want to save space by not using descriptors.
         if( !itemHeader.HasDescriptorHeader || ( destStream.CanSeek == true && this.CurrentDiskNumber == itemHeader.LocalHeaderDisk &&
            ( itemHeader.Encrypted == false || itemHeader.EncryptionMethod != Xceed.Zip.EncryptionMethod.Compatible ) ) )
         {
            // We can rely on updated local header since local headers are on the same disk.
            if( itemHeader.HasDescriptorHeader == true )
            {
               itemHeader.HasDescriptorHeader = false;
               itemHeader.State = StorageItemState.NeedUpdate;
            }
            else
            {
               // Everything is fine, don't need to do anything.
               itemHeader.State = StorageItemState.UpToDate;
            }
         }
         else
         {
            // We can't rely on updated local header so we need to add descriptor data
            // to the end of the item.
            itemHeader.HasDescriptorHeader = true;
            itemHeader.State = StorageItemState.UpToDate;
         }

         // Add Zip64 Ext Header for zip64 items.
         if( itemHeader.HasZip64ExtraHeader == false && Zip64ExtraHeader.NeedsZip64LocalExtraHeader( itemHeader ) )
         {
            itemHeader.HasZip64ExtraHeader = true;
            itemHeader.State = StorageItemState.NeedUpdate;
         }

      }


      protected override void OnClosingUpToDateWriteStream( NotifyStream notifyStream, Stream destStream, StorageItem item )
      {

         //sometimes we have a file that is not dirty, but in need for an update

         if( ( item.State & StorageItemState.NeedUpdate ) != 0 )
            this.RequiresUpdate( item );
      }

      protected override Int64 OnGetNextOffset( IList<StorageItem> items, int count )
      {
         return base.OnGetNextOffset( items, count );
      }


      public override void DoChangeDisk( FileSystemEventsSession session, ref UInt32 diskNumber, Xceed.Utils.Storage.DiskRequiredReason reason, ref AbstractFile storageFile )
      {
         ZipEventsSession zipSession = session as ZipEventsSession;
         ZipHandler zipHandler = this.ZipHandler;
         DiskRequiredReason zipReason = (DiskRequiredReason)reason;

         // if it's a update, we pass the lastdisknumber instead of the previous last disk number since they are different.
         if( reason == Xceed.Utils.Storage.DiskRequiredReason.Updating )
         {
            zipHandler.DoChangeDisk( zipSession, this, ref diskNumber, this.LastDiskNumber, zipReason, zipHandler.SplitNameFormat, ref storageFile );
         }
         else
         {

            zipHandler.DoChangeDisk( zipSession, this, ref diskNumber, zipHandler.PreviousLastDiskNumber, zipReason, zipHandler.ActiveSplitNameFormat, ref storageFile );

         }
      }

      public override void Update( FileSystemEventsSession session )
      {
         ZipEventsSession zipSession = session as ZipEventsSession;

         if( zipSession != null )
         {
            // we reset the count to 0 in case this storage has been updated before a rebuild all
            zipSession.InitializeTotalItems( 0 );
            zipSession.InitializeTotalBytes( 0 );
         }

         base.Update( session );

         // Need to let ZipHandler know that this storage has been updated,
         // so it knows that it needs to update the central directory upon Flush.
         this.ZipHandler.OnStorageUpdated( session );

         if( zipSession != null )
            zipSession.OnBuildingZipItemCompletion();
      }

      protected override void MoveItems( FileSystemEventsSession session, Stream destStream, Storage destStorage )
      {
         ZipEventsSession zipSession = session as ZipEventsSession;

         if( zipSession != null )
         {
            // itemCount is the total of files we will read then compress 
            long itemCount = zipSession.ZipAllItems.Total;
            // byteCount is the total of bytes we will write
            long byteCount = zipSession.ZipAllFileBytes.Total;

            ZipStorage.CalculateMoveTotals( this, ref itemCount, ref byteCount );

            foreach( Storage storage in this.Slaves )
               ZipStorage.CalculateMoveTotals( storage, ref itemCount, ref byteCount );

            zipSession.InitializeTotalItems( itemCount );
            zipSession.InitializeTotalBytes( byteCount );
         }

         base.MoveItems( session, destStream, destStorage );
      }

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
            zipSession.OnBuildingZipByteProgression( bytesWritten );

         base.OnMovingItem( session, bytesWritten );
      }

      protected override void OnItemMoved( FileSystemEventsSession session, StorageItem item, Stream destStream )
      {
         base.OnItemMoved( session, item, destStream );

         ZipEventsSession zipSession = session as ZipEventsSession;

         if( zipSession != null )
            zipSession.OnBuildingZipByteCompletion();
      }

      protected override void UpdateItems( FileSystemEventsSession session, Stream destStream )
      {
         ZipEventsSession zipSession = session as ZipEventsSession;

         if( zipSession != null )
         {
            // itemCount is the total of files we will read then compress 
            long itemCount = zipSession.ZipAllItems.Total;
            // byteCount is the total of bytes we will write
            long byteCount = zipSession.ZipAllFileBytes.Total;

            ZipStorage.CalculateUpdateTotals( this, ref itemCount, ref byteCount );

            foreach( Storage storage in this.Slaves )
               ZipStorage.CalculateMoveTotals( storage, ref itemCount, ref byteCount );

            zipSession.InitializeTotalItems( itemCount );
            zipSession.InitializeTotalBytes( byteCount );
         }

         base.UpdateItems( session, destStream );
      }

      protected override void OnPrepartingItemUpdate( FileSystemEventsSession session, StorageItem item, long itemSize, Stream destStream )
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
            zipSession.OnBuildingZipByteProgression( bytesWritten );

         base.OnUpdatingItem( session, item, bytesWritten );
      }

      protected override void OnItemUpdated( FileSystemEventsSession session, StorageItem item, Stream destStream )
      {
         base.OnItemUpdated( session, item, destStream );

         ZipEventsSession zipSession = session as ZipEventsSession;

         if( zipSession != null )
            zipSession.OnBuildingZipByteCompletion();
      }

      #endregion

      #region Private Methods

      private void CalculateItemsSizes( ZipEventsSession zipSession, EndHeader endHeader )
      {
         // we need to set the sizes required to be able to move the file from source to destination
         // we do this by simulating an "update/reuse".

         UInt32 neverWrittenDiskNumber = endHeader.CentralDiskNumber;
         Int64 neverWrittenOffset = endHeader.CentralDirectoryOffset;

         for( int index = this.Items.Count - 1; index >= 0; --index )
         {
            ItemHeader item = (ItemHeader)this.Items[ index ];

            StorageKey itemKey = item.Location;

            Int64 itemDataSize;
            Boolean inList;

            if( item.LocalHeaderDisk == neverWrittenDiskNumber )
            {
               itemDataSize = ( neverWrittenOffset - itemKey.Offset );
               inList = true;
            }
            else
            {
               itemDataSize = ( 65536 + itemKey.DataSize + 20 );
               inList = false;
            }

            if( item.HasDescriptorHeader == true )
            {
               Int64 descriptorTotalSize;
               if( item.HasZip64ExtraHeader == false )
                  descriptorTotalSize = 16;
               else
                  descriptorTotalSize = 24;

               itemKey.FooterSize = descriptorTotalSize;

               itemDataSize -= descriptorTotalSize;
            }

            if( inList == true )
            {
               Int64 headerSize = itemDataSize - itemKey.DataSize;

               itemKey.HeaderSize = headerSize;
               itemDataSize -= headerSize;
            }
            else
            {
               itemKey.HeaderSize = 4;
               itemDataSize -= 4;
            }

            itemKey.DataSize = itemDataSize;

            // set ready item to be read.
            neverWrittenDiskNumber = item.LocalHeaderDisk;
            neverWrittenOffset = itemKey.Offset;

            if( zipSession != null )
               zipSession.OnReadingZipItemProgression( this.StorageFile );

            // We just want to set the sizes straight away, leaving item State in Unknown.
            // When a change is made to the zip, we will know then what to set the State to.
            // It is possible that items offsets and sizes have changed for some reason,
            // but since that means the changes were not saved into the zip, we will reset them
            // upon ZipHandler.Open.
            // This is to make the process a little faster... For now, at least.           
         }
      }

      private static void CalculateMoveTotals( Storage storage, ref long itemCount, ref long byteCount )
      {
         foreach( StorageItem item in storage.Items )
         {
            if( item.State == default( StorageItemState ) || ( item.State & StorageItemState.NeedUpdate ) != 0 )
            {
               byteCount += item.CurrentHeaderSize;
               byteCount += item.Location.DataSize;
               byteCount += item.CurrentFooterSize;
               itemCount++;
            }
         }
      }

      private static void CalculateUpdateTotals( Storage storage, ref long itemCount, ref long byteCount )
      {
         foreach( StorageItem item in storage.Items )
         {
            if( ( item.State & StorageItemState.NeedUpdate ) != 0 )
            {
               Int64 localBytecCount = ( item.Location.HeaderSize + item.Location.FooterSize );

               if( localBytecCount > 0 )
               {
                  byteCount += localBytecCount;
                  itemCount++;
               }
            }
         }
      }
      #endregion

   }

   internal class ZipStorageStream : StorageStream
   {
      /// <summary>
      /// Sets a System.IO.Stream containing directory information to be used as
      /// read/write buffer while the stream exists.
      /// </summary>
      public ZipStorageStream( ZipHandler zipHandler, FileSystemEventsSession session, ISpannedStorage storage, Stream stream, bool writing )
         : base( session, storage, stream, writing )
      {
         this.ZipHandlerInternal = zipHandler;
      }

      protected ZipHandler ZipHandlerInternal = null;



   }





}
