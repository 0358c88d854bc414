/*
 * Sends PORT followed by the stored endpoint string unchanged, without validating it. Reply
 * handling is left to the base class.
 */
namespace Xceed.Ftp.Engine
{
  internal class FxpPortFtpCommand : FtpCommand
  {
    public FxpPortFtpCommand( string serverEndpointString )
    {
      m_serverEndpointString = serverEndpointString;
    }

    protected FxpPortFtpCommand( FxpPortFtpCommand template )
      : base( template )
    {
      m_serverEndpointString = template.m_serverEndpointString;
    }

    private string m_serverEndpointString;

    public override BaseFtpCommand GetCopy()
    {
      return new FxpPortFtpCommand( this );
    }

    public override string ToString()
    {
      return "PORT " + m_serverEndpointString;
    }
  }
}
