/*
 * Exception for public key authentication data errors. Unlike SSHPublicKeyAlgorithmException, its
 * format constructors call string.Format themselves and pass only the finished message, so a
 * malformed format string throws FormatException while the exception is being built.
 */
using System;

using Xceed.SSH.Core;

namespace Xceed.SSH.Protocols
{
  public class SSHPublicKeyAuthenticationDataException : SSHException
  {
    public SSHPublicKeyAuthenticationDataException()
    {
    }

    public SSHPublicKeyAuthenticationDataException( string message )
      : base( message )
    {
    }

    public SSHPublicKeyAuthenticationDataException( string message, Exception innerException )
      : base( message, innerException )
    {
    }

    public SSHPublicKeyAuthenticationDataException( string format, params object[] args )
      : base( string.Format( format, args ) )
    {
    }

    public SSHPublicKeyAuthenticationDataException( Exception innerException, string format, params object[] args )
      : base( string.Format( format, args ), innerException )
    {
    }
  }
}
