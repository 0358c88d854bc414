/*
 * Sends STOR for the remote file name. Name validation, the disabled timeout and keep-alives while
 * waiting come from FxpTransferFileFtpCommandBase.
 */
namespace Xceed.Ftp.Engine
{
  internal class FxpStoreFileFtpCommand : FxpTransferFileFtpCommandBase
  {
    public FxpStoreFileFtpCommand( string remoteFilename )
      : base( remoteFilename )
    {
    }

    protected FxpStoreFileFtpCommand( FxpStoreFileFtpCommand template )
      : base( template )
    {
    }

    public override BaseFtpCommand GetCopy()
    {
      return new FxpStoreFileFtpCommand( this );
    }

    public override string ToString()
    {
      return "STOR " + this.RemoteFilename;
    }
  }
}
