/*
 * Extracts tar entries into a destination folder as each header is read from the source stream.
 * The base storage calls OnItemRead with the source positioned at an entry's data. The read
 * session from CreateReadItemsSession carries the handler's destination, replace flag and filters,
 * plus the events session. For each entry, OnItemRead filters it and resolves a destination folder
 * or file. It copies the data and copies tar metadata to tarred targets. On errors it lets the
 * events session choose abort, retry or skip, and rewinds to the data start before each retry.
 * Finally it skips padding so the next header starts on a block boundary.
 */
using System;
using System.IO;
using Xceed.FileSystem;
using Xceed.GZip;
using Xceed.Utils.Storage;
using Xceed.Utils.Streams;

namespace Xceed.Tar.Streaming
{
    internal class StreamingTarStorage : TarStorage
    {
        public StreamingTarStorage( TarStorageHandler handler, AbstractFile storageFile )
            : base( handler, storageFile )
        {
        }

        /// <summary>
        /// OnItemRead casts each item back to this streaming item type.
        /// </summary>
        protected override StorageItem CreateItem()
        {
            return new StreamingTarStorageItem();
        }

        protected override ReadItemsSession CreateReadItemsSession( FileSystemEventsSession session, Stream source )
        {
            // Both casts throw InvalidCastException unless the session and handler are the
            // streaming types.
            StreamingTarEventsSession tarEvents = ( StreamingTarEventsSession )session;
            StreamingTarStorageHandler handler = ( StreamingTarStorageHandler )this.Handler;

            return new StreamingTarReadItemsSession( tarEvents, handler );
        }

