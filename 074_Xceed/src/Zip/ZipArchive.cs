using System;
using System.IO;
using System.Text;
using System.Security;
using System.Security.Permissions;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;

using Xceed.Compression;
using Xceed.FileSystem;
using Xceed.Utils.Paths;
using Xceed.Utils.Storage;

using Xceed.Zip;

namespace Xceed.Zip
{
	#region class ZipArchive

	/// <summary>
	/// A class that manages a zip archive file.
	/// </summary>
	/// <include file='Includes.xml' path='docs/class[@name="ZipArchive"]/Overview/*'/>
	public class ZipArchive : ZippedFolder, IBatchUpdateable
	{
		///<overloads>Initializes the instance of the ZipArchive class.</overloads>
		///<summary>Initializes the instance of the ZipArchive class.</summary>
		///<param name="zipFile">The physical file that will contain the compressed information.</param>
		public ZipArchive( AbstractFile zipFile )
			: this( FileSystemEvents.Empty, null, zipFile )
		{
		}

		///<summary>Initializes the instance of the ZipArchive class.</summary>
		///<param name="events">The events handler that will be used.</param>
		///<param name="userData">The user data passed when a zip event happens.</param>
		///<param name="zipFile">The physical file that will contain the compressed information.</param>
		///<remarks>
		///If events is <see langword="null"/>, an ArgumentNullException is thrown.
		///</remarks>
		public ZipArchive( FileSystemEvents events, Object userData, AbstractFile zipFile )
			: base( events, userData, zipFile, Xceed.Utils.Paths.Path.DirectorySeparatorString )
		{
			// The base constructor runs before this check, so a null events value has already been
			// passed down by the time the exception is thrown.
			if( events == null )
				throw new ArgumentNullException( "events" );
		}

		///<summary>
		///Gets or sets the comment that is associated with the zip file. The length of a comment must not exceed 65535 characters.
		///</summary>
		public override string Comment
		{
			get
			{
				try
				{
					return m_zipHandler.ZipComment;
				}
				catch( Exception except )
				{
					// PrepareException may return a translated exception that carries the archive
					// and its zip file; when it returns null, the bare throw rethrows the original
					// and keeps its stack trace.
					Exception prepared = this.PrepareException( except );
					if( prepared != null )
						throw prepared;
					throw;
				}
			}
			set
			{
				// Checked before the handler is touched, so an oversized comment never reaches the
				// archive. A null value throws NullReferenceException here rather than
				// ArgumentNullException.
				if( value.Length > 65535 )
					throw new ArgumentException( "The zip comment can not exceed 65535 characters." );

				try
				{
					m_zipHandler.ZipComment = value;
				}
				catch( Exception except )
				{
					Exception prepared = this.PrepareException( except );
					if( prepared != null )
						throw prepared;
					throw;
				}
			}
		}

		///<summary>
		///Gets or sets the password used to decrypt the file data of added files if no other password is used.
		///Note that this property only applies to zipped files.
		///</summary>
		public virtual string DefaultDecryptionPassword
		{
			get
			{
				try
				{
					return m_zipHandler.DefaultDecryptionPassword;
				}
				catch( Exception except )
				{
					Exception prepared = this.PrepareException( except );
					if( prepared != null )
						throw prepared;
					throw;
				}
			}
			set
			{
				try
				{
					m_zipHandler.DefaultDecryptionPassword = value;
				}
				catch( Exception except )
				{
					Exception prepared = this.PrepareException( except );
					if( prepared != null )
						throw prepared;
					throw;
				}
			}
		}

		///<summary>
		///Gets or sets the password used to encrypt the file data of added files if no other password is used.
		///Note that this property only applies to zipped files.
		///</summary>
		public virtual string DefaultEncryptionPassword
		{
			get
			{
				try
				{
					return m_zipHandler.DefaultEncryptionPassword;
				}
				catch( Exception except )
				{
					Exception prepared = this.PrepareException( except );
					if( prepared != null )
						throw prepared;
					throw;
				}
			}
			set
			{
				try
				{
					m_zipHandler.DefaultEncryptionPassword = value;
				}
				catch( Exception except )
				{
					Exception prepared = this.PrepareException( except );
					if( prepared != null )
						throw prepared;
					throw;
				}
			}
		}

