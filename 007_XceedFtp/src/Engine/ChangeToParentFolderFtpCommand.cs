/*
 * Represents the parameterless FTP CDUP command, whose text is always "CDUP"; GetCopy clones it
 * through the protected copy constructor.
 */
using System.Security;

namespace Xceed.Ftp.Engine
{
  internal class ChangeToParentFolderFtpCommand : FtpCommand
  {
    public ChangeToParentFolderFtpCommand()
    {
    }

    protected ChangeToParentFolderFtpCommand( ChangeToParentFolderFtpCommand template )
      : base( template )
    {
    }

    public override BaseFtpCommand GetCopy()
    {
      return new ChangeToParentFolderFtpCommand( this );
    }

    public override string ToString()
    {
      return "CDUP";
    }
  }
}
