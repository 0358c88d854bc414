using System;

using Xceed.FileSystem;

namespace  Xceed.Ftp.Engine
{
  internal class FtpCommandAtom
  {
    private FtpCommand m_command = null;
    private bool  m_continueOnSuccess = false;

    public FtpCommandAtom( FtpCommand command, bool continueOnSuccess )
    {
      // Rejecting null here means Command never returns null.
      if( command == null )
        throw new ArgumentNullException( "command" );

      m_command = command;
      m_continueOnSuccess = continueOnSuccess;
    }//end of constructor

    /// <summary>
    /// Without a flag, the sequence stops once this command succeeds.
    /// </summary>
    public FtpCommandAtom( FtpCommand command ) : this( command, false )
    {
      //nothing to do
    }

    public FtpCommand Command
    {
      get
      {
        return m_command;
      }
    }//end of property Command

    public bool ContinueOnSuccess
    {
      get
      {
        return m_continueOnSuccess;
      }
    }//end of property ContinueOnSuccess
  }//end of class
}//end of namespace
