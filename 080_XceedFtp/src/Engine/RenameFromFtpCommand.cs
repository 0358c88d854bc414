/*
 * Represents the RNFR half of an FTP rename. It holds the existing file name and renders it as
 * "RNFR name". A reply counts as success only if it is positive intermediate, because under the
 * FTP standard the server then waits for the matching RNTO.
 */
using System;

namespace Xceed.Ftp.Engine
{
  internal class RenameFromFtpCommand : FtpCommand
  {
    public RenameFromFtpCommand( string currentFilename )
    {
      // Null and empty names are rejected here, so ToString can never produce a bare "RNFR " line.
      if( currentFilename == null )
        throw new ArgumentNullException( "currentFilename" );
      if( currentFilename.Length == 0 )
        throw new ArgumentException( "The current filename cannot be empty.", "currentFilename" );

      m_currentFilename = currentFilename;
    }

    /// <summary>
    /// The copy keeps the same file name, so GetCopy yields a command that renames the same source.
    /// </summary>
    protected RenameFromFtpCommand( RenameFromFtpCommand template )
      : base( template )
    {
      m_currentFilename = template.m_currentFilename;
    }

    #region Public Properties

    public string CurrentFilename
    {
      get
      {
        return m_currentFilename;
      }
    }

    #endregion

    #region Public Methods

    public override BaseFtpCommand GetCopy()
    {
      return new RenameFromFtpCommand( this );
    }

    public override string ToString()
    {
      return "RNFR " + m_currentFilename;
    }

    #endregion

    #region Protected Methods

    protected override void ProcessSuccessReply( FtpCommandChannel commandChannel, FtpReply reply )
    {
      // A reply that reaches this point but is not intermediate, such as a final completion code,
      // is raised as an FtpReplyException.
      if( reply.Type != FtpReplyType.PositiveIntermediate )
        throw new FtpReplyException( reply );
    }

    #endregion

    #region Private Members

    private string m_currentFilename = String.Empty;

    #endregion
  }
}
