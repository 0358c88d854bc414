using System.Security.Cryptography;

namespace Xceed.Compression
{
  /// <summary>
  /// Supplies the AES algorithm instances an AesEncryptionStream uses.
  /// </summary>
  public interface IAesAlgorithmManager
  {
    SymmetricAlgorithm CreateAesAlgorithm();
  }
}
