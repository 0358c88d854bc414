/*
 * Manages one zip archive on top of the generic storage layer. A static table maps each zip file
 * to a shared, reference-counted handler: GetZipHandler creates and reads it, and RemoveZipHandler
 * disposes it when its last table reference goes. The handler holds archive-wide defaults
 * (passwords, encryption, compression, text encoding), the end header read from or written to the
 * archive, and the split and spanning settings. Reading searches the end header backwards from the
 * end of the stream and follows the Zip64 locator when present. Flush writes each existing item's
 * central header, then the optional Zip64 end header and the end header. Disk requests, split part
 * names and ZipCommitFile's renaming and deleting of parts are computed here, and
 * UpdatePrefixStorageItem coordinates the SFX prefix and spanning header storage items.
 */
using Xceed.Compression;
using Xceed.FileSystem;
using Xceed.FileSystem.Threading;
using Xceed.Utils.Collections;
using Xceed.Utils.IO;
using Xceed.Utils.Paths;
using Xceed.Utils.Streams;
using Xceed.Utils.Threading;
using Xceed.Utils.Storage;
using Xceed.Utils.Exceptions;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;

namespace Xceed.Zip
{
	/// <summary>
	/// Sealed handler for one archive. Its constructor is private, so instances come from
	/// GetZipHandler and are shared by every caller that opens the same file.
	/// </summary>
	internal sealed class ZipHandler : StorageHandler, IDisposable
	{
		#region Constructors

		/// <summary>
		/// Builds the two static extra-header lists once per process and shares the same header
		/// instances between them. The default list holds four of the seven available headers
		/// (Unicode, file times, UTF-8 filename, UTF-8 comment). Extended time stamp, Zip64 and AES
		/// are only in the available list.
		/// </summary>
		static ZipHandler()
		{
			UnicodeExtraHeader unicodeExtraHeader = new UnicodeExtraHeader();
			FileTimesExtraHeader fileTimesExtraHeader = new FileTimesExtraHeader();
			ExtendedTimeStampExtraHeader extendedTimeStampExtraHeader = new ExtendedTimeStampExtraHeader();
			Zip64ExtraHeader zip64ExtraHeader = new Zip64ExtraHeader();
			AesExtraHeader aesExtraHeader = new AesExtraHeader();
			UTF8FilenameExtraHeader utf8FilenameExtraHeader = new UTF8FilenameExtraHeader();
			UTF8CommentExtraHeader utf8CommentExtraHeader = new UTF8CommentExtraHeader();

			mg_availableExtraHeaders.Add( unicodeExtraHeader );
			mg_availableExtraHeaders.Add( fileTimesExtraHeader );
			mg_availableExtraHeaders.Add( extendedTimeStampExtraHeader );
			mg_availableExtraHeaders.Add( zip64ExtraHeader );
			mg_availableExtraHeaders.Add( aesExtraHeader );
			mg_availableExtraHeaders.Add( utf8FilenameExtraHeader );
			mg_availableExtraHeaders.Add( utf8CommentExtraHeader );

			mg_defaultExtraHeaders.Add( unicodeExtraHeader );
			mg_defaultExtraHeaders.Add( fileTimesExtraHeader );
			mg_defaultExtraHeaders.Add( utf8FilenameExtraHeader );
			mg_defaultExtraHeaders.Add( utf8CommentExtraHeader );
		}

		/// <summary>
		/// The split name format found by DeduceSplitNameFormat becomes both the requested and the
		/// active format. m_previousLastDiskNumber starts at uint.MaxValue, the value used here for
		/// "no last disk known". The table reference count starts at one through its field
		/// initializer, so the creating caller already owns a reference.
		/// </summary>
		private ZipHandler( Xceed.FileSystem.FileSystemEventsSession session, AbstractFile zipFile, SplitNameFormat splitNameFormat )
			: base( zipFile )
		{
			if( zipFile == null )
				throw new ArgumentNullException( "zipFile" );

			m_lock = new object();
			m_splitNameFormat = splitNameFormat;
			m_activeSplitNameFormat = splitNameFormat;
			m_previousLastDiskNumber = uint.MaxValue;
			m_disposableResourceManager = new DisposableResourceManager();
			m_useLocalMachineOEMCodePageForFilenames = true;
			m_unknownCharacterFallbackConversion = 63;
		}

		/// <summary>
		/// On the finalizer path only the SFX prefix is detached and the end header dropped. The
		/// resource manager is disposed only through the explicit Dispose path.
		/// </summary>
		~ZipHandler()
		{
			this.Dispose( false );
		}

		#endregion Constructors

		#region IDisposable Members

		public void Dispose()
		{
			this.Dispose( true );
			GC.SuppressFinalize( this );
		}

		/// <summary>
		/// Runs once, because m_disposed is set last and checked first. ClearSfxPrefix also
		/// unsubscribes from the prefix's Changed event, so a prefix that outlives the handler no
		/// longer calls back into it.
		/// </summary>
		private void Dispose( bool disposing )
		{
			if( m_disposed == false )
			{
				this.ClearSfxPrefix();

				if( disposing && m_disposableResourceManager != null )
					m_disposableResourceManager.Dispose();

				m_endHeader = null;

				m_disposed = true;
			}
		}

		/// <summary>
		/// Guard used by most public members; it throws ObjectDisposedException once Dispose has
		/// run.
		/// </summary>
		private void CheckIfDisposed()
		{
			if( m_disposed )
				throw new ObjectDisposedException( "ZipHandler", "Cannot access a disposed object." );
		}

		#endregion  IDisposable Members

		#region Properties

		/// <summary>
		/// Reads the comment from the live end header, or from the cached one when the archive has
		/// none yet. An archive with neither reports an empty string rather than null.
		/// </summary>
		public string ZipComment
		{
			get
			{
				this.CheckIfDisposed();

				EndHeader endHeader = m_endHeader;

				if( endHeader == null )
					endHeader = m_cachedEndHeader;

				if( endHeader == null )
					return string.Empty;

				return endHeader.ZipComment;
			}
			set
			{
				this.CheckIfDisposed();

				// An empty events session plus AddReference keeps the handler referenced while the
				// main storage is told to update. ReleaseReference(session) in the finally block
				// balances it even when the update throws.
				FileSystemEventsSession session = FileSystemEvents.Empty.CreateSession( this, null );
				this.AddReference();

				try
				{
					EndHeader endHeader = m_endHeader;

					if( endHeader == null )
						endHeader = m_cachedEndHeader;

					// With no end header at all, a new one is created as the cached header.
					// OnStorageFileModified or WriteZipToStream later promotes it to m_endHeader.
					if( endHeader == null )
						endHeader = m_cachedEndHeader = new EndHeader();

					// Uses an ordinal comparison so that only a real change marks the main storage
					// for update; setting the same comment again causes no rewrite.
					if( StringComparer.Ordinal.Compare( endHeader.ZipComment, value ) != 0 )
					{
						endHeader.ZipComment = value;
						var storage = this.MainStorage;
						if( storage != null )
							storage.RequiresUpdate( null );
					}
				}
				finally
				{
					this.ReleaseReference( session );
				}
			}
		}

		/// <summary>
		/// Both default passwords start as empty strings, not null, through their field
		/// initializers.
		/// </summary>
		public string DefaultDecryptionPassword
		{
			get
			{
				return m_defaultDecryptionPassword;
			}
			set
			{
				m_defaultDecryptionPassword = value;
			}
		}

		public string DefaultEncryptionPassword
		{
			get
			{
				return m_defaultEncryptionPassword;
			}
			set
			{
				m_defaultEncryptionPassword = value;
			}
		}

		public System.Text.Encoding DefaultPasswordTextEncoding
		{
			get
			{
				return m_defaultPasswordTextEncoding;
			}
			set
			{
				m_defaultPasswordTextEncoding = value;
			}
		}

		public EncryptionMethod DefaultEncryptionMethod
		{
			get
			{
				return m_defaultEncryptionMethod;
			}
			set
			{
				// Enum.IsDefined rejects integer values cast to EncryptionMethod that match no
				// declared member.
				if( Enum.IsDefined( typeof( EncryptionMethod ), value ) == false )
					throw new ArgumentException("Unknown encryption method.");

				m_defaultEncryptionMethod = value;
			}
		}

		public int DefaultEncryptionStrength
		{
			get
			{
				return m_defaultEncryptionStrength;
			}
			set
			{
				// Only the three AES key sizes are accepted. Any other value throws and leaves the
				// previous strength, which is 256 by default.
				switch( value )
				{
				case 128:
				case 192:
				case 256:
					m_defaultEncryptionStrength = value;
					break;
				default:
					throw new ArgumentException( "Invalid encryption strength. Possible values are 128, 192 and 256." );
				}
			}
		}

		public CompressionMethod DefaultCompressionMethod
		{
			get
			{
				return m_defaultCompressionMethod;
			}
			set
			{
				// Deflate64, both BZip2 variants and PPMd each check their own licensed feature,
				// and the assignment happens only after these checks return.
				if( value == CompressionMethod.Deflate64 )
					Licenser.VerifyLicense( FeatureID.Deflate64 );

				if( ( value == CompressionMethod.BZip2_BWT ) || ( value == CompressionMethod.BZip2 ) )
					Licenser.VerifyLicense( FeatureID.BZip2_BWT );

				if( value == CompressionMethod.PPMd )
					Licenser.VerifyLicense( FeatureID.PPMd );

				m_defaultCompressionMethod = value;
			}
		}

