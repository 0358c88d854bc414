using System;

namespace Xceed.Ftp.Engine
{
  /// <summary>
  /// RMD: removes an (empty) folder.
  /// </summary>
  internal class DeleteFolderFtpCommand : FtpCommand
  {
    public DeleteFolderFtpCommand( string folderName )
    {
      if( folderName == null )
        throw new ArgumentNullException( "folderName" );

      if( folderName.Length == 0 )
        throw new ArgumentException( "The folder name cannot be empty.", "folderName" );

      m_folderName = folderName;
    }

    /// <summary>
    /// Copy constructor behind GetCopy; the folder name was already validated when the template was
    /// built.
    /// </summary>
    protected DeleteFolderFtpCommand( DeleteFolderFtpCommand template )
      : base( template )
    {
      m_folderName = template.m_folderName;
    }

    public override BaseFtpCommand GetCopy()
    {
      return new DeleteFolderFtpCommand( this );
    }

    public override string ToString()
    {
      // The name is sent verbatim; FtpClient converts local separators before building this
      // command.
      return "RMD " + m_folderName;
    }

    private string m_folderName;
  }
}
