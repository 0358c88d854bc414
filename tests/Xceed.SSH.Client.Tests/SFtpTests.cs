using System;
using System.IO;
using System.Linq;
using System.Text;
using Xceed.SSH.SFtp;
using Xunit;

namespace Xceed.SSH.Client.Tests
{
  public class SFtpTests
  {
    [Fact]
    public void ListsUploadsDownloadsRenamesAndDeletes()
    {
      string serverFolder = SshTestServer.CreateServerFolder( "sftp" );
      File.WriteAllText( Path.Combine( serverFolder, "there.txt" ), "on the server" );
      Directory.CreateDirectory( Path.Combine( serverFolder, "sub" ) );
      SshTestServer.Chmod( serverFolder );

      using( SSHClient ssh = SshTestServer.Connect() )
      {
        SFtpClient sftp = new SFtpClient();
        sftp.Connect( ssh );
        // The server answers with SFTP version 3.
        Assert.Equal( 3, sftp.SFtpServerProtocolVersion );

        // The listing comes in chunks. The names are flattened and sorted, and the server lists .
        // and .. too.
        string[] names = sftp.ReadDirectory( serverFolder ).SelectMany( chunk => chunk.FilenameAttributesPairs ).Select( pair => pair.Filename ).OrderBy( n => n ).ToArray();
        Assert.Equal( new[] { ".", "..", "sub", "there.txt" }, names );

        // A long listing comes in several chunks.
        for( int i = 0; i < 250; i++ )
          File.WriteAllText( Path.Combine( serverFolder, "sub", "f" + i ), string.Empty );

        // The 250 files plus . and .. make 252 names.
        NameResponsePayload[] chunks = sftp.ReadDirectory( serverFolder + "/sub" );
        Assert.True( chunks.Length > 1 );
        Assert.Equal( 252, chunks.Sum( chunk => chunk.FilenameAttributesPairs.Length ) );

        // Upload and download of a file larger than one read and one write request.
        byte[] data = new byte[ 300000 ];
        new Random( 7 ).NextBytes( data );
        // UploadFile returns the number of bytes sent.
        Assert.Equal( data.Length, sftp.UploadFile( new MemoryStream( data ), serverFolder + "/up.bin" ) );
        Assert.Equal( data, File.ReadAllBytes( Path.Combine( serverFolder, "up.bin" ) ) );

        MemoryStream downloaded = new MemoryStream();
        Assert.Equal( data.Length, sftp.DownloadFile( serverFolder + "/up.bin", downloaded ) );
        Assert.Equal( data, downloaded.ToArray() );
        // Only the size is asked for, and it matches the 300,000 bytes written.
        Assert.Equal( data.Length, sftp.GetFileAttributes( serverFolder + "/up.bin", SFtpConstants.ValidAttributeFlags.SizeIsValid ).Size );

        // Streams: a read stream seeks, a write stream without overwrite appends.
        using( Stream stream = sftp.OpenReadStream( serverFolder + "/there.txt" ) )
        {
          // "on the server" is 13 bytes, and seeking to 3 skips "on ".
          Assert.Equal( 13, stream.Length );
          stream.Seek( 3, SeekOrigin.Begin );
          Assert.Equal( "the server", new StreamReader( stream ).ReadToEnd() );
        }

        using( Stream stream = sftp.OpenWriteStream( serverFolder + "/there.txt", false ) )
        {
          byte[] more = Encoding.ASCII.GetBytes( ", and more" );
          stream.Write( more, 0, more.Length );
        }

        // The 13 bytes plus the 10 appended make 23.
        Assert.Equal( "on the server, and more", File.ReadAllText( Path.Combine( serverFolder, "there.txt" ) ) );

        // Rename (over an existing file too), folders, deletion.
        sftp.RenameItem( serverFolder + "/up.bin", serverFolder + "/moved.bin" );
        Assert.True( sftp.FileExists( serverFolder + "/moved.bin" ) );
        Assert.False( sftp.FileExists( serverFolder + "/up.bin" ) );
        // Renaming onto there.txt replaces it, so it then holds the uploaded bytes.
        sftp.RenameItem( serverFolder + "/moved.bin", serverFolder + "/there.txt" );
        Assert.Equal( data, File.ReadAllBytes( Path.Combine( serverFolder, "there.txt" ) ) );

        // An empty Attrs sets no attributes on the new folder.
        sftp.CreateDirectory( serverFolder + "/made", new Attrs() );
        Assert.True( sftp.FolderExists( serverFolder + "/made" ) );
        // FileExists is false for a folder.
        Assert.False( sftp.FileExists( serverFolder + "/made" ) );
        sftp.RemoveDirectory( serverFolder + "/made" );
        Assert.False( Directory.Exists( Path.Combine( serverFolder, "made" ) ) );

        sftp.RemoveFile( serverFolder + "/there.txt" );
        Assert.False( File.Exists( Path.Combine( serverFolder, "there.txt" ) ) );

        // A relative path is resolved against the home folder.
        Attrs attributes;
        // serverFolder sits in the home folder as sftp, so sftp/sub resolves to its sub folder.
        // The attributes come back with the path.
        Assert.Equal( serverFolder + "/sub", sftp.GetRealPath( "sftp/sub", out attributes ) );
        Assert.Equal( SFtpConstants.ItemType.Directory, attributes.Type );

        sftp.Disconnect();
        Assert.False( sftp.Connected );
      }
    }

