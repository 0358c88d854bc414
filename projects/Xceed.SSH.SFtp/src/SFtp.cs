using System;
using System.Collections.Generic;
using System.Threading;
using Xceed.SSH.Core;

namespace Xceed.SSH.SFtp
{
  /// <summary>
  /// The client side of the SFTP protocol over a packet manager that carries SFTP packets (the
  /// Client's SFtpPacketIOManager, over an SSH channel of the "sftp" subsystem). The client asks
  /// for a version and works in the lower of it and the server's (3 for OpenSSH).
  /// </summary>
  public class SFtp
  {
    public const int HighestVersion = 6;

    private const string PosixRenameExtension = "posix-rename@openssh.com";

    private SSHPacketIOManager m_packetIOManager;
    private int m_lastRequestID;
    private volatile bool m_connected;

    public SFtp()
    {
    }

    public bool Connected
    {
      get { return m_connected; }
    }

    /// <summary>The version sent in SSH_FXP_INIT.</summary>
    public InitPayload ClientVersion { get; private set; }

    /// <summary>The server's SSH_FXP_VERSION, with its extensions.</summary>
    public VersionPayload ServerVersion { get; private set; }

    /// <summary>The version both sides speak: the lower of the client's and the server's.</summary>
    public int EffectiveServerVersion
    {
      get
      {
        if( ( this.ClientVersion == null ) || ( this.ServerVersion == null ) )
          return -1;

        return Math.Min( this.ClientVersion.Version, this.ServerVersion.Version );
      }
    }

    /// <summary>
    /// Registers the SFTP answers with the packet manager and negotiates the version. A version of
    /// 0 asks for the highest this class speaks.
    /// </summary>
    public void Connect( int version, SSHPacketIOManager packetIOManager, ISSHSequenceNumberGenerator sequenceNumberGenerator )
    {
      if( packetIOManager == null )
        throw new ArgumentNullException( "packetIOManager" );

      if( ( version <= 0 ) || ( version > SFtp.HighestVersion ) )
        version = SFtp.HighestVersion;

      m_packetIOManager = packetIOManager;
      packetIOManager.AddPacketPayloadType<VersionPayload>( ( byte )SFtpConstants.PacketType.Version );
      packetIOManager.AddPacketPayloadType<StatusResponsePayload>( ( byte )SFtpConstants.PacketType.Status );
      packetIOManager.AddPacketPayloadType<HandleResponsePayload>( ( byte )SFtpConstants.PacketType.Handle );
      packetIOManager.AddPacketPayloadType<DataResponsePayload>( ( byte )SFtpConstants.PacketType.Data );
      packetIOManager.AddPacketPayloadType<NameResponsePayload>( ( byte )SFtpConstants.PacketType.Name );
      packetIOManager.AddPacketPayloadType<AttrsResponsePayload>( ( byte )SFtpConstants.PacketType.Attrs );

      InitPayload init = new InitPayload();
      init.Version = version;
      packetIOManager.SendPayload( init );

      VersionPayload serverVersion = ( VersionPayload )packetIOManager.ReceivePayload( typeof( VersionPayload ) );

      if( serverVersion == null )
        throw new SFtpIOException( "The SFTP server sent no version." );

      this.ClientVersion = init;
      this.ServerVersion = serverVersion;
      m_connected = true;
    }

    public void Disconnect()
    {
      m_connected = false;
      m_packetIOManager = null;
    }

    #region Paths and attributes

    /// <summary>
    /// Version 6 form: the path resolved with the compose paths, and its attributes when the
    /// control asks for them. A refused request returns null with the exception set.
    /// </summary>
    public string GetRealPath( string path, SFtpConstants.RealPathControl control, out Attrs attributes, out SFtpStatusResponseException sftpException, params string[] composePaths )
    {
      SSHPacketPayload statusPacket = null;
      attributes = null;
      sftpException = null;

      return this.GetRealPath( path, control, false, control != SFtpConstants.RealPathControl.Absolute, ref statusPacket, ref attributes, ref sftpException, composePaths );
    }

