using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Xceed.SSH.Core;

namespace Xceed.SSH.Protocols
{
  /// <summary>
  /// A payload whose size is that of the fields DoWrite writes.
  /// </summary>
  public abstract class SSHFieldsPayload : SSHPacketPayload
  {
    /// <summary>
    /// The size comes from serializing into a discarded stream, so DoWrite must return exactly the
    /// bytes it writes and must have no effect besides writing. Each call pays for a full
    /// serialization.
    /// </summary>
    protected override int DoGetCurrentSize()
    {
      return this.DoWrite( new MemoryStream() );
    }

    /// <summary>
    /// Text fields of these messages are UTF-8. ReadString and WriteString keep that encoding in
    /// one place.
    /// </summary>
    protected static string ReadString( Stream stream, ref int count )
    {
      return SSHString.Read( stream, Encoding.UTF8, ref count );
    }

    protected static int WriteString( string value, Stream stream )
    {
      return SSHString.Write( value, Encoding.UTF8, stream );
    }
  }

  /// <summary>
  /// SSH_MSG_KEXINIT (RFC 4253 section 7.1).
  /// </summary>
  public class KeyExchangeInitializationPayload : SSHFieldsPayload
  {
    public const byte PacketID = 20;

    /// <summary>
    /// The parameterless constructor leaves this for DoRead to replace. The other constructor fills
    /// it with random bytes.
    /// </summary>
    public byte[] Cookie = new byte[ 16 ];
    public string[] KeyExchangeAlgorithms;
    public string[] ServerHostKeyAlgorithms;
    public string[] EncryptionAlgorithmsClientToServer;
    public string[] EncryptionAlgorithmsServerToClient;
    public string[] MacAlgorithmsClientToServer;
    public string[] MacAlgorithmsServerToClient;
    public string[] CompressionAlgorithmsClientToServer;
    public string[] CompressionAlgorithmsServerToClient;
    public string[] LanguagesClientToServer;
    public string[] LanguagesServerToClient;
    public bool FirstKeyExchangePacketFollows;
    public int Reserved;

    public KeyExchangeInitializationPayload()
    {
    }

    /// <summary>
    /// Each sequence is copied into an array, so later changes to the caller's collections don't
    /// reach the payload. A null sequence throws from the List constructor.
    /// </summary>
    public KeyExchangeInitializationPayload( RandomNumberGenerator random,
      IEnumerable<string> keyExchangeAlgorithms, IEnumerable<string> serverHostKeyAlgorithms,
      IEnumerable<string> encryptionAlgorithmsClientToServer, IEnumerable<string> encryptionAlgorithmsServerToClient,
      IEnumerable<string> macAlgorithmsClientToServer, IEnumerable<string> macAlgorithmsServerToClient,
      IEnumerable<string> compressionAlgorithmsClientToServer, IEnumerable<string> compressionAlgorithmsServerToClient,
      IEnumerable<string> languagesClientToServer, IEnumerable<string> languagesServerToClient )
    {
      // A fresh random cookie goes into every KEXINIT built here.
      random.GetBytes( this.Cookie );
      this.KeyExchangeAlgorithms = new List<string>( keyExchangeAlgorithms ).ToArray();
      this.ServerHostKeyAlgorithms = new List<string>( serverHostKeyAlgorithms ).ToArray();
      this.EncryptionAlgorithmsClientToServer = new List<string>( encryptionAlgorithmsClientToServer ).ToArray();
      this.EncryptionAlgorithmsServerToClient = new List<string>( encryptionAlgorithmsServerToClient ).ToArray();
      this.MacAlgorithmsClientToServer = new List<string>( macAlgorithmsClientToServer ).ToArray();
      this.MacAlgorithmsServerToClient = new List<string>( macAlgorithmsServerToClient ).ToArray();
      this.CompressionAlgorithmsClientToServer = new List<string>( compressionAlgorithmsClientToServer ).ToArray();
      this.CompressionAlgorithmsServerToClient = new List<string>( compressionAlgorithmsServerToClient ).ToArray();
      this.LanguagesClientToServer = new List<string>( languagesClientToServer ).ToArray();
      this.LanguagesServerToClient = new List<string>( languagesServerToClient ).ToArray();
    }

