using System;
using System.ComponentModel;

using Xceed;
using Xceed.FileSystem;

namespace Xceed.Zip
{
	#region class ZipEvents

	/// <summary>
	/// A class that handle the events triggered when working in a zip archive.
	/// </summary>
	public class ZipEvents : FileSystemEvents
	{
		///<summary>
		///Occurs when reading a file or folder contained in the zip archive file.
		///</summary>
		public event ReadingZipItemProgressionEventHandler ReadingZipItemProgression;

		///<summary>
		///Occurs when compressing a file or folder in the zip archive file.
		///</summary>
		///<include file='Includes.xml' path='docs/class[@name="ZipEvents"]/Events[@name="BuildingZipItemProgression"]/EventDescription/*'/>
		///<remarks>
		///Folders do not cause this event to be raised since they take up no space in the zip file.
		///Only items that are added to the zip file cause this event to be raised. All other
		///operations, such as reading an existing item from a zip file, does not trigger this event.
		///</remarks>
		///<seealso cref="BuildingZipItemProgressionEventArgs"/>
		///<seealso cref="BuildingZipItemProgressionEventHandler"/>
		public event BuildingZipItemProgressionEventHandler BuildingZipItemProgression;

		///<summary>
		///Occurs when compressing the bytes corresponding to the current item's data read from the file system and written to the Zip file.
		///</summary>
		///<remarks>
		///This event is used to indicate the progress in the current file being compressed in the zip file's temporary folder.
		///The total number of bytes to be processed by this file is equal to the item's Size property.
		///</remarks>
		public event BuildingZipByteProgressionEventHandler BuildingZipByteProgression;

		/// <summary>
		/// Occurs when the archive is being copied at the destination, after having been created on a temporary location.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This event is obsolete and does not work anymore as the zip file is now created directly in the final
		/// destination. You can use GatheringZipContentByteProgression event to check progress during the step
		/// preceding the zip creation. 
		/// </para>
		/// <para>
		/// If this event occurs, an instance of <see cref="CopyingZipByteProgressionEventArgs"/> is passed to the event's
		/// associated CopyingZipByteProgressionEventHandler delegate. Use this
		/// object to determine the number of bytes written to the destination, the total number of bytes to write
		/// and the percentage done. You can also cancel the writing of the zip file from this
		/// delegate.
		/// </para>
		/// </remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete( "This event is no longer raised as the zip file is now created directly in its final destination. You can use the GatheringZipContentByteProgression event to retrieve progress information during the step preceding the creation of the zip file." )]
		public event CopyingZipByteProgressionEventHandler CopyingZipByteProgression;

		///<summary>
		///Occurs when during the data gathering process to create the zip file.
		///</summary>
		///<remarks>	
		///You can cancel the export from this event.
		///</remarks>
		public event GatheringZipContentByteProgressionEventHandler GatheringZipContentByteProgression;

		///<summary>
		///Occurs when a disk in a multi part zip archive is required.
		///</summary>
		public event DiskRequiredEventHandler DiskRequired;

		// Public methods
		/// <summary>
		/// Creates an instance of ZipEventsSession using the specified sender and userData.
		/// </summary>
		/// <include file='Includes.xml' path='docs/class[@name="ZipEvents"]/Methods[@name="CreateSession"]/*'/>
		public override FileSystemEventsSession CreateSession( Object sender, Object userData )
		{
			// Every session created here is bound to this events object, so handlers attached to
			// it receive the session's events.
			return new ZipEventsSession( this, sender, userData );
		}

		// Protected, internal methods
		///<summary>
		///Reports whether the delegate has been defined for the ReadingZipItemProgression event.
		///</summary>
		protected internal virtual bool WantsReadingZipItemProgression
		{
			get
			{
				// A derived class can override this to report interest even when no delegate is
				// attached, for example to receive the event through an overridden
				// OnReadingZipItemProgression.
				return ReadingZipItemProgression != null;
			}
		}

		///<summary>
		///Reports whether the delegate has been defined for the BuildingZipItemProgression event.
		///</summary>
		protected internal virtual bool WantsBuildingZipItemProgression
		{
			get
			{
				return BuildingZipItemProgression != null;
			}
		}

		///<summary>
		///Reports whether the delegate has been defined for the BuildingZipByteProgression event.
		///</summary>
		protected internal virtual bool WantsBuildingZipByteProgression
		{
			get
			{
				return BuildingZipByteProgression != null;
			}
		}

		///<summary>
		///Reports whether the delegate has been defined for the CopyingZipByteProgression event.
		///</summary>
		protected internal virtual bool WantsCopyingZipByteProgression
		{
			// The event is obsolete, so this only reports whether a delegate is attached and
			// should not be taken as a sign that the event will be raised.
			get
			{
				return CopyingZipByteProgression != null;
			}
		}