    public string GetRealPath( string path, SFtpConstants.RealPathControl control, ref Attrs attributes )
    {
      SSHPacketPayload statusPacket = null;
      SFtpStatusResponseException exception = null;

      return this.GetRealPath( path, control, true, false, ref statusPacket, ref attributes, ref exception );
    }

    /// <summary>
    /// Resolves a path on the server. With getAttributes, the attributes of the item come back too
    /// (a version below 6 stats it; an item that doesn't exist gets the type NoSuchFile). With
    /// throwExceptions false, a refusal returns null and gives its status and exception.
    /// </summary>
    public string GetRealPath( string path, SFtpConstants.RealPathControl control, bool throwExceptions, bool getAttributes,
                               ref SSHPacketPayload statusPacket, ref Attrs attributes, ref SFtpStatusResponseException exception, params string[] composePaths )
    {
      int version = this.EffectiveServerVersion;
      SFtpPacketWriter body = new SFtpPacketWriter();
      body.WriteString( path );

      if( version >= 6 )
      {
        body.WriteByte( ( byte )control );

        foreach( string composePath in composePaths )
          body.WriteString( composePath );
      }

      SSHPacketPayload answer = this.Request( SFtpConstants.PacketType.RealPath, body, typeof( NameResponsePayload ) );
      StatusResponsePayload status = answer as StatusResponsePayload;

      if( status != null )
      {
        statusPacket = status;
        exception = new SFtpStatusResponseException( status, "to resolve", path );

        if( throwExceptions )
          throw exception;

        return null;
      }

      FilenameAttributesPair pair = ( ( NameResponsePayload )answer ).FilenameAttributesPairs[ 0 ];

      if( getAttributes )
      {
        if( version >= 6 )
        {
          attributes = pair.Attributes;
        }
        else
        {
          attributes = this.GetItemAttributes( pair.Filename, SFtpConstants.ValidAttributeFlags.None );

          if( attributes == null )
          {
            attributes = new Attrs();
            attributes.Version = version;
            attributes.Type = SFtpConstants.ItemType.NoSuchFile;
          }
        }
      }

      return pair.Filename;
    }

    /// <summary>The attributes of an item (links followed), or null when it doesn't exist.</summary>
    public Attrs GetItemAttributes( string path, SFtpConstants.ValidAttributeFlags desiredAttributes )
    {
      SFtpPacketWriter body = new SFtpPacketWriter();
      body.WriteString( path );

      return this.GetAttributes( SFtpConstants.PacketType.Stat, body, desiredAttributes, path );
    }

    /// <summary>The attributes of an open file.</summary>
    public Attrs GetItemAttributes( byte[] handle, SFtpConstants.ValidAttributeFlags desiredAttributes )
    {
      SFtpPacketWriter body = new SFtpPacketWriter();
      body.WriteString( handle );

      return this.GetAttributes( SFtpConstants.PacketType.FStat, body, desiredAttributes, "(open file)" );
    }

    public void SetItemAttributes( string path, Attrs attributes )
    {
      SFtpPacketWriter body = new SFtpPacketWriter();
      body.WriteString( path );
      attributes.Write( body, this.EffectiveServerVersion );

      this.RequestStatus( SFtpConstants.PacketType.SetStat, body, "to set the attributes of", path );
    }

    /// <summary>
    /// Whether the item exists with the desired type (Unknown accepts any type); its attributes,
    /// or null when it doesn't exist.
    /// </summary>
    public bool ItemExists( string path, SFtpConstants.ItemType desiredType, out Attrs attributes )
    {
      attributes = this.GetItemAttributes( path, SFtpConstants.ValidAttributeFlags.None );

      if( attributes == null )
        return false;

      return ( desiredType == SFtpConstants.ItemType.Unknown ) || ( attributes.Type == desiredType );
    }

