using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xceed.FileSystem;
using Xunit;

namespace Xceed.Ftp.Tests
{
  public class FileSystemTests
  {
    [Fact]
    public void FtpFoldersAndFilesCopyToAndFromDisk()
    {
      FtpTestServer.EnsureStarted();
      FtpTestServer.RegisterFeatureLicense();
      string serverFolder = FtpTestServer.CreateServerFolder( FtpTestServer.FolderA, "fs" );
      File.WriteAllText( Path.Combine( serverFolder, "remote.txt" ), "from the server" );
      Directory.CreateDirectory( Path.Combine( serverFolder, "tree" ) );
      File.WriteAllText( Path.Combine( serverFolder, "tree", "leaf.txt" ), "leaf" );
      FtpTestServer.Chmod( serverFolder );

      string local = FtpTestServer.CreateTempFolder();
      File.WriteAllText( Path.Combine( local, "local.txt" ), "from the disk" );

      using( FtpConnection connection = new FtpConnection( FtpTestServer.Host, FtpTestServer.Port, FtpTestServer.User, FtpTestServer.Password ) )
      {
        FtpFolder folder = new FtpFolder( connection, "/fs" );
        Assert.True( folder.Exists );
        // Without recursion only the direct file is listed. With recursion and the mask, leaf.txt
        // from tree is included.
        Assert.Equal( new[] { "remote.txt" }, folder.GetFiles( false ).Select( f => f.Name ).ToArray() );
        Assert.Equal( new[] { "leaf.txt", "remote.txt" }, folder.GetFiles( true, "*.txt" ).Select( f => f.Name ).OrderBy( n => n ).ToArray() );
        Assert.Equal( new[] { "tree" }, folder.GetFolders( false ).Select( f => f.Name ).ToArray() );

        AbstractFile remote = folder.GetFile( "remote.txt" );
        // 15 is the byte count of "from the server".
        Assert.Equal( 15, remote.Size );

        using( StreamReader reader = new StreamReader( remote.OpenRead() ) )
          Assert.Equal( "from the server", reader.ReadToEnd() );

        // Disk -> FTP and FTP -> disk.
        new DiskFile( Path.Combine( local, "local.txt" ) ).CopyTo( folder, true );
        // Copying a file into a folder keeps its name.
        Assert.Equal( "from the disk", File.ReadAllText( Path.Combine( serverFolder, "local.txt" ) ) );

        DiskFolder downloads = new DiskFolder( Path.Combine( local, "downloads" ) );
        downloads.Create();
        // The files of tree land directly in downloads, not in a tree subfolder.
        folder.GetFolder( "tree" ).CopyFilesTo( downloads, true, true );
        Assert.Equal( "leaf", File.ReadAllText( Path.Combine( local, "downloads", "leaf.txt" ) ) );

        // Create, write, rename, delete through the items.
        AbstractFolder made = folder.GetFolder( "made" );
        // GetFile returns an item for a file that does not exist yet; CreateWrite creates it on
        // the server.
        made.Create();
        AbstractFile written = made.GetFile( "written.txt" );

        using( Stream stream = written.CreateWrite() )
        {
          byte[] text = Encoding.ASCII.GetBytes( "written" );
          stream.Write( text, 0, text.Length );
        }

        Assert.Equal( "written", File.ReadAllText( Path.Combine( serverFolder, "made", "written.txt" ) ) );
        written.Name = "renamed.txt";
        Assert.True( File.Exists( Path.Combine( serverFolder, "made", "renamed.txt" ) ) );
        // Delete removes the folder together with the renamed file inside it.
        made.Delete();
        Assert.False( Directory.Exists( Path.Combine( serverFolder, "made" ) ) );
      }

      Directory.Delete( local, true );
    }

    [Fact]
    public void QuickFtpUploadsListsDownloadsAndRemoves()
    {
      FtpTestServer.EnsureStarted();
      FtpTestServer.RegisterFeatureLicense();
      string serverFolder = FtpTestServer.CreateServerFolder( FtpTestServer.FolderA, "quick" );
      string local = FtpTestServer.CreateTempFolder();
      File.WriteAllText( Path.Combine( local, "one.txt" ), "1" );
      File.WriteAllText( Path.Combine( local, "two.txt" ), "22" );
      File.WriteAllText( Path.Combine( local, "skip.log" ), "x" );

      // The mask in the local path picks the files, so skip.log stays behind.
      QuickFtp.Upload( FtpTestServer.Host, FtpTestServer.Port, FtpTestServer.User, FtpTestServer.Password, "/quick", false, true, Path.Combine( local, "*.txt" ) );
      Assert.Equal( new[] { "one.txt", "two.txt" }, Directory.GetFiles( serverFolder ).Select( Path.GetFileName ).OrderBy( n => n ).ToArray() );

      // "t*.txt" matches two.txt only. Its size of 2 is the length of "22".
      QuickFtpItem[] items = QuickFtp.GetFolderContents( FtpTestServer.Host, FtpTestServer.Port, FtpTestServer.User, FtpTestServer.Password, "/quick", false, "t*.txt" );
      Assert.Equal( new[] { "two.txt" }, items.Select( i => i.Name ).ToArray() );
      Assert.Equal( 2, items[ 0 ].Size );

      string back = Path.Combine( local, "back" );
      // The back folder does not exist beforehand; the download creates it.
      QuickFtp.Download( FtpTestServer.Host, FtpTestServer.Port, FtpTestServer.User, FtpTestServer.Password, back, false, true, "/quick/*.txt" );
      Assert.Equal( "22", File.ReadAllText( Path.Combine( back, "two.txt" ) ) );

      QuickFtp.Remove( FtpTestServer.Host, FtpTestServer.Port, FtpTestServer.User, FtpTestServer.Password, false, "/quick/one.txt" );
      Assert.Equal( new[] { "two.txt" }, Directory.GetFiles( serverFolder ).Select( Path.GetFileName ).ToArray() );

      // A wrong password comes back as a QuickFtpException, not as a reply exception.
      Assert.Throws<QuickFtpException>( () => QuickFtp.Download( FtpTestServer.Host, FtpTestServer.Port, FtpTestServer.User, "wrong", back, false, true, "/quick/*.txt" ) );
      Directory.Delete( local, true );
    }

    [Fact]
    public void MultipleItemListFolderMovesEveryItem()
    {
      // Only the licence is needed here: the move is from disk to disk and no FTP server is used.
      FtpTestServer.RegisterFeatureLicense();
      string local = FtpTestServer.CreateTempFolder();
      string target = Path.Combine( local, "target" );
      Directory.CreateDirectory( target );
      List<FileSystemItem> items = new List<FileSystemItem>();

      foreach( string name in new[] { "one.txt", "two.txt", "three.txt" } )
      {
        File.WriteAllText( Path.Combine( local, name ), name );
        items.Add( new DiskFile( Path.Combine( local, name ) ) );
      }

      // Moving empties the source folder, which the last assertion checks.
      new MultipleItemListFolder( items, false ).MoveFilesTo( new DiskFolder( target ), false, true );

      Assert.Equal( new[] { "one.txt", "three.txt", "two.txt" }, Directory.GetFiles( target ).Select( Path.GetFileName ).OrderBy( n => n ).ToArray() );
      Assert.Empty( Directory.GetFiles( local ) );
      Directory.Delete( local, true );
    }
  }
}
