using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Xceed.Ftp.Tests
{
  public class ServerToServerTests
  {
    [Fact]
    public void CopiesAFileBetweenTwoServersWithFxp()
    {
      string source = FtpTestServer.CreateServerFolder( FtpTestServer.FolderA, "fxp-source" );
      string target = FtpTestServer.CreateServerFolder( FtpTestServer.FolderB, "fxp-target" );
      // The byte cast wraps, so the content cycles through 0 to 255: i = 256 gives 0, i = 300
      // gives 44.
      byte[] content = Enumerable.Range( 0, 100000 ).Select( i => ( byte )i ).ToArray();
      File.WriteAllBytes( Path.Combine( source, "big.bin" ), content );

      FtpClient sourceClient = FtpTestServer.Connect( "fxp-source" );
      // The target is on the second port, so the copy goes between two servers.
      FtpClient targetClient = new FtpClient();
      targetClient.Connect( FtpTestServer.Host, FtpTestServer.SecondPort );
      targetClient.Login( FtpTestServer.User, FtpTestServer.Password );
      targetClient.ChangeCurrentFolder( "/fxp-target" );

      try
      {
        // The source listens (PASV), the target connects to it (PORT)...
        sourceClient.FxpPassiveTransfer = true;
        // Arguments run source client and file, then target client and file.
        FtpClient.FxpCopy( sourceClient, "big.bin", targetClient, "copy1.bin" );
        Assert.Equal( content, File.ReadAllBytes( Path.Combine( target, "copy1.bin" ) ) );

        // ... or the reverse.
        sourceClient.FxpPassiveTransfer = false;
        FtpClient.FxpCopy( sourceClient, "big.bin", targetClient, "copy2.bin" );
        Assert.Equal( content, File.ReadAllBytes( Path.Combine( target, "copy2.bin" ) ) );

        // Both sessions stay usable.
        Assert.Equal( "/fxp-source", sourceClient.GetCurrentFolder() );
        // Two entries: copy1.bin and copy2.bin.
        Assert.Equal( 2, targetClient.GetFolderContents().Count );

        // Different representation types cannot be exchanged.
        targetClient.RepresentationType = RepresentationType.Ascii;
        // The source stays binary while the target is ASCII, so the copy is refused.
        Assert.Throws<FtpException>( () => FtpClient.FxpCopy( sourceClient, "big.bin", targetClient, "copy3.bin" ) );
      }
      finally
      {
        sourceClient.Disconnect();
        targetClient.Disconnect();
      }
    }

    [Fact]
    public void FxpContextRules()
    {
      // Arguments are pairs: protection, representation and mode, source first. Null means the
      // pair may be copied.
      Assert.Null( FtpClient.CreateFxpCopyContextException( DataChannelProtection.Clear, DataChannelProtection.Clear, RepresentationType.Binary, RepresentationType.Binary, TransferMode.Stream, TransferMode.Stream ) );
      Assert.NotNull( FtpClient.CreateFxpCopyContextException( DataChannelProtection.Clear, DataChannelProtection.Private, RepresentationType.Binary, RepresentationType.Binary, TransferMode.Stream, TransferMode.Stream ) );
      // A difference in transfer mode alone is enough to refuse.
      Assert.NotNull( FtpClient.CreateFxpCopyContextException( DataChannelProtection.Clear, DataChannelProtection.Clear, RepresentationType.Binary, RepresentationType.Binary, TransferMode.Stream, TransferMode.ZLibCompressed ) );
    }
  }
}
