using System;
using System.Collections.Generic;
using Xceed.SSH.Core;

namespace Xceed.SSH.Protocols
{
  /// <summary>
  /// Derives from SSHTransportLayerException, so handlers of transport errors also catch a bad
  /// identification line.
  /// </summary>
  public class SSHIdentificationStringException : SSHTransportLayerException
  {
    public SSHIdentificationStringException( string message )
      : base( message )
    {
    }

    public SSHIdentificationStringException( string message, Exception innerException )
      : base( message, innerException )
    {
    }
  }

  public class SSHInvalidSignatureException : SSHTransportLayerException
  {
    public SSHInvalidSignatureException( string message )
      : base( message )
    {
    }
  }

  /// <summary>
  /// The application refused the server's host key.
  /// </summary>
  public class RejectedSSHHostKeyException : SSHTransportLayerException
  {
    /// <summary>
    /// The base fills "{0}" with the algorithm. HostKey keeps the caller's array reference.
    /// </summary>
    public RejectedSSHHostKeyException( ISSHPublicKeyAlgorithm publicKeyAlgorithm, byte[] hostKey )
      : base( "The {0} host key of the server was rejected.", publicKeyAlgorithm )
    {
      this.PublicKeyAlgorithm = publicKeyAlgorithm;
      this.HostKey = hostKey;
    }

    public ISSHPublicKeyAlgorithm PublicKeyAlgorithm { get; private set; }
    public byte[] HostKey { get; private set; }
  }

  /// <summary>
  /// A key file's passphrase is wrong.
  /// </summary>
  public class SSHIncorrectPasswordException : SSHPublicKeyAuthenticationDataException
  {
    public SSHIncorrectPasswordException( string message )
      : base( message )
    {
    }
  }

  /// <summary>
  /// The server refused the authentication (SSH_MSG_USERAUTH_FAILURE, RFC 4252 section 5.1).
  /// </summary>
  public class SSHAuthenticationFailedException : SSHAuthenticationProtocolException
  {
    /// <summary>
    /// Same as the next constructor with no inner exception.
    /// </summary>
    public SSHAuthenticationFailedException( string authenticationMethod, string serviceName, string userName,
      UserAuthenticationFailurePayload failure, string format, params object[] args )
      : this( authenticationMethod, serviceName, userName, failure, null, format, args )
    {
    }

    public SSHAuthenticationFailedException( string authenticationMethod, string serviceName, string userName,
      UserAuthenticationFailurePayload failure, Exception innerException, string format, params object[] args )
      : base( innerException, format, args )
    {
      this.AuthenticationMethod = authenticationMethod;
      this.ServiceName = serviceName;
      this.UserName = userName;
      // A copy, so the exception's list is its own; a null failure gives an empty list.
      this.AuthenticationsThatCanContinue = new List<string>( ( failure != null ) ? failure.AuthenticationsThatCanContinue : new string[ 0 ] );
    }

    public string AuthenticationMethod { get; private set; }
    public string ServiceName { get; private set; }
    public string UserName { get; private set; }
    public List<string> AuthenticationsThatCanContinue { get; private set; }
  }

  /// <summary>
  /// The method succeeded but the server wants another one as well.
  /// </summary>
  public class SSHAuthenticationPartialSuccessException : SSHAuthenticationFailedException
  {
    /// <summary>
    /// failure must not be null: its list is read while the base arguments are built. Being a
    /// failed-exception, it is also caught by handlers of SSHAuthenticationFailedException.
    /// </summary>
    public SSHAuthenticationPartialSuccessException( string authenticationMethod, string serviceName, string userName, UserAuthenticationFailurePayload failure )
      : base( authenticationMethod, serviceName, userName, failure, "The '{0}' authentication of user '{1}' succeeded partially; the server also wants one of: {2}.",
        authenticationMethod, userName, SSHNameList.ToString( failure.AuthenticationsThatCanContinue ) )
    {
    }
  }
}
