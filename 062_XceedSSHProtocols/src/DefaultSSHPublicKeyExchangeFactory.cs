/*
 * Maps a host key algorithm name to a new public key algorithm object by exact ordinal match. So
 * "rsa-sha2-256", "rsa-sha2-512" and "ssh-rsa" each get their own class, and an unknown or null
 * name returns null.
 */
namespace Xceed.SSH.Protocols
{
  public class DefaultSSHPublicKeyExchangeFactory : ISSHPublicKeyAlgorithmFactory
  {
    public ISSHPublicKeyAlgorithm Create( string algorithmName )
    {
      ISSHPublicKeyAlgorithm returnValue = null;

      if( string.CompareOrdinal( algorithmName, "ssh-dss" ) == 0 )
      {
        returnValue = new SshDssPublicKeyAlgorithm();
      }
      else if( string.CompareOrdinal( algorithmName, "rsa-sha2-256" ) == 0 )
      {
        returnValue = new SshRsaSha256PublicKeyAlgorithm();
      }
      else if( string.CompareOrdinal( algorithmName, "rsa-sha2-512" ) == 0 )
      {
        returnValue = new SshRsaSha512PublicKeyAlgorithm();
      }
      else if( string.CompareOrdinal( algorithmName, "ssh-rsa" ) == 0 )
      {
        returnValue = new SshRsaPublicKeyAlgorithm();
      }
      return returnValue;
    }
  }
}
