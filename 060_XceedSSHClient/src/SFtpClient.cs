using System;
using System.Collections.Generic;
using System.IO;
using Xceed.SSH.Core;
using Xceed.SSH.Protocols;
using Xceed.SSH.SFtp;
using Xceed.Utils.Paths;
using ISSHTraceWriter = Xceed.SSH.Core.ISSHTraceWriter;

namespace Xceed.SSH.Client
{
  /// <summary>
  /// The SFtpClient class helps you connect to and transfer files to a remote computer using the SFtp file transfer protocol.
  /// This class represents the client side of the protocol as described in draft versions 4 and 5 of the sftp-filexfer RFC.
  /// This class also supports Sftp protocol version 6.
  /// </summary>
  /// <remarks>
  /// <para>
  /// Usage:
  ///   1. Instantiate an SSHClient object
  ///   2. Connect to a server by calling SSHClient.Connect
  ///   3. Create a new SFtpClient object
  ///   4. Call SFtpClient.Connect, passing the previously-created and connected SSHClient object as the argument to the method
  ///   5. Use the methods below to interact with the remote server
  ///   6. Call SFtpClient.Disconnect
  ///   7. Call SSHClient.Disconnect
  /// </para>
  /// </remarks>
  public class SFtpClient
  {
    // Public Constants

    /// <summary>
    /// The default maximum size of packets to receive from the server.
    /// </summary>
    public const int DefaultMaximumReceivePacketSize = 1048576;

    /// <summary>
    /// The default sharing mode used when opening a file for reading.
    /// </summary>
    public const FileShare DefaultReadFileShare = FileShare.Read | FileShare.Write | FileShare.Delete;

    /// <summary>
    /// The default sharing mode used when opening a file for writing.
    /// </summary>
    public const FileShare DefaultWriteFileShare = FileShare.Read | FileShare.Write | FileShare.Delete;

    // Public Events

    /// <summary>
    /// Raised when a new read stream is being initialized.
    /// </summary>
    public event InitializingSFtpReadStreamEventHandler InitializingSFtpReadStream;

    // Public Properties

    /// <summary>
    /// The SSHClient associated with this SFtpClient instance.
    /// </summary>
    public SSHClient SSHClient
    {
      get { return this.SshClientInternal; }
    }

    /// <summary>
    /// The SSH connection protocol channel used by the SFtp protocol.
    /// </summary>
    public SSHConnectionProtocolChannel Channel
    {
      get { return this.ChannelInternal; }
    }

    /// <summary>
    /// The SFtp protocol instance used by this class.
    /// </summary>
    public Xceed.SSH.SFtp.SFtp SFtp
    {
      get { return this.SFtpInternal; }
    }

    /// <summary>
    /// Returns if the SFtpClient is connected to the server.
    /// </summary>
    public bool Connected
    {
      get { return ((this.SFtpInternal != null) && this.SFtpInternal.Connected); }
    }

    /// <summary>
    /// This is the version of the SFtp protocol that the client supports.
    /// </summary>
    public int SFtpClientProtocolVersion
    {
      get
      {
        int retval = -1;

        if( ( this.SFtpInternal != null ) && ( this.SFtpInternal.ClientVersion != null ) )
        {
          retval = this.SFtpInternal.ClientVersion.Version;
        }

        return retval;
      }
    }

    /// <summary>
    /// This is the version of the SFtp protocol that the server supports.
    /// </summary>
    public int SFtpServerProtocolVersion
    {
      get
      {
        int retval = -1;

        if( this.SFtpInternal != null )
        {
          retval = this.SFtpInternal.EffectiveServerVersion;
        }

        return retval;
      }
    }

    /// <summary>
    /// Gets or sets the maximum value that the local window will grow to before the channel can no longer receive data.
    /// </summary>
    public long LocalWindowAdjustmentThreshold
    {
      get { return this.LocalWindowAdjustmentThresholdInternal; }
      set { this.LocalWindowAdjustmentThresholdInternal = value; }
    }

    /// <summary>
    /// Gets or sets the initial size of the local window to be requested when the SFtpClient opens a channel.
    /// </summary>
    public long LocalWindowInitialSize
    {
      get { return this.LocalWindowInitialSizeInternal; }
      set { this.LocalWindowInitialSizeInternal = value; }
    }

    /// <summary>
    /// Gets or sets the desired size of the local window.
    /// </summary>
    public long LocalWindowTargetSize
    {
      get { return this.LocalWindowTargetSizeInternal; }
      set { this.LocalWindowTargetSizeInternal = value; }
    }

    /// <summary>
    /// Gets or sets the maximum size of packets to receive from the server.
    /// </summary>
    public int MaximumReceivePacketSize
    {
      get { return this.MaximumReceivePacketSizeInternal; }
      set { this.MaximumReceivePacketSizeInternal = value; }
    }

    // Protected Fields

    /// <summary>
    /// The SSHClient associated with this SFtpClient instance.
    /// </summary>
    protected SSHClient SshClientInternal;

    /// <summary>
    /// The SFtp protocol instance used by this class.
    /// </summary>
    protected Xceed.SSH.SFtp.SFtp SFtpInternal;

    /// <summary>
    /// The SSH connection protocol channel used by the SFtp protocol.
    /// </summary>
    protected SSHConnectionProtocolChannel ChannelInternal;

    /// <summary>
    /// The initial size in bytes that the local window should be set to.
    /// </summary>
    protected long LocalWindowInitialSizeInternal;

    /// <summary>
    /// The number of bytes by which the local window should grow before being increased.
    /// </summary>
    protected long LocalWindowAdjustmentThresholdInternal;

    /// <summary>
    /// The desired size in bytes of the local window.
    /// </summary>
    protected long LocalWindowTargetSizeInternal;

    /// <summary>
    /// The maximum size of packets that the channel will receive.
    /// </summary>
    protected int MaximumReceivePacketSizeInternal;

    /// <summary>
    /// A manager object responsible for writing and reading packets from the server.
    /// </summary>
    protected SSHPacketIOManager PacketIOManagerInternal;

    /// <summary>
    /// A protocol instance that operates at the connection level.
    /// </summary>
    protected SSHConnectionProtocol ConnectionProtocolInternal;

