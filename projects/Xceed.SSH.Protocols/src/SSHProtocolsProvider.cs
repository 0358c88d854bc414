using System;
using System.IO;
using System.Text;
using Xceed.SSH.Core;
using Xceed.Utils.Numerics;

namespace Xceed.SSH.Protocols
{
  /// <summary>
  /// Creates the protocol layers of this assembly for the protocol manager.
  /// </summary>
  public class SSHProtocolsProvider : ISSHProtocolProvider
  {
    public SSHProtocol CreateProtocol( Type protocolType )
    {
      return (SSHProtocol)Activator.CreateInstance( protocolType );
    }
  }

  public static class SSHHostKeyUtils
  {
    /// <summary>
    /// The size in bits of a host key blob (the RSA modulus, the DSA prime); 0 without a key.
    /// </summary>
    public static int GetHostKeyLength( ISSHPublicKeyAlgorithm publicKeyAlgorithm, byte[] hostKey )
    {
      if( ( publicKeyAlgorithm == null ) || ( hostKey == null ) )
        return 0;

      SshPublicKeyPayload payload = publicKeyAlgorithm.CreatePublicKeyPayload();
      payload.ReadPayload( hostKey );

      SshRsaPublicKeyPayload rsa = payload as SshRsaPublicKeyPayload;
      SshDssPublicKeyPayload dss = payload as SshDssPublicKeyPayload;
      byte[] value = ( rsa != null ) ? rsa.N : ( dss != null ) ? dss.P : null;

      return ( value == null ) ? 0 : new BigInteger( value ).bitCount();
    }
  }
}
