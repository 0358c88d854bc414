using System;
using System.IO;
using System.Security.Cryptography;
using Xceed.SSH.Core;

namespace Xceed.SSH.Protocols
{
  /// <summary>
  /// A cipher of RFC 4253 section 6.3; CurrentTransform is set once the keys are known.
  /// </summary>
  public interface ISSHEncryptionAlgorithm : IDisposable
  {
    int CipherBlockSize { get; }
    ICryptoTransform CurrentTransform { get; set; }
    SymmetricAlgorithm EncryptionAlgorithm { get; }
    int IVSize { get; }
  }

  /// <summary>
  /// A MAC of RFC 4253 section 6.4; KeyLength and DigestLength are in bytes.
  /// </summary>
  public interface ISSHDataIntegrityAlgorithm : IDisposable
  {
    int KeyLength { get; }
    int DigestLength { get; }
    KeyedHashAlgorithm DataIntegrityAlgorithm { get; }
  }

  public interface ISSHCompressionAlgorithm : IDisposable
  {
    Stream GetCompressionStream( Stream stream );
  }

  /// <summary>
  /// A host key / user key algorithm (RFC 4253 section 6.6): key blobs, signatures and the hash
  /// signed.
  /// </summary>
  public interface ISSHPublicKeyAlgorithm
  {
    HashAlgorithm CreateHashAlgorithm();
    AsymmetricAlgorithm CreatePublicKey( SshPublicKeyPayload publicKeyPayload );
    AsymmetricAlgorithm CreatePrivateKey( SshPublicKeyPayload publicKeyPayload, SshPrivateKeyPayload privateKeyPayload );
    AsymmetricSignatureFormatter CreateSignatureFormatter( AsymmetricAlgorithm key );
    AsymmetricSignatureDeformatter CreateSignatureVerifier( AsymmetricAlgorithm key );
    SshPublicKeyPayload CreatePublicKeyPayload();
    SshPrivateKeyPayload CreatePrivateKeyPayload();
    SshSignaturePayload CreateSignaturePayload();
  }

  public interface ISSHKeyExchangeAlgorithm : IDisposable
  {
    void PerformKeyExchange( ISSHTransportLayerProtocol transportLayerProtocol, SSHPacketIOManager packetIOManager,
      KeyExchangeInitializationPayload clientKeyExchangeInitialization, KeyExchangeInitializationPayload serverKeyExchangeInitialization,
      ISSHPublicKeyAlgorithm publicKeyAlgorithm, out byte[] sharedSecret, out byte[] exchangeHash, out byte[] exchangeHashSignature );

    /// <summary>
    /// The hash of the key exchange method, used to derive the keys (RFC 4253 section 7.2).
    /// </summary>
    HashAlgorithm CreateHashAlgorithm();
  }

  /// <summary>
  /// Creates an algorithm from its name, or returns null for a name it does not know.
  /// </summary>
  public interface ISSHAlgorithmFactory<T>
  {
    T Create( string algorithmName );
  }

  public interface ISSHEncryptionAlgorithmFactory : ISSHAlgorithmFactory<ISSHEncryptionAlgorithm> { }
  public interface ISSHDataIntegrityAlgorithmFactory : ISSHAlgorithmFactory<ISSHDataIntegrityAlgorithm> { }
  public interface ISSHCompressionAlgorithmFactory : ISSHAlgorithmFactory<ISSHCompressionAlgorithm> { }
  public interface ISSHPublicKeyAlgorithmFactory : ISSHAlgorithmFactory<ISSHPublicKeyAlgorithm> { }
  public interface ISSHKeyExchangeAlgorithmFactory : ISSHAlgorithmFactory<ISSHKeyExchangeAlgorithm> { }

  public interface ISSHTransportLayerProtocol : ISSHProtocol
  {
    /// <summary>
    /// Asks the application about the server's host key: false rejects it (and throws), null
    /// means nobody decided.
    /// </summary>
    bool? HostKeyReceived( ISSHPublicKeyAlgorithm publicKeyAlgorithm, byte[] hostKey );
    SSHIdentificationString ClientSSHIdentificationString { get; }
    SSHIdentificationStringByteReader ServerSSHIdentificationString { get; }
    ISSHKeyExchangeAlgorithmFactory KeyExchangeAlgorithmFactory { get; }
    ISSHPublicKeyAlgorithmFactory PublicKeyAlgorithmFactory { get; }
    ISSHEncryptionAlgorithmFactory EncryptionAlgorithmFactory { get; }
    ISSHDataIntegrityAlgorithmFactory DataIntegrityAlgorithmFactory { get; }
    ISSHCompressionAlgorithmFactory CompressionAlgorithmFactory { get; }
  }

  /// <summary>
  /// A user key for public key authentication (RFC 4252 section 7).
  /// </summary>
  public interface ISSHPublicKeyAuthenticationData
  {
    void Reset();
    ISSHEncryptionAlgorithmFactory EncryptionAlgorithmFactory { get; set; }
    string PublicKeyAlgorithmString { get; }
    SshPublicKeyPayload PublicKeyPayload { get; }
    SshPrivateKeyPayload PrivateKeyPayload { get; }
  }

  /// <summary>
  /// Key data read from a stream, with or without a passphrase.
  /// </summary>
  public interface ISSHPublicKeyAuthenticationDataSource
  {
    void Read( Stream stream );
    void Read( Stream stream, string passphrase );
    void Read( Stream stream, byte[] passphrase );
  }

  /// <summary>
  /// A channel message whose data counts against the channel window (RFC 4254 section 5.2).
  /// </summary>
  public interface ISSHConnectionProtocolChannelWindowDataConsumer
  {
    int GetPacketOverhead();
    int ComputeWindowDataConsumption();
    void SetDataWindow( int offset, int count );
  }
}
