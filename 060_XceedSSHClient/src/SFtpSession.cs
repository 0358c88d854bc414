using System;
using System.IO;
using System.Text;

using Xceed.FileSystem;
using Xceed.SSH.Core;
using Xceed.SSH.Protocols;
using Xceed.SSH.SFtp;
using Xceed.Utils.Paths;
using Xceed.Utils.Streams;

namespace Xceed.SSH.Client
{
  public class SFtpSession : IDisposable
  {
    #region Static constants

    /// <summary>
    /// Attribute groups requested by default when querying an item: permissions and type, size, the
    /// three timestamps, and sub-second precision.
    /// </summary>
    public const
      Xceed.SSH.SFtp.SFtpConstants.ValidAttributeFlags DefaultSFtpAttributes =
      Xceed.SSH.SFtp.SFtpConstants.ValidAttributeFlags.PermissionsAndTypeAreValid |
      Xceed.SSH.SFtp.SFtpConstants.ValidAttributeFlags.SizeIsValid |
      Xceed.SSH.SFtp.SFtpConstants.ValidAttributeFlags.CreateDateTimeIsValid |
      Xceed.SSH.SFtp.SFtpConstants.ValidAttributeFlags.ModifyDateTimeIsValid |
      Xceed.SSH.SFtp.SFtpConstants.ValidAttributeFlags.AccessDateTimeIsValid |
      Xceed.SSH.SFtp.SFtpConstants.ValidAttributeFlags.SubsecondTimesAreValid;

    /// <summary>
    /// Attribute bits treated as meaningful when a local cache sets attributes without having
    /// received a mask from the server. It matches exactly the bits that ToSFtpFileAttributes can
    /// emit.
    /// </summary>
    public const
      Xceed.SSH.SFtp.SFtpConstants.FileAttributeBits DefaultValidFileAttributes =
      Xceed.SSH.SFtp.SFtpConstants.FileAttributeBits.IsReadOnly |
      Xceed.SSH.SFtp.SFtpConstants.FileAttributeBits.IsSystem |
      Xceed.SSH.SFtp.SFtpConstants.FileAttributeBits.IsHidden |
      Xceed.SSH.SFtp.SFtpConstants.FileAttributeBits.IsArchive |
      Xceed.SSH.SFtp.SFtpConstants.FileAttributeBits.IsEncrypted |
      Xceed.SSH.SFtp.SFtpConstants.FileAttributeBits.IsCompressed |
      Xceed.SSH.SFtp.SFtpConstants.FileAttributeBits.IsSparse;

    #endregion Static constants

    #region Public constants

    /// <summary>
    /// An 8192-byte floor and a 262144-byte ceiling (8192 × 32) for ComputeStreamBufferSize.
    /// </summary>
    public const int MinimumStreamBufferSize = 1024 * 8;
    public const int MaximumStreamBufferSize = MinimumStreamBufferSize * 32;

    public const string HostedFullNamePrefix = "sftp://";

    #endregion Public constants

    #region Protected attributes

    /// <summary>
    /// Stored and returned by the TraceWriter property.
    /// </summary>
    protected TextWriter TraceWriterInternal;

    protected SSHClient SshClientInternal;
    protected SFtpClient SftpClientInternal;

    #endregion Protected attributes

    #region Private attributes

    /// <summary>
    /// Set once by Dispose and checked under m_connectionsLock by CheckIfDisposed.
    /// </summary>
    private bool m_disposed;
    private object m_connectionsLock;

    private int m_timeout;

    #endregion Private attributes

    #region Constructors & destructors

    #region ctor-sshclient

    public SFtpSession( SSHClient sshClient )
      : this( null, sshClient, 0, true )
    {
    }

    #endregion ctor-sshclient

    #region ctor-sshclient-sftpversion

    public SFtpSession( SSHClient sshClient, int sftpVersion )
      : this( null, sshClient, sftpVersion, true )
    {
    }

    #endregion ctor-sshclient-sftpversion

    #region ctor-sshclient-connect

    public SFtpSession( SSHClient sshClient, bool connect )
      : this( null, sshClient, 0, connect )
    {
    }

    #endregion ctor-sshclient-connect

    #region ctor-sshclient-sftpversion-connect

    public SFtpSession( SSHClient sshClient, int sftpVersion, bool connect )
      : this( null, sshClient, sftpVersion, connect )
    {
    }

