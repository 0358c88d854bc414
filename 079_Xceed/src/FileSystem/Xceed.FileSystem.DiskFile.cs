using System;
using System.IO;
using Xceed.FileSystem.IO;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Paths;
using Xceed.Utils.Strings;

namespace Xceed.FileSystem
{
	/// <summary>
	/// This class represents a file on the native operating system's file system.
	/// </summary>
	/// <remarks>Refer to Version class description for a description on how to use versioning information for file formatting purpose.</remarks>
	/// <example>
	/// The following sample demonstrates how to open a text file that exists on the native operating system's file system in Unicode.
	/// <code lang="CS">
	///using System;
	///using System.IO;
	///using System.Text;
	///using Xceed.FileSystem;
	///namespace Xceed.DocGen.Examples
	///{
	///  class Sample
	///  {
	///    public static void Main( string[] args )
	///    {
	///      const string NewLine = "\r\n";
	///      string input =  
	///        "CyberBob,Woodland Hills,California,USA,1968-11-22" + NewLine +
	///        "BillyJoe,Woodland Hills,California,USA,1968-11-23" + NewLine +
	///        "SammyBacon,Calabasas,California,USA,1967-04-13" + NewLine;
	///
	///      // This sample demonstrates how to create a sample text file and then write to it.
	///      string disk = "Disk:" + NewLine + input;
	///      byte[] diskBytes = Encoding.Unicode.GetBytes( disk );
	///      DiskFile diskFile = new DiskFile( @"TextFile.txt" );
	///      using( Stream stream = diskFile.OpenWrite() )
	///      {
	///        stream.Write( diskBytes, 0, diskBytes.Length );
	///        stream.Close();
	///      }
	///
	///      // The following code opens a stream on the file and then reads until the stream is closed.
	///
	///      // This is a disk file so it can be opened for reading
	///      using( Stream diskStream = diskFile.OpenRead() )
	///      {
	///        // Read reads some but not all data. Always call Read in a loop.
	///        byte[] bytes = new byte[ diskFile.Size ];
	///        int totalBytesRead = 0;
	///        int numBytesRead = 1; // So we go into the loop.
	///        while( numBytesRead > 0 )
	///        {
	///          numBytesRead = diskStream.Read( bytes, totalBytesRead, bytes.Length - totalBytesRead );
	///          totalBytesRead += numBytesRead;
	///        }
	///        
	///        // Convert to text and Print
	///        Console.WriteLine( Encoding.Unicode.GetString( bytes ) );
	///      }
	///    }
	///  }
	///}
	/// </code>
	/// <code lang="VB.NET">
	///Imports System
	///Imports System.IO
	///Imports System.Text
	///Imports Xceed.FileSystem
	///
	///Namespace Xceed.DocGen.Examples
	///  Class Sample
	///    Public Shared Sub Main(ByVal args() As String)
	///      Const NewLine As String = Chr(13) + Chr(10)
	///      Dim input As String = _
	///        "CyberBob,Woodland Hills,California,USA,1968-11-22" + NewLine + _
	///        "BillyJoe,Woodland Hills,California,USA,1968-11-23" + NewLine + _
	///        "SammyBacon,Calabasas,California,USA,1967-04-13" + NewLine
	///
	///      ' This sample demonstrates how to create a sample text file and then write to it.
	///      Dim disk As String = "Disk:" + NewLine + input
	///      Dim diskBytes() As Byte = Encoding.Unicode.GetBytes(disk)
	///      Dim diskFile As New DiskFile("TextFile.txt")
	///      Dim stream As Stream = diskFile.OpenWrite()
	///      Using (stream)
	///        stream.Write(diskBytes, 0, diskBytes.Length)
	///        stream.Close()
	///      End Using
	///
	///      ' The following code opens a stream on the file and then reads until the stream is closed.
	///
	///      ' This is a disk file so it can be opened for reading
	///      Dim diskStream As Stream = diskFile.OpenRead()
	///      Using (diskStream)
	///        ' Read reads some but not all data. Always call Read in a loop.
	///        Dim bytes(diskFile.Size - 1) As Byte
	///        Dim totalBytesRead As Integer = 0
	///        Dim numBytesRead As Integer = 1
	///        While numBytesRead > 0
	///          numBytesRead = diskStream.Read(bytes, totalBytesRead, bytes.Length - totalBytesRead)
	///          totalBytesRead += numBytesRead
	///        End While
	///
	///        ' Convert to text and Print
	///        System.Console.WriteLine(Encoding.Unicode.GetString(bytes))
	///      End Using
	///    End Sub
	///  End Class
	///End Namespace
	///
	///
	/// </code>
	/// </example>
	public class DiskFile : AbstractFile
	{
		private string m_name;
		private string m_fullName;

		private FileAttributes m_attributes;
		private bool m_knowsAttributes;

		private DateTime m_creationTime;
		private bool m_knowsCreationTime;

		private DateTime m_creationTimeUtc;
		private bool m_knowsCreationTimeUtc;

		private DateTime m_lastWriteTime;
		private bool m_knowsLastWriteTime;

		private DateTime m_lastWriteTimeUtc;
		private bool m_knowsLastWriteTimeUtc;

		private DateTime m_lastAccessTime;
		private bool m_knowsLastAccessTime;

		private DateTime m_lastAccessTimeUtc;
		private bool m_knowsLastAccessTimeUtc;

		private long m_size;
		private bool m_knowsSize;

		private IFileInfo m_info;
		private readonly IIOHandler m_ioHandler;

		private static FileShare? mg_defaultReadFileShare;
		private static FileShare? mg_defaultWriteFileShare;

		private static IIOHandler mg_defaultIOHandler;

