/*
 * Converts between AuthenticationMethod flags and SslProtocols in both directions: one way by a
 * plain numeric cast, the other by testing five protocol bits one at a time.
 */
using System.Security.Authentication;

namespace Xceed.Ftp
{
  internal static class AuthenticationMethodExtensions
  {
    public static SslProtocols ToSslProtocols( this AuthenticationMethod authenticationMethod )
    {
        // The numeric value passes through unchanged, so each flag becomes whichever SslProtocols
        // flag has the same bits.
        return (SslProtocols)authenticationMethod;
    }

    public static AuthenticationMethod ToAuthenticationMethod( this SslProtocols sslProtocol ) {
      // Any bits outside the five tested ones are dropped. For example, Tls12 combined with Tls13
      // yields only Tls12, and input with no tested bit yields None.
      AuthenticationMethod result = AuthenticationMethod.None;
      if( ( sslProtocol & SslProtocols.Ssl2 ) == SslProtocols.Ssl2 ) {
        result |= AuthenticationMethod.Ssl2;
      }

      if( ( sslProtocol & SslProtocols.Ssl3 ) == SslProtocols.Ssl3 ) {
        result |= AuthenticationMethod.Ssl3;
      }

      if( ( sslProtocol & SslProtocols.Tls ) == SslProtocols.Tls ) {
        result |= AuthenticationMethod.Tls;
      }

      if( ( sslProtocol & SslProtocols.Tls11 ) == SslProtocols.Tls11 ) {
        result |= AuthenticationMethod.Tls11;
      }

      if( ( sslProtocol & SslProtocols.Tls12 ) == SslProtocols.Tls12 ) {
        result |= AuthenticationMethod.Tls12;
      }

      return result;
    }

  }
}
