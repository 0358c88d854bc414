/*
 * Adapts FTP transfers to the quick-action base. It wraps one FTP connection, builds item lists
 * from paths rooted at a server folder, and turns each FTP file found in a folder listing into a
 * quick item. Disposing closes the connection's connections.
 */
using System;
using System.Collections.Generic;
using Xceed.FileSystem;
using Xceed.FileSystem.Quick;
using System.IO;

using FoundationLibrary = Xceed.FileSystem;

namespace Xceed.Ftp
{

  internal class QuickFtpTransfer : AbstractQuickAction, IDisposable
  {
    private FtpConnection m_ftpConnection = null;

    public QuickFtpTransfer( FtpConnection ftpConnection )
    {
      if( ftpConnection == null )
        throw new ArgumentNullException( "ftpConnection" );

      m_ftpConnection = ftpConnection;
    }

    public List<FoundationLibrary.FileSystemItem> CreateItemListFromPath( bool isFromDiskPath, string[] filePaths, bool recursive )
    {
      // The root folder is named by the local directory separator character, and null is passed as
      // the last argument.
      return this.CreateItemListFromPaths( new FtpFolder( m_ftpConnection, Path.DirectorySeparatorChar.ToString() ), isFromDiskPath, filePaths, recursive, null );
    }

    #region IDisposable Members

    void IDisposable.Dispose()
    {
      m_ftpConnection.CloseConnections();
    }

    #endregion

    protected override AbstractQuickActionItem OnGetFolderContentItemFound( FileSystemItem aFileSystemItem )
    {
      AbstractQuickActionItem item = null;
      // Any item that is not an FtpFile, such as a folder, yields null.
      if( aFileSystemItem is FtpFile )
        item = new QuickFtpItem( (FtpFile)aFileSystemItem );

      return item;
    }
  }
}
