using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Xceed.SSH.Core;

namespace Xceed.SSH.Protocols
{
  /// <summary>
  /// The user authentication protocol of RFC 4252 (none, password, publickey) and the
  /// keyboard-interactive method of RFC 4256.
  /// </summary>
  public class SSHAuthenticationProtocol : SSHProtocol
  {
    public const string NoneMethod = "none";
    public const string PasswordMethod = "password";
    public const string PublicKeyMethod = "publickey";
    public const string KeyboardInteractiveMethod = "keyboard-interactive";

    public delegate void KeyBoardInteractiveAuthenticationHandler( string userName,
      UserAuthenticationKeyboardInteractiveInfoRequestPayload requestPayload,
      UserAuthenticationKeyboardInteractiveInfoResponsePayload responsePayload );

    public delegate void BannerReceivedEventHandler( string message, string languageTag );

    public event BannerReceivedEventHandler BannerReceived;

    protected SSHPacketIOManager PacketIOManagerInternal;

    protected override void DoConnect( SSHConnectionManager connectionManager )
    {
      this.PacketIOManagerInternal = connectionManager.PacketIOManager;
      // Message 60 is left out here because its meaning depends on the method in progress; it is
      // registered only while keyboard-interactive runs.
      this.PacketIOManagerInternal.AddPacketPayloadType<UserAuthenticationFailurePayload>( 51 );
      this.PacketIOManagerInternal.AddPacketPayloadType<UserAuthenticationSuccessPayload>( 52 );
      this.PacketIOManagerInternal.AddPacketPayloadType<UserAuthenticationBannerPayload>( 53, this.OnBannerPacketReceived, SSHPacketIOManager.PacketHandlerPriorityNormal );
    }

    protected override void DoDisconnect()
    {
      this.PacketIOManagerInternal.RemovePacketHandlers( this.OnBannerPacketReceived );
      // 60 is removed as well, in case disconnection happens during a keyboard-interactive
      // exchange.
      this.PacketIOManagerInternal.RemovePacketPayloadTypes( 51, 52, 53, 60 );
      this.PacketIOManagerInternal = null;
    }

    public void Authenticate( string serviceName, string userName )
    {
      UserAuthenticationRequestPayload request = new UserAuthenticationRequestPayload( userName, serviceName, NoneMethod );
      this.SendAndWait( request, null );
    }

    public void Authenticate( string serviceName, string userName, string password )
    {
      UserAuthenticationRequestPayload request = new UserAuthenticationRequestPayload( userName, serviceName, PasswordMethod );
      MemoryStream fields = new MemoryStream();
      // FALSE means this is not a password change, so only one password follows.
      SSHBool.Write( false, fields );
      // A null password goes out as an empty string.
      SSHString.Write( password ?? string.Empty, Encoding.UTF8, fields );
      request.MethodFields = fields.ToArray();

      this.SendAndWait( request, null );
    }

    /// <summary>
    /// Signs the request with the user's key (RFC 4252 section 7). An RSA key is offered with the
    /// SHA-2 signatures first (RFC 8332), then ssh-rsa, while the server refuses them and lets
    /// publickey continue.
    /// </summary>
    public void Authenticate( string serviceName, string userName, ISSHPublicKeyAlgorithmFactory publicKeyAlgorithmFactory, ISSHPublicKeyAuthenticationData publicKeyAuthenticationData )
    {
      if( ( publicKeyAuthenticationData == null ) || ( publicKeyAuthenticationData.PublicKeyPayload == null ) || ( publicKeyAuthenticationData.PrivateKeyPayload == null ) )
        throw new SSHPublicKeyAuthenticationDataException( "No usable key was given for public key authentication." );

      string keyFormat = publicKeyAuthenticationData.PublicKeyAlgorithmString;
      // An ssh-rsa key is tried as rsa-sha2-256, then rsa-sha2-512, then ssh-rsa; any other key is
      // tried only under its own format name.
      string[] algorithmNames = ( keyFormat == SSHPublicKeyMethods.SshRsaPublicKeyAlgorithm )
        ? new string[] { SSHPublicKeyMethods.SshRsaSha256PublicKeyAlgorithm, SSHPublicKeyMethods.SshRsaSha512PublicKeyAlgorithm, keyFormat }
        : new string[] { keyFormat };

      SSHAuthenticationFailedException lastFailure = null;

      foreach( string algorithmName in algorithmNames )
      {
        ISSHPublicKeyAlgorithm algorithm = publicKeyAlgorithmFactory.Create( algorithmName );

        // Names the factory cannot create are skipped; if all of them are skipped, the final throw
        // reports the key format.
        if( algorithm == null )
          continue;

        try
        {
          this.SendAndWait( this.CreateSignedRequest( serviceName, userName, algorithmName, algorithm, publicKeyAuthenticationData ), null );
          return;
        }
        catch( SSHAuthenticationPartialSuccessException )
        {
          // Partial success means the key was accepted and another method is now required, so the
          // remaining signature algorithms are not tried.
          throw;
        }
        catch( SSHAuthenticationFailedException ex )
        {
          lastFailure = ex;

          // Once the server no longer lists publickey, retrying with another signature cannot
          // succeed.
          if( !ex.AuthenticationsThatCanContinue.Contains( PublicKeyMethod ) )
            throw;
        }
      }

      // The server's last refusal is more useful to the caller than the generic message below.
      if( lastFailure != null )
        throw lastFailure;

      throw new SSHPublicKeyAuthenticationDataException( "No public key algorithm can use a {0} key.", keyFormat );
    }

