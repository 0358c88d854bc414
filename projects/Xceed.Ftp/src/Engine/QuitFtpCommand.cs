namespace Xceed.Ftp.Engine
{
  /// <summary>
  /// QUIT: the server answers 221 and closes the connection.
  /// </summary>
  internal class QuitFtpCommand : FtpCommand
  {
    public QuitFtpCommand()
    {
    }

    protected QuitFtpCommand( QuitFtpCommand template )
      : base( template )
    {
    }

    public override BaseFtpCommand GetCopy()
    {
      return new QuitFtpCommand( this );
    }

    public override string ToString()
    {
      return "QUIT";
    }
  }
}
