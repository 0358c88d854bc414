using System;
using System.IO;
using Xceed.FileSystem.IO;
using Xceed.Utils;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Paths;
using Xceed.Utils.Strings;
using Paths = Xceed.Utils.Paths;

namespace Xceed.FileSystem
{
	/// <summary>
	/// Represents a physical file on disk using the <see cref="FileSystem"/> and <see cref="AbstractFile"/>
	/// object model.
	/// </summary>
	public class DiskFile : AbstractFile
	{
		/// <summary>
		/// Constructs a <see cref="DiskFile"/> with the specified path and file name.
		/// </summary>
		/// <param name="fileName">A string that specifies the name of the item represented by this
		/// item as well as the location of the physical file on disk.</param>
		/// <remarks>
		/// <para>
		/// The <paramref name="fileName"/> parameter can specify either an absolute path or a relative
		/// path. An exception will be thrown if the specified file does not exist and a
		/// read related operation is performed.
		/// </para>
		/// </remarks>
		public DiskFile(string fileName)
			: this(FileSystemEvents.Empty, null, fileName)
		{
		}

		/// <summary>
		/// Constructs a <see cref="DiskFile"/> with the specified path and file name.
		/// </summary>
		/// <param name="events">An instance of a class derived from <see cref="FileSystemEvents"/>
		/// that is used to subscribe for the various events that can be raised by this item.
		/// This mechanism is the recommended way for listening to notifications being raised
		/// by an item when an event occurs (ex : <see cref="FileSystemEvents.BeforeCopyTo"/>).</param>
		/// <param name="userData">An instance of an object that is given to each triggered event while
		/// a session is active. This is provided as a courtesy for the user of the item, in order to
		/// identify which are the actual operations that triggered such events.</param>
		/// <param name="fileName">A string that specifies the name of the item represented by this
		/// item as well as the location of the physical file on disk.</param>
		/// <remarks>
		/// <para>
		/// The <paramref name="fileName"/> parameter can specify either an absolute path or a relative
		/// path. An exception will be thrown if the specified file does not exist and a
		/// read related operation is performed.
		/// </para>
		/// </remarks>
		public DiskFile(FileSystemEvents events, object userData, string fileName)
			: this(events, userData, fileName, null)
		{
		}

		/// <summary>
		/// Construction resolves and validates the path, then caches whatever metadata the file
		/// currently has. A null ioHandler falls back to DefaultIOHandler on every access, so
		/// changing that default later also affects this item.
		/// </summary>
		protected internal DiskFile(FileSystemEvents events, object userData, string fileName, IIOHandler ioHandler)
		{
			if (fileName == null)
				throw new ArgumentNullException("fileName");

			m_ioHandler = ioHandler;
			// From here on the local holds the effective handler, never null, while m_ioHandler
			// keeps the null so folders created from this file inherit the same fallback.
			ioHandler = this.IOHandler;

			m_attributes = FileAttributes.Normal;
			m_creationTime = DateTime.MinValue;
			m_lastWriteTime = DateTime.MinValue;
			m_lastAccessTime = DateTime.MinValue;

			// The session is created once, outside the loop, so every retry is reported through
			// the same session and userData.
			FileSystemEventsSession session = events.CreateSession( this, userData );

			IPathDelegate path = ioHandler.Path;
			string filePath = fileName;

			bool retry;
			do
			{
				retry = false;
				fileName = filePath;

				try
				{
					fileName = path.Trim( fileName );

					if( fileName.Length == 0 )
						throw new ArgumentException( "The file name is empty or contains only whitespace.", "fileName" );

					int invalidChar;
					if( (invalidChar = fileName.IndexOfAny( InvalidChars )) != -1 )
					{
						Exception ex = new InvalidCharacterInPathException( fileName, invalidChar, InvalidChars, this );
						ThrowException.ThrowArgumentException( "The file name contains invalid characters.", "fileName", ex );
					}

					// Normalizing to the primary separator before GetFullPath lets later Substring
					// and EndsWith checks rely on a single separator character.
					fileName = fileName.Replace( Paths.Path.AltDirectorySeparatorChar, Paths.Path.DirectorySeparatorChar );

					try
					{
						fileName = path.GetFullPath( fileName );
					}
					catch( Exception ex )
					{
						ThrowException.ThrowArgumentException( "'" + fileName + "': The filename is invalid.", "filename", ex );
					}

					// Set the Fullname before using NewFileInfo since it used for Xceed.FileSystem.Xamarin.iOS.IO.FileInfo instatiation.
					m_fullName = fileName;

					// The only reason to use GetFileName is to get the exception thrown by it instead of the .Name. 
					m_name = path.GetFileName( fileName );

					// A path ending in a separator yields an empty file name, so it names a
					// folder, not a file.
					if( string.IsNullOrEmpty( m_name ) )
						throw new ItemIsFolderException( m_fullName, this );

					try
					{
						IFileInfo info = ioHandler.NewFileInfo( m_fullName  );

						SetFileInfo( info );
					}
					catch( PathTooLongException ex )
					{
						throw new FileSystemIOException( "Unable to set FileInfo for file : " + m_fullName, null, ex );
					}
				}
				catch( Exception ex )
				{
					// The handler may rewrite filePath; the next pass restarts from it, so every
					// step re-runs on the new path. Any exception, including the empty-name and
					// folder checks, is offered to the handler before it escapes.
					retry = ( session.OnPathException( ex, this.GetType(), ref filePath ) == ItemExceptionAction.Retry );
					if( !retry )
						throw;
				}
			}
			while( retry );
		}

