/*
 * Exception type whose format constructors call string.Format themselves and pass the finished
 * text to SSHException's message or message-and-inner constructors; it has no parameterless
 * constructor.
 */
using System;

namespace Xceed.SSH.Core
{
  public class SSHProxyClientException : SSHException
  {
    public SSHProxyClientException( string message )
      : base( message )
    {
    }
    public SSHProxyClientException( string message, Exception innerException )
      : base( message, innerException )
    {
    }
    public SSHProxyClientException( string format, params object[] args )
      : base( string.Format( format, args ) )
    {
    }
    public SSHProxyClientException( Exception innerException, string format, params object[] args )
      : base( string.Format( format, args ), innerException )
    {
    }
  }
}
