/*
 * Keeps a pool of logged-in FtpClient sessions for one server and caches folder listings per path.
 * CreateConnection opens, optionally secures, logs in and configures a new client.
 * AcquireConnection reuses the most recently released idle client or creates one, enters the
 * working folder and applies current settings through UpdateProperties. Callers hand the client
 * back with ReleaseConnection. m_connections holds only idle clients, guarded by
 * m_connectionsLock, and a client's Disconnected event removes it. Folder listings live in
 * m_folderInfos with a five-minute lifetime; GetItemInfo refreshes them and DiscardFolderInfo
 * marks them stale. Dispose disconnects idle clients and makes later acquires throw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Xceed.FileSystem;
using Xceed.Utils.Exceptions;

namespace Xceed.Ftp
{
  public sealed partial class FtpConnection
    : IDisposable
  {
    #region Private Members

    /// <summary>
    /// Guards m_connections and the reads of m_disposed in CheckIfDisposed and ReleaseConnection.
    /// m_folderInfos is accessed without it.
    /// </summary>
    private readonly object m_connectionsLock = new();
    /// <summary>
    /// Idle clients only, used as a stack: AcquireConnection takes the last one added.
    /// </summary>
    private readonly List<FtpClient> m_connections = new();
    /// <summary>
    /// Maps a folder path string to its VolatileFtpFolderInfo. Entries are marked stale but never
    /// removed.
    /// </summary>
    private readonly Hashtable m_folderInfos = new();

    #endregion

    #region Public Methods

    /// <summary>
    /// Uses the argument-less AcquireConnection, which always opens a fresh session and never
    /// reuses the pool. A successful test therefore leaves one more logged-in client pooled, and
    /// connection or login errors propagate.
    /// </summary>
    public void TestConnection()
    {
      // acquire a connection and release it back into the free connection pool

      this.ReleaseConnection( this.AcquireConnection() );
    }

    /// <summary>
    /// Disconnects only idle pooled clients. Clients currently acquired stay connected.
    /// </summary>
    public void CloseConnections()
    {
      this.ClearConnections();
    }

    #endregion

    #region Public Events

    /// <summary>
    /// Re-raised from every client created here, with this connection as the sender.
    /// </summary>
    public event ParsingListingLineEventHandler ParsingListingLine;
    public event CertificateReceivedEventHandler CertificateReceived;
    public event CertificateRequiredEventHandler CertificateRequired;

    #endregion

    #region Internal Methods

    /// <summary>
    /// Always creates a new client, checking disposal inside CreateConnection. It skips the pool
    /// and any folder change.
    /// </summary>
    internal FtpClient AcquireConnection()
    {
      FtpClient result = this.CreateConnection();
      this.UpdateProperties( result );

      return result;
    }

    internal FtpClient AcquireConnection( string workingFolder )
    {
      return this.AcquireConnection( workingFolder, false );
    }

    /// <summary>
    /// Pops an idle client or creates one, then enters workingFolder. If that fails, the client
    /// goes back to the pool. With ignoreNonExisting the method returns null for any failure of
    /// ChangeCurrentFolder, not only a missing folder; otherwise the exception is rethrown.
    /// </summary>
    internal FtpClient AcquireConnection( string workingFolder, bool ignoreNonExisting )
    {
      this.CheckIfDisposed();

      FtpClient client = null;

      // try to fetch a free connection from the stack

      lock( m_connectionsLock )
      {
        if( m_connections.Count > 0 )
        {
          // Taking the last element makes the pool LIFO, so the most recently used session is
          // reused first.
          client = m_connections[ m_connections.Count - 1 ];
          m_connections.RemoveAt( m_connections.Count - 1 );
        }
      }

      // check if there is a connection we can use

      if( client == null )
      {
        // create a new connection to the FTP server

        client = this.CreateConnection();
      }

      // navigate to the working folder

      try
      {
        client.ChangeCurrentFolder( workingFolder );
      }
      catch
      {
        // return the connection back into the free pool

        this.ReleaseConnection( client );

        if( ignoreNonExisting == true )
          return null;

        throw;
      }

      // Runs after the folder change so the client carries the settings current at hand-out time.
      this.UpdateProperties( client );

      return client;
    }

    /// <summary>
    /// Pools the client only if it is still connected and the connection is not disposed. In either
    /// other case it is simply not added back.
    /// </summary>
    internal void ReleaseConnection( FtpClient client )
    {
      if( client.Connected == true )
      {
        lock( m_connectionsLock )
        {
          if( m_disposed == false )
          {
            m_connections.Add( client );
          }
        }
      }
    }

    #endregion

    #region Internal Folder Information Cache-Related Methods

    /// <summary>
    /// A null name throws. A null folder or empty name means the current folder and returns
    /// FtpItemInfo.Empty. Otherwise the cached listing is used, or fetched when missing or expired.
    /// Null is returned when the folder cannot be entered.
    /// </summary>
    internal FtpItemInfo GetItemInfo( string workingFolder, string name )
    {
      if( name == null )
        throw new ArgumentNullException( "name" );

      // we are requesting information about the current folder item

      if( workingFolder == null || name.Length == 0 )
        return FtpItemInfo.Empty;

      VolatileFtpFolderInfo folderInfo = null;

      // determine which search method to use

      if( m_folderInfos.Contains( workingFolder ) == true )
      {
        folderInfo = m_folderInfos[ workingFolder ] as VolatileFtpFolderInfo;
      }

      // An expired entry is refreshed in place with Update, so the existing object stays in the
      // table.
      if( folderInfo == null || folderInfo.Expired == true )
      {
        FtpClient client = this.AcquireConnection( workingFolder, true );
        FtpItemInfoList folderItems = null;

        // Null here means the folder could not be entered, which differs from the Empty result
        // above.
        if( client == null )
          return null;

        try
        {
          folderItems = client.GetFolderContents();
        }
        catch( Exception exception )
        {
          // The finally block returns the client to the pool before this wrapped exception leaves
          // the method.
          throw new FileSystemIOException( "An error occured while retrieving a folder's listing information.", new FtpFolder( this, workingFolder ), exception );
        }
        finally
        {
          this.ReleaseConnection( client );
        }

        // create the folder info object

        if( folderInfo == null )
        {
          folderInfo = new VolatileFtpFolderInfo( folderItems, DefaultItemInfoDuration );
          m_folderInfos.Add( workingFolder, folderInfo );
        }
        else
        {
          folderInfo.Update( folderItems, DefaultItemInfoDuration );
        }
      }

      // retrieve the item

      return folderInfo.GetItemInfo( name );
    }

    /// <summary>
    /// A cached, unexpired listing counts as proof of existence with no network call. Otherwise
    /// existence is tested by entering the folder on a pooled or new client.
    /// </summary>
    internal bool FolderExists( string workingFolder )
    {
      if( workingFolder == null )
        throw new ArgumentNullException( "workingFolder" );

      if( m_folderInfos.Contains( workingFolder ) == true
              && ( m_folderInfos[ workingFolder ] as VolatileFtpFolderInfo ).Expired == false )
        return true;

      FtpClient client = this.AcquireConnection( workingFolder, true );

      if( client == null )
        return false;

      this.ReleaseConnection( client );

      return true;
    }

    /// <summary>
    /// Stores a listing the caller already obtained, with the default lifetime, replacing the
    /// entry's contents or adding a new one.
    /// </summary>
    internal void UpdateFolderInfo( string workingFolder, FtpItemInfoList items )
    {
      if( m_folderInfos.Contains( workingFolder ) == true )
      {
        ( m_folderInfos[ workingFolder ] as VolatileFtpFolderInfo ).Update( items, DefaultItemInfoDuration );
      }
      else
      {
        VolatileFtpFolderInfo folderInfo = new VolatileFtpFolderInfo( items, DefaultItemInfoDuration );
        m_folderInfos.Add( workingFolder, folderInfo );
      }
    }

    /// <summary>
    /// Marks the folder's entry and every entry under it as discarded, so the next GetItemInfo or
    /// FolderExists refetches them.
    /// </summary>
    internal void DiscardFolderInfo( string workingFolder )
    {
      if( workingFolder == null )
        throw new ArgumentNullException( "workingFolder" );

      // search for the keys and subkeys belonging to this specific folder

      ArrayList toDiscard = new ArrayList();
      ICollection keys = m_folderInfos.Keys;
      string prefix = workingFolder;

      // use the proper directory separator

      if( prefix.Equals( Path.DirectorySeparatorChar.ToString( System.Globalization.CultureInfo.InvariantCulture ) ) == false )
        prefix = prefix + Path.DirectorySeparatorChar.ToString( System.Globalization.CultureInfo.InvariantCulture );

      // subpaths have to be updated

      foreach( string key in keys )
      {
        if( key.StartsWith( prefix ) )
        {
          toDiscard.Add( m_folderInfos[ key ] );
        }
      }

      // the folder info itself has to be updated

      if( m_folderInfos.Contains( workingFolder ) == true )
      {
        toDiscard.Add( m_folderInfos[ workingFolder ] );
      }

      // discard the specific folders

      for( int i = 0; i < toDiscard.Count; i++ )
      {
        // Entries that are not VolatileFtpFolderInfo are skipped.
        if( toDiscard[ i ] is VolatileFtpFolderInfo folderInfo )
        {
          folderInfo.Discard();
        }
      }

    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Replaces the client's parsers with new instances of the connection's parser types, then
    /// copies the per-acquire settings. It then fills in host name, server address and port from
    /// the connected client.
    /// </summary>
    private void UpdateProperties( FtpClient client )
    {
      client.ListingParsers.Clear();

      foreach( FtpListingParser parser in this.ListingParsers )
      {
        try
        {
          // this is a little convoluted, but we need to create a copy of every listing
          // parser stored in the connection specifically for the client object.
          // we do this by calling the listing parser's constructor via reflection.

          FtpListingParser copy = (FtpListingParser) Activator.CreateInstance( parser.GetType() );
          client.ListingParsers.Add( copy );
        }
        catch( TargetInvocationException exception )
        {
          // Rethrows the exception raised inside the parser's constructor instead of the
          // reflection wrapper.
          throw exception.InnerException;
        }
        catch( MissingMethodException )
        {
          // Activator.CreateInstance throws MissingMethodException when the parser type has no
          // public parameterless constructor.
          throw new NotSupportedException( "An FtpListingParser-derived classes must implement a parameterless constructor in order to be used with an FtpConnection." );
        }
        catch( Exception exception )
        {
          throw new FtpInternalException( "An unexpected error occurred while creating a copy of an FtpListingParser.", exception );
        }
      }

      // update each property

      client.Encoding = this.Encoding;
      client.LocalDataAddress = this.LocalDataAddress;
      client.PassiveTransfer = this.PassiveTransfer;
      client.PreAllocateStorage = this.PreAllocateStorage;
      client.SendTypeCommand = this.SendTypeCommand;
      client.ServerFolderSeparator = this.ServerFolderSeparator;
      client.Timeout = this.Timeout;
      client.KeepAliveInterval = this.KeepAliveInterval;
      client.FxpPassiveTransfer = this.FxpPassiveTransfer;
      client.SendTelnetInterruptSignal = this.SendTelnetInterruptSignal;

      // Fills the host name when the connection was built from an endpoint.
      if( string.IsNullOrEmpty( m_hostName ) )
        m_hostName = client.HostName;

      if( m_serverAddress != null )
        m_serverAddress = client.ServerAddress;
      // Records the port actually used, for example the client's default when m_port was 0.
      if( client.ServerAddress != null )
        m_port = client.ServerAddress.Port;
    }

    /// <summary>
    /// Handlers are attached before Connect so certificate events raised during the handshake reach
    /// this connection's subscribers. Steps run in a fixed order: connect, explicit authentication,
    /// login, transfer mode, listing method, then clearing the command channel. On any failure the
    /// exception is rethrown.
    /// </summary>
    private FtpClient CreateConnection()
    {
      this.CheckIfDisposed();

      FtpClient client = new();

      client.Disconnected += this.FtpClient_Disconnected;
      client.ParsingListingLine += this.FtpClient_ParsingListingLine;
      client.CertificateRequired += this.FtpClient_CertificateRequired;
      client.CertificateReceived += this.FtpClient_CertificateReceived;

      client.TraceWriter = m_traceWriter;
      client.Encoding = Encoding;

      client.LocalAddress = LocalAddress;

      client.Proxy = this.Proxy;
      client.ServerFolderSeparator = this.ServerFolderSeparator;
      client.Timeout = Timeout;
      client.SynchronizingObject = m_synchronizingObject;
      client.UseRemoteAddress = this.UseRemoteAddress;

      try
      {
        if( m_serverAddress == null )
        {
          // Connects plainly when there is no authentication or when it is explicit. Only implicit
          // SSL secures the socket during Connect, defaulting to port 990 when m_port is 0.
          if( ( m_authenticationMethod == AuthenticationMethod.None ) || ( m_implicitSsl == false ) )
          {
            // Port 0 lets the client choose its own default port.
            if( m_port == 0 )
              client.Connect( m_hostName );
            else
              client.Connect( m_hostName, m_port );
          }
          else
          {
            client.Connect( m_hostName, m_port == 0 ? 990 : m_port, m_authenticationMethod, m_verificationFlags, m_clientCertificate );
          }
        }
        else
        {
          client.Connect( m_serverAddress );
        }
      }
      catch
      {
        // Detaches everything so a client that failed to connect keeps no reference to this
        // connection.
        client.TraceWriter = null;

        client.CertificateReceived -= this.FtpClient_CertificateReceived;
        client.CertificateRequired -= this.FtpClient_CertificateRequired;

        client.ParsingListingLine -= this.FtpClient_ParsingListingLine;
        client.Disconnected -= this.FtpClient_Disconnected;

        throw;
      }

      try
      {
        // Explicit SSL/TLS is negotiated after the plain connect and before credentials are sent.
        if( ( m_authenticationMethod != AuthenticationMethod.None ) && ( m_implicitSsl == false ) )
        {
          client.Authenticate( m_authenticationMethod, m_verificationFlags, m_clientCertificate, m_dataChannelProtection );
        }

        if( m_userName == null )
        {
          client.Login();
        }
        else
        {
          client.Login( m_userName, m_password );
        }

        // Stream is left alone, so no mode command is sent for it.
        if( m_transferMode != TransferMode.Stream )
        {
          client.ChangeTransferMode( m_transferMode );
        }

        if( m_listingMethod != client.ListingMethod )
          client.ChangeListingMethod( m_listingMethod );

        // Runs after login, so the credentials were sent over the secured channel.
        if( ( m_authenticationMethod != AuthenticationMethod.None ) && ( this.ClearCommandChannel == true ) )
        {
          client.ClearCommandChannel();
        }

        return client;
      }
      catch
      {
        // Disconnect errors are swallowed so the original failure is the one rethrown.
        try
        {
          client.Disconnect();
        }
        catch
        {
        }

        throw;
      }
    }

    /// <summary>
    /// Takes a snapshot of the pool under the lock and disconnects outside it, so network calls do
    /// not hold the lock. Disconnect errors are ignored.
    /// </summary>
    private void ClearConnections()
    {
      List<FtpClient> clients = new();

      // free the connections within the lock ( so the DLL still works )

      lock( m_connectionsLock )
      {
        clients.AddRange( m_connections );
        m_connections.Clear();
      }

      // disconnect everything from the server

      foreach( FtpClient client in clients )
      {
        if( client.Connected == true )
        {
          try
          {
            client.Disconnect();
          }
          catch
          {
          }
        }
      }
    }

    #endregion

    #region Event Handlers

    private void FtpClient_ParsingListingLine( object sender, ParsingListingLineEventArgs e )
    {
      // Copying to a local avoids a race with a subscriber removing itself between the null check
      // and the call.
      ParsingListingLineEventHandler handler = this.ParsingListingLine;
      if( handler != null )
        handler( this, e );
    }

    /// <summary>
    /// Removes the client from the pool, a no-op if it is currently acquired, and detaches every
    /// handler, so a dropped client is never handed out again.
    /// </summary>
    private void FtpClient_Disconnected( object sender, EventArgs e )
    {
      FtpClient client = sender as FtpClient;
      if( client != null )
      {
        lock( m_connectionsLock )
        {
          m_connections.Remove( client );
        }

        client.TraceWriter = null;

        client.CertificateReceived -= this.FtpClient_CertificateReceived;
        client.CertificateRequired -= this.FtpClient_CertificateRequired;

        client.ParsingListingLine -= this.FtpClient_ParsingListingLine;
        client.Disconnected -= this.FtpClient_Disconnected;
      }
    }

    private void FtpClient_CertificateRequired( object sender, CertificateRequiredEventArgs e )
    {
      CertificateRequiredEventHandler handler = this.CertificateRequired;
      if( handler != null )
        handler( this, e );
    }

    private void FtpClient_CertificateReceived( object sender, CertificateReceivedEventArgs e )
    {
      CertificateReceivedEventHandler handler = this.CertificateReceived;
      if( handler != null )
        handler( this, e );
    }

    private void OnWaitingForAsyncOperation()
    {
      this.WaitingForAsyncOperation?.Invoke( this, EventArgs.Empty );
    }

    #endregion

    #region IDisposable Implementation

    /// <summary>
    /// Only the disposing path touches the pooled clients. The finalizer path just clears fields
    /// and sets the flag. Later calls do nothing because of m_disposed.
    /// </summary>
    private void Dispose( bool disposing )
    {
      if( m_disposed == false )
      {
        if( disposing == true )
        {
          // disconnect any open connections

          List<FtpClient> clients = new();

          // free the connections within the lock ( so the DLL still works )

          lock( m_connectionsLock )
          {
            clients.AddRange( m_connections );
            m_connections.Clear();
          }

          // disconnect everything from the server

          foreach( FtpClient client in clients )
          {
            try
            {
              if( client.Connected == true )
                client.Disconnect();
            }
            catch
            {
            }
          }
        }

        m_localAddress = null;
        m_localDataAddress = null;
        m_traceWriter = null;

        // From here CheckIfDisposed throws and ReleaseConnection stops re-pooling clients.
        m_disposed = true;
      }
    }

    /// <summary>
    /// Finalization is suppressed because cleanup has already run.
    /// </summary>
    public void Dispose()
    {
      this.Dispose( true );
      GC.SuppressFinalize( this );
    }

    ~FtpConnection()
    {
      this.Dispose( false );
    }

    /// <summary>
    /// Called at the start of acquires and most setters.
    /// </summary>
    private void CheckIfDisposed()
    {
      lock( m_connectionsLock )
      {
        if( m_disposed == true )
        {
          throw new ObjectDisposedException( "FtpConnection" );
        }
      }
    }

    #endregion

  }
}
