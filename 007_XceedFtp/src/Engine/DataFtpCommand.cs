/*
 * Abstract base for commands that set up a data channel. It holds a settable local endpoint, which
 * the template constructor copies, and requires subclasses to expose the data channel that
 * results.
 */
using System.Net;
using System.Net.Sockets;

namespace Xceed.Ftp.Engine
{
  internal abstract class DataFtpCommand : FtpCommand
  {
    protected DataFtpCommand( IPEndPoint localAddress )
    {
      m_localAddress = localAddress;
    }

    protected DataFtpCommand( DataFtpCommand template )
      : base( template )
    {
      m_localAddress = template.m_localAddress;
    }

    public IPEndPoint LocalAddress
    {
      get
      {
        return m_localAddress;
      }

      set
      {
        m_localAddress = value;
      }
    }

    public abstract FtpDataChannel DataChannel
    {
      get;
    }

    private IPEndPoint m_localAddress;
  }
}
