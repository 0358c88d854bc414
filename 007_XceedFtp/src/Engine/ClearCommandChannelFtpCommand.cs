/*
 * Sends the FTP CCC command. Once the server accepts it, the command channel's security protocol
 * is set to SslProtocols.None.
 */
using System.Security;

namespace Xceed.Ftp.Engine
{
  internal class ClearCommandChannelFtpCommand : FtpCommand
  {
    public override BaseFtpCommand GetCopy()
    {
      return new ClearCommandChannelFtpCommand();
    }

    public override string ToString()
    {
      return "CCC";
    }

    protected override void ProcessSuccessReply( FtpCommandChannel commandChannel, FtpReply reply )
    {
      // The protocol changes only after base processing has handled the success reply.
      base.ProcessSuccessReply( commandChannel, reply );

      commandChannel.ChangeCommandChannelSecurityProtocol( System.Security.Authentication.SslProtocols.None );
    }
  }
}
