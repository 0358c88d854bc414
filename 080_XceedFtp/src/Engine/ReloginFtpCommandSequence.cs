/*
 * Holds the fixed list of commands that log in again on an existing connection: a reinitialize
 * command, then user and password, plus an account command when one is given. Each constructor
 * builds the list once, and Commands returns that same array.
 */
namespace Xceed.Ftp.Engine
{
  internal class ReloginFtpCommandSequence : FtpCommandSequence
  {
    private FtpCommandAtom[] m_commands = null;

    public ReloginFtpCommandSequence()
    {
      // This form creates the user and password commands without values.
      this.m_commands = new FtpCommandAtom[] {
        new FtpCommandAtom( new ReinitFtpCommand(), true ),
        new FtpCommandAtom( new UserFtpCommand() ),
        new FtpCommandAtom( new PasswordFtpCommand() ) };
    }

    public ReloginFtpCommandSequence( string userName, string password )
    {
      this.m_commands = new FtpCommandAtom[] {
        new FtpCommandAtom( new ReinitFtpCommand(), true ),
        new FtpCommandAtom( new UserFtpCommand( userName ) ),
        new FtpCommandAtom( new PasswordFtpCommand( password ) ) };
    }

    public ReloginFtpCommandSequence( string userName, string password, string account )
    {
      this.m_commands = new FtpCommandAtom[] {
        new FtpCommandAtom( new ReinitFtpCommand(), true ),
        new FtpCommandAtom( new UserFtpCommand( userName ) ),
        new FtpCommandAtom( new PasswordFtpCommand( password ) ),
        new FtpCommandAtom( new AccountFtpCommand( account ) ) };
    }

    protected override FtpCommandAtom[] Commands
    {
      get
      {
        return this.m_commands;
      }
    }
  }
}
