using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Xceed.Ftp.Tests
{
  public class ProxyAndCompressionTests
  {
    [Fact]
    public void ConnectsAndTransfersThroughAnHttpProxy()
    {
      FtpTestServer.EnsureStarted();
      FtpTestServer.RegisterFeatureLicense();
      string serverFolder = FtpTestServer.CreateServerFolder( FtpTestServer.FolderA, "proxy" );
      File.WriteAllText( Path.Combine( serverFolder, "via-proxy.txt" ), "tunnelled" );

      FtpClient client = new FtpClient();
      StringWriter trace = new StringWriter();
      client.TraceWriter = trace;
      // The control connection goes through the HTTP proxy by means of CONNECT.
      client.Proxy = new HttpProxyClient( FtpTestServer.Host, FtpTestServer.ProxyPort );
      client.Connect( FtpTestServer.Host, FtpTestServer.Port );

      try
      {
        client.Login( FtpTestServer.User, FtpTestServer.Password );
        client.ChangeCurrentFolder( "/proxy" );
        MemoryStream received = new MemoryStream();
        client.ReceiveFile( "via-proxy.txt", received );
        Assert.Equal( "tunnelled", Encoding.ASCII.GetString( received.ToArray() ) );
        // ServerAddress is the proxy's endpoint, not the FTP server's.
        Assert.Equal( 8888, client.ServerAddress.Port );
        Assert.Contains( "> CONNECT 127.0.0.1:2121", trace.ToString() );
        Assert.Contains( "< HTTP/1.", trace.ToString() );
      }
      finally
      {
        client.Disconnect();
      }

      // A proxy that refuses the destination.
      FtpClient refused = new FtpClient();
      refused.Proxy = new HttpProxyClient( FtpTestServer.Host, FtpTestServer.ProxyPort );
      // The proxy's HTTP error reply is thrown as an HttpReplyException, which is also an
      // FtpException.
      Exception exception = Assert.ThrowsAny<FtpException>( () => refused.Connect( FtpTestServer.Host, 1 ) );
      Assert.IsType<HttpReplyException>( exception );
    }

    [Fact]
    public void TransfersInModeZ()
    {
      FtpTestServer.EnsureStarted();
      FtpTestServer.RegisterFeatureLicense();
      string serverFolder = FtpTestServer.CreateServerFolder( FtpTestServer.FolderA, "modez" );
      // 5000 copies of a 26-byte line make 130000 bytes of repeated text.
      byte[] content = Encoding.ASCII.GetBytes( string.Concat( Enumerable.Repeat( "compressible line of text\n", 5000 ) ) );
      FtpClient client = FtpTestServer.Connect( "modez" );
      StringWriter trace = new StringWriter();
      client.TraceWriter = trace;

      try
      {
        // MODE Z is set once, and both the upload and the download below use it.
        client.ChangeTransferMode( TransferMode.ZLibCompressed );
        Assert.Equal( TransferMode.ZLibCompressed, client.TransferMode );
        client.SendFile( new MemoryStream( content ), "z.txt" );
        // The bytes on the server's disk match the original, so the compressed upload is stored
        // uncompressed.
        Assert.Equal( content, File.ReadAllBytes( Path.Combine( serverFolder, "z.txt" ) ) );

        MemoryStream back = new MemoryStream();
        client.ReceiveFile( "z.txt", back );
        Assert.Equal( content, back.ToArray() );
        Assert.Contains( "z.txt", client.GetFolderContents().Cast<FtpItemInfo>().Select( i => i.Name ) );
        Assert.Contains( "> MODE Z", trace.ToString() );
      }
      finally
      {
        client.Disconnect();
      }
    }
  }
}