        protected override void OnItemRead( FileSystemEventsSession _eventsSession, ReadItemsSession readItemsSession, Stream source, ISpannedStream spannedStream, StorageItemHandler itemHandler )
        {
            StreamingTarReadItemsSession data = readItemsSession as StreamingTarReadItemsSession;
            StreamingTarStorageHandler handler = data.Handler;
            StreamingTarEventsSession eventsSession = data.EventsSession;

            StreamingTarStorageItem tarStorageItem = ( StreamingTarStorageItem )itemHandler.Item;
            string separator = data.DirectorySeparator;

            AbstractFolder destinationFolder = handler.DestinationFolder;

            bool replaceExistingFiles = handler.ReplaceExistingFiles;
            Filter[] filters = handler.Filters;

            FileSystemEvents events = eventsSession.Events;
            object userData = eventsSession.UserData;

            // Install or update each item of the Tar file into the specified folder
            string name = tarStorageItem.FullName;

            // Only one leading character is removed, so "/a/b" becomes "a/b", relative to the
            // destination folder.
            if( name.StartsWith( separator ) )
            {
                name = name.Substring( 1 );
            }


            // A trailing separator marks a folder entry, for example "docs/".
            bool isFolder = name.EndsWith( separator );
            FileSystemItem destinationItem = null;
            bool retryRequested = false;
            bool notifyItemStart = true;
            // OnPathException can replace newName through ref; each pass copies it into name
            // before resolving the destination.
            string newName = name;

            long readSize = 0;
            // The data start is remembered so that a retry can rewind to it; this relies on the
            // source supporting Seek.
            long dataStart = source.Position;

            do
            {
                retryRequested = false;
                name = newName;

                // A relative seek back to the data start; for example, Position 1536 with
                // dataStart 1024 seeks by -512.
                if( source.Position != dataStart )
                    source.Seek( dataStart - source.Position, System.IO.SeekOrigin.Current );

                readSize = 0;

                // Each pass takes a handler reference, and the finally block below releases it
                // even when an exception is rethrown.
                handler.AddReference();

                try
                {
                    // The destination item is built only on the first pass, so a retry neither
                    // re-filters the entry nor raises OnNewItemToProcess again.
                    if( destinationItem == null )
                    {
                        if( isFolder )
                        {
                            // The filter sees the unstripped FullName, while the destination
                            // lookup uses the stripped, possibly renamed, name.
                            destinationItem = new TarredFolder( handler, tarStorageItem.FullName );
                        }
                        else
                        {
                            destinationItem = new TarredFile( handler, tarStorageItem.FullName );
                        }

                        if( !Filter.IsItemMatchingAll( destinationItem, filters ) )
                        {
                            // This break exits the do loop, and the finally still releases the
                            // reference. No data was read, so the alignment below skips all of the
                            // entry's blocks.
                            break;
                        }

                        eventsSession.OnNewItemToProcess( destinationItem, destinationFolder );
                        eventsSession.CurrentItem = destinationItem;
                        eventsSession.TargetItem = destinationFolder;
                    }

                    if( isFolder )
                    {
                        AbstractFolder folder = null;

                        events.BeginSubOperation();

                        try
                        {
                            // Thrown inside the try so that an outside-folder name reaches
                            // OnPathException like any other path failure.
                            if( StreamingTarStorage.IsOutsideFolder( name ) )
                                throw new IOException( "The item name refers to a location outside the destination folder: " + name );

                            folder = destinationFolder.GetFolder( events, userData, name );
                            events.EndSubOperation();
                        }
                        catch( System.Exception e )
                        {
                            events.EndSubOperation();

                            eventsSession.PushSender( destinationFolder );

                            // NOTE : Whereas this call may throw an exception, it will show a message
                            // box to the user allowing him to choose another action to execute.
                            ItemExceptionAction action = eventsSession.OnPathException( e, typeof( AbstractFolder ), ref newName );

                            eventsSession.PopSender();

                            if( action == ItemExceptionAction.Abort )
                            {
                                throw;
                            }

                            retryRequested = ( action == ItemExceptionAction.Retry );

                            // In a do-while, continue jumps to the while test, which is true here,
                            // so the loop restarts from the data start.
                            if( retryRequested )
                                continue;

                            break;
                        }

                        // OnProcessingNewItem is raised once per entry; later retries only update
                        // TargetItem.
                        if( notifyItemStart )
                        {
                            notifyItemStart = false;

                            // CurrentItem and TargetItem are already set at this point
                            eventsSession.OnProcessingNewItem( destinationItem, folder, false );
                        }
                        else
                        {
                            eventsSession.TargetItem = folder;
                        }

                        using( new AutoBatchUpdate( folder ) )
                        {
                            TarredFolder tarredFolder = folder as TarredFolder;

                            // When the target is itself a tarred folder, the timestamp, owner and
                            // permissions are copied before creation. Other folders get only the
                            // timestamp, in the finally below.
                            if( tarredFolder != null )
                            {
                                DateTime folderCreatedDateTime = tarStorageItem.LastModifiedDateTime;

                                // DateTime.MinValue means the entry has no timestamp. Targets that
                                // reject the write throw FileSystemNotSupportedException, which is
                                // ignored.
                                if( folder.HasLastWriteDateTime && (folderCreatedDateTime != DateTime.MinValue) )
                                {
                                    try
                                    {
                                        folder.LastWriteDateTime = folderCreatedDateTime;
                                    }
                                    catch( FileSystemNotSupportedException )
                                    {
                                    }
                                }

                                tarredFolder.GroupID = tarStorageItem.GroupID;
                                tarredFolder.GroupName = tarStorageItem.GroupName;
                                tarredFolder.Permissions = tarStorageItem.Permissions;
                                tarredFolder.UserID = tarStorageItem.UserID;
                                tarredFolder.UserName = tarStorageItem.UserName;
                            }

                            try
                            {
                                // An existing folder is reused without being recreated.
                                if( !folder.Exists )
                                    folder.Create();

                            }
                            finally
                            {
                                // This has to be done at the end to preserve the Write time of the destination
                                // folder. Otherwise, it would be reset when new item are created inside this
                                // folder.

                                // Dont set last modified time on the tarred folder 'cause it creates 1 hour
                                // difference.
                                if( tarredFolder == null )
                                {
                                    DateTime destinationLastModifiedDateTime = tarStorageItem.LastModifiedDateTime;

                                    if( folder.HasLastWriteDateTime && (destinationLastModifiedDateTime != DateTime.MinValue) )
                                    {
                                        try
                                        {
                                            folder.LastWriteDateTime = destinationLastModifiedDateTime;
                                        }
                                        catch( FileSystemNotSupportedException )
                                        {
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        AbstractFile file = null;

                        events.BeginSubOperation();

                        try
                        {
                            if( StreamingTarStorage.IsOutsideFolder( name ) )
                                throw new IOException( "The item name refers to a location outside the destination folder: " + name );

                            file = destinationFolder.GetFile( events, userData, name );
                            events.EndSubOperation();
                        }
                        catch( System.Exception e )
                        {
                            events.EndSubOperation();

                            eventsSession.PushSender( destinationFolder );

                            // NOTE : Whereas this call may throw an exception, it will show a message
                            // box to the user allowing him to choose another action to execute.
                            ItemExceptionAction action = eventsSession.OnPathException( e, typeof( AbstractFile ), ref newName );

                            eventsSession.PopSender();

                            if( action == ItemExceptionAction.Abort )
                            {
                                throw;
                            }

                            retryRequested = ( action == ItemExceptionAction.Retry );

                            if( retryRequested )
                                continue;

                            break;
                        }

                        TarredFile tarredFile = file as TarredFile;

                        // Both exceptions here go to the outer catch and OnException, which may
                        // retry, skip or abort.
                        if( file.Exists )
                        {
                            if( !replaceExistingFiles )
                            {
                                throw new ItemAlreadyExistsException( file );
                            }
                            else
                            {
                                if( (file.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly )
                                {
                                    throw new ItemIsReadOnlyException( file );
                                }
                            }
                        }

                        // As with folders, the start notification fires once; retries only
                        // retarget the events session.
                        if( notifyItemStart )
                        {
                            notifyItemStart = false;

                            // CurrentItem and TargetItem are already set at this point
                            eventsSession.OnProcessingNewItem( destinationItem, file, true );
                        }
                        else
                        {
                            eventsSession.TargetItem = file;
                        }

                        using( new AutoBatchUpdate( file ) )
                        {
                            if( tarredFile != null )
                            {
                                DateTime fileCreatedDateTime = tarStorageItem.LastModifiedDateTime;

                                if( file.HasLastWriteDateTime && (fileCreatedDateTime != DateTime.MinValue) )
                                {
                                    try
                                    {
                                        file.LastWriteDateTime = fileCreatedDateTime;
                                    }
                                    catch( FileSystemNotSupportedException )
                                    {
                                    }
                                }

                                tarredFile.GroupID = tarStorageItem.GroupID;
                                tarredFile.GroupName = tarStorageItem.GroupName;
                                tarredFile.Permissions = tarStorageItem.Permissions;
                                tarredFile.UserID = tarStorageItem.UserID;
                                tarredFile.UserName = tarStorageItem.UserName;
                            }

                            Stream destination;

                            // Existing files are opened with OpenWrite(true), and missing ones are
                            // created with CreateWrite.
                            if( file.Exists )
                            {
                                destination = file.OpenWrite( true );
                            }
                            else
                            {
                                destination = file.CreateWrite();
                            }

                            try
                            {
                                long totalSize = tarStorageItem.Size;

                                // A zero-size entry copies nothing, but the file is still created
                                // or opened.
                                if( totalSize > 0 )
                                {
                                    // Progress is reported through OnBytesProcessed as bytes are
                                    // written; readSize is recomputed from the stream position
                                    // after the loop.
                                    readSize = StreamCopy.Copy( source, destination, totalSize, AbstractFile.DefaultStreamBufferSize, delegate ( long bytesWritten )
                                    {
                                        eventsSession.OnBytesProcessed( bytesWritten );
                                    } );
                                }
                            }
                            finally
                            {
                                // The stream is closed and OnBytesCompleted raised even when the
                                // copy fails.
                                destination.Close();
                                eventsSession.OnBytesCompleted();

                                // This has to be done at the end to preserve the Write time of the destination
                                // file. Otherwise, it would be reset when data are written into this file.

                                // Dont set last modified time on the tarred file 'cause it creates 1 hour
                                // difference.
                                if( tarredFile == null )
                                {
                                    // Set after closing so that the data writes do not overwrite
                                    // the timestamp.
                                    DateTime destinationLastModifiedDateTime = tarStorageItem.LastModifiedDateTime;

                                    if( file.HasLastWriteDateTime && (destinationLastModifiedDateTime != DateTime.MinValue) )
                                    {
                                        try
                                        {
                                            file.LastWriteDateTime = destinationLastModifiedDateTime;
                                        }
                                        catch( FileSystemNotSupportedException )
                                        {
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch( System.Exception e )
                {
                    // NOTE : Whereas this call may throw an exception, it will show a message
                    // box to the user allowing him to choose another action to execute.
                    ItemExceptionAction action = eventsSession.OnException( e );

                    // A retry restarts the loop from the start of the item's data.
                    if( action == ItemExceptionAction.Abort )
                    {
                        throw;
                    }

                    // Any action other than Abort or Retry ends the loop, and the entry is
                    // skipped; the alignment below still runs.
                    retryRequested = ( action == ItemExceptionAction.Retry );
                }
                finally
                {
                    handler.ReleaseReference();
                }
            }
            while( retryRequested );

            // Measured from the position so that the alignment covers partial reads, skipped
            // entries and retries alike.
            readSize = source.Position - dataStart;


            // Align the packet block on its (512 byte size) block boundary

            long tarBlockSize = TarStorageHandler.BlockSize * tarStorageItem.DataBlockCount;
            // With 512-byte blocks, a 1000-byte entry has 2 data blocks, or 1024 bytes. After
            // reading 1000 bytes, the skip is 24.
            long noAlign = tarBlockSize - readSize;

            // When nothing is left to skip, the source is already at the next header.
            if( noAlign > 0 )
            {
                // Align the packet block on its 512 bytes block boundary
                source.Seek( noAlign, System.IO.SeekOrigin.Current );
            }
        }

        /// <summary>
        /// Returns true for rooted names such as "/x" or "\x", and for names with ':' at index 1
        /// such as "C:x". It also returns true when any segment, after trimming trailing spaces, is
        /// two or more characters made only of dots, such as "..", "..." or ".. ". Names like
        /// "a/./b" and "a..b" pass.
        /// </summary>
        private static bool IsOutsideFolder( string name )
        {
            if( name.StartsWith( "/" ) || name.StartsWith( "\\" ) || ( ( name.Length > 1 ) && ( name[ 1 ] == ':' ) ) )
                return true;

            foreach( string part in name.Split( '/', '\\' ) )
            {
                string segment = part.TrimEnd( ' ' );

                if( ( segment.Length >= 2 ) && ( segment.Trim( '.' ).Length == 0 ) )
                    return true;
            }

            return false;
        }
    }
}