		protected internal DiskFile( IFileInfo info, IIOHandler ioHandler )
		{
			if( info == null )
				throw new ArgumentNullException( "info" );

			m_ioHandler = ioHandler;
			// Set the Fullname before using NewFileInfo since it used for Xceed.FileSystem.Xamarin.iOS.IO.FileInfo instatiation.
			m_fullName = info.FullName;
			m_name = info.Name;

			SetFileInfo( info );
		}

		/// <summary>
		/// Gets or sets the default <see cref="FileShare"/> value for a <see cref="DiskFile"/> that will be opened from a call to
		/// <see cref="AbstractFile.OpenRead()"/>, <see cref="AbstractFile.OpenWrite()"/>, <see cref="DiskFile.CopyTo(FileSystemItem, Boolean)"/>,
		/// <see cref="DiskFile.CopyTo(String, Boolean)"/>, <see cref="DiskFile.MoveTo(FileSystemItem, Boolean)"/> and other
		/// related methods when the  <see cref="AbstractFile.OpenRead(FileShare)"/> and <see cref="AbstractFile.OpenWrite(FileShare)"/>
		/// overloaded versions are not called.
		/// </summary>
		/// <returns>
		/// A <see cref="FileShare"/> value that indicate the file share to use.
		/// </returns>
		/// <remarks>
		/// <para>Setting this property to a value will set it the specified value, regardless of whether it is valid or not.
		/// Therefore, ensure that specified value is valid.</para>
		/// <para>To set this property to its default value, set it to <c>System.IO.FileShare.Read</c> in C# or to
		/// <see cref="System.IO.FileShare.Read"/> in Visual Basic.</para>
		/// </remarks>
		public static FileShare DefaultAutomaticReadDiskFileShare
		{
			get
			{
				return mg_defaultReadFileShare ?? FileShare.Read;
			}
			set
			{
				mg_defaultReadFileShare = value;
			}
		}

		/// <summary>
		/// Gets or sets the default <see cref="FileShare"/> value for a <see cref="DiskFile"/> that will be opened from a call to
		/// <see cref="AbstractFile.OpenWrite()"/>, <see cref="DiskFile.CopyTo(FileSystemItem, Boolean)"/>, <see cref="DiskFile.CopyTo(String, Boolean)"/>,
		/// <see cref="DiskFile.MoveTo(FileSystemItem, Boolean)"/> and other
		/// related methods when the  <see cref="AbstractFile.OpenWrite(FileShare)"/> overloads versions are not called.
		/// </summary>
		/// <returns>
		/// A <see cref="FileShare"/> value that indicate the file share to use.
		/// </returns>
		/// <remarks>
		/// <para>Setting this property to a value will set it the specified value, regardless of whether it is valid or not.
		/// Therefore, ensure that specified value is valid.</para>
		/// <para>To set this property to its default value, set it to <c>System.IO.FileShare.None</c> in C# or to
		/// <see cref="System.IO.FileShare.None"/> in Visual Basic.</para>
		/// </remarks>
		public static FileShare DefaultAutomaticWriteDiskFileShare
		{
			get
			{
				return mg_defaultWriteFileShare ?? FileShare.None;
			}
			set
			{
				mg_defaultWriteFileShare = value;
			}
		}