    [Fact]
    public void AReadStreamSeekingBeforeItsStartStopsThereAndClosesTwice()
    {
      string serverFolder = SshTestServer.CreateServerFolder( "sftp-seek" );
      File.WriteAllText( Path.Combine( serverFolder, "ten.txt" ), "0123456789" );
      SshTestServer.Chmod( serverFolder );

      using( SSHClient ssh = SshTestServer.Connect() )
      {
        SFtpClient sftp = new SFtpClient();
        sftp.Connect( ssh );

        Stream stream = sftp.OpenReadStream( serverFolder + "/ten.txt" );
        // Seeking 20 before the end of 10 bytes stops at 0 instead of failing.
        Assert.Equal( 0, stream.Seek( -20, SeekOrigin.End ) );
        stream.Seek( 4, SeekOrigin.Begin );
        // From 4, going back 6 would give -2, so the position stops at 0 again.
        Assert.Equal( 0, stream.Seek( -6, SeekOrigin.Current ) );
        // Nothing was skipped, so the whole file is read.
        Assert.Equal( "0123456789", new StreamReader( stream ).ReadToEnd() );

        // Close then Dispose: closing a second time must not throw.
        stream.Close();
        stream.Dispose();

        sftp.Disconnect();
      }
    }

    [Fact]
    public void AMissingFileGivesTheStatusOfTheServer()
    {
      string serverFolder = SshTestServer.CreateServerFolder( "sftp-missing" );

      using( SSHClient ssh = SshTestServer.Connect() )
      {
        SFtpClient sftp = new SFtpClient();
        sftp.Connect( ssh );

        // The exception carries the server's status code.
        SFtpStatusResponseException exception = Assert.Throws<SFtpStatusResponseException>( () => sftp.OpenReadStream( serverFolder + "/none.txt" ) );
        Assert.Equal( SFtpConstants.StatusResponse.NotFound, exception.StatusResponse.Code );

        Assert.Throws<SFtpStatusResponseException>( () => sftp.RemoveDirectory( serverFolder + "/none" ) );
        // A missing file gives null attributes rather than an exception.
        Assert.Null( sftp.GetFileAttributes( serverFolder + "/none.txt", SFtpConstants.ValidAttributeFlags.SizeIsValid ) );

        // The session goes on after a refusal.
        Assert.True( sftp.FolderExists( serverFolder ) );
        sftp.Disconnect();
      }
    }
  }
}
