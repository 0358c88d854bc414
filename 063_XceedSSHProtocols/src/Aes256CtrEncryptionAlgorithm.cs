/*
 * Hands a fresh AES provider to the counter-mode base with a 256-bit key and a 128-bit counter
 * block, and names it aes256-ctr.
 */
using System.Security.Cryptography;

namespace Xceed.SSH.Protocols
{
  public class Aes256CtrEncryptionAlgorithm : CtrEncryptionAlgorithmBase
  {
    public Aes256CtrEncryptionAlgorithm()
      : base( AesEncryptionAlgorithm.CreateAesSymmetricAlgorithm(), 256, 128 ) //256 bits keys size, 128 bits block for IV
    {
    }

    public override string ToString()
    {
      return "aes256-ctr";
    }
  }
}
