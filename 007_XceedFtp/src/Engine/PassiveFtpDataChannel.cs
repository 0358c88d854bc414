/*
 * Opens the client side of a data connection to a given endpoint, directly or through a proxy, and
 * hands back a stream for the transfer. BeginConnect starts an IPv4 TCP connect whose callback,
 * ConnectCompleted, applies the engine's default timeout, runs any proxy handshake and TLS client
 * handshake, wraps the result with the command channel's data format and records the outcome on
 * the FtpAsyncResult. EndConnect waits for that outcome up to the default timeout and returns the
 * stream or throws. Disconnect tears down the stored stream and socket and is called from the
 * error paths of each of these methods.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using Xceed.FileSystem;
using Xceed.Ftp;

namespace Xceed.Ftp.Engine
{
  internal class PassiveFtpDataChannel : FtpDataChannel
  {
    public PassiveFtpDataChannel( FtpCommandChannel commandChannel, IPEndPoint localAddress, IPEndPoint remoteAddress )
      : base( commandChannel, localAddress )
    {
      if( remoteAddress == null )
        throw new ArgumentNullException( "remoteAddress" );

      m_remoteAddress = remoteAddress;
    }

    /// <summary>
    /// Each field is nulled after closing, so the repeated calls made from the error paths do
    /// nothing more; exceptions from Close are swallowed so teardown itself does not throw.
    /// </summary>
    public override void Disconnect()
    {
      try
      {
        // We do not want to do this Dispose because
        // the stream's Close will dispose it automatically!
        if( m_socketStream != null )
        {
          m_socketStream.Close();
          m_socketStream = null;
        }
      }
      catch( Exception )
      {
        // The socket might not have been connected.
      }

      // If we have a stream,
      // it should already be disposed by its Close method.
      // But if we don't have a stream,
      // we need to close the socket.
      try
      {
        if( m_socket != null )
        {
          m_socket.Close();
          m_socket = null;
        }
      }
      catch( Exception )
      {
        // The socket might not have been connected.
      }
    }

    public override IAsyncResult BeginConnect( AsyncCallback callback, object state )
    {
      Socket socket = null;
      FtpAsyncResult asyncResult = null;
      try
      {
        // Until ConnectCompleted copies it into m_socket, the new socket is held only as the
        // FtpAsyncResult's UserState.
        socket = new Socket( AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp );
        asyncResult = new FtpAsyncResult( socket, callback, state );

        // Binding first pins the outgoing connection to the requested local endpoint; with no
        // LocalAddress the operating system chooses it.
        if( this.LocalAddress != null )
        {
          socket.Bind( this.LocalAddress );
        }

        // This can be the proxy's address rather than the data endpoint; see GetRemoteAddress.
        var endPoint = this.GetRemoteAddress();

        socket.BeginConnect( endPoint, this.ConnectCompleted, asyncResult );

        return asyncResult;
      }
      catch( Exception ex )
      {
        this.Disconnect();

        if( asyncResult != null )
          asyncResult.Dispose();

        // Any setup failure reaches the caller as FtpIOException, after the async result has been
        // released.
        throw new FtpIOException( "An error occurred while connecting to the FTP server's data connection.", ex );
      }
    }

    public override System.IO.Stream EndConnect( IAsyncResult asyncResult )
    {
      FtpAsyncResult ftpAsyncResult = asyncResult as FtpAsyncResult;

      if( ftpAsyncResult == null )
        throw new ArgumentException( "An invalid IAsyncResult object was provided." );

      // The using block disposes the async result however the method leaves.
      using( ftpAsyncResult )
      {
        if( !( ftpAsyncResult.UserState is Socket ) )
          throw new FtpInternalException( "The user state should have been a Socket." );

        try
        {
          double defaultTimeout = this.CommandChannel.Engine.DefaultTimeout.TotalMilliseconds;
          // TotalMilliseconds is a double; anything above Int32.MaxValue (about 24.8 days) is
          // clamped so the cast cannot overflow, while 30 seconds simply gives 30000.
          Int32 defaultTimeoutMS = ( defaultTimeout > Int32.MaxValue ) ? Int32.MaxValue : (Int32)defaultTimeout;

          // A false return means ConnectCompleted did not complete the result within the timeout.
          if( !ftpAsyncResult.AsyncWaitHandle.WaitOne( defaultTimeoutMS, false ) )
            throw new FtpTimeoutException( "The connection to the FTP server's data channel timed-out." );

          // The exception that ConnectCompleted or CancelConnection passed to Complete is rethrown
          // here on the caller's thread.
          if( ftpAsyncResult.Error != null )
            throw ftpAsyncResult.Error;
        }
        catch
        {
          // If an error occurred, close the socket.
          this.Disconnect();
          throw;
        }

        // The as-cast yields null when ReturnValue is not a Stream.
        return ftpAsyncResult.ReturnValue as System.IO.Stream;
      }
    }

    /// <summary>
    /// Accepts only an FtpAsyncResult whose UserState is a Socket, as built by BeginConnect; it
    /// completes that result with an FtpIOException wrapping innerException and then tears the
    /// connection down.
    /// </summary>
    public override void CancelConnection( IAsyncResult asyncResult, Exception innerException )
    {
      if( asyncResult == null )
        throw new ArgumentNullException( "asyncResult" );

      var ftpAsyncResult = asyncResult as FtpAsyncResult;

      if( !( asyncResult is FtpAsyncResult ) )
        throw new ArgumentException( "An invalid IAsyncResult object was provided." );

      if( !( ftpAsyncResult.UserState is Socket ) )
        throw new ArgumentException( "An invalid IAsyncResult object was provided." );

      ftpAsyncResult.Complete( new FtpIOException( "The data connection was canceled.", innerException ), null );

      this.Disconnect();
    }

    /// <summary>
    /// The data connection's certificate is accepted only when it equals the command channel's
    /// server certificate; the SslPolicyErrors value is not consulted. A match is kept in
    /// m_serverCertificate. Returning false makes AuthenticateAsClient throw, which
    /// ConnectCompleted reports as a failed result.
    /// </summary>
    private bool OnServerCertificateValidationCallback( object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors )
    {
      if( this.CommandChannel.ServerCertificate != null )
      {
        var dataChannelCertificate = new Certificate( certificate );

        if( this.CommandChannel.ServerCertificate.Equals( dataChannelCertificate ) )
        {
          m_serverCertificate = dataChannelCertificate;
          return true;
        }
        else
          this.CommandChannel.Engine.Tracing.WriteLine( "The certificate received for the data channel does not match the certificate received for the command channel." );
      }
      else
        this.CommandChannel.Engine.Tracing.Write( "An attempt was made to accept a certificate for the data channel while the command channel's certificate is null." );

      return false;
    }

    /// <summary>
    /// Offers the command channel's client certificate whatever issuers the server lists.
    /// </summary>
    private X509Certificate OnLocalCertificateSelectionCallback( object sender, string targetHost, X509CertificateCollection localCertificates, X509Certificate remoteCertificate, string[] acceptableIssuers )
    {
      return this.CommandChannel.ClientCertificate;
    }

    /// <summary>
    /// Without a proxy, UseRemoteAddress swaps the host for the command channel's cached server
    /// address and keeps only the port from m_remoteAddress. With a proxy the socket connects to
    /// the proxy, and the real endpoint is passed later in the handshake.
    /// </summary>
    private IPEndPoint GetRemoteAddress()
    {
      if( this.CommandChannel.Proxy == null )
      {
        if( this.CommandChannel.Engine.UseRemoteAddress )
        {
          return new IPEndPoint( this.CommandChannel.CachedServerAddress.Address, m_remoteAddress.Port );
        }

        return m_remoteAddress;
      }

      return this.CommandChannel.Proxy.Address;
    }

    /// <summary>
    /// Runs as the Socket.BeginConnect callback. After the state check, every outcome is reported
    /// through Complete rather than thrown: the inner catches turn SocketException into
    /// FtpIOException and anything else, including TLS and proxy failures, into
    /// FtpInternalException, and the outer catch records it and disconnects.
    /// </summary>
    private void ConnectCompleted( IAsyncResult asyncResult )
    {
      FtpAsyncResult ftpAsyncResult = asyncResult.AsyncState as FtpAsyncResult;

      // This throw comes before the try, so it is not reported through Complete.
      if( ftpAsyncResult == null )
        throw new FtpInternalException( "Invalid state object type." );

      try
      {
        // m_socket is set before EndConnect so that Disconnect can close the socket if the connect
        // fails.
        m_socket = ftpAsyncResult.UserState as Socket;
        Socket currentSocket = m_socket;

        if( currentSocket == null )
          throw new FtpInternalException( "The user state should have been a Socket." );

        try
        {
          currentSocket.EndConnect( asyncResult );

          double defaultTimeout = this.CommandChannel.Engine.DefaultTimeout.TotalMilliseconds;
          Int32 defaultTimeoutMS = ( defaultTimeout > Int32.MaxValue ) ? Int32.MaxValue : (Int32)defaultTimeout;

          // The same clamped default timeout bounds each blocking read and write on the data
          // socket.
          currentSocket.ReceiveTimeout = defaultTimeoutMS;
          currentSocket.SendTimeout = defaultTimeoutMS;

          // With ownsSocket false, closing this NetworkStream leaves the socket open, so
          // Disconnect closes m_socket separately.
          var networkStream = new NetworkStream( currentSocket, false );

          m_socketStream = new FtpDataChannelStream( this.CommandChannel.Engine, this, networkStream, currentSocket );

          var currentSocketRemoteAddress = currentSocket.RemoteEndPoint as IPEndPoint;
          // When RemoteEndPoint is not an IPEndPoint, GetRemoteAddress supplies the address used
          // for tracing and as the TLS target host.
          if( currentSocketRemoteAddress == null )
            currentSocketRemoteAddress = this.GetRemoteAddress();

          ProxyClient currentProxy = this.CommandChannel.Proxy;
          if( currentProxy == null )
          {
            this.CommandChannel.Engine.Tracing.WriteLine(
              "Data connection established with {0} on {1} @ {2}",
              currentSocketRemoteAddress.ToString(),
              DateTime.Now.ToShortDateString(),
              DateTime.Now.ToLongTimeString() );

            // TLS runs only when the command channel enabled data channel protocols; the handshake
            // uses the remote IP text as target host, those protocols, and no revocation check.
            if( this.CommandChannel.EnabledDataChannelSecurityProtocols != System.Security.Authentication.SslProtocols.None )
            {
              var sslStream = new SslStream( m_socketStream, false, this.OnServerCertificateValidationCallback, this.OnLocalCertificateSelectionCallback );

              X509CertificateCollection localCertificates = null;
              // Only the validation callback sets m_serverCertificate, so it is non-null here only
              // after an earlier handshake on this instance.
              if( m_serverCertificate != null )
              {
                localCertificates = new X509CertificateCollection( new X509Certificate[] { m_serverCertificate } );
              }

              sslStream.AuthenticateAsClient( currentSocketRemoteAddress.Address.ToString(),
                localCertificates, this.CommandChannel.EnabledDataChannelSecurityProtocols, false );
              m_socketStream = sslStream;
            }

            // The stream returned to EndConnect is this formatted wrapper, while m_socketStream
            // keeps the stream beneath it.
            var clientStream = this.CommandChannel.DataFormat.GetStream( m_socketStream );

            ftpAsyncResult.Complete( null, clientStream );
          }
          else
          {
            this.CommandChannel.Engine.Tracing.WriteLine(
              "Data connection established with proxy {0} for server {1} on {2} @ {3}",
              currentSocketRemoteAddress.ToString(),
              m_remoteAddress.ToString(),
              DateTime.Now.ToShortDateString(),
              DateTime.Now.ToLongTimeString() );

            // The proxy is given the real data endpoint from m_remoteAddress, not the proxy
            // address the socket is connected to.
            var addressToPing = m_remoteAddress.Address.ToString();

            // The reply bytes from the handshake are handed to DataFormat.GetStream below together
            // with the stream.
            byte[] reply = currentProxy.Handshake( this.CommandChannel, m_socketStream, addressToPing, m_remoteAddress.Port );

            if( m_socketStream == null )
              throw new FtpInternalException( "An error occurred while connecting to the proxy server." );

            if( this.CommandChannel.EnabledDataChannelSecurityProtocols != System.Security.Authentication.SslProtocols.None )
            {
              var sslStream = new SslStream( m_socketStream, false, this.OnServerCertificateValidationCallback, this.OnLocalCertificateSelectionCallback );

              sslStream.AuthenticateAsClient( this.GetRemoteAddress().Address.ToString(),
                null, this.CommandChannel.EnabledDataChannelSecurityProtocols, false );
              m_socketStream = sslStream;
            }

            // On this path m_socketStream becomes the formatted stream that is returned, so
            // Disconnect closes that same stream.
            m_socketStream = this.CommandChannel.DataFormat.GetStream( m_socketStream, reply );

            ftpAsyncResult.Complete( null, m_socketStream );
          }
        }
        catch( SocketException socketException )
        {
          // If an error occurred, close the socket.
          this.Disconnect();
          throw new FtpIOException( "An I/O error occurred while accepting the FTP server's data connection.", socketException );
        }
        catch( Exception ex )
        {
          // If an error occurred, close the socket.
          this.Disconnect();
          throw new FtpInternalException( "An unexpected error occurred while accepting the FTP server's data connection.", ex );
        }
      }
      catch( Exception ex )
      {
        ftpAsyncResult.Complete( ex, null );

        // If an error occurred, close the socket.
        this.Disconnect();
      }
    }

    #region Private Members

    /// <summary>
    /// Data endpoint given at construction; never null.
    /// </summary>
    private IPEndPoint m_remoteAddress;
    /// <summary>
    /// Set in ConnectCompleted; closed and cleared by Disconnect.
    /// </summary>
    private Socket m_socket;
    /// <summary>
    /// Stream that Disconnect closes before the socket.
    /// </summary>
    private System.IO.Stream m_socketStream;
    /// <summary>
    /// Certificate matched by the validation callback.
    /// </summary>
    private Certificate m_serverCertificate;

    #endregion Private Members
  }
}
