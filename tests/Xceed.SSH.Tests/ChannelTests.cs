using System;
using System.IO;
using System.Text;
using Xceed.SSH.Core;
using Xceed.SSH.Protocols;
using Xunit;

namespace Xceed.SSH.Tests
{
  public class ChannelTests
  {
    [Fact]
    public void CommandGivesOutputErrorAndExitStatus()
    {
      using( TestConnection connection = new TestConnection() )
      {
        connection.Connect();
        connection.AuthenticateWithPassword( SSHTestServer.Password );

        SSHConnectionProtocolChannel channel = connection.Connection.OpenInteractiveSessionChannel( 65536, 32768, 65536, 32768 );
        Assert.Equal( SSHConnectionProtocolChannelState.Open, channel.State );
        connection.Connection.StartCommand( channel, "echo out; echo err 1>&2; exit 3" );

        string output = Encoding.ASCII.GetString( ChannelTests.ReadAll<ChannelDataPayload>( connection, channel ) );
        string error = Encoding.ASCII.GetString( ChannelTests.ReadAll<ChannelExtendedDataPayload>( connection, channel ) );

        Assert.Equal( "out\n", output );
        Assert.Equal( "err\n", error );
        Assert.Equal( 3, channel.ChannelExitStatus.ExitStatus );
        Assert.True( channel.EofReceived );
        Assert.Equal( SSHConnectionProtocolChannelState.Closed, channel.State );
      }
    }

    /// <summary>
    /// 3 MB each way through 64 KB windows: the server's window grows as it adjusts it, ours as
    /// the data is read; EOF ends the command's input.
    /// </summary>
    [Fact]
    public void DataLargerThanTheWindowsGoesBothWays()
    {
      const int Size = 3 * 1024 * 1024;

      using( TestConnection connection = new TestConnection() )
      {
        connection.Connect();
        connection.AuthenticateWithPassword( SSHTestServer.Password );
        SSHPacketIOManager packets = connection.PacketIOManager;

        SSHConnectionProtocolChannel counter = connection.Connection.OpenInteractiveSessionChannel( 65536, 32768, 65536, 32768 );
        connection.Connection.StartCommand( counter, "wc -c" );

        byte[] chunk = new byte[ 16384 ];

        for( int sent = 0; sent < Size; sent += chunk.Length )
        {
          ChannelDataPayload data = new ChannelDataPayload();
          data.RecipientChannel = counter.RecipientChannel;
          data.SetData( chunk, 0, chunk.Length );
          counter.SendPayload( packets, data, false );
        }

        connection.Connection.SignalChannelEof( counter );
        Assert.Equal( Size.ToString(), Encoding.ASCII.GetString( ChannelTests.ReadAll<ChannelDataPayload>( connection, counter ) ).Trim() );
        Assert.Equal( 0, counter.ChannelExitStatus.ExitStatus );

        SSHConnectionProtocolChannel source = connection.Connection.OpenInteractiveSessionChannel( 65536, 32768, 65536, 32768 );
        connection.Connection.StartCommand( source, "head -c " + Size + " /dev/zero" );
        Assert.Equal( Size, ChannelTests.ReadAll<ChannelDataPayload>( connection, source ).Length );
      }
    }

    [Fact]
    public void ClosingAChannelKeepsTheConnection()
    {
      using( TestConnection connection = new TestConnection() )
      {
        connection.Connect();
        connection.AuthenticateWithPassword( SSHTestServer.Password );

        // As a session ends: EOF ends cat, then the close waits for the server's.
        SSHConnectionProtocolChannel reader = connection.Connection.OpenInteractiveSessionChannel( 65536, 32768, 65536, 32768 );
        connection.Connection.StartCommand( reader, "cat" );
        bool closedEvent = false;
        reader.ChannelClosed += delegate { closedEvent = true; };

        connection.Connection.SignalChannelEof( reader );
        connection.Connection.CloseChannel( reader );
        Assert.True( closedEvent );
        Assert.Equal( SSHConnectionProtocolChannelState.Closed, reader.State );
        Assert.Equal( 0, reader.ChannelExitStatus.ExitStatus );

        SSHConnectionProtocolChannel next = connection.Connection.OpenInteractiveSessionChannel( 65536, 32768, 65536, 32768 );
        connection.Connection.StartCommand( next, "echo again" );
        Assert.Equal( "again\n", Encoding.ASCII.GetString( ChannelTests.ReadAll<ChannelDataPayload>( connection, next ) ) );
      }
    }

    [Fact]
    public void KeysExchangedAgainKeepTheSessionGoing()
    {
      using( TestConnection connection = new TestConnection() )
      {
        connection.Connect();
        connection.AuthenticateWithPassword( SSHTestServer.Password );
        byte[] sessionIdentifier = connection.SessionIdentifier;
        byte[] firstExchangeHash = connection.Transport.ExchangeHash;

        ( (ISSHKeyExchangeProvider)connection ).KeyExchange( null );

        Assert.NotEqual( firstExchangeHash, connection.Transport.ExchangeHash );
        Assert.Same( sessionIdentifier, connection.SessionIdentifier );

        SSHConnectionProtocolChannel channel = connection.Connection.OpenInteractiveSessionChannel( 65536, 32768, 65536, 32768 );
        connection.Connection.StartCommand( channel, "echo rekeyed" );
        Assert.Equal( "rekeyed\n", Encoding.ASCII.GetString( ChannelTests.ReadAll<ChannelDataPayload>( connection, channel ) ) );
      }
    }

    /// <summary>
    /// The data of one kind the channel receives until the server closes it.
    /// </summary>
    private static byte[] ReadAll<T>( TestConnection connection, SSHConnectionProtocolChannel channel ) where T : SSHPacketPayload
    {
      MemoryStream all = new MemoryStream();

      while( true )
      {
        T payload = channel.ReceivePayload<T>( connection.PacketIOManager, connection.ReceivePayloadTimeout, false, channel.ClosedEvent );

        if( payload == null )
          return all.ToArray();

        byte[] data = ( payload is ChannelDataPayload ) ? ( (ChannelDataPayload)(object)payload ).Data : ( (ChannelExtendedDataPayload)(object)payload ).Data;
        all.Write( data, 0, data.Length );
      }
    }
  }
}