    #endregion ctor-sshclient-sftpversion-connect

    #region ctor-sftpclient-sshclient

    public SFtpSession( SFtpClient sftpClient, SSHClient sshClient )
      : this( sftpClient, sshClient, 0, true )
    {
    }

    #endregion ctor-sftpclient-sshclient

    #region ctor-sftpclient-sshclient-sftpversion

    public SFtpSession( SFtpClient sftpClient, SSHClient sshClient, int sftpVersion )
      : this( sftpClient, sshClient, sftpVersion, true )
    {
    }

    #endregion ctor-sftpclient-sshclient-sftpversion

    #region ctor-sftpclient-sshclient-sftpversion-connect

    /// <summary>
    /// sshClient is required, and a null sftpClient is replaced by a new one. With connect set to
    /// true, the SSH client must already be connected and authenticated, or Connect throws from
    /// inside the constructor.
    /// </summary>
    public SFtpSession( SFtpClient sftpClient, SSHClient sshClient, int sftpVersion, bool connect )
    {
      if( sshClient == null )
        throw new ArgumentNullException( "sshClient" );

      // initializations...

      this.m_timeout = 30;
      this.m_connectionsLock = new object();

      this.SshClientInternal = sshClient;

      if( sftpClient == null )
        sftpClient = new SFtpClient();

      this.SftpClientInternal = sftpClient;

      // connect
      if( connect )
        this.Connect( sftpVersion );
    }

    #endregion ctor-sftpclient-sshclient-sftpversion-connect

    #region IDisposable Membres

    public void Dispose()
    {
      this.Dispose( true );
      GC.SuppressFinalize( this );
    }

    ~SFtpSession()
    {
      this.Dispose( false );
    }

    #endregion IDisposable Membres

    /// <summary>
    /// Only a managed Dispose disconnects, because a finalizer must not touch other managed
    /// objects. Calls after the first do nothing.
    /// </summary>
    protected virtual void Dispose( bool disposing )
    {
      if( !this.m_disposed )
      {
        if( disposing )
        {
          this.Disconnect();
        }

        this.m_disposed = true;
      }
    }

    #endregion Constructors & destructors

    #region Private methods

    private void CheckIfDisposed()
    {
      lock( this.m_connectionsLock )
      {
        if( this.m_disposed )
          throw new ObjectDisposedException( "SFtpSession" );
      }
    }

    #region PrivatePublicProperties

    public SSHClient SshClient
    {
      get
      {
        return this.SshClientInternal;
      }
    }

    public int SFtpServerProtocolVersion
    {
      get
      {
        return this.SftpClientInternal.SFtpServerProtocolVersion;
      }
    }

    public SFtpClient SFtpClient
    {
      get
      {
        return this.SftpClientInternal;
      }
    }

    public bool Connected
    {
      get
      {
        return this.SftpClientInternal.Connected;
      }
    }

    /// <summary>
    /// Defaults to 30. Negative values are rejected, and setting the value after disposal throws.
    /// </summary>
    public int Timeout
    {
      get
      {
        return m_timeout;
      }
      set
      {
        this.CheckIfDisposed();
        if( value < 0 )
          throw new ArgumentOutOfRangeException( "The timeout value cannot be less than zero." );

        m_timeout = value;
      }
    }

    public TextWriter TraceWriter
    {
      get
      {
        return TraceWriterInternal;
      }
      set
      {
        this.CheckIfDisposed();
        TraceWriterInternal = value;
      }
    }

    #endregion PrivatePublicProperties

    #endregion Private methods

    public void Connect()
    {
      this.Connect( 0 );
    }

    /// <summary>
    /// Every overload that omits the version passes 0, which goes to SFtpClient.Connect unchanged.
    /// Both SSH checks run before the license check and the SFTP handshake.
    /// </summary>
    public void Connect( int sftpVersion )
    {
      if( !this.SshClientInternal.Connected )
        throw new SSHDisconnectedException( "The supplied SSHClient object isn't connected. SSHClient.Connect() must be called before creating a SFtpSession." );

      if( !this.SshClientInternal.Authenticated )
        throw new InvalidOperationException( "The supplied SSHClient object isn't authenticated. SSHClient.Authenticate() must be called before creating a SFtpSession." );

      Licenser.VerifyLicense();

      this.SftpClientInternal.Connect( this.SshClientInternal, sftpVersion );
    }