		/// <summary>
		/// Initializes a new instance of the <see cref="DiskFile"/> class.
		/// </summary>
		/// <param name="fileName">The name of the file, relative or absolute system path (not case-sensitive).</param>
		public DiskFile( string fileName )
			: this( FileSystemEvents.Empty, null, fileName )
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DiskFile"/> class.
		/// </summary>
		/// <param name="events">The events service associated to this file (see remarks).</param>
		/// <param name="userData">User data that is carried inside any event argument.</param>
		/// <param name="fileName">The name of the file, relative or absolute system path (not case-sensitive).</param>
		public DiskFile( FileSystemEvents events, object userData, string fileName )
			: this( events, userData, fileName, null )
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DiskFile"/> class.
		/// </summary>
		/// <param name="events">The events service associated to this file (see remarks).</param>
		/// <param name="userData">User data that is carried inside any event argument.</param>
		/// <param name="fileName">The name of the file, relative or absolute system path (not case-sensitive).</param>
		/// <param name="ioHandler">The <see cref="IIOHandler"/> that will be used to the disk operations.</param>
		protected internal DiskFile( FileSystemEvents events, object userData,
			string fileName, IIOHandler ioHandler )
		{
			// Only null is rejected outside the retry loop. Empty and whitespace names fail inside
			// the loop and go through the path exception handler.
			if( fileName == null )
				throw new ArgumentNullException( "fileName" );

			// The field keeps the handler as given, null included, so IOHandler falls back to
			// DefaultIOHandler on each access. The local variable is switched to the resolved
			// handler so the whole constructor uses one handler.
			m_ioHandler = ioHandler;
			ioHandler = this.IOHandler;

			// MinValue dates mean "nothing to apply". DoCreate only writes a cached date to a new
			// file when it differs from MinValue.
			m_attributes = FileAttributes.Normal;
			m_creationTime = DateTime.MinValue;
			m_lastWriteTime = DateTime.MinValue;
			m_lastAccessTime = DateTime.MinValue;

			// One session serves every retry, so all path exceptions are reported with the same
			// userData.
			FileSystemEventsSession eventsSession = events.CreateSession( this, userData );
			IPathDelegate path = ioHandler.Path; //alias
			// Each pass starts again from currentFileName, so trimming, separator replacement and
			// GetFullPath run on the name the handler corrected, not on the half-processed result
			// of the failed pass.
			var currentFileName = fileName;
			bool retry;
			do
			{
				// Cleared on each pass, so the loop ends on success or rethrows when the handler
				// does not ask for Retry.
				retry = false;
				fileName = currentFileName;
				try
				{
					// Less harsh name checks
					fileName = path.Trim( fileName );
					// Trimming can empty the name, e.g. "   " becomes "", which is rejected here
					// instead of resolving to the current folder.
					if( fileName.Length == 0 )
						throw new ArgumentException( "The file name is empty or contains only whitespace.", "fileName" );

					int invalidCharacterIndex;
					if( ( invalidCharacterIndex = fileName.IndexOfAny( InvalidChars ) ) != -1 )
					{
						Exception exception = new InvalidCharacterInPathException( fileName, invalidCharacterIndex,
						InvalidChars, this );
						// The InvalidCharacterInPathException becomes the inner exception of an
						// ArgumentException. DefaultDiskItemPathExceptionHandler looks for exactly
						// that shape to replace the character and retry.
						ThrowException.ThrowArgumentException( "The file name contains invalid characters.", "fileName",
						exception );
					}
					
					// Alternate separators are normalized before GetFullPath, e.g. "dir/f.txt"
					// becomes "dir\f.txt" when '\' is the primary separator.
					fileName = fileName.Replace( Xceed.Utils.Paths.Path.AltDirectorySeparatorChar, Xceed.Utils.Paths.Path.DirectorySeparatorChar );

					try
					{
						fileName = path.GetFullPath( fileName );
					}
					catch( Exception ex )
					{
						// A GetFullPath failure is also wrapped as an ArgumentException with the
						// cause as its inner exception. A NotSupportedException here is what lets
						// the default handler replace colons and retry.
						ThrowException.ThrowArgumentException( "'" + fileName + "': The filename is invalid.", "filename", ex );
					}

					m_fullName = fileName;
					m_name = path.GetFileName( fileName );

					// A full name that ends in a separator has no file name part and names a
					// folder. Its exception goes through the handler like the others.
					if( string.IsNullOrEmpty( m_name ) )
						throw new ItemIsFolderException( m_fullName, this );

					try
					{
						IFileInfo info = ioHandler.NewFileInfo( m_fullName );
						SetFileInfo( info );
					}
					catch( PathTooLongException ex )
					{
						// This wrapped exception is not an ArgumentException, so the default
						// handler does not retry it.
						throw new FileSystemIOException( "Unable to set FileInfo for file : " + m_fullName, null, ex );
					}
				}
				catch( Exception exception )
				{
					// OnPathException may rewrite currentFileName through its ref argument. Only
					// an explicit Retry runs the loop again with that name. Any other action
					// rethrows the original exception unchanged.
					retry = eventsSession.OnPathException( exception, GetType(), ref currentFileName ) == ItemExceptionAction.Retry;
					if( ! retry )
						throw;
				}
			} while( retry );
		}

		/// <summary>
		/// This constructor skips name validation and path exception events. Name and full name are
		/// taken from info as they are.
		/// </summary>
		protected internal DiskFile( IFileInfo info, IIOHandler ioHandler )
		{
			if( info == null )
				throw new ArgumentNullException( "info" );

			// ioHandler may be null here too, and IOHandler then uses the current default.
			m_ioHandler = ioHandler;
			m_fullName = info.FullName;
			m_name = info.Name;
			SetFileInfo( info );
		}

