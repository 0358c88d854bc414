using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace Xceed.SSH.Client.Tests
{
  public class CommandTests
  {
    [Fact]
    public void RunsACommandWithItsOutputErrorAndExitStatus()
    {
      using( SSHClient ssh = SshTestServer.Connect() )
      {
        using( ExecuteCommandSession session = new ExecuteCommandSession( ssh ) )
        {
          // The streams are asked for first: data that comes before is not kept.
          Stream output = session.GetOutputStream();
          Stream error = session.GetErrorStream();
          // The command writes one line to each stream and exits with 3, so output, error and
          // status are each checked on their own.
          session.Connect( "echo out; echo err 1>&2; exit 3" );

          // ReadToEnd returns once the stream ends. The wait below bounds the session's completion
          // at 20 seconds so a stuck session fails.
          Assert.Equal( "out\n", new StreamReader( output ).ReadToEnd() );
          Assert.Equal( "err\n", new StreamReader( error ).ReadToEnd() );
          Assert.True( session.SessionCompletedWaitHandle.WaitOne( 20000 ) );
          Assert.Equal( 3, session.ExitStatus );
        }

        // A second command on the same connection, through ExecuteCommand.
        using( ExecuteCommandSession session = new ExecuteCommandSession( ssh ) )
        {
          // ExecuteCommand returns the command's exit status.
          Assert.Equal( 0, session.ExecuteCommand( "true", null ) );
        }

        ssh.Disconnect();
        Assert.False( ssh.Connected );
      }
    }

    [Fact]
    public void ASessionRunsAgainAfterItsDisconnect()
    {
      using( SSHClient ssh = SshTestServer.Connect() )
      using( ExecuteCommandSession session = new ExecuteCommandSession( ssh ) )
      {
        Stream output = session.GetOutputStream();
        Assert.Equal( 3, session.ExecuteCommand( "exit 3", null ) );
        session.Disconnect();

        // The disconnect closed the stream; its user closes it again.
        output.Dispose();

        // The same session object runs a second command and reports that command's status.
        Assert.Equal( 4, session.ExecuteCommand( "exit 4", null ) );
      }
    }

    [Fact]
    public void AnInteractiveShellAnswersItsInput()
    {
      using( SSHClient ssh = SshTestServer.Connect() )
      using( ExecuteCommandSession session = new ExecuteCommandSession( ssh ) )
      {
        StreamReader output = new StreamReader( session.GetOutputStream() );
        session.Connect( "sh" );

        Stream input = session.GetInputStream();
        byte[] line = Encoding.ASCII.GetBytes( "echo $((6 * 7))\n" );
        input.Write( line, 0, line.Length );

        // The shell computes 6 * 7, so reading 42 shows the input reached it.
        Assert.Equal( "42", output.ReadLine() );

        line = Encoding.ASCII.GetBytes( "exit 5\n" );
        input.Write( line, 0, line.Length );

        // After exit 5 the output ends, so ReadLine gives null.
        Assert.Null( output.ReadLine() );
        Assert.True( session.SessionCompletedWaitHandle.WaitOne( 20000 ) );
        Assert.Equal( 5, session.ExitStatus );
      }
    }

    /// <summary>
    /// A write from inside a buffer, then Stream.CopyTo's 80 KB writes, each more than the server
    /// takes in one packet (32 KB): every byte reaches the command, which hashes the 3 MB.
    /// </summary>
    [Fact]
    public void EveryByteWrittenToTheInputReachesTheCommand()
    {
      // 3 × 1024 × 1024 = 3,145,728 bytes.
      const int Size = 3 * 1024 * 1024;
      byte[] data = new byte[ Size ];
      // A fixed seed gives the same data, and so the same hash, on each run.
      new Random( 11 ).NextBytes( data );
      string hash = BitConverter.ToString( SHA256.Create().ComputeHash( data ) ).Replace( "-", string.Empty ).ToLowerInvariant();

      using( SSHClient ssh = SshTestServer.Connect() )
      using( ExecuteCommandSession session = new ExecuteCommandSession( ssh ) )
      {
        Stream output = session.GetOutputStream();
        // head -c stops after Size bytes, so the command ends without the input being closed.
        session.Connect( "head -c " + Size + " | sha256sum" );
        Stream input = session.GetInputStream();
        // One byte, then 40,000 from offset 1, then the remaining 3,105,727 bytes through CopyTo.
        input.Write( data, 0, 1 );
        input.Write( data, 1, 40000 );
        new MemoryStream( data, 40001, Size - 40001 ).CopyTo( input );

        Assert.True( session.SessionCompletedWaitHandle.WaitOne( 30000 ) );
        // sha256sum prints the hash, two spaces and "-" for its standard input.
        Assert.Equal( hash + "  -\n", new StreamReader( output ).ReadToEnd() );
      }
    }
  }
}
