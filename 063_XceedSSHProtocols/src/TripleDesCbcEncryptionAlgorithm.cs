/*
 * Configures the platform Triple DES provider with a 192-bit key, 64-bit blocks, CBC chaining and
 * no padding, and names it 3des-cbc.
 */
using System.Security.Cryptography;

namespace Xceed.SSH.Protocols
{
  public class TripleDesCbcEncryptionAlgorithm : SymmetricEncryptionAlgorithm
  {
    public TripleDesCbcEncryptionAlgorithm()
    {
      SymmetricAlgorithmInternal = new TripleDESCryptoServiceProvider();
      SymmetricAlgorithmInternal.Mode = CipherMode.CBC;
      SymmetricAlgorithmInternal.Padding = PaddingMode.None;
      SymmetricAlgorithmInternal.KeySize = 192;
      SymmetricAlgorithmInternal.BlockSize = 64;
      SymmetricAlgorithmInternal.FeedbackSize = 64;
      // 64 / 8 gives 8-byte blocks, half the AES size, so with padding off, input must align to 8
      // bytes.
      CipherBlockSizeInternal              = SymmetricAlgorithmInternal.BlockSize / 8;
    }

    public override string ToString()
    {
      return "3des-cbc";
    }
  }
}