    private Attrs GetAttributes( SFtpConstants.PacketType type, SFtpPacketWriter body, SFtpConstants.ValidAttributeFlags desiredAttributes, string path )
    {
      // From version 4 the request names the attributes wanted; version 3 sends all it has.
      if( this.EffectiveServerVersion >= 4 )
        body.WriteUInt32( ( uint )desiredAttributes );

      SSHPacketPayload answer = this.Request( type, body, typeof( AttrsResponsePayload ) );
      StatusResponsePayload status = answer as StatusResponsePayload;

      if( status != null )
      {
        if( ( status.Code == SFtpConstants.StatusResponse.NotFound ) || ( status.Code == SFtpConstants.StatusResponse.NoSuchPath ) )
          return null;

        throw new SFtpStatusResponseException( status, "to give the attributes of", path );
      }

      return ( ( AttrsResponsePayload )answer ).Attributes;
    }

    #endregion

    #region Files and folders

    /// <summary>
    /// Opens a file and returns its handle. Versions 3 and 4 have no share modes: the deny flags
    /// are not sent there.
    /// </summary>
    public byte[] OpenFile( string path, Attrs attributes, SFtpConstants.AccessFlags accessFlags, SFtpConstants.OpenFileFlags openFlags )
    {
      int version = this.EffectiveServerVersion;
      SFtpPacketWriter body = new SFtpPacketWriter();
      body.WriteString( path );

      if( version >= 5 )
      {
        body.WriteUInt32( ( uint )accessFlags );
        body.WriteUInt32( ( uint )openFlags );
      }
      else
      {
        SFtpConstants.OpenFlagsV3 flags = 0;

        if( ( accessFlags & SFtpConstants.AccessFlags.Read ) != 0 )
          flags |= SFtpConstants.OpenFlagsV3.Read;

        if( ( accessFlags & ( SFtpConstants.AccessFlags.Write | SFtpConstants.AccessFlags.Append ) ) != 0 )
          flags |= SFtpConstants.OpenFlagsV3.Write;

        if( ( ( accessFlags & SFtpConstants.AccessFlags.Append ) != 0 ) || ( ( openFlags & SFtpConstants.OpenFileFlags.Append ) != 0 ) )
          flags |= SFtpConstants.OpenFlagsV3.Append;

        switch( openFlags & SFtpConstants.OpenFileFlags.DispositionMask )
        {
          case SFtpConstants.OpenFileFlags.CreateNew:
            flags |= SFtpConstants.OpenFlagsV3.Create | SFtpConstants.OpenFlagsV3.Exclusive;
            break;
          case SFtpConstants.OpenFileFlags.CreateTruncate:
            flags |= SFtpConstants.OpenFlagsV3.Create | SFtpConstants.OpenFlagsV3.Truncate;
            break;
          case SFtpConstants.OpenFileFlags.OpenOrCreate:
            flags |= SFtpConstants.OpenFlagsV3.Create;
            break;
          case SFtpConstants.OpenFileFlags.TruncateExisting:
            flags |= SFtpConstants.OpenFlagsV3.Truncate;
            break;
        }

        body.WriteUInt32( ( uint )flags );
      }

      ( attributes ?? new Attrs() ).Write( body, version );

      return this.RequestHandle( SFtpConstants.PacketType.Open, body, "to open", path );
    }

    public void CloseHandle( byte[] handle )
    {
      SFtpPacketWriter body = new SFtpPacketWriter();
      body.WriteString( handle );

      this.RequestStatus( SFtpConstants.PacketType.Close, body, "to close", "(handle)" );
    }

    /// <summary>Creates the file, or empties it when it exists.</summary>
    public void CreateFile( string path, Attrs attributes )
    {
      byte[] handle = this.OpenFile( path, attributes, SFtpConstants.AccessFlags.Write, SFtpConstants.OpenFileFlags.CreateTruncate );
      this.CloseHandle( handle );
    }

    public void RemoveFile( string path )
    {
      SFtpPacketWriter body = new SFtpPacketWriter();
      body.WriteString( path );

      this.RequestStatus( SFtpConstants.PacketType.Remove, body, "to delete", path );
    }