    public override byte ID
    {
      get { return PacketID; }
    }

    /// <summary>
    /// The whole payload, message number included (I_C / I_S of the exchange hash). The fields
    /// are written back exactly as they were read.
    /// </summary>
    public byte[] RawData
    {
      // Each call serializes again. Changing a field after the message was sent or received
      // changes the exchange-hash input.
      get
      {
        MemoryStream stream = new MemoryStream();
        int count = 0;
        this.Write( stream, ref count );
        return stream.ToArray();
      }
    }

    protected override void DoRead( Stream stream, ref int count )
    {
      // A new array on each read leaves any array a caller kept from an earlier read unchanged.
      this.Cookie = new byte[ 16 ];

      for( int i = 0; i < 16; i++ )
        this.Cookie[ i ] = SSHByte.Read( stream, ref count );

      // The name-lists follow the wire order of the message. Reordering them breaks parsing and
      // the exchange hash.
      this.KeyExchangeAlgorithms = SSHNameList.Read( stream, ref count );
      this.ServerHostKeyAlgorithms = SSHNameList.Read( stream, ref count );
      this.EncryptionAlgorithmsClientToServer = SSHNameList.Read( stream, ref count );
      this.EncryptionAlgorithmsServerToClient = SSHNameList.Read( stream, ref count );
      this.MacAlgorithmsClientToServer = SSHNameList.Read( stream, ref count );
      this.MacAlgorithmsServerToClient = SSHNameList.Read( stream, ref count );
      this.CompressionAlgorithmsClientToServer = SSHNameList.Read( stream, ref count );
      this.CompressionAlgorithmsServerToClient = SSHNameList.Read( stream, ref count );
      this.LanguagesClientToServer = SSHNameList.Read( stream, ref count );
      this.LanguagesServerToClient = SSHNameList.Read( stream, ref count );
      this.FirstKeyExchangePacketFollows = SSHBool.Read( stream, ref count );
      // Reserved is kept and written back so RawData reproduces the peer's bytes even when the
      // field isn't zero.
      this.Reserved = SSHUInt32.Read( stream, ref count );
    }

    protected override int DoWrite( Stream stream )
    {
      // The order mirrors DoRead; RawData relies on the two matching field for field.
      int written = SSHByte.Write( this.Cookie, 0, 16, stream );
      written += SSHNameList.Write( this.KeyExchangeAlgorithms, stream );
      written += SSHNameList.Write( this.ServerHostKeyAlgorithms, stream );
      written += SSHNameList.Write( this.EncryptionAlgorithmsClientToServer, stream );
      written += SSHNameList.Write( this.EncryptionAlgorithmsServerToClient, stream );
      written += SSHNameList.Write( this.MacAlgorithmsClientToServer, stream );
      written += SSHNameList.Write( this.MacAlgorithmsServerToClient, stream );
      written += SSHNameList.Write( this.CompressionAlgorithmsClientToServer, stream );
      written += SSHNameList.Write( this.CompressionAlgorithmsServerToClient, stream );
      written += SSHNameList.Write( this.LanguagesClientToServer, stream );
      written += SSHNameList.Write( this.LanguagesServerToClient, stream );
      written += SSHBool.Write( this.FirstKeyExchangePacketFollows, stream );
      written += SSHUInt32.Write( this.Reserved, stream );
      return written;
    }
  }

  /// <summary>
  /// SSH_MSG_NEWKEYS carries nothing after its message number.
  /// </summary>
  public class NewKeysPayload : SSHFieldsPayload
  {
    public override byte ID
    {
      get { return 21; }
    }
  }

  /// <summary>
  /// SSH_MSG_IGNORE. Data is raw bytes, so no text encoding applies.
  /// </summary>
  public class IgnorePayload : SSHFieldsPayload
  {
    public byte[] Data = new byte[ 0 ];

    public override byte ID
    {
      get { return 2; }
    }

    protected override void DoRead( Stream stream, ref int count )
    {
      this.Data = SSHString.Read( stream, ref count );
    }

    protected override int DoWrite( Stream stream )
    {
      return SSHString.Write( this.Data, stream );
    }
  }