    /// <summary>
    /// A manager object responsible for writing and reading SFtp packets using the interface expected by the SFtp class.
    /// </summary>
    protected SFtpPacketIOManager SFTPPacketIOManagerInternal;

    /// <summary>
    /// The result of GetRealPath( "", RealPathControl.Absolute ).
    /// Used to convert relative paths to absolute paths.
    /// </summary>
    protected string AbsoluteHomePathInternal;

    // Default Constructor

    /// <summary>
    /// Default constructor.
    /// </summary>
    public SFtpClient()
    {
      this.SFTPPacketIOManagerInternal = new SFtpPacketIOManager();

      // The window values are int.MaxValue and half of it; Connect casts them to int, so a larger
      // value set through the properties would overflow the cast.
      this.LocalWindowInitialSizeInternal = 2147483647;
      this.LocalWindowAdjustmentThresholdInternal = 1073741823;
      this.LocalWindowTargetSizeInternal = 2147483647;
      this.MaximumReceivePacketSizeInternal = SFtpClient.DefaultMaximumReceivePacketSize;
    }

    // Path Conversion

    /// <summary>
    /// Converts an SFtp path to a file system path.
    /// </summary>
    /// <param name="sftpPath">The SFtp path to convert</param>
    /// <returns>The file system path, or an empty string if the path is null or empty</returns>
    public static string ToFileSystemPath( string sftpPath )
    {
      if( string.IsNullOrEmpty( sftpPath ) )
        return string.Empty;

      string retval = sftpPath.Replace( '/', Xceed.Utils.Paths.Path.DirectorySeparatorChar );

      return retval;
    }

    /// <summary>
    /// Converts an SFtp path to a file system directory path ending with a separator.
    /// </summary>
    /// <param name="sftpPath">The SFtp path to convert</param>
    /// <returns>The file system directory path</returns>
    public static string ToFileSystemDirectory( string sftpPath )
    {
      string retval = SFtpClient.ToFileSystemPath( sftpPath );

      // A separator is always appended, so an empty or null input yields a bare separator.
      retval += Xceed.Utils.Paths.Path.DirectorySeparatorChar.ToString();

      return retval;
    }

    /// <summary>
    /// Converts a file system path to an SFtp path.
    /// </summary>
    /// <param name="fileSystemPath">The file system path to convert</param>
    /// <returns>The SFtp path, or an empty string if the path is null or empty</returns>
    public static string ToSftpPath( string fileSystemPath )
    {
      if( string.IsNullOrEmpty( fileSystemPath ) )
        return string.Empty;

      string retval = fileSystemPath.Replace( Xceed.Utils.Paths.Path.DirectorySeparatorChar, '/' );

      return retval;
    }

    /// <summary>
    /// Converts a file system path to an SFtp directory path without a trailing slash, unless it is the root.
    /// </summary>
    /// <param name="fileSystemPath">The file system path to convert</param>
    /// <returns>The SFtp directory path</returns>
    public static string ToSftpDirectory( string fileSystemPath )
    {
      string retval = SFtpClient.ToSftpPath( fileSystemPath );

      // Trailing slashes are stripped except for the root, so "/a/b/" becomes "/a/b" while "/"
      // stays "/".
      if( !retval.Equals( "/" ) )
      {
        retval = retval.TrimEnd( '/' );
      }

      return retval;
    }

    // Method to connect the underlying SSHConnectionProtocol sftp. This must be called first.
    public void Connect( SSHClient sshClient )
    {
      this.Connect( sshClient, 0 );
    }

    /// <summary>
    /// Connects the SFtpClient to the server using the protocol version specified.
    /// </summary>
    /// <param name="sftpVersion">
    /// An int value representing the SFtp protocol version to use. Valid range: [0, 6]
    /// </param>
    /// <seealso cref="SSHClient"/>
    /// <seealso cref="Connect(SSHClient)"/>
    /// <seealso cref="SFtpClientProtocolVersion"/>
    /// <seealso cref="SFtpServerProtocolVersion"/>
    /// <seealso cref="Disconnect"/>
    public void Connect( SSHClient sshClient, int sftpVersion )
    {
      this.SshClientInternal = sshClient;

      var connectionProtocol = sshClient.ConnectionProtocol;
      this.ConnectionProtocolInternal = connectionProtocol;

      this.PacketIOManagerInternal = sshClient.ConnectionProtocol.ConnectionManager.PacketIOManager;

      SSHConnectionProtocol sshConnectionProtocol = sshClient.ConnectionProtocol;

      if( sshConnectionProtocol == null )
        throw new SSHException( "Cannot connect SFTP. SSHConnectionProtocol is null." );

      // Window size and threshold are narrowed to int for the channel, while the target size stays
      // long.
      int channelWindowInitialSize = (int)this.LocalWindowInitialSizeInternal;
      int channelMaximumPacketSize = this.MaximumReceivePacketSizeInternal;
      int channelWindowAdjustmentThreshold = (int)this.LocalWindowAdjustmentThresholdInternal;
      long channelWindowTargetSize = this.LocalWindowTargetSizeInternal;

      SSHTransportLayerProtocol transportLayerProtocol = sshClient.TransportLayerProtocol;
      SSHIdentificationStringByteReader serverStringReader = transportLayerProtocol.ServerSSHIdentificationString;
      ISSHTraceWriter traceWriter = sshClient.ConnectionProtocol.ConnectionManager.TraceWriter;
      // The initial window and maximum packet size may be replaced here based on the server
      // identification string, so the channel may open with values other than the configured ones.
      SSHConnectionProtocol.OverrideChannelParameters( ref channelWindowInitialSize, ref channelMaximumPacketSize, serverStringReader, traceWriter );

      SSHConnectionProtocolChannel channel = null;

      try
      {
        channel = sshConnectionProtocol.OpenInteractiveSessionChannel( channelWindowInitialSize, channelWindowAdjustmentThreshold, channelWindowTargetSize, channelMaximumPacketSize );
        sshConnectionProtocol.StartSubsystem( channel, "sftp" );
      }
      catch( Exception )
      {
        // Cannot communicate with the server, so close everything
        if( sshClient.Connected )
        {
          sshConnectionProtocol.CloseChannel( channel );
        }

        throw;
      }

      // The channel is stored only after the sftp subsystem has started, so a failure above leaves
      // the client without a channel.
      this.ChannelInternal = channel;
      this.SFtpInternal = new Xceed.SSH.SFtp.SFtp();

      try
      {
        this.SFTPPacketIOManagerInternal.DoConnect( channel, this.PacketIOManagerInternal, this.SFtpInternal );

        SSHConnectionManager connectionManager = sshClient.ConnectionProtocol.ConnectionManager;
        ISSHSequenceNumberGenerator localSequenceNumberGenerator = connectionManager.SendSequenceNumberGenerator;

        // The requested version is clamped into 0..6; for example 9 becomes 6 and -1 becomes 0.
        if( sftpVersion <= 0 )
        {
          sftpVersion = 0;
        }
        else if( sftpVersion >= 6 )
        {
          sftpVersion = 6;
        }

        this.SFtpInternal.Connect( sftpVersion, this.SFTPPacketIOManagerInternal, localSequenceNumberGenerator );
      }
      catch( Exception )
      {
        // Any failure after the SFtp object exists goes through Disconnect so the channel and
        // packet manager are released before the exception is rethrown.
        this.Disconnect();
        throw;
      }
    }

