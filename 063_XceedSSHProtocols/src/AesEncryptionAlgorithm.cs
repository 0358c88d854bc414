/*
 * Gives each AES cipher class one shared place to obtain its platform AES provider.
 */
using System.Security.Cryptography;

namespace Xceed.SSH.Protocols
{
  public static class AesEncryptionAlgorithm
  {
    public static SymmetricAlgorithm CreateAesSymmetricAlgorithm()
    {
      return new AesCryptoServiceProvider();
    }
  }
}