		public CompressionLevel DefaultCompressionLevel
		{
			get
			{
				return m_defaultCompressionLevel;
			}
			set
			{
				m_defaultCompressionLevel = value;
			}
		}

		public TextEncoding DefaultTextEncoding
		{
			get
			{
				return m_defaultTextEncoding;
			}
			set
			{
				m_defaultTextEncoding = value;
			}
		}

		public UnicodeUsagePolicy DefaultDefaultUnicodeUsagePolicy
		{
			get
			{
				return m_defaultDefaultUnicodeUsagePolicy;
			}
			set
			{
				m_defaultDefaultUnicodeUsagePolicy = value;
			}
		}

		/// <summary>
		/// Defaults to true, set in the constructor.
		/// </summary>
		public bool UseLocalMachineOEMCodePageForFilenames
		{
			get
			{
				return m_useLocalMachineOEMCodePageForFilenames;
			}
			set
			{
				m_useLocalMachineOEMCodePageForFilenames = value;
			}
		}

		public byte UnknownCharacterFallbackConversion
		{
			get
			{
				return m_unknownCharacterFallbackConversion;
			}
			set
			{
				m_unknownCharacterFallbackConversion = value;
			}
		}

		public bool UseUnsafeCompressionMethodVersions
		{
			get
			{
				return m_useUnsafeCompressionMethodVersions;
			}
			set
			{
				m_useUnsafeCompressionMethodVersions = value;
			}
		}

		/// <summary>
		/// FolderCount, FileCount and the two size totals are zeroed at the start of
		/// WriteZipToStream.
		/// </summary>
		public int FolderCount
		{
			get
			{
				this.CheckIfDisposed();

				return m_folderCount;
			}
		}

		public int FileCount
		{
			get
			{
				this.CheckIfDisposed();

				return m_fileCount;
			}
		}

		public long CompressedSizeTotal
		{
			get
			{
				this.CheckIfDisposed();

				return m_compressedSizeTotal;
			}
		}

		public long UncompressedSizeTotal
		{
			get
			{
				this.CheckIfDisposed();

				return m_uncompressedSizeTotal;
			}
		}

		public Dirtiness Dirty
		{
			get
			{
				this.CheckIfDisposed();

				return m_dirty;
			}
			set
			{
				this.CheckIfDisposed();

				m_dirty = value;
			}
		}

		/// <summary>
		/// Replacing the prefix unsubscribes the old one and subscribes the new one. The SFX item
		/// is then updated with otherItemOverrides set to true, so a spanning header item that is
		/// pending or unassigned is discarded in favour of the prefix.
		/// </summary>
		public Zip.Sfx.SfxPrefix SfxPrefix
		{
			get
			{
				this.CheckIfDisposed();

				return m_sfxPrefix;
			}
			set
			{
				this.CheckIfDisposed();

				FileSystemEventsSession session = FileSystemEvents.Empty.CreateSession( this, null );
				this.AddReference();

				try
				{
					if( m_sfxPrefix != value )
					{
						this.ClearSfxPrefix();
						this.SetSfxPrefix( value );
						this.UpdatePrefixStorageItem<SfxPrefixStorageItem, SpanningHeaderStorageItem>(
							ref m_sfxPrefixStorageItem,
							( value != null ),
							m_spanningHeaderStorageItem,
							true );
					}

				}
				finally
				{
					this.ReleaseReference( session );
				}
			}
		}

		/// <summary>
		/// Zero turns splitting off; any other value must be at least 65536 bytes. The range and
		/// license checks run before CheckIfDisposed, so a bad value throws even on a disposed
		/// handler.
		/// </summary>
		public override ulong SplitSize
		{
			get
			{
				this.CheckIfDisposed();

				return m_splitSize;
			}
			set
			{
				if( ( value != 0 ) && ( value < 65536 ) )
					throw new ArgumentOutOfRangeException( "The split size cannot be smaller than 64k bytes." );

				if( value != 0 )
					Licenser.VerifyLicense( FeatureID.Spanning );

				this.CheckIfDisposed();

				ulong splitSize = m_splitSize;
				// m_splitOrSpanChanged is sticky: once a change is seen it stays true until
				// RequiresUpdate or ResetContents clears it, and while it is true every assignment
				// is stored, even an equal one.
				m_splitOrSpanChanged |= ( value != splitSize );

				if( m_splitOrSpanChanged )
					m_splitSize = value;
			}
		}

		public SplitNameFormat SplitNameFormat
		{
			get
			{
				this.CheckIfDisposed();

				return m_splitNameFormat;
			}
			// Changes only the requested format. m_activeSplitNameFormat keeps the format of the
			// parts on disk until OnStorageUpdated copies this value.
			set
			{
				this.CheckIfDisposed();

				if( Enum.IsDefined( typeof( SplitNameFormat ), value ) == false )
					throw new ArgumentException( "Unknown split name format value.", "SplitNameFormat" );

				m_splitNameFormat = value;
			}
		}

		public SplitNameFormat ActiveSplitNameFormat
		{
			get
			{
				this.CheckIfDisposed();

				return m_activeSplitNameFormat;
			}
		}

		public override bool AllowSpanning
		{
			get
			{
				this.CheckIfDisposed();

				return m_allowSpanning;
			}
			// Uses the same sticky change flag as SplitSize. Enabling spanning checks the spanning
			// license; disabling it does not.
			set
			{
				if( value == true )
					Licenser.VerifyLicense( FeatureID.Spanning );

				this.CheckIfDisposed();

				bool allowSpanning = m_allowSpanning;
				m_splitOrSpanChanged |= ( allowSpanning != value );

				if( m_splitOrSpanChanged )
					m_allowSpanning = value;
			}
		}

		/// <summary>
		/// Reflects the settings requested for the next write, while IsSplitOrSpanned reflects the
		/// archive as last read or written.
		/// </summary>
		public override bool IsSplittingOrSpanning
		{
			get
			{
				return ( this.SplitSize > 0 ) || ( this.AllowSpanning );
			}
			set // so that the ResetIsSplittingOrSpanning method is generated
			{
			}
		}

		/// <summary>
		/// True only when an end header exists and sits on a disk other than the first.
		/// uint.MaxValue means there is no end header, and 0 means a single-part archive.
		/// </summary>
		public override bool IsSplitOrSpanned
		{
			get
			{
				uint lastDiskNumber = this.LastDiskNumber;

				return ( lastDiskNumber != uint.MaxValue )
					&& ( lastDiskNumber != 0 );
			}
			set // so that the ResetIsSplitOrSpanned methods are generated
			{
			}

		}

		/// <summary>
		/// Same as MainFile. That may be the highest-numbered part chosen by DeduceSplitNameFormat,
		/// or the file made main after a commit.
		/// </summary>
		public AbstractFile LastZipFile
		{
			get
			{
				this.CheckIfDisposed();
				return this.MainFile;
			}
		}

		/// <summary>
		/// Returns the zero-based disk number stored in the end header, or uint.MaxValue when the
		/// archive has no end header yet.
		/// </summary>
		public override uint LastDiskNumber
		{
			get
			{
				this.CheckIfDisposed();

				EndHeader endHeader = m_endHeader;

				if( endHeader == null )
					return uint.MaxValue;

				return endHeader.DiskNumber;
			}
		}

		/// <summary>
		/// Set from the end header by ReadEndHeader and from LastDiskNumber by OnStorageUpdated; it
		/// stays uint.MaxValue until either runs.
		/// </summary>
		public uint PreviousLastDiskNumber
		{
			get
			{
				this.CheckIfDisposed();
				return m_previousLastDiskNumber;
			}
		}

		static public ExtraHeaderList AvailableExtraHeaders
		{
			get
			{
				return mg_availableExtraHeaders;
			}
		}

		static public ExtraHeaderList DefaultExtraHeaders
		{
			get
			{
				//remove the extra header if the license disallow it
				if( mg_defaultExtraHeaders.Count > 0 && Licenser.AllowExtraHeaders == false )
				{
					//to remove the extra header is the best we can do when the license expire because if the license
					//is Resource locked, we cannot throw an exception, otherwise when the dll is reloaded after the expiration,
					//it will throw when our main table is build by DataManager, which means our dll will always fail...
					mg_defaultExtraHeaders.Clear();
				}

				// The list is static, so clearing it affects every handler in the process, and it
				// is not refilled if the license check later passes.
				return mg_defaultExtraHeaders;
			}
		}

		public SfxPrefixStorageItem SfxPrefixStorageItem
		{
			get
			{
				return m_sfxPrefixStorageItem;
			}
		}

		public SpanningHeaderStorageItem SpanningHeaderStorageItem
		{
			get
			{
				return m_spanningHeaderStorageItem;
			}
		}

		public FolderPersistence DefaultFolderPersistence
		{
			get
			{
				return m_defaultFolderPersistence;
			}
			set
			{
				m_defaultFolderPersistence = value;
			}
		}

		/// <summary>
		/// Process-wide, with no initializer here, so it stays null until assigned.
		/// </summary>
		public static IAesAlgorithmManager AesAlgorithmManager
		{
			get
			{
				return mg_aesAlgorithmManager;
			}
			set
			{
			  mg_aesAlgorithmManager = value;
			}
		}