    /// <summary>
    /// Disconnects the SFtpClient from the server.
    /// </summary>
    /// <remarks>
    /// If the underlying SSHClient is still connected, the end of the channel is signaled and the channel is closed.
    /// The SFtp protocol and its packet manager are then disconnected and the SFtp objects are released.
    /// Any exceptions thrown along the way are collected and written to the ISSHTraceWriter; they are not rethrown.
    /// The underlying SSHClient is not disconnected.
    /// </remarks>
    /// <seealso cref="Connect(SSHClient)"/>
    public void Disconnect()
    {
      // Disconnect does nothing unless Connected, which depends on SFtpInternal; calling it twice
      // is therefore harmless.
      if( !this.Connected )
        return;

      var tracer = this.PacketIOManagerInternal.ConnectionManager.TraceWriter;
      tracer.WriteLine( "SFtpClient.Disconnect(). Channel: {0}", this.ChannelInternal.ToString() );

      SSHConnectionProtocol connectionProtocol = this.SshClientInternal.ConnectionProtocol;
      List<Exception> exceptions = null;

      // If the SSH session already dropped, no EOF or close messages are sent and only local
      // objects are torn down.
      if( !this.SshClientInternal.Connected )
        connectionProtocol = null;

      if( connectionProtocol != null )
      {
        // Each teardown step has its own try so a failure in one never stops the later steps;
        // errors are only traced, never rethrown.
        try
        {
          connectionProtocol.SignalChannelEof( this.ChannelInternal );
        }
        catch( Exception ex )
        {
          if( exceptions == null )
            exceptions = new List<Exception>();

          exceptions.Add( ex );
        }

        try
        {
          connectionProtocol.CloseChannel( this.ChannelInternal );
        }
        catch( Exception ex )
        {
          if( exceptions == null )
            exceptions = new List<Exception>();

          exceptions.Add( ex );
        }
      }

      try
      {
        this.SFtpInternal.Disconnect();
      }
      catch( Exception ex )
      {
        if( exceptions == null )
          exceptions = new List<Exception>();

        exceptions.Add( ex );
      }

      try
      {
        this.SFTPPacketIOManagerInternal.DoDisconnect();
      }
      catch( Exception ex )
      {
        if( exceptions == null )
          exceptions = new List<Exception>();

        exceptions.Add( ex );
      }

      // Clearing SFtpInternal makes Connected false, so later operations fail in
      // ValidateConnection and a second Disconnect returns at once.
      this.SFtpInternal = null;
      this.SshClientInternal = null;

      // some exceptions occurred
      if( exceptions != null )
      {
        int index = 1;
        tracer.WriteLine( "SFtpClient.Disconnect(): threw one or more exceptions but it can be safely ignored. SFtpClient will still disconnect. Exception log is below." );

        foreach( var exception in exceptions )
        {
          tracer.WriteLine( "{0}. {1}: {2}\n{3}", index, exception.GetType().FullName, exception.Message, exception.StackTrace );

          var inner = exception.InnerException;
          // Every level of inner exception is traced under the same index as its outer exception.
          while( inner != null )
          {
            tracer.WriteLine( "{0}. Inner exception: {1}: {2}\n{3}", index, inner.GetType().FullName, inner.Message, inner.StackTrace );
            inner = inner.InnerException;
          }

          index++;
        }
      }
    }

    /// <summary>
    /// Ensures that the SFtpClient is connected to the server.
    /// </summary>
    /// <exception cref="System.InvalidOperationException">
    /// Thrown when SFtpClient is disconnected.
    /// </exception>
    public void ValidateConnection()
    {
      if( !this.Connected )
        throw new InvalidOperationException( "The operation cannot be performed because the SFtpClient is not connected to the server." );
    }