		public static IIOHandler DefaultIOHandler
		{
			get
			{
				return mg_defaultIOHandler ?? DotNetIOHandler.Instance;
			}
			set
			{
				mg_defaultIOHandler = value;
			}
		}

		/// <summary>
		/// Handler for path exceptions on disk items. It only rewrites e.Path and sets Retry;
		/// leaving e.Action untouched lets the sender rethrow. Any failure inside restores the
		/// original path and action, so a broken rewrite never causes a retry.
		/// </summary>
		public static void DefaultDiskItemPathExceptionHandler( object sender, PathExceptionEventArgs e )
		{
			DiskFile file = sender as DiskFile;
			DiskFolder folder = sender as DiskFolder;

			if( ( file != null ) || ( folder != null ) )
			{
				IPathDelegate path = ( file != null ) ? file.Path : folder.Path;

				string originalPath = e.Path;
				ItemExceptionAction originalAction = e.Action;

				try
				{
					string p = e.Path;
					Exception ex = e.Exception;

					if( ex is ArgumentException )
					{
						ex = ex.InnerException;

						// A NotSupportedException wrapped in an ArgumentException is handled by
						// replacing every ':' with '_', keeping the root as it was. For example,
						// with root "C:\", "C:\a:b.txt" becomes "C:\a_b.txt".
						if( ex is NotSupportedException )
						{
							// we want to keep the rooted drive intact
							if( path.IsPathRooted( p ) )
							{
								string r = path.GetPathRoot( p );
								int root = p.IndexOf( r );

								string dot = p.Replace( ':', '_' );
								e.Path = r + dot.Substring( r.Length );
							}
							else
								e.Path = p.Replace( ':', '_' );

							// Retrying after a rewrite that changed nothing would raise the same
							// exception again, and the loop continues only as long as this handler
							// keeps choosing Retry.
							if( e.Path != p )
								e.Action = ItemExceptionAction.Retry;
						}
						else if( ( ex is PathTooLongException ) || ( ex is ArgumentException ) )
						{
							// do nothing here: FileSystemException will be thrown instead
						}
						else
						{
							// An invalid character found by the constructor's InvalidChars check
							// is replaced by '_' in every place it appears, then the path is
							// retried.
							InvalidCharacterInPathException ec = ex as InvalidCharacterInPathException;

							if( ec != null )
							{
								e.Path = p.Replace( ec.InvalidChar, '_' );
								e.Action = ItemExceptionAction.Retry;
							}
						}
					}
				}
				catch
				{
					// An error here will lead to a FileSystemException thrown by the sender.
					e.Action = originalAction;
					e.Path = originalPath;
				}
			}
		}

		protected IIOHandler IOHandler
		{
			get
			{
				return m_ioHandler ?? DiskFile.DefaultIOHandler;
			}
		}

		internal IPathDelegate Path
		{
			get
			{
				return this.IOHandler.Path;
			}
		}

