using System;
using System.IO;

namespace Xceed.SSH.Core
{
  /// <summary>
  /// A message of the SSH binary packet protocol (RFC 4253 section 6): the ID byte and the
  /// message fields, without length, padding or MAC.
  /// </summary>
  public abstract class SSHPayload
  {
    public abstract byte ID { get; }
  }

  /// <summary>
  /// Base of every message: derived classes read and write their fields after the ID byte in
  /// DoRead / DoWrite and give their size in DoGetCurrentSize.
  /// </summary>
  public abstract class SSHPacketPayload : SSHPayload
  {
    protected int PacketLengthInternal;

    public override byte ID
    {
      get { return 0; }
    }

    /// <summary>
    /// The size of the message written by Write, its ID byte included.
    /// </summary>
    public int GetCurrentSize()
    {
      return 1 + this.DoGetCurrentSize();
    }

    public void SetPacketLength( int packetLength )
    {
      this.PacketLengthInternal = packetLength;
    }

    public void Read( Stream stream, byte id, ref int count )
    {
      this.DoRead( stream, ref count );
    }

    public void Read( Stream stream, ref int count )
    {
      byte id = SSHByte.Read( stream, ref count );
      this.Read( stream, id, ref count );
    }

    public virtual int Write( Stream stream, ref int count )
    {
      int written = SSHByte.Write( this.ID, stream );
      written += this.DoWrite( stream );
      count += written;
      return written;
    }

    protected virtual int DoGetCurrentSize()
    {
      return 0;
    }

    protected virtual void DoRead( Stream stream, ref int count )
    {
    }

    protected virtual int DoWrite( Stream stream )
    {
      return 0;
    }

    public override string ToString()
    {
      return this.GetType().Name;
    }
  }

  /// <summary>
  /// A received or sent packet; SSHPacket&lt;T&gt; gives its payload typed.
  /// </summary>
  public abstract class SSHPacket
  {
    public string IDString;

    public int SequenceNumber { get; set; }

    public abstract SSHPacketPayload OpaquePayload { get; }

    public static SSHPacket Create( SSHPacketPayload payload )
    {
      Type packetType = typeof( SSHPacket<> ).MakeGenericType( payload.GetType() );
      return (SSHPacket)Activator.CreateInstance( packetType, payload );
    }

    public static SSHPacket Create( Type payloadType )
    {
      return SSHPacket.Create( (SSHPacketPayload)Activator.CreateInstance( payloadType ) );
    }
  }

  public class SSHPacket<T> : SSHPacket where T : SSHPacketPayload
  {
    private T m_payload;

    public SSHPacket()
      : this( Activator.CreateInstance<T>() )
    {
    }

    public SSHPacket( T payload )
    {
      m_payload = payload;
    }

    public T Payload
    {
      get { return m_payload; }
    }

    public override SSHPacketPayload OpaquePayload
    {
      get { return m_payload; }
    }
  }

  /// <summary>
  /// A message whose ID no payload type is registered for; its bytes are kept as they came.
  /// </summary>
  public class UnknownPayload : SSHPacketPayload
  {
    public byte ActualID;
    public byte[] Data;

    public override byte ID
    {
      get { return SSHPacketIOManager.UnknownPacketID; }
    }

    protected override void DoRead( Stream stream, ref int count )
    {
      MemoryStream rest = new MemoryStream();
      stream.CopyTo( rest );
      this.Data = rest.ToArray();
      count += this.Data.Length;
    }
  }

  /// <summary>
  /// SSH_MSG_UNIMPLEMENTED (RFC 4253 section 11.4).
  /// </summary>
  public class UnimplementedPayload : SSHPacketPayload
  {
    public int PacketSequenceNumber;

    public override byte ID
    {
      get { return (byte)SSHConstants.PacketID.SSH_MSG_UNIMPLEMENTED; }
    }

    protected override int DoGetCurrentSize()
    {
      return 4;
    }

    protected override void DoRead( Stream stream, ref int count )
    {
      this.PacketSequenceNumber = SSHUInt32.Read( stream, ref count );
    }

    protected override int DoWrite( Stream stream )
    {
      return SSHUInt32.Write( this.PacketSequenceNumber, stream );
    }
  }

  public static class SSHConstants
  {
    /// <summary>
    /// Message numbers of RFC 4250 section 4.1.
    /// </summary>
    public enum PacketID : byte
    {
      SSH_MSG_DISCONNECT = 1,
      SSH_MSG_IGNORE = 2,
      SSH_MSG_UNIMPLEMENTED = 3,
      SSH_MSG_DEBUG = 4,
      SSH_MSG_SERVICE_REQUEST = 5,
      SSH_MSG_SERVICE_ACCEPT = 6,
      SSH_MSG_KEXINIT = 20,
      SSH_MSG_NEWKEYS = 21,
      SSH_MSG_KEXDH_INIT = 30,
      SSH_MSG_KEXDH_REPLY = 31,
      SSH_MSG_USERAUTH_REQUEST = 50,
      SSH_MSG_USERAUTH_FAILURE = 51,
      SSH_MSG_USERAUTH_SUCCESS = 52,
      SSH_MSG_USERAUTH_BANNER = 53,
      SSH_MSG_USERAUTH_PK_OK = 60,
      SSH_MSG_USERAUTH_INFO_REQUEST = 60,
      SSH_MSG_USERAUTH_INFO_RESPONSE = 61,
      SSH_MSG_GLOBAL_REQUEST = 80,
      SSH_MSG_REQUEST_SUCCESS = 81,
      SSH_MSG_REQUEST_FAILURE = 82,
      SSH_MSG_CHANNEL_OPEN = 90,
      SSH_MSG_CHANNEL_OPEN_CONFIRMATION = 91,
      SSH_MSG_CHANNEL_OPEN_FAILURE = 92,
      SSH_MSG_CHANNEL_WINDOW_ADJUST = 93,
      SSH_MSG_CHANNEL_DATA = 94,
      SSH_MSG_CHANNEL_EXTENDED_DATA = 95,
      SSH_MSG_CHANNEL_EOF = 96,
      SSH_MSG_CHANNEL_CLOSE = 97,
      SSH_MSG_CHANNEL_REQUEST = 98,
      SSH_MSG_CHANNEL_SUCCESS = 99,
      SSH_MSG_CHANNEL_FAILURE = 100
    }
  }

  /// <summary>
  /// Disconnection reason codes of RFC 4250 section 4.2.2.
  /// </summary>
  public enum SSHDisconnectReason
  {
    None = 0,
    HostNotAllowedToConnect = 1,
    ProtocolError = 2,
    KeyExchangeFailed = 3,
    Reserved = 4,
    MacError = 5,
    CompressionError = 6,
    ServiceNotAvailable = 7,
    ProtocolVersionNotSupported = 8,
    HostKeyNotVerifiable = 9,
    ConnectionLost = 10,
    ByApplication = 11,
    TooManyConnections = 12,
    AuthCancelledByUser = 13,
    NoMoreAuthMethodsAvailable = 14,
    IllegalUserName = 15
  }
}