		/// <summary>
		/// Holds the option sets pushed by BeginUpdate and popped by EndUpdate, one entry per open
		/// batch.
		/// </summary>
		public FileSystemOperationOptionStack DefaultOperationOptionStack
		{
			get
			{
				return m_defaultOperationOptionStack;
			}
		}

		internal EndHeader EndHeader
		{
			get
			{
				return m_endHeader;
			}
		}

		public DisposableResourceManager DisposableResourceManager
		{
			get
			{
				return m_disposableResourceManager;
			}
		}

	  	public static IZipHeaderManager ZipHeaderManager
		{
			get
			{
				return mg_zipHeaderManager;
			}
		}

		/// <summary>
		/// CompressorCache and DecompressorCache return the same CompressionCache instance, which
		/// serves both roles.
		/// </summary>
		static public IObjectCache<Compressor> CompressorCache
		{
			get
			{
				return mg_compressionCache;
			}
		}

		static public IObjectCache<Decompressor> DecompressorCache
		{
			get
			{
				return mg_compressionCache;
			}
		}

		public ZipMultiThreadManager MultiThreadManager
		{
			get
			{
				return m_multiThreadManager;
			}
			set
			{
				m_multiThreadManager = value;
			}
		}

		/// <summary>
		/// Read when each ZipCommitFile is constructed, so a change affects only later commits. The
		/// defaults are DefaultNumRetries (0) and DefaultRetryDelay (200).
		/// </summary>
		static public int NumRetries
		{
			get
			{
				return mg_numRetries;
			}
			set
			{
				mg_numRetries = value;
			}
		}

		static public int RetryDelay
		{
			get
			{
				return mg_retryDelay;
			}
			set
			{
				mg_retryDelay = value;
			}
		}

		public bool SkipChecksumOnStoredFiles
		{
			get
			{
				return m_skipChecksumOnStoredFiles;
			}
			set
			{
				m_skipChecksumOnStoredFiles = value;
			}
		}

		#endregion Properties

		#region Zip Events Handler Members

		/// <summary>
		/// Every AddRef variant ends in AddReference and every Release variant in ReleaseReference,
		/// so modify and stream references are counted alike; the session and stream arguments play
		/// no part in the count.
		/// </summary>
		public void AddRef( FileSystemEventsSession session )
		{
			this.AddReference();
		}

		public void AddRefModify( FileSystemEventsSession session )
		{
			this.AddRef( session );
		}

		public void AddRefStream( FileSystemEventsSession session )
		{
			this.AddRef( session );
		}

		public void Release( FileSystemEventsSession session )
		{
			this.ReleaseReference();
		}

		public void ReleaseModify( FileSystemEventsSession session )
		{
			this.Release( session );
		}

		public void ReleaseStream( FileSystemEventsSession session, Stream stream )
		{
			this.Release( session );
		}

		/// <summary>
		/// Records the size and last write time of the part being read. Any exception from the file
		/// is swallowed, leaving the earlier values (initially 0 and DateTime.MaxValue).
		/// </summary>
		public void OnReadingCentralDirectory( ISpannedStorage storage )
		{
			// Remember the size and last write time of the zip file.
			try
			{
				AbstractFile zipFile = storage.StorageFile;
				m_lastSize = zipFile.Size;
				m_lastWriteTime = zipFile.LastWriteDateTime;
			}
			catch
			{
			}

		}

		public void OnStorageOpenWrite( FileSystemEventsSession session, StorageItem item )
		{
		}

		public void OnStorageFileOpened( FileSystemEventsSession session )
		{
		}

		/// <summary>
		/// On the first modification of an archive that had no end header, the cached header is
		/// promoted. A new EndHeader is then built from the current one, so later changes go into a
		/// fresh instance. The stream is returned unchanged.
		/// </summary>
		public Stream OnStorageFileModified( FileSystemEventsSession session, Stream stream )
		{
			if( m_endHeader == null )
			{
				m_endHeader = new EndHeader( m_cachedEndHeader );
				m_cachedEndHeader = null;
			}

			m_endHeader = new EndHeader( m_endHeader );

			return ( stream );
		}

		/// <summary>
		/// A split archive written directly ends on a part named after its disk; the last part
		/// takes the name of the zip file, as a commit does (ZipCommitFile).
		/// </summary>
		public void OnSplitSpannedWritingFilesCompleted( AbstractFile lastFile )
		{
			// Nothing to do when no part was written or the last part already is the main file.
			if( ( lastFile == null ) || lastFile.IsSameAs( this.MainFile ) )
				return;

			try
			{
				// Example: if data.zip was written as data.z01, data.z02 and a last part data.z03,
				// PkZip and WinZip move data.z03 over data.zip. Other formats keep the last part's
				// name and rekey the handler table to it, so GetZipHandler finds the handler under
				// that file.
				if( ( this.SplitNameFormat == SplitNameFormat.PkZip ) || ( this.SplitNameFormat == SplitNameFormat.WinZip ) )
				{
					lastFile.MoveTo( this.MainFile, true );
				}
				else
				{
					ZipHandler.UpdateZipHandlerKey( this, this.MainFile, lastFile );
					this.MainFile = lastFile;
				}
			}
			catch( FileSystemIOException ex )
			{
				throw new ZipIOException( this.MainFile, ex );
			}
			catch( IOException ex )
			{
				throw new ZipIOException( this.MainFile, ex );
			}
		}

		/// <summary>
		/// Called after the storage has been written: the requested split format becomes the active
		/// one, and the current last disk number becomes PreviousLastDiskNumber.
		/// </summary>
		public void OnStorageUpdated( FileSystemEventsSession session )
		{
			m_activeSplitNameFormat = this.SplitNameFormat;
			m_previousLastDiskNumber = this.LastDiskNumber;
		}

		/// <summary>
		/// Uses the end header's last disk number and the active split name format, which is the
		/// format of the parts already on disk.
		/// </summary>
		public void DoChangeDisk( ZipEventsSession session, Storage storage, ref uint diskNumber, DiskRequiredReason reason, ref AbstractFile storageFile )
		{
			this.DoChangeDisk( session, storage, ref diskNumber, this.LastDiskNumber, reason, m_activeSplitNameFormat, ref storageFile );
		}

		public void DoChangeDisk( ZipEventsSession session, Storage storage, ref uint diskNumber, uint lastDiskNumber, DiskRequiredReason reason, SplitNameFormat splitNameFormat, ref AbstractFile storageFile )
		{
			// Defaults to Fail. It becomes Continue when the archive uses a split naming scheme,
			// or when updating while on the first disk or with no current disk; the event handler
			// may still change it.
			DiskRequiredAction action = DiskRequiredAction.Fail;

			if( ( splitNameFormat != SplitNameFormat.None )
				|| ( ( reason == DiskRequiredReason.Updating )
				&& ( ( storage.CurrentDiskNumber == 0 ) || ( storage.HaveCurrentDiskNumber == false ) ) ) )
				action = DiskRequiredAction.Continue;

			ulong splitSize = storage.SplitSize;
			// The event carries the split size as a long, so sizes above Int64.MaxValue are
			// refused before the unchecked cast.
			if( splitSize > Int64.MaxValue )
				throw new ArgumentOutOfRangeException( "A split size is higher than " + Int64.MaxValue.ToString( "X" ) + " bytes is not supported." );

			long int64SplitSize = unchecked( (long)splitSize );

			// This is the guessed file for the requested disk. It is offered to the event handler,
			// which may replace it.
			AbstractFile missingFile = this.GetSplitFile( storageFile, lastDiskNumber, diskNumber, splitNameFormat );

			DiskRequiredEventArgs e =
				new DiskRequiredEventArgs(
					reason,
					missingFile,
					unchecked( (int)diskNumber + 1 ),
					int64SplitSize,
					action );

			// Raises DiskRequired until the handler supplies a usable file or fails. A changed
			// split size is stored directly in m_splitSize, bypassing the SplitSize checks. While
			// reading, a file that does not exist sets the action back to Fail and the loop runs
			// again, so the handler must supply an existing file or the operation throws. With a
			// null session the event is not raised and the initial action decides.
			while( true )
			{
				if( session != null )
					session.OnDiskRequired( e );

				// The user didn't insert the required disk...
				if( e.Action == DiskRequiredAction.Fail )
				{
					// ...then we abort the operation.
					throw new ZipIOException( "The required disk was not inserted or the required zip file part was not provided." );
				}

				// The user might have changed the split size
				if( e.SplitSize != int64SplitSize )
				{
					m_splitSize = (ulong)e.SplitSize;
				}

				// The user might have specified a new zip file part (eg: selected "from file").
				// When reading, that part must exist.
				if( reason != DiskRequiredReason.Reading ||
					e.ZipFile.Exists == true )
				{
					storageFile = e.ZipFile;
					break;
				}
				else
				{
					e.Action = DiskRequiredAction.Fail;
				}


			}
		}

		/// <summary>
		/// The token wraps the existing handler for fullName, or null when GetItem returns
		/// something that is not a ZipItemHandler.
		/// </summary>
		public ZipItemHandlerToken GetItemToken( string fullName )
		{
			return new ZipItemHandlerToken( this.GetItem( fullName, false ) as ZipItemHandler );
		}