  /// <summary>
  /// SSH_MSG_DEBUG: a display flag, a UTF-8 message and a language tag.
  /// </summary>
  public class DebugPayload : SSHFieldsPayload
  {
    public bool AlwaysDisplay;
    public string Message = string.Empty;
    public string LanguageTag = string.Empty;

    public override byte ID
    {
      get { return 4; }
    }

    protected override void DoRead( Stream stream, ref int count )
    {
      this.AlwaysDisplay = SSHBool.Read( stream, ref count );
      this.Message = ReadString( stream, ref count );
      this.LanguageTag = ReadString( stream, ref count );
    }

    protected override int DoWrite( Stream stream )
    {
      // C# evaluates the operands left to right, so the fields go out as flag, message, tag. The
      // sum is the size DoGetCurrentSize reports.
      return SSHBool.Write( this.AlwaysDisplay, stream ) + WriteString( this.Message, stream ) + WriteString( this.LanguageTag, stream );
    }
  }

  /// <summary>
  /// SSH_MSG_DISCONNECT (RFC 4253 section 11.1).
  /// </summary>
  public class DisconnectPayload : SSHFieldsPayload
  {
    public int ReasonCode;
    public string Description = string.Empty;
    public string LanguageTag = string.Empty;

    public override byte ID
    {
      get { return 1; }
    }

    protected override void DoRead( Stream stream, ref int count )
    {
      this.ReasonCode = SSHUInt32.Read( stream, ref count );
      this.Description = ReadString( stream, ref count );
      this.LanguageTag = ReadString( stream, ref count );
    }

    protected override int DoWrite( Stream stream )
    {
      return SSHUInt32.Write( this.ReasonCode, stream ) + WriteString( this.Description, stream ) + WriteString( this.LanguageTag, stream );
    }
  }

  /// <summary>
  /// SSH_MSG_SERVICE_REQUEST: one UTF-8 service name.
  /// </summary>
  public class ServiceRequestPayload : SSHFieldsPayload
  {
    public string ServiceName = string.Empty;

    public override byte ID
    {
      get { return 5; }
    }

    protected override void DoRead( Stream stream, ref int count )
    {
      this.ServiceName = ReadString( stream, ref count );
    }

    protected override int DoWrite( Stream stream )
    {
      return WriteString( this.ServiceName, stream );
    }
  }

  /// <summary>
  /// SSH_MSG_SERVICE_ACCEPT has the same single-name layout; only the message number differs.
  /// </summary>
  public class ServiceAcceptPayload : ServiceRequestPayload
  {
    public override byte ID
    {
      get { return 6; }
    }
  }

  /// <summary>
  /// SSH_MSG_KEXDH_INIT (RFC 4253 section 8): e, unsigned big-endian.
  /// </summary>
  public class DiffieHellmanKeyExchangeInitializationPayload : SSHFieldsPayload
  {
    public byte[] E;

    public override byte ID
    {
      get { return 30; }
    }

    protected override void DoRead( Stream stream, ref int count )
    {
      this.E = SSHMPInt.Read( stream, ref count );
    }

    protected override int DoWrite( Stream stream )
    {
      return SSHMPInt.Write( this.E, stream );
    }
  }

  /// <summary>
  /// SSH_MSG_KEXDH_REPLY: the host key blob K_S, f and the signature of the exchange hash.
  /// </summary>
  public class DiffieHellmanKeyExchangeReplyPayload : SSHFieldsPayload
  {
    /// <summary>
    /// The host key is kept as the blob received, since the exchange hash takes K_S byte for byte.
    /// </summary>
    public byte[] ServerPublicHostKey;
    public byte[] F;
    public byte[] Signature;

    public override byte ID
    {
      get { return 31; }
    }

    protected override void DoRead( Stream stream, ref int count )
    {
      this.ServerPublicHostKey = SSHString.Read( stream, ref count );
      this.F = SSHMPInt.Read( stream, ref count );
      this.Signature = SSHString.Read( stream, ref count );
    }

    protected override int DoWrite( Stream stream )
    {
      // The order K_S, f, signature must match DoRead.
      return SSHString.Write( this.ServerPublicHostKey, stream ) + SSHMPInt.Write( this.F, stream ) + SSHString.Write( this.Signature, stream );
    }
  }
}
