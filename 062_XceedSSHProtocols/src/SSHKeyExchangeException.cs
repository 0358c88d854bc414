/*
 * Transport-layer exception for a failed key exchange. The topic constructors render both
 * algorithm lists with SSHException.ToString and fill DefaultMessage, so {0} is the topic, {1} the
 * client list and {2} the server list. They also keep the lists for the ClientAlgorithms and
 * ServerAlgorithms properties. The two constructors without lists leave those properties null, and
 * DiffieHellmanKeyExchange uses the format one for out-of-range server values.
 */
using System;
using System.Collections.Generic;

using Xceed.SSH.Core;
using Xceed.SSH.Protocols;

namespace Xceed.SSH.Protocols
{
  public class SSHKeyExchangeException : SSHTransportLayerException
  {
    public const string DefaultMessage = "{0} could not decide on an algorithm.\n   Client list: {1}\n   Server list: {2}";

    protected IEnumerable<string> ClientAlgorithmsInternal;
    protected IEnumerable<string> ServerAlgorithmsInternal;

    public SSHKeyExchangeException( string format, params object[] args )
      : base( format, args )
    {
    }

    public SSHKeyExchangeException( string message, Exception innerException )
      : base( message, innerException )
    {
    }

    public SSHKeyExchangeException( string topic, IEnumerable<string> clientAlgorithms, IEnumerable<string> serverAlgorithms )
      : this( clientAlgorithms, serverAlgorithms, null, DefaultMessage, topic, SSHException.ToString( clientAlgorithms ), SSHException.ToString( serverAlgorithms ) )
    {
    }

    public SSHKeyExchangeException( string topic, IEnumerable<string> clientAlgorithms, IEnumerable<string> serverAlgorithms, Exception innerException )
      : this( clientAlgorithms, serverAlgorithms, innerException, DefaultMessage, topic, SSHException.ToString( clientAlgorithms ), SSHException.ToString( serverAlgorithms ) )
    {
    }

    /// <summary>
    /// Formats the message here with string.Format before passing it on. The list references are
    /// stored as given.
    /// </summary>
    public SSHKeyExchangeException( IEnumerable<string> clientAlgorithms, IEnumerable<string> serverAlgorithms, Exception innerException, string format, params object[] args )
      : base( string.Format( format, args ), innerException )
    {
      ClientAlgorithmsInternal = clientAlgorithms;
      ServerAlgorithmsInternal = serverAlgorithms;
    }

    public IEnumerable<string> ClientAlgorithms
    {
      get { return ClientAlgorithmsInternal; }
    }

    public IEnumerable<string> ServerAlgorithms
    {
      get { return ServerAlgorithmsInternal; }
    }
  }
}
