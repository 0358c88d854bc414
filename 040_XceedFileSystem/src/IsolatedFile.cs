/*
 * Represents one file in the isolated storage store held in IsolatedFolder.m_domainStore and
 * implements AbstractFile's protected Do* hooks on top of it. Names are normalized to start with a
 * directory separator, and each store call converts them with IsolatedStorePath.Of. The length is
 * cached in m_size, which RefreshSize fills by opening the file and sets to -1 when that fails.
 * Attributes and timestamps are declared unsupported, so their accessors only throw. A rename of
 * an existing file is done by copying to a new file and deleting the old one.
 */
using System;
using System.IO;




using System.IO.IsolatedStorage;
using System.Resources;
using Path = Xceed.Utils.Paths.Path;
using Xceed.Utils.Strings;

namespace Xceed.FileSystem
{
public class IsolatedFile : AbstractFile
{
  /// <summary>
  /// Trailing whitespace is trimmed, alternate separators are converted, and a leading separator is
  /// added. A relative name such as docs/a.txt is therefore stored rooted, with Name being the last
  /// segment, a.txt. A trailing separator or an empty last segment is rejected as a folder name.
  /// </summary>
  public IsolatedFile( string fileName )
  {
    if( fileName == null )
      throw new ArgumentNullException( "fileName" );

    fileName = fileName.TrimEnd();
    if( fileName.Length == 0 )
      throw new ArgumentException( "The file name is empty or contains only whitespace.", "fileName" );

    if( fileName.IndexOfAny( InvalidChars ) != -1 )
      throw new ArgumentException( "The file name contains invalid characters.", "fileName" );

    fileName = fileName.Replace( Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar );

    if( fileName.EndsWith( Path.DirectorySeparatorString ) )
      throw new ArgumentException( "The fileName is not a file", "fileName" );

    fileName = ( ( ( fileName.StartsWith( Path.DirectorySeparatorString ) ) ? fileName : Path.DirectorySeparatorString + fileName ) );

    m_fullName = fileName;
    m_name = StringCheck.ReplaceNull( System.IO.Path.GetFileName( fileName ) );

    if( m_name.Length == 0 )
      throw new ArgumentException( "The file name represents a folder name.", "fileName" );

    try
    {
      // Failures are ignored so an item can be built for a file that does not exist yet; m_size
      // then stays -1.
      RefreshSize();
    }
    catch
    {
    }
  }

  /// <summary>
  /// Returns the cached length, which is refreshed by construction, Refresh, Create, Delete and
  /// rename, not by each read.
  /// </summary>
  protected override long DoSize
  {
    get
    {
      if( Exists == false )
        throw new ItemDoesNotExistException( this );

      return m_size;
    }
  }

  protected override string DoName
  {
    get { return m_name; }
    // An existing file is renamed in four steps: create the destination, copy the content in 64 KB
    // blocks, delete the source, then retarget this object. For a file that does not exist yet,
    // only the stored names change.
    set
    {
      if( value == this.Name )
        return;

      if( this.Exists )
      {
        IsolatedFile destinationFile = new IsolatedFile( this.ParentFolder.FullName + value );

        // Create is able to throw. Let the exception propagates
        destinationFile.Create();

        // Separates failures before the source is deleted, where the partial destination is
        // removed, from failures after it, where the destination is the only copy left and must be
        // kept.
        bool moveCompleted = false;
        try
        {
          // Let exceptions propagate.
          using( Stream readStream = this.OpenRead() )
          using( Stream writeStream = destinationFile.OpenWrite( true ) )
          {
            byte[] buffer = new byte[ 65536 ];
            int bytesRead;

            while( ( bytesRead = readStream.Read( buffer, 0, buffer.Length ) ) > 0 )
            {
              writeStream.Write( buffer, 0, bytesRead );
            }
          }

          // This could throw, in this case rename will not complete.
          this.Delete();

          moveCompleted = true;

          m_fullName = destinationFile.FullName;
          m_name = destinationFile.Name;
          // The size is read again from the destination path now held in m_fullName.
          this.RefreshSize();
        }
        catch( Exception ex )
        {
          // the copy of the file did not complete successfully
          if( moveCompleted == false )
          {
            // We don't care if cleanup throws
            try
            {
              destinationFile.Delete();
            }
            catch
            {
            }
          }

          // I/O failures are wrapped with this item attached, and other exceptions are rethrown
          // with their stack intact.
          if( ( ex is FileSystemIOException ) || ( ex is IOException ) )
            throw new FileSystemException( "An I/O exception occurred while renaming the item.", this, ex );
          else
            throw;
        }
      }
      else
      {
        m_fullName = this.ParentFolder.FullName + value;
        m_name = value;
      }
    }
  }

