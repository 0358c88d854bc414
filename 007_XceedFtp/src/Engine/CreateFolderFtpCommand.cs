/*
 * Represents the FTP MKD command for one folder name, which is rejected if null or empty. ToString
 * renders "MKD " plus the name, and GetCopy clones it.
 */
using System;
using System.Security;

namespace Xceed.Ftp.Engine
{
  internal class CreateFolderFtpCommand : FtpCommand
  {
    private string m_folder = String.Empty;

    #region Constructors

    public CreateFolderFtpCommand( string folder )
    {
      if( folder == null )
        throw new ArgumentNullException( "folder" );
      if( folder.Length == 0 )
        throw new ArgumentException( "The folder name cannot be empty.", "folder" );

      m_folder = folder;
    }

    protected CreateFolderFtpCommand( CreateFolderFtpCommand template )
      : base( template )
    {
      m_folder = template.m_folder;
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

    #endregion

    public override BaseFtpCommand GetCopy()
    {
      return new CreateFolderFtpCommand( this );
    }

    public override string ToString()
    {
      // The name is sent verbatim; "reports" gives "MKD reports".
      return "MKD " + m_folder;
    }
  }
}
