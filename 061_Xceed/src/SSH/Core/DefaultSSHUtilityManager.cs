/*
 * Supplies a random number generator and a shared zero-length byte array through
 * ISSHUtilityManager; when the caller passes no generator, including through the parameterless
 * constructor, it falls back to RNGCryptoServiceProvider.
 */
using System.Security.Cryptography;

namespace Xceed.SSH.Core
{
  public class DefaultSSHUtilityManager : ISSHUtilityManager
  {
    public DefaultSSHUtilityManager()
      : this( null )
    {
    }
    public DefaultSSHUtilityManager( RandomNumberGenerator randomNumberGenerator )
    {
      // If no random number generator is provided, use the default method.
      if( randomNumberGenerator == null )
      {
        randomNumberGenerator = new RNGCryptoServiceProvider();
      }
      this.RandomNumberGeneratorInternal = randomNumberGenerator;
      // Created once per instance, so every EmptyBuffer read returns this same zero-length array
      // rather than a new one.
      this.EmptyBufferInternal = new byte[ 0 ];
    }

    public RandomNumberGenerator RandomNumberGenerator
    {
      get
      {
        return this.RandomNumberGeneratorInternal;
      }
    }

    public byte[] EmptyBuffer
    {
      get
      {
        return this.EmptyBufferInternal;
      }
    }

    protected RandomNumberGenerator RandomNumberGeneratorInternal;
    protected byte[] EmptyBufferInternal;
  }
}