  protected override string DoFullName
  {
    get { return m_fullName; }
  }

  // Support various additional operations on the item
  protected override bool DoHasAttributes
  {
    // Each Has* property below returns false, and each matching getter and setter throws. The two
    // must be kept in agreement.
    get { return false; }
  }

  protected override FileAttributes DoAttributes
  {
    get { throw new FileSystemInternalException( "DoAttributes should never be called since DoHasAttributes returns false." ); }
    set { throw new FileSystemInternalException( "DoAttributes should never be called since DoHasAttributes returns false." ); }
  }

  // Date and time retrieval
  protected override bool DoHasCreationDateTime
  {
    get { return false; }
  }

  protected override DateTime DoCreationDateTime
  {
    get { throw new FileSystemInternalException( "DoCreationDateTime should never be called since DoHasCreationDateTime returns false." ); }
    set { throw new FileSystemInternalException( "DoCreationDateTime should never be called since DoHasCreationDateTime returns false." ); }
  }

  protected override bool DoHasLastWriteDateTime
  {
    get { return false; }
  }

  protected override DateTime DoLastWriteDateTime
  {
    get { throw new FileSystemInternalException( "DoLastWriteDateTime should never be called since DoHasLastWriteDateTime returns false." ); }
    set { throw new FileSystemInternalException( "DoLastWriteDateTime should never be called since DoHasLastWriteDateTime returns false." ); }
  }

  protected override bool DoHasLastAccessDateTime
  {
    get { return false; }
  }

  protected override DateTime DoLastAccessDateTime
  {
    get { throw new FileSystemInternalException( "DoHasLastAccessDateTime should never be called since DoHasLastAccessDateTime returns false." ); }
    set { throw new FileSystemInternalException( "DoHasLastAccessDateTime should never be called since DoHasLastAccessDateTime returns false." ); }
  }

  // Virtual folder path information
  protected override AbstractFolder DoParentFolder
  {
    get
    {
      try
      {
        // The parent is derived from the full path string alone. A PathTooLongException is
        // rewrapped as the library's own I/O exception.
        return new IsolatedFolder( StringCheck.ReplaceNull( System.IO.Path.GetDirectoryName( this.FullName ) ) );
      }
      catch( PathTooLongException ex )
      {
        throw new FileSystemIOException( "The parent folder's full name is too long for file : " + this.FullName, null, ex );
      }
    }
  }

  protected override AbstractFolder DoRootFolder
  {
    // The store's root is modelled as an IsolatedFolder with an empty name.
    get { return new IsolatedFolder( string.Empty ); }
  }

  // True if the physical file represented by the item exists
  protected override bool DoExists
  {
    get
    {
      try
      {
        // Uses the full path as a search pattern; the file exists when at least one name comes
        // back. Store errors caused by a missing parent folder count as absence rather than
        // failing.
        return ( IsolatedFolder.m_domainStore.GetFileNames( IsolatedStorePath.Of( this.FullName ) ).Length > 0 );
      }
      // This occurs when the parent folder does not exists.
      catch( DirectoryNotFoundException )
      {
        return false;
      }

      catch( IsolatedStorageException )
      {
        return false;
      }

      // Mono's store gives this when the parent folder does not exist.
      catch( System.Security.SecurityException )
      {
        return false;
      }
    }
  }

  protected override IBatchUpdateable BatchUpdateable
  {
    // No batch updating is offered for isolated storage items.
    get { return null; }
  }

