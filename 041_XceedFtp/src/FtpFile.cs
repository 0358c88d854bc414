/*
 * Represents one file on an FTP server within the abstract file-system model. Paths are rewritten
 * with the local separator and rooted at a single leading separator, then split into a
 * parent-folder path and a name. Metadata such as times, size and existence comes from the
 * connection's entry for this name in the parent folder. Create, delete, rename and write each
 * acquire an FtpClient for the parent folder, release it afterwards and call DiscardFolderInfo for
 * that folder. The RepresentationType overloads of OpenRead and OpenWrite pass their choice
 * through a per-instance field. Copies to another FtpFile try a server-to-server FXP transfer
 * before the base copy.
 */
using System;
using System.IO;

namespace Xceed.Ftp
{
  public class FtpFile : Xceed.FileSystem.AbstractFile
  {
    #region Constructors and Finalizer

    /// <summary>
    /// Normalizes the caller's path. Server separators become the local separator, the last segment
    /// becomes the name, and the full name gets exactly one leading separator. For example, with a
    /// '/' server separator on Windows, "pub/docs/a.txt" gives name "a.txt", full name
    /// "\pub\docs\a.txt" and parent "\pub\docs". A file at the root, "a.txt", gets parent "\"
    /// because the trimmed directory part is empty.
    /// </summary>
    public FtpFile( FtpConnection connection, string fullName )
    {
      if( connection == null )
        throw new ArgumentNullException( "connection" );

      if( fullName == null )
        throw new ArgumentNullException( "fullName" );

      if( fullName.Length == 0 )
        throw new ArgumentException( "Invalid filename.", "fullName" );

      m_connection = connection;
      fullName = fullName.Replace(
        connection.ServerFolderSeparator,
        Path.DirectorySeparatorChar );
      m_name = Path.GetFileName( fullName );

      // A path ending with a separator, such as "pub/", has no file segment and is rejected here.
      if( m_name.Length == 0 )
        throw new ArgumentException( "Invalid filename.", "fullName" );

      m_fullName = Path.DirectorySeparatorChar
        + fullName.TrimStart( Path.DirectorySeparatorChar );

      try
      {
        // Path.GetDirectoryName can throw PathTooLongException. It is reported through the helper
        // as an argument error on fullName, with the original exception attached.
        m_parentFolder = Path.DirectorySeparatorChar + Path.GetDirectoryName( m_fullName )
          .TrimStart( Path.DirectorySeparatorChar ).TrimEnd( Path.DirectorySeparatorChar );
      }
      catch( PathTooLongException exception )
      {
        Xceed.Utils.Exceptions.ThrowException.ThrowArgumentException(
          "The file name is invalid.", "fullName", exception );
      }
    }

    /// <summary>
    /// Builds a file from a folder path and a bare name, as the folder listing code does. No
    /// separator replacement or empty-name check happens here. The parent is reduced to one leading
    /// separator and no trailing one, so a parent of "\" stays "\" and the full name becomes "\"
    /// plus the name.
    /// </summary>
    internal FtpFile( FtpConnection connection, string parentFolder, string name )
    {
      if( connection == null )
        throw new ArgumentNullException( "connection" );

      if( parentFolder == null )
        throw new ArgumentNullException( "parentFolder" );

      if( name == null )
        throw new ArgumentNullException( "name" );

      m_connection = connection;
      m_parentFolder = Path.DirectorySeparatorChar
        + parentFolder.TrimStart( Path.DirectorySeparatorChar ).TrimEnd( Path.DirectorySeparatorChar );
      m_name = name;
      m_fullName = m_parentFolder.TrimEnd( Path.DirectorySeparatorChar )
        + Path.DirectorySeparatorChar + m_name;
    }

    #endregion

    #region HostedFullName Property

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

    #region Implementation of AbstractFile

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

