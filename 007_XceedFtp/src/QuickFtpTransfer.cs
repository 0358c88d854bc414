/*
 * Builds lists of file-system items for a quick action against one FTP connection, and wraps each
 * FTP file found in a folder as a QuickFtpItem. Paths are resolved from a folder at the
 * connection's root, and disposing closes the connection's connections.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xceed.FileSystem;
using Xceed.FileSystem.Quick;

namespace Xceed.Ftp
{
  internal class QuickFtpTransfer : AbstractQuickAction, IDisposable
  {
    private FtpConnection m_ftpConnection;

    public QuickFtpTransfer( FtpConnection ftpConnection )
    {
      if( ftpConnection == null )
        throw new ArgumentNullException( "ftpConnection" );

      m_ftpConnection = ftpConnection;
    }


    public List<FileSystemItem> CreateItemListFromPath( bool isFromDiskPath, string[] filePaths, bool recursive )
    {
      // The root path comes from the local platform's directory separator, not from a fixed
      // character.
      FtpFolder ftpFolder = new FtpFolder( m_ftpConnection, Path.DirectorySeparatorChar.ToString() );

      return this.CreateItemListFromPaths( ftpFolder, isFromDiskPath, filePaths, recursive, null );
    }

    void IDisposable.Dispose()
    {
      m_ftpConnection.CloseConnections();
    }


    #region protected methods

    protected override AbstractQuickActionItem OnGetFolderContentItemFound( FileSystemItem aFileSystemItem )
    {
      QuickFtpItem quickFtpItem = null;

      // Any item that is not an FtpFile yields null.
      if( aFileSystemItem is FtpFile )
        quickFtpItem = new QuickFtpItem( (FtpFile)aFileSystemItem );

      return quickFtpItem;
    }

    #endregion
  }
}
