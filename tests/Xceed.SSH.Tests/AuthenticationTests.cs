using System;
using System.Collections.Generic;
using System.IO;
using Xceed.SSH.Client;
using Xceed.SSH.Client.Tests;
using Xceed.SSH.Protocols;
using Xunit;

namespace Xceed.SSH.Tests
{
  public class AuthenticationTests
  {
    [Fact]
    public void WrongPasswordIsRefusedThenTheRightOneAccepted()
    {
      SshTestServer.EnsureStarted();

      using( SSHClient ssh = new SSHClient() )
      {
        ssh.Connect( SshTestServer.Host, SshTestServer.Port );
        // The methods come in the order the server lists them.
        Assert.Equal( new string[] { "publickey", "password", "keyboard-interactive" }, ssh.GetSupportedAuthenticationMethods( SshTestServer.User ) );

        SSHAuthenticationFailedException refused = Assert.Throws<SSHAuthenticationFailedException>( () => ssh.Authenticate( SshTestServer.User, "not-the-password" ) );
        // The failure names the method tried and the ones the server still accepts.
        Assert.Equal( "password", refused.AuthenticationMethod );
        Assert.Contains( "publickey", refused.AuthenticationsThatCanContinue );
        Assert.False( ssh.Authenticated );

        // The same connection takes another attempt after a refusal.
        ssh.Authenticate( SshTestServer.User, SshTestServer.Password );
        Assert.True( ssh.Authenticated );
      }
    }

    /// <summary>
    /// PuTTY v2 key files written by puttygen (servers.sh), the second one encrypted with a passphrase
    /// (a wrong one fails the file's MAC).
    /// </summary>
    [Theory]
    [InlineData( "user_rsa.ppk", null )]
    [InlineData( "user_rsa_passphrase.ppk", SshTestServer.KeyPassphrase )]
    public void PublicKeyFromAPuttyKeyFile( string keyFile, string passphrase )
    {
      SshTestServer.EnsureStarted();

      string path = Path.Combine( SshTestServer.Root, keyFile );

      if( passphrase != null )
      {
        // The wrong passphrase is tried on its own stream; the attempt below opens the file again.
        using( Stream key = File.OpenRead( path ) )
          Assert.Throws<SSHIncorrectPasswordException>( () => new PuTTYPrivateKeyFile( key, "not-the-passphrase" ) );
      }

      using( SSHClient ssh = new SSHClient() )
      using( Stream key = File.OpenRead( path ) )
      {
        ssh.Connect( SshTestServer.Host, SshTestServer.Port );
        // An unencrypted key uses the constructor without a passphrase.
        ssh.Authenticate( SshTestServer.User, ( passphrase == null ) ? new PuTTYPrivateKeyFile( key ) : new PuTTYPrivateKeyFile( key, passphrase ) );
        Assert.True( ssh.Authenticated );

        using( ExecuteCommandSession session = new ExecuteCommandSession( ssh ) )
        {
          // A command running shows the key-authenticated connection carries sessions.
          Assert.Equal( 0, session.ExecuteCommand( "true", null ) );
        }
      }
    }

    [Fact]
    public void KeyboardInteractiveAnswersThePamPrompt()
    {
      SshTestServer.EnsureStarted();

      using( SSHClient ssh = new SSHClient() )
      {
        ssh.Connect( SshTestServer.Host, SshTestServer.Port );

        List<string> prompts = new List<string>();
        // The callback fills each request's Response; here every prompt is answered with the
        // password.
        ssh.Authenticate( SshTestServer.User, delegate( string user, string name, string instruction, string languageTag, KeyboardInteractiveRequest[] requests )
        {
          Assert.Equal( SshTestServer.User, user );

          foreach( KeyboardInteractiveRequest request in requests )
          {
            prompts.Add( request.Prompt );
            // The password prompt asks for no echo.
            Assert.False( request.Echo );
            request.Response = SshTestServer.Password;
          }
        } );

        // PAM sends exactly one prompt.
        Assert.Equal( new string[] { "Password: " }, prompts.ToArray() );
        Assert.True( ssh.Authenticated );
      }
    }
  }
}