		/// <summary>
		/// Returns a replacement exception, or null when the given one can be thrown as is. A
		/// FileSystemException is only completed in place: a ZipException gets the zip file if it
		/// lacks one, and any other gets the item. NotSupportedException becomes
		/// FileSystemNotSupportedException, and other exceptions that ExceptionFilter does not
		/// accept as public become FileSystemInternalException.
		/// </summary>
		public static Exception PrepareException( Exception exception, FileSystemItem item, AbstractFile zipFile )
		{
			// Only modifies the exception if neccesary
			FileSystemException fsException = exception as FileSystemException;
			if( fsException != null )
			{
				ZipException zipException = exception as ZipException;

				// Set the items in case they don't contain those information
				if( zipException != null )
				{
					if( zipException.ZipFile == null )
						zipException.ZipFile = zipFile;
				}
				else
				{
					if( fsException.Item == null )
						fsException.Item = item;
				}

				return null;
			}

			if( exception is NotSupportedException )
				return new FileSystemNotSupportedException( item, exception );

			if( ExceptionFilter.IsPublicException( exception ) == true )
				return null;

			return new FileSystemInternalException( item, exception );
		}

		/// <summary>
		/// Only the compression methods listed below get the handler's multi-thread manager on the
		/// session; other methods leave the session unchanged.
		/// </summary>
		public void OnSessionCreatedDestination( FileSystemEventsSession session, FileSystemItem sourceItem, FileSystemItem destinationItem, CompressionMethod compressionMethod )
		{
			ZipMultiThreadManager multiThreadManager = this.MultiThreadManager;

			if( multiThreadManager != null )
			{
				if( ( compressionMethod == CompressionMethod.Deflated ) ||
					( compressionMethod == CompressionMethod.Deflate64 ) ||
					( compressionMethod == CompressionMethod.BZip2_BWT ) ||
					( compressionMethod == CompressionMethod.BZip2 ) ||
					( compressionMethod == CompressionMethod.LZMA ) )
				{
					session.MultiThreadManager = multiThreadManager;
				}
			}
		}

		#endregion Zip Events Handler Members

		#region Zip Handler Management

		/// <summary>
		/// Returns the shared handler for zipFile, creating it on first use. DeduceSplitNameFormat
		/// runs first and may replace zipFile with the highest-numbered part, so that file becomes
		/// the table key.
		/// </summary>
		public static ZipHandler GetZipHandler( FileSystemEventsSession session, AbstractFile zipFile )
		{
			if( zipFile == null )
				throw new ArgumentNullException( "zipFile" );

			SplitNameFormat splitNameFormat = DeduceSplitNameFormat( ref zipFile );

			object tableKey = zipFile;

			lock( mg_zipHandlerTable.SyncRoot )
			{
				if( mg_zipHandlerTable.Contains( tableKey ) )
				{
					ZipHandler handler = (ZipHandler)mg_zipHandlerTable[ tableKey ];
					handler.AddHandlerReference();
					return handler;
				}

				// A new handler is added to the table before Refresh reads its central directory.
				// If Refresh throws, the handler is removed and disposed, so a failed open leaves
				// no entry.
				ZipHandler newHandler = new ZipHandler( session, zipFile, splitNameFormat );
				mg_zipHandlerTable.Add( tableKey, newHandler );
				try
				{
					newHandler.Refresh( session ); // Reads the central directory
				}
				catch
				{
					mg_zipHandlerTable.Remove( tableKey );
					newHandler.Dispose();
					throw;
				}
				return newHandler;
			}
		}

		/// <summary>
		/// Adds a table reference to a handler that must still be in the table under its current
		/// main file.
		/// </summary>
		public static ZipHandler GetZipHandler( ZipHandler handler )
		{
			if( handler == null )
				throw new ArgumentNullException( "handler" );

			Object tableKey = handler.LastZipFile;

			lock( mg_zipHandlerTable.SyncRoot )
			{
				if( mg_zipHandlerTable.Contains( tableKey ) == false )
					throw new FileSystemInternalException( "Missing ZipHandler in main table." );

				handler.AddHandlerReference();
				return handler;
			}
		}

		/// <summary>
		/// Moves the handler's table entry when its main file changes, after checking that
		/// oldZipFile maps to this exact handler. HybridDictionary.Add throws if newZipFile is
		/// already a key.
		/// </summary>
		public static void UpdateZipHandlerKey( ZipHandler handler, AbstractFile oldZipFile, AbstractFile newZipFile )
		{
			if( handler == null )
				throw new ArgumentNullException( "handler" );
			if( oldZipFile == null )
				throw new ArgumentNullException( "oldZipFile" );
			if( newZipFile == null )
				throw new ArgumentNullException( "newZipFile" );

			Object tableKey = oldZipFile;

			lock( mg_zipHandlerTable.SyncRoot )
			{
				if( mg_zipHandlerTable.Contains( tableKey ) == false )
					throw new FileSystemInternalException( "Missing ZipHandler in main table." );

				if( (ZipHandler)mg_zipHandlerTable[ tableKey ] != handler )
					throw new FileSystemInternalException( "Invalid ZipHandler in main table." );

				mg_zipHandlerTable.Remove( tableKey );

				tableKey = newZipFile;

				mg_zipHandlerTable.Add( tableKey, handler );
			}
		}

		/// <summary>
		/// Drops one table reference; the handler is removed from the table and disposed only when
		/// the count reaches zero. A handler that is already disposed, for example by
		/// ClearZipHandlers, is ignored.
		/// </summary>
		public static void RemoveZipHandler( ZipHandler handler )
		{
			if( handler == null )
				throw new ArgumentNullException( "handler" );

			if( handler.m_disposed )
				return;

			Object tableKey = handler.LastZipFile;

			lock( mg_zipHandlerTable.SyncRoot )
			{
				if( mg_zipHandlerTable.Contains( tableKey ) == false )
					throw new FileSystemInternalException( "Missing ZipHandler in main table." );

				if( (ZipHandler)mg_zipHandlerTable[ tableKey ] != handler )
					throw new FileSystemInternalException( "Invalid ZipHandler in main table." );

				if( handler.ReleaseHandlerReference() )
				{
					mg_zipHandlerTable.Remove( tableKey );
					handler.Dispose();
				}
			}
		}

		/// <summary>
		/// Disposes every handler whatever its reference count and empties the table. Handlers
		/// still held by callers then throw ObjectDisposedException from guarded members.
		/// </summary>
		public static void ClearZipHandlers()
		{
			if( mg_zipHandlerTable != null )
			{
				lock( mg_zipHandlerTable.SyncRoot )
				{
					foreach( var zipHandler in mg_zipHandlerTable.Values )
					{
						((ZipHandler)zipHandler).Dispose();
					}

					mg_zipHandlerTable.Clear();
				}
			}
		}

		#endregion Zip Handler Management

		#region Overrides Methods

		/// <summary>
		/// Holds the characters '\x0000' through '\x001f', 32 in all.
		/// </summary>
		public static char[] InvalidChars
		{
			get
			{
				return mg_InvalidChars;
			}
		}

		protected override Storage CreateStorage( AbstractFile file )
		{
			return new ZipStorage( this, file );
		}

		/// <summary>
		/// The prefix storage lives in a new temporary file of the handler's temp folder.
		/// </summary>
		public override Storage CreateNewPrefixStorage()
		{
			AbstractFile file = this.TempFolder.CreateTempFile();
			return new ZipPrefixStorage( this, file );
		}

		protected override StorageItemHandler CreateItemHandler( StorageItem item )
		{
			return new ZipItemHandler( this, (ItemHeader)item );
		}

		protected override StorageItemHandler CreateItemHandler( string fullName, bool exists )
		{
			return new ZipItemHandler( this, fullName, exists );
		}

		protected override StorageItemHandler CreateRootItemHandler()
		{
			return new ZipItemHandler( this, Xceed.Utils.Paths.Path.DirectorySeparatorString );
		}

		public override CommitFile CreateNewCommitFile( AbstractFile matchingFile, AbstractFolder alternateWorkingFolder )
		{
			return new ZipCommitFile( this, matchingFile, alternateWorkingFolder );
		}

		public override CommitFile CreateNewCommitFile( FileSystemEventsSession session, ISpannedStorage storage, uint diskNumber, AbstractFolder alternateWorkingFolder )
		{
			return new ZipCommitFile( session, this, storage, diskNumber, alternateWorkingFolder );
		}

		public override Stream CreateNewStorageStream( FileSystemEventsSession session, ISpannedStorage storage, Stream innerStream, bool writing )
		{
			return new ZipStorageStream( this, session, storage, innerStream, writing );
		}

		public override void RenameItem( StorageItemHandler itemHandler, string currentFullName, string newFullName )
		{
			base.RenameItem( itemHandler, currentFullName, newFullName );
		}

		protected override Stream OnPreparingRefreshStream( FileSystemEventsSession session, FileShare share, Stream stream )
		{
			stream = base.OnPreparingRefreshStream( session, share, stream );
			return stream;
		}

