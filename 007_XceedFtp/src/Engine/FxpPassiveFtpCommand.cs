/*
 * Sends PASV, or CPSV when the SSL-client flag is set. On success it keeps the text between the
 * reply's last "(" and last ")" as a raw endpoint string without parsing it. The template
 * constructor copies the flag and any endpoint string already captured.
 */
using System;

namespace Xceed.Ftp.Engine
{
  internal class FxpPassiveFtpCommand : FtpCommand
  {
    public FxpPassiveFtpCommand( bool setAsSSLClient )
    {
      m_setAsSSLClient = setAsSSLClient;
    }

    protected FxpPassiveFtpCommand( FxpPassiveFtpCommand template )
      : base( template )
    {
      m_serverEndpointString = template.m_serverEndpointString;
      m_setAsSSLClient = template.m_setAsSSLClient;
    }

    public string ServerEndpointString
    {
      get
      {
        return m_serverEndpointString;
      }
    }

    private string m_serverEndpointString;
    private bool m_setAsSSLClient;

    public override BaseFtpCommand GetCopy()
    {
      return new FxpPassiveFtpCommand( this );
    }

    public override string ToString()
    {
      if( m_setAsSSLClient == false )
      {
        return "PASV";
      }
      else
      {
        return "CPSV";
      }
    }

    protected override void ProcessSuccessReply( FtpCommandChannel commandChannel, FtpReply reply )
    {
      base.ProcessSuccessReply( commandChannel, reply );

      string replyMessage = reply.Message;

      int openParenIndex = replyMessage.LastIndexOf( '(' );
      int closeParenIndex = replyMessage.LastIndexOf( ')' );

      // The parentheses must both be present and in order. Otherwise the reply is rejected.
      if( ( openParenIndex == -1 ) || ( closeParenIndex == -1 ) || ( closeParenIndex <= openParenIndex ) )
      {
        throw new FtpReplyException( reply, "Invalid reply format to PASV command" );
      }

      // For example, "227 Entering Passive Mode (192,168,1,2,19,137)." yields
      // "192,168,1,2,19,137".
      m_serverEndpointString = replyMessage.Substring( openParenIndex + 1, closeParenIndex - openParenIndex - 1 );
    }
  }
}
