/*
 * Exception type for the authentication protocol; each constructor forwards unchanged to the
 * matching SSHException constructor, so the format overloads run String.Format there, and a
 * placeholder without a matching argument throws FormatException.
 */
using System;

namespace Xceed.SSH.Core
{
  public class SSHAuthenticationProtocolException : SSHException
  {
    public SSHAuthenticationProtocolException()
    {
    }
    public SSHAuthenticationProtocolException( string message )
      : base( message )
    {
    }
    public SSHAuthenticationProtocolException( string message, Exception innerException )
      : base( message, innerException )
    {
    }
    public SSHAuthenticationProtocolException( string format, params object[] args )
      : base( format, args )
    {
    }
    public SSHAuthenticationProtocolException( Exception innerException, string format, params object[] args )
      : base( innerException, format, args )
    {
    }
  }
}
