using System;
using System.IO;
using System.Linq;
using Xceed.FileSystem;
using Xunit;

namespace Xceed.SSH.Client.Tests
{
  public class FileSystemTests
  {
    [Fact]
    public void CopiesAFolderTreeToTheServerAndBack()
    {
      string serverFolder = SshTestServer.CreateServerFolder( "fs" );
      string local = SshTestServer.CreateTempFolder();
      Directory.CreateDirectory( Path.Combine( local, "tree", "leaf" ) );
      File.WriteAllText( Path.Combine( local, "tree", "top.txt" ), "top" );
      byte[] data = new byte[ 100000 ];
      new Random( 3 ).NextBytes( data );
      File.WriteAllBytes( Path.Combine( local, "tree", "leaf", "data.bin" ), data );

      using( SSHClient ssh = SshTestServer.Connect() )
      using( SFtpSession session = new SFtpSession( ssh ) )
      {
        SFtpFolder remote = new SFtpFolder( session, serverFolder );
        Assert.True( remote.Exists );

        // Copying the folder itself puts it under remote as tree, with its file and its subfolder.
        new DiskFolder( Path.Combine( local, "tree" ) ).CopyTo( remote, true );
        Assert.Equal( "top", File.ReadAllText( Path.Combine( serverFolder, "tree", "top.txt" ) ) );
        Assert.Equal( data, File.ReadAllBytes( Path.Combine( serverFolder, "tree", "leaf", "data.bin" ) ) );

        AbstractFolder tree = remote.GetFolder( "tree" );
        // Only leaf is a folder. top.txt is left out of the folder list.
        Assert.Equal( new[] { "leaf" }, tree.GetFolders( false ).Select( f => f.Name ).ToArray() );
        Assert.Equal( 100000, tree.GetFolder( "leaf" ).GetFile( "data.bin" ).Size );

        DiskFolder back = new DiskFolder( Path.Combine( local, "back" ) );
        back.Create();
        tree.CopyTo( back, true );
        Assert.Equal( "top", File.ReadAllText( Path.Combine( local, "back", "tree", "top.txt" ) ) );
        Assert.Equal( data, File.ReadAllBytes( Path.Combine( local, "back", "tree", "leaf", "data.bin" ) ) );

        // A date set on a file reaches the server when its update ends.
        AbstractFile top = tree.GetFile( "top.txt" );
        // A local time, since File.GetLastWriteTime gives local time. It has no fraction of a
        // second, so it compares equal once the server stores it.
        DateTime written = new DateTime( 2021, 6, 5, 4, 3, 2, DateTimeKind.Local );
        top.LastWriteDateTime = written;
        Assert.Equal( written, File.GetLastWriteTime( Path.Combine( serverFolder, "tree", "top.txt" ) ) );
        // Refresh reads the attributes again from the server, so the next check sees the stored
        // date.
        top.Refresh();
        Assert.Equal( written, top.LastWriteDateTime );

        // Renaming an item renames it on the server.
        top.Name = "renamed.txt";
        Assert.Equal( "top", File.ReadAllText( Path.Combine( serverFolder, "tree", "renamed.txt" ) ) );
        tree.GetFolder( "leaf" ).Name = "branch";
        Assert.True( Directory.Exists( Path.Combine( serverFolder, "tree", "branch" ) ) );

        // An SFtpFile is refused for a folder, and deleting a tree removes it from the server.
        Assert.Throws<FileSystemException>( () => new SFtpFile( session, serverFolder + "/tree" ) );
        // Delete removes the whole tree, its file and subfolder included.
        tree.Delete();
        Assert.False( Directory.Exists( Path.Combine( serverFolder, "tree" ) ) );
      }

      // Only the local folder is removed here; the server folder stays.
      Directory.Delete( local, true );
    }
  }
}