		///<summary>
		///Gets or sets the text encoding to use when decrypting a password provided as a string.
		///</summary>
		public Encoding DefaultPasswordTextEncoding
		{
			get
			{
				try
				{
					return m_zipHandler.DefaultPasswordTextEncoding;
				}
				catch( Exception except )
				{
					Exception prepared = this.PrepareException( except );
					if( prepared != null )
						throw prepared;
					throw;
				}
			}
			set
			{
				try
				{
					m_zipHandler.DefaultPasswordTextEncoding = value;
				}
				catch( Exception except )
				{
					Exception prepared = this.PrepareException( except );
					if( prepared != null )
						throw prepared;
					throw;
				}
			}
		}

		///<summary>
		///Gets or sets the encryption to use when adding a File.
		///</summary>
		public virtual EncryptionMethod DefaultEncryptionMethod
		{
			get
			{
				try
				{
					return m_zipHandler.DefaultEncryptionMethod;
				}
				catch( Exception except )
				{
					Exception prepared = this.PrepareException( except );
					if( prepared != null )
						throw prepared;
					throw;
				}
			}
			set
			{
				try
				{
					m_zipHandler.DefaultEncryptionMethod = value;
				}
				catch( Exception except )
				{
					Exception prepared = this.PrepareException( except );
					if( prepared != null )
						throw prepared;
					throw;
				}
			}
		}

		///<summary>
		///Gets or sets the AES strength to use when adding a file.
		///</summary>
		public virtual int DefaultEncryptionStrength
		{
			get
			{
				try
				{
					return m_zipHandler.DefaultEncryptionStrength;
				}
				catch( Exception except )
				{
					Exception prepared = this.PrepareException( except );
					if( prepared != null )
						throw prepared;
					throw;
				}
			}
			set
			{
				try
				{
					m_zipHandler.DefaultEncryptionStrength = value;
				}
				catch( Exception except )
				{
					Exception prepared = this.PrepareException( except );
					if( prepared != null )
						throw prepared;
					throw;
				}
			}
		}

		///<summary>
		///Gets or sets the Compression Method that will be used by default to Add the files in the zip.
		///</summary>
		public virtual Xceed.Compression.CompressionMethod DefaultCompressionMethod
		{
			get
			{
				try
				{
					return m_zipHandler.DefaultCompressionMethod;
				}
				catch( Exception except )
				{
					Exception prepared = this.PrepareException( except );
					if( prepared != null )
						throw prepared;
					throw;
				}
			}
			set
			{
				try
				{
					// A method value offset by 1000 is a request for the unsafe version of that
					// method: 1000 is removed and UseUnsafeCompressionMethodVersions is set first.
					// For example, 1008 stores method 8 with the flag on. The flag is never reset
					// here when a value below 1000 is assigned.
					if( ( int )value >= 1000 )
					{
						this.UseUnsafeCompressionMethodVersions = true;
						// The flag must be set before the offset is removed, because once 1000 is
						// subtracted the request for the unsafe version can no longer be told
						// apart from a plain method value.
						value = ( CompressionMethod )( ( int )value - 1000 );
					}

					m_zipHandler.DefaultCompressionMethod = value;
				}
				catch( Exception except )
				{
					Exception prepared = this.PrepareException( except );
					if( prepared != null )
						throw prepared;
					throw;
				}
			}
		}

		///<summary>
		///Gets or sets the Compression level that will be used by default to Add the files in the zip.
		///</summary>
		public virtual Xceed.Compression.CompressionLevel DefaultCompressionLevel
		{
			get
			{
				try
				{
					return m_zipHandler.DefaultCompressionLevel;
				}
				catch( Exception except )
				{
					Exception prepared = this.PrepareException( except );
					if( prepared != null )
						throw prepared;
					throw;
				}
			}
			set
			{
				try
				{
					m_zipHandler.DefaultCompressionLevel = value;
				}
				catch( Exception except )
				{
					Exception prepared = this.PrepareException( except );
					if( prepared != null )
						throw prepared;
					throw;
				}
			}
		}

		///<summary>
		///Gets or sets the Text encoding that is used when a file data does not contain the UTF-8 language encoding flag.
		///Note that this property only applies to zipped files.
		///</summary>
		public virtual TextEncoding DefaultTextEncoding
		{
			get
			{
				// Unlike most properties in this class, this one is not wrapped in
				// PrepareException, so handler exceptions reach the caller unchanged.
				return m_zipHandler.DefaultTextEncoding;
			}
			set
			{
				m_zipHandler.DefaultTextEncoding = value; 
			}
		}

