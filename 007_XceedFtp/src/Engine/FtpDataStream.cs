/*
 * Abstract pass-through stream that forwards every Stream member to an inner stream and refuses
 * all use after disposal with ObjectDisposedException. Subclasses override the members they need
 * in order to transform data. Dispose calls the virtual Flush first, so a subclass can push out
 * buffered data before the inner stream is closed.
 */
using System;
using System.IO;

namespace Xceed.Ftp.Engine
{
  internal abstract class FtpDataStream : Stream
  {
    #region Stream Members

    public override bool CanRead
    {
      get
      {
        CheckIfDisposed();
        return m_innerStream.CanRead;
      }
    }

    public override bool CanSeek
    {
      get
      {
        CheckIfDisposed();
        return m_innerStream.CanSeek;
      }
    }

    public override bool CanWrite
    {
      get
      {
        CheckIfDisposed();
        return m_innerStream.CanWrite;
      }
    }

    public override long Length
    {
      get
      {
        CheckIfDisposed();
        return m_innerStream.Length;
      }
    }

    public override long Position
    {
      get
      {
        CheckIfDisposed();
        return m_innerStream.Position;
      }
      set
      {
        CheckIfDisposed();
        m_innerStream.Position = value;
      }
    }

    public override void Flush()
    {
      CheckIfDisposed();
      m_innerStream.Flush();
    }

    public override long Seek( long offset, SeekOrigin origin )
    {
      CheckIfDisposed();
      return m_innerStream.Seek( offset, origin );
    }

    public override void SetLength( long value )
    {
      CheckIfDisposed();
      m_innerStream.SetLength( value );
    }

    public override int Read( byte[] buffer, int offset, int count )
    {
      CheckIfDisposed();
      return m_innerStream.Read( buffer, offset, count );
    }

    public override void Write( byte[] buffer, int offset, int count )
    {
      CheckIfDisposed();
      m_innerStream.Write( buffer, offset, count );
    }

    public override int ReadByte()
    {
      CheckIfDisposed();
      return m_innerStream.ReadByte();
    }

    public override void WriteByte( byte value )
    {
      CheckIfDisposed();
      m_innerStream.WriteByte( value );
    }

    #endregion

    /// <summary>
    /// Flush errors are swallowed so that a failing Flush does not keep the inner stream from being
    /// closed. The inner stream is closed only on an explicit Dispose; from the finalizer it is not
    /// closed, and only the reference is dropped.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if (!m_disposed)
      {
        try
        {
          // Flush any pending data to the inner stream
          this.Flush();
        }
        catch
        {
          //This is here to prevent any exceptions that reach the user.
        }

        if ( disposing == true )
        {
          m_innerStream.Close();
        }

        m_innerStream = null;

        m_disposed = true;
      }
    }

    private void CheckIfDisposed()
    {
      if ( m_disposed == true )
        throw new ObjectDisposedException( "TransientStream", "Cannot access a stream once it has been closed." );
    }

    /// <summary>
    /// The inner stream is required and is owned by this stream: disposing this one closes it.
    /// </summary>
    public FtpDataStream( Stream innerStream )
    {
      if ( innerStream == null )
        throw new ArgumentNullException( "innerStream" );

      m_innerStream = innerStream;
    }

    /// <summary>
    /// Runs Dispose(false), which flushes but leaves the inner stream open.
    /// </summary>
    ~FtpDataStream()
    {
      this.Dispose( false );
    }

    #region Private members

    #region Private constructors
    /// <summary>
    /// Private so that a subclass cannot be built without an inner stream.
    /// </summary>
    private FtpDataStream()
    {
    }
    #endregion Private constructors

    private bool m_disposed;
    private Stream m_innerStream;

    #endregion
  }
}
