/*
 * Represents one folder on an FTP server within the abstract file-system model. It keeps a working
 * path without a trailing separator, a full name with one, a name and a parent path, and an empty
 * name marks the root. Listing acquires a client positioned at the working folder, hands the
 * listing to UpdateFolderInfo and turns entries into child FtpFile and FtpFolder objects through
 * their internal constructors. Links are classified by trying to change into them. Times come from
 * the parent folder's entry for this name, and existence from FolderExists on the working path.
 * Create, delete and rename go through a client at the parent folder, followed by
 * DiscardFolderInfo.
 */
using System;
using System.IO;
using System.Collections;

namespace Xceed.Ftp
{
  public class FtpFolder : Xceed.FileSystem.AbstractFolder
  {
    #region Constructors and Finalizer

    /// <summary>
    /// Starts at the server's current folder as reported by GetStartingFolder. Unlike the string
    /// constructor, this path gets no separator replacement or leading-separator normalization. If
    /// it returns "\pub", the full name is "\pub\", the name is "pub" and the parent is "\".
    /// </summary>
    public FtpFolder( FtpConnection connection )
    {
      if( connection == null )
        throw new ArgumentNullException( "connection" );

      m_connection = connection;
      m_workingFolder = this.GetStartingFolder();
      m_fullName = m_workingFolder.TrimEnd( Path.DirectorySeparatorChar )
        + Path.DirectorySeparatorChar;
      m_name = Path.GetFileName( m_workingFolder );
      try
      {
        m_parentFolder = Path.GetDirectoryName( m_workingFolder );
      }
      catch( PathTooLongException exception )
      {
        throw new Xceed.FileSystem.FileSystemIOException(
          "The starting folder's full name is too long : " + m_workingFolder,
          null, exception );
      }
    }

    /// <summary>
    /// Normalizes like FtpFile. With a '/' server separator on Windows, "pub/docs/" becomes working
    /// folder "\pub\docs", full name "\pub\docs\", name "docs" and parent "\pub". A path of "/" or
    /// "" becomes the root "\" with an empty name, and Path.GetDirectoryName returns null for a
    /// root, so the root's parent path is null.
    /// </summary>
    public FtpFolder( FtpConnection connection, string fullName )
    {
      if( connection == null )
        throw new ArgumentNullException( "connection" );

      if( fullName == null )
        throw new ArgumentNullException( "fullName" );

      m_connection = connection;
      fullName = fullName.Replace(
        connection.ServerFolderSeparator,
        Path.DirectorySeparatorChar );
      m_workingFolder = Path.DirectorySeparatorChar
        + fullName.TrimStart( Path.DirectorySeparatorChar ).TrimEnd( Path.DirectorySeparatorChar );
      m_fullName = m_workingFolder.TrimEnd( Path.DirectorySeparatorChar )
        + Path.DirectorySeparatorChar;
      m_name = Path.GetFileName( m_workingFolder );
      try
      {
        m_parentFolder = Path.GetDirectoryName( m_workingFolder );
      }
      catch( PathTooLongException exception )
      {
        throw new Xceed.FileSystem.FileSystemIOException(
          "The starting folder's full name is too long : " + m_workingFolder,
          null, exception );
      }
    }

    /// <summary>
    /// Used for children found while listing. The parent path is stored as given, and an empty name
    /// is rejected because an empty name would mark this folder as the root.
    /// </summary>
    internal FtpFolder( FtpConnection connection, string parentFolder, string name )
    {
      if( connection == null )
        throw new ArgumentNullException( "connection" );

      if( parentFolder == null )
        throw new ArgumentNullException( "parentFolder" );

      if( name == null )
        throw new ArgumentNullException( "name" );

      if( name.Length == 0 )
        throw new ArgumentException( "The folder name cannot be empty.", "name" );

      m_connection = connection;
      m_name = name;
      m_parentFolder = parentFolder;
      m_workingFolder = m_parentFolder.TrimEnd( Path.DirectorySeparatorChar )
        + Path.DirectorySeparatorChar + m_name;
      m_fullName = m_workingFolder.TrimEnd( Path.DirectorySeparatorChar )
        + Path.DirectorySeparatorChar;
    }

    #endregion

    #region HostedFullName Property