		///<summary>
		///Gets or sets the way the zip file data is encoded unless another Unicode Usage Policy is given for
		///particlar files. Using files with a Unicode encoding could prevent extracting the files with non Xceed tools.
		///</summary>
		public virtual Zip.UnicodeUsagePolicy DefaultUnicodeUsagePolicy
		{
			get
			{
				return m_zipHandler.DefaultDefaultUnicodeUsagePolicy;
			}
			set
			{
				m_zipHandler.DefaultDefaultUnicodeUsagePolicy = value;
			}
		}

		///<summary>
		///Gets the file containing the compressed information.
		///</summary>
		public AbstractFile ZipFile
		{
			get
			{
				try
				{
					return m_zipHandler.LastZipFile;
				}
				catch( Exception except )
				{
					Exception prepared = this.PrepareException( except );
					if( prepared != null )
						throw prepared;
					throw;
				}
			}
		}

		///<summary>
		///Gets or sets the SFX Prefix to use when creating a SFX archive.
		///</summary>
		public Sfx.SfxPrefix SfxPrefix
		{
			get
			{
				try
				{
					return m_zipHandler.SfxPrefix;
				}
				catch( Exception except )
				{
					Exception prepared = this.PrepareException( except );
					if( prepared != null )
						throw prepared;
					throw;
				}
			}
			set
			{
				try
				{
					m_zipHandler.SfxPrefix = value;
				}
				catch( Exception except )
				{
					Exception prepared = this.PrepareException( except );
					if( prepared != null )
						throw prepared;
					throw;
				}
			}
		}

		///<summary>
		///Gets or sets the size in bytes of a part in a multi-part archive.
		///</summary>
		public Int64 SplitSize
		{
			get
			{
				try
				{
					// The handler keeps the size as UInt64, while this property exposes Int64.
					// Values above Int64.MaxValue cannot be represented and throw rather than wrap
					// to a negative number.
					UInt64 splitSize = m_zipHandler.SplitSize;
					if( splitSize > Int64.MaxValue )
						throw new ArgumentOutOfRangeException( "The split size is larger than " + Int64.MaxValue.ToString( "X" ) + ". You cannot use this property to retrieve the value." );

					return ( Int64 )splitSize;
				}
				catch( Exception except )
				{
					Exception prepared = this.PrepareException( except );
					if( prepared != null )
						throw prepared;
					throw;
				}
			}
			set
			{
				try
				{
					// Rejecting negatives keeps the cast to UInt64 below from turning, for
					// example, -1 into 18446744073709551615.
					if( value < 0 )
						throw new ArgumentOutOfRangeException( "SplitSize", value, "The split size cannot be less than zero." ); 

					m_zipHandler.SplitSize = ( UInt64 )value;
				}
				catch( Exception except )
				{
					Exception prepared = this.PrepareException( except );
					if( prepared != null )
						throw prepared;
					throw;
				}
			}
		}

		///<summary>
		///Gets or sets the format used for the names of the individual parts of the multi-part archive.
		///</summary>
		public SplitNameFormat SplitNameFormat
		{
			get
			{
				try
				{
					return m_zipHandler.SplitNameFormat;
				}
				catch( Exception except )
				{
					Exception prepared = this.PrepareException( except );
					if( prepared != null )
						throw prepared;
					throw;
				}
			}
			set
			{
				try
				{
					m_zipHandler.SplitNameFormat = value;
				}
				catch( Exception except )
				{
					Exception prepared = this.PrepareException( except );
					if( prepared != null )
						throw prepared;
					throw;
				}
			}
		}

		///<summary>
		///Gets or sets a value indicating whether the zip file is allowed to span over multiple physical files, if supported by the given zip file location.
		///</summary>
		///<remarks>
		///Allowing spanning requires the file system folder given in the zip file path to support spanning. Some file systems folders that support spanning are spanning folders and floppy disk folders.
		///</remarks>
		public bool AllowSpanning
		{
			get
			{
				try
				{
					return m_zipHandler.AllowSpanning;
				}
				catch( Exception except )
				{
					Exception prepared = this.PrepareException( except );
					if( prepared != null )
						throw prepared;
					throw;
				}
			}
			set
			{
				try
				{
					m_zipHandler.AllowSpanning = value;
				}
				catch( Exception except )
				{
					Exception prepared = this.PrepareException( except );
					if( prepared != null )
						throw prepared;
					throw;
				}
			}
		}