    public void Authenticate( string serviceName, string userName, IList<string> submethods, KeyBoardInteractiveAuthenticationHandler handler )
    {
      UserAuthenticationRequestPayload request = new UserAuthenticationRequestPayload( userName, serviceName, KeyboardInteractiveMethod );
      MemoryStream fields = new MemoryStream();
      // An empty language tag comes first, followed by the submethods as one comma-separated list,
      // which is empty when none are given.
      SSHString.Write( string.Empty, Encoding.UTF8, fields );
      SSHString.Write( ( submethods == null ) ? string.Empty : string.Join( ",", submethods ), Encoding.UTF8, fields );
      request.MethodFields = fields.ToArray();

      // Message 60 is an info request for this method (it is PK_OK for publickey).
      this.PacketIOManagerInternal.RemovePacketPayloadTypes( 60 );
      // The registration holds only for the length of this exchange; the finally block removes it
      // even when authentication throws.
      this.PacketIOManagerInternal.AddPacketPayloadType<UserAuthenticationKeyboardInteractiveInfoRequestPayload>( 60 );

      try
      {
        this.SendAndWait( request, delegate( UserAuthenticationKeyboardInteractiveInfoRequestPayload infoRequest )
        {
          // Every response starts as an empty string, so a missing or silent handler still answers
          // each prompt with the right count.
          UserAuthenticationKeyboardInteractiveInfoResponsePayload response = new UserAuthenticationKeyboardInteractiveInfoResponsePayload( infoRequest.NumPrompts );

          if( handler != null )
            handler( userName, infoRequest, response );

          // After answering, SendAndWait keeps looping, because the server may send more info
          // requests before success or failure.
          this.PacketIOManagerInternal.SendPayload( response );
        } );
      }
      finally
      {
        this.PacketIOManagerInternal.RemovePacketPayloadTypes( 60 );
      }
    }

    protected virtual UserAuthenticationRequestPayload CreateSignedRequest( string serviceName, string userName, string algorithmName,
      ISSHPublicKeyAlgorithm algorithm, ISSHPublicKeyAuthenticationData keyData )
    {
      UserAuthenticationRequestPayload request = new UserAuthenticationRequestPayload( userName, serviceName, PublicKeyMethod );
      byte[] publicKeyBlob = keyData.PublicKeyPayload.GetPayload();

      MemoryStream fields = new MemoryStream();
      // TRUE marks a request that carries a signature, not a query that asks whether the key would
      // be accepted.
      SSHBool.Write( true, fields );
      SSHString.Write( algorithmName, Encoding.ASCII, fields );
      SSHString.Write( publicKeyBlob, fields );

      // The signed data: the session identifier, then the request up to here.
      MemoryStream signedData = new MemoryStream();
      SSHString.Write( this.ConnectionManager.SessionIdentifier, signedData );
      // MethodFields must hold the flag, the algorithm name and the key blob before Write, so the
      // signed bytes match what the server rebuilds.
      request.MethodFields = fields.ToArray();
      int count = 0;
      request.Write( signedData, ref count );

      SshSignaturePayload signature = algorithm.CreateSignaturePayload();

      using( AsymmetricAlgorithm key = algorithm.CreatePrivateKey( keyData.PublicKeyPayload, keyData.PrivateKeyPayload ) )
      using( HashAlgorithm hash = algorithm.CreateHashAlgorithm() )
      {
        // The hash is computed here and the formatter signs the hash, so the hash algorithm must
        // be the one the formatter was set up for.
        signature.Signature = algorithm.CreateSignatureFormatter( key ).CreateSignature( hash.ComputeHash( signedData.ToArray() ) );
      }

      // The signature is appended to the same fields stream, so the fields sent are the signed
      // prefix followed by the signature string.
      SSHString.Write( signature.GetPayload(), fields );
      request.MethodFields = fields.ToArray();
      return request;
    }

