/*
 * Keeps the ssh-rsa key import and payload handling of its base but switches hashing and PKCS#1
 * signing and verifying to SHA-256, advertised as rsa-sha2-256.
 */
using System.Security.Cryptography;

namespace Xceed.SSH.Protocols
{
  public class SshRsaSha256PublicKeyAlgorithm : SshRsaPublicKeyAlgorithm
  {
    public override HashAlgorithm CreateHashAlgorithm()
    {
      HashAlgorithm hashAlg = new SHA256Managed();
      return hashAlg;
    }

    public override AsymmetricSignatureFormatter CreateSignatureFormatter( AsymmetricAlgorithm key )
    {
      RSAPKCS1SignatureFormatter signatureFormatter = new RSAPKCS1SignatureFormatter( key );
      // This name must match CreateHashAlgorithm, because the formatter encodes it together with
      // the digest it signs.
      signatureFormatter.SetHashAlgorithm( "SHA256" );
      return signatureFormatter;
    }

    public override AsymmetricSignatureDeformatter CreateSignatureVerifier( AsymmetricAlgorithm key )
    {
      RSAPKCS1SignatureDeformatter signatureDeformatter = new RSAPKCS1SignatureDeformatter( key );
      signatureDeformatter.SetHashAlgorithm( "SHA256" );
      return signatureDeformatter;
    }

    public override string ToString()
    {
      return "rsa-sha2-256";
    }
  }
}
