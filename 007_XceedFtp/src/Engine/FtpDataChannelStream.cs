using System;
using System.IO;
using System.Net.Sockets;
using Xceed.Utils.Streams;

namespace Xceed.Ftp.Engine
{
  /// <summary>
  /// Wraps the data socket's network stream. Reads treat a timeout or a reset from the server as
  /// end of data.
  /// </summary>
  internal class FtpDataChannelStream : Stream, IPassThroughStream
  {
    public FtpDataChannelStream( FtpEngine ftpEngine, FtpDataChannel dataChannel, NetworkStream networkStream, Socket socket )
    {
      if ( networkStream == null )
        throw new ArgumentNullException( "networkStream" );

      m_ftpEngine = ftpEngine;
      m_dataChannel = dataChannel;
      m_innerStream = networkStream;
      m_socket = socket;
    }

    protected override void Dispose( bool disposing )
    {
      if ( !m_disposed )
      {
        if ( disposing )
        {
          // Only the send side is shut down first, so the server sees end of data while the
          // remaining bytes are still read until the server closes.
          m_socket.Shutdown( SocketShutdown.Send );
          // This is required so that the socket stays alive and doesn't get
          // shutdown before the server received all the data.
          //
          // If the DataChannel has been aborted, do not wait for the reception of any new data. The server has 
          // probably already closed the data channel, and we will not receive the FIN packet. Furthermore,
          // in that case, if the control channel was busy with other stuff, like a QUIT command to the server, 
          // it will not get signalled that an abort was issued and will stall for the default network receive timeout.

          if ( m_dataChannel.Aborted == false )
          {
            try
            {
              byte[] buffer = new byte[100];

              // Incoming data is thrown away; this loop only waits for the server's close. Errors
              // just end the wait.
              while ( m_socket.Receive( buffer, SocketFlags.None ) > 0 )
              {
              }
            }
            catch ( Exception )
            {
            }
          }

          m_innerStream.Close();
        }

        m_innerStream = null;
        m_disposed = true;
      }
    }

    public Stream InnerStream
    {
      get
      {
        return m_innerStream;
      }
    }

    #region Stream Members

    public override bool CanRead
    {
      get
      {
        return m_innerStream.CanRead;
      }
    }

    public override bool CanSeek
    {
      get
      {
        return m_innerStream.CanSeek;
      }
    }

    public override bool CanWrite
    {
      get
      {
        return m_innerStream.CanWrite;
      }
    }

    public override long Length
    {
      get
      {
        return m_innerStream.Length;
      }
    }

    public override long Position
    {
      get
      {
        return m_innerStream.Position;
      }
      set
      {
        m_innerStream.Position = value;
      }
    }

    public override void Flush()
    {
      m_innerStream.Flush();
    }

    public override long Seek( long offset, SeekOrigin origin )
    {
      return m_innerStream.Seek( offset, origin );
    }

    public override void SetLength( long value )
    {
      m_innerStream.SetLength( value );
    }

    /// <summary>
    /// Socket errors 10060 and 10054 return 0, so the caller treats them as a normal end of stream
    /// and does not fail on them.
    /// </summary>
    public override int Read( byte[] buffer, int offset, int count )
    {
      int bytesRead = 0;

      // Ignore errors 10060 and 10054 if received instead of making the whole thing timeout.
      NetworkStream networkStream = m_innerStream;

      try
      {
        bytesRead = networkStream.Read(buffer, offset, count);
      }
      catch (System.IO.IOException exception)
      {
        SocketException socketException = exception.InnerException as SocketException;

        if ( (socketException != null) && ((socketException.ErrorCode == 10060) || (socketException.ErrorCode == 10054)) )
        { 
          bytesRead = 0; //ignore this error and force a return 0
        }
        else
        {
          //otherwise, just pass on the exception.
          throw;
        }
      }

      return bytesRead;
    }

    public override void Write( byte[] buffer, int offset, int count )
    {
      m_innerStream.Write( buffer, offset, count );
    }

    public override int ReadByte()
    {
      return m_innerStream.ReadByte();
    }

    public override void WriteByte( byte value )
    {
      m_innerStream.WriteByte( value );
    }

    #endregion

    private FtpEngine m_ftpEngine;
    private FtpDataChannel m_dataChannel;
    private NetworkStream m_innerStream;
    private Socket m_socket;
    private bool m_disposed;
  }
}
