using System;
using System.ComponentModel;
using System.IO;
using Xceed.Ftp;

namespace Examples
{
  /// <summary>
  /// Downloads a file from an FTP URL:
  ///   Examples.exe ftp [--license KEY] [--active] ftp://user:password@host[:port]/folder/file [local-file]
  /// The key given with --license is set in Xceed.Ftp.Licenser.LicenseKey first.
  /// </summary>
  public static class FtpExample
  {
    public static int Run( string[] args )
    {
      string licenseKey = null;
      string url = null;
      string localFile = null;
      bool active = false;

      for( int i = 0; i < args.Length; i++ )
      {
        if( ( args[ i ] == "--license" ) && ( i + 1 < args.Length ) )
          licenseKey = args[ ++i ];
        else if( args[ i ] == "--active" )
          active = true;
        else if( url == null )
          url = args[ i ];
        else
          localFile = args[ i ];
      }

      Uri uri;

      if( ( url == null ) || !Uri.TryCreate( url, UriKind.Absolute, out uri ) || ( uri.Scheme != "ftp" ) || ( uri.AbsolutePath.Length <= 1 ) )
      {
        Console.Error.WriteLine( "usage: Examples.exe ftp [--license KEY] [--active] ftp://user:password@host[:port]/folder/file [local-file]" );
        return 2;
      }

      string remotePath = Uri.UnescapeDataString( uri.AbsolutePath );
      string remoteFolder = remotePath.Substring( 0, remotePath.LastIndexOf( '/' ) + 1 );
      string remoteName = remotePath.Substring( remoteFolder.Length );

      if( localFile == null )
        localFile = remoteName;

      string userName = "anonymous";
      string password = "guest";

      if( uri.UserInfo.Length > 0 )
      {
        string[] parts = uri.UserInfo.Split( new char[] { ':' }, 2 );
        userName = Uri.UnescapeDataString( parts[ 0 ] );
        password = ( parts.Length > 1 ) ? Uri.UnescapeDataString( parts[ 1 ] ) : string.Empty;
      }

      try
      {
        if( licenseKey != null )
          Licenser.LicenseKey = licenseKey;

        FtpClient client = new FtpClient();
        client.PassiveTransfer = !active;
        client.FileTransferStatus += delegate( object sender, FileTransferStatusEventArgs e )
        {
          Console.Write( "\r{0}: {1} bytes", e.RemoteFilename, e.BytesTransferred );
        };

        client.Connect( uri.Host, uri.IsDefaultPort ? 21 : uri.Port );

        try
        {
          client.Login( userName, password );
          client.ChangeCurrentFolder( remoteFolder );
          client.ReceiveFile( remoteName, localFile );
        }
        finally
        {
          client.Disconnect();
        }

        Console.WriteLine();
        Console.WriteLine( "Downloaded {0} to {1} ({2} bytes).", uri.GetLeftPart( UriPartial.Path ), Path.GetFullPath( localFile ), new FileInfo( localFile ).Length );
        return 0;
      }
      catch( LicenseException exception )
      {
        Console.Error.WriteLine( "Licence: " + exception.Message );
        return 1;
      }
      catch( FtpException exception )
      {
        Console.Error.WriteLine( "FTP error: " + exception.Message );
        return 1;
      }
    }
  }
}
