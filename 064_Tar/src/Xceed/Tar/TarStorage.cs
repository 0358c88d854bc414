/*
 * Adapts the generic storage to the tar layout. It creates TarStorageItem entries and writes two
 * zero blocks as the end marker on Complete. On read, ReadItem returns null for empty headers and
 * counts consecutive ones. Two in a row set endOfStorage unless IgnoreEndingHeaders is set. A
 * non-empty header resets the count. DoReadItems resets the count and brackets the base read loop
 * with total-item events.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Xceed.FileSystem;
using Xceed.Utils.Exceptions;
using Xceed.Utils.IO;
using Xceed.Utils.Storage;
using Xceed.Utils.Streams;

namespace Xceed.Tar
{
    internal class TarStorage : Storage
    {
        /// <summary>
        /// Counts consecutive empty headers during one read pass.
        /// </summary>
        private int m_emptyHeaderCount = 0;

        public TarStorage( TarStorageHandler handler, AbstractFile storageFile )
            : base( handler, storageFile, 0 )
        {
        }

        public TarStorageHandler TarHandler
        {
            get
            {
                return this.Handler as TarStorageHandler;
            }
        }

        protected override bool HasEndingHeader
        {
            get
            {
                return true;
            }
        }

        protected override void Complete( Xceed.FileSystem.FileSystemEventsSession session, Stream stream )
        {
            // Two zero-filled blocks form the end marker that ReadItem detects as two empty
            // headers in a row.
            byte[] emptyContent = new byte[ TarStorageHandler.BlockSize * 2 ];

            stream.Write( emptyContent, 0, emptyContent.Length );
        }

        protected override StorageItem CreateItem()
        {
            return new TarStorageItem();
        }

        protected override void DoReadItems( FileSystemEventsSession session, ReadItemsSession readItemsSession, Stream source, ISpannedStream spannedStream )
        {
            TarEventsSession tarEventsSession = session as TarEventsSession;

            // The total starts at zero because the item count is unknown until the whole archive
            // has been read.
            if( tarEventsSession != null )
                tarEventsSession.InitializeTotalItems( 0 );

            m_emptyHeaderCount = 0;

            base.DoReadItems( session, readItemsSession, source, spannedStream );

            if( tarEventsSession != null )
            {
                // After reading, the total is set to the number of items processed before the
                // completion event is raised.
                tarEventsSession.TarAllItems.Total = tarEventsSession.TarAllItems.Processed;
                tarEventsSession.OnReadingTarItemCompletion();
            }
        }

        protected override StorageItem ReadItem( FileSystemEventsSession session, ReadItemsSession readItemsSession, Stream source, ISpannedStream spannedStream, ref bool endOfStorage )
        {
            TarEventsSession tarEventsSession = session as TarEventsSession;

            if( tarEventsSession != null )
                tarEventsSession.OnReadingTarItemProgression( this.StorageFile );

            TarStorageItem item = base.ReadItem( session, readItemsSession, source, spannedStream, ref endOfStorage ) as TarStorageItem;

            if( item != null && item.IsEmpty )
            {
                if( !TarStorageHandler.IgnoreEndingHeaders )
                {
                    ++m_emptyHeaderCount;

                    // Empty, empty ends the read; empty, item, empty never reaches two because the
                    // item resets the count.
                    if( m_emptyHeaderCount >= 2 )
                    {
                        endOfStorage = true;
                    }
                }

                // An empty header produces no item, whether or not it ends the storage.
                return null;
            }

            m_emptyHeaderCount = 0;

            return item;
        }
    }
}