  // Physical file information, management and I/O
  protected internal override void DoCreate( FileSystemEventsSession session )
  {
    if( this.Exists )
      throw new ItemAlreadyExistsException( this );

    // The parent must already exist; this is reported as an internal error, not as a missing item.
    if( this.ParentFolder.Exists == false )
      throw new FileSystemInternalException( "An unexpected attempt was made to create an item in a folder that does not exist.", this );

    try
    {
      IsolatedStorageFile domainStore = IsolatedFolder.m_domainStore;

      // FileMode.CreateNew creates an empty file and fails if one exists. The stream is disposed
      // at once, so size 0 is set without reopening.
      using( System.IO.Stream iso = new IsolatedStorageFileStream( IsolatedStorePath.Of( this.FullName ), FileMode.CreateNew, domainStore ) )
      {
      }

      m_size = 0;
    }
    catch( IsolatedStorageException ex )
    {
      throw new FileSystemException( "The physical file represented by the item could not be created.", this, ex );
    }
  }

  protected override void DoRefresh( FileSystemEventsSession session )
  {
    if( this.Exists == false )
      throw new ItemDoesNotExistException( this );

    this.RefreshSize();
  }

  protected override System.IO.Stream DoOpenRead( FileSystemEventsSession session, FileShare share, FileOptions fileOptions )
  {
    if( this.Exists == false )
      throw new ItemDoesNotExistException( this );

    try
    {
      IsolatedStorageFile domainStore = IsolatedFolder.m_domainStore;

      // The caller owns the returned stream and must dispose it. The share mode is passed through
      // to the store.
      return new IsolatedStorageFileStream( IsolatedStorePath.Of( this.FullName ), FileMode.Open, FileAccess.Read, share, domainStore );
    }
    catch( IsolatedStorageException ex )
    {
      throw new FileSystemIOException( "The file item could not be opened for reading.", this, ex );
    }
  }

  protected override System.IO.Stream DoOpenWrite( FileSystemEventsSession session, bool overwrite, FileShare share, FileOptions fileOptions )
  {
    if( this.Exists == false )
      throw new ItemDoesNotExistException( this );

    try
    {
      IsolatedStorageFile domainStore = IsolatedFolder.m_domainStore;

      // For a 10-byte file and a 5-byte write, overwrite leaves 5 bytes while append leaves 15.
      if( overwrite )
        return new IsolatedStorageFileStream( IsolatedStorePath.Of( this.FullName ), FileMode.Create, FileAccess.Write, share, domainStore );
      else
        return new IsolatedStorageFileStream( IsolatedStorePath.Of( this.FullName ), FileMode.Append, FileAccess.Write, share, domainStore );
    }
    catch( IsolatedStorageException ex )
    {
      throw new FileSystemIOException( "The file item could not be opened for writing.", this, ex );
    }
  }

  public override bool IsSameAs( FileSystemItem target )
  {
    if( target == null )
      return false;

    // Identity is an exact ordinal comparison of full names, restricted to other IsolatedFile
    // instances.
    return ( ( target is IsolatedFile ) && ( this.FullName == target.FullName ) );
  }

  protected override bool IsPathRooted( string path )
  {
    return false;
  }

  protected internal override void DoDelete( FileSystemEventsSession session )
  {
    if( this.Exists == false )
      throw new ItemDoesNotExistException( this );

    try
    {
      // The cached size is reset to 0 only after the store's delete succeeds.
      IsolatedFolder.m_domainStore.DeleteFile( IsolatedStorePath.Of( this.FullName ) );
      m_size = 0;
    }
    catch( IsolatedStorageException ex )
    {
      throw new FileSystemException( "The item could not be deleted.", this, ex );
    }
  }

  /// <summary>
  /// Opens the file just to read its length. Any failure, including a missing file, sets -1.
  /// </summary>
  private void RefreshSize()
  {
    try
    {
      IsolatedStorageFile domain = IsolatedFolder.m_domainStore;
      using( IsolatedStorageFileStream fileStream = new IsolatedStorageFileStream( IsolatedStorePath.Of( this.FullName ), FileMode.Open, domain ) )
      {
        m_size = fileStream.Length;
      }
    }
    catch
    {
      // File does not exist.
      m_size = -1;
    }
  }

  private string m_name = string.Empty;
  private string m_fullName = string.Empty;
  /// <summary>
  /// A value of -1 means the length is unknown or the file was not found.
  /// </summary>
  private long m_size = -1;
}
}
