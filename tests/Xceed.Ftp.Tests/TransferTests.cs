using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Xceed.Ftp.Tests
{
  public class TransferTests
  {
    [Fact]
    public void UploadsAndDownloadsWithResume()
    {
      string serverFolder = FtpTestServer.CreateServerFolder( FtpTestServer.FolderA, "transfer" );
      string local = FtpTestServer.CreateTempFolder();
      // The byte cast wraps, e.g. i = 37 gives 259, stored as 3. At 300000 bytes, both resume
      // offsets fall inside the file.
      byte[] content = Enumerable.Range( 0, 300000 ).Select( i => ( byte )( i * 7 ) ).ToArray();
      File.WriteAllBytes( Path.Combine( local, "source.bin" ), content );

      FtpClient client = FtpTestServer.Connect( "transfer" );

      try
      {
        client.SendFile( Path.Combine( local, "source.bin" ), "copy.bin" );
        Assert.Equal( content, File.ReadAllBytes( Path.Combine( serverFolder, "copy.bin" ) ) );
        // In binary mode the reported size equals the byte count.
        Assert.Equal( content.Length, client.GetFileSize( "copy.bin" ) );

        client.ReceiveFile( "copy.bin", Path.Combine( local, "back.bin" ) );
        Assert.Equal( content, File.ReadAllBytes( Path.Combine( local, "back.bin" ) ) );

        // Resumed download: the first 100000 bytes are already there.
        File.WriteAllBytes( Path.Combine( local, "partial.bin" ), content.Take( 100000 ).ToArray() );
        // The offset must equal the partial file's length, 100000, since the rest is added after
        // it.
        client.ReceiveFile( "copy.bin", 100000, Path.Combine( local, "partial.bin" ) );
        Assert.Equal( content, File.ReadAllBytes( Path.Combine( local, "partial.bin" ) ) );

        // Resumed upload: the server has a part, the rest is appended from the local offset.
        File.WriteAllBytes( Path.Combine( serverFolder, "upload.bin" ), content.Take( 123456 ).ToArray() );
        FtpTestServer.Chmod( serverFolder );
        long remoteSize = client.GetFileSize( "upload.bin" );

        using( FileStream source = File.OpenRead( Path.Combine( local, "source.bin" ) ) )
        {
          // The local stream must be positioned at the remote size itself. SendFile with append
          // sends from the stream's current position, here 123456.
          source.Seek( remoteSize, SeekOrigin.Begin );
          client.SendFile( source, "upload.bin", true );
        }

        Assert.Equal( content, File.ReadAllBytes( Path.Combine( serverFolder, "upload.bin" ) ) );

        // A file that does not exist: the server's error, and the client stays usable.
        Assert.Throws<FtpReplyException>( () => client.ReceiveFile( "missing.bin", Path.Combine( local, "missing.bin" ) ) );
        Assert.Equal( "/transfer", client.GetCurrentFolder() );
      }
      finally
      {
        client.Disconnect();
        Directory.Delete( local, true );
      }
    }

    [Fact]
    public void AsciiTransfersConvertLineEndings()
    {
      string serverFolder = FtpTestServer.CreateServerFolder( FtpTestServer.FolderA, "ascii" );
      FtpClient client = FtpTestServer.Connect( "ascii" );

      try
      {
        client.RepresentationType = RepresentationType.Ascii;
        // The input mixes a bare LF and a CRLF. The test expects both to arrive as LF.
        client.SendFile( new MemoryStream( new byte[] { ( byte )'a', 10, ( byte )'b', 13, 10, ( byte )'c' } ), "text.txt" );

        // The server stores its own (Unix) line endings.
        Assert.Equal( "a\nb\nc", File.ReadAllText( Path.Combine( serverFolder, "text.txt" ) ) );

        MemoryStream back = new MemoryStream();
        client.ReceiveFile( "text.txt", back );
        // On the way back, each line ending becomes the local Environment.NewLine.
        Assert.Equal( "a" + Environment.NewLine + "b" + Environment.NewLine + "c", System.Text.Encoding.ASCII.GetString( back.ToArray() ) );
      }
      finally
      {
        client.Disconnect();
      }
    }

    [Fact]
    public void StreamsReadAndWriteRemoteFiles()
    {
      string serverFolder = FtpTestServer.CreateServerFolder( FtpTestServer.FolderA, "streams" );
      FtpClient client = FtpTestServer.Connect( "streams" );

      try
      {
        using( Stream upload = client.GetUploadStream( "out.txt", false ) )
        {
          byte[] text = System.Text.Encoding.ASCII.GetBytes( "written through a stream" );
          upload.Write( text, 0, text.Length );
        }

        Assert.Equal( "written through a stream", File.ReadAllText( Path.Combine( serverFolder, "out.txt" ) ) );

        // Offset 8 skips "written " (8 characters), so the read starts at "through".
        using( Stream download = client.GetDownloadStream( "out.txt", 8 ) )
        using( StreamReader reader = new StreamReader( download ) )
        {
          // The client reports ReceivingFile while the stream is open and Connected again once it
          // is disposed.
          Assert.Equal( FtpClientState.ReceivingFile, client.State );
          Assert.Equal( "through a stream", reader.ReadToEnd() );
        }

        Assert.Equal( FtpClientState.Connected, client.State );
      }
      finally
      {
        client.Disconnect();
      }
    }

    [Fact]
    public void AbortStopsADownloadInProgress()
    {
      string serverFolder = FtpTestServer.CreateServerFolder( FtpTestServer.FolderA, "abort" );
      // 16 MiB of zeros is more than the connection buffers hold, so the server is still sending
      // when ABOR arrives.
      File.WriteAllBytes( Path.Combine( serverFolder, "huge.bin" ), new byte[ 16 * 1024 * 1024 ] );
      FtpClient client = FtpTestServer.Connect( "abort" );

      try
      {
        Stream download = client.GetDownloadStream( "huge.bin" );
        byte[] buffer = new byte[ 65536 ];
        // At least one byte is read first, so the transfer is under way before the abort.
        Assert.True( download.Read( buffer, 0, buffer.Length ) > 0 );

        // The server is blocked on the full data connection: ABOR closes it under the reader.
        client.Abort();
        // The abort is reported when the stream is closed, not by Abort itself.
        Assert.Throws<FtpAbortException>( () => download.Close() );

        Assert.Equal( FtpClientState.Connected, client.State );
        Assert.Equal( "/abort", client.GetCurrentFolder() );
      }
      finally
      {
        client.Disconnect();
        File.Delete( Path.Combine( serverFolder, "huge.bin" ) );
      }
    }
  }
}
