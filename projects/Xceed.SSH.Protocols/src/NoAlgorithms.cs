using System;
using System.IO;
using System.Security.Cryptography;
using Xceed.SSH.Core;

namespace Xceed.SSH.Protocols
{
  /// <summary>
  /// "none": the packets go as they are until the first key exchange ends (RFC 4253 section 6.3).
  /// </summary>
  public class NoEncryptionAlgorithm : ISSHEncryptionAlgorithm
  {
    /// <summary>
    /// The transform starts as a byte copy and can be replaced through CurrentTransform.
    /// </summary>
    private ICryptoTransform m_transform = new IdentityTransform();
    private readonly SymmetricAlgorithm m_algorithm = new NoSymmetricAlgorithm();

    /// <summary>
    /// Packets are still padded to a multiple of 8 bytes without a cipher, since 8 is the smallest
    /// block the transport layer pads to.
    /// </summary>
    public int CipherBlockSize { get { return 8; } }
    public ICryptoTransform CurrentTransform { get { return m_transform; } set { m_transform = value; } }
    public SymmetricAlgorithm EncryptionAlgorithm { get { return m_algorithm; } }
    public int IVSize { get { return 0; } }

    public void Dispose()
    {
    }

    public override string ToString()
    {
      return "none";
    }

    /// <summary>
    /// No key, no IV, and transforms that copy (a key file with "Encryption: none" goes through it).
    /// </summary>
    private class NoSymmetricAlgorithm : SymmetricAlgorithm
    {
      public NoSymmetricAlgorithm()
      {
        this.KeySizeValue = 0;
        // No key bits, and an 8-byte block that matches CipherBlockSize.
        this.BlockSizeValue = 8;
      }

      public override ICryptoTransform CreateEncryptor( byte[] rgbKey, byte[] rgbIV )
      {
        return new IdentityTransform();
      }

      public override ICryptoTransform CreateDecryptor( byte[] rgbKey, byte[] rgbIV )
      {
        return new IdentityTransform();
      }

      /// <summary>
      /// Generating an IV or key gives zero-length arrays rather than random bytes, so any code
      /// that asks for one keeps working.
      /// </summary>
      public override void GenerateIV()
      {
        this.IVValue = new byte[ 0 ];
      }

      public override void GenerateKey()
      {
        this.KeyValue = new byte[ 0 ];
      }
    }

    private class IdentityTransform : ICryptoTransform
    {
      public bool CanReuseTransform { get { return true; } }
      public bool CanTransformMultipleBlocks { get { return true; } }
      /// <summary>
      /// One-byte blocks let any count pass, including counts that are not a multiple of 8.
      /// </summary>
      public int InputBlockSize { get { return 1; } }
      public int OutputBlockSize { get { return 1; } }

      public int TransformBlock( byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset )
      {
        Buffer.BlockCopy( inputBuffer, inputOffset, outputBuffer, outputOffset, inputCount );
        return inputCount;
      }

      public byte[] TransformFinalBlock( byte[] inputBuffer, int inputOffset, int inputCount )
      {
        // The final block is always a new array, empty when inputCount is 0, so the caller never
        // shares a buffer with the input.
        byte[] output = new byte[ inputCount ];
        Buffer.BlockCopy( inputBuffer, inputOffset, output, 0, inputCount );
        return output;
      }

      public void Dispose()
      {
      }
    }
  }

  /// <summary>
  /// "none" MAC: an empty digest.
  /// </summary>
  public class NoDataIntegrityAlgorithm : ISSHDataIntegrityAlgorithm
  {
    private readonly KeyedHashAlgorithm m_hash = new EmptyHash();

    public int KeyLength { get { return 0; } }
    public int DigestLength { get { return 0; } }
    public KeyedHashAlgorithm DataIntegrityAlgorithm { get { return m_hash; } }

    public void Dispose()
    {
    }

    public override string ToString()
    {
      return "none";
    }

    private class EmptyHash : KeyedHashAlgorithm
    {
      public override byte[] Key
      {
        // The getter returns a new empty array on each call, and the setter drops whatever MAC key
        // was derived.
        get { return new byte[ 0 ]; }
        set { }
      }

      public override void Initialize()
      {
      }

      protected override void HashCore( byte[] array, int ibStart, int cbSize )
      {
      }

      /// <summary>
      /// DigestLength is 0 and the digest is empty, so no MAC bytes follow a packet.
      /// </summary>
      protected override byte[] HashFinal()
      {
        return new byte[ 0 ];
      }
    }
  }

  public class NoCompressionAlgorithm : ISSHCompressionAlgorithm
  {
    public Stream GetCompressionStream( Stream stream )
    {
      // The given stream itself is returned, so disposing the result also disposes the caller's
      // stream.
      return stream;
    }

