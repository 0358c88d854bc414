using System;

namespace Xceed.Ftp.Engine
{
  /// <summary>
  /// Async result of one command execution; FinalReply is the last reply the command processed.
  /// </summary>
  internal class FtpCommandAsyncResult : FtpAsyncResult
  {
    public FtpCommandAsyncResult( BaseFtpCommand command, AsyncCallback callback, object asyncState )
      : base( command, callback, asyncState )
    {
    }

    public BaseFtpCommand Command
    {
      get
      {
        return this.UserState as BaseFtpCommand;
      }
    }

    public FtpReply FinalReply
    {
      get
      {
        return this.ReturnValue as FtpReply;
      }
    }
  }
}
