using System;
using System.IO;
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
          session.Connect( "echo out; echo err 1>&2; exit 3" );

          Assert.Equal( "out\n", new StreamReader( output ).ReadToEnd() );
          Assert.Equal( "err\n", new StreamReader( error ).ReadToEnd() );
          Assert.True( session.SessionCompletedWaitHandle.WaitOne( 20000 ) );
          Assert.Equal( 3, session.ExitStatus );
        }

        // A second command on the same connection, through ExecuteCommand.
        using( ExecuteCommandSession session = new ExecuteCommandSession( ssh ) )
        {
          Assert.Equal( 0, session.ExecuteCommand( "true", null ) );
        }

        ssh.Disconnect();
        Assert.False( ssh.Connected );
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

        Assert.Equal( "42", output.ReadLine() );

        line = Encoding.ASCII.GetBytes( "exit 5\n" );
        input.Write( line, 0, line.Length );

        Assert.Null( output.ReadLine() );
        Assert.True( session.SessionCompletedWaitHandle.WaitOne( 20000 ) );
        Assert.Equal( 5, session.ExitStatus );
      }
    }
  }
}