		protected override string DoName
		{
			get
			{
				return m_name;
			}
			set
			{
				// Renaming to the current name does nothing, not even a disk check.
				if( value == this.Name )
					return;

				string directory = string.Empty;
				try
				{
					directory = StringCheck.ReplaceNull( Path.GetDirectoryName( m_fullName ) );

				}
				catch( PathTooLongException ex )
				{
					throw new FileSystemIOException( "The parent's full name is too long for file : " + m_fullName, null, ex );
				}

				if( !directory.EndsWith( Paths.Path.DirectorySeparatorString ) )
					directory += Paths.Path.DirectorySeparatorString;

				// Refresh before Exists so the move decision reflects the disk now, not the state
				// cached at construction.
				m_info.Refresh();

				if( m_info.Exists )
				{
					try
					{
						m_info.MoveTo( directory + value );
					}
					catch( FileNotFoundException )
					{
						// item does not exist anymore
					}
					catch( IOException )
					{
						// Any other IOException from the move is reported as a name clash, even
						// though other IO failures could also cause it.
						throw new ItemAlreadyExistsException( this );
					}
				}

				// The in-memory name changes even when the file is not on disk, so renaming an
				// item that does not exist yet just picks the path it will be created at.
				m_fullName = directory + value;
				m_name = value;

				try
				{
					SetFileInfo( this.IOHandler.NewFileInfo( m_fullName ) );
				}
				catch( PathTooLongException ex )
				{
					throw new FileSystemIOException( "Unable to set FileInfo for file : " + this.FullName, null, ex );
				}
			}
		}

		protected override string DoFullName
		{
			get
			{
				return m_fullName;
			}
		}

		protected override FileAttributes DoAttributes
		{
			get
			{
				// Attributes and the timestamp getters below load lazily. If the file is missing,
				// or disappears between the Exists check and the read, the getter returns the
				// cached value (initially Normal or DateTime.MinValue) and keeps the flag false,
				// so the next call checks the disk again.
				if( !m_knowsAttributes )
				{
					m_info.Refresh();

					if( m_info.Exists )
					{
						try
						{
							m_attributes = m_info.Attributes;
							m_knowsAttributes = true;
						}
						catch( FileNotFoundException )
						{
						}
					}
				}

				return m_attributes;
			}
			set
			{
				m_info.Refresh();

				if( m_info.Exists )
				{
					try
					{
						m_info.Attributes = value;
					}
					catch( FileNotFoundException )
					{
						// item does not exist anymore
					}
				}

				// The setters always update the cache, even when no file exists, so DoCreate can
				// apply these values once the file is created.
				m_attributes = value;
				m_knowsAttributes = true;
			}
		}

		protected override DateTime DoCreationDateTime
		{
			get
			{
				if( !m_knowsCreationTime )
				{
					m_info.Refresh();

					if( m_info.Exists )
					{
						try
						{
							m_creationTime = m_info.CreationTime;
							m_knowsCreationTime = true;
						}
						catch( FileNotFoundException )
						{
						}
					}
				}

				return m_creationTime;
			}
			set
			{
				m_info.Refresh();

				if( m_info.Exists )
				{
					try
					{
						m_info.CreationTime = value;
					}
					catch( FileNotFoundException )
					{
						// item does not exist anymore
					}
				}

				m_creationTime = value;
				m_knowsCreationTime = true;
			}
		}

		protected override DateTime DoLastWriteDateTime
		{
			get
			{
				if( !m_knowsLastWriteTime )
				{
					m_info.Refresh();

					if( m_info.Exists )
					{
						try
						{
							m_lastWriteTime = m_info.LastWriteTime;
							m_knowsLastWriteTime = true;
						}
						catch( FileNotFoundException )
						{
						}
					}
				}

				return m_lastWriteTime;
			}
			set
			{
				m_info.Refresh();

				if( m_info.Exists )
				{
					try
					{
						m_info.LastWriteTime = value;
					}
					catch( FileNotFoundException )
					{
						// item does not exist anymore
					}
				}

				m_lastWriteTime = value;
				m_knowsLastWriteTime = true;
			}
		}

		protected override DateTime DoLastAccessDateTime
		{
			get
			{
				if( !m_knowsLastAccessTime )
				{
					m_info.Refresh();

					if( m_info.Exists )
					{
						try
						{
							m_lastAccessTime = m_info.LastAccessTime;
							m_knowsLastAccessTime = true;
						}
						catch( FileNotFoundException )
						{
						}
					}
				}

				return m_lastAccessTime;
			}
			set
			{
				m_info.Refresh();

				if( m_info.Exists )
				{
					try
					{
						m_info.LastAccessTime = value;
					}
					catch( FileNotFoundException )
					{
						// item does not exist anymore
					}
				}

				m_lastAccessTime = value;
				m_knowsLastAccessTime = true;
			}
		}

		protected override AbstractFolder DoParentFolder
		{
			get
			{
				return this.CreateFolderInstance( m_info.Directory );
			}
		}

