/*
 * Hands a fresh AES provider to the counter-mode base with a 128-bit key and a 128-bit counter
 * block, and names it aes128-ctr.
 */
using System.Security.Cryptography;

namespace Xceed.SSH.Protocols
{
  public class Aes128CtrEncryptionAlgorithm : CtrEncryptionAlgorithmBase
  {
    public Aes128CtrEncryptionAlgorithm():
      base( AesEncryptionAlgorithm.CreateAesSymmetricAlgorithm(), 128, 128 ) //128 bits keys size, 128 bits block for IV
    {
    }

    public override string ToString()
    {
      return "aes128-ctr";
    }
  }
}