		/// <summary>
		/// True when splitting or spanning is requested, or when the archive already ends on a disk
		/// after the first. uint.MaxValue, meaning no end header, is excluded.
		/// </summary>
		public override bool CanSplit
		{
			get
			{
				return ( ( m_splitSize > 0 )
					|| ( m_allowSpanning == true )
					|| ( ( this.LastDiskNumber > 0 )
					&& ( this.LastDiskNumber != uint.MaxValue ) ) );
			}
		}

		#endregion Methods Overrides

		#region Methods Overrides

		override protected void OnFirstReference( FileSystemEventsSession session )
		{
		}

		override protected void OnFinalRelease( FileSystemEventsSession session )
		{
		}

		/// <summary>
		/// After the last reference goes, the resource manager is reset rather than disposed;
		/// disposal happens only in Dispose.
		/// </summary>
		override protected void OnFinalReleaseCompleted( FileSystemEventsSession session )
		{
			if( m_disposableResourceManager != null )
				m_disposableResourceManager.Reset();
		}

		/// <summary>
		/// Clears the sticky split/span change flag. The spanning header item is then created or
		/// updated when splitting or spanning is on, and discarded otherwise, subject to the SFX
		/// item's state in UpdatePrefixStorageItem.
		/// </summary>
		public override void RequiresUpdate()
		{
			base.RequiresUpdate();

			if( m_splitOrSpanChanged )
			{
				m_splitOrSpanChanged = false;

				this.UpdatePrefixStorageItem<SpanningHeaderStorageItem, SfxPrefixStorageItem>(
					ref m_spanningHeaderStorageItem,
					( ( m_splitSize != 0 ) || ( m_allowSpanning == true ) ),
					m_sfxPrefixStorageItem );
			}
		}

		/// <summary>
		/// Options are pushed after the base call and popped before the base EndUpdate, so nested
		/// batches stack and unwind in order. The multi-thread manager gets one reference per open
		/// batch.
		/// </summary>
		public override void BeginUpdate( FileSystemEventsSession session )
		{
			base.BeginUpdate( session );

			// The options of a batch apply to every operation inside it.
			m_defaultOperationOptionStack.Push( ( session != null ) ? session.Options : null );

			if( m_multiThreadManager != null )
				m_multiThreadManager.AddReference();
		}

		public override void EndUpdate( FileSystemEventsSession session )
		{
			if( m_multiThreadManager != null )
				m_multiThreadManager.ReleaseReference();

			if( m_defaultOperationOptionStack.Count > 0 )
				m_defaultOperationOptionStack.Pop();

			base.EndUpdate( session );
		}

		#endregion Methods Overrides

		#region Private Methods

		/// <summary>
		/// Writes the central directory and end headers of the whole archive to stream.
		/// MoveFilesToKeep only sets up byte progress, and I/O failures are rethrown as
		/// ZipIOException on the main file.
		/// </summary>
		public void Flush( FileSystemEventsSession session, ISpannedStorage storage, Stream stream, ISpannedStream spannedStream )
		{
			this.CheckIfDisposed();

			try
			{
				this.MoveFilesToKeep( session );

				// Use a TransientStream to ensure the stream won't be closed.
				TransientStream transientStream = new TransientStream( stream );
				using( BinaryWriter writer = new BinaryWriter( transientStream ) )
				{
					this.WriteZipToStream( session, storage, writer );
				}
			}
			catch( FileSystemIOException ex )
			{
				throw new ZipIOException( this.MainFile, ex );
			}
			catch( IOException ex )
			{
				throw new ZipIOException( this.MainFile, ex );
			}
		}

		/// <summary>
		/// Drops the end header, the SFX prefix, both prefix storage items and any pending split
		/// change, then lets the base class reset its own state.
		/// </summary>
		override protected void ResetContents()
		{
			m_endHeader = null;
			this.ClearSfxPrefix();
			m_sfxPrefixStorageItem = null;
			m_splitOrSpanChanged = false;
			m_spanningHeaderStorageItem = null;

			base.ResetContents();
		}

		/// <summary>
		/// Detects the naming scheme of an existing split archive from the files beside zipFile.
		/// For data.zip (name data, extension .zip): data.z01 means WinZip, data.zip.z01 means
		/// PkZip, and data.z02 means XceedZipActiveX. An empty extension or a lone dot returns None
		/// at once.
		/// </summary>
		private static SplitNameFormat DeduceSplitNameFormat( ref AbstractFile zipFile )
		{
			string name = System.IO.Path.GetFileNameWithoutExtension( zipFile.Name );
			string extension = System.IO.Path.GetExtension( zipFile.Name );
			if( ( extension == null ) || ( extension.Length < 2 ) )
				return SplitNameFormat.None;

			AbstractFolder folder = zipFile.ParentFolder;
			if( folder.GetFile( name + extension.Substring( 0, 2 ) + "01" ).Exists )
				return SplitNameFormat.WinZip;

			if( folder.GetFile( zipFile.Name + extension.Substring( 0, 2 ) + "01" ).Exists )
				return SplitNameFormat.PkZip;

			AbstractFile file = folder.GetFile( name + extension.Substring( 0, 2 ) + "02" );
			if( file.Exists )
			{
				// The flag stays true only when the extension's characters after its first two do
				// not parse as an integer. For data.zip, "ip" fails, so the scan runs; for
				// data.z05, "05" parses and zipFile is left as passed.
				bool isExtensionASplitNumber = true;
				try
				{
					int.Parse( extension.Substring( 2 ) );
					isExtensionASplitNumber = false;
				}
				catch
				{
				}

				if( isExtensionASplitNumber )
				{
					// Each match's number is read after name.Length + 2 characters, so data.z05
					// gives 5 and data.z11 gives 11, which wins. Names that do not parse are
					// skipped, and the start value 2 keeps data.z02 when nothing higher exists.
					AbstractFile[] files = folder.GetFiles( false, name + extension.Substring( 0, 2 ) + "*" );

					int max = 2;
					AbstractFile maxFile = file;

					foreach( AbstractFile splitFile in files )
					{
						try
						{
							int val = int.Parse( splitFile.Name.Substring( name.Length + 2 ) );
							if( val > max )
							{
								max = val;
								maxFile = splitFile;
							}
						}
						catch
						{
						}
					}

					zipFile = maxFile;
				}

				return SplitNameFormat.XceedZipActiveX;
			}

			return SplitNameFormat.None;
		}

		/// <summary>
		/// Locates and parses the end header of a readable, seekable stream, storing it in
		/// m_endHeader and its disk number in m_previousLastDiskNumber.
		/// </summary>
		internal EndHeader ReadEndHeader( BinaryReader reader, Stream stream, ISpannedStream spannedStream )
		{
			this.CheckIfDisposed();

			if( reader == null )
				throw new ArgumentNullException( "reader" );

			if( stream == null )
				throw new ArgumentNullException( "stream" );

			if( stream.CanRead == false )
				throw new ArgumentException( "The stream must be readable.", "stream" );

			if( stream.CanSeek == false )
				throw new ArgumentException( "The stream must be seekable.", "stream" );

			try
			{
				// The search runs backwards from the end, so the signature nearest the end of the
				// stream is the one found.
				stream.Seek( 0, SeekOrigin.End );

				StreamSearcher searcher = new StreamSearcher( stream );

				// Check for the ending header.
				if( !searcher.ReverseFind( EndHeader.EndSignature ) )
					throw new InvalidZipStructureException( "The zip end header signature could not be found in the zip file.", this.MainFile );

				// Parses through reader, which is expected to share stream and so start where the
				// search left off.
				m_endHeader = new EndHeader( reader );

				m_previousLastDiskNumber = m_endHeader.DiskNumber;

				// Check for Zip64 format.
				if( m_endHeader.Zip64Format )
				{
					// For Zip64, the locator is searched backwards from four bytes before the end
					// header. A corrupt locator can clear Zip64Format again, and then the standard
					// end header values stand.
					Licenser.VerifyLicense( FeatureID.Zip64 );

					// Check for the zip64 ending locator.
					stream.Seek( m_endHeader.Offset - 4, SeekOrigin.Begin );
					if( searcher.ReverseFind( EndHeader.Zip64EndLocatorSignature, true ) )
					{
						// Read the zip64 end locator.
						m_endHeader.ReadZip64EndLocator( reader );

						// Re-check the format since the 64 bit end locator may have been
						// present but invalid (corrupt).
						if( m_endHeader.Zip64Format )
						{
							// The Zip64 end header may be on another part, so the spanned stream
							// switches to that disk before seeking to its offset.
							if( m_endHeader.DiskNumber != m_endHeader.Zip64EndHeaderDiskNumber )
								spannedStream.ChangeDisk( m_endHeader.Zip64EndHeaderDiskNumber, Xceed.Utils.Storage.DiskRequiredReason.Reading );

							// Seek to the zip64 ending header.
							stream.Seek( m_endHeader.Zip64EndHeaderOffset, SeekOrigin.Begin );

							// Check for the zip64 ending header.
							byte[] bFingerprint = reader.ReadBytes( 4 );
							// A short read and a wrong signature are both reported as a missing
							// Zip64 end header.
							if( bFingerprint.Length != 4 )
								throw new InvalidZipStructureException( "Could not find a Zip64 End Header where one was expected.", this.MainFile );
							if( BitConverter.ToInt32( bFingerprint, 0 ) != 0x06064b50 )
								throw new InvalidZipStructureException( "Could not find a Zip64 End Header where one was expected.", this.MainFile );

							// Read the zip64 end header.
							m_endHeader.ReadZip64EndHeader( reader );
						}
					}
				}

				return m_endHeader;
			}
			catch( FileSystemIOException ex )
			{
				throw new ZipIOException( this.MainFile, ex );
			}
			catch( IOException ex )
			{
				throw new ZipIOException( this.MainFile, ex );
			}
		}

