/*
 * Wraps an FTP file as a quick-action item and rejects a null file with ArgumentNullException.
 */
using Xceed.FileSystem.Quick;

namespace Xceed.Ftp
{
  public class QuickFtpItem : AbstractQuickActionItem
  {
    internal QuickFtpItem( FtpFile ftpFile )
      : base( ftpFile )
    {
      if( ftpFile == null )
        throw new System.ArgumentNullException( "ftpFile" );
    }
  }
}
