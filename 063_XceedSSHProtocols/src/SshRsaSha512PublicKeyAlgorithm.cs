/*
 * Keeps the ssh-rsa key import and payload handling of its base but switches hashing and PKCS#1
 * signing and verifying to SHA-512, advertised as rsa-sha2-512.
 */
using System.Security.Cryptography;

namespace Xceed.SSH.Protocols
{
  public class SshRsaSha512PublicKeyAlgorithm : SshRsaPublicKeyAlgorithm
  {
    public override HashAlgorithm CreateHashAlgorithm()
    {
      HashAlgorithm hashAlg = new SHA512Managed();
      return hashAlg;
    }

    public override AsymmetricSignatureFormatter CreateSignatureFormatter( AsymmetricAlgorithm key )
    {
      RSAPKCS1SignatureFormatter signatureFormatter = new RSAPKCS1SignatureFormatter( key );
      // This name must match CreateHashAlgorithm, because the formatter encodes it together with
      // the digest it signs.
      signatureFormatter.SetHashAlgorithm( "SHA512" );
      return signatureFormatter;
    }

    public override AsymmetricSignatureDeformatter CreateSignatureVerifier( AsymmetricAlgorithm key )
    {
      RSAPKCS1SignatureDeformatter signatureDeformatter = new RSAPKCS1SignatureDeformatter( key );
      signatureDeformatter.SetHashAlgorithm( "SHA512" );
      return signatureDeformatter;
    }

    public override string ToString()
    {
      return "rsa-sha2-512";
    }
  }
}