		///<summary>
		///Gets or sets the default folder used for temporary files. If left null, you must set the TempFolder property on each ZipArchive instance before using it.
		///</summary>
		public static AbstractFolder DefaultTempFolder
		{
			get
			{
				// This is process-wide state shared by every instance, not a per-archive setting.
				return StorageHandler.DefaultTempFolder;
			}
			set
			{
				StorageHandler.DefaultTempFolder = value;
			}
		}

		///<summary>
		///Gets or sets the folder used to store temporary files needed while updating the zip archive.
		///</summary>
		public AbstractFolder TempFolder
		{
			get
			{
				try
				{
					return m_zipHandler.TempFolder;
				}
				catch( Exception except )
				{
					Exception prepared = this.PrepareException( except );
					if( prepared != null )
						throw prepared;
					throw;
				}
			}
			set
			{
				try
				{
					m_zipHandler.TempFolder = value;
				}
				catch( Exception except )
				{
					Exception prepared = this.PrepareException( except );
					if( prepared != null )
						throw prepared;
					throw;
				}
			}
		}

		///<summary>
		///Gets or sets the default way of persisting zipped folder's entries.
		///</summary>
		public new FolderPersistence DefaultFolderPersistence
		{
			get
			{
				try
				{
					return m_zipHandler.DefaultFolderPersistence;
				}
				catch( Exception except )
				{
					Exception prepared = this.PrepareException( except );
					if( prepared != null )
						throw prepared;
					throw;
				}
			}
			set
			{
				try
				{
					m_zipHandler.DefaultFolderPersistence = value;
				}
				catch( Exception except )
				{
					Exception prepared = this.PrepareException( except );
					if( prepared != null )
						throw prepared;
					throw;
				}
			}
		}

		///<summary>
		///Gets or sets the default list of extra headers defined for the zip data descriptor.
		///</summary>
		///<remarks>
		///In order to preserve compatibility with WinZip it is recommended that you include the FileTimes and Unicode flags.
		///Note that adding the FileTimes extra header may require 36 extra bytes per added file or folder but it also allows these values
		///to be handled with a timestamp having a 100-nanosecond interval since January 1, 1601 for the file's last write date similar to
		///Win32 file systems and WinZip 9.0 and 10.0 versions.
		///Adding the UTF8 text encoding extra header will require at least 30 extra bytes per added file or folder.
		///</remarks>
		public static ExtraHeaders DefaultExtraHeaders
		{
			get
			{
				ExtraHeaders returnValue = ExtraHeaders.None;

				// Each known header signature maps back to one flag. Headers with any other
				// signature are ignored, so the result only ever contains the five flags handled
				// here.
				foreach( ExtraHeader extraHeader in ZipHandler.DefaultExtraHeaders )
				{
					switch( extraHeader.Signature )
					{
						case 0x554E:
							returnValue |= ExtraHeaders.Unicode;
							break;
						case 0x000A:
							returnValue |= ExtraHeaders.FileTimes;
							break;
						case 0x5455:
							returnValue |= ExtraHeaders.ExtendedTimeStamp;
							break;
						case 0x7075:
							returnValue |= ExtraHeaders.UTF8Filename;
							break;
						case 0x6375:
							returnValue |= ExtraHeaders.UTF8Comment;
							break;
					}
				}

				return returnValue;
			}
			set
			{
				// Masking with the five supported flags and comparing the result to the input
				// rejects any value that contains a bit outside that set. ExtraHeaders.None passes
				// and removes all five headers.
				if( ( value & ( ExtraHeaders.Unicode | ExtraHeaders.FileTimes | ExtraHeaders.ExtendedTimeStamp | ExtraHeaders.UTF8Filename | ExtraHeaders.UTF8Comment ) ) != value )
					throw new ArgumentException( "Unknown extra header flag.", "DefaultExtraHeaders" );

				// This edits the shared static list in place, so the change reaches every archive
				// that reads ZipHandler.DefaultExtraHeaders.
				SetExtraHeaders(value, ZipHandler.DefaultExtraHeaders);
			}
		}

		///<summary>
		///Gets the number of waited update actions if at least one BeginUpdate method has been called.
		///</summary>
		///<remarks>
		///If the update methods do not use the group event handler or an async-version in the same thread,
		///this property can behave unpredictably.
		///</remarks>
		public Int64 PendingActionCount
		{
			get
			{
				// This returns the handler's reference count, which BeginUpdate and EndUpdate are
				// expected to raise and lower.
				return m_zipHandler.ReferenceCount;
			}
		}

