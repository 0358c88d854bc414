/*
 * Represents a folder on disk as an AbstractFolder, working through an IIOHandler's path delegate
 * and an IDirectoryInfo rather than calling System.IO directly. The string constructor validates
 * and normalizes the name into two forms: m_fullName ends with a separator and is used for display
 * and concatenation, while m_fullNameForIO has no trailing separator and is used for I/O. It then
 * binds m_info through SetDirectoryInfo. Attributes and six dates are cached behind 'knows' flags.
 * Getters go to disk only while a flag is clear, setters write to disk when the folder exists and
 * always keep the value, and DoCreate later applies values that were set before the folder
 * existed. DoRefresh clears the flags and DoDelete fills them with defaults. DoGetChildItems
 * builds child items through the overridable Create*Instance factories, letting the session's path
 * exception handler retry or skip each failing entry.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Diagnostics.CodeAnalysis;

using Xceed.FileSystem.IO;

using Xceed.Utils.Exceptions;
using Xceed.Utils.Strings;
using Xceed.Utils.Paths;
using System.Security;

namespace Xceed.FileSystem
{
  public class DiskFolder : AbstractFolder
  {
    #region private members - doesn't match the VS.Net Addin Template

    /// <summary>
    /// Last path segment of the folder; the string constructor sets it to an empty string for a
    /// root.
    /// </summary>
    private string m_name;
    private string m_fullName;
    // Do not use m_fullName for IO functions related to DiskFile, since
    // it will cause errors with trailing dots and spaces in the names of
    // files and directories.
    // Use 'm_fullNameForIO' instead for I/O functions.
    private string m_fullNameForIO;
    /// <summary>
    /// Cached attributes; while m_knowsAttributes is false the getter re-reads the disk, and if the
    /// folder is missing it returns whatever is stored here.
    /// </summary>
    private FileAttributes m_attributes;
    private bool m_knowsAttributes;
    /// <summary>
    /// Each date has a local and a UTC cache with its own flag; DateTime.MinValue here means 'not
    /// set', and DoCreate skips such values.
    /// </summary>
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

    #region IDirectoryInfo m_info = null;

    /// <summary>
    /// IDirectoryInfo instantiated with <see cref="IIOHandler.NewDirectoryInfo"/>
    /// </summary>
    private IDirectoryInfo m_info;
    #endregion

    #region private IIOHandler m_ioHandler = null;

    /// <summary>
    /// IIOHandler to use for string-based interactions before defaulting to DiskFile.DefaultIOHandler
    /// </summary>
    private IIOHandler m_ioHandler;

    #endregion private IIOHandler m_ioHandler = null;

    #endregion private members - doesn't match the VS.Net Addin Template

    #region constructors

    #region public DiskFolder(string folderName) constructor

    /// <summary>
    /// Uses no event handling and a null handler, so IOHandler resolves to
    /// DiskFile.DefaultIOHandler.
    /// </summary>
    public DiskFolder( string folderName )
      : this( FileSystemEvents.Empty, null, folderName )
    {
    }

    #endregion public DiskFolder(string folderName) constructor

    #region public DiskFolder( FileSystemEvents events, object userData, string folderName )

    public DiskFolder( FileSystemEvents events, object userData, string folderName )
      : this( events, userData, folderName, null )
    {
    }

    #endregion public DiskFolder( FileSystemEvents events, object userData, string folderName )

    #region DiskFolder( FileSystemEvents events, object userData, string folderName, Xceed.FileSystem.IO.IIOHandler ioHandler ) constructor

    /// <summary>
    /// A null name throws before any event session exists; every later validation failure goes
    /// through the session, so a path exception handler can supply a new name and retry.
    /// </summary>
    protected internal DiskFolder( FileSystemEvents events, object userData, string folderName, Xceed.FileSystem.IO.IIOHandler ioHandler )
    {
      if( folderName == null )
        throw new ArgumentNullException( "folderName" );

      // m_ioHandler keeps the caller's value, possibly null, so children made by the
      // Create*Instance factories inherit the same choice; the local ioHandler is replaced by the
      // resolved handler for use in this constructor.
      m_ioHandler = ioHandler;
      ioHandler = this.IOHandler;

      // Defaults used while the folder does not exist; the MinValue dates tell DoCreate to leave
      // the disk dates alone.
      m_attributes = FileAttributes.Directory | FileAttributes.Normal;
      m_creationTime = DateTime.MinValue;
      m_lastWriteTime = DateTime.MinValue;
      m_lastAccessTime = DateTime.MinValue;

      FileSystemEventsSession sessionForCatch = events.CreateSession( this, userData );

      IPathDelegate path = ioHandler.Path;

      // argumentForCatch holds the name to try on each pass; OnPathException may replace it
      // through ref, and every pass restarts from it rather than from the partly normalized
      // folderName.
      string argumentForCatch = folderName;
      bool retry;
      do
      {
        retry = false;
        folderName = argumentForCatch;
        try
        {
          folderName = path.Trim( folderName );
          // Trimming first means a name made only of whitespace is rejected here.
          if( string.IsNullOrEmpty( folderName ) )
            throw new ArgumentException( "The folder name is empty or contains only whitespace.", "folderName" );

          int pos;
          // pos is the index of the first invalid character, which is passed on in the inner
          // exception.
          if( ( pos = folderName.IndexOfAny( InvalidChars ) ) != -1 )
          {
            Exception innerException = new InvalidCharacterInPathException( folderName, pos, InvalidChars, this );
            ThrowException.ThrowArgumentException( "The folder name contains invalid characters.", "folderName", innerException );
          }

          // Alternate separators become the primary one, so the EndsWith checks below and later
          // concatenations see a single separator form.
          folderName = folderName.Replace( Utils.Paths.Path.AltDirectorySeparatorChar, Utils.Paths.Path.DirectorySeparatorChar );

          try
          {
            m_fullName = path.GetFullPath( folderName );
          }
          catch( Exception ex )
          {
            // this function can throw some exceptions and we want to catch all inner exception
            // also because of the long path, we have to support exceptions even if we are not sure
            ThrowException.ThrowArgumentException( string.Concat( "'", folderName, "': The folder name is invalid." ), "folderName", ex );
          }

          // m_fullName always ends in a separator, e.g. C:\Temp becomes C:\Temp\, which lets
          // DoGetFile and DoGetFolder append a child name directly.
          if( !m_fullName.EndsWith( Utils.Paths.Path.DirectorySeparatorString ) )
          {
            m_fullName += Utils.Paths.Path.DirectorySeparatorString;
          }

          string root = string.Empty;
          try
          {
            // We can't call GetFullName here, because of the % character, for example.
            // GetFullName will try to expand it and throw an exception.
            // Call GetPathRoot instead, which does path validation without expanding.
            root = path.GetPathRoot( m_fullName );
          }
          catch( System.IO.PathTooLongException inner )
          {
            // The max path can be exceeded either in Folder.CurrentDirectory, or in folderName.
            // This is not detected by Path.GetFullName, because the full name itself is not too long.
            // However, when the Windows API is called on m_fullName, a PathTooLongException is thrown
            // An exception is thrown since we can't accept having the FullName too long for most
            // IO operations.
            throw new FileSystemIOException(
              "'" + m_fullName + "': The folder's full name is too long for folder : " + FullName
              , null
              , inner );
          }

          // Make sure the root ends with a '\' for the tests below
          if( !root.EndsWith( Utils.Paths.Path.DirectorySeparatorString ) )
          {
            root += Utils.Paths.Path.DirectorySeparatorString;
          }

          // The root is a prefix of the full path, so equal lengths mean the folder is the root:
          // C:\ gives root C:\, both of length 3, while C:\Temp\ has length 8 and is not the root.
          int rootLength = root.Length;

          if( m_fullName.Length == rootLength )
          {
            // I want GetDirectories and GetFiles return full names exaclty as when you type 'DIR ROOTFOLDER\'
            // where ROOTFOLDER is 'C:' or 'C:\' for example.
            m_fullNameForIO = m_fullName;
            m_name = string.Empty;
            m_isRoot = true;
          }
          else
          {
            // For a non-root folder the I/O name drops the trailing separator and the name is its
            // last segment: C:\Temp\ gives C:\Temp and Temp.
            m_fullNameForIO = m_fullName.TrimEnd( Utils.Paths.Path.DirectorySeparatorChar );
            m_name = StringCheck.ReplaceNull( path.GetFileName( m_fullNameForIO ) );
          }

          try
          {
            // Binding m_info also snapshots the attributes and local dates when the folder already
            // exists.
            SetDirectoryInfo( IOHandler.NewDirectoryInfo( m_fullNameForIO ) );
          }
          catch( System.IO.PathTooLongException inner )
          {
            throw new FileSystemIOException( "Unable to set DirectoryInfo for folder : " + m_fullName, null, inner );
          }
        }
        catch( Exception ex )
        {
          // The handler decides: Retry runs the loop again with its possibly changed
          // argumentForCatch; any other answer rethrows the original exception.
          retry = ( sessionForCatch.OnPathException( ex, this.GetType(), ref argumentForCatch ) == ItemExceptionAction.Retry );
          if( !retry )
            throw;
        }
      } while( retry );
    }

    #endregion DiskFolder( FileSystemEvents events, object userData, string folderName, Xceed.FileSystem.IO.IIOHandler ioHandler ) constructor

    /// <summary>
    /// Builds a folder from an existing IDirectoryInfo, as DoGetChildItems, DoParentFolder and
    /// DoRootFolder do; no validation, event session or retry takes place, and a null Parent marks
    /// the folder as root.
    /// </summary>
    protected internal DiskFolder( IDirectoryInfo info, Xceed.FileSystem.IO.IIOHandler ioHandler )
    {
      if( info == null )
        throw new ArgumentNullException( "info" );

      m_ioHandler = ioHandler;

      m_fullNameForIO = info.FullName;
      // Only the trailing separator is normalized; the I/O form is taken as given.
      if( m_fullNameForIO.EndsWith( Utils.Paths.Path.DirectorySeparatorString ) )
      {
        m_fullName = m_fullNameForIO;
      }
      else
      {
        m_fullName = m_fullNameForIO + Utils.Paths.Path.DirectorySeparatorString;
      }

      // For a root, m_name is not assigned here.
      m_isRoot = ( info.Parent == null );
      if( !m_isRoot )
        m_name = info.Name;

      SetDirectoryInfo( info );
    }

    #endregion constructors

    #region Abstract Function Overriding

    #region public properties overloading

    /// <summary>
    /// Renaming moves the folder on disk when it exists; otherwise only the in-memory names change,
    /// and a later DoCreate uses them.
    /// </summary>
    protected override string DoName
    {
      get
      {
        return m_name;
      }
      set
      {
        // Same name: there is nothing to move and the caches are not reset.
        if( value == Name )
          return;

        string parentFolder = string.Empty;
        try
        {
          // Path here is this class's IPathDelegate property, not System.IO.Path. With
          // m_fullNameForIO C:\Temp\Old the parent is C:\Temp, which becomes C:\Temp\ after the
          // check below.
          parentFolder = StringCheck.ReplaceNull( Path.GetDirectoryName( m_fullNameForIO ) );
        }
        catch( System.IO.PathTooLongException inner )
        {
          throw new FileSystemIOException( "The parent folder full name is too long for folder : " + m_fullNameForIO, null, inner );
        }

        if( !parentFolder.EndsWith( Utils.Paths.Path.DirectorySeparatorString ) )
          parentFolder += Utils.Paths.Path.DirectorySeparatorChar.ToString();

        // Refresh so the existence test reflects the disk now, not the state when m_info was
        // created.
        m_info.Refresh();

        if( m_info.Exists )
        {
          try
          {
            m_info.MoveTo( parentFolder + value );
          }
          catch( System.IO.FileNotFoundException )
          {
            // do not reraise since we want the other properties to be set (to avoid locking)
          }
          catch( System.IO.IOException )
          {
            // Any other IOException from the move is reported as ItemAlreadyExistsException.
            throw new ItemAlreadyExistsException( this );
          }
        }

        // The names are rebuilt from the parent even when the folder was missing: with value New,
        // m_fullName becomes C:\Temp\New\ and m_fullNameForIO becomes C:\Temp\New.
        m_fullName = parentFolder + value + Utils.Paths.Path.DirectorySeparatorChar.ToString();
        m_fullNameForIO = parentFolder + value;
        m_name = value;
        try
        {
          // A new IDirectoryInfo is needed because m_info still points at the old path; this also
          // reloads the cached attributes and local dates when the renamed folder exists.
          SetDirectoryInfo( IOHandler.NewDirectoryInfo( m_fullNameForIO ) );
        }
        catch( System.IO.PathTooLongException inner )
        {
          throw new FileSystemIOException( "Unable to set DirectoryInfo for folder : " + this.FullName, null, inner );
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
        // If the folder is missing the flag stays clear, so the next read tries the disk again;
        // meanwhile the cached value (Directory | Normal by default) is returned.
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
              // do not reraise since attributes are already initialized (readonly is useful)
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
            // do not reraise since attributes are already initialized (readonly is useful)
          }
        }

        // The value is cached even when the folder does not exist, so DoCreate can apply it on
        // creation.
        m_attributes = value;
        m_knowsAttributes = true;
      }
    }

    /// <summary>
    /// This property and the UTC write and access properties below share one pattern: Has* reports
    /// support, the getter returns DateTime.MinValue when a date is unsupported, and the setter
    /// rejects unsupported, read-only or invalid dates before writing.
    /// </summary>
    public bool HasCreationDateTimeUtc
    {
      get
      {
        try
        {
          return DoHasCreationDateTimeUtc;
        }
        catch( Exception ex )
        {
          // PrepareException decides whether the original exception is rethrown as is or the
          // possibly replaced ex is thrown instead.
          if( PrepareException( this, ref ex ) )
            throw;

          throw ex;
        }
      }
    }

    public DateTime CreationDateTimeUtc
    {
      get
      {
        if( !HasCreationDateTimeUtc )
          return DateTime.MinValue;

        try
        {
          return DoCreationDateTimeUtc;
        }
        catch( Exception ex )
        {
          if( PrepareException( this, ref ex ) )
            throw;

          throw ex;
        }
      }
      set
      {
        if( !HasCreationDateTimeUtc )
          throw new FileSystemNotSupportedException( "This item does not support a UTC creation date and time.", this );

        // The read-only test goes through the Attributes property, so it may use the cached
        // attributes rather than a fresh disk read.
        if( ( this.Attributes & FileAttributes.ReadOnly ) == FileAttributes.ReadOnly )
          throw new ItemIsReadOnlyException( this );

        EnsureDateIsValid( value );

        try
        {
          // The write runs inside an AutoBatchUpdate built from BatchUpdateable, which is null for
          // this class.
          using( new AutoBatchUpdate( this.BatchUpdateable ) )
          {
            this.DoCreationDateTimeUtc = value;
          }
        }
        catch( Exception ex )
        {
          if( PrepareException( this, ref ex ) )
            throw;

          throw ex;
        }
      }
    }

    public bool HasLastWriteDateTimeUtc
    {
      get
      {
        try
        {
          return DoHasLastWriteDateTimeUtc;
        }
        catch( Exception ex )
        {
          if( PrepareException( this, ref ex ) )
            throw;

          throw ex;
        }
      }
    }

    public DateTime LastWriteDateTimeUtc
    {
      get
      {
        if( !HasLastWriteDateTimeUtc )
          return DateTime.MinValue;

        try
        {
          return DoLastWriteDateTimeUtc;
        }
        catch( Exception ex )
        {
          if( PrepareException( this, ref ex ) )
            throw;

          throw ex;
        }
      }
      set
      {
        if( !HasLastWriteDateTimeUtc )
          throw new FileSystemNotSupportedException( "This item does not support a UTC last write date and time.", this );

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
        catch( Exception ex )
        {
          if( PrepareException( this, ref ex ) )
            throw;

          throw ex;
        }
      }
    }

    public bool HasLastAccessDateTimeUtc
    {
      get
      {
        try
        {
          return DoHasLastAccessDateTimeUtc;
        }
        catch( Exception ex )
        {
          if( PrepareException( this, ref ex ) )
            throw;

          throw ex;
        }
      }
    }

    public DateTime LastAccessDateTimeUtc
    {
      get
      {
        if( !HasLastAccessDateTimeUtc )
          return DateTime.MinValue;

        try
        {
          return DoLastAccessDateTimeUtc;
        }
        catch( Exception ex )
        {
          if( PrepareException( this, ref ex ) )
            throw;

          throw ex;
        }
      }
      set
      {
        if( !HasLastAccessDateTimeUtc )
          throw new FileSystemNotSupportedException( "This item does not support a UTC last access date and time.", this );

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
        catch( Exception ex )
        {
          if( PrepareException( this, ref ex ) )
            throw;

          throw ex;
        }
      }
    }

    protected override DateTime DoCreationDateTime
    {
      get
      {
        // One disk read fills both the local and the UTC cache, so a later UTC read needs no
        // refresh.
        if( !m_knowsCreationTime )
        {
          m_info.Refresh();

          if( m_info.Exists )
          {
            try
            {
              m_creationTime = m_info.CreationTime;
              m_knowsCreationTime = true;
              m_creationTimeUtc = m_info.CreationTimeUtc;
              m_knowsCreationTimeUtc = true;
            }
            catch( FileNotFoundException )
            {
              // do not reraise since Creation is already initialized (readonly is useful)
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
            // After the local time is written, the UTC value is read back from m_info so both
            // caches describe the same instant.
            m_info.CreationTime = value;
            m_creationTimeUtc = m_info.CreationTimeUtc;
            m_knowsCreationTimeUtc = true;
          }
          catch( FileNotFoundException )
          {
            // do not reraise since attributes are already initialized (readonly is useful)
          }
          catch( System.IO.PathTooLongException inner )
          {
            throw new FileSystemIOException( "The folder's full name is too long for folder : " + this.FullName, null, inner );
          }
          catch( System.IO.IOException inner )
          {
            throw new FileSystemIOException( "The folder's CreationDateTime could not be changed because it is currently in use.", this, inner );
          }
        }

        // Cached even when the folder is missing, so DoCreate can apply it later.
        m_creationTime = value;
        m_knowsCreationTime = true;
      }
    }

#pragma warning disable 628
    /// <summary>
    /// UTC support follows DoHasCreationDateTime.
    /// </summary>
    protected virtual bool DoHasCreationDateTimeUtc
    {
      get
      {
        return this.DoHasCreationDateTime;
      }
    }

    protected virtual DateTime DoCreationDateTimeUtc
    {
      get
      {
        if( !m_knowsCreationTimeUtc )
        {
          m_info.Refresh();

          if( m_info.Exists )
          {
            try
            {
              m_creationTimeUtc = m_info.CreationTimeUtc;
              m_knowsCreationTimeUtc = true;
              m_creationTime = m_info.CreationTime;
              m_knowsCreationTimeUtc = true;
            }
            catch( FileNotFoundException )
            {
              // do not reraise since Creation is already initialized (readonly is useful)
            }
          }
        }
        return m_creationTimeUtc;
      }
      set
      {
        m_info.Refresh();

        if( m_info.Exists )
        {
          try
          {
            // Writing the UTC time reads back the local value for the paired cache.
            m_info.CreationTimeUtc = value;
            m_creationTime = m_info.CreationTime;
            m_knowsCreationTimeUtc = true;
          }
          catch( FileNotFoundException )
          {
            // do not reraise since attributes are already initialized (readonly is useful)
          }
        }

        m_creationTimeUtc = value;
        m_knowsCreationTimeUtc = true;
      }
    }
#pragma warning restore 628

    protected override DateTime DoLastWriteDateTime
    {
      get
      {
        // Same lazy pattern as DoCreationDateTime, applied to the last write date.
        if( !m_knowsLastWriteTime )
        {
          m_info.Refresh();

          if( m_info.Exists )
          {
            try
            {
              m_lastWriteTime = m_info.LastWriteTime;
              m_knowsLastWriteTime = true;
              m_lastWriteTimeUtc = m_info.LastWriteTimeUtc;
              m_knowsLastWriteTimeUtc = true;
            }
            catch( FileNotFoundException )
            {
              // do not reraise since Creation is already initialized (readonly is useful)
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
            m_lastWriteTimeUtc = m_info.LastWriteTimeUtc;
            m_knowsLastWriteTimeUtc = true;
          }
          catch( FileNotFoundException )
          {
            // do not reraise since attributes are already initialized (readonly is useful)
          }
          catch( System.IO.PathTooLongException inner )
          {
            throw new FileSystemIOException( "The folder's full name is too long for folder : " + this.FullName, null, inner );
          }
          catch( System.IO.IOException inner )
          {
            throw new FileSystemIOException( "The folder's LastWriteDateTime could not be changed because it is currently in use.", this, inner );
          }
        }

        m_lastWriteTime = value;
        m_knowsLastWriteTime = true;
      }
    }

#pragma warning disable 628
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
        if( !m_knowsLastWriteTimeUtc )
        {
          m_info.Refresh();

          if( m_info.Exists )
          {
            try
            {
              m_lastWriteTimeUtc = m_info.LastWriteTimeUtc;
              m_knowsLastWriteTimeUtc = true;
              m_lastWriteTime = m_info.LastWriteTime;
              m_knowsLastWriteTime = true;
            }
            catch( FileNotFoundException )
            {
              // do not reraise since Creation is already initialized (readonly is useful)
            }
          }
        }
        return m_lastWriteTimeUtc;
      }
      set
      {
        m_info.Refresh();

        if( m_info.Exists )
        {
          try
          {
            m_info.LastWriteTimeUtc = value;
            m_lastWriteTime = m_info.LastWriteTime;
            m_knowsLastWriteTime = true;
          }
          catch( FileNotFoundException )
          {
            // do not reraise since attributes are already initialized (readonly is useful)
          }
        }

        m_lastWriteTimeUtc = value;
        m_knowsLastWriteTimeUtc = true;
      }
    }
#pragma warning restore 628

    protected override DateTime DoLastAccessDateTime
    {
      get
      {
        // Same lazy pattern, applied to the last access date.
        if( !m_knowsLastAccessTime )
        {
          m_info.Refresh();

          if( m_info.Exists )
          {
            try
            {
              m_lastAccessTime = m_info.LastAccessTime;
              m_knowsLastAccessTime = true;
              m_lastAccessTimeUtc = m_info.LastAccessTimeUtc;
              m_knowsLastAccessTimeUtc = true;
            }
            catch( FileNotFoundException )
            {
              // do not reraise since Access is already initialized (readonly is useful)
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
            m_lastAccessTimeUtc = m_info.LastAccessTimeUtc;
            m_knowsLastAccessTimeUtc = true;
          }
          catch( FileNotFoundException )
          {
            // do not reraise since attributes are already initialized (readonly is useful)
          }
          catch( System.IO.PathTooLongException inner )
          {
            throw new FileSystemIOException( "The folder's full name is too long for folder : " + this.FullName, null, inner );
          }
          catch( System.IO.IOException inner )
          {
            throw new FileSystemIOException( "The folder's LastAccessDateTime could not be changed because it is currently in use.", this, inner );
          }
        }
        m_lastAccessTime = value;
        m_knowsLastAccessTime = true;
      }
    }

#pragma warning disable 628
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
        if( !m_knowsLastAccessTimeUtc )
        {
          m_info.Refresh();

          if( m_info.Exists )
          {
            try
            {
              m_lastAccessTimeUtc = m_info.LastAccessTimeUtc;
              m_knowsLastAccessTimeUtc = true;
              m_lastAccessTime = m_info.LastAccessTime;
              m_knowsLastAccessTime = true;
            }
            catch( FileNotFoundException )
            {
              // do not reraise since Creation is already initialized (readonly is useful)
            }
          }
        }
        return m_lastAccessTimeUtc;
      }
      set
      {
        m_info.Refresh();

        if( m_info.Exists )
        {
          try
          {
            m_info.LastAccessTimeUtc = value;
            m_lastAccessTime = m_info.LastAccessTime;
            m_knowsLastAccessTime = true;
          }
          catch( FileNotFoundException )
          {
            // do not reraise since attributes are already initialized (readonly is useful)
          }
        }

        m_lastAccessTimeUtc = value;
        m_knowsLastAccessTimeUtc = true;
      }
    }
#pragma warning restore 628

    /// <summary>
    /// Wraps m_info.Parent through the factory; the info constructor throws on null, so this needs
    /// a non-null Parent.
    /// </summary>
    protected override AbstractFolder DoParentFolder
    {
      get
      {
        return this.CreateFolderInstance( m_info.Parent );
      }
    }

    protected override AbstractFolder DoRootFolder
    {
      get
      {
        // Builds the root through the factory, so a subclass gets its own folder type.
        return this.CreateFolderInstance( m_info.Root );
      }
    }

    protected override bool DoExists
    {
      get
      {
        // Reads m_info.Exists without calling Refresh first, unlike the other members.
        return m_info.Exists;
      }
    }

    protected override IBatchUpdateable BatchUpdateable
    {
      get
      {
        return null;
      }
    }
    #endregion

    /// <summary>
    /// FileType and FolderType name the item type reported to OnPathException in DoGetChildItems.
    /// </summary>
    protected virtual Type FileType
    {
      get
      {
        return typeof( DiskFile );
      }
    }

    protected virtual Type FolderType
    {
      get
      {
        return typeof( DiskFolder );
      }
    }



    #region protected properties

    #region protected IIOHandler IOHandler

    /// <summary>
    /// Resolves a null IIOHandler value to <see cref="DiskFile.DefaultIOHandler"/>. Use this to access instead of <see cref="m_ioHandler"/>.
    /// </summary>
    protected Xceed.FileSystem.IO.IIOHandler IOHandler
    {
      get
      {
        return m_ioHandler ?? DiskFile.DefaultIOHandler;
      }
    }

    #endregion protected IIOHandler IOHandler

    /// <summary>
    /// Members of this class that write Path resolve to this property rather than to
    /// System.IO.Path.
    /// </summary>
    internal IPathDelegate Path
    {
      get
      {
        return IOHandler.Path;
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
      // A single bit test; other tags set alongside it do not change the result.
      return ( this.ReparsePointTags & ReparsePointTags.ReparseTagNameSurrogate ) != 0;
    }

    #endregion protected properties

    #region Protected functions

    #region FileSystemItem[] DoGetChildItems( FileSystemEventsSession session )

    protected override FileSystemItem[] DoGetChildItems( FileSystemEventsSession session )
    {
      // Listing a missing folder is an error, not an empty result.
      m_info.Refresh();
      if( !m_info.Exists )
        throw new ItemDoesNotExistException( this );

      IDirectoryInfo[] directories = null;
      IFileInfo[] files = null;
      try
      {
        // Will throw an exception when rooted and not Admin
        directories = m_info.GetDirectories();
        files = m_info.GetFiles();
      }
      catch( UnauthorizedAccessException )
      {
        // Access was denied: if the folder vanished in the meantime it is treated as empty; if it
        // still exists, the denial is rethrown.
        m_info.Refresh();
        if( !m_info.Exists )
        {
          directories = new IDirectoryInfo[ 0 ];
          files = new IFileInfo[ 0 ];
        }
        else
          throw;
      }

      int dirLength = directories.Length;

      // Sized for every entry; skipped entries leave unused slots until the resize at the end.
      FileSystemItem[] items = new FileSystemItem[ dirLength + files.Length ];

      int returnedItemsIndex = 0;
      for( int i = 0; i < dirLength; ++i )
      {
        bool retry;

        string fullName = null;
        IDirectoryInfo directory = directories[ i ];

        do
        {
          retry = false;

          try
          {
            // The first attempt uses the listed info; after a failure, the handler's path string
            // is used with the string constructor and no events.
            if( fullName == null )
              items[ returnedItemsIndex ] = CreateFolderInstance( directory );
            else
              items[ returnedItemsIndex ] = CreateFolderInstance( FileSystemEvents.Empty, null, fullName );
          }
          catch( Exception ex )
          {
            if( fullName == null )
            {
              // The fallback path is this folder's full name, which ends in a separator, plus the
              // entry name, e.g. C:\Temp\ + Sub.
              fullName = DoFullName;
              fullName += directory.Name;
            }

            ItemExceptionAction action = session.OnPathException( ex, this.FolderType, ref fullName );

            // Throw rethrows and Retry loops with the possibly changed fullName. Any other answer
            // skips the entry by decrementing the index; the increment after the loop restores it,
            // so the slot is reused. With three folders and the second skipped, the third lands at
            // index 1.
            if( action == ItemExceptionAction.Throw )
              throw;
            else if( ( retry = ( action == ItemExceptionAction.Retry ) ) == false )
              --returnedItemsIndex;
          }
        } while( retry );
        ++returnedItemsIndex;
      }

      // Files follow folders in the result, with the same retry and skip handling.
      for( int i = 0; i < files.Length; ++i )
      {
        bool retry;

        string fullName = null;
        IFileInfo file = files[ i ];

        do
        {
          retry = false;

          try
          {
            if( fullName == null )
              items[ returnedItemsIndex ] = CreateFileInstance( file );
            else
              items[ returnedItemsIndex ] = CreateFileInstance( FileSystemEvents.Empty, null, fullName );
          }
          catch( Exception ex )
          {
            if( fullName == null )
            {
              fullName = DoFullName;
              fullName += file.Name;
            }

            ItemExceptionAction action = session.OnPathException( ex, this.FileType, ref fullName );

            if( action == ItemExceptionAction.Throw )
              throw;
            else if( ( retry = ( action == ItemExceptionAction.Retry ) ) == false )
              --returnedItemsIndex;
          }
        } while( retry );
        ++returnedItemsIndex;
      }

      // Trims the unused tail left by skipped entries.
      System.Array.Resize<FileSystemItem>( ref items, returnedItemsIndex );

      return items;
    }

    #endregion FileSystemItem[] DoGetChildItems( FileSystemEventsSession session )

    #region protected internal override void DoDelete( FileSystemEventsSession session )

    protected internal override void DoDelete( FileSystemEventsSession session )
    {
      // Refreshed so existence and the read-only bit come from the disk, not from the cache.
      m_info.Refresh();

      if( !m_info.Exists )
        throw new ItemDoesNotExistException( this );

      if( ( m_info.Attributes & FileAttributes.ReadOnly ) == FileAttributes.ReadOnly )
      {
        throw new ItemIsReadOnlyException( this );
      }

      try
      {
        // Any failure of the delete itself, whatever its type, is wrapped in a
        // FileSystemException.
        m_info.Delete();
      }
      catch( Exception inner )
      {
        throw new FileSystemException( "The file could not be deleted because it is currently in use.", this, inner );
      }

      // After deletion, the dates and attributes are cached with defaults and marked known,
      // so reading them does not touch the missing folder.
      m_creationTime = DateTime.MinValue;
      m_knowsCreationTime = true;
      m_creationTimeUtc = DateTime.MinValue;
      m_knowsCreationTimeUtc = true;

      m_lastAccessTime = DateTime.MinValue;
      m_knowsLastAccessTime = true;
      m_lastAccessTimeUtc = DateTime.MinValue;
      m_knowsLastAccessTimeUtc = true;

      m_lastWriteTime = DateTime.MinValue;
      m_knowsLastWriteTime = true;
      m_lastWriteTimeUtc = DateTime.MinValue;
      m_knowsLastWriteTimeUtc = true;

      m_attributes = FileAttributes.Directory | FileAttributes.Normal;
      m_knowsAttributes = true;
    }

    #endregion protected internal override void DoDelete( FileSystemEventsSession session )

    #region protected internal override void DoCreate( FileSystemEventsSession session )

    /// <summary>
    /// Creates the folder and then applies every cached date that is not DateTime.MinValue, that
    /// is, those assigned through setters while the folder did not exist.
    /// </summary>
    protected internal override void DoCreate( FileSystemEventsSession session )
    {
      m_info.Refresh();
      if( m_info.Exists )
        throw new ItemAlreadyExistsException( this );

      // Tracks whether the directory now exists, so the failure path removes only what this call
      // made.
      bool directoryCreated = false;
      try
      {
        m_info.Create();
        directoryCreated = true;

        if( m_creationTime != DateTime.MinValue )
        {
          m_info.CreationTime = m_creationTime;
          m_knowsCreationTime = true;
        }

        if( m_creationTimeUtc != DateTime.MinValue )
        {
          m_info.CreationTimeUtc = m_creationTimeUtc;
          m_knowsCreationTimeUtc = true;
        }

        if( m_lastWriteTime != DateTime.MinValue )
        {
          m_info.LastWriteTime = m_lastWriteTime;
          m_knowsLastWriteTime = true;
        }

        if( m_lastWriteTimeUtc != DateTime.MinValue )
        {
          m_info.LastWriteTimeUtc = m_lastWriteTimeUtc;
          m_knowsLastWriteTimeUtc = true;
        }

        if( m_lastAccessTime != DateTime.MinValue )
        {
          m_info.LastAccessTime = m_lastAccessTime;
          m_knowsLastAccessTime = true;
        }

        if( m_lastAccessTimeUtc != DateTime.MinValue )
        {
          m_info.LastAccessTimeUtc = m_lastAccessTimeUtc;
          m_knowsLastAccessTimeUtc = true;
        }

        // Attributes are set after the dates
        try
        {
          // Failing to set the attributes does not fail creation; the flag is cleared so the next
          // read goes to the disk.
          m_info.Attributes = m_attributes;
          m_knowsAttributes = true;
        }
        catch
        {
          m_knowsAttributes = false;
        }
      }
      catch( Exception ex )
      {
        // If the physical directory was created
        // We must release/delete.
        try
        {
          // Best-effort cleanup: errors from this delete are ignored, so the original failure is
          // the one reported.
          if( directoryCreated )
            m_info.Delete();
        }
        catch
        {
        }

        throw new FileSystemException( "The physical folder represented by the item could not be created.", this, ex );
      }
    }

    #endregion protected internal override void DoCreate( FileSystemEventsSession session )

    #region protected override void DoRefresh( FileSystemEventsSession session )

    /// <summary>
    /// The next read of attributes or dates goes back to disk.
    /// </summary>
    protected override void DoRefresh( FileSystemEventsSession session )
    {
      //file has been updated on FS. Set un-initialized ( we have the value cached )
      m_knowsAttributes = false;
      // Only the flags change; the cached values stay as the fallback the getters return when the
      // folder is missing.
      m_knowsCreationTime = false;
      m_knowsLastWriteTime = false;
      m_knowsLastAccessTime = false;
      m_knowsCreationTimeUtc = false;
      m_knowsLastWriteTimeUtc = false;
      m_knowsLastAccessTimeUtc = false;
    }

    #endregion protected override void DoRefresh( FileSystemEventsSession session )

    #region protected override AbstractFile DoGetFile( FileSystemEventsSession session, string fileName )

    protected override AbstractFile DoGetFile( FileSystemEventsSession session, string fileName )
    {
      FileSystemEvents events = session.Events;
      object userData = session.UserData;

      // FullName ends with a separator, so C:\Temp\ + a.txt gives C:\Temp\a.txt; the session's
      // events and user data go to the new item.
      return this.CreateFileInstance( events, userData, this.FullName + fileName );
    }

    #endregion protected override AbstractFile DoGetFile( FileSystemEventsSession session, string fileName )

    #region protected override AbstractFolder DoGetFolder( FileSystemEventsSession session, string folderName )

    protected override AbstractFolder DoGetFolder( FileSystemEventsSession session, string folderName )
    {
      FileSystemEvents events = session.Events;
      object userData = session.UserData;

      // Same concatenation for a subfolder; the new folder's constructor then runs its own
      // validation and retry loop with these events.
      return this.CreateFolderInstance( events, userData, this.FullName + folderName );
    }

    #endregion protected override AbstractFolder DoGetFolder( FileSystemEventsSession session, string folderName )

    #region protected virtual DiskFile CreateFileInstance

    protected virtual DiskFile CreateFileInstance( FileSystemEvents events, object userData, string fileName )
    {
      // m_ioHandler is passed as stored, possibly null, so the child resolves the default handler
      // the same way.
      return new DiskFile( events, userData, fileName, m_ioHandler );
    }

    protected virtual DiskFile CreateFileInstance( IFileInfo fileInfo )
    {
      return new DiskFile( fileInfo, m_ioHandler );
    }

    #endregion protected virtual DiskFile CreateFileInstance

    #region protected virtual DiskFolder CreateFolderInstance

    protected virtual DiskFolder CreateFolderInstance( FileSystemEvents events, object userData, string folderName )
    {
      return new DiskFolder( events, userData, folderName, m_ioHandler );
    }

    protected virtual DiskFolder CreateFolderInstance( IDirectoryInfo directoryInfo )
    {
      return new DiskFolder( directoryInfo, m_ioHandler );
    }

    #endregion protected virtual DiskFolder CreateFolderInstance

    #region public override bool IsSameAs( FileSystemItem target )

    public override bool IsSameAs( FileSystemItem target )
    {
      if( target == null )
        return false;

      // Full names are compared with ordinal, case-sensitive string equality, so C:\Temp\ and
      // c:\temp\ differ; a target that is not a DiskFolder never matches.
      return ( target is DiskFolder ) ? ( this.FullName == target.FullName ) : false;
    }

    #endregion public override bool IsSameAs( FileSystemItem target )

    protected override bool IsPathRooted( string path )
    {
      //According to WinAPI documentation, / is compatible with '\'
      path = path.Replace( Utils.Paths.Path.AltDirectorySeparatorChar, Utils.Paths.Path.DirectorySeparatorChar );

      //Checks if path is absolute
      if( path.StartsWith( Utils.Paths.Path.DirectorySeparatorString ) )
        return false;

      // Otherwise a path counts as rooted when the path delegate gives it a non-empty root:
      // C:\Temp gives true and Temp gives false, while \Temp and /Temp already returned false
      // above.
      try
      {
        return ( StringCheck.ReplaceNull( Path.GetPathRoot( path ) ).Length != 0 );
      }
      catch( System.IO.PathTooLongException inner )
      {
        throw new FileSystemIOException( "The folder's full name is too long for folder : " + path, null, inner );
      }
    }
    #endregion
    #endregion Abstract Function Overriding

    #region private functions

    /// <summary>
    /// Stores the info and, when the folder exists, snapshots its attributes and local dates; the
    /// UTC caches and flags are not touched here. When the folder does not exist, only the flags
    /// are cleared and the cached values stay, so values assigned before creation remain for
    /// DoCreate.
    /// </summary>
    private void SetDirectoryInfo( IDirectoryInfo info )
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
      }
      else
      {
        m_knowsAttributes = false;
        m_knowsCreationTime = false;
        m_knowsLastAccessTime = false;
        m_knowsLastWriteTime = false;
      }
    }
    #endregion
  }
}