		///<summary>
		///Reports whether the delegate has been defined for the GatheringZipContentByteProgression event.
		///</summary>
		protected internal virtual bool WantsGatheringZipContentByteProgression
		{
			get
			{
				return GatheringZipContentByteProgression != null;
			}
		}

		///<summary>
		///Reports whether the delegate has been defined for the DiskRequired event.
		///</summary>
		protected internal virtual bool WantsDiskRequired
		{
			get
			{
				return DiskRequired != null;
			}
		}

		///<summary>
		///Raises the ReadingZipItemProgression event.
		///</summary>
		///<include file='Includes.xml' path='docs/class[@name="ZipEvents"]/Methods[@name="OnReadingZipItemProgression"]/*'/>
		protected internal virtual void OnReadingZipItemProgression( Object sender, ItemProgressionEventArgs e )
		{
			// ValidateParams runs before the null check, so the parameters are checked even when
			// no handler is attached.
			this.ValidateParams( sender, e );
			// The delegate is read twice, so a handler removed from another thread between the
			// test and the call can leave the invocation null.
			if( ReadingZipItemProgression != null )
				ReadingZipItemProgression( sender, e );
		}

		///<summary>
		///Raises the BuildingZipItemProgression event.
		///</summary>
		///<include file='Includes.xml' path='docs/class[@name="ZipEvents"]/Methods[@name="OnBuildingZipItemProgression"]/*'/>
		///<seealso cref="BuildingZipItemProgressionEventArgs"/>
		///<seealso cref="BuildingZipItemProgressionEventHandler"/>
		protected internal virtual void OnBuildingZipItemProgression( Object sender, ItemProgressionEventArgs e )
		{
			this.ValidateParams( sender, e );
			if( BuildingZipItemProgression != null )
				BuildingZipItemProgression( sender, e );
		}

		///<summary>
		///Raises the BuildingZipByteProgression event.
		///</summary>
		///<include file='Includes.xml' path='docs/class[@name="ZipEvents"]/Methods[@name="OnProcessingZipByteProgression"]/*'/>
		protected internal virtual void OnBuildingZipByteProgression( Object sender, ByteProgressionEventArgs e )
		{
			this.ValidateParams( sender, e );
			if( BuildingZipByteProgression != null )
				BuildingZipByteProgression( sender, e );
		}

		///<summary>
		///Raises the CopyingZipByteProgression event.
		///</summary>
		///<include file='Includes.xml' path='docs/class[@name="ZipEvents"]/Methods[@name="OnCopyingZipByteProgression"]/*'/>
		/// <remarks>
		/// <para>
		/// This method is obsolete and does not work anymore as the zip file is now created directly in the final
		/// destination. You can use OnGatheringZipContentByteProgression event to check progress during the step
		/// preceding the zip creation. 
		/// </para>
		/// </remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete( "This method should no longer be called as the zip file is now created directly in its final destination. You can override OnGatheringZipContentByteProgression to retrieve progress information during the step preceding the creation of the zip file." )]
		protected internal virtual void OnCopyingZipByteProgression( Object sender, ByteProgressionEventArgs e )
		{
			// Still validates and invokes when called, even though the obsolete notice says
			// callers should no longer rely on it.
			this.ValidateParams( sender, e );
			if( CopyingZipByteProgression != null )
				CopyingZipByteProgression( sender, e );
		}

		///<summary>
		///Raises the GatheringZipContentByteProgression event.
		///</summary>
		///<include file='Includes.xml' path='docs/class[@name="ZipEvents"]/Methods[@name="OnGatheringZipContentByteProgression"]/*'/>
		protected internal virtual void OnGatheringZipContentByteProgression( Object sender, ByteProgressionEventArgs e )
		{
			this.ValidateParams( sender, e );
			if( GatheringZipContentByteProgression != null )
				GatheringZipContentByteProgression( sender, e );
		}

		///<summary>
		///Raises the DiskRequired event.
		///</summary>
		///<include file='Includes.xml' path='docs/class[@name="ZipEvents"]/Methods[@name="OnDiskRequired"]/*'/>
		protected internal virtual void OnDiskRequired( Object sender, DiskRequiredEventArgs e )
		{
			this.ValidateParams( sender, e );
			// The DiskRequired handler runs synchronously on the caller's thread, so a multi-part
			// operation waits here until the handler returns.
			if( DiskRequired != null )
				DiskRequired( sender, e );
		}
	}
	#endregion class ZipEvents
}
