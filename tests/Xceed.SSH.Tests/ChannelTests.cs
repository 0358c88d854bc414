using System;
using System.IO;
using System.Text;
using Xceed.SSH.Client;
using Xceed.SSH.Client.Tests;
using Xceed.SSH.Core;
using Xceed.SSH.Protocols;
using Xunit;

namespace Xceed.SSH.Tests
{
  public class ChannelTests
  {
    /// <summary>
    /// 3 MB each way through 64 KB windows: the server's window grows as it adjusts it, ours as
    /// the data is read; EOF ends the command's input, then the server closes the channel.
    /// </summary>
    [Fact]
    public void DataLargerThanTheWindowsGoesBothWays()
    {
      const int Size = 3 * 1024 * 1024;

      using( SSHClient ssh = SshTestServer.Connect() )
      {
        SSHConnectionProtocol connection = ssh.ConnectionProtocol;
        SSHPacketIOManager packets = ssh.ConnectionManager.PacketIOManager;

        // The 65,536-byte windows are far smaller than the 3 MB sent each way, so both sides must
        // adjust them many times.
        SSHConnectionProtocolChannel counter = connection.OpenInteractiveSessionChannel( 65536, 32768, 65536, 32768 );
        Assert.Equal( SSHConnectionProtocolChannelState.Open, counter.State );
        // wc -c counts the input until EOF and prints the count. Only then does head send 3 MB of
        // zeros.
        connection.StartCommand( counter, "wc -c; head -c " + Size + " /dev/zero" );

        byte[] chunk = new byte[ 16384 ];

        // 3,145,728 / 16,384 = 192 payloads. The division is exact, so exactly Size bytes go out.
        for( int sent = 0; sent < Size; sent += chunk.Length )
        {
          ChannelDataPayload data = new ChannelDataPayload();
          data.RecipientChannel = counter.RecipientChannel;
          data.SetData( chunk, 0, chunk.Length );
          counter.SendPayload( packets, data, false );
        }

        // Without EOF, wc -c never ends and nothing comes back.
        connection.SignalChannelEof( counter );
        MemoryStream all = new MemoryStream();

        // Payloads are read until null, which ends the loop once the channel is closed.
        for( ChannelDataPayload payload; ( payload = counter.ReceivePayload<ChannelDataPayload>( packets, ssh.ConnectionManager.ReceivePayloadTimeout, false, counter.ClosedEvent ) ) != null; )
          all.Write( payload.Data, 0, payload.Data.Length );

        // "3145728\n" is 8 characters, so 3,145,736 bytes in all.
        string count = Size + "\n";
        Assert.Equal( count.Length + Size, all.Length );
        Assert.Equal( count, Encoding.ASCII.GetString( all.ToArray(), 0, count.Length ) );
        Assert.Equal( 0, counter.ChannelExitStatus.ExitStatus );
        Assert.True( counter.EofReceived );
        Assert.Equal( SSHConnectionProtocolChannelState.Closed, counter.State );
      }
    }

    /// <summary>
    /// A session ended by the client: its close waits for the server's, and the connection goes
    /// on, after new keys too.
    /// </summary>
    [Fact]
    public void ClosingASessionAndExchangingKeysAgainKeepTheConnection()
    {
      using( SSHClient ssh = SshTestServer.Connect() )
      {
        using( ExecuteCommandSession session = new ExecuteCommandSession( ssh ) )
        {
          session.Connect( "cat" );
          session.Disconnect();
          // The handle is already set, because Disconnect waited for the server's close.
          Assert.True( session.SessionCompletedWaitHandle.WaitOne( 0 ) );
        }

        byte[] sessionIdentifier = ssh.ConnectionManager.SessionIdentifier;
        byte[] firstExchangeHash = ssh.TransportLayerProtocol.ExchangeHash;
        // New keys give a new exchange hash, but the session identifier stays the first one, the
        // very same array.
        ssh.ReExchangeKeys();
        Assert.NotEqual( firstExchangeHash, ssh.TransportLayerProtocol.ExchangeHash );
        Assert.Same( sessionIdentifier, ssh.ConnectionManager.SessionIdentifier );

        using( ExecuteCommandSession session = new ExecuteCommandSession( ssh ) )
        {
          // A new session after the key exchange still runs a command.
          Stream output = session.GetOutputStream();
          session.Connect( "echo again" );
          Assert.Equal( "again\n", new StreamReader( output ).ReadToEnd() );
        }
      }
    }
  }
}
