using System;
using System.Collections.Generic;
using Xceed.FileSystem;
using Xceed.FileSystem.Quick;

namespace Xceed.Ftp
{
  /// <summary>
  /// One-call FTP operations. Each call opens an FtpConnection to the server, does its work with
  /// the FileSystem items (FtpFile/FtpFolder, DiskFile/DiskFolder) and closes the connection.
  /// File names accept masks ("*.txt"); a path in front of the mask names the folder to look in.
  /// Failures are reported as QuickFtpException.
  /// </summary>
  public static class QuickFtp
  {
    /// <summary>
    /// Uploads the local files (paths or masks) into the remote folder, which is created if
    /// needed; with recursive, masks also match files of the sub-folders (copied into the remote
    /// folder).
    /// </summary>
    public static void Upload( string hostName, int port, string userName, string password, string remoteFolder, bool recursive, bool replaceExistingFiles, params string[] filesToUpload )
    {
      QuickFtp.Run( hostName, port, userName, password, "uploading", delegate( QuickFtpTransfer transfer, FtpConnection connection )
      {
        FtpFolder destination = new FtpFolder( connection, QuickFtp.RemotePath( remoteFolder ) );

        if( !destination.Exists )
          destination.Create();

        foreach( FileSystemItem item in transfer.CreateItemListFromPaths( null, true, filesToUpload, recursive, null ) )
        {
          item.CopyTo( destination, replaceExistingFiles );
        }

        return null;
      } );
    }

    /// <summary>
    /// Downloads the remote files (paths or masks, from the root folder) into the local folder,
    /// which is created if needed.
    /// </summary>
    public static void Download( string hostName, int port, string userName, string password, string localFolder, bool recursive, bool replaceExistingFiles, params string[] filesToDownload )
    {
      if( localFolder == null )
        throw new ArgumentNullException( "localFolder" );

      QuickFtp.Run( hostName, port, userName, password, "downloading", delegate( QuickFtpTransfer transfer, FtpConnection connection )
      {
        DiskFolder destination = new DiskFolder( localFolder );

        if( !destination.Exists )
          destination.Create();

        foreach( FileSystemItem item in transfer.CreateItemListFromPath( false, QuickFtp.RelativePaths( filesToDownload ), recursive ) )
        {
          item.CopyTo( destination, replaceExistingFiles );
        }

        return null;
      } );
    }

    /// <summary>
    /// Deletes the remote files (paths or masks, from the root folder).
    /// </summary>
    public static void Remove( string hostName, int port, string userName, string password, bool recursive, params string[] filesToRemove )
    {
      QuickFtp.Run( hostName, port, userName, password, "removing", delegate( QuickFtpTransfer transfer, FtpConnection connection )
      {
        transfer.RemoveFiles( new FtpFolder( connection, Xceed.Utils.Paths.Path.DirectorySeparatorString ), recursive, QuickFtp.RelativePaths( filesToRemove ) );
        return null;
      } );
    }

    /// <summary>
    /// The files of the remote folder matching the filters (all files without any).
    /// </summary>
    public static QuickFtpItem[] GetFolderContents( string hostName, int port, string userName, string password, string remoteFolder, bool recursive, params string[] filters )
    {
      return ( QuickFtpItem[] )QuickFtp.Run( hostName, port, userName, password, "listing", delegate( QuickFtpTransfer transfer, FtpConnection connection )
      {
        FtpFolder folder = new FtpFolder( connection, QuickFtp.RemotePath( remoteFolder ) );
        AbstractQuickActionItem[] items = transfer.GetFolderContents( folder, recursive, filters );
        List<QuickFtpItem> result = new List<QuickFtpItem>();

        foreach( AbstractQuickActionItem item in items )
        {
          QuickFtpItem quickFtpItem = item as QuickFtpItem;

          if( quickFtpItem != null )
            result.Add( quickFtpItem );
        }

        return result.ToArray();
      } );
    }

    private delegate object QuickOperation( QuickFtpTransfer transfer, FtpConnection connection );

    private static object Run( string hostName, int port, string userName, string password, string action, QuickOperation operation )
    {
      if( hostName == null )
        throw new ArgumentNullException( "hostName" );

      Licenser.VerifyLicense( FeatureID.QuickFtp );

      FtpConnection connection = null;

      try
      {
        connection = ( userName == null )
          ? new FtpConnection( hostName, port )
          : new FtpConnection( hostName, port, userName, ( password == null ) ? string.Empty : password );

        using( QuickFtpTransfer transfer = new QuickFtpTransfer( connection ) )
        {
          return operation( transfer, connection );
        }
      }
      catch( System.ComponentModel.LicenseException )
      {
        throw;
      }
      catch( Exception exception )
      {
        throw new QuickFtpException( "An error occurred while " + action + " files with QuickFtp: " + exception.Message, exception );
      }
      finally
      {
        if( connection != null )
          connection.Dispose();
      }
    }

    /// <summary>
    /// Remote paths are looked up from the root folder: "/folder/*.txt" and "folder/*.txt" are the
    /// same.
    /// </summary>
    private static string[] RelativePaths( string[] paths )
    {
      if( paths == null )
        return null;

      string[] result = new string[ paths.Length ];

      for( int i = 0; i < paths.Length; i++ )
      {
        result[ i ] = ( paths[ i ] == null ) ? null : paths[ i ].TrimStart( Xceed.Utils.Paths.Path.DirectorySeparatorChar, Xceed.Utils.Paths.Path.AltDirectorySeparatorChar );
      }

      return result;
    }

    private static string RemotePath( string remoteFolder )
    {
      if( string.IsNullOrEmpty( remoteFolder ) )
        return Xceed.Utils.Paths.Path.DirectorySeparatorString;

      return remoteFolder;
    }
  }
}
