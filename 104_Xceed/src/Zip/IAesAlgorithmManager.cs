/*
 * Extends the compression AES manager with a method that creates a SymmetricAlgorithm.
 */
using System.Security.Cryptography;

namespace Xceed.Zip
{
    public interface IAesAlgorithmManager : Xceed.Compression.IAesAlgorithmManager
    {
        SymmetricAlgorithm CreateAesAlgorithm();
    }
}