    /// <summary>
    /// Gets the real path of the file or folder given by 'path' + 'composePaths' from the server.
    /// </summary>
    /// <remarks>
    /// The path and the compose paths are first converted to SFtp paths.
    /// 
    /// If the server supports SFtp V6 or higher, the real path and the attributes are requested in a single call.
    /// If that call fails with a NotFound or NoSuchPath status, the path is resolved as for older versions;
    /// any other failure is thrown.
    /// 
    /// Otherwise, the compose paths are appended to the path (an absolute compose path replaces it), a relative
    /// result is prefixed with the absolute home path, and the real path is requested again. If the server
    /// returns no path, the composed path is used. If no attributes were obtained, a new Attrs is created
    /// for the server version.
    /// </remarks>
    /// <param name="path">
    /// The first file part to query.
    /// </param>
    /// <param name="attributes">
    /// If successful, the attributes of the file.
    /// </param>
    /// <param name="composePaths">
    /// One or more other file paths to query in addition to path.
    /// </param>
    /// <returns>
    /// If successful, the real path of the file + ComposePaths.
    /// </returns>
    public string GetRealPath( string path, out Attrs attributes, params string[] composePaths )
    {
      // Paths are turned into forward-slash form before going to the server; the compose array
      // passed in is rewritten in place.
      path = SFtpClient.ToSftpPath( path );
      for( int i = 0, n = composePaths.Length; i < n; i++ )
      {
        composePaths[i] = SFtpClient.ToSftpPath( composePaths[i] );
      }

      int serverVersion = this.SFtpInternal.EffectiveServerVersion;
      bool gettingAttributes = true;
      string realPath = null;

      // From server version 6 the path and attributes come back in one request with the compose
      // paths resolved by the server.
      if( serverVersion >= 6 )
      {
        SFtpStatusResponseException sftpException;

        realPath = this.SFtpInternal.GetRealPath( path, SFtpConstants.RealPathControl.DesiredAttributes, out attributes, out sftpException, composePaths );

        if( realPath != null )
        {
          realPath = SFtpClient.ToFileSystemPath( realPath );
          gettingAttributes = false;
        }
        else if( ( sftpException != null ) && ( ( sftpException.StatusResponse.Code == SFtpConstants.StatusResponse.NotFound ) ||
                                                ( sftpException.StatusResponse.Code == SFtpConstants.StatusResponse.NoSuchPath ) ) )
        {
          gettingAttributes = true;
        }
        else
        {
          throw sftpException;
        }
      }
      else
      {
        gettingAttributes = true;
        attributes = null;
      }

      if( gettingAttributes )
      {
        // Compose paths are appended left to right, and an absolute one restarts the chain; for
        // example "a" then "b" then "/x" then "y" gives "/x/y".
        foreach( var composePath in composePaths )
        {
          if( !string.IsNullOrEmpty( composePath ) )
          {
            if( composePath[0] == '/' )
            {
              path = composePath; // Abolute path we already have the top path.
            }
            else
            {
              path = string.Format( "{0}/{1}", path.TrimEnd( '/' ), composePath );
            }
          }
        }

        // A relative or empty path is made absolute with the home directory, which is fetched once
        // per client and cached with a trailing slash.
        if( path.Length == 0 || path[0] != '/' )
        {
          if( this.AbsoluteHomePathInternal == null )
          {
            Attrs dummyAttributes = new Attrs();

            this.AbsoluteHomePathInternal = this.SFtpInternal.GetRealPath( "", SFtpConstants.RealPathControl.Absolute, ref dummyAttributes );

            if( !this.AbsoluteHomePathInternal.EndsWith( "/", StringComparison.OrdinalIgnoreCase ) )
            {
              this.AbsoluteHomePathInternal += "/";
            }
          }

          path = this.AbsoluteHomePathInternal + path;
        }

        SFtpStatusResponseException exception = null;
        SSHPacketPayload statusPacket = null;

        realPath = this.SFtpInternal.GetRealPath( path, SFtpConstants.RealPathControl.DesiredAttributes, false, true, ref statusPacket, ref attributes, ref exception );

        // When the server returns no path, the composed path is used as is, so an item that does
        // not exist still yields a path.
        if( string.IsNullOrEmpty( realPath ) )
        {
          realPath = path;
        }

        realPath = SFtpClient.ToFileSystemPath( realPath );

        // Callers always get a non-null Attrs; when the server sent none, an empty one stamped
        // with the server version is returned.
        if( attributes == null )
        {
          attributes = new Attrs();
          attributes.Version = serverVersion;
        }
      }

      return realPath;
    }

    /// <summary>
    /// This method retrieves attributes from a path that is expected to be a directory
    /// </summary>
    /// <param name="path">The path to the directory from which to retrieve the attributes</param>
    /// <param name="desiredAttributes">The specific attributes to retrieve</param>
    /// <returns>The Attrs object containing the attributes retrieved</returns>
    public Attrs GetFolderAttributes( string path, SFtpConstants.ValidAttributeFlags desiredAttributes )
    {
      path = SFtpClient.ToSftpPath( path );

      var retval = this.SFtpInternal.GetItemAttributes( path, desiredAttributes );

      return retval;
    }

    /// <summary>
    /// This method retrieves attributes from a path that is expected to be a file
    /// </summary>
    /// <param name="path">The path to the file from which to retrieve the attributes</param>
    /// <param name="desiredAttributes">The specific attributes to retrieve</param>
    /// <returns>The Attrs object containing the attributes retrieved</returns>
    public Attrs GetFileAttributes( string path, SFtpConstants.ValidAttributeFlags desiredAttributes )
    {
      path = SFtpClient.ToSftpPath( path );

      var retval = this.SFtpInternal.GetItemAttributes( path, desiredAttributes );

      return retval;
    }

    public Attrs GetHandleAttributes( byte[] handle, SFtpConstants.ValidAttributeFlags desiredAttributes )
    {
      var retval = this.SFtpInternal.GetItemAttributes( handle, desiredAttributes );

      return retval;
    }

    public void SetFileAttributes( string path, Attrs attributes, SFtpConstants.ValidAttributeFlags desiredAttributes )
    {
      this.SetItemAttributes( path, attributes, desiredAttributes );
    }

    public void SetFolderAttributes( string path, Attrs attributes, SFtpConstants.ValidAttributeFlags desiredAttributes )
    {
      path = SFtpClient.ToSftpDirectory( path );

      this.SetItemAttributes( path, attributes, desiredAttributes );
    }

    public void SetItemAttributes( string path, Attrs attributes, SFtpConstants.ValidAttributeFlags desiredAttributes )
    {
      path = SFtpClient.ToSftpPath( path );

      // The forced flags are swapped in only for this call and then put back, but if the server
      // call throws the caller's Attrs keeps the new flags.
      var oldForcedValidAttributes = attributes.ForcedValidAttributeFlags;
      attributes.ForcedValidAttributeFlags = desiredAttributes;

      this.SFtpInternal.SetItemAttributes( path, attributes );

      attributes.ForcedValidAttributeFlags = oldForcedValidAttributes;
    }

    /// <summary>
    /// Tells you if a file exists at the given path.
    /// </summary>
    /// <param name="path">The path to check for existence</param>
    public bool FileExists( string path )
    {
      Attrs attributes;
      bool retval = this.FileExists( path, SFtpConstants.ItemType.File, out attributes );

      return retval;
    }