    public void Disconnect()
    {
      this.SftpClientInternal.Disconnect();
    }

    /// <summary>
    /// Replaces '/' with the path helper's directory separator. A null or empty input yields an
    /// empty string, not the root.
    /// </summary>
    public static string ToFileSystemPath( string sftpPath )
    {
      if( string.IsNullOrEmpty( sftpPath ) )
        return string.Empty;

      string fileSystemPath = sftpPath.Replace( '/', Xceed.Utils.Paths.Path.DirectorySeparatorChar );

      return fileSystemPath;
    }

    public static string ToSftpPath( string fileSystemPath )
    {
      if( string.IsNullOrEmpty( fileSystemPath ) )
        return string.Empty;

      string path = fileSystemPath.Replace( Xceed.Utils.Paths.Path.DirectorySeparatorChar, '/' );

      return path;
    }

    /// <summary>
    /// Returns 0, not Normal, when the server did not mark attribute bits as valid. Otherwise it
    /// maps each bit set in both FileAttributes and ValidFileAttributes, adds Directory from the
    /// item type, and falls back to Normal when nothing was mapped.
    /// </summary>
    public static FileAttributes ToFileSystemFileAttributes( Attrs attributes )
    {
      FileAttributes fileAttributes = 0;

      if( ( attributes.ValidAttributeFlags & SFtpConstants.ValidAttributeFlags.AttributeBitsAreValid ) == SFtpConstants.ValidAttributeFlags.None )
        return fileAttributes;

      SFtpConstants.FileAttributeBits validFileAttributes = attributes.ValidFileAttributes.Value;
      SFtpConstants.FileAttributeBits attributeBits = attributes.FileAttributes.Value;

      // The mask hides bits the server did not report as valid. For example, bits ReadOnly |
      // Hidden with a mask of ReadOnly give only FileAttributes.ReadOnly.
      attributeBits &= validFileAttributes;

      if( ( attributeBits & SFtpConstants.FileAttributeBits.IsReadOnly ) != 0 )
      {
        fileAttributes |= FileAttributes.ReadOnly;
      }

      if( ( attributeBits & SFtpConstants.FileAttributeBits.IsSystem ) != 0 )
      {
        fileAttributes |= FileAttributes.System;
      }

      if( ( attributeBits & SFtpConstants.FileAttributeBits.IsHidden ) != 0 )
      {
        fileAttributes |= FileAttributes.Hidden;
      }

      if( attributes.Type == SFtpConstants.ItemType.Directory )
      {
        fileAttributes |= FileAttributes.Directory;
      }

      if( ( attributeBits & SFtpConstants.FileAttributeBits.IsArchive ) != 0 )
      {
        fileAttributes |= FileAttributes.Archive;
      }

      if( ( attributeBits & SFtpConstants.FileAttributeBits.IsSparse ) != 0 )
      {
        fileAttributes |= FileAttributes.SparseFile;
      }

      if( ( attributeBits & SFtpConstants.FileAttributeBits.IsCompressed ) != 0 )
      {
        fileAttributes |= FileAttributes.Compressed;
      }

      if( ( attributeBits & SFtpConstants.FileAttributeBits.IsEncrypted ) != 0 )
      {
        fileAttributes |= FileAttributes.Encrypted;
      }

      if( fileAttributes == 0 )
      {
        fileAttributes = FileAttributes.Normal;
      }

      return fileAttributes;
    }

    /// <summary>
    /// Inverse mapping for the seven flags shared with the SFTP bit set. Directory, Normal and the
    /// other flags have no matching bit and are dropped, so an input with only unmapped flags
    /// returns None.
    /// </summary>
    public static SFtpConstants.FileAttributeBits ToSFtpFileAttributes( FileAttributes attributes )
    {
      SFtpConstants.FileAttributeBits sftpAttributes = SFtpConstants.FileAttributeBits.None; //0

      if( ( attributes & FileAttributes.ReadOnly ) != 0 )
      {
        sftpAttributes |= SFtpConstants.FileAttributeBits.IsReadOnly;
      }

      if( ( attributes & FileAttributes.Hidden ) != 0 )
      {
        sftpAttributes |= SFtpConstants.FileAttributeBits.IsHidden;
      }

      if( ( attributes & FileAttributes.System ) != 0 )
      {
        sftpAttributes |= SFtpConstants.FileAttributeBits.IsSystem;
      }

      if( ( attributes & FileAttributes.Archive ) != 0 )
      {
        sftpAttributes |= SFtpConstants.FileAttributeBits.IsArchive;
      }

      if( ( attributes & FileAttributes.SparseFile ) != 0 )
      {
        sftpAttributes |= SFtpConstants.FileAttributeBits.IsSparse;
      }

      if( ( attributes & FileAttributes.Compressed ) != 0 )
      {
        sftpAttributes |= SFtpConstants.FileAttributeBits.IsCompressed;
      }

      if( ( attributes & FileAttributes.Encrypted ) != 0 )
      {
        sftpAttributes |= SFtpConstants.FileAttributeBits.IsEncrypted;
      }

      return sftpAttributes;
    }

