/*
 * Sends RETR for the remote file name. Name validation, the disabled timeout and keep-alives while
 * waiting come from FxpTransferFileFtpCommandBase.
 */
namespace Xceed.Ftp.Engine
{
  internal class FxpRetrieveFileFtpCommand : FxpTransferFileFtpCommandBase
  {
    public FxpRetrieveFileFtpCommand( string remoteFilename )
      : base( remoteFilename )
    {
    }

    protected FxpRetrieveFileFtpCommand( FxpRetrieveFileFtpCommand template )
      : base( template )
    {
    }

    public override BaseFtpCommand GetCopy()
    {
      return new FxpRetrieveFileFtpCommand( this );
    }

    public override string ToString()
    {
      return "RETR " + this.RemoteFilename;
    }
  }
}
