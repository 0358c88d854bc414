/*
 * Sends PWD and extracts the current folder from the server's success reply. It takes the text
 * between the first and last double quote and collapses doubled quotes. A reply without such a
 * quoted part raises FtpReplyException.
 */
using System;
using System.Security;

namespace Xceed.Ftp.Engine
{
  internal class CurrentFolderFtpCommand : FtpCommand
  {
    /// <summary>
    /// Empty until a success reply has been processed.
    /// </summary>
    private string m_currentFolder = String.Empty;

    #region Constructors

    public CurrentFolderFtpCommand()
    {
    }

    protected CurrentFolderFtpCommand( CurrentFolderFtpCommand template )
      : base( template )
    {
    }

    #endregion

    #region Properties

    public string CurrentFolder
    {
      get
      {
        return m_currentFolder;
      }
    }

    #endregion

    public override BaseFtpCommand GetCopy()
    {
      return new CurrentFolderFtpCommand( this );
    }

    public override string ToString()
    {
      return "PWD";
    }

    protected override void ProcessSuccessReply( FtpCommandChannel commandChannel, FtpReply reply )
    {
      base.ProcessSuccessReply( commandChannel, reply );

      string message = reply.Message;

      // Example: a message of "/pub/x""y" is current gives start 0 and the last quote's index, so
      // the slice is /pub/x""y, which is then collapsed to /pub/x"y.
      int startIndex = message.IndexOf( '"' );
      int endIndex = message.LastIndexOf( '"' );

      if( ( startIndex != -1 ) && ( endIndex > startIndex ) )
      {
        m_currentFolder = message.Substring( startIndex + 1, ( endIndex - startIndex - 1 ) );

        // Replaces any double quotes with a single one.
        m_currentFolder = m_currentFolder.Replace( "\"\"", "\"" );
      }
      else
      {
        throw new FtpReplyException( reply, "Invalid reply format to PWD command." );
      }
    }
  }
}