		protected override AbstractFolder DoRootFolder
		{
			get
			{
				return this.CreateFolderInstance( m_info.Directory.Root );
			}
		}

		protected override bool DoExists
		{
			get
			{
				return m_info.Exists;
			}
		}

		protected override long DoSize
		{
			get
			{
				// Unlike the other getters, Size has no fallback for a missing file; it throws.
				if( !m_knowsSize )
				{
					m_info.Refresh();

					if( m_info.Exists == false )
						throw new ItemDoesNotExistException( this );

					try
					{
						m_size = m_info.Length;
						m_knowsSize = true;
					}
					catch( FileNotFoundException ex )
					{
						throw new ItemDoesNotExistException( this, ex );
					}
				}

				return m_size;
			}
		}

		protected override IBatchUpdateable BatchUpdateable
		{
			get
			{
				return null;
			}
		}

    public ReparsePointTags ReparsePointTags
    {
      get
      {
        return m_info.ReparsePointTags;
      }
    }

    public bool IsReparseTagNameSurrogate()
    {
      return ( this.ReparsePointTags & Xceed.FileSystem.ReparsePointTags.ReparseTagNameSurrogate ) != 0;
    }

		/// <summary>
		/// This only clears the known flags. Values are reloaded lazily by each getter, not here.
		/// </summary>
		protected override void DoRefresh( FileSystemEventsSession session )
		{
			m_knowsAttributes = false;
			m_knowsCreationTime = false;
			m_knowsLastWriteTime = false;
			m_knowsLastAccessTime = false;
			m_knowsSize = false;
		}

		protected internal override void DoDelete( FileSystemEventsSession session )
		{
			m_info.Refresh();

			if( m_info.Exists == false )
				throw new ItemDoesNotExistException( this );

			if( ( m_info.Attributes & FileAttributes.ReadOnly ) == FileAttributes.ReadOnly )
				throw new ItemIsReadOnlyException( this );

			try
			{
				m_info.Delete();
			}
			catch( Exception ex )
			{
				throw new FileSystemException( "The file could not be deleted because it is currently in use.", this, ex );
			}

			// After a delete, times and attributes are marked as known with "absent" values so no
			// disk lookup happens. Size stays unknown, so reading it checks the disk and throws
			// ItemDoesNotExistException.
			m_creationTime = DateTime.MinValue;
			m_knowsCreationTime = true;

			m_lastAccessTime = DateTime.MinValue;
			m_knowsLastAccessTime = true;

			m_lastWriteTime = DateTime.MinValue;
			m_knowsLastWriteTime = true;

			m_attributes = FileAttributes.Normal;
			m_knowsAttributes = true;

			m_size = 0;
			m_knowsSize = false;
		}

		protected override Stream DoOpenRead( FileSystemEventsSession session, FileShare share, FileOptions fileOptions)
		{
			m_info.Refresh();

			if( m_info.Exists == false )
				throw new ItemDoesNotExistException( this );

			const int defaultBufferSize = 64 * 1024; // 64 KB
			try
			{
				return m_info.Open(
						FileMode.Open,
						FileAccess.Read,
						share,
						defaultBufferSize,
            fileOptions);
			}
			catch( IOException ex )
			{
				throw new FileSystemIOException( "The file item could not be opened for reading.", this, ex );
			}
		}