		private void MoveFilesToKeep( FileSystemEventsSession session )
		{
			ZipEventsSession zipSession = session as ZipEventsSession;

			// Byte totals are counted only when the events ask for zip content byte progression.
			if( ( zipSession != null ) && ( zipSession.Events.WantsGatheringZipContentByteProgression == true ) )
				zipSession.InitializeTotalBytes( this.CountBytesToKeep() );
		}

		/// <summary>
		/// Sums the compressed sizes of existing files only.
		/// </summary>
		private long CountBytesToKeep()
		{
			long totalBytes = 0;

			foreach( ZipItemHandler itemHandler in this.ItemHandlers )
			{
				// a new folder will have no compressed page,
				// so it always needs to be discarded.
				if( itemHandler.Exists && ( itemHandler.IsFolder == false ) )
				{
					totalBytes += itemHandler.CompressedSize;
				}
			}

			return totalBytes;
		}

		/// <summary>
		/// Resets the totals, reports item and byte totals to a ZipEventsSession and makes sure an
		/// end header exists, promoting the cached one. It then zeroes the header's central
		/// directory fields and writes the central directory, passing m_endHeader to each item's
		/// WriteCentralHeader. The Zip64 end header follows when needed, then the end header.
		/// </summary>
		private void WriteZipToStream( FileSystemEventsSession session, ISpannedStorage storage, BinaryWriter writer )
		{
			this.CheckIfDisposed();

			if( writer == null )
				throw new ArgumentNullException( "writer" );

			// Reset all part info.
			m_folderCount = 0;
			m_fileCount = 0;
			m_compressedSizeTotal = 0;
			m_uncompressedSizeTotal = 0;

			ZipEventsSession zipSession = session as ZipEventsSession;

			try
			{
				if( zipSession != null )
				{
					long totalItems;
					long totalBytes;
					this.CalculateTotals( out totalItems, out totalBytes );
					zipSession.InitializeTotalItems( totalItems );
					zipSession.InitializeTotalBytes( totalBytes );
				}

				if( zipSession != null )
					zipSession.OnBuildingZipItemCompletion();

				// Make sure an end header exists.
				if( m_endHeader == null )
				{
					m_endHeader = new EndHeader( m_cachedEndHeader );
					m_cachedEndHeader = null;
				}

				m_endHeader.CentralDirectoryOffset = 0;
				m_endHeader.CentralDirectorySize = 0;
				m_endHeader.CentralDiskNumber = 0;
				m_endHeader.CentralHeadersCurrentDisk = 0;
				m_endHeader.CentralHeadersTotal = 0;

				// Write the principal file structures.
				this.WriteCentralDirectory( storage, writer );

				Stream writeStream = writer.BaseStream;

				// Write the file ending structures.
				m_endHeader.DiskNumber = storage.CurrentDiskNumber;

				// Zip64
				if( m_endHeader.Zip64Format )
				{
					Licenser.VerifyLicense( FeatureID.Zip64 );

					// The disk and offset are recorded before writing. If the write crossed onto a
					// new part, the header is written again at offset 0 of that part with the new
					// disk number. It must then stay on that part and end at the same position, or
					// FileSystemInternalException is thrown.
					m_endHeader.Zip64EndHeaderDiskNumber = storage.CurrentDiskNumber;
					m_endHeader.Zip64EndHeaderOffset = writeStream.Position;
					m_endHeader.WriteZip64EndHeader( writeStream );

					// If the update part successfully spanned on the last part
					// update the last part's EndHeaderDiskNumber & CentralDirHeaderDiskNumber to
					// remove the partnumber value.
					if( m_endHeader.Zip64EndHeaderDiskNumber != storage.CurrentDiskNumber )
					{
						m_endHeader.Zip64EndHeaderDiskNumber = storage.CurrentDiskNumber;
						m_endHeader.CentralHeadersCurrentDisk = 0;

						// Get current index
						long lastIndex = writer.BaseStream.Position;

						// Seek to the Zip64 ending header.
						writer.Seek( 0, SeekOrigin.Begin );

						// Point to the second part, where remains of the spanning.
						// Zip64 end header should be.
						m_endHeader.Zip64EndHeaderOffset = 0;

						// Write it
						m_endHeader.WriteZip64EndHeader( writeStream );

						if( ( m_endHeader.Zip64EndHeaderDiskNumber != storage.CurrentDiskNumber ) || ( writeStream.Position != lastIndex ) )
							throw new FileSystemInternalException( "The Zip64 ending header spanned on the last disk and could not be rewritten to the same position." );
					}
				}

				// The end header follows the same rule: if it spans onto a new part, it is
				// rewritten at offset 0 there and must end where the first write ended.
				m_endHeader.DiskNumber = storage.CurrentDiskNumber;
				m_endHeader.Offset = writeStream.Position;
				m_endHeader.WriteToStream( writeStream );

				// If the update part successfully spanned on the last part
				// update the last part's ending header DiskNumber & Offset.
				if( m_endHeader.DiskNumber != storage.CurrentDiskNumber )
				{
					m_endHeader.DiskNumber = storage.CurrentDiskNumber;
					m_endHeader.CentralHeadersCurrentDisk = 0;
					m_endHeader.Offset = 0;

					long lastIndex = writeStream.Position;
					writer.Seek( 0, SeekOrigin.Begin );
					m_endHeader.WriteToStream( writeStream );

					if( ( m_endHeader.DiskNumber != storage.CurrentDiskNumber ) || ( writeStream.Position != lastIndex ) )
						throw new FileSystemInternalException( "The ending header spanned on the last disk and could not be rewritten to the same position." );
				}

			}
			catch( FileSystemIOException ex )
			{
				throw new ZipIOException( this.MainFile, ex );
			}
			catch( IOException ex )
			{
				throw new ZipIOException( this.MainFile, ex );
			}
		}

		/// <summary>
		/// Counts existing files plus folders marked persistent, and sums their compressed sizes
		/// for progress.
		/// </summary>
		private void CalculateTotals( out long totalItems, out long totalBytes )
		{
			totalItems = 0;
			totalBytes = 0;

			foreach( ZipItemHandler itemHandler in this.ItemHandlers )
			{
				if( itemHandler.Exists &&
					( ( itemHandler.IsFolder == false ) ||
					( itemHandler.FolderPersistent == true ) ) )
				{
					totalItems++;
					totalBytes += itemHandler.CompressedSize;
				}
			}
		}

		/// <summary>
		/// Physical order walks the main storage and its slave storages; any other order walks the
		/// handler's item cache.
		/// </summary>
		private void WriteCentralDirectory( ISpannedStorage storage, BinaryWriter writer )
		{
			if( writer == null )
				throw new ArgumentNullException( "writer" );

			if( m_centralDirectoryHeaderOrder != CentralDirectoryHeaderOrder.Physical )
			{
				Stream stream = writer.BaseStream;

				// Process all items in our cache
				foreach( ZipItemHandler item in this.ItemHandlers )
				{
					this.WriteCentralHeader( storage, stream, item );
				}
			}
			else
			{
				var mainStorage = this.MainStorage;
				this.WriteCentralDirectory( storage, writer, mainStorage );
			}
		}

		/// <summary>
		/// Recurses depth-first: items of this storage first, then each slave's items. Storage
		/// items with no existing ZipItemHandler are skipped.
		/// </summary>
		private void WriteCentralDirectory( ISpannedStorage writerStorage, BinaryWriter writer, Storage storage )
		{
			Stream stream = writer.BaseStream;

			foreach( StorageItem item in storage.Items )
			{
				var zipItem = this.GetExistingItem( item.FullName ) as ZipItemHandler;

				if( zipItem != null )
				{
					this.WriteCentralHeader( writerStorage, stream, zipItem );
				}
			}

			foreach( Storage slave in storage.Slaves )
			{
				this.WriteCentralDirectory( writerStorage, writer, slave );
			}
		}

		/// <summary>
		/// Only existing files and persistent folders get a central header. This is the same filter
		/// as CalculateTotals, so the reported totals match what is written.
		/// </summary>
		private void WriteCentralHeader( ISpannedStorage storage, Stream stream, ZipItemHandler item )
		{
			if( item.Exists &&
				( ( item.IsFolder == false ) ||
				( item.FolderPersistent == true ) ) )
			{
				item.WriteCentralHeader( storage, stream, m_endHeader );
			}
		}

		/// <summary>
		/// Unsubscribes from the old prefix and marks its storage item Discarded. The item itself
		/// is kept, so SetSfxPrefix reuses it instead of creating one.
		/// </summary>
		private void ClearSfxPrefix()
		{
			Zip.Sfx.INotifyChanges sfxPrefix = m_sfxPrefix;
			if( sfxPrefix != null )
				sfxPrefix.Changed -= new Zip.Sfx.ChangedEventHandler( this.SfxPrefixChanged );
			m_sfxPrefix = null;

			if( m_sfxPrefixStorageItem != null )
				m_sfxPrefixStorageItem.State = StorageItemState.Discarded;
		}

