/*
 * Configures the platform AES provider with a 192-bit key, 16-byte blocks, CBC chaining and no
 * padding, and names it aes192-cbc.
 */
using System.Security.Cryptography;

namespace Xceed.SSH.Protocols
{
  public class Aes192CbcEncryptionAlgorithm : SymmetricEncryptionAlgorithm
  {
    public Aes192CbcEncryptionAlgorithm()
    {
      SymmetricAlgorithmInternal = AesEncryptionAlgorithm.CreateAesSymmetricAlgorithm();
      SymmetricAlgorithmInternal.Mode      = CipherMode.CBC;
      SymmetricAlgorithmInternal.Padding   = PaddingMode.None;
      SymmetricAlgorithmInternal.KeySize   = 192;
      SymmetricAlgorithmInternal.BlockSize = 128;
      SymmetricAlgorithmInternal.FeedbackSize = 128;

      // 128 / 8 gives 16, because only the key grows here, and with padding off, input has to come
      // in multiples of 16 bytes.
      CipherBlockSizeInternal              = SymmetricAlgorithmInternal.BlockSize / 8;
    }

    public override string ToString()
    {
      return "aes192-cbc";
    }
  }
}
