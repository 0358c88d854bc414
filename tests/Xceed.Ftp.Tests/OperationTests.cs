using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Xceed.Ftp.Tests
{
  public class OperationTests
  {
    [Fact]
    public void RenamesDeletesCreatesAndRemovesFoldersAndSendsCustomCommands()
    {
      string serverFolder = FtpTestServer.CreateServerFolder( FtpTestServer.FolderA, "operations" );
      File.WriteAllText( Path.Combine( serverFolder, "old.txt" ), "x" );
      FtpClient client = FtpTestServer.Connect( "operations" );

      try
      {
        client.RenameFile( "old.txt", "new.txt" );
        Assert.True( File.Exists( Path.Combine( serverFolder, "new.txt" ) ) );
        Assert.False( File.Exists( Path.Combine( serverFolder, "old.txt" ) ) );

        client.CreateFolder( "made" );
        Assert.True( Directory.Exists( Path.Combine( serverFolder, "made" ) ) );
        // RenameFile also renames folders.
        client.RenameFile( "made", "renamed" );
        client.DeleteFolder( "renamed" );
        Assert.False( Directory.Exists( Path.Combine( serverFolder, "renamed" ) ) );

        client.DeleteFile( "new.txt" );
        Assert.False( File.Exists( Path.Combine( serverFolder, "new.txt" ) ) );
        // Deleting the same file a second time gets a 550 reply.
        Assert.Equal( 550, Assert.Throws<FtpReplyException>( () => client.DeleteFile( "new.txt" ) ).Reply.ReplyCode );
        Assert.Throws<FtpReplyException>( () => client.RenameFile( "absent.txt", "other.txt" ) );

        // The SITE HELP reply must list CHMOD, which the next steps use.
        Assert.Contains( "CHMOD", client.SendCustomCommand( "SITE HELP" ).ToUpperInvariant() );
        client.SendFile( new MemoryStream( new byte[] { 1 } ), "mode.txt" );
        client.SendCustomCommand( "SITE CHMOD 600 mode.txt" );
        // GetRawFolderContents returns raw LIST lines, where mode 600 shows as -rw-------.
        Assert.Contains( "-rw-------", client.GetRawFolderContents( "mode.txt", false )[ 0 ] );
        // A command the server rejects surfaces as a reply exception.
        Assert.Throws<FtpReplyException>( () => client.SendCustomCommand( "NOSUCHCOMMAND" ) );

        string[] features = client.GetExtendedFeatures();
        Assert.Contains( "MODE Z", features );
        Assert.Contains( features, f => f.StartsWith( "MLST" ) );
      }
      finally
      {
        client.Disconnect();
      }
    }

    [Fact]
    public void TransfersInPassiveAndActiveModes()
    {
      string serverFolder = FtpTestServer.CreateServerFolder( FtpTestServer.FolderA, "modes" );
      FtpClient client = FtpTestServer.Connect( "modes" );
      StringWriter trace = new StringWriter();
      client.TraceWriter = trace;

      try
      {
        // The same connection switches between passive and active mode without reconnecting.
        foreach( bool passive in new[] { true, false } )
        {
          client.PassiveTransfer = passive;
          string name = passive ? "passive.txt" : "active.txt";
          client.SendFile( new MemoryStream( Encoding.ASCII.GetBytes( name ) ), name );
          MemoryStream back = new MemoryStream();
          client.ReceiveFile( name, back );
          Assert.Equal( name, Encoding.ASCII.GetString( back.ToArray() ) );
          Assert.Contains( name, client.GetFolderContents().Cast<FtpItemInfo>().Select( i => i.Name ) );
        }

        string log = trace.ToString();
        Assert.Contains( "> PASV", log );
        // In active mode the PORT command gives the loopback address as four comma-separated
        // numbers, followed by the port numbers.
        Assert.Contains( "> PORT 127,0,0,1,", log );
        Assert.Contains( "< 200 PORT command successful", log );
      }
      finally
      {
        client.Disconnect();
      }
    }

    [Fact]
    public void TracesCommandsAndRepliesAndRaisesProtocolEvents()
    {
      FtpTestServer.EnsureStarted();
      StringWriter trace = new StringWriter();
      FtpClient client = new FtpClient();
      client.TraceWriter = trace;
      int sent = 0;
      int replies = 0;
      client.CommandSent += delegate( object sender, CommandSentEventArgs e ) { sent++; };
      client.ReplyReceived += delegate( object sender, ReplyReceivedEventArgs e ) { replies++; };

      client.Connect( FtpTestServer.Host, FtpTestServer.Port );
      client.Login( FtpTestServer.User, FtpTestServer.Password );
      client.Disconnect();

      string log = trace.ToString();
      Assert.Contains( "Connected to 127.0.0.1:2121", log );
      Assert.Contains( "< 220 ProFTPD Server", log );
      Assert.Contains( "> USER ftptest", log );
      // The password is masked in the trace.
      Assert.Contains( "> PASS *****", log );
      Assert.DoesNotContain( FtpTestServer.Password, log );
      Assert.Contains( "< 230 User ftptest logged in", log );
      Assert.Contains( "> QUIT", log );
      Assert.Contains( "Disconnected from 127.0.0.1:2121", log );
      // Three commands (USER, PASS, QUIT) bring four replies, because the greeting is counted too.
      Assert.Equal( 3, sent );
      Assert.Equal( 4, replies );
    }

    [Fact]
    public void SendsAndReceivesMultipleFilesWithMasks()
    {
      string serverFolder = FtpTestServer.CreateServerFolder( FtpTestServer.FolderA, "multi" );
      string local = FtpTestServer.CreateTempFolder();
      Directory.CreateDirectory( Path.Combine( local, "sub" ) );
      File.WriteAllText( Path.Combine( local, "a.txt" ), "a" );
      File.WriteAllText( Path.Combine( local, "b.txt" ), "b" );
      File.WriteAllText( Path.Combine( local, "c.log" ), "c" );
      File.WriteAllText( Path.Combine( local, "sub", "d.txt" ), "d" );

      FtpClient client = FtpTestServer.Connect( "multi" );
      int transferring = 0;
      client.TransferringFile += delegate( object sender, TransferringFileEventArgs e ) { transferring++; };

      try
      {
        client.SendMultipleFiles( Path.Combine( local, "*.txt" ), true );
        Assert.Equal( new[] { "a.txt", "b.txt" }, Directory.GetFiles( serverFolder ).Select( Path.GetFileName ).OrderBy( n => n ).ToArray() );
        Assert.Equal( "d", File.ReadAllText( Path.Combine( serverFolder, "sub", "d.txt" ) ) );
        // 3 files are sent: a.txt, b.txt and sub/d.txt. The mask leaves out c.log, and recursion
        // reaches sub.
        Assert.Equal( 3, transferring );

        string back = FtpTestServer.CreateTempFolder();
        // A .log file on the server checks that the mask also filters the download.
        File.WriteAllText( Path.Combine( serverFolder, "e.log" ), "e" );
        client.ReceiveMultipleFiles( "*.txt", back, true );
        Assert.Equal( new[] { "a.txt", "b.txt" }, Directory.GetFiles( back ).Select( Path.GetFileName ).OrderBy( n => n ).ToArray() );
        Assert.Equal( "d", File.ReadAllText( Path.Combine( back, "sub", "d.txt" ) ) );
        Directory.Delete( back, true );

        // An error on one file: Ignore goes on with the others.
        Directory.CreateDirectory( Path.Combine( serverFolder, "locked" ) );
        // A subfolder holding one unreadable file makes a single transfer fail.
        File.WriteAllText( Path.Combine( serverFolder, "locked", "x.txt" ), "x" );
        FtpTestServer.Chmod( serverFolder );
        // chmod 000 removes all permissions from x.txt, so its download fails.
        RunAs000( Path.Combine( serverFolder, "locked", "x.txt" ) );
        string again = FtpTestServer.CreateTempFolder();
        int errors = 0;
        client.MultipleFileTransferError += delegate( object sender, MultipleFileTransferErrorEventArgs e )
        {
          errors++;
          Assert.Equal( "x.txt", e.RemoteItemName );
          // Ignore skips the failed file and goes on, so a.txt still arrives.
          e.Action = MultipleFileTransferErrorAction.Ignore;
        };
        client.ReceiveMultipleFiles( "*.txt", again, true );
        Assert.Equal( 1, errors );
        Assert.True( File.Exists( Path.Combine( again, "a.txt" ) ) );
        Directory.Delete( again, true );
      }
      finally
      {
        client.Disconnect();
        Directory.Delete( local, true );
      }
    }

    /// <summary>
    /// Runs the external chmod command and waits, so the mode is set before the next step.
    /// </summary>
    private static void RunAs000( string path )
    {
      using( System.Diagnostics.Process process = System.Diagnostics.Process.Start( new System.Diagnostics.ProcessStartInfo( "chmod", "000 \"" + path + "\"" ) { UseShellExecute = false } ) )
      {
        process.WaitForExit();
      }
    }
  }
}
