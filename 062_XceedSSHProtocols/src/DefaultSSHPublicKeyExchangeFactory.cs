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
      else if( string.CompareOrdinal( algorithmName, "ssh-rsa" ) == 0 )
      {
        returnValue = new SshRsaPublicKeyAlgorithm();
      }
      return returnValue;
    }
  }
}
