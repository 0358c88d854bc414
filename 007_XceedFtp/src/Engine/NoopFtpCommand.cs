/*
 * Sends NOOP. In silent mode it skips the base success and error handling, so the reply's outcome
 * is ignored. It acts as its own reply arbiter and always claims the first reply in the pending
 * list.
 */
using System.Collections.Generic;

namespace Xceed.Ftp.Engine
{
  internal class NoopFtpCommand : FtpCommand, FtpCommandChannel.IReceiveReplyArbiter
  {
    public NoopFtpCommand( bool silent )
    {
      m_silent = silent;
    }

    public NoopFtpCommand()
      : this( false )
    {
    }

    protected NoopFtpCommand( NoopFtpCommand template )
      : base( template )
    {
      m_silent = template.m_silent;
    }

    private bool m_silent;

    public override BaseFtpCommand GetCopy()
    {
      return new NoopFtpCommand( this );
    }

    public override string ToString()
    {
      return "NOOP";
    }

    protected override void ProcessSuccessReply( FtpCommandChannel commandChannel, FtpReply reply )
    {
      if( m_silent == false )
        base.ProcessSuccessReply( commandChannel, reply );
    }

    protected override void ProcessErrorReply( FtpCommandChannel commandChannel, FtpReply reply )
    {
      if( m_silent == false )
        base.ProcessErrorReply( commandChannel, reply );
    }

    /// <summary>
    /// Returning itself makes ClaimReply decide which pending reply belongs to this command.
    /// </summary>
    protected override FtpCommandChannel.IReceiveReplyArbiter GetReceiveReplyArbiter()
    {
      return this;
    }

    // Peek at the first reply to dermine if it belongs to us

    int FtpCommandChannel.IReceiveReplyArbiter.ClaimReply( IList<FtpReply> replies, int clientIndex, int clientCount, FtpCommandChannel commandChannel )
    {
      // NO-OP always belong to the first reply in the list

      return 0;
    }
  }
}
