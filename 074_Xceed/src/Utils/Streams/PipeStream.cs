using System;
using System.IO;
using System.Threading;

namespace Xceed.Utils.Streams
{
  /// <summary>
  /// A pipe between a writer thread and a reader thread. Read blocks until data is written or the
  /// end of data is signaled; a Write that waits blocks until the reader has taken everything or
  /// ReleaseWrite is called.
  /// </summary>
  internal class PipeStream : Stream
  {
    public PipeStream()
    {
    }

    /// <summary>
    /// The number of bytes written and not read yet.
    /// </summary>
    public int Count
    {
      get
      {
        lock( m_lock )
        {
          return m_count;
        }
      }
    }

    public void Write( byte[] buffer, int offset, int count, bool waitForRead )
    {
      if( buffer == null )
        throw new ArgumentNullException( "buffer" );

      lock( m_lock )
      {
        if( m_closed || m_endOfData )
          throw new InvalidOperationException( "Cannot write to a pipe after its end of data." );

        if( m_data.Length - m_count < count )
        {
          byte[] data = new byte[ Math.Max( m_count + count, m_data.Length * 2 ) ];
          Buffer.BlockCopy( m_data, m_offset, data, 0, m_count );
          m_data = data;
          m_offset = 0;
        }
        else if( m_offset + m_count + count > m_data.Length )
        {
          Buffer.BlockCopy( m_data, m_offset, m_data, 0, m_count );
          m_offset = 0;
        }

        Buffer.BlockCopy( buffer, offset, m_data, m_offset + m_count, count );
        m_count += count;
        Monitor.PulseAll( m_lock );

        while( waitForRead && ( m_count > 0 ) && !m_released && !m_closed )
          Monitor.Wait( m_lock );
      }
    }

    /// <summary>
    /// No more data will be written: the reader gets 0 once the pipe is empty.
    /// </summary>
    public void SignalEndOfData( bool waitForRead )
    {
      lock( m_lock )
      {
        m_endOfData = true;
        Monitor.PulseAll( m_lock );

        while( waitForRead && ( m_count > 0 ) && !m_released && !m_closed )
          Monitor.Wait( m_lock );
      }
    }

    /// <summary>
    /// The reader takes no more data: writers waiting for it are released.
    /// </summary>
    public void ReleaseWrite()
    {
      lock( m_lock )
      {
        m_released = true;
        Monitor.PulseAll( m_lock );
      }
    }

    public override int Read( byte[] buffer, int offset, int count )
    {
      if( buffer == null )
        throw new ArgumentNullException( "buffer" );

      lock( m_lock )
      {
        while( ( m_count == 0 ) && !m_endOfData && !m_closed )
          Monitor.Wait( m_lock );

        int read = Math.Min( count, m_count );

        if( read > 0 )
        {
          Buffer.BlockCopy( m_data, m_offset, buffer, offset, read );
          m_offset += read;
          m_count -= read;

          if( m_count == 0 )
            m_offset = 0;

          Monitor.PulseAll( m_lock );
        }

        return read;
      }
    }

    public override bool CanRead
    {
      get { return true; }
    }

    public override bool CanSeek
    {
      get { return false; }
    }

    public override bool CanWrite
    {
      get { return true; }
    }

    public override long Length
    {
      get { throw new NotSupportedException(); }
    }

    public override long Position
    {
      get { throw new NotSupportedException(); }
      set { throw new NotSupportedException(); }
    }

    public override void Flush()
    {
    }

    public override long Seek( long offset, SeekOrigin origin )
    {
      throw new NotSupportedException();
    }

    public override void SetLength( long value )
    {
      throw new NotSupportedException();
    }

    public override void Write( byte[] buffer, int offset, int count )
    {
      this.Write( buffer, offset, count, false );
    }

    protected override void Dispose( bool disposing )
    {
      lock( m_lock )
      {
        m_closed = true;
        Monitor.PulseAll( m_lock );
      }

      base.Dispose( disposing );
    }

    private readonly object m_lock = new object();
    private byte[] m_data = new byte[ 0 ];
    private int m_offset;
    private int m_count;
    private bool m_endOfData;
    private bool m_released;
    private bool m_closed;
  }
}
