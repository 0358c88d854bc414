/*
 * Exception type for the transport layer; every constructor forwards to the matching SSHException
 * constructor, where the format overloads build the message with String.Format.
 */
using System;

namespace Xceed.SSH.Core
{
  public class SSHTransportLayerException : SSHException
  {
    public SSHTransportLayerException()
    {
    }
    public SSHTransportLayerException( string message )
      : base( message )
    {
    }
    public SSHTransportLayerException( string message, Exception innerException )
      : base( message, innerException )
    {
    }
    public SSHTransportLayerException( string format, params object[] args )
      : base( format, args )
    {
    }
    public SSHTransportLayerException( Exception innerException, string format, params object[] args )
      : base( innerException, format, args )
    {
    }
  }
}