		/// <summary>
		/// Makes the list agree with the flags for the five supported headers. A missing header is
		/// added once, so no duplicate is created, and a header whose flag is clear is removed.
		/// Headers with other signatures are left untouched.
		/// </summary>
		internal static void SetExtraHeaders( Zip.ExtraHeaders value, ExtraHeaderList extraHeaders )
		{
			// Find returns null when no header with that signature is present, and that null
			// decides whether one is added.
			ExtraHeader header = extraHeaders.Find( 0x554E );

			if( ( value & Zip.ExtraHeaders.Unicode ) == Zip.ExtraHeaders.Unicode )
			{
				if( header == null )
					extraHeaders.Add( new UnicodeExtraHeader() );
			}
			else
			{
				if( header != null )
					extraHeaders.Remove( header );
			}

			header = extraHeaders.Find( 0x000A );

			if( ( value & Zip.ExtraHeaders.FileTimes ) == Zip.ExtraHeaders.FileTimes )
			{
				if( header == null )
					extraHeaders.Add( new FileTimesExtraHeader() );
			}
			else
			{
				if( header != null )
					extraHeaders.Remove( header );
			}

			header = extraHeaders.Find( 0x5455 );

			if( ( value & Zip.ExtraHeaders.ExtendedTimeStamp ) == Zip.ExtraHeaders.ExtendedTimeStamp )
			{
				if( header == null )
					extraHeaders.Add( new ExtendedTimeStampExtraHeader() );
			}
			else
			{
				if( header != null )
					extraHeaders.Remove( header );
			}

			header = extraHeaders.Find( 0x7075 );

			if( ( value & Zip.ExtraHeaders.UTF8Filename ) == Zip.ExtraHeaders.UTF8Filename )
			{
				if( header == null )
					extraHeaders.Add( new UTF8FilenameExtraHeader() );
			}
			else
			{
				if( header != null )
					extraHeaders.Remove( header );
			}

			header = extraHeaders.Find( 0x6375 );

			if( ( value & Zip.ExtraHeaders.UTF8Comment ) == Zip.ExtraHeaders.UTF8Comment )
			{
				if( header == null )
					extraHeaders.Add( new UTF8CommentExtraHeader() );
			}
			else
			{
				if( header != null )
					extraHeaders.Remove( header );
			}
		}

		///<summary>
		///Gets and sets an interface that exposes an algorithm manager to control the use of available AES algorithms
		///</summary>
		public static IAesAlgorithmManager AesAlgorithmManager
		{
			get
			{
				return ZipHandler.AesAlgorithmManager;
			}
			set
			{
				ZipHandler.AesAlgorithmManager = value;
			}
		}

		///<summary>
		///Gets or sets a value indicating whether the OEM code page of the local machine should always be used when processing filenames.
		///</summary>
		public bool UseLocalMachineOEMCodePageForFilenames
		{
			get
			{
				return m_zipHandler.UseLocalMachineOEMCodePageForFilenames;
			}
			set
			{
				m_zipHandler.UseLocalMachineOEMCodePageForFilenames = value;
			}
		}

		///<summary>
		///Gets or sets the 8-bit character to use as fallback when a character to convert has no conversion to the destination encoding (ASCII encoding only)
		///</summary>
		public byte UnknownCharacterFallbackConversion
		{
			get
			{
				return m_zipHandler.UnknownCharacterFallbackConversion;
			}
			set
			{
				m_zipHandler.UnknownCharacterFallbackConversion = value;
			}
		}

		///<summary>
		///Gets or sets a value indicating whether unsafe versions for specific compression methods allowed.
		///</summary>
		public bool UseUnsafeCompressionMethodVersions
		{
			get
			{
				return m_zipHandler.UseUnsafeCompressionMethodVersions;
			}
			set
			{
				m_zipHandler.UseUnsafeCompressionMethodVersions = value;
			}
		}

		///<summary>
		///Gets or sets the multi-thread manager used by the zip archive.
		///</summary>
		public ZipMultiThreadManager MultiThreadManager
		{
			get
			{
				return m_zipHandler.MultiThreadManager;
			}
			set
			{
				m_zipHandler.MultiThreadManager = value;
			}
		}

		///<summary>
		///Gets or sets the number of times a call to ClearCachedZipHandler should be repeated in case a property
		///is changed from another thread at the same time.
		///</summary>
		///<seealso cref="ClearCachedZipHandlers()" />
		public static int NumAutoRetries
		{
			get
			{
				return Xceed.Zip.ZipHandler.NumRetries;
			}
			set
			{
				Xceed.Zip.ZipHandler.NumRetries = value;
			}
		}

