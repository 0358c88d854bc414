/*
 * Builds a two-step sequence for the listening side of an FXP transfer: the client's type command
 * is sent first, then a passive command. The sequence keeps a reference to that passive command so
 * it can expose the server endpoint string recorded there. Copies find the passive command again
 * among their own commands.
 */
namespace Xceed.Ftp.Engine
{
  internal class FxpListenFtpCommandSequence : FtpCommandSequence
  {
    public FxpListenFtpCommandSequence( FtpClient client, bool setAsSSLClient )
    {
      AddCommand( ( (IProvideFtpCommands)client ).GetTypeCommand( false ) );
      m_passiveCommand = new FxpPassiveFtpCommand( setAsSSLClient );
      AddCommand( m_passiveCommand );
    }

    protected FxpListenFtpCommandSequence( FxpListenFtpCommandSequence template )
      : base( template )
    {
      // The field is looked up in this sequence's own command list rather than taken from the
      // template, so ServerEndpointString reads the command held by this copy.
      m_passiveCommand = ( FxpPassiveFtpCommand )this.FindCommand( typeof( FxpPassiveFtpCommand ) );
    }

    #region Public Properties

    public string ServerEndpointString
    {
      get
      {
        return m_passiveCommand.ServerEndpointString;
      }
    }

    #endregion

    #region BaseFtpCommand Members

    public override BaseFtpCommand GetCopy()
    {
      return new FxpListenFtpCommandSequence( this );
    }

    #endregion

    #region Private Members

    private FxpPassiveFtpCommand m_passiveCommand;

    #endregion
  }
}
