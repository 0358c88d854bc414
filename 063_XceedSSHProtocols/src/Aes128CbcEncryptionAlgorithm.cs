/*
 * Configures the platform AES provider with a 128-bit key, 16-byte blocks, CBC chaining and no
 * padding, and names it aes128-cbc.
 */
using System.Security.Cryptography;

namespace Xceed.SSH.Protocols
{
  public class Aes128CbcEncryptionAlgorithm : SymmetricEncryptionAlgorithm
  {
    public Aes128CbcEncryptionAlgorithm()
    {
      SymmetricAlgorithmInternal = AesEncryptionAlgorithm.CreateAesSymmetricAlgorithm();
      SymmetricAlgorithmInternal.Mode      = CipherMode.CBC;
      SymmetricAlgorithmInternal.Padding   = PaddingMode.None;
      SymmetricAlgorithmInternal.KeySize   = 128;
      SymmetricAlgorithmInternal.BlockSize = 128;
      SymmetricAlgorithmInternal.FeedbackSize = 128;

      // 128 / 8 gives 16, and because padding is off, input has to come in multiples of these 16
      // bytes.
      CipherBlockSizeInternal              = SymmetricAlgorithmInternal.BlockSize / 8;
    }

    public override string ToString()
    {
      return "aes128-cbc";
    }
  }
}
