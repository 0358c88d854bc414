using System;
using System.Collections.Generic;
using System.IO;
using Xceed.SSH.Core;
using Xceed.SSH.Protocols;
using Xunit;

namespace Xceed.SSH.Tests
{
  public class AuthenticationTests
  {
    [Fact]
    public void WrongPasswordIsRefusedThenTheRightOneAccepted()
    {
      using( TestConnection connection = new TestConnection() )
      {
        connection.Connect();

        SSHAuthenticationFailedException refused = Assert.Throws<SSHAuthenticationFailedException>(
          () => connection.Authentication.Authenticate( "ssh-connection", SSHTestServer.User, "not-the-password" ) );
        Assert.Equal( "password", refused.AuthenticationMethod );
        Assert.Contains( "password", refused.AuthenticationsThatCanContinue );
        Assert.Contains( "publickey", refused.AuthenticationsThatCanContinue );

        connection.AuthenticateWithPassword( SSHTestServer.Password );
        Assert.True( connection.Connection.IsConnected );
      }
    }

    [Fact]
    public void NoneMethodListsTheServerMethods()
    {
      using( TestConnection connection = new TestConnection() )
      {
        connection.Connect();

        SSHAuthenticationFailedException refused = Assert.Throws<SSHAuthenticationFailedException>(
          () => connection.Authentication.Authenticate( "ssh-connection", SSHTestServer.User ) );
        Assert.Equal( new string[] { "publickey", "password", "keyboard-interactive" }, refused.AuthenticationsThatCanContinue.ToArray() );
      }
    }

    [Fact]
    public void PublicKeyFromAPuttyKeySigns()
    {
      using( TestConnection connection = new TestConnection() )
      {
        connection.Connect();

        PuttyKeyData key = new PuttyKeyData( Path.Combine( SSHTestServer.Root, "user_rsa.ppk" ) );
        connection.Authentication.Authenticate( "ssh-connection", SSHTestServer.User, connection.Transport.PublicKeyAlgorithmFactory, key );
        connection.ProtocolManager.GetProtocol<SSHConnectionProtocol>( true, true );

        SSHConnectionProtocolChannel channel = connection.Connection.OpenInteractiveSessionChannel( 65536, 32768, 65536, 32768 );
        connection.Connection.CloseChannel( channel );
      }
    }

    [Fact]
    public void KeyboardInteractiveAnswersThePamPrompt()
    {
      using( TestConnection connection = new TestConnection() )
      {
        connection.Connect();

        List<string> prompts = new List<string>();
        SSHAuthenticationProtocol.KeyBoardInteractiveAuthenticationHandler answer = delegate( string user,
          UserAuthenticationKeyboardInteractiveInfoRequestPayload request, UserAuthenticationKeyboardInteractiveInfoResponsePayload response )
        {
          Assert.Equal( SSHTestServer.User, user );

          for( int i = 0; i < request.NumPrompts; i++ )
          {
            prompts.Add( request.Prompts[ i ] );
            Assert.False( request.Echoes[ i ] );
            response.Responses[ i ] = SSHTestServer.Password;
          }
        };

        connection.Authentication.Authenticate( "ssh-connection", SSHTestServer.User, (IList<string>)null, answer );
        Assert.Equal( new string[] { "Password: " }, prompts.ToArray() );
      }
    }

    /// <summary>
    /// The public and private blobs of an unencrypted PuTTY v2 key file (the Client's
    /// PuTTYPrivateKeyFile reads these files in full).
    /// </summary>
    private sealed class PuttyKeyData : ISSHPublicKeyAuthenticationData
    {
      private readonly SshRsaPublicKeyPayload m_public = new SshRsaPublicKeyPayload();
      private readonly SshRsaPrivateKeyPayload m_private = new SshRsaPrivateKeyPayload();

      public PuttyKeyData( string path )
      {
        string[] lines = File.ReadAllLines( path );
        m_public.ReadPayload( PuttyKeyData.ReadBlob( lines, "Public-Lines:" ) );
        m_private.ReadPayload( PuttyKeyData.ReadBlob( lines, "Private-Lines:" ) );
      }

      private static byte[] ReadBlob( string[] lines, string header )
      {
        int start = Array.FindIndex( lines, delegate( string line ) { return line.StartsWith( header, StringComparison.Ordinal ); } );
        int count = int.Parse( lines[ start ].Substring( header.Length ).Trim() );
        return Convert.FromBase64String( string.Join( string.Empty, lines, start + 1, count ) );
      }

      public void Reset() { }
      public ISSHEncryptionAlgorithmFactory EncryptionAlgorithmFactory { get; set; }
      public string PublicKeyAlgorithmString { get { return "ssh-rsa"; } }
      public SshPublicKeyPayload PublicKeyPayload { get { return m_public; } }
      public SshPrivateKeyPayload PrivateKeyPayload { get { return m_private; } }
    }
  }
}
