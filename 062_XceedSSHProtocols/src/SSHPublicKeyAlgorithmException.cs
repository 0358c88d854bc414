/*
 * Exception for public key algorithm errors. Each of its five constructors forwards its arguments
 * unchanged to the matching SSHException constructor and adds no state of its own.
 */
using System;

using Xceed.SSH.Core;

namespace Xceed.SSH.Protocols
{
  public class SSHPublicKeyAlgorithmException : SSHException
  {
    public SSHPublicKeyAlgorithmException()
    {
    }

    public SSHPublicKeyAlgorithmException( string message )
      : base( message )
    {
    }

    public SSHPublicKeyAlgorithmException( string message, Exception innerException )
      : base( message, innerException )
    {
    }

    public SSHPublicKeyAlgorithmException( string format, params object[] args )
      : base( format, args )
    {
    }

    public SSHPublicKeyAlgorithmException( Exception innerException, string format, params object[] args )
      : base( innerException, format, args )
    {
    }
  }
}
