/*
 * Maps a key exchange name to a new Diffie-Hellman exchange object for group 1 or group 14, both
 * with SHA-1. Any other name, including null, returns null.
 */
namespace Xceed.SSH.Protocols
{
  public class DefaultSSHKeyExchangeAlgorithmFactory : ISSHKeyExchangeAlgorithmFactory
  {
    public ISSHKeyExchangeAlgorithm Create( string algorithmName )
    {
      ISSHKeyExchangeAlgorithm returnValue = null;

      if( string.CompareOrdinal( algorithmName, "diffie-hellman-group1-sha1" ) == 0 )
      {
        returnValue = new DiffieHellmanGroup1SHA1KeyExchange();
      }
      else if( string.CompareOrdinal( algorithmName, "diffie-hellman-group14-sha1" ) == 0 )
      {
        returnValue = new DiffieHellmanGroup14SHA1KeyExchange();
      }
      return returnValue;
    }
  }
}
