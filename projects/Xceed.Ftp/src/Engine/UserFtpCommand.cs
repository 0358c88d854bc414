using System;

namespace Xceed.Ftp.Engine
{
  /// <summary>
  /// USER: 230 logs in at once, 331/332 ask for PASS/ACCT; both count as success.
  /// </summary>
  internal class UserFtpCommand : FtpCommand
  {
    public UserFtpCommand( string userName )
    {
      if( userName == null )
        throw new ArgumentNullException( "userName" );

      m_userName = userName;
    }

    public UserFtpCommand()
      : this( "anonymous" )
    {
    }

    protected UserFtpCommand( UserFtpCommand template )
      : base( template )
    {
      m_userName = template.m_userName;
    }

    public string UserName
    {
      get
      {
        return m_userName;
      }
    }

    public override BaseFtpCommand GetCopy()
    {
      return new UserFtpCommand( this );
    }

    public override string ToString()
    {
      return "USER " + m_userName;
    }

    protected override void ProcessSuccessReply( FtpCommandChannel commandChannel, FtpReply reply )
    {
      // Completion and intermediate replies are both valid answers to USER.
    }

    private string m_userName = string.Empty;
  }
}
