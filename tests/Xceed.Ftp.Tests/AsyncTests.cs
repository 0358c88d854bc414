using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Xceed.Ftp.Tests
{
  public class AsyncTests
  {
    [Fact]
    public void RunsOperationsAsynchronously()
    {
      FtpTestServer.EnsureStarted();
      FtpTestServer.RegisterFeatureLicense();
      string serverFolder = FtpTestServer.CreateServerFolder( FtpTestServer.FolderA, "async" );
      string local = FtpTestServer.CreateTempFolder();
      File.WriteAllText( Path.Combine( local, "up.txt" ), "async upload" );

      FtpClient client = new FtpClient();
      // Each Begin is ended at once, so connect and login are done before the next step runs.
      client.EndConnect( client.BeginConnect( FtpTestServer.Host, FtpTestServer.Port, null, null ) );
      client.EndLogin( client.BeginLogin( FtpTestServer.User, FtpTestServer.Password, null, null ) );
      client.ChangeCurrentFolder( "/async" );

      ManualResetEvent called = new ManualResetEvent( false );
      object state = new object();
      IAsyncResult result = client.BeginSendFile( Path.Combine( local, "up.txt" ), "up.txt", delegate( IAsyncResult r )
      {
        // The callback gets the state object that was passed to Begin.
        Assert.Same( state, r.AsyncState );
        called.Set();
      }, state );

      // Busy while the upload runs on its own thread.
      Assert.True( called.WaitOne( 20000 ) );
      // The callback only signals. EndSendFile must still be called to finish the operation, and
      // any error would be thrown here.
      client.EndSendFile( result );
      Assert.Equal( "async upload", File.ReadAllText( Path.Combine( serverFolder, "up.txt" ) ) );

      FtpItemInfoList items = client.EndGetFolderContents( client.BeginGetFolderContents( null, null ) );
      // The upload is the only file in the folder, so it is the first item.
      Assert.Equal( "up.txt", items[ 0 ].Name );

      client.EndReceiveFile( client.BeginReceiveFile( "up.txt", Path.Combine( local, "down.txt" ), null, null ) );
      Assert.Equal( "async upload", File.ReadAllText( Path.Combine( local, "down.txt" ) ) );

      // The error of the operation is thrown by End*.
      IAsyncResult failing = client.BeginReceiveFile( "missing.txt", Path.Combine( local, "missing.txt" ), null, null );
      // BeginReceiveFile does not throw for the missing file; the reply error waits for End.
      Assert.Throws<FtpReplyException>( () => client.EndReceiveFile( failing ) );

      client.EndDisconnect( client.BeginDisconnect( null, null ) );
      Assert.False( client.Connected );
      Directory.Delete( local, true );
    }
  }
}