    /// <summary>
    /// Same URL construction as FtpFile. FullName here ends with a separator.
    /// </summary>
    public override string HostedFullName
    {
      get
      {
        System.Text.StringBuilder builder = new System.Text.StringBuilder( "ftp://" );
        if( m_connection.HostName == null )
        {
          builder.Append( m_connection.ServerAddress.Address.ToString() );
        }
        else
        {
          builder.Append( m_connection.HostName );
        }

        if( m_connection.Port != 21 )
        {
          builder.Append( ":" );
          builder.Append( m_connection.Port.ToString() );
        }

        builder.Append( this.FullName );

        return builder.ToString();
      }
    }
    #endregion

    #region Connection Property

    public FtpConnection Connection
    {
      get
      {
        return m_connection;
      }
    }
    #endregion

    #region Implementation of AbstractFolder

    protected override bool DoHasAttributes
    {
      get
      {
        // Ftp protocol has no actual concept of attributes.
        return false;
      }
    }
    protected override FileAttributes DoAttributes
    {
      get
      {
        // Can't be reached.
        throw new Xceed.FileSystem.FileSystemInternalException();
      }
      set
      {
        // Can't be reached.
        throw new Xceed.FileSystem.FileSystemInternalException();
      }
    }

    protected override bool DoHasCreationDateTime
    {
      get
      {
        return ( this.DoCreationDateTime != DateTime.MinValue );
      }
    }
    /// <summary>
    /// Reads from the parent folder's entry for this name. A missing entry, or any
    /// non-FtpIOException failure, yields DateTime.MinValue.
    /// </summary>
    protected override DateTime DoCreationDateTime
    {
      get
      {
        try
        {
          FtpItemInfo info = m_connection.GetItemInfo(
            m_parentFolder, m_name );

          if( info == null )
            return DateTime.MinValue;

          return info.Created;
        }
        catch( FtpIOException exception )
        {
          throw new Xceed.FileSystem.FileSystemIOException(
            this, exception );
        }
        catch
        {
          return DateTime.MinValue;
        }
      }
      set { }
    }

    protected override bool DoHasLastAccessDateTime
    {
      get
      {
        // Ftp protocol has no actual concept of Last access date and time.
        return false;
      }
    }
    protected override DateTime DoLastAccessDateTime
    {
      get
      {
        // Can't be reached.
        throw new Xceed.FileSystem.FileSystemInternalException();
      }
      set
      {
        // Can't be reached.
        throw new Xceed.FileSystem.FileSystemInternalException();
      }
    }

    /// <summary>
    /// Prefers LastWrite and falls back to the entry's DateTime value. FtpIOException is wrapped,
    /// and other exceptions thrown inside the try give DateTime.MinValue.
    /// </summary>
    protected override DateTime DoLastWriteDateTime
    {
      get
      {
        try
        {
          FtpItemInfo info = m_connection.GetItemInfo( m_parentFolder, m_name );
          if( info == null )
            return DateTime.MinValue;

          if( info.IsEmpty )
            throw new Xceed.FileSystem.ItemIsRootFolderException(
              "The root FtpFolder does not expose information.", this );

          return ( info.LastWrite != DateTime.MinValue )
            ? info.LastWrite : info.DateTime;
        }
        catch( FtpIOException exception )
        {
          throw new Xceed.FileSystem.FileSystemIOException(
            this, exception );
        }
        catch
        {
          return DateTime.MinValue;
        }
      }
      set { }
    }