    /// <summary>
    /// Tells you if a file exists at the given path.
    /// </summary>
    /// <param name="path">The path to check for existence</param>
    /// <param name="desiredType">The ItemType desired</param>
    /// <param name="attributes">The Attrs of the item found</param>
    public bool FileExists( string path, SFtpConstants.ItemType desiredType, out Attrs attributes )
    {
      path = SFtpClient.ToSftpPath( path );

      bool retval = this.SFtpInternal.ItemExists( path, desiredType, out attributes );

      return retval;
    }


    /// <summary>
    /// Tells you if a folder exists at the given path.
    /// </summary>
    /// <param name="path">The path to check for existence</param>
    public bool FolderExists( string path )
    {
      Attrs attributes;
      bool retval = this.FolderExists( path, SFtpConstants.ItemType.Directory, out attributes );

      return retval;
    }

    /// <summary>
    /// Tells you if a folder exists at the given path.
    /// </summary>
    /// <param name="path">The path to check for existence</param>
    /// <param name="desiredType">The ItemType desired</param>
    /// <param name="attributes">The Attrs of the item found</param>
    public bool FolderExists( string path, SFtpConstants.ItemType desiredType, out Attrs attributes )
    {
      path = SFtpClient.ToSftpDirectory( path );

      bool retval = this.SFtpInternal.ItemExists( path, desiredType, out attributes );

      return retval;
    }

    public void RenameItem( string oldPath, string newPath )
    {
      this.RenameItem( oldPath, newPath, SFtpConstants.RenameFlags.Overwrite | SFtpConstants.RenameFlags.Native );
    }

    public void RenameItem( string oldPath, string newPath, SFtpConstants.RenameFlags flags )
    {
      oldPath = SFtpClient.ToSftpPath( oldPath );
      newPath = SFtpClient.ToSftpPath( newPath );

      this.SFtpInternal.RenameItem( oldPath, newPath, flags );
    }


    /// <summary>
    /// Create a file at the specified path.
    /// </summary>
    /// <param name="path">Path to create file</param>
    /// <param name="attributes">Set of attributes to apply to new file</param>
    public void CreateFile( string path, Attrs attributes )
    {
      path = SFtpClient.ToSftpPath( path );

      this.SFtpInternal.CreateFile( path, attributes );
    }

    /// <summary>
    /// Deletes the file at the specified path.
    /// </summary>
    /// <param name="path">Path of file to delete.</param>
    public void RemoveFile( string path )
    {
      path = SFtpClient.ToSftpPath( path );

      this.SFtpInternal.RemoveFile( path );
    }

    /// <summary>
    /// Create a directory at the specified path.
    /// </summary>
    /// <param name="path">Path to the fodler to create</param>
    /// <param name="attributes">Set of attributes to apply to new folder</param>
    public void CreateDirectory( string path, Attrs attributes )
    {
      path = SFtpClient.ToSftpDirectory( path );

      this.SFtpInternal.CreateDirectory( path, attributes );
    }

    /// <summary>
    /// Removes the directory at the specified path.
    /// </summary>
    /// <param name="path">Path of directory to remove.</param>
    public void RemoveDirectory( string path )
    {
      path = SFtpClient.ToSftpDirectory( path );

      this.SFtpInternal.RemoveDirectory( path );
    }

    /// <summary>
    /// Reads the first chunk of the directory list of files and directories at the specified path.
    /// </summary>
    /// <param name="path">Path to read</param>
    /// <returns>The first chunk of the directory list of files and directories.</returns>
    public NameResponsePayload[] ReadDirectory( string path )
    {
      path = SFtpClient.ToSftpDirectory( path );

      var retval = this.SFtpInternal.ReadDirectory( path );

      // Returned filenames are converted to file system separators in place before the caller sees
      // them.
      foreach( var namePayload in retval )
      {
        foreach( var pair in namePayload.FilenameAttributesPairs )
        {
          pair.Filename = SFtpClient.ToFileSystemPath( pair.Filename );
        }
      }

      return retval;
    }

    /// <summary>
    /// Uploads a file to the server.
    /// </summary>
    /// <param name="localStream">Stream from which to read</param>
    /// <param name="remotePath">The path at which to write the file</param>
    /// <returns>The number of bytes written</returns>
    public long UploadFile( Stream localStream, string remotePath )
    {
      return this.UploadFile( localStream, remotePath, true, FileShare.None );
    }

    /// <summary>
    /// Uploads a file to the server.
    /// </summary>
    /// <param name="localStream">Stream from which to read</param>
    /// <param name="remotePath">The path at which to write the file</param>
    /// <param name="overwrite">Whether an existing file should be overwritten once opened at the server</param>
    /// <returns>The number of bytes written</returns>
    public long UploadFile( Stream localStream, string remotePath, bool overwrite )
    {
      return this.UploadFile( localStream, remotePath, overwrite, FileShare.None );
    }

    /// <summary>
    /// Uploads a file to the server.
    /// </summary>
    /// <param name="localStream">Stream from which to read</param>
    /// <param name="remotePath">The path at which to write the file</param>
    /// <param name="overwrite">Whether an existing file should be overwritten once opened at the server</param>
    /// <param name="bufferSize">Size, in bytes, of the buffer</param>
    /// <returns>The number of bytes written</returns>
    public long UploadFile( Stream localStream, string remotePath, bool overwrite, int bufferSize )
    {
      byte[] buffer = new byte[bufferSize];

      return this.UploadFile( localStream, remotePath, overwrite, FileShare.None, buffer, 0, buffer.Length );
    }

    /// <summary>
    /// Uploads a file to the server.
    /// </summary>
    /// <param name="localStream">Stream from which to read</param>
    /// <param name="remotePath">The path at which to write the file</param>
    /// <param name="overwrite">Whether an existing file should be overwritten once opened at the server</param>
    /// <param name="share">Specifies the way that the file is shared</param>
    /// <returns>The number of bytes written</returns>
    public long UploadFile( Stream localStream, string remotePath, bool overwrite, FileShare share )
    {
      byte[] buffer = new byte[28 * 1024];

      return this.UploadFile( localStream, remotePath, overwrite, share, buffer, 0, buffer.Length );
    }

