using System;
using System.Globalization;
using System.Net;

namespace Xceed.Ftp.Engine
{
  /// <summary>
  /// PORT (active mode): opens a local listener and tells the server where to connect. Without a
  /// local data address, the listener binds the command channel's local IP on a free port.
  /// </summary>
  internal class PortFtpCommand : DataFtpCommand
  {
    public PortFtpCommand( IPEndPoint localAddress )
      : base( localAddress )
    {
    }

    protected PortFtpCommand( PortFtpCommand template )
      : base( template )
    {
    }

    public override FtpDataChannel DataChannel
    {
      get
      {
        return m_dataChannel;
      }
    }

    public override BaseFtpCommand GetCopy()
    {
      return new PortFtpCommand( this );
    }

    /// <summary>
    /// The data channel exists only once SendCommand has run, so before that the text is the bare
    /// verb.
    /// </summary>
    public override string ToString()
    {
      if( m_dataChannel == null )
        return "PORT";

      IPEndPoint endPoint = m_dataChannel.LocalAddress;
      byte[] address = endPoint.Address.GetAddressBytes();

      // PORT h1,h2,h3,h4,p1,p2 with the port split into high and low bytes, e.g. port 50000 gives
      // 195,80 (195 * 256 + 80).
      return string.Format( CultureInfo.InvariantCulture, "PORT {0},{1},{2},{3},{4},{5}",
        address[ 0 ], address[ 1 ], address[ 2 ], address[ 3 ], endPoint.Port >> 8, endPoint.Port & 0xFF );
    }

    protected override void SendCommand( FtpCommandChannel commandChannel )
    {
      IPEndPoint localAddress = this.LocalAddress;

      if( localAddress == null )
        localAddress = new IPEndPoint( commandChannel.LocalAddress.Address, 0 );

      m_dataChannel = new PortFtpDataChannel( commandChannel, localAddress );

      base.SendCommand( commandChannel );
    }

    /// <summary>
    /// An error reply closes the listener so the port is not left open; the base handling still
    /// runs if closing throws.
    /// </summary>
    protected override void ProcessErrorReply( FtpCommandChannel commandChannel, FtpReply reply )
    {
      try
      {
        if( m_dataChannel != null )
          m_dataChannel.Disconnect();
      }
      finally
      {
        base.ProcessErrorReply( commandChannel, reply );
      }
    }

    private PortFtpDataChannel m_dataChannel;
  }
}
