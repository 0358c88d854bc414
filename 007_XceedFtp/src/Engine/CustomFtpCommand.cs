/*
 * Sends a caller-supplied FTP command line exactly as given and adds the text of each reply it
 * sees to ReplyMessage. The constructor rejects null or empty command text. The template
 * constructor copies only the command text for GetCopy, so a copy starts with an empty
 * ReplyMessage. A reply counts as success when it is a positive completion or a positive
 * intermediate reply.
 */
using System;

namespace Xceed.Ftp.Engine
{
  internal class CustomFtpCommand : FtpCommand
  {
    public CustomFtpCommand( string command )
    {
      if( command == null )
        throw new ArgumentNullException( "command" );

      if( command.Length == 0 )
        throw new ArgumentException( "The command cannot be empty.", "command" );

      m_command = command;
    }

    protected CustomFtpCommand( CustomFtpCommand template )
      : base( template )
    {
      m_command = template.m_command;
    }

    public string Command
    {
      get
      {
        return m_command;
      }
    }

    public string ReplyMessage
    {
      get
      {
        return m_replyMessage;
      }
    }

    private string m_command = string.Empty;
    private string m_replyMessage = string.Empty;

    public override BaseFtpCommand GetCopy()
    {
      return new CustomFtpCommand( this );
    }

    public override string ToString()
    {
      return m_command;
    }

    protected override bool ProcessReply( FtpCommandChannel commandChannel, FtpReply reply )
    {
      if( reply == null )
        throw new ArgumentNullException( "reply" );

      // The reply is added before the base class handles it, so its text is kept even if the base
      // handling then throws.
      m_replyMessage += reply.ToString();
      return base.ProcessReply( commandChannel, reply );
    }

    protected override void ProcessSuccessReply( FtpCommandChannel commandChannel, FtpReply reply )
    {
      // Any other reply type raises FtpReplyException. Intermediate replies are accepted here so
      // that a custom command expecting a follow-up does not fail.
      if( reply.Type != FtpReplyType.PositiveCompletion && reply.Type != FtpReplyType.PositiveIntermediate )
        throw new FtpReplyException( reply );
    }
  }
}