    private void SendAndWait( UserAuthenticationRequestPayload request, Action<UserAuthenticationKeyboardInteractiveInfoRequestPayload> onInfoRequest )
    {
      SSHPacketIOManager packetIOManager = this.PacketIOManagerInternal;
      this.ConnectionManager.TraceWriter.WriteLine( "SSHAuthenticationProtocol.Authenticate(): '{0}' for user '{1}'", request.MethodName, request.UserName );
      packetIOManager.SendPayload( request );

      while( true )
      {
        // Banners do not end the wait; their handler consumes them, so only success, failure and
        // info requests return here.
        SSHPacketPayload reply = packetIOManager.ReceivePayload( (Predicate<SSHPacketPayload>)null,
          typeof( UserAuthenticationSuccessPayload ), typeof( UserAuthenticationFailurePayload ), typeof( UserAuthenticationKeyboardInteractiveInfoRequestPayload ) );

        if( reply is UserAuthenticationSuccessPayload )
          return;

        UserAuthenticationFailurePayload failure = reply as UserAuthenticationFailurePayload;

        if( failure != null )
        {
          // Partial success gets its own exception type so that callers can move on to the next
          // method instead of giving up.
          if( failure.PartialSuccess )
            throw new SSHAuthenticationPartialSuccessException( request.MethodName, request.ServiceName, request.UserName, failure );

          throw new SSHAuthenticationFailedException( request.MethodName, request.ServiceName, request.UserName, failure,
            "The server refused the '{0}' authentication of user '{1}'. Methods that can continue: {2}.",
            request.MethodName, request.UserName, SSHNameList.ToString( failure.AuthenticationsThatCanContinue ) );
        }

        // An info request is only legal while keyboard-interactive is running, which is the only
        // case where a callback is passed.
        if( onInfoRequest == null )
          throw new SSHAuthenticationProtocolException( "Unexpected authentication message {0}.", reply.GetType().Name );

        onInfoRequest( (UserAuthenticationKeyboardInteractiveInfoRequestPayload)reply );
      }
    }

    protected bool OnBannerPacketReceived( SSHPacket packet )
    {
      UserAuthenticationBannerPayload banner = ( (SSHPacket<UserAuthenticationBannerPayload>)packet ).Payload;

      if( this.BannerReceived != null )
        this.BannerReceived( banner.Message, banner.LanguageTag );

      return true;
    }
  }

  /// <summary>
  /// SSH_MSG_USERAUTH_REQUEST: user, service, method, then the method's fields as written.
  /// </summary>
  public class UserAuthenticationRequestPayload : SSHFieldsPayload
  {
    public string UserName = string.Empty;
    public string ServiceName = string.Empty;
    public string MethodName = string.Empty;
    public byte[] MethodFields = new byte[ 0 ];

    public UserAuthenticationRequestPayload()
    {
    }

    public UserAuthenticationRequestPayload( string userName, string serviceName, string methodName )
    {
      this.UserName = userName;
      this.ServiceName = serviceName;
      this.MethodName = methodName;
    }

    public override byte ID
    {
      get { return 50; }
    }

    protected override int DoWrite( Stream stream )
    {
      // The method fields are appended raw; they already hold their own length prefixes.
      int written = WriteString( this.UserName, stream ) + WriteString( this.ServiceName, stream ) + WriteString( this.MethodName, stream );
      return written + SSHByte.Write( this.MethodFields, 0, this.MethodFields.Length, stream );
    }
  }