    public void CreateDirectory( string path, Attrs attributes )
    {
      SFtpPacketWriter body = new SFtpPacketWriter();
      body.WriteString( path );
      ( attributes ?? new Attrs() ).Write( body, this.EffectiveServerVersion );

      this.RequestStatus( SFtpConstants.PacketType.MkDir, body, "to create the folder", path );
    }

    public void RemoveDirectory( string path )
    {
      SFtpPacketWriter body = new SFtpPacketWriter();
      body.WriteString( path );

      this.RequestStatus( SFtpConstants.PacketType.RmDir, body, "to remove the folder", path );
    }

    /// <summary>
    /// Renames an item. Version 5 and later send the flags; before, an overwriting rename goes
    /// through OpenSSH's posix-rename extension when the server has it.
    /// </summary>
    public void RenameItem( string oldPath, string newPath, SFtpConstants.RenameFlags flags )
    {
      int version = this.EffectiveServerVersion;
      SFtpPacketWriter body = new SFtpPacketWriter();
      SFtpConstants.PacketType type = SFtpConstants.PacketType.Rename;

      if( ( version < 5 ) && ( ( flags & SFtpConstants.RenameFlags.Overwrite ) != 0 )
        && this.ServerVersion.Extensions.ContainsKey( SFtp.PosixRenameExtension ) )
      {
        type = SFtpConstants.PacketType.Extended;
        body.WriteString( SFtp.PosixRenameExtension );
      }

      body.WriteString( oldPath );
      body.WriteString( newPath );

      if( version >= 5 )
        body.WriteUInt32( ( uint )flags );

      this.RequestStatus( type, body, "to rename", oldPath );
    }

    /// <summary>All the entries of a folder, in the chunks the server sent them.</summary>
    public NameResponsePayload[] ReadDirectory( string path )
    {
      SFtpPacketWriter body = new SFtpPacketWriter();
      body.WriteString( path );

      byte[] handle = this.RequestHandle( SFtpConstants.PacketType.OpenDir, body, "to list", path );
      List<NameResponsePayload> chunks = new List<NameResponsePayload>();

      try
      {
        while( true )
        {
          body = new SFtpPacketWriter();
          body.WriteString( handle );

          SSHPacketPayload answer = this.Request( SFtpConstants.PacketType.ReadDir, body, typeof( NameResponsePayload ) );
          StatusResponsePayload status = answer as StatusResponsePayload;

          if( status != null )
          {
            if( status.Code == SFtpConstants.StatusResponse.Eof )
              break;

            throw new SFtpStatusResponseException( status, "to list", path );
          }

          NameResponsePayload chunk = ( NameResponsePayload )answer;
          chunks.Add( chunk );

          if( chunk.EndOfList == true )
            break;
        }
      }
      finally
      {
        this.CloseHandle( handle );
      }

      return chunks.ToArray();
    }

    #endregion

    #region Reading and writing

    public int ReadFile( byte[] handle, long offset, byte[] buffer, int bufferOffset, int count )
    {
      byte[] data = this.ReceiveReadFileResponse( this.SendReadFileRequest( handle, offset, count ) );

      Buffer.BlockCopy( data, 0, buffer, bufferOffset, data.Length );

      return data.Length;
    }

    public void WriteFile( byte[] handle, long offset, byte[] buffer, int bufferOffset, int count )
    {
      this.ReceiveWriteFileResponse( this.SendWriteFileRequest( handle, offset, buffer, bufferOffset, count ), true, true );
    }

    /// <summary>Sends a read request without waiting for its data.</summary>
    public ReadFilePayload SendReadFileRequest( byte[] handle, long offset, int count )
    {
      SFtpPacketWriter body = new SFtpPacketWriter();
      body.WriteString( handle );
      body.WriteUInt64( offset );
      body.WriteUInt32( ( uint )count );

      ReadFilePayload request = new ReadFilePayload( body, offset, count );
      this.Send( request );

      return request;
    }