		protected override Stream DoOpenWrite( FileSystemEventsSession session, bool overwrite, FileShare share, FileOptions fileOptions )
		{
			m_info.Refresh();

			if( m_info.Exists == false )
				throw new ItemDoesNotExistException( this );

			// Read-only files are refused up front so the caller gets ItemIsReadOnlyException
			// instead of a platform IO error.
			if( ( m_info.Attributes & FileAttributes.ReadOnly ) == FileAttributes.ReadOnly )
				throw new ItemIsReadOnlyException( this );

			const int defaultBufferSize = 64 * 1024; // 64 KB
			try
			{
				// Writing changes the length, so the cached size is dropped before the stream is
				// handed out.
				m_knowsSize = false;

				Stream stream;

				if( overwrite )
				{
					stream = m_info.Open(
						FileMode.Create,
						FileAccess.Write,
						share,
						defaultBufferSize,
						fileOptions );
				}
				else
				{
				   //try to open the existing file for writing
					FileStream appendStream = m_info.Open( FileMode.Open, FileAccess.Write, share, defaultBufferSize, fileOptions );
					// If seeking to the end fails, the first stream is closed before reopening in
					// Append mode, so two handles are never open on the file at once. The fallback
					// uses the platform's default buffer size and no FileOptions.
					try
					{
						// Set position at end of file.
						appendStream.Seek( 0, SeekOrigin.End );
						stream = appendStream;
					}
					catch
					{
						appendStream.Close();

						//try to open for append
						stream = m_info.Open( FileMode.Append, FileAccess.Write, share );
					}
				}

				return stream;
			}
			catch( IOException ex )
			{
				throw new FileSystemIOException( "The file item could not be opened for writing.", this, ex );
			}
		}

		protected internal override void DoCreate( FileSystemEventsSession session )
		{
			m_info.Refresh();

			if( m_info.Exists )
				throw new ItemAlreadyExistsException( this );

			bool hasBeenCreated = false;
			try
			{
				m_info.Create().Close();
				hasBeenCreated = true;

				// Times stored before the file existed are applied now. DateTime.MinValue means
				// "never set" and is skipped.
				if( m_creationTime != DateTime.MinValue )
				{
					m_info.CreationTime = m_creationTime;
					m_knowsCreationTime = true;
				}

				if( m_lastWriteTime != DateTime.MinValue )
				{
					m_info.LastWriteTime = m_lastWriteTime;
					m_knowsLastWriteTime = true;
				}

				if( m_lastAccessTime != DateTime.MinValue )
				{
					m_info.LastAccessTime = m_lastAccessTime;
					m_knowsLastAccessTime = true;
				}

				try
				{
					m_info.Attributes = m_attributes;
					m_knowsAttributes = true;
				}
				// We ignore the case where FileAttributes.Offline is set 
				// to an underlying items's Attributes. We make it that way
				// to allow copy to work, at the expannce of not beibg able
				// to handle this specific file attribute.
				catch( ArgumentException )
				{
					// The creation still succeeds when attributes cannot be applied. The flag is
					// cleared so the next read takes the actual attributes from disk.
					m_knowsAttributes = false;
				}

				m_size = 0;
				m_knowsSize = true;
			}
			catch( Exception ex )
			{
				// If any step after the physical create fails, the new file is deleted, so a
				// failed DoCreate never leaves a half-initialized file behind. Errors during that
				// cleanup are swallowed so the original cause is the one reported.
				try
				{
					if( hasBeenCreated )
						m_info.Delete();
				}
				catch
				{
				}

				throw new FileSystemException( "The physical file represented by the item could not be created.", this, ex );
			}
		}

		protected override Stream DoCreateWrite( FileSystemEventsSession session, FileShare share, FileOptions fileOptions )
		{
			m_info.Refresh();

			if( m_info.Exists )
				throw new ItemAlreadyExistsException( this );

			const int defaultBufferSize = 64 * 1024; // 64 KB
			try
			{
				m_knowsSize = false;

				return m_info.Open( FileMode.Create, FileAccess.Write, share, defaultBufferSize, fileOptions );
			}
			catch( IOException ex )
			{
				throw new FileSystemIOException( "The file item could not be created and opened for writing.", this, ex );
			}
		}

		public override bool IsSameAs( FileSystemItem target )
		{
			if( target == null )
				return false;

			// Two items match only when both are DiskFile and their full paths are equal with
			// ordinal, case-sensitive comparison.
			return ( target is DiskFile ) && ( m_fullName == target.FullName );
		}

		protected override bool IsPathRooted( string path )
		{
			path = path.Replace( Paths.Path.AltDirectorySeparatorChar, Paths.Path.DirectorySeparatorChar );

			// A path starting with a separator counts as not rooted here, unlike GetPathRoot, so
			// it is resolved relative to something else.
			if( path.StartsWith( Paths.Path.DirectorySeparatorString ) )
				return false;

			try
			{
				return StringCheck.ReplaceNull( Path.GetPathRoot( path ) ).Length != 0;
			}
			catch( PathTooLongException ex )
			{
				throw new FileSystemIOException( "The root path is too long for path : " + path, null, ex );
			}
		}

