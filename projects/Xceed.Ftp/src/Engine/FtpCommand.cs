using System;

namespace Xceed.Ftp.Engine
{
  /// <summary>
  /// A single request/reply command: ToString() is the command line sent; the reply is routed by
  /// its type to ProcessPreliminaryReply (1yz, followed by ProcessPreliminaryCompletionReply for
  /// the final reply), ProcessSuccessReply (2yz, 3yz) or ProcessErrorReply (4yz, 5yz).
  /// </summary>
  internal abstract class FtpCommand : BaseFtpCommand
  {
    protected FtpCommand()
    {
    }

    protected FtpCommand( FtpCommand template )
      : base( template )
    {
    }

    public override FtpReply Execute( FtpCommandChannel commandChannel )
    {
      if( commandChannel == null )
        throw new ArgumentNullException( "commandChannel" );

      this.Attach( commandChannel );

      FtpCommandAsyncResult asyncResult = this.AsyncResult;
      bool completing = false;

      try
      {
        this.SendCommand( commandChannel );

        FtpReply reply = this.EndReceiveReply( this.BeginReceiveReply() );

        while( !this.ProcessReply( commandChannel, reply ) )
        {
          reply = this.ProcessPreliminaryCompletionReply( commandChannel );
        }

        if( asyncResult.Error != null )
          throw asyncResult.Error;

        completing = true;
        this.OnCompleting( true );

        if( this.Aborted )
          throw new FtpAbortException();

        asyncResult.Complete( null, reply );
        return reply;
      }
      catch( Exception exception )
      {
        if( !completing )
        {
          try
          {
            this.OnCompleting( false );
          }
          catch
          {
          }
        }

        Exception error = exception;

        if( this.Aborted && !( exception is FtpAbortException ) )
          error = new FtpAbortException( exception );

        asyncResult.Complete( error, null );

        if( error == exception )
          throw;

        throw error;
      }
      finally
      {
        this.UnregisterCommandTimeout();
        this.Detach();
      }
    }

    public override string ToString()
    {
      return string.Empty;
    }

    protected virtual void SendCommand( FtpCommandChannel commandChannel )
    {
      if( commandChannel == null )
        throw new ArgumentNullException( "commandChannel" );

      commandChannel.SendString( this.ToString() );
      this.UpdateIdle();
    }

    /// <summary>
    /// Returns true when the reply ends the command, false after a preliminary (1yz) reply, which
    /// announces another reply.
    /// </summary>
    protected virtual bool ProcessReply( FtpCommandChannel commandChannel, FtpReply reply )
    {
      if( reply == null )
        throw new ArgumentNullException( "reply" );

      switch( reply.Type )
      {
        case FtpReplyType.PositivePreliminary:
          this.ProcessPreliminaryReply( commandChannel, reply );
          return false;

        case FtpReplyType.PositiveCompletion:
        case FtpReplyType.PositiveIntermediate:
          this.ProcessSuccessReply( commandChannel, reply );
          return true;

        default:
          this.ProcessErrorReply( commandChannel, reply );
          return true;
      }
    }

    /// <summary>
    /// By default only a completion (2yz) reply is a success; commands expecting a 3yz reply
    /// override this.
    /// </summary>
    protected virtual void ProcessSuccessReply( FtpCommandChannel commandChannel, FtpReply reply )
    {
      if( reply.Type != FtpReplyType.PositiveCompletion )
        throw new FtpReplyException( reply );
    }

    protected virtual void ProcessErrorReply( FtpCommandChannel commandChannel, FtpReply reply )
    {
      throw new FtpReplyException( reply );
    }

    protected virtual void ProcessPreliminaryReply( FtpCommandChannel commandChannel, FtpReply reply )
    {
    }

    /// <summary>
    /// Reads the reply that follows a preliminary reply.
    /// </summary>
    protected virtual FtpReply ProcessPreliminaryCompletionReply( FtpCommandChannel commandChannel )
    {
      return this.EndReceiveReply( this.BeginReceiveReply() );
    }

    /// <summary>
    /// The arbiter that decides which reply this command claims when several commands wait on the
    /// channel; null means in-order delivery.
    /// </summary>
    protected virtual FtpCommandChannel.IReceiveReplyArbiter GetReceiveReplyArbiter()
    {
      return null;
    }

    protected IAsyncResult BeginReceiveReply()
    {
      return this.CommandChannel.BeginReceiveReply( this.GetReceiveReplyArbiter() );
    }

    /// <summary>
    /// Waits (within the command's timeout) for the reply; a timeout or an abort throws.
    /// </summary>
    protected FtpReply EndReceiveReply( IAsyncResult asyncResult )
    {
      if( asyncResult == null )
        throw new ArgumentNullException( "asyncResult" );

      if( !asyncResult.IsCompleted && !this.WaitOne( asyncResult.AsyncWaitHandle, this.Timeout ) )
      {
        throw new FtpTimeoutException( "The FTP command execution timed-out." );
      }

      if( this.Aborted && !asyncResult.IsCompleted )
        throw new FtpAbortException();

      FtpReply reply = this.CommandChannel.EndReceiveReply( asyncResult );

      if( reply == null )
        throw new FtpIOException( "The connection with the FTP server was closed." );

      this.UpdateIdle();
      return reply;
    }
  }
}
