/*
 * Runs one FTP command through its replies: sends the command string, reads replies from the
 * engine and moves the command from Idle to Pending, then back to Idle on a positive completion
 * reply. On a first preliminary reply, a subclass may postpone completion, which leaves the
 * command Pending until the caller calls Complete to read the remaining replies. Any exception
 * forces the Failed state and is rethrown.
 */
using System;
using Xceed.Ftp.Engine;

namespace Xceed.Ftp.Engine
{
  internal abstract class AtomicFtpCommand : FtpCommand
  {
    public AtomicFtpCommand()
    {
    }

    #region IFtpCommand Members

    /// <summary>
    /// Returns Zero, so every read in this class uses the engine's ReadReply overload without a
    /// timeout.
    /// </summary>
    public TimeSpan Timeout
    {
      get
      {
        return TimeSpan.Zero;
      }
    }

    protected internal override FtpReply Execute( FtpEngine engine )
    {
      SetState( FtpCommandState.Idle, FtpCommandState.Pending );

      try
      {
        SendCommandString( engine );

        FtpReply reply = ( ( this.Timeout == TimeSpan.Zero ) ? engine.ReadReply() : engine.ReadReply( this.Timeout ) );

        if( reply.Type == FtpReplyType.PositivePreliminary )
        {
          try
          {
            // Returning true hands back the preliminary reply with the command still Pending, and
            // the caller must call Complete. The count is 1 here.
            if( this.ProcessPreliminaryReply( engine, reply, 1 ) )
              return reply;
          }
          catch
          {
            // One more reply is read and discarded, ignoring any error from that read, before the
            // original exception is rethrown.
            try
            {
              if( this.Timeout == TimeSpan.Zero )
                engine.ReadReply();
              else
                engine.ReadReply( this.Timeout );
            }
            catch
            {
            }

            throw;
          }

          reply = this.Complete( engine );

          // If an override of ProcessFinalReply leaves the state at Pending, the command is
          // treated as not having completed.
          if( this.State == FtpCommandState.Pending )
            throw new FtpInternalException( "An FTP command did not complete normally." );

          return reply;
        }
        else
        {
          this.ProcessFinalReply( engine , reply );
          return reply;
        }
      }
      catch
      {
        this.ForceState( FtpCommandState.Failed );
        throw;
      }
    }

    protected internal override FtpReply Complete( FtpEngine engine )
    {
      this.CheckState( FtpCommandState.Pending );

      try
      {
        FtpReply reply = ( ( this.Timeout == TimeSpan.Zero ) ? engine.ReadReply() : engine.ReadReply( this.Timeout ) );
        int count = 1;

        while( reply.Type == FtpReplyType.PositivePreliminary )
        {
          try
          {
            // The count is 2, 3 and so on for later preliminary replies, and postponing is only
            // allowed on the first, so a true result is an error.
            if( this.ProcessPreliminaryReply( engine, reply, ++count ) )
              throw new FtpInternalException( "Can only postpone completion on first preliminary reply." );
          }
          catch
          {
            try
            {
              if( this.Timeout == TimeSpan.Zero )
                engine.ReadReply();
              else
                engine.ReadReply( this.Timeout );
            }
            catch
            {
            }

            throw;
          }

          reply = ( ( this.Timeout == TimeSpan.Zero ) ? engine.ReadReply() : engine.ReadReply( this.Timeout ) );
        }

        this.ProcessFinalReply( engine, reply );

        return reply;
      }
      catch
      {
        this.ForceState( FtpCommandState.Failed );
        throw;
      }
    }

    protected internal override void Abort( bool hardAbort )
    {
      // Only a hard abort changes the state, and only from Pending to Aborting. A soft abort does
      // nothing here.
      if( hardAbort )
        this.SetState( FtpCommandState.Pending, FtpCommandState.Aborting );
    }

    #endregion IFtpCommand Members

    #region Protected Methods

    protected virtual void SendCommandString( FtpEngine engine )
    {
      engine.SendCommand( this.ToString() );
    }

    protected virtual bool ProcessPreliminaryReply( FtpEngine engine, FtpReply reply, int count )
    {
      return false;
    }

    protected virtual void ProcessFinalReply( FtpEngine engine, FtpReply reply )
    {
      // Any other final reply type throws, and the caller's catch then forces Failed.
      if( reply.Type != FtpReplyType.PositiveCompletion )
        throw new FtpReplyException( reply );

      this.SetState( FtpCommandState.Pending, FtpCommandState.Idle );
    }

    #endregion Protected Methods
  }
}