		protected override void DoMoveTo( FileSystemEventsSession session, FileSystemItem destination, bool replaceExistingFiles )
		{
			bool done = false;

			string fullName = null;
			if( destination is DiskFile )
				fullName = ((DiskFile)destination).FullName;

			// The fast path is a native move, used only when the target is a DiskFile on the same
			// root that does not exist yet. Any failure there falls back to the base
			// implementation, which performs the move without this fast path.
			if( ( fullName != null ) && RootFolder.IsSameAs( destination.RootFolder ) && ( destination.Exists == false ) )
			{
				// no overwrite - just move the file
				if( destination.ParentFolder.Exists == false )
				{
					// Creating the parent folder is marked as a sub-operation so its events are
					// nested inside this move.
					session.Events.BeginSubOperation();
					try
					{
						destination.ParentFolder.Create();
					}
					finally
					{
						session.Events.EndSubOperation();
					}
				}

				try
				{
					session.OnBytesProcessed( 0 );
					m_info.MoveTo( fullName );
					done = true;
					// Size is read after the move; the path has changed, but the cached size set
					// earlier is reused when known.
					session.OnBytesProcessed( this.Size );
				}
				catch
				{
				}
			}

			if( done == false )
				base.DoMoveTo( session, destination, replaceExistingFiles );
		}

		protected override FileShare GetAutomaticReadFileShare()
		{
			return DefaultAutomaticReadDiskFileShare;
		}

		protected virtual DiskFolder CreateFolderInstance( FileSystemEvents events, object userData, string folderName )
		{
			return new DiskFolder( events, userData, folderName, m_ioHandler );
		}

		protected virtual DiskFolder CreateFolderInstance( IDirectoryInfo directoryInfo )
		{
			return new DiskFolder( directoryInfo, m_ioHandler );
		}

		protected override FileShare GetAutomaticWriteFileShare()
		{
			return DefaultAutomaticWriteDiskFileShare;
		}

		#region Metadata methods

		protected override void DoGetMetadata( FileSystemEventsSession session,
																					 FileSystemItem targetItem,
																					 ref DateTime? creationDateTime, ref DateTime? lastWriteDateTime, ref DateTime? lastAccessDateTime,
																					 ref FileAttributes? attributes,
																					 ref object extraMetadata )
		{
			DateTime invalidDateTime = DateTime.MinValue;

			// check the item exists when we don't know all metadata at construction
			if( ( !m_knowsCreationTime ) || ( !m_knowsLastWriteTime ) || ( !m_knowsLastAccessTime ) || ( !m_knowsAttributes ) )
			{
				bool found = false;

				m_info.Refresh();
				if( found = m_info.Exists )
				{
					try
					{
						m_creationTime = m_info.CreationTime;
						m_lastWriteTime = m_info.LastWriteTime;
						m_lastAccessTime = m_info.LastAccessTime;
						m_attributes = m_info.Attributes;

						m_knowsCreationTime = true;
						m_knowsLastWriteTime = true;
						m_knowsLastAccessTime = true;
						m_knowsAttributes = true;
					}
					catch( FileNotFoundException )
					{
						found = false;
					}
				}

				if( !found )
				{
					m_creationTime = invalidDateTime;
					m_lastWriteTime = invalidDateTime;
					m_lastAccessTime = invalidDateTime;
					m_attributes = FileAttributes.Normal;

					m_knowsCreationTime = false;
					m_knowsLastWriteTime = false;
					m_knowsLastAccessTime = false;
					m_knowsAttributes = false;
				}
			}

			if( m_knowsCreationTime )
				creationDateTime = m_creationTime;
			else
				creationDateTime = null;

			if( m_knowsLastWriteTime )
				lastWriteDateTime = m_lastWriteTime;
			else
				lastWriteDateTime = null;

			if( m_knowsLastAccessTime )
				lastAccessDateTime = m_lastAccessTime;
			else
				lastAccessDateTime = null;

			if( m_knowsAttributes )
				attributes = m_attributes;
			else
				attributes = null;
		}

