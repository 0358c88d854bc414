/*
 * Sends PASS with the given password, which may be empty but not null. The parameterless
 * constructor uses "guest". ToString puts the password into the command text as it stands.
 */
using System;

namespace Xceed.Ftp.Engine
{
  internal class PasswordFtpCommand : FtpCommand
  {
    public PasswordFtpCommand( string password )
    {
      if( password == null )
        throw new ArgumentNullException( "password" );

      m_password = password;
    }

    public PasswordFtpCommand()
      : this( "guest" )
    {
    }

    protected PasswordFtpCommand( PasswordFtpCommand template )
      : base( template )
    {
      m_password = template.m_password;
    }

    public string Password
    {
      get
      {
        return m_password;
      }
    }

    private string m_password = string.Empty;

    public override BaseFtpCommand GetCopy()
    {
      return new PasswordFtpCommand( this );
    }

    public override string ToString()
    {
      return "PASS " + m_password;
    }

    /// <summary>
    /// The empty body overrides the base, so none of the base success handling runs for PASS.
    /// </summary>
    protected override void ProcessSuccessReply( FtpCommandChannel commandChannel, FtpReply reply )
    {
      // No processing is done on a successful PASS command reply.
    }
  }
}
