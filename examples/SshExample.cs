using System;
using System.ComponentModel;
using System.IO;
using System.Net.Sockets;
using System.Text;
using Xceed.SSH.Client;
using Xceed.SSH.Core;
using Xceed.SSH.SFtp;

namespace Examples
{
  /// <summary>
  /// Runs a command on an SSH server, or lists an SFTP folder:
  ///   Examples.exe ssh host port user password "command"
  ///   Examples.exe ssh host port user password --sftp /folder
  /// The command's output and error go to this program's, and its exit status is returned.
  /// </summary>
  public static class SshExample
  {
    public static int Run( string[] args )
    {
      int port;

      if( ( args.Length < 5 ) || !int.TryParse( args[ 1 ], out port ) || ( ( args[ 4 ] == "--sftp" ) && ( args.Length < 6 ) ) )
      {
        Console.Error.WriteLine( "usage: Examples.exe ssh host port user password (\"command\" | --sftp /folder)" );
        return 2;
      }

      try
      {
        using( SSHClient ssh = new SSHClient() )
        {
          ssh.Connect( args[ 0 ], port );
          ssh.Authenticate( args[ 2 ], args[ 3 ] );

          try
          {
            if( args[ 4 ] == "--sftp" )
              return SshExample.List( ssh, args[ 5 ] );

            using( ExecuteCommandSession session = new ExecuteCommandSession( ssh ) )
            {
              // The streams are asked for before the command starts: data that comes before is not kept.
              Stream output = session.GetOutputStream();
              Stream error = session.GetErrorStream();
              session.Connect( args[ 4 ] );

              // The error stream is read on another thread, so neither stream fills its window.
              System.Threading.Thread errorThread = new System.Threading.Thread( () => error.CopyTo( Console.OpenStandardError() ) );
              errorThread.Start();

              using( Stream console = Console.OpenStandardOutput() )
              {
                output.CopyTo( console );
              }

              errorThread.Join();
              session.SessionCompletedWaitHandle.WaitOne();

              return session.ExitStatus ?? 0;
            }
          }
          finally
          {
            ssh.Disconnect();
          }
        }
      }
      catch( LicenseException exception )
      {
        Console.Error.WriteLine( "Licence: " + exception.Message );
        return 1;
      }
      catch( Exception exception ) when( ( exception is SSHException ) || ( exception is SocketException ) )
      {
        Console.Error.WriteLine( "SSH error: " + exception.Message );
        return 1;
      }
    }

    private static int List( SSHClient ssh, string folder )
    {
      SFtpClient sftp = new SFtpClient();
      sftp.Connect( ssh );

      try
      {
        foreach( NameResponsePayload chunk in sftp.ReadDirectory( folder ) )
        {
          foreach( FilenameAttributesPair item in chunk.FilenameAttributesPairs )
          {
            if( ( item.Filename == "." ) || ( item.Filename == ".." ) )
              continue;

            Console.WriteLine( "{0,-9} {1,12} {2:yyyy-MM-dd HH:mm} {3}",
              item.Attributes.Type, item.Attributes.Size, item.Attributes.ModifyDateTime, item.Filename );
          }
        }
      }
      finally
      {
        sftp.Disconnect();
      }

      return 0;
    }
  }
}