    /// <summary>The data of a read request; empty at the end of the file.</summary>
    public byte[] ReceiveReadFileResponse( ReadFilePayload request )
    {
      SSHPacketPayload answer = this.Receive( request.RequestID, true, typeof( DataResponsePayload ) );
      StatusResponsePayload status = answer as StatusResponsePayload;

      if( status != null )
      {
        if( status.Code == SFtpConstants.StatusResponse.Eof )
          return new byte[ 0 ];

        throw new SFtpStatusResponseException( status, "to read", "(open file)" );
      }

      return ( ( DataResponsePayload )answer ).Data;
    }

    /// <summary>Sends a write request without waiting for its status.</summary>
    public WriteFilePayload SendWriteFileRequest( byte[] handle, long offset, byte[] buffer, int bufferOffset, int count )
    {
      SFtpPacketWriter body = new SFtpPacketWriter();
      body.WriteString( handle );
      body.WriteUInt64( offset );
      body.WriteString( buffer, bufferOffset, count );

      WriteFilePayload request = new WriteFilePayload( body, offset, count );
      this.Send( request );

      return request;
    }

    /// <summary>
    /// The status of a write request: waits for it, or without wait returns null while it hasn't
    /// come. An error status throws when throwExceptions is set.
    /// </summary>
    public StatusResponsePayload ReceiveWriteFileResponse( WriteFilePayload request, bool wait, bool throwExceptions )
    {
      if( request.Response == null )
        request.Response = ( StatusResponsePayload )this.Receive( request.RequestID, wait );

      StatusResponsePayload status = request.Response;

      if( throwExceptions && ( status != null ) && ( status.Code != SFtpConstants.StatusResponse.Ok ) )
        throw new SFtpStatusResponseException( status, "to write", "(open file)" );

      return status;
    }

    #endregion

    #region Requests

    private void Send( SFtpPayload request )
    {
      if( !m_connected )
        throw new SFtpIOException( "The SFTP protocol is not connected." );

      request.SFtp = this;
      request.RequestID = Interlocked.Increment( ref m_lastRequestID );

      m_packetIOManager.SendPayload( request );
    }

    /// <summary>The answer to a request: one of the given types, or its status.</summary>
    private SSHPacketPayload Receive( int requestID, bool wait, params Type[] answerTypes )
    {
      Type[] types = new Type[ answerTypes.Length + 1 ];
      answerTypes.CopyTo( types, 0 );
      types[ answerTypes.Length ] = typeof( StatusResponsePayload );

      SSHPacketIOManager packetIOManager = m_packetIOManager;

      if( packetIOManager == null )
        throw new SFtpIOException( "The SFTP protocol is not connected." );

      return packetIOManager.ReceivePayload( delegate( SSHPacketPayload payload )
      {
        return ( ( SFtpPayload )payload ).RequestID == requestID;
      }, wait, types );
    }

    private SSHPacketPayload Request( SFtpConstants.PacketType type, SFtpPacketWriter body, params Type[] answerTypes )
    {
      SFtpRequestPayload request = new SFtpRequestPayload( type, body );
      this.Send( request );

      return this.Receive( request.RequestID, true, answerTypes );
    }

    private void RequestStatus( SFtpConstants.PacketType type, SFtpPacketWriter body, string operation, string path )
    {
      StatusResponsePayload status = ( StatusResponsePayload )this.Request( type, body );

      if( status.Code != SFtpConstants.StatusResponse.Ok )
        throw new SFtpStatusResponseException( status, operation, path );
    }

    private byte[] RequestHandle( SFtpConstants.PacketType type, SFtpPacketWriter body, string operation, string path )
    {
      SSHPacketPayload answer = this.Request( type, body, typeof( HandleResponsePayload ) );
      StatusResponsePayload status = answer as StatusResponsePayload;

      if( status != null )
        throw new SFtpStatusResponseException( status, operation, path );

      return ( ( HandleResponsePayload )answer ).Handle;
    }

    #endregion
  }
}
