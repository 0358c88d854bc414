/*
 * Provides the listening side of a data connection. The constructor binds a listener with a
 * backlog of one, BeginConnect waits for the server to connect to it, and the Accepted callback
 * applies the default timeout, an optional TLS client handshake and the command channel's data
 * format before recording the stream on the FtpAsyncResult. EndConnect waits for that result up to
 * the default timeout and closes the listener afterwards in every case, so once it has run
 * BeginConnect throws. Disconnect closes the accepted stream and socket but leaves the listener
 * alone.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using Xceed.FileSystem;
using Xceed.Ftp;

namespace Xceed.Ftp.Engine
{
  internal class PortFtpDataChannel : FtpDataChannel
  {
    public PortFtpDataChannel( FtpCommandChannel commandChannel, IPEndPoint localAddress )
      : base( commandChannel, localAddress )
    {
      // Binding happens here, so a bind failure surfaces from the constructor itself.
      m_listenerSocket = this.CreateListener( localAddress );
    }

    /// <summary>
    /// Reports the endpoint the listener actually bound, such as the port the operating system
    /// chose when localAddress asked for port 0; it reads m_listenerSocket, which EndConnect
    /// clears.
    /// </summary>
    public override IPEndPoint LocalAddress
    {
      get
      {
        return m_listenerSocket.LocalEndPoint as IPEndPoint;
      }
    }

    /// <summary>
    /// Fields are nulled after closing, so repeated calls do nothing more; exceptions from Close
    /// are swallowed, and the listener is left for EndConnect to close.
    /// </summary>
    public override void Disconnect()
    {
      // We do not want to do this Dispose because
      // the stream's close will dispose it automatically!
      try
      {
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

      // if we have a stream, it should already be closed by its own close method.
      // but if we don't have a stream, we need to close the socket.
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
      // Null once EndConnect has closed the listener.
      if( m_listenerSocket == null )
        throw new FtpInternalException( "There is no active listener." );

      // The listener itself is the UserState, which EndConnect, CancelConnection and Accepted
      // compare against m_listenerSocket to reject results from elsewhere.
      var asyncResult = new FtpAsyncResult( m_listenerSocket, callback, state );

      try
      {
        m_listenerSocket.BeginAccept( this.Accepted, asyncResult );

        return asyncResult;
      }
      catch( Exception ex )
      {
        asyncResult.Dispose();

        // If an error occurred, close the listener.
        this.Disconnect();

        // Setup failures reach the caller as FtpIOException after the result is disposed and the
        // channel disconnected.
        throw new FtpIOException( "An error occurred while accepting the FTP server's data connection.", ex );
      }
    }

    public override Stream EndConnect( IAsyncResult asyncResult )
    {
      var ftpAsyncResult = asyncResult as FtpAsyncResult;

      if( ftpAsyncResult == null )
        throw new ArgumentException( "An invalid IAsyncResult object was provided." );

      try
      {
        if( ftpAsyncResult.UserState != m_listenerSocket )
          throw new ArgumentException( "An invalid IAsyncResult object was provided." );

        double defaultTimeout = this.CommandChannel.Engine.DefaultTimeout.TotalMilliseconds;
        // Clamped as in the passive channel, so a timeout above Int32.MaxValue milliseconds cannot
        // overflow the cast.
        Int32 defaultTimeoutMS = ( defaultTimeout > Int32.MaxValue ) ? Int32.MaxValue : (Int32)defaultTimeout;

        if( !ftpAsyncResult.AsyncWaitHandle.WaitOne( defaultTimeoutMS, false ) )
          throw new FtpTimeoutException( "Connection to the FTP server's data channel timed-out." );

        if( ftpAsyncResult.Error != null )
          throw ftpAsyncResult.Error;

        // The as-cast yields null when ReturnValue is not a Stream.
        return ftpAsyncResult.ReturnValue as Stream;
      }
      finally
      {
        // The result is disposed and the listener closed whether the wait succeeded, timed out or
        // failed. Closing a listener with an accept still pending makes that callback's EndAccept
        // throw ObjectDisposedException, which Accepted reports as FtpIOException.
        ftpAsyncResult.Dispose();

        try
        {
          if( m_listenerSocket != null )
          {
            m_listenerSocket.Close();
            m_listenerSocket = null;
          }
        }
        catch( Exception )
        {
          // The socket might not have been connected.
        }
      }
    }

    /// <summary>
    /// Completes the pending result with an FtpIOException wrapping innerException; unlike the
    /// passive channel it does not call Disconnect, and the listener stays open until EndConnect
    /// runs.
    /// </summary>
    public override void CancelConnection( IAsyncResult asyncResult, Exception innerException )
    {
      if( asyncResult == null )
        throw new ArgumentNullException( "asyncResult" );

      var ftpAsyncResult = asyncResult as FtpAsyncResult;

      if( !( asyncResult is FtpAsyncResult ) )
        throw new ArgumentException( "An invalid IAsyncResult object was provided." );

      if( ftpAsyncResult.UserState != m_listenerSocket )
        throw new ArgumentException( "An invalid IAsyncResult object was provided." );

      ftpAsyncResult.Complete( new FtpIOException( "The data connection was cancelled.", innerException ), null );
    }

    /// <summary>
    /// Listen(1) queues at most one pending connection; on failure the socket is closed before the
    /// exception propagates.
    /// </summary>
    private Socket CreateListener( IPEndPoint localAddress )
    {
      var setupSocket = new Socket( AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp );

      try
      {
        setupSocket.Bind( localAddress );
        setupSocket.Listen( 1 );

        return setupSocket;
      }
      catch
      {
        setupSocket.Close();
        throw;
      }
    }

    /// <summary>
    /// Runs as the BeginAccept callback. Socket and disposed-object errors become FtpIOException
    /// and anything else FtpInternalException, and each is recorded through Complete; unlike the
    /// passive channel, nothing is disconnected on error.
    /// </summary>
    private void Accepted( IAsyncResult asyncResult )
    {
      var ftpAsyncResult = asyncResult.AsyncState as FtpAsyncResult;

      if( ftpAsyncResult == null )
        throw new FtpInternalException( "Invalid state object type." );

      try
      {
        if( ftpAsyncResult.UserState != m_listenerSocket )
          throw new ArgumentException( "An invalid IAsyncResult object was provided." );

        try
        {
          // m_socket holds the accepted connection so that Disconnect can close it.
          m_socket = m_listenerSocket.EndAccept( asyncResult );

          var currentSocket = m_socket;

          double defaultTimeout = this.CommandChannel.Engine.DefaultTimeout.TotalMilliseconds;
          Int32 defaultTimeoutMS = ( defaultTimeout > Int32.MaxValue ) ? Int32.MaxValue : (Int32)defaultTimeout;

          // The clamped default timeout bounds each blocking read and write on the accepted
          // socket.
          currentSocket.ReceiveTimeout = defaultTimeoutMS;
          currentSocket.SendTimeout = defaultTimeoutMS;

          var remoteEndPoint = currentSocket.RemoteEndPoint;
          this.CommandChannel.Engine.Tracing.WriteLine(
            "Data connection established with {0} on {1} @ {2}",
            remoteEndPoint == null ? String.Empty : remoteEndPoint.ToString(),
            DateTime.Now.ToShortDateString(),
            DateTime.Now.ToLongTimeString() );

          // With ownsSocket true, closing the stream chain also closes the accepted socket.
          var networkStream = new NetworkStream( currentSocket, true );

          Stream stream = new FtpDataChannelStream( this.CommandChannel.Engine, this, networkStream, currentSocket );

          // Although the server opened the TCP connection, the client still takes the TLS client
          // role, authenticating against the remote IP text with no revocation check.
          if( this.CommandChannel.EnabledDataChannelSecurityProtocols != System.Security.Authentication.SslProtocols.None )
          {
            var sslStream = new SslStream( stream, false, this.OnServerCertificateValidationCallback, this.OnLocalCertificateSelectionCallback );

            var remoteIPEndpoint = currentSocket.RemoteEndPoint as IPEndPoint;
            X509CertificateCollection localCertificates = null;
            if( m_serverCertificate != null )
            {
              localCertificates = new X509CertificateCollection( new X509Certificate[] { m_serverCertificate } );
            }

            sslStream.AuthenticateAsClient( remoteIPEndpoint.Address.ToString(),
              localCertificates, this.CommandChannel.EnabledDataChannelSecurityProtocols, false );
            stream = sslStream;
          }

          // m_socketStream stores the formatted stream that is returned, so Disconnect closes it.
          m_socketStream = this.CommandChannel.DataFormat.GetStream( stream );

          ftpAsyncResult.Complete( null, m_socketStream );
        }
        catch( SocketException socketException )
        {
          throw new FtpIOException( "An I/O error occurred while accepting the FTP server's data connection.", socketException );
        }
        catch( ObjectDisposedException objectDisposedException )
        {
          throw new FtpIOException( "An I/O error occurred while accepting the FTP server's data connection.", objectDisposedException );
        }
        catch( Exception ex )
        {
          throw new FtpInternalException( "An unexpected error occurred while accepting the FTP server's data connection.", ex );
        }
      }
      catch( Exception ex )
      {
        ftpAsyncResult.Complete( ex, null );
      }
    }

    /// <summary>
    /// Accepts the data connection's certificate only when it equals the command channel's server
    /// certificate, ignoring SslPolicyErrors; returning false makes AuthenticateAsClient throw
    /// inside Accepted.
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
    /// Offers the command channel's client certificate whatever issuers are listed.
    /// </summary>
    private X509Certificate OnLocalCertificateSelectionCallback( object sender, string targetHost, X509CertificateCollection localCertificates, X509Certificate remoteCertificate, string[] acceptableIssuers )
    {
      return this.CommandChannel.ClientCertificate;
    }

    #region Private Members

    /// <summary>
    /// Bound in the constructor and closed by EndConnect.
    /// </summary>
    private Socket m_listenerSocket;

    private Socket m_socket;
    /// <summary>
    /// Stream that Disconnect closes before the socket.
    /// </summary>
    private Stream m_socketStream;
    /// <summary>
    /// Certificate matched by the validation callback.
    /// </summary>
    private X509Certificate m_serverCertificate;

    #endregion Private Members
  }
}
