namespace Xceed.Ftp.Engine
{
  /// <summary>
  /// REIN: ends the user session, keeping the connection, before a new USER.
  /// </summary>
  internal class ReinitFtpCommand : FtpCommand
  {
    public ReinitFtpCommand()
    {
    }

    protected ReinitFtpCommand( ReinitFtpCommand template )
      : base( template )
    {
    }

    public override BaseFtpCommand GetCopy()
    {
      return new ReinitFtpCommand( this );
    }

    public override string ToString()
    {
      return "REIN";
    }
  }
}
