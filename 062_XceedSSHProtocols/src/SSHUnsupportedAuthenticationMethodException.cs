/*
 * Authentication failure raised when the server does not accept the chosen method. The first
 * constructor fills DefaultMessageFormat with the method, the methods the failure reply lists as
 * able to continue, and the user name. The other constructors pass a caller's format and arguments
 * to SSHAuthenticationFailedException along with the same four context values.
 */
using System;

using Xceed.SSH.Core;

namespace Xceed.SSH.Protocols
{
  public class SSHUnsupportedAuthenticationMethodException : SSHAuthenticationFailedException
  {
    /// <summary>
    /// {2} is the user and {1} the supported list, following the argument order method, list, user
    /// in the first constructor.
    /// </summary>
    private const string DefaultMessageFormat = "The '{0}' authentication method is not supported by the server for user '{2}' in the current context. Supported methods are {1}.";

    public SSHUnsupportedAuthenticationMethodException( string authenticationMethodString, string serviceName, string userName, UserAuthenticationFailurePayload authenticationRequestReply )
      : base( authenticationMethodString, serviceName, userName, authenticationRequestReply, DefaultMessageFormat, authenticationMethodString, SSHNameList.ToString( authenticationRequestReply.AuthenticationsThatCanContinue ), userName )
    {
    }

    public SSHUnsupportedAuthenticationMethodException( string authenticationMethodString, string serviceName, string userName, UserAuthenticationFailurePayload authenticationRequestReply, string format, params object[] args )
      : base( authenticationMethodString, serviceName, userName, authenticationRequestReply, format, args )
    {
    }

    public SSHUnsupportedAuthenticationMethodException( string authenticationMethodString, string serviceName, string userName, UserAuthenticationFailurePayload authenticationRequestReply, Exception innerException, string format, params object[] args )
      : base( authenticationMethodString, serviceName, userName, authenticationRequestReply, innerException, format, args )
    {
    }
  }
}