		///<summary>
		///Gets or sets the number of milliseconds to wait after every retry to call in-use properties from a ZipArchive instance
		///</summary>
		public static int AutoRetryDelay
		{
			get
			{
				return Xceed.Zip.ZipHandler.RetryDelay;
			}
			set
			{
				Xceed.Zip.ZipHandler.RetryDelay = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating if a checksum should be computed for stored files.
		/// </summary>
		public bool SkipChecksumOnStoredFiles
		{
			get
			{
				return m_zipHandler.SkipChecksumOnStoredFiles;
			}

			set
			{
				m_zipHandler.SkipChecksumOnStoredFiles = value;
			}
		}

		/// <summary>
		/// Sets a TextWriter instance that writes debugging information
		/// </summary>
		public static TextWriter TraceWriter
		{
			get
			{
				return Xceed.Utils.Threading.Log.TraceWriter;
			}
			set
			{
				Xceed.Utils.Threading.Log.TraceWriter = value;
			}
		}

		///<summary>
		///Clears the currently cached zip handlers that were shared by other ZipArchive instances deriving from a same file manager.
		///</summary>
		///<seealso cref="TempFolder" />
		///<seealso cref="ParentFileManager" />
		public static void ClearCachedZipHandlers()
		{
			Xceed.Zip.ZipHandler.ClearZipHandlers();
		}

		/// <summary>
		/// Begins a group an events operation that manipulate ZipArchive items and allows multiple calls to the same method.
		/// </summary>
		///<overloads>Begins a group an events operation that manipulate ZipArchive items and allows multiple calls to the same method.</overloads>
		public void BeginUpdate()
		{
			this.BeginUpdate( ZipEvents.Empty, null );
		}

		/// <summary>
		/// Begins a group an events operation that manipulate ZipArchive items and allows multiple calls to the same method.
		/// </summary>
		///<include file='Includes.xml' path='docs/class[@name="ZipArchive"]/Methods[@name="BeginUpdate"]/*'/>
		public void BeginUpdate( FileSystemEvents events, Object userData )
		{
			if( events == null )
				throw new ArgumentNullException( "events" );

			try
			{
				// The session's CurrentItem is set to the archive itself so that events raised for
				// the whole update report this archive as the current item.
				FileSystemEventsSession session = events.CreateSession( this, userData );
				session.CurrentItem = this;

				m_zipHandler.BeginUpdate( session );
			}
			catch( Exception except )
			{
				Exception prepared = this.PrepareException( except );
				if( prepared != null )
					throw prepared;
				throw;
			}
		}

		/// <summary>
		/// Ends a group an events operation that manipulate ZipArchive items.
		/// </summary>
		///<overloads>Ends a group an events operation that manipulate ZipArchive items.</overloads>
		///<remarks>
		///This method must not be called without a matching call to BeginUpdate.
		///</remarks>
		public void EndUpdate()
		{
			// Ends with empty events, so no progress events are raised while the pending actions
			// are applied.
			this.EndUpdate( ZipEvents.Empty, null );
		}

		/// <summary>
		/// Ends a group an events operation that manipulate ZipArchive items.
		/// </summary>
		///<include file='Includes.xml' path='docs/class[@name="ZipArchive"]/Methods[@name="EndUpdate"]/*'/>
		///<remarks>
		///This method must not be called without a matching call to BeginUpdate.
		///</remarks>
		public void EndUpdate( FileSystemEvents events, Object userData )
		{
			if( events == null )
				throw new ArgumentNullException( "events" );

			try
			{
				FileSystemEventsSession session = events.CreateSession( this, userData );
				session.CurrentItem = this;

				m_zipHandler.EndUpdate( session );
			}
			catch( Exception except )
			{
				Exception prepared = this.PrepareException( except );
				if( prepared != null )
					throw prepared;
				throw;
			}
		}

		/// <summary>
		/// Wraps an existing handler without checking for events, unlike the public constructors.
		/// </summary>
		internal ZipArchive( ZipHandler handler )
			: base( handler, Xceed.Utils.Paths.Path.DirectorySeparatorString )
		{
		}

		private Exception PrepareException( Exception except )
		{
			// LastZipFile is read inside this call, so if reading it throws, that exception
			// replaces the one being prepared.
			return ZipHandler.PrepareException( except, this, m_zipHandler.LastZipFile );
		}
	}
	#endregion // class ZipArchive
}
