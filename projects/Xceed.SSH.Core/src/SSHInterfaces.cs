using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;

namespace Xceed.SSH.Core
{
  public delegate bool PacketHandlerDelegate( SSHPacket packet );
  public delegate bool PacketReceivedDelegate( SSHPacket packet );
  public delegate void PacketStreamEndedDelegate();
  public delegate void WaitingForPacketsDelegate();

  /// <summary>
  /// The transport under the SSH connection (a socket, a test pipe...).
  /// </summary>
  public interface ISSHIOProvider
  {
    void DoConnect( SSHConnectionManager connectionManager );
    void DoDisconnect();
    Stream InputStream { get; }
    Stream OutputStream { get; }
    int InputStreamBufferSize { get; set; }
    /// <summary>
    /// Taken by ref so the provider can replace the exception with its own.
    /// </summary>
    void PrepareException( ref Exception exception, string format, params object[] args );
  }

  public interface ISSHTcpIPIOProvider
  {
    IPEndPoint LocalEndPoint { get; set; }
    IPEndPoint ServerEndPoint { get; set; }
    string ServerHostName { get; set; }
    void PrepareConnect( string localAddress, int localPort, string serverAddress, int serverPort );
    void PrepareConnect( IPEndPoint localEndPoint, IPEndPoint serverEndPoint, string serverName );
  }

  public interface ISSHIOManager
  {
    Stream InputStream { get; }
    Stream OutputStream { get; }
    void ShutdownRead();
  }

  /// <summary>
  /// A link of the receive chain: reads a packet from the stream and hands the rest to the next
  /// receiver of the enumerator.
  /// </summary>
  public interface ISSHPacketReceiver
  {
    /// <summary>
    /// count accumulates the bytes read, as the readers in SSHWireValues do with their count
    /// argument.
    /// </summary>
    void ReadPacket( IEnumerator<ISSHPacketReceiver> enumerator, Stream stream, ref int packetLength, ref SSHPacket packet, ref int count );
  }

  public interface ISSHPacketSender
  {
    void WritePacket( IEnumerator<ISSHPacketSender> enumerator, Stream stream, SSHPacket packet, ref int count );
  }

  public interface ISSHPacketPayloadFactory
  {
    /// <summary>
    /// payloadID is the message number, the first byte of a packet's payload.
    /// </summary>
    SSHPacketPayload Create( byte payloadID );
    Type Map( byte payloadID );
  }

  public interface ISSHSequenceNumberGenerator
  {
    /// <summary>
    /// An unsigned 32-bit value in an int, as SSHUInt32 keeps it; past int.MaxValue it reads as
    /// negative.
    /// </summary>
    int PacketSequenceNumber { get; }
  }

  public interface ISSHKeyExchangeProvider
  {
    void KeyExchange( SSHPacketPayload serverKeyExchangeInitialization );
  }

  public interface ISSHProtocol
  {
    SSHConnectionManager ConnectionManager { get; }
  }

  /// <summary>
  /// Creates the protocol layers the protocol manager stacks.
  /// </summary>
  public interface ISSHProtocolProvider
  {
    SSHProtocol CreateProtocol( Type protocolType );
  }

  public interface ISSHUtilityManager
  {
    byte[] EmptyBuffer { get; }
    RandomNumberGenerator RandomNumberGenerator { get; }
  }

  public interface ISSHTraceWriter
  {
    void WriteLine( string format, params object[] args );
    void Assert( bool condition, string message );
    TextWriter ExternalTextWriter { get; set; }
    string TimestampFormat { get; set; }
    IFormatProvider TimestampFormatProvider { get; set; }
    bool TimestampUTC { get; set; }
    /// <summary>
    /// The failure of a timestamp format comes back in exception instead of being thrown, so a
    /// format can be checked before it is used.
    /// </summary>
    string TestTimestamp( DateTime dateTime, out Exception exception );
  }
}