  public class UserAuthenticationFailurePayload : SSHFieldsPayload
  {
    public string[] AuthenticationsThatCanContinue = new string[ 0 ];
    public bool PartialSuccess;

    public override byte ID
    {
      get { return 51; }
    }

    protected override void DoRead( Stream stream, ref int count )
    {
      this.AuthenticationsThatCanContinue = SSHNameList.Read( stream, ref count );
      this.PartialSuccess = SSHBool.Read( stream, ref count );
    }

    protected override int DoWrite( Stream stream )
    {
      return SSHNameList.Write( this.AuthenticationsThatCanContinue, stream ) + SSHBool.Write( this.PartialSuccess, stream );
    }
  }

  public class UserAuthenticationSuccessPayload : SSHFieldsPayload
  {
    public override byte ID
    {
      get { return 52; }
    }
  }

  public class UserAuthenticationBannerPayload : SSHFieldsPayload
  {
    public string Message = string.Empty;
    public string LanguageTag = string.Empty;

    public override byte ID
    {
      get { return 53; }
    }

    protected override void DoRead( Stream stream, ref int count )
    {
      this.Message = ReadString( stream, ref count );
      this.LanguageTag = ReadString( stream, ref count );
    }

    protected override int DoWrite( Stream stream )
    {
      return WriteString( this.Message, stream ) + WriteString( this.LanguageTag, stream );
    }
  }

  /// <summary>
  /// SSH_MSG_USERAUTH_INFO_REQUEST (RFC 4256 section 3.2).
  /// </summary>
  public class UserAuthenticationKeyboardInteractiveInfoRequestPayload : SSHFieldsPayload
  {
    public string Name = string.Empty;
    public string Instruction = string.Empty;
    public string LanguageTag = string.Empty;
    public string[] Prompts = new string[ 0 ];
    public bool[] Echoes = new bool[ 0 ];

    public int NumPrompts
    {
      get { return this.Prompts.Length; }
    }

    public override byte ID
    {
      get { return 60; }
    }

    protected override void DoRead( Stream stream, ref int count )
    {
      this.Name = ReadString( stream, ref count );
      this.Instruction = ReadString( stream, ref count );
      this.LanguageTag = ReadString( stream, ref count );

      // This one count sizes both arrays, so Prompts and Echoes always have the same length after
      // a read.
      int prompts = SSHUInt32.Read( stream, ref count );
      this.Prompts = new string[ prompts ];
      this.Echoes = new bool[ prompts ];

      for( int i = 0; i < prompts; i++ )
      {
        this.Prompts[ i ] = ReadString( stream, ref count );
        this.Echoes[ i ] = SSHBool.Read( stream, ref count );
      }
    }

    protected override int DoWrite( Stream stream )
    {
      int written = WriteString( this.Name, stream ) + WriteString( this.Instruction, stream ) + WriteString( this.LanguageTag, stream );
      written += SSHUInt32.Write( this.Prompts.Length, stream );

      for( int i = 0; i < this.Prompts.Length; i++ )
        written += WriteString( this.Prompts[ i ], stream ) + SSHBool.Write( this.Echoes[ i ], stream );

      return written;
    }
  }

  /// <summary>
  /// SSH_MSG_USERAUTH_INFO_RESPONSE: one response for each prompt, empty until set.
  /// </summary>
  public class UserAuthenticationKeyboardInteractiveInfoResponsePayload : SSHFieldsPayload
  {
    public string[] Responses;

    public UserAuthenticationKeyboardInteractiveInfoResponsePayload()
      : this( 0 )
    {
    }

    public UserAuthenticationKeyboardInteractiveInfoResponsePayload( int promptCount )
    {
      this.Responses = new string[ promptCount ];

      for( int i = 0; i < promptCount; i++ )
        this.Responses[ i ] = string.Empty;
    }

    public override byte ID
    {
      get { return 61; }
    }

    protected override int DoWrite( Stream stream )
    {
      // The count written comes from Responses and must equal the NumPrompts of the request being
      // answered.
      int written = SSHUInt32.Write( this.Responses.Length, stream );

      foreach( string response in this.Responses )
        written += WriteString( response, stream );

      return written;
    }
  }
}