    /// <summary>
    /// Unlike FtpFile, existence is asked of the connection for the full working path rather than
    /// looked up in the parent's entries.
    /// </summary>
    protected override bool DoExists
    {
      get
      {
        try
        {
          return m_connection.FolderExists( m_workingFolder );
        }
        catch( FtpIOException exception )
        {
          throw new Xceed.FileSystem.FileSystemIOException(
            this, exception );
        }
        catch
        {
          return false;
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

    protected override string DoName
    {
      get
      {
        return m_name;
      }
      // When the folder exists, it is renamed from the parent and then entered. The server's
      // reported current folder becomes the new working path. When it does not exist, only local
      // paths change, built from the parent path. m_parentFolder is unchanged in both cases.
      set
      {
        try
        {
          FtpClient client = null;

          if( DoExists )
            client = m_connection.AcquireConnection( m_parentFolder );

          try
          {
            if( client == null )
            {
              m_workingFolder = m_parentFolder.TrimEnd( Path.DirectorySeparatorChar )
                + Path.DirectorySeparatorChar + value;
            }
            else
            {
              client.RenameFile( m_name, value );
              client.ChangeCurrentFolder( value );

              m_workingFolder = client.GetCurrentFolder();
            }

            m_name = value;
            m_fullName = m_workingFolder.TrimEnd( Path.DirectorySeparatorChar )
              + Path.DirectorySeparatorChar;
          }
          finally
          {
            m_connection.ReleaseConnection( client );
            m_connection.DiscardFolderInfo( m_parentFolder );
          }
        }
        catch( FtpIOException exception )
        {
          throw new Xceed.FileSystem.FileSystemIOException(
            "An error occurred while renaming a folder.", this, exception );
        }
        catch( Exception exception )
        {
          throw new Xceed.FileSystem.FileSystemException(
            "An error occurred while renaming a folder.", this, exception );
        }
      }
    }

    /// <summary>
    /// The root has an empty name and a null parent path, so it reports no parent.
    /// </summary>
    protected override Xceed.FileSystem.AbstractFolder DoParentFolder
    {
      get
      {
        if( m_name.Length == 0 )
          return null;

        return new FtpFolder( m_connection, m_parentFolder );
      }
    }
    protected override Xceed.FileSystem.AbstractFolder DoRootFolder
    {
      get
      {
        if( m_name.Length == 0 )
          return this;

        // Passing the lone separator to the public constructor yields a folder with an empty name,
        // which is the root.
        return new FtpFolder( m_connection, Path.DirectorySeparatorChar.ToString() );
      }
    }

    protected override bool DoIsRoot
    {
      get
      {
        return ( m_name.Length == 0 );
      }
    }

    protected override Xceed.FileSystem.IBatchUpdateable BatchUpdateable
    {
      get
      {
        return null;
      }
    }

    #endregion

    #region Methods

    protected override void DoRefresh( Xceed.FileSystem.FileSystemEventsSession session )
    {
      // No actual updateability in the FTP protocol.
    }

    /// <summary>
    /// Creates the folder by name from a client positioned at the parent folder, then releases the
    /// client and discards the parent's information even on failure.
    /// </summary>
    protected override void DoCreate( Xceed.FileSystem.FileSystemEventsSession session )
    {
      try
      {
        FtpClient client = m_connection.AcquireConnection( m_parentFolder );

        try
        {
          client.CreateFolder( m_name );
        }
        finally
        {
          m_connection.ReleaseConnection( client );
          m_connection.DiscardFolderInfo( m_parentFolder );
        }
      }
      catch( FtpIOException exception )
      {
        throw new Xceed.FileSystem.FileSystemIOException(
          "An error occurred while creating a folder.", this, exception );
      }
      catch( Exception exception )
      {
        throw new Xceed.FileSystem.FileSystemException(
          "An error occurred while creating a folder.", this, exception );
      }
    }

    /// <summary>
    /// Deletes by name from the parent folder, with the same cleanup as DoCreate.
    /// </summary>
    protected override void DoDelete( Xceed.FileSystem.FileSystemEventsSession session )
    {
      try
      {
        FtpClient client = m_connection.AcquireConnection( m_parentFolder );

        try
        {
          client.DeleteFolder( m_name );
        }
        finally
        {
          m_connection.ReleaseConnection( client );
          m_connection.DiscardFolderInfo( m_parentFolder );
        }
      }
      catch( FtpIOException exception )
      {
        throw new Xceed.FileSystem.FileSystemIOException(
              "An error occurred while deleting a folder.", this, exception );
      }
      catch( Exception exception )
      {
        throw new Xceed.FileSystem.FileSystemException(
          "An error occurred while deleting a folder.", this, exception );
      }
    }

    /// <summary>
    /// Lists the working folder and stores the listing with the connection before building
    /// children. Entries of Unknown type are skipped. Link entries become folders when the client
    /// can change into them, and files otherwise. Entries named "." or ".." are dropped. The client
    /// is released in every case.
    /// </summary>
    protected override Xceed.FileSystem.FileSystemItem[] DoGetChildItems( Xceed.FileSystem.FileSystemEventsSession session )
    {
      ArrayList list = new ArrayList();

      try
      {
        FtpClient client = m_connection.AcquireConnection( m_workingFolder );

        try
        {
          FtpItemInfoList items = client.GetFolderContents();
          m_connection.UpdateFolderInfo( m_workingFolder, items );

          foreach( FtpItemInfo item in items )
          {
            FtpItemType itemType = item.Type;

            // Some FTP servers (namely IIS FTP) don't list 
            // symbolic links using an L value for the type.
            if( itemType == FtpItemType.Link )
            {
              try
              {
                // A successful change means the link leads to a folder, so the client moves back
                // to the working folder before the next entry. A failed change leaves the client
                // where it was.
                client.ChangeCurrentFolder( item.Name );
                itemType = FtpItemType.Folder;
              }
              catch
              {
                itemType = FtpItemType.File;
              }

              if( itemType == FtpItemType.Folder )
                client.ChangeCurrentFolder( m_workingFolder );
            }
            else if( itemType == FtpItemType.Unknown )
            {
              continue;
            }

            if( itemType == FtpItemType.File )
            {
              list.Add( new FtpFile( m_connection, m_workingFolder, item.Name ) );
            }
            // Certain servers include names ".", ".."
            // They should be ignored to avoid problems with some of
            // the higher-level algorithms
            else if( item.Name != "." && item.Name != ".." )
            {
              list.Add( new FtpFolder( m_connection, m_workingFolder, item.Name ) );
            }
          }

          return (Xceed.FileSystem.FileSystemItem[])list.ToArray( typeof( Xceed.FileSystem.FileSystemItem ) );
        }
        finally
        {
          m_connection.ReleaseConnection( client );
        }
      }
      catch( FtpIOException exception )
      {
        throw new Xceed.FileSystem.FileSystemIOException(
          "An error occurred while creating a folder.", this, exception );
      }
      catch( Exception exception )
      {
        throw new Xceed.FileSystem.FileSystemException(
          "An error occurred while creating a folder.", this, exception );
      }
    }

    /// <summary>
    /// m_fullName ends with a separator, so concatenation forms a full path, for example "\pub\" +
    /// "a.txt". The FtpFile constructor then normalizes it, and a name that contains separators
    /// reaches deeper folders.
    /// </summary>
    protected override Xceed.FileSystem.AbstractFile DoGetFile( Xceed.FileSystem.FileSystemEventsSession session, string fileName )
    {
      return new FtpFile( m_connection, m_fullName + fileName );
    }

    protected override Xceed.FileSystem.AbstractFolder DoGetFolder( Xceed.FileSystem.FileSystemEventsSession session, string folderName )
    {
      return new FtpFolder( m_connection, m_fullName + folderName );
    }

    /// <summary>
    /// Folders match only with the same FtpConnection instance and equal FullName strings, compared
    /// case-sensitively.
    /// </summary>
    public override bool IsSameAs( Xceed.FileSystem.FileSystemItem target )
    {
      FtpFolder targetFolder = target as FtpFolder;
      if( targetFolder == null )
        return false;

      return ( ( targetFolder.m_connection == m_connection )
        && ( targetFolder.FullName == m_fullName ) );
    }

    protected override bool IsPathRooted( string path )
    {
      return path.StartsWith( Path.DirectorySeparatorChar.ToString() );
    }

    /// <summary>
    /// Acquires a client with no folder argument and returns the server's current folder for it.
    /// Failures are wrapped like the other operations.
    /// </summary>
    private string GetStartingFolder()
    {
      try
      {
        FtpClient client = m_connection.AcquireConnection();

        try
        {
          return client.GetCurrentFolder();
        }
        finally
        {
          m_connection.ReleaseConnection( client );
        }
      }
      catch( FtpIOException exception )
      {
        throw new Xceed.FileSystem.FileSystemIOException(
          "An error occurred while getting the starting folder.", this, exception );
      }
      catch( Exception exception )
      {
        throw new Xceed.FileSystem.FileSystemException(
          "An error occurred while getting the starting folder.", this, exception );
      }
    }

    #endregion

    #region Private Data Members

    private FtpConnection m_connection;
    /// <summary>
    /// Path used to position clients for listing and existence checks. It has no trailing
    /// separator, except the root, which is "\".
    /// </summary>
    private string m_workingFolder;
    private string m_parentFolder;
    /// <summary>
    /// Always ends with one separator, which DoGetFile and DoGetFolder rely on when appending
    /// names.
    /// </summary>
    private string m_fullName;
    private string m_name;

    #endregion
  }
}