		/// <summary>
		/// Subscribes to the prefix's Changed event. The SFX storage item is created in the main
		/// storage only when a prefix is set and no item exists yet.
		/// </summary>
		internal void SetSfxPrefix( Zip.Sfx.SfxPrefix prefix )
		{
			Zip.Sfx.INotifyChanges notifyChanges = prefix;
			if( notifyChanges != null )
				notifyChanges.Changed += new Zip.Sfx.ChangedEventHandler( this.SfxPrefixChanged );
			m_sfxPrefix = prefix;

			// Create the new one in that case.
			if( prefix != null && m_sfxPrefixStorageItem == null )
			{
				m_sfxPrefixStorageItem = new SfxPrefixStorageItem( this );
				m_sfxPrefixStorageItem.Location.Storage = this.MainStorage;
			}
		}

		/// <summary>
		/// A change inside the prefix marks its storage item for update, under a temporary
		/// reference as in the ZipComment setter.
		/// </summary>
		private void SfxPrefixChanged( object sender, EventArgs e )
		{
			FileSystemEventsSession session = FileSystemEvents.Empty.CreateSession( this, null );
			this.AddReference();

			try
			{
				m_sfxPrefixStorageItem.State = StorageItemState.NeedUpdate;
				this.MainStorage.RequiresUpdate( m_sfxPrefixStorageItem );
			}
			finally
			{
				this.ReleaseReference( session );
			}
		}

		/// <summary>
		/// Computes the file for a zero-based disk number. For data.zip with last disk 2, disk 0
		/// becomes number 1 and gives data.z01, or data.zip.z01 for PkZip. Disk 2 under PkZip or
		/// WinZip is data.zip itself. XceedZipActiveX names disk 0 data.zip, and an empty extension
		/// or a lone dot falls back to .zip.
		/// </summary>
		private AbstractFile GetSplitFile( AbstractFile zipFile, uint lastDiskNumber, uint currentDiskNumber, SplitNameFormat splitNameFormat )
		{
			if( splitNameFormat == SplitNameFormat.None )
				return zipFile;

			// Extract the name and extension of the destination file.
			string name = System.IO.Path.GetFileNameWithoutExtension( zipFile.Name );
			string extension = System.IO.Path.GetExtension( zipFile.Name );
			if( ( extension == null ) || ( extension.Length < 2 ) )
				extension = ".zip";

			currentDiskNumber++;
			// A lastDiskNumber of uint.MaxValue wraps to 0 under default unchecked arithmetic,
			// which skips the last-part shortcut below.
			lastDiskNumber++;

			if( ( currentDiskNumber == 1 ) && ( splitNameFormat == SplitNameFormat.XceedZipActiveX ) )
			{
				name += ".zip";
			}
			else
			{
				// Zip 3.0 optimization.
				// The split that will contain the central directories
				// (i.e. the last part of the zip file spanning), has to keep the same name.
				// Since we know the lastPart number, we can avoid the rename of that file later.
				if( lastDiskNumber != 0 )
				{
					if( ( currentDiskNumber == lastDiskNumber ) && ( ( splitNameFormat == SplitNameFormat.PkZip ) || ( splitNameFormat == SplitNameFormat.WinZip ) ) )
						return zipFile;
				}

				if( splitNameFormat == SplitNameFormat.PkZip )
				{
					// PKZip supports only up to 99 files when using the ".zxx" extension format.
					// Anything above must follow the ".zipxxx" naming convention.
					if( currentDiskNumber > 99 )
						name += extension + "." + currentDiskNumber.ToString( "D2" );
					else
						name += extension + extension.Substring( 0, 2 ) + currentDiskNumber.ToString( "D2" );
				}
				else
				{
					name += extension.Substring( 0, 2 ) + currentDiskNumber.ToString( "D2" );
				}
			}

			return zipFile.ParentFolder.GetFile( name );
		}

		/// <summary>
		/// Counts table references, separately from the base class reference count; GetZipHandler
		/// calls it under the table lock.
		/// </summary>
		private void AddHandlerReference()
		{
			m_referenceCount++;
		}

		/// <summary>
		/// Release a reference to the zip handler context.
		/// </summary>
		/// <returns>Return True if the reference count go to zero.</returns>
		private bool ReleaseHandlerReference()
		{
			// Releasing at zero throws. The return value tells RemoveZipHandler when to dispose.
			if( m_referenceCount == 0 )
				throw new FileSystemInternalException( "Invalid ZipHandler reference count." );

			return ( --m_referenceCount == 0 );
		}

		private void UpdatePrefixStorageItem<StorageItemType, OtherStorageItemType>( ref StorageItemType item, bool exists, OtherStorageItemType otherItem )
			where StorageItemType : StorageItem, new()
			where OtherStorageItemType : StorageItem, new()
		{
			this.UpdatePrefixStorageItem<StorageItemType, OtherStorageItemType>( ref item, exists, otherItem, false );
		}

		/// <summary>
		/// Creates, updates or discards one prefix storage item while taking the other into
		/// account. If the other is null, unassigned or flagged NeedUpdate, then with
		/// otherItemOverrides and exists the other is discarded through a recursive call; otherwise
		/// this item is treated as not existing. A missing item that should not exist stays
		/// missing, and a new item goes to the main storage. Storage is told only while the handler
		/// holds references.
		/// </summary>
		private void UpdatePrefixStorageItem<StorageItemType, OtherStorageItemType>( ref StorageItemType item, bool exists, OtherStorageItemType otherItem, bool otherItemOverrides )
			where StorageItemType : StorageItem, new()
			where OtherStorageItemType : StorageItem, new()
		{
			Storage storage;

			// To get NeedUpdate in a consistent way its also be usefull
			// to check using the Unassigned flag.
			// That means that old item has never been written and
			// we want to create a new one.
			StorageItemState otherState = StorageItemState.Unassigned;

			if( otherItem != null )
				otherState = otherItem.State;

			if( ( otherState & StorageItemState.NeedUpdate ) != 0 || ( otherState == StorageItemState.Unassigned ) )
			{
				if( ( otherItemOverrides == true ) && ( exists == true ) )
				{
					this.UpdatePrefixStorageItem<OtherStorageItemType, StorageItemType>( ref otherItem, false, item, false );
				}
				else
				{
					exists = false;
				}
			}

			if( ( exists == false ) && ( item == null ) )
				return;

			if( item == null )
			{
				item = new StorageItemType();
				storage = this.MainStorage;
			}
			else
			{
				storage = item.Location.Storage;
			}
			if( this.ReferenceCount > 0 )
			{
				if( exists )
				{
					item.State = StorageItemState.NeedUpdate;
					item.Location.Storage = storage;
					storage.RequiresUpdate( item );

					// Simulate adding/modifying the item realtime
					using( System.IO.Stream stream = storage.OpenWrite( null, item ) )
					{
					}
				}
				else
				{
					item.State = StorageItemState.Discarded;
					storage.RequiresUpdate( item );
				}
			}
		}

		#endregion Private Methods

		#region  Internal Classes

		/// <summary>
		/// Commit file that, after the base moves, renames parts when the split naming scheme
		/// changed and deletes parts that fall outside the archive, then settles which file is the
		/// main file.
		/// </summary>
		internal class ZipCommitFile : SpannedCommitFile
		{
			private ZipHandler Handler;
			private uint PreviousLastDisk;

			public ZipCommitFile( ZipHandler handler, AbstractFile matchingFile, AbstractFolder alternateWorkingFolder )
				: base( matchingFile, alternateWorkingFolder, ZipHandler.mg_numRetries, ZipHandler.mg_retryDelay )
			{
				this.Handler = handler;
			}

			public ZipCommitFile( FileSystemEventsSession session, ZipHandler handler, ISpannedStorage storage, uint diskNumber, AbstractFolder alternateWorkingFolder )
				: base( session, storage, diskNumber, alternateWorkingFolder, ZipHandler.mg_numRetries, ZipHandler.mg_retryDelay )
			{
				this.Handler = handler;
				// Captures the storage's last disk number before the commit, so the old and new
				// number of parts can be compared afterwards.
				this.PreviousLastDisk = storage.LastDiskNumber;
			}

