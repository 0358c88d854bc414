/*
 * Configures the platform AES provider with a 256-bit key, 16-byte blocks, CBC chaining and no
 * padding, and names it aes256-cbc.
 */
using System.Security.Cryptography;

namespace Xceed.SSH.Protocols
{
  public class Aes256CbcEncryptionAlgorithm : SymmetricEncryptionAlgorithm
  {
    public Aes256CbcEncryptionAlgorithm()
    {
      SymmetricAlgorithmInternal = AesEncryptionAlgorithm.CreateAesSymmetricAlgorithm();
      SymmetricAlgorithmInternal.Mode      = CipherMode.CBC;
      SymmetricAlgorithmInternal.Padding   = PaddingMode.None;
      SymmetricAlgorithmInternal.KeySize   = 256;
      SymmetricAlgorithmInternal.BlockSize = 128;
      SymmetricAlgorithmInternal.FeedbackSize = 128;

      // 128 / 8 gives 16, because the block stays at 128 bits for every AES key size, and with
      // padding off, input has to come in 16-byte multiples.
      CipherBlockSizeInternal              = SymmetricAlgorithmInternal.BlockSize / 8;
    }

    public override string ToString()
    {
      return "aes256-cbc";
    }
  }
}
