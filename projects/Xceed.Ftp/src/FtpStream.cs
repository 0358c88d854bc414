using System;
using System.IO;

namespace Xceed.Ftp
{
  /// <summary>
  /// Read stream of an FtpFile (FtpFile.OpenRead): takes a client of the connection positioned in
  /// the file's folder, downloads the file through it (RETR) and gives the client back to the
  /// connection when closed.
  /// </summary>
  internal class FtpStream : Stream
  {
    public FtpStream( FtpConnection connection, RepresentationType representationType, string parentFolder, string name, FtpFile file )
    {
      if( connection == null )
        throw new ArgumentNullException( "connection" );

      if( name == null )
        throw new ArgumentNullException( "name" );

      m_connection = connection;
      m_file = file;

      // The client from the connection must be given back exactly once: here if opening the
      // download fails, otherwise in Dispose.
      FtpClient client = connection.AcquireConnection( parentFolder );

      try
      {
        client.RepresentationType = representationType;
        m_innerStream = client.GetDownloadStream( name );
        // Stored only after the download stream opens, so a failed constructor leaves no client
        // for Dispose to release.
        m_client = client;
      }
      catch
      {
        connection.ReleaseConnection( client );
        throw;
      }
    }

    public FtpFile File
    {
      get
      {
        return m_file;
      }
    }

    public override bool CanRead
    {
      get
      {
        return ( m_innerStream != null );
      }
    }

    public override bool CanSeek
    {
      get
      {
        return false;
      }
    }

    public override bool CanWrite
    {
      get
      {
        return false;
      }
    }

    public override long Length
    {
      get
      {
        throw new NotSupportedException();
      }
    }

    public override long Position
    {
      get
      {
        return m_position;
      }
      set
      {
        throw new NotSupportedException();
      }
    }

    public override void Flush()
    {
    }

    public override int Read( byte[] buffer, int offset, int count )
    {
      if( m_innerStream == null )
        throw new ObjectDisposedException( "FtpStream", "Cannot access a stream once it has been closed." );

      int read = m_innerStream.Read( buffer, offset, count );
      // Position counts bytes read since opening and cannot be set, so it only grows.
      m_position += read;

      return read;
    }

    public override void Write( byte[] buffer, int offset, int count )
    {
      throw new NotSupportedException();
    }

    public override long Seek( long offset, SeekOrigin origin )
    {
      throw new NotSupportedException();
    }

    public override void SetLength( long value )
    {
      throw new NotSupportedException();
    }

    protected override void Dispose( bool disposing )
    {
      // Clearing the field first makes a second Close or Dispose do nothing, so the client is
      // never released twice.
      Stream innerStream = m_innerStream;
      m_innerStream = null;

      // When called from finalization nothing is closed or released; the client goes back only on
      // an explicit Close or Dispose.
      if( disposing && ( innerStream != null ) )
      {
        try
        {
          innerStream.Close();
        }
        finally
        {
          m_connection.ReleaseConnection( m_client );
          m_client = null;
        }
      }

      base.Dispose( disposing );
    }

    private FtpConnection m_connection;
    private FtpClient m_client;
    private FtpFile m_file;
    private Stream m_innerStream;
    private long m_position;
  }
}