    /// <summary>
    /// Splits an absolute path into name and parent, using the root separator when the parent comes
    /// back empty, then rebuilds the full name with exactly one leading separator. With '\' as the
    /// separator, "\docs\a.txt\" trims to "docs\a.txt" and returns "\docs\a.txt", or "\docs\a.txt\"
    /// when addTrailingBackslash is set.
    /// </summary>
    public static string ComputeFullName( string absolutePath, out string parentFolder, out string name, bool addTrailingBackslash )
    {
      name = Xceed.Utils.Paths.Path.GetFileNameSimple( absolutePath );

      parentFolder = Xceed.Utils.Paths.Path.GetDirectoryNameSimple( absolutePath );

      //parent folder (root sftp folder for example :'/') => empty
      if( string.IsNullOrEmpty( parentFolder ) )
      {
        parentFolder = global::System.IO.Path.DirectorySeparatorChar.ToString();
      }

      //m_fullName:
      string fullName = absolutePath.TrimStart( global::System.IO.Path.DirectorySeparatorChar ).TrimEnd( global::System.IO.Path.DirectorySeparatorChar );

      // An input made only of separators trims to empty and yields the root "\", with no trailing
      // separator added.
      if( !string.IsNullOrEmpty( fullName ) )
      {
        fullName = global::System.IO.Path.DirectorySeparatorChar + fullName;

        if( addTrailingBackslash )
          fullName += global::System.IO.Path.DirectorySeparatorChar;
      }
      else
      {
        fullName = global::System.IO.Path.DirectorySeparatorChar.ToString();
      }

      return fullName;
    }

    /// <summary>
    /// Normalises parentFolder in place to one leading separator and none trailing, then appends
    /// the name. For example, "docs\" becomes "\docs" and gives "\docs\a.txt". "\" stays "\" and
    /// gives "\a.txt", because the separator is not doubled.
    /// </summary>
    public static string ComputeFullName( ref string parentFolder, string name, bool addTrailingBackslash )
    {
      //m_parentFolder:
      parentFolder = global::System.IO.Path.DirectorySeparatorChar + parentFolder.TrimStart( global::System.IO.Path.DirectorySeparatorChar ).TrimEnd( global::System.IO.Path.DirectorySeparatorChar );

      string fullName = parentFolder;

      if( !fullName.EndsWith( global::System.IO.Path.DirectorySeparatorChar.ToString() ) )
      {
        fullName += global::System.IO.Path.DirectorySeparatorChar.ToString();
      }

      fullName += name;

      if( addTrailingBackslash )
        fullName += global::System.IO.Path.DirectorySeparatorChar;

      return fullName;
    }

    public string ComputeHostedFullName( FileSystemItem item )
    {
      StringBuilder sb = new StringBuilder( SFtpSession.HostedFullNamePrefix );

      SSHClient sshclient = this.SshClientInternal;
      sb.Append( sshclient.HostName );

      if( sshclient.Port != 22 )
      {
        sb.Append( ":" );
        sb.Append( sshclient.Port.ToString() );
      }

      sb.Append( item.FullName );

      sb.Replace( '\\', '/' ); //always use forward slashes

      return sb.ToString();
    }