    /// <summary>
    /// Creation time is unknown when the lookup yields DateTime.MinValue, so each check performs
    /// the full creation-time lookup.
    /// </summary>
    protected override bool DoHasCreationDateTime
    {
      get
      {
        return ( this.DoCreationDateTime != DateTime.MinValue );
      }
    }
    /// <summary>
    /// Reads the creation time from the parent folder's entry for this name. A missing entry, or
    /// any failure other than FtpIOException, yields DateTime.MinValue. FtpIOException is rethrown
    /// wrapped in FileSystemIOException.
    /// </summary>
    protected override DateTime DoCreationDateTime
    {
      get
      {
        try
        {
          FtpItemInfo info = m_connection.GetItemInfo( m_parentFolder, m_name );

          if( info == null )
            return DateTime.MinValue;

          return info.Created;
        }
        catch( FtpIOException exception )
        {
          throw new Xceed.FileSystem.FileSystemIOException( this, exception );
        }
        catch
        {
          return DateTime.MinValue;
        }
      }
      // Assigned values are ignored without error.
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
    /// Prefers the entry's LastWrite value and falls back to its DateTime value when LastWrite is
    /// DateTime.MinValue. Errors follow the same policy as the creation time.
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

          return ( info.LastWrite != DateTime.MinValue ) ? info.LastWrite : info.DateTime;
        }
        catch( FtpIOException exception )
        {
          throw new Xceed.FileSystem.FileSystemIOException( this, exception );
        }
        catch
        {
          return DateTime.MinValue;
        }
      }
      // Assigned values are ignored without error.
      set { }
    }

    /// <summary>
    /// The file exists when the parent folder's information has an entry with this name.
    /// FtpIOException is wrapped, and any other failure counts as not existing.
    /// </summary>
    protected override bool DoExists
    {
      get
      {
        try
        {
          return ( m_connection.GetItemInfo( m_parentFolder, m_name ) != null );
        }
        catch( FtpIOException exception )
        {
          throw new Xceed.FileSystem.FileSystemIOException( this, exception );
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
      // Renames on the server only when the file currently exists; otherwise only the local name
      // and full name change. The client is positioned at the parent folder, so RenameFile takes
      // bare names. Errors from DoExists arrive already wrapped, and the outer Exception handler
      // wraps them again as FileSystemException.
      set
      {
        try
        {
          FtpClient client = null;

          if( DoExists )
            client = m_connection.AcquireConnection( m_parentFolder );

          try
          {
            if( client != null )
            {
              client.RenameFile( m_name, value );
            }

            // Local names change only after RenameFile returns. If the server rename throws,
            // m_name and m_fullName keep their old values.
            m_name = value;
            m_fullName = m_parentFolder.TrimEnd( Path.DirectorySeparatorChar )
              + Path.DirectorySeparatorChar + m_name;
          }
          finally
          {
            if( client != null )
              m_connection.ReleaseConnection( client );

            // Runs even when the rename fails, so the parent folder's information is always
            // dropped after an attempt.
            m_connection.DiscardFolderInfo( m_parentFolder );
          }
        }
        catch( FtpIOException exception )
        {
          throw new Xceed.FileSystem.FileSystemIOException( "An error occurred while renaming a file.", this, exception );
        }
        catch( Exception exception )
        {
          throw new Xceed.FileSystem.FileSystemException( "An error occurred while renaming a file.", this, exception );
        }
      }
    }

    /// <summary>
    /// Size comes from the parent folder's entry for this name. FtpIOException is wrapped as
    /// FileSystemIOException, and every other exception thrown inside the try ends as -1.
    /// </summary>
    protected override long DoSize
    {
      get
      {
        try
        {
          FtpItemInfo info = m_connection.GetItemInfo( m_parentFolder, m_name );

          if( info == null )
            throw new Xceed.FileSystem.ItemDoesNotExistException(
              "This FtpFile does not exist.", this );

          return info.Size;
        }
        catch( FtpIOException exception )
        {
          throw new Xceed.FileSystem.FileSystemIOException( this, exception );
        }
        catch
        {
          return -1;
        }
      }
    }

    /// <summary>
    /// Each call builds a new FtpFolder from the stored parent path through its public constructor.
    /// </summary>
    protected override Xceed.FileSystem.AbstractFolder DoParentFolder
    {
      get
      {
        return new FtpFolder( m_connection, m_parentFolder );
      }
    }
    protected override Xceed.FileSystem.AbstractFolder DoRootFolder
    {
      get
      {
        // The root is found through a new parent folder's own RootFolder property.
        return new FtpFolder( m_connection, m_parentFolder ).RootFolder;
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

    /// <summary>
    /// Every RepresentationType overload follows one pattern. It validates the value, stores it in
    /// m_activeRepresentationType for the duration of the inner call and resets it to -1 in a
    /// finally block. That way DoOpenRead or OpenWriteAlways, if reached during the call, use it
    /// instead of the connection default.
    /// </summary>
    public Stream OpenRead( RepresentationType representationType )
    {
      if( !Enum.IsDefined( typeof( RepresentationType ), representationType ) )
        throw new ArgumentException( "Unknown representation type.", "representationType" );

      m_activeRepresentationType = representationType;

      try
      {
        return this.OpenRead();
      }
      finally
      {
        // Reset even when opening throws, so a later plain OpenRead falls back to the connection
        // default.
        m_activeRepresentationType = (RepresentationType)( -1 );
      }
    }

    public Stream OpenRead( FileShare share, RepresentationType representationType )
    {
      if( !Enum.IsDefined( typeof( RepresentationType ), representationType ) )
        throw new ArgumentException( "Unknown representation type.", "representationType" );

      m_activeRepresentationType = representationType;

      try
      {
        return this.OpenRead( share );
      }
      finally
      {
        m_activeRepresentationType = (RepresentationType)( -1 );
      }
    }

    public Stream OpenRead( Xceed.FileSystem.FileSystemEvents events, object userData, RepresentationType representationType )
    {
      if( !Enum.IsDefined( typeof( RepresentationType ), representationType ) )
        throw new ArgumentException( "Unknown representation type.", "representationType" );

      m_activeRepresentationType = representationType;

      try
      {
        return this.OpenRead( events, userData );
      }
      finally
      {
        m_activeRepresentationType = (RepresentationType)( -1 );
      }
    }

    public Stream OpenRead( Xceed.FileSystem.FileSystemEvents events, object userData, FileShare share, RepresentationType representationType )
    {
      if( !Enum.IsDefined( typeof( RepresentationType ), representationType ) )
        throw new ArgumentException( "Unknown representation type.", "representationType" );

      m_activeRepresentationType = representationType;

      try
      {
        return this.OpenRead( events, userData, share );
      }
      finally
      {
        m_activeRepresentationType = (RepresentationType)( -1 );
      }
    }

    /// <summary>
    /// The write variants use the same pattern. OpenWriteAlways copies the field onto the client
    /// before this finally runs, and OnWriteStreamClosed resets it again.
    /// </summary>
    public Stream OpenWrite( bool overwrite, RepresentationType representationType )
    {
      if( !Enum.IsDefined( typeof( RepresentationType ), representationType ) )
        throw new ArgumentException( "Unknown representation type.", "representationType" );

      m_activeRepresentationType = representationType;

      try
      {
        return this.OpenWrite( overwrite );
      }
      finally
      {
        m_activeRepresentationType = (RepresentationType)( -1 );
      }
    }

    public Stream OpenWrite( bool overwrite, FileShare share, RepresentationType representationType )
    {
      if( !Enum.IsDefined( typeof( RepresentationType ), representationType ) )
        throw new ArgumentException( "Unknown representation type.", "representationType" );

      m_activeRepresentationType = representationType;

      try
      {
        return this.OpenWrite( overwrite, share );
      }
      finally
      {
        m_activeRepresentationType = (RepresentationType)( -1 );
      }
    }

    public Stream OpenWrite( Xceed.FileSystem.FileSystemEvents events, object userData, bool overwrite, RepresentationType representationType )
    {
      if( !Enum.IsDefined( typeof( RepresentationType ), representationType ) )
        throw new ArgumentException( "Unknown representation type.", "representationType" );

      m_activeRepresentationType = representationType;

      try
      {
        return this.OpenWrite( events, userData, overwrite );
      }
      finally
      {
        m_activeRepresentationType = (RepresentationType)( -1 );
      }
    }

    public Stream OpenWrite( Xceed.FileSystem.FileSystemEvents events, object userData, bool overwrite, FileShare share, RepresentationType representationType )
    {
      if( !Enum.IsDefined( typeof( RepresentationType ), representationType ) )
        throw new ArgumentException( "Unknown representation type.", "representationType" );

      m_activeRepresentationType = representationType;

      try
      {
        return this.OpenWrite( events, userData, overwrite, share );
      }
      finally
      {
        m_activeRepresentationType = (RepresentationType)( -1 );
      }
    }

    protected override void DoRefresh( Xceed.FileSystem.FileSystemEventsSession session )
    {
      // No actual updateability in the FTP protocol.
    }

    /// <summary>
    /// Creates the file by uploading an empty MemoryStream under this name from the parent folder.
    /// The result is an existing zero-length file.
    /// </summary>
    protected override void DoCreate( Xceed.FileSystem.FileSystemEventsSession session )
    {
      try
      {
        FtpClient client = m_connection.AcquireConnection( m_parentFolder );

        try
        {
          using( MemoryStream stream = new MemoryStream() )
          {
            client.SendFile( stream, m_name );
          }
        }
        finally
        {
          // The client is released and the parent's information discarded whether or not the
          // upload succeeded.
          m_connection.ReleaseConnection( client );
          m_connection.DiscardFolderInfo( m_parentFolder );
        }
      }
      catch( FtpIOException exception )
      {
        throw new Xceed.FileSystem.FileSystemIOException( "An error occurred while creating a file.", this, exception );
      }
      catch( Exception exception )
      {
        throw new Xceed.FileSystem.FileSystemException( "An error occurred while creating a file.", this, exception );
      }
    }

    /// <summary>
    /// Deletes by name through a client positioned at the parent folder, with the same
    /// release-and-discard cleanup as DoCreate.
    /// </summary>
    protected override void DoDelete( Xceed.FileSystem.FileSystemEventsSession session )
    {
      try
      {
        FtpClient client = m_connection.AcquireConnection( m_parentFolder );

        try
        {
          client.DeleteFile( m_name );
        }
        finally
        {
          m_connection.ReleaseConnection( client );
          m_connection.DiscardFolderInfo( m_parentFolder );
        }
      }
      catch( FtpIOException exception )
      {
        throw new Xceed.FileSystem.FileSystemIOException( "An error occurred while deleting a file.", this, exception );
      }
      catch( Exception exception )
      {
        throw new Xceed.FileSystem.FileSystemException( "An error occurred while deleting a file.", this, exception );
      }
    }

    /// <summary>
    /// Picks the active override when one is set, and otherwise the connection's default
    /// representation. The share and fileOptions arguments are not used. The returned FtpStream
    /// receives the connection, folder and name.
    /// </summary>
    protected override Stream DoOpenRead( Xceed.FileSystem.FileSystemEventsSession session, FileShare share, FileOptions fileOptions )
    {
      RepresentationType representationType =
        m_connection.DefaultRepresentationType;

      if( m_activeRepresentationType != (RepresentationType)( -1 ) )
        representationType = m_activeRepresentationType;

      return new FtpStream( m_connection, representationType, m_parentFolder, m_name, this );
    }
    /// <summary>
    /// Plain open-for-write requires the file to exist already. DoCreateWrite skips this check and
    /// always passes overwrite as true.
    /// </summary>
    protected override Stream DoOpenWrite( Xceed.FileSystem.FileSystemEventsSession session, bool overwrite, FileShare share, FileOptions fileOptions )
    {
      if( !this.Exists )
        throw new Xceed.FileSystem.ItemDoesNotExistException( this );

      return this.OpenWriteAlways( overwrite, share );
    }

    protected override Stream DoCreateWrite( Xceed.FileSystem.FileSystemEventsSession session, FileShare share, FileOptions fileOptions )
    {
      return this.OpenWriteAlways( true, share );
    }

    /// <summary>
    /// Runs when a write stream from OpenWriteAlways closes. The stream carries the FtpClient as
    /// user data, and the client is released only here because the upload uses it until the stream
    /// closes. The handler unsubscribes first, so it runs once per stream.
    /// </summary>
    private void OnWriteStreamClosed( object sender, Xceed.Utils.Streams.NotifyStreamArgs e )
    {
      Xceed.Utils.Streams.NotifyStream writeStream = sender as Xceed.Utils.Streams.NotifyStream;
      writeStream.ClosingStream -= new Xceed.Utils.Streams.ClosingStreamEventHandler( OnWriteStreamClosed );

      FtpClient client = e.UserData as FtpClient;

      // Discard folder information since it is most likely now outdated.
      m_connection.DiscardFolderInfo( m_parentFolder );
      // The override is cleared again because the stream outlives the OpenWrite call that set it.
      m_activeRepresentationType = (RepresentationType)( -1 );

      if( client != null )
      {
        try
        {
          m_connection.ReleaseConnection( client );
        }
        catch
        {
          // don't destabilize calling methods when closing a stream
        }
      }
    }

    /// <summary>
    /// Two files match only when they share the same FtpConnection instance and have equal FullName
    /// strings. Two connections to the same server never match, and the comparison is
    /// case-sensitive.
    /// </summary>
    public override bool IsSameAs( Xceed.FileSystem.FileSystemItem target )
    {
      FtpFile targetFile = target as FtpFile;
      if( targetFile == null )
        return false;

      return ( ( targetFile.m_connection == m_connection )
        && ( targetFile.FullName == m_fullName ) );
    }

    /// <summary>
    /// Normalized names always start with the local separator, so a path is rooted exactly when it
    /// does too.
    /// </summary>
    protected override bool IsPathRooted( string path )
    {
      return path.StartsWith( Path.DirectorySeparatorChar.ToString() );
    }

    /// <summary>
    /// A destination that is not an FtpFile makes the cast yield null, so TryFxpCopyTo returns
    /// false and the base copy runs.
    /// </summary>
    protected override void DoCopyTo( Xceed.FileSystem.FileSystemEventsSession session, Xceed.FileSystem.FileSystemItem destination, bool replaceExistingFiles )
    {
      if( this.TryFxpCopyTo( session, destination as FtpFile, replaceExistingFiles ) )
        return;

      base.DoCopyTo( session, destination, replaceExistingFiles );
    }

    /// <summary>
    /// Tries a direct server-to-server transfer and returns true only when one was performed. It
    /// returns false without side effects when the target is not an FtpFile or when either
    /// connection's policy forbids FXP.
    /// </summary>
    private bool TryFxpCopyTo( Xceed.FileSystem.FileSystemEventsSession session, FtpFile target, bool replaceExistingFiles )
    {
      if( target == null )
        return false;

      FtpConnection sourceConnection = this.Connection;
      FtpConnection targetConnection = target.Connection;
      FxpTransferPolicy sourcePolicy = sourceConnection.FxpTransferPolicy;
      FxpTransferPolicy targetPolicy = targetConnection.FxpTransferPolicy;

      // The policies are bit flags. The source must allow outgoing transfers and the target must
      // allow incoming ones, and a missing flag on either side sends the copy through the base
      // implementation.
      if( ( ( sourcePolicy & FxpTransferPolicy.AcceptOutgoingTransfers )
        != FxpTransferPolicy.AcceptOutgoingTransfers )
        || ( ( targetPolicy & FxpTransferPolicy.AcceptIncomingTransfers )
        != FxpTransferPolicy.AcceptIncomingTransfers ) )
      {
        return false;
      }

      bool skipThisItem;
      bool destinationFileExists;
      this.ValidateDoCopyToContext( target, replaceExistingFiles, false, out skipThisItem, out destinationFileExists );

      // CreateFxpCopyContextException is only tested for null, never thrown. A non-null result
      // means the two connections' data protection, representation or transfer mode do not suit
      // FXP, so the method returns false.
      bool tryFxpTransfer = ( FtpClient.CreateFxpCopyContextException(
        sourceConnection.DataChannelProtection,
        targetConnection.DataChannelProtection,
        sourceConnection.DefaultRepresentationType,
        targetConnection.DefaultRepresentationType,
        sourceConnection.TransferMode,
        targetConnection.TransferMode ) == null );

      if( tryFxpTransfer )
      {
        FtpClient sourceClient = sourceConnection.AcquireConnection( m_parentFolder );
        FtpClient targetClient = targetConnection.AcquireConnection( target.m_parentFolder );
        // The size is read before the transfer so progress can be reported as 0 bytes before and
        // the whole size after. FxpCopy gives no intermediate progress.
        long bytesToTransfer = this.Size;

        try
        {
          session.OnBytesProcessed( 0 );
          FtpClient.FxpCopy( sourceClient, this.Name, targetClient, target.Name );
          session.OnBytesProcessed( bytesToTransfer );
        }
        #region catch ...
        catch( Exception exception )
        {
          // Once FXP has started, any failure becomes an FtpException and no fallback to the base
          // copy is attempted.
          throw new FtpException(
            "FXP transfer did not succeed. " +
            "Please verify your server configuration or " +
            "disable FXP transfer through the FxpTransferPolicy property",
            exception );
        }
        #endregion
        finally
        {
          sourceConnection.ReleaseConnection( sourceClient );
          targetConnection.ReleaseConnection( targetClient );
        }

        // Properties are copied after a successful transfer, inside a sub-operation of the
        // session's events.
        session.Events.BeginSubOperation();
        try
        {
          this.ApplyPropertiesTo( session.Events, session.UserData, target );
        }
        finally
        {
          session.Events.EndSubOperation();
        }
      }

      return tryFxpTransfer;
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Opens an upload stream whether or not the file exists. The stream is wrapped in a
    /// NotifyStream that carries the client, so OnWriteStreamClosed can release it. On failure the
    /// client is released here, with release errors suppressed, and the error is wrapped. The
    /// parent's information is discarded in both cases, once now and again when the stream closes.
    /// </summary>
    private Stream OpenWriteAlways( bool overwrite, FileShare share )
    {
      System.Diagnostics.Debug.Assert( share != FileShare.Delete );

      FtpClient client = null;

      try
      {
        client = m_connection.AcquireConnection( m_parentFolder );

        // The representation is set on the client itself before GetUploadStream. The -1 sentinel
        // selects the connection default.
        if( m_activeRepresentationType == (RepresentationType)( -1 ) )
        {
          client.RepresentationType = m_connection.DefaultRepresentationType;
        }
        else
        {
          client.RepresentationType = m_activeRepresentationType;
        }

        // The second argument is the inverse of overwrite.
        Stream stream = client.GetUploadStream( m_name, !overwrite );
        Xceed.Utils.Streams.NotifyStream writeStream
          = new Xceed.Utils.Streams.NotifyStream( stream, client );
        writeStream.ClosingStream
          += new Xceed.Utils.Streams.ClosingStreamEventHandler( OnWriteStreamClosed );
        return writeStream;
      }
      catch( FtpIOException exception )
      {
        if( client != null )
        {
          try
          {
            m_connection.ReleaseConnection( client );
          }
          catch
          {
          }
        }

        throw new Xceed.FileSystem.FileSystemIOException(
          "An error occurred while opening a file for writing.", this, exception );
      }
      catch( Exception exception )
      {
        if( client != null )
        {
          try
          {
            m_connection.ReleaseConnection( client );
          }
          catch
          {
          }
        }

        throw new Xceed.FileSystem.FileSystemException(
          "An error occurred while opening a file for writing.", this, exception );
      }
      finally
      {
        m_connection.DiscardFolderInfo( m_parentFolder );
      }
    }

    #endregion

    #region Private Data Members

    private FtpConnection m_connection;
    /// <summary>
    /// Parent path with one leading separator and no trailing one, such as "\pub" or "\" for root
    /// files. All server calls use it to position the client.
    /// </summary>
    private string m_parentFolder;
    private string m_fullName;
    private string m_name;
    /// <summary>
    /// A value of -1 means no override. Stored values have passed Enum.IsDefined.
    /// </summary>
    private RepresentationType m_activeRepresentationType = (RepresentationType)( -1 ); // unknown RepresentationType

    #endregion
  }
}