    /// <summary>
    /// Uploads a file to the server.
    /// </summary>
    /// <param name="localStream">Stream from which to read</param>
    /// <param name="remotePath">The path at which to write the file</param>
    /// <param name="overwrite">Whether an existing file should be overwritten once opened at the server</param>
    /// <param name="share">Specifies the way that the file is shared</param>
    /// <param name="buffer">Buffer to use for the transfer</param>
    /// <param name="offset">The byte offset in buffer at which to begin reading</param>
    /// <param name="count">The maximum number of bytes to read</param>
    /// <returns>The number of bytes written</returns>
    public long UploadFile( Stream localStream, string remotePath, bool overwrite, FileShare share, byte[] buffer, int offset, int count )
    {
      if( offset < 0 )
      {
        throw new ArgumentOutOfRangeException( "offset" );
      }
      else if( count < 0 )
      {
        throw new ArgumentOutOfRangeException( "count" );
      }
      else if( offset + count > buffer.Length )
      {
        throw new ArgumentException( "The sum of offset and count is greater than the buffer length." );
      }

      // A null local stream or zero count returns 0 before the remote file is opened, so nothing
      // is created or truncated on the server.
      if( ( count == 0 ) || ( localStream == null ) )
      {
        return 0;
      }

      if( ( localStream != null ) && ( buffer == null ) )
        throw new ArgumentNullException( "buffer" );

      int bytesRead;
      long totalBytes = 0;
      // The write stream owns its handle, so disposing it in finally also closes the remote file
      // even when a read or write throws.
      Stream remoteStream = this.OpenWriteStream( remotePath, overwrite, share );

      try
      {
        if( localStream != null )
        {
          // The same buffer window is reused each pass; the loop ends only when the local stream
          // reports 0 bytes read.
          while( ( bytesRead = localStream.Read( buffer, offset, count ) ) > 0 )
          {
            remoteStream.Write( buffer, offset, bytesRead );
            totalBytes += bytesRead;
          }
        }
      }
      finally
      {
        if( remoteStream != null )
          remoteStream.Dispose();
      }

      return totalBytes;
    }


    /// <summary>
    /// Downloads a file from the server.
    /// </summary>
    /// <param name="remotePath">The path at which to read the file</param>
    /// <param name="localStream">The stream to which to write read data</param>
    /// <returns>The number of bytes read</returns>
    public long DownloadFile( string remotePath, Stream localStream )
    {
      byte[] buffer = new byte[28 * 1024];
      return this.DownloadFile( remotePath, localStream, buffer, 0, buffer.Length );
    }

    /// <summary>
    /// Downloads a file from the server.
    /// </summary>
    /// <param name="remotePath">The path at which to read the file</param>
    /// <param name="localStream">The stream to which to write read data</param>
    /// <param name="bufferSize">Size, in bytes, of the buffer</param>
    /// <returns>The number of bytes read</returns>
    public long DownloadFile( string remotePath, Stream localStream, int bufferSize )
    {
      byte[] buffer = new byte[bufferSize];

      return this.DownloadFile( remotePath, localStream, buffer, 0, buffer.Length );
    }


    /// <summary>
    /// Downloads a file from the server.
    /// </summary>
    /// <param name="remotePath">The path at which to read the file</param>
    /// <param name="localStream">The stream to which to write read data</param>
    /// <param name="buffer">Buffer to use for the transfer</param>
    /// <param name="offset">The byte offset in buffer at which to begin reading</param>
    /// <param name="count">The maximum number of bytes to read</param>
    /// <returns>The number of bytes read</returns>
    public long DownloadFile( string remotePath, Stream localStream, byte[] buffer, int offset, int count )
    {
      if( offset < 0 )
      {
        throw new ArgumentOutOfRangeException( "offset" );
      }
      else if( count < 0 )
      {
        throw new ArgumentOutOfRangeException( "count" );
      }
      else if( offset + count > buffer.Length )
      {
        throw new ArgumentException( "The sum of offset and count is greater than the buffer length." );
      }

      if( count == 0 )
      {
        return 0;
      }

      if( buffer == null )
        throw new ArgumentNullException( "buffer" );

      // A null destination becomes Stream.Null, so the file is still read in full and the byte
      // count returned, but the data is discarded.
      if( localStream == null )
        localStream = Stream.Null;

      int bytesRead;
      long totalBytes = 0;
      Stream remoteStream = this.OpenReadStream( remotePath );

      try
      {
        while( ( bytesRead = remoteStream.Read( buffer, offset, count ) ) > 0 )
        {
          localStream.Write( buffer, offset, bytesRead );
          totalBytes += bytesRead;
        }
      }
      finally
      {
        if( remoteStream != null )
          remoteStream.Dispose();
      }

      return totalBytes;
    }



    /// <summary>
    /// Opens a file for writing.
    /// </summary>
    /// <param name="path">File name, including full path</param>
    /// <param name="overwrite">Whether an existing file should be overwritten</param>
    public byte[] OpenWriteHandle( string path, bool overwrite )
    {
      return this.OpenWriteHandle( path, overwrite, FileShare.Delete | FileShare.Read | FileShare.Write );
    }

    public byte[] OpenWriteHandle( string path, bool overwrite, FileShare share )
    {
      path = SFtpClient.ToSftpPath( path );
      Attrs attributes = new Attrs();
      attributes.Type = SFtpConstants.ItemType.File;
      SFtpConstants.AccessFlags accessFlags = SFtpConstants.AccessFlags.Write | SFtpConstants.AccessFlags.WriteAttributes;
      SFtpConstants.OpenFileFlags openFlags = 0;

      // Overwrite truncates or creates the file; otherwise the file is opened or created and
      // writes are appended to its end.
      if( overwrite )
      {
        openFlags |= SFtpConstants.OpenFileFlags.CreateTruncate;
      }
      else
      {
        openFlags |= SFtpConstants.OpenFileFlags.OpenOrCreate | SFtpConstants.OpenFileFlags.Append;
        accessFlags |= SFtpConstants.AccessFlags.Append;
      }

      // Each FileShare bit left out becomes the matching deny flag sent to the server; for example
      // FileShare.None sets DenyRead, DenyWrite and DenyDelete.
      if( ( share & FileShare.Read ) == 0 )
      {
        openFlags |= SFtpConstants.OpenFileFlags.DenyRead;
      }

      if( ( share & FileShare.Write ) == 0 )
      {
        openFlags |= SFtpConstants.OpenFileFlags.DenyWrite;
      }

      if( ( share & FileShare.Delete ) == 0 )
      {
        openFlags |= SFtpConstants.OpenFileFlags.DenyDelete;
      }

      var handle = this.SFtpInternal.OpenFile( path, attributes, accessFlags, openFlags );

      return handle;
    }

