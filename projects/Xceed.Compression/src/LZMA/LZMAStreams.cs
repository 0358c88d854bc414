using System;
using System.IO;
using System.Threading;

namespace Xceed.Compression.CompressionEngine.Managed
{
  /// <summary>
  /// Input of the LZMA decoding task. Decompress writes the compressed data it gets; the decoder reads
  /// it. When the decoder has read all that was written and needs more, the stream sets the signal
  /// Decompress waits on and blocks until the next Write or SignalEndOfData.
  /// </summary>
  internal class LZMAInputStream : Stream
  {
    public LZMAInputStream( AutoResetEvent signal )
    {
      m_signal = signal;
    }

    public long TotalReadCount
    {
      get
      {
        lock( m_lock )
        {
          return m_totalReadCount;
        }
      }
    }

    public void Write( byte[] buffer, int offset, int count, bool endOfData )
    {
      lock( m_lock )
      {
        if( count > 0 )
        {
          // Keep only the unread part of the previous data.
          byte[] data = new byte[ m_count - m_offset + count ];
          Buffer.BlockCopy( m_data, m_offset, data, 0, m_count - m_offset );
          Buffer.BlockCopy( buffer, offset, data, m_count - m_offset, count );
          m_data = data;
          m_count = data.Length;
          m_offset = 0;
        }

        m_written = true;

        if( endOfData )
          m_endOfData = true;

        Monitor.PulseAll( m_lock );
      }
    }

    public void SignalEndOfData( bool wait )
    {
      lock( m_lock )
      {
        m_endOfData = true;
        Monitor.PulseAll( m_lock );
      }
    }

    public override int Read( byte[] buffer, int offset, int count )
    {
      if( count == 0 )
        return 0;

      lock( m_lock )
      {
        while( ( m_offset == m_count ) && !m_endOfData && !m_closed )
        {
          // All that was written is consumed: tell the writer, once per Write.
          if( m_written )
          {
            m_written = false;
            m_signal.Set();
          }

          Monitor.Wait( m_lock );
        }

        int available = m_count - m_offset;

        if( available == 0 )
          return 0;

        int read = Math.Min( available, count );
        Buffer.BlockCopy( m_data, m_offset, buffer, offset, read );
        m_offset += read;
        m_totalReadCount += read;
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
      get { return false; }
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
    private AutoResetEvent m_signal;
    private byte[] m_data = new byte[ 0 ];
    private int m_offset;
    private int m_count;
    private long m_totalReadCount;
    private bool m_written;
    private bool m_endOfData;
    private bool m_closed;
  }

  /// <summary>
  /// Output of the LZMA decoding task: a MemoryStream the decoder writes to under SynchronizingObject,
  /// which the reader takes and empties under the same lock.
  /// </summary>
  internal class LZMAOutputStream : MemoryStream
  {
    public LZMAOutputStream( int capacity )
      : base( capacity )
    {
    }

    public object SynchronizingObject
    {
      get { return m_lock; }
    }

    public override void Write( byte[] buffer, int offset, int count )
    {
      lock( m_lock )
      {
        base.Write( buffer, offset, count );
      }
    }

    public override void WriteByte( byte value )
    {
      lock( m_lock )
      {
        base.WriteByte( value );
      }
    }

    private readonly object m_lock = new object();
  }
}

namespace SevenZip.Compression.LZMA
{
  /// <summary>
  /// The LZMA decoder: SharpCompress' decoder under the name the decompressor uses.
  /// </summary>
  internal sealed class Decoder : SharpCompress.Compressors.LZMA.Decoder
  {
  }
}
