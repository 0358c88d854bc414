/*
 * Hands a fresh AES provider to the counter-mode base with a 192-bit key and a 128-bit counter
 * block, and names it aes192-ctr.
 */
using System.Security.Cryptography;

namespace Xceed.SSH.Protocols
{
  public class Aes192CtrEncryptionAlgorithm : CtrEncryptionAlgorithmBase
  {
    public Aes192CtrEncryptionAlgorithm():
      base( AesEncryptionAlgorithm.CreateAesSymmetricAlgorithm(), 192, 128 ) //192 bits keys size, 128 bits block for IV
    {
    }

    public override string ToString()
    {
      return "aes192-ctr";
    }
  }
}