    public SFtpStream OpenWriteStream( string path, bool overwrite )
    {
      return this.OpenWriteStream( path, overwrite, FileShare.Read | FileShare.Write | FileShare.Delete );
    }

    public SFtpStream OpenWriteStream( string path, bool overwrite, FileShare share )
    {
      return this.OpenWriteStream( path, overwrite, share, true, FileOptions.None );
    }

    /// <summary>
    /// canSeek and fileOptions are accepted but not passed on; the stream always owns the handle it
    /// opened.
    /// </summary>
    public SFtpStream OpenWriteStream( string path, bool overwrite, FileShare share, bool canSeek, FileOptions fileOptions )
    {
      var handle = this.OpenWriteHandle( path, overwrite, share );

      var retval = this.OpenWriteStream( handle, true );

      return retval;
    }

    public SFtpStream OpenWriteStream( byte[] handle )
    {
      return this.OpenWriteStream( handle, false );
    }

    /// <summary>
    /// With ownHandle false the caller keeps responsibility for closing the handle.
    /// </summary>
    public SFtpStream OpenWriteStream( byte[] handle, bool ownHandle )
    {
      SFtpStream retval = new SFtpWriteStream( this, handle, ownHandle );

      return retval;
    }

    public byte[] OpenReadHandle( string path )
    {
      return this.OpenReadHandle( path, FileShare.Read | FileShare.Write | FileShare.Delete );
    }

    public byte[] OpenReadHandle( string path, FileShare share )
    {
      path = SFtpClient.ToSftpPath( path );

      Attrs attributes = new Attrs();
      SFtpConstants.AccessFlags accessFlags = SFtpConstants.AccessFlags.Read | SFtpConstants.AccessFlags.ReadAttributes;
      // Reading requires the file to exist already; it is never created here.
      SFtpConstants.OpenFileFlags openFlags = SFtpConstants.OpenFileFlags.OpenExisting;

      if( ( share & FileShare.Read ) == 0 )
      {
        openFlags |= SFtpConstants.OpenFileFlags.DenyRead;
      }

      if( ( share & FileShare.Write ) == 0 )
      {
        openFlags |= SFtpConstants.OpenFileFlags.DenyWrite;
      }

      if( ( share & FileShare.Delete ) == 0 )
      {
        openFlags |= SFtpConstants.OpenFileFlags.DenyDelete;
      }

      var retval = this.SFtpInternal.OpenFile( path, attributes, accessFlags, openFlags );

      return retval;
    }

    public SFtpStream OpenReadStream( string path )
    {
      return this.OpenReadStream( path, FileShare.Read | FileShare.Write | FileShare.Delete );
    }

    public SFtpStream OpenReadStream( string path, FileShare share )
    {
      var handle = this.OpenReadHandle( path, share );

      return this.OpenReadStream( handle, true, true, FileOptions.None );
    }

    public SFtpStream OpenReadStream( string path, FileShare share, bool canSeek, FileOptions fileOptions )
    {
      var handle = this.OpenReadHandle( path, share );

      return this.OpenReadStream( handle, true, canSeek, fileOptions );
    }

    public SFtpStream OpenReadStream( byte[] handle )
    {
      return this.OpenReadStream( handle, false, true, FileOptions.None );
    }


    /// <summary>
    /// Subscribers see the new stream through the event before it is returned to the caller.
    /// </summary>
    public SFtpStream OpenReadStream( byte[] handle, bool ownHandle, bool canSeek, FileOptions fileOptions )
    {
      SFtpReadStream retval = new SFtpReadStream( this, handle, ownHandle, canSeek, fileOptions );

      InitializingSFtpReadStreamEventArgs e = new InitializingSFtpReadStreamEventArgs( retval, fileOptions );
      this.OnInitializingSFtpReadStream( e );

      return retval;
    }

    public void WriteFile( byte[] handle, long offset, byte[] buffer, int bufferOffset, int count )
    {
      this.SFtpInternal.WriteFile( handle, offset, buffer, bufferOffset, count );
    }

    public int ReadFile( byte[] handle, long offset, byte[] buffer, int bufferOffset, int count )
    {
      int bytesRead = this.SFtpInternal.ReadFile( handle, offset, buffer, bufferOffset, count );

      return bytesRead;
    }

    public void CloseHandle( byte[] handle )
    {
      // A null handle is ignored so callers can close unconditionally.
      if( handle != null )
      {
        this.SFtpInternal.CloseHandle( handle );
      }
    }

    protected PayloadType ReceiveRequestPayload<PayloadType>( int requestID ) where PayloadType : SSHPacketPayload
    {
      // Waits for the next packet whose request id matches, so replies to other outstanding
      // requests are not taken by this call.
      var retval = this.PacketIOManagerInternal.ReceivePayload( delegate( SSHPacketPayload __payload )
      {
        var sftpPayload = __payload as SFtpPayload;

        if( ( sftpPayload != null ) && ( sftpPayload.RequestID == requestID ) )
        {
          return true;
        }
        else
        {
          return false;
        }
      }, typeof( PayloadType ) );

      return (PayloadType)retval;
    }

    public SSHPacketPayload ReceiveRequestPayload( int requestID, params Type[] payloadTypes )
    {
      var retval = this.PacketIOManagerInternal.ReceivePayload( delegate( SSHPacketPayload _payload )
      {
        SFtpPayload sftpPayload = _payload as SFtpPayload;
        bool isMatch = false;
        if( ( sftpPayload != null ) && ( sftpPayload.RequestID == requestID ) )
        {
          isMatch = true;
        }

        return isMatch;

      }, payloadTypes );

      return retval;
    }

