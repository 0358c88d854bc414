using System;
using System.Security.Cryptography;
using Xceed.SSH.Core;
using Xceed.Utils.Numerics;

namespace Xceed.SSH.Protocols
{
  /// <summary>
  /// RSA keys with PKCS#1 v1.5 signatures. The SHA-2 subclasses override only the hash.
  /// </summary>
  public class SshRsaPublicKeyAlgorithm : ISSHPublicKeyAlgorithm
  {
    /// <summary>
    /// This must name the same hash as the formatter and verifier below.
    /// </summary>
    public virtual HashAlgorithm CreateHashAlgorithm()
    {
      return new SHA1CryptoServiceProvider();
    }

    public AsymmetricAlgorithm CreatePublicKey( SshPublicKeyPayload publicKeyPayload )
    {
      SshRsaPublicKeyPayload rsaPublicKeyPayload;
      try
      {
        // A payload of another key type fails the cast and is reported as a key algorithm error.
        rsaPublicKeyPayload = (SshRsaPublicKeyPayload)publicKeyPayload;
      }
      catch( Exception ex )
      {
        throw new SSHPublicKeyAlgorithmException( "SshRsaPublicKeyAlgorithm.CreatePublicKey() cannot convert supplied SshPublicKeyPayload object to RSA-specific payloads", ex );
      }

      RSACryptoServiceProvider rsaCryptoServiceProvider = new RSACryptoServiceProvider();
      RSAParameters parameters = new RSAParameters();

      //First part of the key is the exponent
      BigInteger exponentValue = new BigInteger( rsaPublicKeyPayload.E );
      // getBytes(false) is used for every parameter here, giving the byte arrays ImportParameters
      // takes.
      parameters.Exponent = exponentValue.getBytes( false );

      //Second part of the key is the modulus
      BigInteger modulusValue = new BigInteger( rsaPublicKeyPayload.N );
      parameters.Modulus = modulusValue.getBytes( false );

      //Rebuild the key
      rsaCryptoServiceProvider.ImportParameters( parameters );

      return rsaCryptoServiceProvider;
    }

    /// <summary>
    /// Builds the full CRT parameter set; DP and DQ are worked out here rather than read from the
    /// payload.
    /// </summary>
    public AsymmetricAlgorithm CreatePrivateKey( SshPublicKeyPayload publicKeyPayload, SshPrivateKeyPayload privateKeyPayload )
    {
      SshRsaPublicKeyPayload rsaPublicKeyPayload;
      SshRsaPrivateKeyPayload rsaPrivateKeyPayload;
      try
      {
        rsaPublicKeyPayload = (SshRsaPublicKeyPayload)publicKeyPayload;
        rsaPrivateKeyPayload = (SshRsaPrivateKeyPayload)privateKeyPayload;
      }
      catch( Exception ex )
      {
        // A failed cast of either payload ends up here.
        throw new SSHPublicKeyAlgorithmException( "SshRsaPublicKeyAlgorithm.CreatePublicKey() cannot convert supplied SshPublicKeyPayload object to RSA-specific payloads", ex );
      }

      RSACryptoServiceProvider rsaCryptoServiceProvider = new RSACryptoServiceProvider();
      RSAParameters parameters = new RSAParameters();

      // First part of the key is the private exponent
      BigInteger privateExponentValue = new BigInteger( rsaPrivateKeyPayload.PrivateExponent );
      parameters.D = privateExponentValue.getBytes( false );

      // Second part of the key is the P parameter
      BigInteger pValue = new BigInteger( rsaPrivateKeyPayload.P );
      parameters.P = pValue.getBytes( false );

      // Third part of the key is the DP parameter
      BigInteger dpTemp = privateExponentValue % ( pValue - 1 );
      parameters.DP = dpTemp.getBytes( false );

      // Fourth part of the key is the Q parameter
      BigInteger qValue = new BigInteger( rsaPrivateKeyPayload.Q );
      parameters.Q = qValue.getBytes( false );

      // Fifth part of the key is the DQ parameter
      BigInteger dqTemp = privateExponentValue % ( qValue - 1 );
      parameters.DQ = dqTemp.getBytes( false );

      // Sixth part of the key is the InverseQ parameter
      BigInteger inverseQValue = new BigInteger( rsaPrivateKeyPayload.InverseQModP );
      parameters.InverseQ = inverseQValue.getBytes( false );

      // Seventh part of the key is the exponent
      BigInteger exponentValue = new BigInteger( rsaPublicKeyPayload.E );
      parameters.Exponent = exponentValue.getBytes( false );

      // Eighth part of the key is the modulus
      BigInteger modulusValue = new BigInteger( rsaPublicKeyPayload.N );
      parameters.Modulus = modulusValue.getBytes( false );

      // .NET Framework imports the key only when D is as long as the modulus and the CRT values half
      // as long: the leading zero bytes that getBytes drops are put back.
      int halfLength = ( parameters.Modulus.Length + 1 ) / 2;
      parameters.D = SshRsaPublicKeyAlgorithm.PadLeft( parameters.D, parameters.Modulus.Length );
      parameters.P = SshRsaPublicKeyAlgorithm.PadLeft( parameters.P, halfLength );
      parameters.Q = SshRsaPublicKeyAlgorithm.PadLeft( parameters.Q, halfLength );
      parameters.DP = SshRsaPublicKeyAlgorithm.PadLeft( parameters.DP, halfLength );
      parameters.DQ = SshRsaPublicKeyAlgorithm.PadLeft( parameters.DQ, halfLength );
      parameters.InverseQ = SshRsaPublicKeyAlgorithm.PadLeft( parameters.InverseQ, halfLength );

      //Rebuild the key
      rsaCryptoServiceProvider.ImportParameters( parameters );

      return rsaCryptoServiceProvider;
    }

    private static byte[] PadLeft( byte[] value, int length )
    {
      if( value.Length >= length )
        return value;

      byte[] padded = new byte[ length ];
      Buffer.BlockCopy( value, 0, padded, length - value.Length, value.Length );
      return padded;
    }

    public virtual AsymmetricSignatureFormatter CreateSignatureFormatter( AsymmetricAlgorithm key )
    {
      RSAPKCS1SignatureFormatter signatureFormatter = new RSAPKCS1SignatureFormatter( key );
      // The hash name must match CreateHashAlgorithm.
      signatureFormatter.SetHashAlgorithm( "SHA1" );
      return signatureFormatter;
    }

    public virtual AsymmetricSignatureDeformatter CreateSignatureVerifier( AsymmetricAlgorithm key )
    {
      RSAPKCS1SignatureDeformatter signatureDeformatter = new RSAPKCS1SignatureDeformatter( key );
      signatureDeformatter.SetHashAlgorithm( "SHA1" );
      return signatureDeformatter;
    }

    public SshPublicKeyPayload CreatePublicKeyPayload()
    {
      return new SshRsaPublicKeyPayload();
    }

    public SshPrivateKeyPayload CreatePrivateKeyPayload()
    {
      return new SshRsaPrivateKeyPayload();
    }

    public SshSignaturePayload CreateSignaturePayload()
    {
      // The signature payload keeps this algorithm so it can use the matching hash.
      return new SshRsaSignaturePayload( this );
    }
    
    public override string ToString()
    {
      return "ssh-rsa";
    }
  }
}
