/*
 * Represents the FTP CWD command, storing a target folder and a link flag; ToString renders "CWD "
 * plus the folder, and GetCopy clones both fields.
 */
using System;
using System.Security;

namespace Xceed.Ftp.Engine
{
  internal class ChangeFolderFtpCommand : FtpCommand
  {
    private string m_folder = String.Empty;
    /// <summary>
    /// Stored, exposed through Link and copied, but never part of the command text.
    /// </summary>
    private bool m_link;

    #region Constructors

    public ChangeFolderFtpCommand( string folder )
    {
      // Only null is rejected; an empty folder is accepted and yields "CWD " with nothing after
      // the space.
      if( folder == null )
        throw new ArgumentNullException( "folder" );

      m_folder = folder;
    }

    public ChangeFolderFtpCommand( string folder, bool link )
      : this( folder )
    {
      m_link = link;
    }

    protected ChangeFolderFtpCommand( ChangeFolderFtpCommand template )
      : base( template )
    {
      m_folder = template.m_folder;
      m_link = template.m_link;
    }

    #endregion

    #region Properties

    public string Folder
    {
      get
      {
        return m_folder;
      }
    }

    public bool Link
    {
      get
      {
        return m_link;
      }
    }

    #endregion

    public override BaseFtpCommand GetCopy()
    {
      return new ChangeFolderFtpCommand( this );
    }

    public override string ToString()
    {
      return "CWD " + m_folder;
    }
  }
}
