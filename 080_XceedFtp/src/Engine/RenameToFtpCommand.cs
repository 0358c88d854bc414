/*
 * Represents the RNTO half of an FTP rename, which names the target after RNFR. It renders its
 * command as "RNTO name". It does not override reply processing, so the base class's handling
 * applies.
 */
using System;

namespace Xceed.Ftp.Engine
{
  internal class RenameToFtpCommand : FtpCommand
  {
    public RenameToFtpCommand( string newFilename )
    {
      // The same null and empty checks as RNFR keep the command text from ending in a blank name.
      if( newFilename == null )
        throw new ArgumentNullException( "newFilename" );
      if( newFilename.Length == 0 )
        throw new ArgumentException( "The new filename cannot be empty.", "newFilename" );

      m_newFilename = newFilename;
    }

    /// <summary>
    /// Copying keeps the target name, so a copied command renames to the same file.
    /// </summary>
    protected RenameToFtpCommand( RenameToFtpCommand template )
      : base( template )
    {
      m_newFilename = template.m_newFilename;
    }

    #region Public Properties

    public string NewFilename
    {
      get
      {
        return m_newFilename;
      }
    }

    #endregion

    #region Public Methods

    public override BaseFtpCommand GetCopy()
    {
      return new RenameToFtpCommand( this );
    }

    public override string ToString()
    {
      return "RNTO " + m_newFilename;
    }

    #endregion

    #region Private Members

    private string m_newFilename = String.Empty;

    #endregion
  }
}