    /// <summary>
    /// Reverses ComputeHostedFullName, matching the prefix without regard to case. A string without
    /// the prefix, or without a '/' after the host part, returns false with an empty host and path
    /// and a port of 0.
    /// </summary>
    public static bool TryParseHostedFullName( string hostedFullName, out string hostName, out int port, out string path )
    {
      bool success = false;

      port = 0;
      hostName = path = string.Empty;

      if( hostedFullName.StartsWith( SFtpSession.HostedFullNamePrefix, StringComparison.OrdinalIgnoreCase ) == true )
      {
        //remove prefix
        hostedFullName = hostedFullName.Substring( SFtpSession.HostedFullNamePrefix.Length );

        //remove / -- the first remaining is hostname:port, the second is path from root..
        string[] fullpath = hostedFullName.Split( new char[] { '/' }, 2 );

        if( fullpath.Length == 2 )
        {
          path = global::System.IO.Path.DirectorySeparatorChar + fullpath[ 1 ].Replace( '/', global::System.IO.Path.DirectorySeparatorChar );

          string hostport = fullpath[ 0 ];

          // For "host:2222/dir/f.txt", the host part "host:2222" has its last colon at 4 and the
          // port text starts at 5, parsing to 2222, so hostName is "host". The path becomes
          // "\dir\f.txt" with '\' as the separator.
          int colonPos = hostport.LastIndexOf( ':' );

          // Without a colon, Length + 1 makes the substring below keep the whole host part. A
          // trailing colon, as in "host:", leaves the port at 0 and strips the colon.
          if( colonPos < 0 )
          {
            colonPos = hostport.Length + 1;
          }
          else if( ( colonPos = colonPos + 1 ) < hostport.Length )
          {
            // A port that cannot be parsed leaves the port at 0, because TryParse sets its output
            // to 0 on failure.
            int.TryParse( hostport.Substring( colonPos ), out port );
          }

          // This works because colonPos was moved one past the colon, or set to Length + 1, above.
          hostName = hostport.Substring( 0, colonPos - 1 );

          success = true;
        }
      }

      return success;
    }

    /// <summary>
    /// Looks through any pass-through wrappers around the stream for an SFtpStream, so that its
    /// real handle size can be counted.
    /// </summary>
    public int ComputeStreamBufferSize( Stream stream )
    {
      SSHConnectionProtocolChannel channel = this.SFtpClient.Channel;
      SFtpStream sftpStream = Xceed.Utils.Streams.PassThroughStream.Find<SFtpStream>( stream );

      return ComputeStreamBufferSize( channel, sftpStream );
    }

    /// <summary>
    /// Returns the largest payload that fits in one remote packet after the WRITE request overhead,
    /// clamped to the range 8192 to 262144. With no SFtpStream and a 32768-byte packet limit: 32768
    /// − 46 = 32722. A 4096-byte limit gives 4050, which is raised to 8192.
    /// </summary>
    public static int ComputeStreamBufferSize( SSHConnectionProtocolChannel channel, SFtpStream sftpStream )
    {
      int packetLen = 0;

      packetLen += 26; //WRITE packet

      if( sftpStream != null )
      {
        // The actual handle's encoded size replaces the fixed 20-byte allowance.
        packetLen += SSHString.GetSize( sftpStream.Handle );
      }
      else
      {
        packetLen += 20;   //WRITE handle maximum size
      }

      long bufferSize = channel.MaximumRemotePacketLength - packetLen;

      // A limit above int.MaxValue is capped before the range clamp.
      int maxSize = ( bufferSize <= int.MaxValue ) ? ( int )bufferSize : int.MaxValue;
      //no less than MinimumStreamBufferSize
      if( maxSize < SFtpSession.MinimumStreamBufferSize )
        maxSize = SFtpSession.MinimumStreamBufferSize;
      //no more than MaximumStreamBufferSize
      if( maxSize > SFtpSession.MaximumStreamBufferSize )
        maxSize = SFtpSession.MaximumStreamBufferSize;

      return maxSize;
    }

    public static bool IsSSHException( Exception exception )
    {
      return ( exception is SSHException );
    }
  }

  /// <summary>
  /// Only two of the SFtpSession constructors are offered under this name, each passing straight
  /// through to the base.
  /// </summary>
  [Obsolete( "The SFtpConnection class has been renamed to SFtpSession. Please change the name in your code. The class functionality is the same. Only the class name has changed." )]
  public class SFtpConnection : SFtpSession
  {
    public SFtpConnection( SSHClient sshClient )
      : base( sshClient )
    {
    }

    public SFtpConnection( SSHClient sshClient, int sftpVersion )
      : base( sshClient, sftpVersion )
    {
    }
  }
}