			override protected void OnSpannedCommitMovingWritingFiles( FileSystemEventsSession session, ISpannedStorage storage, IList<FilePair> matchingFiles )
			{
				base.OnSpannedCommitMovingWritingFiles( session, storage, matchingFiles );

				try
				{
					// rename all the needed files
					uint previousLastDisk = this.PreviousLastDisk;
					SplitNameFormat oldSplitNameFormat = this.Handler.m_activeSplitNameFormat;
					SplitNameFormat newSplitNameFormat = this.Handler.SplitNameFormat;
					uint firstCommitDiskNumber = this.FirstCommitDiskNumber;

					// Parts before the first committed disk are renamed to the requested scheme
					// only when the active format is a split scheme that differs from the
					// requested one.
					if( ( oldSplitNameFormat != SplitNameFormat.None ) && ( oldSplitNameFormat != newSplitNameFormat ) )
					{
						for( uint currentDiskNumber = 0; currentDiskNumber < firstCommitDiskNumber; currentDiskNumber++ )
						{
							storage.ChangeDisk( session, currentDiskNumber, Xceed.Utils.Storage.DiskRequiredReason.Renaming );
							AbstractFile currentFile = storage.StorageFile;

							AbstractFile newFile = this.Handler.GetSplitFile( currentFile, this.LastDiskNumber, currentDiskNumber, this.Handler.SplitNameFormat );
							// Starts as Ignore so one attempt is made. On failure the session
							// decides: Retry repeats the rename, Abort rethrows, and any other
							// answer moves on.
							ItemExceptionAction action = ItemExceptionAction.Ignore; // don't retry the first time

							do
							{
								try
								{
									currentFile.Name = newFile.Name;
									action = ItemExceptionAction.Ignore;
								}
								catch( Exception exception )
								{
									action = session.OnException( exception );
									if( action == ItemExceptionAction.Abort )
										throw;
								}
							}
							while( action == ItemExceptionAction.Retry );
						}
					}

					// Deletes disks from the first committed one through the old last disk when
					// the format changed or the archive now has fewer parts, ignoring each
					// failure. Example: with old last disk 5, new last disk 3 and first commit
					// disk 2, disks 2 to 5 are deleted.
					bool shouldPotentiallyRemoveLeftovers = ( previousLastDisk != uint.MaxValue ) && ( previousLastDisk > this.LastDiskNumber );
					if( ( oldSplitNameFormat != SplitNameFormat.None && oldSplitNameFormat != newSplitNameFormat ) || shouldPotentiallyRemoveLeftovers )
					{
						for( uint currentDiskNumber = firstCommitDiskNumber; currentDiskNumber <= previousLastDisk; currentDiskNumber++ )
						{
							try
							{
								storage.ChangeDisk( session, currentDiskNumber, Xceed.Utils.Storage.DiskRequiredReason.Deleting );
								AbstractFile currentFile = storage.StorageFile;
								currentFile.Delete();
							}
							catch
							{
								//Ignore, as it may not exist
							}
						}
					}
				}
				catch( FileSystemIOException ex )
				{
					throw new ZipIOException( this.Handler.MainFile, ex );
				}
				catch( IOException ex )
				{
					throw new ZipIOException( this.Handler.MainFile, ex );
				}
			}

			override protected void OnSpannedCommitMovingWritingFile( FileSystemEventsSession session, ISpannedStorage storage, FilePair pair )
			{
				base.OnSpannedCommitMovingWritingFile( session, storage, pair );
			}

			override protected void OnSpannedCommitMoveWritingFilesCompleted( FileSystemEventsSession session, ISpannedStorage storage, IList<FilePair> matchingFiles )
			{
				base.OnSpannedCommitMoveWritingFilesCompleted( session, storage, matchingFiles );

				try
				{
					// The last matching file is the last part. PkZip and WinZip move it onto the
					// main file name; other schemes make it the main file and rekey the handler
					// table.
					AbstractFile newFile = matchingFiles[matchingFiles.Count - 1].MatchingFile;

					// move the last file
					if( ( this.Handler.SplitNameFormat == SplitNameFormat.PkZip ) || ( this.Handler.SplitNameFormat == SplitNameFormat.WinZip ) )
					{
						if( newFile.IsSameAs( this.Handler.MainFile ) == false )
						{
							newFile.MoveTo( this.Handler.MainFile, true );
							newFile = this.Handler.MainFile;
						}
					}
					else
					{
						// Update handler file pointers.
						ZipHandler.UpdateZipHandlerKey( this.Handler, this.Handler.MainFile, newFile );
						this.Handler.MainFile = newFile;
					}
				}
				catch( FileSystemIOException ex )
				{
					throw new ZipIOException( this.Handler.MainFile, ex );
				}
				catch( IOException ex )
				{
					throw new ZipIOException( this.Handler.MainFile, ex );
				}
			}
		}

		/// <summary>
		/// Exposes the process-wide header writer cache and transient data cache through the
		/// IZipHeaderManager returned by ZipHeaderManager.
		/// </summary>
		private class GlobalZipHeaderManager : IZipHeaderManager
		{
			public ZipHeaderBinaryWriterCache ZipHeaderBinaryWriterCache
			{
				get
				{
					return mg_zipHeaderBinaryWriterCache;
				}
			}

			public TransientDataCache TransientDataCache
			{
				get
				{
					return mg_transientDataCache;
				}
			}
		}
		#endregion  Internal Classes

		#region Fields

		public const int   Rfc2898DeriveBytesManagerResource = 1;

		/// <summary>
		/// Table references handed out through GetZipHandler; the creator holds the first.
		/// </summary>
		private int    m_referenceCount = 1;

		private bool   m_disposed;

		/// <summary>
		/// Static map from zip file to handler, shared by all threads and accessed under its
		/// SyncRoot lock.
		/// </summary>
		static private HybridDictionary mg_zipHandlerTable = new HybridDictionary();
		static private char[] mg_InvalidChars = new char[] {
			'\x0000', '\x0001', '\x0002', '\x0003', '\x0004',
			'\x0005', '\x0006', '\x0007', '\x0008', '\x0009',
			'\x000a', '\x000b', '\x000c', '\x000d', '\x000e',
			'\x000f', '\x0010', '\x0011', '\x0012', '\x0013',
			'\x0014', '\x0015', '\x0016', '\x0017', '\x0018',
			'\x0019', '\x001a', '\x001b', '\x001c', '\x001d',
			'\x001e', '\x001f' };

		private long  m_lastSize;
		/// <summary>
		/// Stays DateTime.MaxValue until OnReadingCentralDirectory records a real time.
		/// </summary>
		private DateTime  m_lastWriteTime = DateTime.MaxValue;
		private Dirtiness m_dirty;
		private EndHeader   m_endHeader;
		/// <summary>
		/// Holds an end header created while the archive has none, such as by setting a comment,
		/// until it is promoted to m_endHeader on modification or write.
		/// </summary>
		private EndHeader   m_cachedEndHeader;

		private string  m_defaultDecryptionPassword = string.Empty;
		private string  m_defaultEncryptionPassword = string.Empty;

		private TextEncoding m_defaultTextEncoding;
		private UnicodeUsagePolicy m_defaultDefaultUnicodeUsagePolicy;

		private EncryptionMethod  m_defaultEncryptionMethod = EncryptionMethod.Compatible;
		private int m_defaultEncryptionStrength = 256;

		private CompressionMethod m_defaultCompressionMethod = CompressionMethod.Deflated;
		private CompressionLevel  m_defaultCompressionLevel = CompressionLevel.Normal;

		private int   m_folderCount;
		private int   m_fileCount;
		private long  m_compressedSizeTotal;
		private long  m_uncompressedSizeTotal;

		private Zip.Sfx.SfxPrefix m_sfxPrefix;
		private SfxPrefixStorageItem m_sfxPrefixStorageItem;

		private ulong m_splitSize; // 0 means no split
		/// <summary>
		/// Set by SplitSize or AllowSpanning changes and cleared by RequiresUpdate and
		/// ResetContents.
		/// </summary>
		private bool m_splitOrSpanChanged;
		private SplitNameFormat m_splitNameFormat;
		/// <summary>
		/// Format of the parts currently on disk, as opposed to m_splitNameFormat, the format
		/// wanted for the next write.
		/// </summary>
		private SplitNameFormat m_activeSplitNameFormat;

		private bool       m_allowSpanning;
		/// <summary>
		/// Stays uint.MaxValue until an end header has been read or the storage has been updated.
		/// </summary>
		private uint       m_previousLastDiskNumber;
		private FolderPersistence m_defaultFolderPersistence;
		static private ExtraHeaderList mg_availableExtraHeaders = new ExtraHeaderList();
		static private ExtraHeaderList mg_defaultExtraHeaders = new ExtraHeaderList();

		private SpanningHeaderStorageItem m_spanningHeaderStorageItem;

		private DisposableResourceManager m_disposableResourceManager;

		private object m_lock;

		private bool m_useLocalMachineOEMCodePageForFilenames;
		private byte m_unknownCharacterFallbackConversion;

		private bool m_useUnsafeCompressionMethodVersions;

		private System.Text.Encoding m_defaultPasswordTextEncoding;

	  	private ZipMultiThreadManager m_multiThreadManager;

		static private ZipHeaderBinaryWriterCache mg_zipHeaderBinaryWriterCache = new ZipHeaderBinaryWriterCache();
		static private TransientDataCache mg_transientDataCache = new TransientDataCache();
		static private IZipHeaderManager mg_zipHeaderManager = new GlobalZipHeaderManager();

		static private IAesAlgorithmManager mg_aesAlgorithmManager;
		static private CompressionCache mg_compressionCache = new CompressionCache();

		static private int mg_numRetries = ZipHandler.DefaultNumRetries;
		static private int mg_retryDelay = ZipHandler.DefaultRetryDelay;

		public const int DefaultNumRetries = 0;
		public const int DefaultRetryDelay = 200;

		private bool m_skipChecksumOnStoredFiles;

		private CentralDirectoryHeaderOrder m_centralDirectoryHeaderOrder;

		private FileSystemOperationOptionStack m_defaultOperationOptionStack = new FileSystemOperationOptionStack();

		#endregion Fields

	}
}
