using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace Xceed.Ftp.Tests
{
  public class ConnectionTests
  {
    [Fact]
    public void ConnectsLogsInAndRefusesAWrongPassword()
    {
      FtpTestServer.EnsureStarted();

      FtpClient client = new FtpClient();
      client.Connect( FtpTestServer.Host, FtpTestServer.Port );
      Assert.True( client.Connected );
      client.Login( FtpTestServer.User, FtpTestServer.Password );
      Assert.Equal( "/", client.GetCurrentFolder() );
      client.Disconnect();
      Assert.False( client.Connected );

      // "host:port" in the host name.
      FtpClient embedded = new FtpClient();
      // The port parsed from the host name replaces the default port.
      embedded.Connect( FtpTestServer.Host + ":" + FtpTestServer.Port );
      Assert.Equal( FtpTestServer.Port, embedded.ServerAddress.Port );
      embedded.Disconnect();
      // A port that is not a number is an argument error, not a connection error.
      Assert.Throws<ArgumentException>( () => new FtpClient().Connect( FtpTestServer.Host + ":21x" ) );

      FtpClient wrong = new FtpClient();
      wrong.Connect( FtpTestServer.Host, FtpTestServer.Port );
      FtpReplyException exception = Assert.Throws<FtpReplyException>( () => wrong.Login( FtpTestServer.User, "not-the-password" ) );
      // 530 is the FTP reply for a login that was refused.
      Assert.Equal( 530, exception.Reply.ReplyCode );
      wrong.Disconnect();
    }

    [Fact]
    public void ASilentServerTimesOutAndABusyClientRefusesASecondOperation()
    {
      FtpTestServer.EnsureStarted();

      // A listener that accepts the connection but never sends the greeting.
      TcpListener silent = new TcpListener( IPAddress.Loopback, 0 );
      // Port 0 lets the system pick a free port; LocalEndpoint gives the port it chose.
      silent.Start();

      try
      {
        FtpClient client = new FtpClient();
        // A small timeout keeps the wait for the missing greeting short.
        client.Timeout = 1;
        Assert.Throws<FtpTimeoutException>( () => client.Connect( FtpTestServer.Host, ( ( IPEndPoint )silent.LocalEndpoint ).Port ) );
        Assert.False( client.Connected );
      }
      finally
      {
        silent.Stop();
      }

      FtpClient busy = FtpTestServer.Connect( null );

      try
      {
        using( Stream upload = busy.GetUploadStream( "busy.txt", false ) )
        {
          // While the upload stream is open the client is busy and refuses other commands.
          // Disposing the stream frees it again.
          Assert.True( busy.Busy );
          Assert.Throws<FtpInvalidStateException>( () => busy.GetCurrentFolder() );
        }

        Assert.Equal( "/", busy.GetCurrentFolder() );
      }
      finally
      {
        busy.Disconnect();
      }

      // After Disconnect, commands fail with the same invalid-state exception instead of a network
      // error.
      Assert.Throws<FtpInvalidStateException>( () => busy.GetFolderContents() );
    }

    [Fact]
    public void AGreetingWhoseLineEndArrivesInTwoReadsLeavesTheNextReplyIntact()
    {
      FtpTestServer.EnsureStarted();

      // A scripted server that sends the greeting's CR and LF in two writes.
      TcpListener server = new TcpListener( IPAddress.Loopback, 0 );
      server.Start();
      Thread script = new Thread( () =>
      {
        using( TcpClient peer = server.AcceptTcpClient() )
        {
          NetworkStream stream = peer.GetStream();
          StreamReader reader = new StreamReader( stream, Encoding.ASCII );
          Action<string> send = text => { byte[] bytes = Encoding.ASCII.GetBytes( text ); stream.Write( bytes, 0, bytes.Length ); stream.Flush(); };
          send( "220 ready\r" );
          // The pause makes the LF arrive in a separate read from the CR.
          Thread.Sleep( 300 );
          send( "\n" );
          string line;

          while( ( line = reader.ReadLine() ) != null )
            send( line.StartsWith( "USER" ) ? "331 password\r\n" : line.StartsWith( "PASS" ) ? "230 in\r\n" : "221 bye\r\n" );
        }
      } );
      // A background thread cannot keep the test process alive if the script never ends.
      script.IsBackground = true;
      script.Start();

      try
      {
        FtpClient client = new FtpClient();
        client.Timeout = 5;
        client.Connect( FtpTestServer.Host, ( ( IPEndPoint )server.LocalEndpoint ).Port );
        // Login only gets the right replies if the late LF was taken as the end of the greeting
        // and not as the start of the next reply.
        client.Login( "user", "secret" );
        client.Disconnect();
      }
      finally
      {
        server.Stop();
      }
    }

    [Fact]
    public void RepliesEndOnTheirFinalLine()
    {
      FtpReply reply = new FtpReply();
      reply.AddLine( "211-Features:" );
      reply.AddLine( " MDTM" );
      // A hyphen after the code marks a reply with more lines. Only a line with the same code
      // followed by a space ends it.
      Assert.Equal( FtpReplyType.Incomplete, reply.Type );
      reply.AddLine( "211 End" );
      Assert.Equal( FtpReplyType.PositiveCompletion, reply.Type );
      Assert.Equal( 211, reply.ReplyCode );
      Assert.Equal( "End", reply.Message );
      Assert.Equal( 3, reply.Lines.Count );
      // A reply that is complete refuses more lines.
      Assert.Throws<FtpInvalidStateException>( () => reply.AddLine( "211 Again" ) );

      // 3yz replies are complete too (USER, RNFR and REST wait for the next command).
      FtpReply intermediate = new FtpReply();
      // A single 331 line is already a complete reply.
      intermediate.AddLine( "331 Password required" );
      Assert.Equal( FtpReplyType.PositiveIntermediate, intermediate.Type );

      FtpReply mismatch = new FtpReply();
      mismatch.AddLine( "250-first" );
      // The last line must carry the code of the first line.
      Assert.Throws<ArgumentException>( () => mismatch.AddLine( "251 last" ) );
    }
  }
}