		/// <summary>
		/// Gets or sets the <see cref="FileShare"/> that automatic read operations will use.
		/// </summary>
		/// <value>A value indicating how automatic read openings on disk files will be opened. <see cref="FileShare.Read"/> is the default.</value>
		/// <remarks>Please refer to the <see cref="DiskFile.OpenRead()"/> method for information on automatic read opening.</remarks>
		/// <seealso cref="DiskFile.OpenRead()"/>
		public static FileShare DefaultAutomaticReadDiskFileShare
		{
			get
			{
				// An unset value means FileShare.Read. The setting is static, so it applies to
				// every DiskFile.
				FileShare? nullable = DiskFile.mg_defaultReadFileShare;
				if (nullable == null)
				{
					return FileShare.Read;
				}
				return nullable.GetValueOrDefault();
			}
			set
			{
				DiskFile.mg_defaultReadFileShare = new FileShare?(value);
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="FileShare"/> that automatic write operations will use.
		/// </summary>
		/// <value>A value indicating how automatic write openings on disk files will be opened. <see cref="FileShare.None"/> is the default.</value>
		/// <remarks>Please refer to the <see cref="DiskFile.OpenWrite()"/> method for information on automatic write opening.</remarks>
		/// <seealso cref="DiskFile.OpenWrite()"/>
		public static FileShare DefaultAutomaticWriteDiskFileShare
		{
			get
			{
				// An unset value means FileShare.None, so automatic writes take exclusive access.
				FileShare? nullable = DiskFile.mg_defaultWriteFileShare;
				if (nullable == null)
				{
					return FileShare.None;
				}
				return nullable.GetValueOrDefault();
			}
			set
			{
				DiskFile.mg_defaultWriteFileShare = new FileShare?(value);
			}
		}

		/// <summary>
		/// Gets or sets the default IO handler that will be used to perform all disk access.
		/// </summary>
		/// <remarks>The default handler is a <see cref="DotNetIOHandler"/> instance.</remarks>
		public static IIOHandler DefaultIOHandler
		{
			get
			{
				// Storing null brings back DotNetIOHandler.Instance as the default.
				return ( mg_defaultIOHandler ?? DotNetIOHandler.Instance );
			}
			set
			{
				mg_defaultIOHandler = value;
			}
		}

		/// <summary>
		/// Default path exception handler for disk items.
		/// </summary>
		/// <param name="sender">The sender of the exception event.</param>
		/// <param name="e">Arguments of the exception event.</param>
		/// <seealso cref="PathExceptionEventArgs"/>
		/// <seealso cref="DiskFolder.PathException"/>
		public static void DefaultDiskItemPathExceptionHandler( object sender, PathExceptionEventArgs e )
		{
			// The sender may be a DiskFile or a DiskFolder. For any other sender nothing is
			// changed.
			DiskFile file = sender as DiskFile;
			DiskFolder folder = sender as DiskFolder;

			if( file != null || folder != null )
			{
				// The item's own path delegate is used, so rooting rules match the ones that built
				// the name.
				var path = ( file != null ? file.Path : folder.Path );

				// The incoming path and action are kept so a failure while building the fix puts e
				// back exactly as the caller left it.
				string originalName = e.Path;
				ItemExceptionAction originalAction = e.Action;

				try
				{
					string fileName = e.Path;
					Exception ex = e.Exception;
					// Only causes wrapped in an ArgumentException are corrected, which matches how
					// the constructor wraps invalid characters and GetFullPath failures. Any other
					// exception leaves e unchanged.
					if( ex is ArgumentException )
					{
						ex = ex.InnerException;

						// Only path problems reported through an ArgumentException
						// are corrected here.
						if( ex is NotSupportedException )
						{
							// Catch this one, so that we can fix the path
							if( path.IsPathRooted( fileName ) )
							{
								// Only colons after the root are replaced, so a drive colon
								// survives. Example: "C:\a:b.txt" with root "C:\" gives tempText
								// "C_\a_b.txt", and the result is "C:\" + "a_b.txt" =
								// "C:\a_b.txt".
								string rootDir = path.GetPathRoot( fileName );

								int pos = fileName.IndexOf( rootDir );
								string tempText = fileName.Replace( ":", "_" );
								e.Path = rootDir + tempText.Substring( rootDir.Length );
							}
							else
							{
								// No reason we should ever get here
								e.Path = fileName.Replace( ":", "_" );
							}

							// if no exception thrown, then we were successful; a rewrite that changed
							// nothing would fail the same way again, so it is not retried
							if( e.Path != fileName )
								e.Action = ItemExceptionAction.Retry;
						}
						else if( !( ex is PathTooLongException ) && !( ex is ArgumentException ) )
						{
							InvalidCharacterInPathException invalidCharException = ex as InvalidCharacterInPathException;
							if( invalidCharException != null )
							{
								// Replace changes every occurrence of the reported character, not
								// just the one at the reported index, e.g. "a|b|c" becomes
								// "a_b_c".
								e.Path = fileName.Replace( invalidCharException.InvalidChar, '_' );
								e.Action = ItemExceptionAction.Retry;
							}
						}
					}
				}
				catch
				{
					// Should not have an exception on the path fix, safe to throw the original one.
					e.Action = originalAction;
					e.Path = originalName;
				}
			}
		}

		/// <summary>
		/// Verifies if this object's <see cref="AbstractFile.CreationDateTimeUtc"/> is supported.
		/// </summary>
		/// <value>A boolean value indicating if Verifies if this object's <see cref="AbstractFile.CreationDateTimeUtc"/> is supported.</value>
		/// <exception cref="FileSystemException">There was an error performing the operation.</exception>
		public bool HasCreationDateTimeUtc
		{
			get
			{
				try
				{
					return this.DoHasCreationDateTimeUtc;
				}
				catch( Exception ex )
				{
					// When PrepareException returns true the original exception is rethrown with
					// its stack. Otherwise the replacement it put in ex is thrown.
					if( FileSystemItem.PrepareException( this, ref ex ) )
						throw;
					else
						throw ex;
				}
			}
		}

		/// <summary>
		/// Gets or sets the item's local creation date and time.
		/// </summary>
		/// <value>A <see cref="DateTime"/> value that indicates when the item was created.</value>
		/// <exception cref="FileSystemException">There was an error performing the operation.</exception>
		/// <exception cref="ItemIsReadOnlyException">The operation is invalid due to the item being read-only.</exception>
		public DateTime CreationDateTimeUtc
		{
			get
			{
				// An unsupported UTC date reads as DateTime.MinValue, but the setter throws for
				// the same case.
				if( !this.HasCreationDateTimeUtc )
				{
					return DateTime.MinValue;
				}

				try
				{
					return this.DoCreationDateTimeUtc;
				}
				catch( Exception ex )
				{
					if( FileSystemItem.PrepareException( this, ref ex ) )
						throw;
					else
						throw ex;
				}
			}

			set
			{
				if( !this.HasCreationDateTimeUtc )
				{
					throw new FileSystemNotSupportedException( "This item does not support a UTC creation date and time.", this );
				}

				// Handle read-only exception.
				if( ( this.Attributes & FileAttributes.ReadOnly ) == FileAttributes.ReadOnly )
					throw new ItemIsReadOnlyException( this );

				// The order is support check, read-only check, then date validation, so a
				// read-only file reports read-only even for an invalid date. Reading Attributes
				// may go to disk when it is not cached.
				EnsureDateIsValid( value );

				try
				{
					// BatchUpdateable always returns null for DiskFile, so no batch object is
					// supplied here.
					using( new AutoBatchUpdate( this.BatchUpdateable ) )
					{
						this.DoCreationDateTimeUtc = value;
					}
				}
				catch( Exception ex ) //should never happen
				{
					if( FileSystemItem.PrepareException( this, ref ex ) )
						throw;
					else
						throw ex;
				}
			}
		}

		/// <summary>
		/// Verifies if this object's <see cref="AbstractFile.LastWriteDateTimeUtc"/> is supported.
		/// </summary>
		/// <value>A boolean value indicating if Verifies if this object's <see cref="AbstractFile.LastWriteDateTimeUtc"/> is supported.</value>
		/// <exception cref="FileSystemException">There was an error performing the operation.</exception>
		public bool HasLastWriteDateTimeUtc
		{
			get
			{
				try
				{
					return this.DoHasLastWriteDateTimeUtc;
				}
				catch( Exception ex )
				{
					if( FileSystemItem.PrepareException( this, ref ex ) )
						throw;
					else
						throw ex;
				}
			}
		}

		/// <summary>
		/// Gets or sets the item's local last write date and time.
		/// </summary>
		/// <value>A <see cref="DateTime"/> value that indicates when the item was last written.</value>
		/// <exception cref="FileSystemException">There was an error performing the operation.</exception>
		/// <exception cref="ItemIsReadOnlyException">The operation is invalid due to the item being read-only.</exception>
		public DateTime LastWriteDateTimeUtc
		{
			get
			{
				// Same rules as CreationDateTimeUtc: MinValue when unsupported on read, exception
				// on write.
				if( !this.HasLastWriteDateTimeUtc )
				{
					return DateTime.MinValue;
				}

				try
				{
					return this.DoLastWriteDateTimeUtc;
				}
				catch( Exception ex )
				{
					if( FileSystemItem.PrepareException( this, ref ex ) )
						throw;
					else
						throw ex;
				}
			}

			set
			{
				if( !this.HasLastWriteDateTimeUtc )
				{
					throw new FileSystemNotSupportedException( "This item does not support a UTC last write date and time.", this );
				}

				// Handle read-only exception.
				if( ( this.Attributes & FileAttributes.ReadOnly ) == FileAttributes.ReadOnly )
					throw new ItemIsReadOnlyException( this );

				EnsureDateIsValid( value );

				try
				{
					using( new AutoBatchUpdate( this.BatchUpdateable ) )
					{
						this.DoLastWriteDateTimeUtc = value;
					}
				}
				catch( Exception ex ) //should never happen
				{
					if( FileSystemItem.PrepareException( this, ref ex ) )
						throw;
					else
						throw ex;
				}
			}
		}

		/// <summary>
		/// Verifies if this object's <see cref="AbstractFile.LastAccessDateTimeUtc"/> is supported.
		/// </summary>
		/// <value>A boolean value indicating if Verifies if this object's <see cref="AbstractFile.LastAccessDateTimeUtc"/> is supported.</value>
		/// <exception cref="FileSystemException">There was an error performing the operation.</exception>
		public bool HasLastAccessDateTimeUtc
		{
			get
			{
				try
				{
					return this.DoHasLastAccessDateTimeUtc;
				}
				catch( Exception ex )
				{
					if( FileSystemItem.PrepareException( this, ref ex ) )
						throw;
					else
						throw ex;
				}
			}
		}

		/// <summary>
		/// Gets or sets the item's local last access date and time.
		/// </summary>
		/// <value>A <see cref="DateTime"/> value that indicates when the item was last accessed.</value>
		/// <exception cref="FileSystemException">There was an error performing the operation.</exception>
		/// <exception cref="ItemIsReadOnlyException">The operation is invalid due to the item being read-only.</exception>
		public DateTime LastAccessDateTimeUtc
		{
			get
			{
				// Same rules as CreationDateTimeUtc: MinValue when unsupported on read, exception
				// on write.
				if( !this.HasLastAccessDateTimeUtc )
				{
					return DateTime.MinValue;
				}

				try
				{
					return this.DoLastAccessDateTimeUtc;
				}
				catch( Exception ex )
				{
					if( FileSystemItem.PrepareException( this, ref ex ) )
						throw;
					else
						throw ex;
				}
			}

			set
			{
				if( !this.HasLastAccessDateTimeUtc )
				{
					throw new FileSystemNotSupportedException( "This item does not support a UTC last access date and time.", this );
				}

				// Handle read-only exception.
				if( ( this.Attributes & FileAttributes.ReadOnly ) == FileAttributes.ReadOnly )
					throw new ItemIsReadOnlyException( this );

				EnsureDateIsValid( value );

				try
				{
					using( new AutoBatchUpdate( this.BatchUpdateable ) )
					{
						this.DoLastAccessDateTimeUtc = value;
					}
				}
				catch( Exception ex ) //should never happen
				{
					if( FileSystemItem.PrepareException( this, ref ex ) )
						throw;
					else
						throw ex;
				}
			}
		}

		protected IIOHandler IOHandler
		{
			get
			{
				// With no handler of its own, an instance follows whatever DefaultIOHandler holds
				// at each call, so changing the static default affects it.
				var testhandler = this.m_ioHandler;
				if( testhandler == null )
				{
					return DiskFile.DefaultIOHandler;
				}
				else
				{
					return testhandler;
				}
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
				return this.m_name;
			}

			set
			{
				// The comparison is ordinal, so a change of case only still goes through the move
				// below.
				if( value == this.Name )
					return;

				string parentFolder = string.Empty;
				try
				{
					parentFolder = StringCheck.ReplaceNull( this.Path.GetDirectoryName( this.m_fullName ) );
				}
				catch( PathTooLongException ex )
				{
					throw new FileSystemIOException( "The parent's full name is too long for file : " + this.m_fullName, null, ex );
				}

				// The separator is added so the new name can be appended directly, e.g. "C:\dir"
				// becomes "C:\dir\" and then "C:\dir\new.txt".
				if( !parentFolder.EndsWith( Xceed.Utils.Paths.Path.DirectorySeparatorString ) )
					parentFolder += Xceed.Utils.Paths.Path.DirectorySeparatorString;

				// Exists is read again after Refresh, so a file created or deleted since the last
				// check is seen.
				this.m_info.Refresh();

				// A file that is not on disk is renamed in memory only.
				if( this.m_info.Exists )
				{
					try
					{
						this.m_info.MoveTo( parentFolder + value );
					}
					catch( FileNotFoundException )
					{
						// .NET's System.IO.File.Exists() sometimes returns true for folders. When
						// renaming, if the file really doesn't exist then we'll get a
						// FileNotFoundException thrown regardless of the fact that
						// DiskFile.Exists() returned true. We need to catch this exception and just
						// continue. This is seen when the path contains a folder with a "*" in the
						// name.
					}
					catch( IOException )
					{
						// Every other IOException from the move is reported as
						// ItemAlreadyExistsException.
						throw new ItemAlreadyExistsException( this );
					}
				}

				// The item points to the new path whether or not a file was moved.
				this.m_fullName = parentFolder + value;
				this.m_name = value;

				try
				{
					// A fresh info object for the new path. SetFileInfo reloads the cached values
					// or marks them unknown.
					this.SetFileInfo( this.IOHandler.NewFileInfo( this.m_fullName ) );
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
				// The value is cached until DoRefresh or a setter. For a missing file the stored
				// value (Normal by default) is returned and stays unknown, so the next read checks
				// the disk again.
				if( !this.m_knowsAttributes )
				{
					this.m_info.Refresh();
					if( this.m_info.Exists )
					{
						try
						{
							this.m_attributes = m_info.Attributes;
							this.m_knowsAttributes = true;
						}
						catch( FileNotFoundException )
						{
						}
					}
				}

				return this.m_attributes;
			}

			set
			{
				// The value is stored even when the file is missing, and DoCreate applies it when
				// the file is created.
				this.m_info.Refresh();

				if( this.m_info.Exists )
				{
					try
					{
						this.m_info.Attributes = value;
					}
					catch( FileNotFoundException )
					{
						// .NET's System.IO.File.Exists() sometimes returns true for folders. See the
						// above comment in DoName.
					}
				}

				this.m_attributes = value;
				this.m_knowsAttributes = true;
			}
		}

		protected override DateTime DoCreationDateTime
		{
			get
			{
				if( !this.m_knowsCreationTime )
				{
					this.m_info.Refresh();
					if( this.m_info.Exists )
					{
						try
						{
							// Local and UTC values are read in one pass, so a later UTC read needs
							// no disk access.
							this.m_creationTime = this.m_info.CreationTime;
							this.m_knowsCreationTime = true;

							this.m_creationTimeUtc = this.m_info.CreationTimeUtc;
							this.m_knowsCreationTimeUtc = true;
						}
						catch( FileNotFoundException )
						{
							// .NET's System.IO.File.Exists() sometimes returns true for folders. See the
							// above comment in DoName.
						}
					}
				}

				return this.m_creationTime;
			}

			set
			{
				this.m_info.Refresh();

				if( this.m_info.Exists )
				{
					try
					{
						// After the local time is written, UTC is read back from disk so both
						// cached forms describe the same moment.
						this.m_info.CreationTime = value;

						this.m_creationTimeUtc = this.m_info.CreationTimeUtc;
						this.m_knowsCreationTimeUtc = true;
					}
					catch( FileNotFoundException )
					{
						// .NET's System.IO.File.Exists() sometimes returns true for folders. See the
						// above comment in DoName.
					}
				}

				// For a missing file this only caches the value. DoCreate writes it once the file
				// exists, unless it is MinValue.
				this.m_creationTime = value;
				this.m_knowsCreationTime = true;
			}
		}

		protected virtual bool DoHasCreationDateTimeUtc
		{
			get
			{
				// UTC support follows the support for the local date.
				return this.DoHasCreationDateTime;
			}
		}

		protected virtual DateTime DoCreationDateTimeUtc
		{
			get
			{
				if( !this.m_knowsCreationTimeUtc )
				{
					this.m_info.Refresh();
					if( this.m_info.Exists )
					{
						try
						{
							this.m_creationTimeUtc = this.m_info.CreationTimeUtc;
							this.m_knowsCreationTimeUtc = true;

							this.m_creationTime = this.m_info.CreationTime;
							this.m_knowsCreationTimeUtc = true;
						}
						catch( FileNotFoundException )
						{
							// .NET's System.IO.File.Exists() sometimes returns true for folders. See the
							// above comment in DoName.
						}
					}
				}

				return this.m_creationTimeUtc;
			}

			set
			{
				this.m_info.Refresh();

				if( this.m_info.Exists )
				{
					try
					{
						// After the UTC time is written, the local time is read back so both
						// cached forms match.
						this.m_info.CreationTimeUtc = value;

						this.m_creationTime = this.m_info.CreationTime;
						this.m_knowsCreationTimeUtc = true;
					}
					catch( FileNotFoundException )
					{
						// .NET's System.IO.File.Exists() sometimes returns true for folders. See the
						// above comment in DoName.
					}
				}

				this.m_creationTimeUtc = value;
				this.m_knowsCreationTimeUtc = true;
			}
		}

		protected override DateTime DoLastWriteDateTime
		{
			get
			{
				if( !this.m_knowsLastWriteTime )
				{
					this.m_info.Refresh();
					if( this.m_info.Exists )
					{
						try
						{
							this.m_lastWriteTime = this.m_info.LastWriteTime;
							this.m_knowsLastWriteTime = true;

							this.m_lastWriteTimeUtc = this.m_info.LastWriteTimeUtc;
							this.m_knowsLastWriteTimeUtc = true;
						}
						catch( FileNotFoundException )
						{
							// .NET's System.IO.File.Exists() sometimes returns true for folders. See the
							// above comment in DoName.
						}
					}
				}
				return this.m_lastWriteTime;
			}

			set
			{
				this.m_info.Refresh();

				if( this.m_info.Exists )
				{
					try
					{
						// After the local time is written, UTC is read back from disk so both
						// cached forms match.
						this.m_info.LastWriteTime = value;

						this.m_lastWriteTimeUtc = this.m_info.LastWriteTimeUtc;
						this.m_knowsLastWriteTimeUtc = true;
					}
					catch( FileNotFoundException )
					{
						// .NET's System.IO.File.Exists() sometimes returns true for folders. See the
						// above comment in DoName.
					}
				}

				this.m_lastWriteTime = value;
				this.m_knowsLastWriteTime = true;
			}
		}

		protected virtual bool DoHasLastWriteDateTimeUtc
		{
			get
			{
				return this.DoHasLastWriteDateTime;
			}
		}

		protected virtual DateTime DoLastWriteDateTimeUtc
		{
			get
			{
				if( !this.m_knowsLastWriteTimeUtc )
				{
					this.m_info.Refresh();
					if( this.m_info.Exists )
					{
						try
						{
							this.m_lastWriteTimeUtc = this.m_info.LastWriteTimeUtc;
							this.m_knowsLastWriteTimeUtc = true;

							this.m_lastWriteTime = this.m_info.LastWriteTime;
							this.m_knowsLastWriteTime = true;
						}
						catch( FileNotFoundException )
						{
							// .NET's System.IO.File.Exists() sometimes returns true for folders. See the
							// above comment in DoName.
						}
					}
				}

				return this.m_lastWriteTimeUtc;
			}

			set
			{
				this.m_info.Refresh();

				if( this.m_info.Exists )
				{
					try
					{
						// After the UTC time is written, the local time is read back so both
						// cached forms match.
						this.m_info.LastWriteTimeUtc = value;

						this.m_lastWriteTime = this.m_info.LastWriteTime;
						this.m_knowsLastWriteTime = true;
					}
					catch( FileNotFoundException )
					{
						// .NET's System.IO.File.Exists() sometimes returns true for folders. See the
						// above comment in DoName.
					}
				}

				this.m_lastWriteTimeUtc = value;
				this.m_knowsLastWriteTimeUtc = true;
			}
		}

		protected override DateTime DoLastAccessDateTime
		{
			get
			{
				if( !this.m_knowsLastAccessTime )
				{
					this.m_info.Refresh();
					if( this.m_info.Exists )
					{
						try
						{
							this.m_lastAccessTime = this.m_info.LastAccessTime;
							this.m_knowsLastAccessTime = true;

							this.m_lastAccessTimeUtc = this.m_info.LastAccessTimeUtc;
							this.m_knowsLastAccessTimeUtc = true;
						}
						catch( FileNotFoundException )
						{
							// .NET's System.IO.File.Exists() sometimes returns true for folders. See the
							// above comment in DoName.
						}
					}
				}

				return this.m_lastAccessTime;
			}

			set
			{
				this.m_info.Refresh();

				if( this.m_info.Exists )
				{
					try
					{
						// After the local time is written, UTC is read back from disk so both
						// cached forms match.
						this.m_info.LastAccessTime = value;

						this.m_lastAccessTimeUtc = this.m_info.LastAccessTimeUtc;
						this.m_knowsLastAccessTimeUtc = true;
					}
					catch( FileNotFoundException )
					{
						// .NET's System.IO.File.Exists() sometimes returns true for folders. See the
						// above comment in DoName.
					}
				}

				this.m_lastAccessTime = value;
				this.m_knowsLastAccessTime = true;
			}
		}

		protected virtual bool DoHasLastAccessDateTimeUtc
		{
			get
			{
				return this.DoHasLastAccessDateTime;
			}
		}

		protected virtual DateTime DoLastAccessDateTimeUtc
		{
			get
			{
				if( !this.m_knowsLastAccessTimeUtc )
				{
					this.m_info.Refresh();
					if( this.m_info.Exists )
					{
						try
						{
							this.m_lastAccessTimeUtc = this.m_info.LastAccessTimeUtc;
							this.m_knowsLastAccessTimeUtc = true;

							this.m_lastAccessTime = this.m_info.LastAccessTime;
							this.m_knowsLastAccessTime = true;
						}
						catch( FileNotFoundException )
						{
							// .NET's System.IO.File.Exists() sometimes returns true for folders. See the
							// above comment in DoName.
						}
					}
				}

				return this.m_lastAccessTimeUtc;
			}

			set
			{
				this.m_info.Refresh();

				if( this.m_info.Exists )
				{
					try
					{
						// After the UTC time is written, the local time is read back so both
						// cached forms match.
						this.m_info.LastAccessTimeUtc = value;

						this.m_lastAccessTime = this.m_info.LastAccessTime;
						this.m_knowsLastAccessTime = true;
					}
					catch( FileNotFoundException )
					{
						// .NET's System.IO.File.Exists() sometimes returns true for folders. See the
						// above comment in DoName.
					}
				}

				this.m_lastAccessTimeUtc = value;
				this.m_knowsLastAccessTimeUtc = true;
			}
		}

		protected override AbstractFolder DoParentFolder
		{
			get
			{
				return CreateFolderInstance( this.m_info.Directory );
			}
		}

		protected override AbstractFolder DoRootFolder
		{
			get
			{
				return CreateFolderInstance( this.m_info.Directory.Root );
			}
		}

		protected override bool DoExists
		{
			get
			{
				// There is no Refresh here, so the result reflects the last refresh of m_info.
				return this.m_info.Exists;
			}
		}

		protected override long DoSize
		{
			get
			{
				if( !this.m_knowsSize )
				{
					this.m_info.Refresh();

					// A missing file throws instead of reporting a size of 0.
					if( !this.m_info.Exists )
						throw new ItemDoesNotExistException( this );

					try
					{
						this.m_size = this.m_info.Length;
						this.m_knowsSize = true;
					}
					catch( FileNotFoundException e )
					{
						//specific case : The file was deleted in between.
						throw new ItemDoesNotExistException( this, e );
					}
				}

				return this.m_size;
			}
		}

		protected override IBatchUpdateable BatchUpdateable
		{
			get
			{
				//Disabled since DiskFile can access multiple files at once.
				return null;
			}
		}

		/// <summary>
		/// Obtains a combination of <see cref="ReparsePointTags"/> values that are valid for this <see cref="DiskFile"/> instance.
		/// </summary>
		/// <value>A combination of <see cref="ReparsePointTags"/> values that are valid for this <see cref="DiskFile"/> instance.</value>
		/// <seealso cref="IsReparseTagNameSurrogate"/>
		/// <seealso cref="ReparsePointTags"/>
		public ReparsePointTags ReparsePointTags
		{
			get
			{
				return this.m_info.ReparsePointTags;
			}
		}

		/// <overloads>Obtains a <see cref="ReparsePointTags"/> value that indicates if this file's reparse point tags contain the specified flags.</overloads>
		/// <summary>
		/// Obtains a <see cref="ReparsePointTags"/> value that indicates if this file's reparse point tags contain the specified flags.
		/// </summary>
		/// <returns><see langword="true"/> if a file surrogate or any other file that behaves like a shortcut, hard link, NT file system
		/// symbolic link, and unix symlink is detected; otherwise, <see langword="false"/></returns>
		/// <seealso cref="ReparsePointTags"/>
		/// <seealso cref="ReparsePointTags"/>
		public bool IsReparseTagNameSurrogate()
		{
			// True whenever the name-surrogate bit is set, whatever other tags are present.
			return ( this.ReparsePointTags & ReparsePointTags.ReparseTagNameSurrogate ) != 0;
		}

		/// <summary>
		/// Refreshes the state of the item to synchronize it with the file system.
		/// </summary>
		protected override void DoRefresh( FileSystemEventsSession session )
		{
			//no reason to refresh anything.
			//We rely on System.IO.FileInfo/DirectoryInfo that does it all for us.
			this.m_knowsAttributes = false;
			// Local and UTC dates, attributes and size are marked unknown.
			this.m_knowsCreationTime = false;
			this.m_knowsLastWriteTime = false;
			this.m_knowsLastAccessTime = false;
			this.m_knowsCreationTimeUtc = false;
			this.m_knowsLastWriteTimeUtc = false;
			this.m_knowsLastAccessTimeUtc = false;
			this.m_knowsSize = false;
		}

		/// <summary>
		/// Deletes the item.
		/// </summary>
		/// <param name="session">An events call session for raising save changes events.</param>
		/// <exception cref="FileSystemException">There was an error performing the operation.</exception>
		/// <exception cref="ItemDoesNotExistException">The operation is invalid due to the file not existing.</exception>
		/// <exception cref="ItemIsReadOnlyException">The operation is invalid due to the file being read-only.</exception>
		protected internal override void DoDelete( FileSystemEventsSession session )
		{
			//delete via System.Fileinfo
			//we could use the shell api for a more advanced deletion method
			this.m_info.Refresh();

			if( !this.m_info.Exists )
			{
				throw new ItemDoesNotExistException( this );
			}

			// The read-only check uses the attributes on disk, not the cache, so a file made
			// read-only elsewhere is refused.
			if( ( this.m_info.Attributes & FileAttributes.ReadOnly ) == FileAttributes.ReadOnly )
			{
				throw new ItemIsReadOnlyException( this );
			}

			try
			{
				this.m_info.Delete();
			}
			catch( Exception e )
			{
				// Any failure from Delete is reported with this message, whatever its cause.
				throw new FileSystemException( "The file could not be deleted because it is currently in use.", this, e );
			}

			// After a delete, MinValue dates and Normal attributes are cached as known, so reads
			// skip the disk and DoCreate does not reapply these dates. Size stays unknown,
			// so the next Size read throws ItemDoesNotExistException.
			this.m_creationTime = DateTime.MinValue;
			this.m_knowsCreationTime = true;
			this.m_creationTimeUtc = DateTime.MinValue;
			this.m_knowsCreationTimeUtc = true;
			this.m_lastAccessTime = DateTime.MinValue;
			this.m_knowsLastAccessTime = true;
			this.m_lastAccessTimeUtc = DateTime.MinValue;
			this.m_knowsLastAccessTimeUtc = true;
			this.m_lastWriteTime = DateTime.MinValue;
			this.m_knowsLastWriteTime = true;
			this.m_lastWriteTimeUtc = DateTime.MinValue;
			this.m_knowsLastWriteTimeUtc = true;
			this.m_attributes = FileAttributes.Normal;
			this.m_knowsAttributes = true;
			this.m_size = 0;
			this.m_knowsSize = false;
		}

		/// <summary>
		/// Initializes a <see cref="Stream"/> object that represents the file's content as a read only view onto the underlying physical data.
		/// </summary>
		/// <overloads>Initializes a <see cref="Stream"/> object that represents the file's content as a read only view onto the underlying physical data.</overloads>
		/// <param name="share"><see cref="FileShare"/> to use on read openings.</param>
		/// <param name="fileOptions"><see cref="FileOptions"/> to use on read openings.</param>
		/// <param name="session">An events call session for raising save changes events.</param>
		/// <returns><see cref="Stream"/> object that represents the file's content as a read only view onto the underlying physical data.</returns>
		/// <exception cref="FileSystemException">There was an error performing the operation.</exception>
		/// <exception cref="ItemDoesNotExistException">The operation is invalid due to the folder not existing.</exception>
		/// <seealso cref="OpenRead()">Opening automatically using the default FileShare value.</seealso>
		/// <seealso cref="OpenRead(FileShare)">Explicit opening using a FileShare value.</seealso>
		/// <include file='XmlDocSnippets.xml' path='XmlDoc/NoteLostDataItemWillCloseAllStreams'/>
		protected override Stream DoOpenRead( FileSystemEventsSession session, FileShare share, FileOptions fileOptions )
		{
			this.m_info.Refresh();

			if( !this.m_info.Exists )
			{
				throw new ItemDoesNotExistException( this );
			}

			//make sure we can continue if we dont have permission to write
			//to the file
			const int defaultBufferSize = 65536;

			try
			{
				// Opening read-only with a 64 KiB (65536-byte) buffer works without write
				// permission.
				return this.m_info.Open( FileMode.Open, FileAccess.Read, share,
				defaultBufferSize, fileOptions );
			}
			catch( IOException e )
			{
				// Only IOException is wrapped. Other exceptions, such as access denial, pass
				// through unchanged.
				throw new FileSystemIOException( "The file item could not be opened for reading.", this, e );
			}
		}

		/// <overloads>Initializes a <see cref="Stream"/> object that represents the file's content as a read-write view onto the underlying physical data.</overloads>
		/// <summary>
		/// Initializes a <see cref="Stream"/> object that represents the file's content as a read-write view onto the underlying physical data.
		/// </summary>
		/// <param name="overwrite">Indicates whether the opening should overwrite data or not.</param>
		/// <param name="share"><see cref="FileShare"/> to use on write openings.</param>
		/// <param name="fileOptions"><see cref="FileOptions"/> to use on write openings.</param>
		/// <param name="session">An events call session for raising save changes events.</param>
		/// <returns><see cref="Stream"/> object that represents the file's content as a read-write view onto the underlying physical data.</returns>
		/// <exception cref="FileSystemException">There was an error performing the operation.</exception>
		/// <exception cref="ItemDoesNotExistException">The operation is invalid due to the folder not existing.</exception>
		/// <exception cref="ItemIsReadOnlyException">The operation is invalid due to the file being read-only.</exception>
		/// <seealso cref="OpenWrite()">Opening automatically using the default FileShare value.</seealso>
		/// <seealso cref="OpenWrite(Boolean, FileShare)">Explicit opening using a FileShare value.</seealso>
		/// <include file='XmlDocSnippets.xml' path='XmlDoc/NoteLostDataItemWillCloseAllStreams'/>
		protected override Stream DoOpenWrite( FileSystemEventsSession session, bool overwrite,
			FileShare share, FileOptions fileOptions )
		{
			// Writing needs an existing file. New files go through DoCreateWrite.
			this.m_info.Refresh();

			if( !this.m_info.Exists )
			{
				throw new ItemDoesNotExistException( this );
			}

			if( ( this.m_info.Attributes & FileAttributes.ReadOnly ) == FileAttributes.ReadOnly )
			{
				throw new ItemIsReadOnlyException( this );
			}

			Stream fileStream;
			const int defaultBufferSize = 65536;

			//make sure we can continue if we dont have permission to write
			//to the file
			try
			{
				// The size cache is cleared before opening because the stream can change the
				// length. The next Size read goes to disk.
				this.m_knowsSize = false;
				if( overwrite )
				{
					// FileMode.Create truncates the existing file to zero length.
					fileStream = this.m_info.Open( FileMode.Create, FileAccess.Write, share,
						defaultBufferSize, fileOptions );
				}
				else
				{
					// Without overwrite, the file is opened in place and positioned at its end, so
					// writes append.
					fileStream = this.m_info.Open( FileMode.Open, FileAccess.Write, share,
						defaultBufferSize, fileOptions );

					try
					{
						fileStream.Seek( 0, SeekOrigin.End );
					}
					catch
					{
						//fix for WinXP : FileMode.Append behaves as FileMode.OpenOrCreate
						fileStream.Close();
						// The reopened stream uses the default buffer size and no fileOptions.
						fileStream = this.m_info.Open( FileMode.Append, FileAccess.Write, share );
					}
				}
			}
			catch( IOException e )
			{
				throw new FileSystemIOException( "The file item could not be opened for writing.", this, e );
			}
			return fileStream;
		}

		/// <summary>
		/// Creates the underlying item.
		/// </summary>
		/// <param name="session">An events call session for raising save changes events.</param>
		/// <exception cref="FileSystemException">There was an error performing the operation.</exception>
		/// <exception cref="ItemAlreadyExistsException">The operation is invalid due to the file already existing.</exception>
		protected internal override void DoCreate( FileSystemEventsSession session )
		{
			this.m_info.Refresh();

			if( this.m_info.Exists )
			{
				throw new ItemAlreadyExistsException( this );
			}

			bool createdFile = false;
			try
			{
				// The stream from Create is closed at once. Only the empty file is needed before
				// the cached values are applied.
				this.m_info.Create().Close();

				createdFile = true;

				// Values stored while the file did not exist are written now. MinValue means never
				// set.
				if( this.m_creationTime != DateTime.MinValue )
				{
					this.m_info.CreationTime = this.m_creationTime;
					this.m_knowsCreationTime = true;
				}

				// UTC values are written after the local ones, so when both are cached for the
				// same date the UTC value is what stays on disk.
				if( this.m_creationTimeUtc != DateTime.MinValue )
				{
					this.m_info.CreationTimeUtc = this.m_creationTimeUtc;
					this.m_knowsCreationTimeUtc = true;
				}

				if( this.m_lastWriteTime != DateTime.MinValue )
				{
					this.m_info.LastWriteTime = this.m_lastWriteTime;
					this.m_knowsLastWriteTime = true;
				}

				if( this.m_lastWriteTimeUtc != DateTime.MinValue )
				{
					this.m_info.LastWriteTimeUtc = this.m_lastWriteTimeUtc;
					this.m_knowsLastWriteTimeUtc = true;
				}

				if( this.m_lastAccessTime != DateTime.MinValue )
				{
					this.m_info.LastAccessTime = this.m_lastAccessTime;
					this.m_knowsLastAccessTime = true;
				}

				if( this.m_lastAccessTimeUtc != DateTime.MinValue )
				{
					this.m_info.LastAccessTimeUtc = this.m_lastAccessTimeUtc;
					this.m_knowsLastAccessTimeUtc = true;
				}

				try
				{
					// An ArgumentException here is ignored and the attributes are marked unknown,
					// so the next read takes them from disk.
					this.m_info.Attributes = this.m_attributes;
					this.m_knowsAttributes = true;
				}
				catch( ArgumentException )
				{
					// FileInfo.set_Attributes has become stricter in .NET 2.0, so we ignore it if
					// it doesn't work.
					this.m_knowsAttributes = false;
				}

				this.m_size = 0;
				this.m_knowsSize = true;
			}
			catch( Exception ex )
			{
				try
				{
					// Only a file this call created is deleted on failure. An existing file was
					// refused above. Cleanup errors are ignored so the original cause is reported.
					if( createdFile )
					{
						m_info.Delete();
					}
				}
				catch
				{
				}

				throw new FileSystemException( "The physical file represented by the item could not be created.", this, ex );
			}
		}

		/// <overloads>Initializes a <see cref="Stream"/> object that represents the file's content as a write only view onto the underlying physical data.</overloads>
		/// <summary>
		/// Initializes a <see cref="Stream"/> object that represents the file's content as a write only view onto the underlying physical data.
		/// </summary>
		/// <param name="share"><see cref="FileShare"/> to use on write openings.</param>
		/// <param name="fileOptions"><see cref="FileOptions"/> to use on write openings.</param>
		/// <param name="session">An events call session for raising save changes events.</param>
		/// <returns><see cref="Stream"/> object that represents the file's content as a write only view onto the underlying physical data.</returns>
		/// <exception cref="FileSystemException">There was an error performing the operation.</exception>
		/// <exception cref="ItemAlreadyExistsException">The operation is invalid due to the folder already existing.</exception>
		/// <seealso cref="CreateWrite()">Creating automatically using the default FileShare value.</seealso>
		/// <seealso cref="CreateWrite(FileShare)">Explicit opening using a FileShare value.</seealso>
		/// <include file='XmlDocSnippets.xml' path='XmlDoc/NoteLostDataItemWillCloseAllStreams'/>
		protected override Stream DoCreateWrite( FileSystemEventsSession session, FileShare share, FileOptions fileOptions )
		{
			this.m_info.Refresh();

			if( this.m_info.Exists )
			{
				throw new ItemAlreadyExistsException( this );
			}

			const int defaultBufferSize = 65536;
			//make sure we can continue if we dont have permission to write
			//to the file
			try
			{
				// CreateNew fails if the file appeared after the Exists check. That IOException is
				// reported as FileSystemIOException.
				this.m_knowsSize = false;
				return this.m_info.Open( FileMode.CreateNew, FileAccess.Write, share,
				defaultBufferSize, fileOptions );
			}
			catch( IOException e )
			{
				throw new FileSystemIOException( "The file item could not be created and opened for writing.", this, e );
			}
		}

		/// <summary>
		/// Determines if this file system item is the same as another file system item by comparing their physical addresses.
		/// </summary>
		/// <param name="target">Another file system item to compare with.</param>
		/// <returns><see langword="true"/> if the file system items are the same physical file or folder; otherwise <see langword="false"/>.</returns>
		/// <remarks>This method is used to compare two file system item instances using their physical address. The <see cref="DiskFile"/> and
		/// <see cref="DiskFile"/> classes uses the file system item's full name as the physical address.</remarks>
		public override bool IsSameAs( FileSystemItem target )
		{
			if( target == null )
				return false;

			// Full names are compared ordinally with case, so names that differ only in case are
			// different items here.
			return target is DiskFile && m_fullName == target.FullName;
		}

		protected override bool IsPathRooted( string path )
		{
			// A name that starts with a separator, such as "\dir\f.txt", is treated as not rooted.
			path = path.Replace( Xceed.Utils.Paths.Path.AltDirectorySeparatorChar, Xceed.Utils.Paths.Path.DirectorySeparatorChar );

			// A path starting with a directory separator is not considered rooted
			if( path.StartsWith( Xceed.Utils.Paths.Path.DirectorySeparatorString ) )
				return false;

			try
			{
				//returns a string that is non-empty for a rooted path
				return StringCheck.ReplaceNull( Path.GetPathRoot( path ) ).Length != 0;
			}
			catch( PathTooLongException ex )
			{
				throw new FileSystemIOException( "The root path is too long for path : " + path, null, ex );
			}
		}

		/// <summary>
		/// Moves the item to a new destination of the same type.
		/// </summary>
		/// <param name="session">An events call session for raising save changes events.</param>
		/// <param name="destination">The destination of the move operation.</param>
		/// <param name="replaceExistingFiles">Indicates if existing files should be replaced.</param>
		/// <exception cref="FileSystemException">There was an error performing the operation.</exception>
		/// <exception cref="ItemDoesNotExistException">The operation is invalid due to the item not existing.</exception>
		/// <exception cref="ItemIsReadOnlyException">The operation is invalid due to the item being read-only.</exception>
		protected override void DoMoveTo( FileSystemEventsSession session,
			FileSystemItem destination, bool replaceExistingFiles )
		{
			bool doneMove = false;

			string destinationFullName = null;

			if( destination is DiskFile )
				destinationFullName = ( ( DiskFile )destination ).FullName;

			// The direct move is tried only for a DiskFile destination on the same root. Every
			// other case goes to base.DoMoveTo.
			if( destinationFullName != null
				&& this.RootFolder.IsSameAs( destination.RootFolder ) )
			{
				// The direct move is used only when the destination does not exist. Replacing an
				// existing file is left to base.DoMoveTo.
				if( !destination.Exists )
				{
					if( !destination.ParentFolder.Exists )
					{
						// Creating the parent folder is marked as a sub-operation of the move.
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
						// Progress goes from 0 to the full size, taken after the move.
						session.OnBytesProcessed( 0 );
						this.m_info.MoveTo( destinationFullName );
						doneMove = true;
						session.OnBytesProcessed( this.Size );
					}
					catch
					{
					}
				}
			}

			if( !doneMove )
			{
				base.DoMoveTo( session, destination, replaceExistingFiles );
			}
		}

		protected override FileShare GetAutomaticReadFileShare()
		{
			return DiskFile.DefaultAutomaticReadDiskFileShare;
		}

		protected virtual DiskFolder CreateFolderInstance( FileSystemEvents events,
			object userData, string folderName )
		{
			// The folder receives this file's handler field as given, null included.
			return new DiskFolder( events, userData, folderName, m_ioHandler );
		}

		protected virtual DiskFolder CreateFolderInstance( IDirectoryInfo directoryInfo )
		{
			return new DiskFolder( directoryInfo, m_ioHandler );
		}

		protected override FileShare GetAutomaticWriteFileShare()
		{
			return DiskFile.DefaultAutomaticWriteDiskFileShare;
		}

		protected override void DoGetMetadata( FileSystemItem targetItem,
			ref DateTime? creationDateTime, ref DateTime? lastWriteDateTime, ref DateTime? lastAccessDateTime,
			ref FileAttributes? attributes, ref Object extraMetadata )
		{
			DateTime infinitePastDate = DateTime.MinValue;

			// Disk is read only when one of the four values is unknown, and then all four are read
			// together.
			if( !this.m_knowsCreationTime || !this.m_knowsLastWriteTime || !this.m_knowsLastAccessTime ||
				 !this.m_knowsAttributes )
			{
				bool mustDefaultValues = false;

				this.m_info.Refresh();
				// mustDefaultValues ends true only when the file exists and all four values were
				// read. Otherwise MinValue and Normal are stored and all four are marked unknown.
				if( mustDefaultValues = this.m_info.Exists )
				{
					try
					{
						this.m_creationTime = this.m_info.CreationTime;
						this.m_lastWriteTime = this.m_info.LastWriteTime;
						this.m_lastAccessTime = this.m_info.LastAccessTime;
						this.m_attributes = this.m_info.Attributes;

						this.m_knowsCreationTime = true;
						this.m_knowsLastWriteTime = true;
						this.m_knowsLastAccessTime = true;
						this.m_knowsAttributes = true;
					}
					catch( FileNotFoundException )
					{
						mustDefaultValues = false;
					}
				}

				if( !mustDefaultValues )
				{
					this.m_creationTime = infinitePastDate;
					this.m_lastWriteTime = infinitePastDate;
					this.m_lastAccessTime = infinitePastDate;
					this.m_attributes = FileAttributes.Normal;

					this.m_knowsCreationTime = false;
					this.m_knowsLastWriteTime = false;
					this.m_knowsLastAccessTime = false;
					this.m_knowsAttributes = false;
				}
			}

			// An unknown value is returned as null so the target can keep its own value.
			if( this.m_knowsCreationTime )
			{
				creationDateTime = this.m_creationTime;
			}
			else
			{
				creationDateTime = new DateTime?();
			}

			if( this.m_knowsLastWriteTime )
			{
				lastWriteDateTime = this.m_lastWriteTime;
			}
			else
			{
				lastWriteDateTime = new DateTime?();
			}
			if( this.m_knowsLastAccessTime )
			{
				lastAccessDateTime = this.m_lastAccessTime;
			}
			else
			{
				lastAccessDateTime = new DateTime?();
			}
			if( this.m_knowsAttributes )
			{
				attributes = this.m_attributes;
			}
			else
			{
				attributes = new FileAttributes?();
			}
		}

		protected override void DoSetMetadata( FileSystemEventsSession session, FileSystemItem sourceItem,
			DateTime? creationDateTime, DateTime? lastWriteDateTime, DateTime? lastAccessDateTime,
			FileAttributes? attributes, Object extraMetadata )
		{
			DateTime infinitePastDate = DateTime.MinValue;

			// MinValue counts as "no value", so placeholder dates from the source don't overwrite
			// the target's dates.
			if( creationDateTime.HasValue && creationDateTime.Equals( infinitePastDate ) )
			{
				creationDateTime = null;
			}
			if( lastWriteDateTime.HasValue && lastWriteDateTime.Equals( infinitePastDate ) )
			{
				lastWriteDateTime = null;
			}
			if( lastAccessDateTime.HasValue && lastAccessDateTime.Equals( infinitePastDate ) )
			{
				lastAccessDateTime = null;
			}

			// Exists is read after Refresh, so a file created since the last check is seen. The
			// cache below is updated even when the file is missing.
			this.m_info.Refresh();
			if( this.m_info.Exists )
			{
				try
				{
					if( creationDateTime.HasValue )
					{
						this.m_info.CreationTime = creationDateTime.Value;
					}

					if( lastWriteDateTime.HasValue )
					{
						this.m_info.LastWriteTime = lastWriteDateTime.Value;
					}

					if( lastAccessDateTime.HasValue )
					{
						this.m_info.LastAccessTime = lastAccessDateTime.Value;
					}

					if( attributes.HasValue )
					{
						this.m_info.Attributes = attributes.Value;
					}
				}
				catch( FileNotFoundException )
				{
					// .NET's System.IO.File.Exists() sometimes returns true for folders. See the
					// above comment in DoName.
				}
			}

			if( creationDateTime.HasValue )
			{
				this.m_creationTime = creationDateTime.Value;
				this.m_knowsCreationTime = true;
			}

			if( lastWriteDateTime.HasValue )
			{
				this.m_lastWriteTime = lastWriteDateTime.Value;
				this.m_knowsLastWriteTime = true;
			}

			if( lastAccessDateTime.HasValue )
			{
				this.m_lastAccessTime = lastAccessDateTime.Value;
				this.m_knowsLastAccessTime = true;
			}

			if( attributes.HasValue )
			{
				this.m_attributes = attributes.Value;
				this.m_knowsAttributes = true;
			}
		}

		private void SetFileInfo( IFileInfo info )
		{
			this.m_info = info;

			// Local dates, attributes and size are loaded together. UTC caches are not touched
			// here.
			if( this.m_info.Exists )
			{
				this.m_attributes = m_info.Attributes;
				this.m_knowsAttributes = true;

				this.m_creationTime = m_info.CreationTime;
				this.m_knowsCreationTime = true;

				this.m_lastAccessTime = m_info.LastAccessTime;
				this.m_knowsLastAccessTime = true;

				this.m_lastWriteTime = m_info.LastWriteTime;
				this.m_knowsLastWriteTime = true;

				this.m_size = m_info.Length;
				this.m_knowsSize = true;
			}
			else
			{
				// Only the flags are cleared. Stored values stay, so values set before DoCreate
				// can still be applied.
				this.m_knowsAttributes = false;
				this.m_knowsCreationTime = false;
				this.m_knowsLastAccessTime = false;
				this.m_knowsLastWriteTime = false;
				this.m_knowsSize = false;
			}
		}
	}
}