		protected override void DoSetMetadata( FileSystemEventsSession session,
																					 FileSystemItem sourceItem,
																					 DateTime? creationDateTime, DateTime? lastWriteDateTime, DateTime? lastAccessDateTime,
																					 FileAttributes? attributes,
																					 object extraMetadata )
		{
			DateTime invalidDateTime = DateTime.MinValue;

			// DateTime.MinValue is treated as "no value" and turned into null, so it is never
			// written to disk or to the cache.
			if( ( creationDateTime.HasValue ) && ( creationDateTime.Equals( invalidDateTime ) ) )
				creationDateTime = null;

			if( ( lastWriteDateTime.HasValue ) && ( lastWriteDateTime.Equals( invalidDateTime ) ) )
				lastWriteDateTime = null;

			if( ( lastAccessDateTime.HasValue ) && ( lastAccessDateTime.Equals( invalidDateTime ) ) )
				lastAccessDateTime = null;

			// This reads Exists without a Refresh, so it may be stale; the cache below is updated
			// whether or not the disk write happened.
			if( m_info.Exists )
			{
				try
				{
					if( creationDateTime.HasValue )
						m_info.CreationTime = creationDateTime.Value;
					if( lastWriteDateTime.HasValue )
						m_info.LastWriteTime = lastWriteDateTime.Value;
					if( lastAccessDateTime.HasValue )
						m_info.LastAccessTime = lastAccessDateTime.Value;
					if( attributes.HasValue )
						m_info.Attributes = attributes.Value;
				}
				catch( FileNotFoundException )
				{
					// item does not exist anymore
				}
			}

			if( creationDateTime.HasValue )
			{
				m_creationTime = creationDateTime.Value;
				m_knowsCreationTime = true;
			}

			if( lastWriteDateTime.HasValue )
			{
				m_lastWriteTime = lastWriteDateTime.Value;
				m_knowsLastWriteTime = true;
			}

			if( lastAccessDateTime.HasValue )
			{
				m_lastAccessTime = lastAccessDateTime.Value;
				m_knowsLastAccessTime = true;
			}

			if( attributes.HasValue )
			{
				m_attributes = attributes.Value;
				m_knowsAttributes = true;
			}
		}

		#endregion Metadata methods	

		#region Non-public methods

		/// <summary>
		/// Replaces the underlying info and either loads every cached value, including size, when
		/// the file exists, or marks them all unknown so the getters load them later.
		/// </summary>
		private void SetFileInfo( IFileInfo info )
		{
			m_info = info;

			if( m_info.Exists )
			{
				m_attributes = m_info.Attributes;
				m_knowsAttributes = true;

				m_creationTime = m_info.CreationTime;
				m_knowsCreationTime = true;

				m_lastAccessTime = m_info.LastAccessTime;
				m_knowsLastAccessTime = true;

				m_lastWriteTime = m_info.LastWriteTime;
				m_knowsLastWriteTime = true;

				m_size = m_info.Length;
				m_knowsSize = true;
			}
			else
			{
				m_knowsAttributes = false;
				m_knowsCreationTime = false;
				m_knowsLastAccessTime = false;
				m_knowsLastWriteTime = false;
				m_knowsSize = false;
			}
		}

		#endregion Non-public methods

		#region Private data members

		private string m_name;
		private string m_fullName;
		private FileAttributes m_attributes;
		private bool m_knowsAttributes;
		private DateTime m_creationTime;
		private bool m_knowsCreationTime;
		private DateTime m_lastWriteTime;
		private bool m_knowsLastWriteTime;
		private DateTime m_lastAccessTime;
		private bool m_knowsLastAccessTime;
		private long m_size;
		private bool m_knowsSize;

		private IFileInfo m_info;
        private IIOHandler m_ioHandler;
        /// <summary>
        /// A null default means "use the built-in default": FileShare.Read for reading,
        /// FileShare.None for writing.
        /// </summary>
        private static FileShare? mg_defaultReadFileShare = null;
        private static FileShare? mg_defaultWriteFileShare = null;
        private static IIOHandler mg_defaultIOHandler;

        #endregion
    }
}
