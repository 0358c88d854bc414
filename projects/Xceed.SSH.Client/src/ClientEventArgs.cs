using System;
using System.IO;
using Xceed.SSH.Core;
using Xceed.SSH.Protocols;

namespace Xceed.SSH.Client
{
  public delegate void HostKeyReceivedEventHandler( object sender, HostKeyReceivedEventArgs e );

  public delegate void AuthenticationBannerReceivedEventHandler( object sender, AuthenticationBannerReceivedEventArgs e );

  public delegate void DisconnectedEventHandler( object sender, DisconnectedEventArgs e );

  public delegate void AlgorithmsNegotiatedEventHandler( object sender, AlgorithmsNegotiatedEventArgs e );

  public delegate void InitializingSFtpReadStreamEventHandler( object sender, InitializingSFtpReadStreamEventArgs e );

  /// <summary>
  /// Answers the prompts of a keyboard-interactive exchange: each request's Response is set.
  /// </summary>
  public delegate void KeyBoardInteractiveAuthenticationHandler( string userName, string name, string instruction, string languageTag, KeyboardInteractiveRequest[] requests );

  /// <summary>
  /// The server's host key during the key exchange. Setting AcceptHostKey to false rejects it;
  /// left null, the key is accepted.
  /// </summary>
  public class HostKeyReceivedEventArgs : EventArgs
  {
    /// <summary>
    /// Both values are kept as passed; the hostKey array is not copied, so a handler that changes
    /// it changes the caller's bytes.
    /// </summary>
    public HostKeyReceivedEventArgs( ISSHPublicKeyAlgorithm publicKeyAlgorithm, byte[] hostKey )
    {
      this.PublicKeyAlgorithm = publicKeyAlgorithm;
      this.HostKey = hostKey;
    }

    public ISSHPublicKeyAlgorithm PublicKeyAlgorithm { get; private set; }

    public byte[] HostKey { get; private set; }

    /// <summary>
    /// All handlers of the event share this one instance, so with several handlers the last value
    /// set is the one read back.
    /// </summary>
    public bool? AcceptHostKey { get; set; }
  }

  /// <summary>The banner the server sends before authentication.</summary>
  public class AuthenticationBannerReceivedEventArgs : EventArgs
  {
    public AuthenticationBannerReceivedEventArgs( string bannerMessage, string languageTag )
    {
      this.BannerMessage = bannerMessage;
      this.LanguageTag = languageTag;
    }

    /// <summary>
    /// The text as the server sent it; RFC 4252 asks clients to filter control characters out of a
    /// banner before displaying it.
    /// </summary>
    public string BannerMessage { get; private set; }

    /// <summary>
    /// A language tag as defined for SSH messages; it may be empty.
    /// </summary>
    public string LanguageTag { get; private set; }
  }

  /// <summary>The end of the connection: who ended it, and the reason sent or received.</summary>
  public class DisconnectedEventArgs : EventArgs
  {
    public DisconnectedEventArgs( bool remoteDisconnection, SSHDisconnectReason disconnectReason, string description, string languageTag )
    {
      this.RemoteDisconnection = remoteDisconnection;
      this.DisconnectReason = disconnectReason;
      this.Description = description;
      this.LanguageTag = languageTag;
    }

    public bool RemoteDisconnection { get; private set; }

    public SSHDisconnectReason DisconnectReason { get; private set; }

    public string Description { get; private set; }

    public string LanguageTag { get; private set; }
  }

  /// <summary>The algorithms the key exchange chose, each direction apart.</summary>
  public class AlgorithmsNegotiatedEventArgs : EventArgs
  {
    /// <summary>
    /// SSH negotiates each direction on its own, so the client-to-server and server-to-client
    /// algorithms can differ.
    /// </summary>
    public AlgorithmsNegotiatedEventArgs( ISSHTransportLayerProtocol transportLayer,
                                          ISSHKeyExchangeAlgorithm keyExchangeAlgorithm,
                                          ISSHPublicKeyAlgorithm publicKeyAlgorithm,
                                          ISSHEncryptionAlgorithm encryptionAlgorithmClientToServer,
                                          ISSHEncryptionAlgorithm encryptionAlgorithmServerToClient,
                                          ISSHDataIntegrityAlgorithm dataIntegrityAlgorithmClientToServer,
                                          ISSHDataIntegrityAlgorithm dataIntegrityAlgorithmServerToClient,
                                          ISSHCompressionAlgorithm compressionAlgorithmClientToServer,
                                          ISSHCompressionAlgorithm compressionAlgorithmServerToClient )
    {
      this.TransportLayer = transportLayer;
      this.KeyExchangeAlgorithm = keyExchangeAlgorithm;
      this.PublicKeyAlgorithm = publicKeyAlgorithm;
      this.EncryptionAlgorithmClientToServer = encryptionAlgorithmClientToServer;
      this.EncryptionAlgorithmServerToClient = encryptionAlgorithmServerToClient;
      this.DataIntegrityAlgorithmClientToServer = dataIntegrityAlgorithmClientToServer;
      this.DataIntegrityAlgorithmServerToClient = dataIntegrityAlgorithmServerToClient;
      this.CompressionAlgorithmClientToServer = compressionAlgorithmClientToServer;
      this.CompressionAlgorithmServerToClient = compressionAlgorithmServerToClient;
    }

    public ISSHTransportLayerProtocol TransportLayer { get; private set; }
    public ISSHKeyExchangeAlgorithm KeyExchangeAlgorithm { get; private set; }
    public ISSHPublicKeyAlgorithm PublicKeyAlgorithm { get; private set; }
    public ISSHEncryptionAlgorithm EncryptionAlgorithmClientToServer { get; private set; }
    public ISSHEncryptionAlgorithm EncryptionAlgorithmServerToClient { get; private set; }
    public ISSHDataIntegrityAlgorithm DataIntegrityAlgorithmClientToServer { get; private set; }
    public ISSHDataIntegrityAlgorithm DataIntegrityAlgorithmServerToClient { get; private set; }
    public ISSHCompressionAlgorithm CompressionAlgorithmClientToServer { get; private set; }
    public ISSHCompressionAlgorithm CompressionAlgorithmServerToClient { get; private set; }
  }

  /// <summary>A read stream that SFtpClient opened, before the caller gets it.</summary>
  public class InitializingSFtpReadStreamEventArgs : EventArgs
  {
    public InitializingSFtpReadStreamEventArgs( SFtpReadStream stream, FileOptions fileOptions )
    {
      this.Stream = stream;
      this.FileOptions = fileOptions;
    }

    public SFtpReadStream Stream { get; private set; }

    /// <summary>
    /// The options the read stream was opened with.
    /// </summary>
    public FileOptions FileOptions { get; private set; }
  }
}
