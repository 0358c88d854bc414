/*
 * Exception type for the connection protocol; every constructor passes straight through to
 * SSHException, where the format overloads build the text with String.Format before the exception
 * exists.
 */
using System;

namespace Xceed.SSH.Core
{
  public class SSHConnectionProtocolException : SSHException
  {
    public SSHConnectionProtocolException()
    {
    }
    public SSHConnectionProtocolException( string message )
      : base( message )
    {
    }
    public SSHConnectionProtocolException( string message, Exception innerException )
      : base( message, innerException )
    {
    }
    public SSHConnectionProtocolException( string format, params object[] args )
      : base( format, args )
    {
    }
    public SSHConnectionProtocolException( Exception innerException, string format, params object[] args )
      : base( innerException, format, args )
    {
    }
  }
}