    public void Dispose()
    {
    }

    public override string ToString()
    {
      return "none";
    }
  }

  /// <summary>
  /// 3des-ctr (RFC 4344): triple DES in counter mode.
  /// </summary>
  public class TripleDesCtrEncryptionAlgorithm : CtrEncryptionAlgorithmBase
  {
    public TripleDesCtrEncryptionAlgorithm()
      : base( new TripleDESCryptoServiceProvider(), 192, 64 )
    {
    }

    public override string ToString()
    {
      return "3des-ctr";
    }
  }

  /// <summary>
  /// ssh-dss (RFC 4253 section 6.6): DSA keys, SHA-1, and signatures of r and s on 20 bytes each.
  /// </summary>
  public class SshDssPublicKeyAlgorithm : ISSHPublicKeyAlgorithm
  {
    public HashAlgorithm CreateHashAlgorithm()
    {
      return new SHA1CryptoServiceProvider();
    }

    public AsymmetricAlgorithm CreatePublicKey( SshPublicKeyPayload publicKeyPayload )
    {
      SshDssPublicKeyPayload dss = SshDssPublicKeyAlgorithm.Cast<SshDssPublicKeyPayload>( publicKeyPayload );
      DSACryptoServiceProvider provider = new DSACryptoServiceProvider();
      provider.ImportParameters( SshDssPublicKeyAlgorithm.GetParameters( dss, null ) );
      return provider;
    }

    public AsymmetricAlgorithm CreatePrivateKey( SshPublicKeyPayload publicKeyPayload, SshPrivateKeyPayload privateKeyPayload )
    {
      SshDssPublicKeyPayload dss = SshDssPublicKeyAlgorithm.Cast<SshDssPublicKeyPayload>( publicKeyPayload );
      SshDssPrivateKeyPayload dssPrivate = SshDssPublicKeyAlgorithm.Cast<SshDssPrivateKeyPayload>( privateKeyPayload );
      DSACryptoServiceProvider provider = new DSACryptoServiceProvider();
      provider.ImportParameters( SshDssPublicKeyAlgorithm.GetParameters( dss, dssPrivate.X ) );
      return provider;
    }

    public AsymmetricSignatureFormatter CreateSignatureFormatter( AsymmetricAlgorithm key )
    {
      DSASignatureFormatter formatter = new DSASignatureFormatter( key );
      // This name has to match the SHA-1 instance from CreateHashAlgorithm, because the formatter
      // signs a hash that the caller has already computed.
      formatter.SetHashAlgorithm( "SHA1" );
      return formatter;
    }

    public AsymmetricSignatureDeformatter CreateSignatureVerifier( AsymmetricAlgorithm key )
    {
      DSASignatureDeformatter deformatter = new DSASignatureDeformatter( key );
      deformatter.SetHashAlgorithm( "SHA1" );
      return deformatter;
    }

    public SshPublicKeyPayload CreatePublicKeyPayload()
    {
      return new SshDssPublicKeyPayload();
    }

    public SshPrivateKeyPayload CreatePrivateKeyPayload()
    {
      return new SshDssPrivateKeyPayload();
    }

    public SshSignaturePayload CreateSignaturePayload()
    {
      return new SshSignaturePayload( this );
    }

    public override string ToString()
    {
      return "ssh-dss";
    }

    private static DSAParameters GetParameters( SshDssPublicKeyPayload dss, byte[] x )
    {
      DSAParameters parameters = new DSAParameters();
      // The .NET DSA import wants G and Y exactly as long as P, and Q and X exactly 20 bytes, so
      // the first three take P's length and the others are padded to 20.
      int length = SshPublicKeyPayload.Unsigned( dss.P ).Length;
      parameters.P = SshPublicKeyPayload.Unsigned( dss.P );
      parameters.Q = SshPublicKeyPayload.Pad( dss.Q, 20 );
      parameters.G = SshPublicKeyPayload.Pad( dss.G, length );
      parameters.Y = SshPublicKeyPayload.Pad( dss.Y, length );

      // X is set only for a private key; with null the provider holds a public key only.
      if( x != null )
        parameters.X = SshPublicKeyPayload.Pad( x, 20 );

      return parameters;
    }

    /// <summary>
    /// Throws for null or for a payload of another algorithm, naming the type it got, rather than
    /// failing later on a missing field.
    /// </summary>
    private static T Cast<T>( object payload ) where T : class
    {
      T result = payload as T;

      if( result == null )
        throw new SSHPublicKeyAlgorithmException( "SshDssPublicKeyAlgorithm cannot use a {0} key payload.", ( payload == null ) ? "null" : payload.GetType().Name );

      return result;
    }
  }
}
