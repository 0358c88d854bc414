using System;
using System.ComponentModel;
using Xceed.FileSystem;

namespace Xceed.Zip
{
    /// <summary>
    /// Defines members in response to events that occur during operations
    /// with <see cref="Xceed.Zip.ZipArchive"/> instances.
    /// </summary>
    public class ZipEvents : FileSystemEvents
    {
        /// <summary>
        /// Occurs when a <see cref="Xceed.Zip.ZipArchive"/> item is being
        /// read, when extracting the item or reading a zip file.
        /// </summary>
        public event ReadingZipItemProgressionEventHandler ReadingZipItemProgression;
        /// <summary>
        /// Occurs when a <see cref="Xceed.Zip.ZipArchive"/> item is being
        /// added, or backed up.
        /// </summary>
        public event BuildingZipItemProgressionEventHandler BuildingZipItemProgression;
        /// <summary>
        /// Occurs when a <see cref="Xceed.Zip.ZipArchive"/> item is in the process of being
        /// added, or backed up.
        /// </summary>
        public event BuildingZipByteProgressionEventHandler BuildingZipByteProgression;
        ///<summary>
        /// Occurs when the data of a <see cref="Xceed.Zip.ZipArchive"/> item is copied
        /// to the final zip file destination.
        /// </summary>
        [Obsolete( "This event is no longer raised as the zip file is now created directly in its final destination. You can use the GatheringZipContentByteProgression event to retrieve progress information during the step preceding the creation of the zip file." )]
        [EditorBrowsable( EditorBrowsableState.Never )]
        public event CopyingZipByteProgressionEventHandler CopyingZipByteProgression;
        /// <summary>
        /// Occurs when the library gathers the zip archive content to prepare the creation of the zip file.
        /// </summary>
        public event GatheringZipContentByteProgressionEventHandler GatheringZipContentByteProgression;
        /// <summary>
        /// Occurs when a write or read operation requires access to a new disk
        /// that must be inserted.
        /// </summary>
        public event DiskRequiredEventHandler DiskRequired;

        /// <summary>
        /// Returns a zip-specific session so that the zip progress and disk events below can be
        /// raised through it; the base events would not expose them.
        /// </summary>
        public override FileSystemEventsSession CreateSession( object sender, object userData, object options )
        {
            return new ZipEventsSession( this, sender, userData, options );
        }

        /// <summary>
        /// Each Wants property lets callers skip building event arguments when no handler is
        /// attached. Subclasses that override an On method should also override the matching Wants
        /// property, or the event may never be raised.
        /// </summary>
        protected internal virtual bool WantsReadingZipItemProgression
        {
            get
            {
                return ( this.ReadingZipItemProgression != null );
            }
        }

        protected internal virtual bool WantsBuildingZipItemProgression
        {
            get
            {
                return ( this.BuildingZipItemProgression != null );
            }
        }

        protected internal virtual bool WantsBuildingZipByteProgression
        {
            get
            {
                return ( this.BuildingZipByteProgression != null );
            }
        }

        protected internal virtual bool WantsCopyingZipByteProgression
        {
            get
            {
                return ( this.CopyingZipByteProgression != null );
            }
        }

        protected internal virtual bool WantsGatheringZipContentByteProgression
        {
            get
            {
                return ( this.GatheringZipContentByteProgression != null );
            }
        }

        protected internal virtual bool WantsDiskRequired
        {
            get
            {
                return ( this.DiskRequired != null );
            }
        }


        /// <summary>
        /// Parameters are validated even when nobody is subscribed, so invalid arguments are
        /// reported the same way whether or not a handler is attached.
        /// </summary>
        protected internal virtual void OnReadingZipItemProgression( object sender, ItemProgressionEventArgs e )
        {
            base.ValidateParams( sender, e );

            // The delegate field is read twice, so a handler removed by another thread between the
            // null check and the call can cause a NullReferenceException.
            if( this.ReadingZipItemProgression != null )
            {
                this.ReadingZipItemProgression( sender, e );
            }
        }

        protected internal virtual void OnBuildingZipItemProgression( object sender, ItemProgressionEventArgs e )
        {
            base.ValidateParams( sender, e );

            if( this.BuildingZipItemProgression != null )
            {
                this.BuildingZipItemProgression( sender, e );
            }
        }

        protected internal virtual void OnBuildingZipByteProgression( object sender, ByteProgressionEventArgs e )
        {
            base.ValidateParams( sender, e );

            if( this.BuildingZipByteProgression != null )
            {
                this.BuildingZipByteProgression( sender, e );
            }
        }

        /// <summary>
        /// Kept so that existing overrides still compile; the notes on the attribute say it is no
        /// longer raised.
        /// </summary>
        [Obsolete( "This method should no longer be called as the zip file is now created directly in its final destination. You can override OnGatheringZipContentByteProgression to retrieve progress information during the step preceding the creation of the zip file." )]
        [EditorBrowsable( EditorBrowsableState.Never )]
        protected internal virtual void OnCopyingZipByteProgression( object sender, ByteProgressionEventArgs e )
        {
            base.ValidateParams( sender, e );

            if( this.CopyingZipByteProgression != null )
            {
                this.CopyingZipByteProgression( sender, e );
            }
        }

        protected internal virtual void OnGatheringZipContentByteProgression( object sender, ByteProgressionEventArgs e )
        {
            base.ValidateParams( sender, e );

            if( this.GatheringZipContentByteProgression != null )
            {
                this.GatheringZipContentByteProgression( sender, e );
            }
        }


        /// <summary>
        /// The handler receives the same argument object, so anything it sets on e is visible to
        /// the caller once this method returns.
        /// </summary>
        protected internal virtual void OnDiskRequired( object sender, DiskRequiredEventArgs e )
        {
            base.ValidateParams( sender, e );

            if( this.DiskRequired != null )
            {
                this.DiskRequired( sender, e );
            }
        }
    }
}