    protected virtual void OnInitializingSFtpReadStream( InitializingSFtpReadStreamEventArgs e )
    {
      // The handler is copied first so an unsubscribe on another thread between the check and the
      // call cannot make it null.
      InitializingSFtpReadStreamEventHandler handler = this.InitializingSFtpReadStream;

      if( handler != null )
        handler( this, e );
    }
  }

  /// <summary>
  /// Represents an input/output stream for writing files asynchronously.
  /// </summary>
  public class SFtpWriteStream : SFtpStream
  {
    private LinkedList<WriteFilePayload> m_writeRequestResults;

    /// <summary>
    /// Instantiates a new instance of this class.
    /// </summary>
    /// <param name="sftpClient">The SFtp client to which the stream will be attached</param>
    /// <param name="handle">The handle to the file</param>
    public SFtpWriteStream( SFtpClient sftpClient, byte[] handle )
      : this( sftpClient, handle, false )
    {
    }

    /// <summary>
    /// Instantiates a new instance of this class.
    /// </summary>
    /// <param name="sftpClient">The SFtp client to which the stream will be attached</param>
    /// <param name="handle">The handle to the file</param>
    /// <param name="ownHandle">Whether the stream owns the handle</param>
    public SFtpWriteStream( SFtpClient sftpClient, byte[] handle, bool ownHandle )
      : base( sftpClient, handle, ownHandle, false )
    {
      this.m_writeRequestResults = new LinkedList<WriteFilePayload>();
    }

    /// <summary>
    /// Closes the stream, ensuring that all outstanding data is written
    /// first.
    /// </summary>
    public override void Close()
    {
      // Close waits for every outstanding write without throwing, then nulls the list so a second
      // Close skips the flush before base.Close runs.
      if( m_writeRequestResults != null )
      {
        this.Flush( false );
        this.m_writeRequestResults = null;
      }

      base.Close();
    }

    /// <summary>
    /// Gets a value to indicate if the stream supports reading.
    /// This value is always false for <see cref="SFtpWriteStream"/>.
    /// </summary>
    public override bool CanRead
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Gets a value to indicate if the stream supports writing.
    /// This value is always true for <see cref="SFtpWriteStream"/>.
    /// </summary>
    public override bool CanWrite
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Flushes any unwritten data to the SFtp client.
    /// </summary>
    public override void Flush()
    {
      this.Flush( true );
    }

    /// <summary>
    /// Flushes any unwritten data to the SFtp client.
    /// </summary>
    /// <param name="throwExceptions">If errors in flushing writes should cause an exception</param>
    /// <seealso cref="Xceed.SSH.SFtp.SFtp.ReceiveWriteFileResponse(WriteFilePayload, bool, bool)"/>
    protected void Flush( bool throwExceptions )
    {
      // Blocks on each pending reply in send order; with throwExceptions true the first failed
      // write throws and Clear is never reached, leaving later requests queued.
      foreach( WriteFilePayload requestResult in this.m_writeRequestResults )
      {
        this.SFtpInternal.ReceiveWriteFileResponse( requestResult, true, throwExceptions );
      }

      this.m_writeRequestResults.Clear();
    }

    /// <summary>
    /// Reads a sequence of bytes from the current stream and advances the position within the stream by the number of bytes read.
    /// This method is not supported for <see cref="SFtpWriteStream"/>.
    /// </summary>
    /// <param name="buffer">An array of bytes.</param>
    /// <param name="offset">The zero-based byte offset in buffer at which to begin storing the data read from the current stream.</param>
    /// <param name="count">The maximum number of bytes to read.</param>
    /// <returns>
    /// The total number of bytes read into the buffer.
    /// </returns>
    /// <exception cref="System.NotSupportedException">Always.</exception>
    public override int Read( byte[] buffer, int offset, int count )
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Writes data to the stream and advances the current position within
    /// the stream by the number of bytes written.
    /// </summary>
    /// <param name="buffer">Buffer to read from</param>
    /// <param name="offset">The zero-based byte offset in buffer from which to begin writing to the stream</param>
    /// <param name="count">The maximum number of bytes to write</param>
    /// <seealso cref="Xceed.SSH.SFtp.SFtp.SendWriteFileRequest(byte[], long, byte[], int, int)"/>
    /// <seealso cref="Xceed.SSH.SFtp.SFtp.ReceiveWriteFileResponse(WriteFilePayload, bool, bool)"/>
    public override void Write( byte[] buffer, int offset, int count )
    {
      // A null buffer or a non-positive count is ignored and sends nothing, which also leaves the
      // offset unchanged.
      if( ( buffer == null ) || ( count <= 0 ) )
        return;

      if( this.SFtpClientInternal == null )
        throw new ObjectDisposedException( "SFtpWriteStream" );

      // The request is only sent here; the server's reply is collected later, so several writes
      // can be in flight at once before Flush or Close waits for them.
      WriteFilePayload requestResult = this.SFtpInternal.SendWriteFileRequest( this.HandleInternal, this.CurrentOffsetInternal, buffer, offset, count );

      this.m_writeRequestResults.AddLast( requestResult );
      // The offset advances by the requested count as soon as the request is sent, so the next
      // write targets the following file position even though this one is not yet confirmed.
      this.CurrentOffsetInternal += count;

      LinkedListNode<WriteFilePayload> first = this.m_writeRequestResults.First;
      LinkedListNode<WriteFilePayload> next;

      // Polls every pending write without blocking and drops the ones already acknowledged, so the
      // list holds only unanswered requests; next is saved first because removing the current node
      // unlinks it.
      while( first != null )
      {
        next = first.Next;
        requestResult = first.Value;

        // The false argument makes this a non-blocking check; a null result means no reply has
        // arrived yet and the request stays queued.
        if( this.SFtpInternal.ReceiveWriteFileResponse( requestResult, false, true ) != null )
        {
          this.m_writeRequestResults.Remove( first );
        }

        first = next;
      }
    }
  }
}
