using System;
using System.IO;

namespace Xceed.Utils.Streams
{
  /// <summary>
  /// Passes the data through. When reading, the last ReservedFooter bytes of the inner stream are
  /// held back: the reader never gets them, and GetFooter copies them once the end is reached.
  /// Closing closes the inner stream unless Transient.
  /// </summary>
  internal class HeaderFooterStream : Stream, IPassThroughStream, ITransientStream
  {
    public HeaderFooterStream( Stream inner )
      : this( inner, 0, false )
    {
    }

    public HeaderFooterStream( Stream inner, int reservedFooter, bool transient )
    {
      if( inner == null )
        throw new ArgumentNullException( "inner" );

      m_inner = inner;
      this.ReservedFooter = reservedFooter;
      m_transient = transient;
    }

    public Stream InnerStream
    {
      get { return m_inner; }
    }

    public bool Transient
    {
      get { return m_transient; }
      set { m_transient = value; }
    }

    /// <summary>
    /// The number of trailing bytes held back from the reader.
    /// </summary>
    public int ReservedFooter
    {
      get { return m_reservedFooter; }
      set
      {
        if( value < 0 )
          throw new ArgumentOutOfRangeException( "value", value, "The reserved footer size cannot be less than zero." );

        m_reservedFooter = value;
      }
    }

    /// <summary>
    /// Copies the held-back footer bytes into buffer at index and returns their count.
    /// </summary>
    public int GetFooter( byte[] buffer, int index )
    {
      if( buffer == null )
        throw new ArgumentNullException( "buffer" );

      // Once the inner stream has ended and the reader has taken everything else, m_pending holds
      // only the footer. If the inner stream was shorter than ReservedFooter, fewer bytes are
      // copied.
      int count = Math.Min( m_pendingCount, m_reservedFooter );
      Buffer.BlockCopy( m_pending, 0, buffer, index, count );
      return count;
    }

    public override bool CanRead
    {
      get { return ( m_inner != null ) && m_inner.CanRead; }
    }

    public override bool CanSeek
    {
      // Seeking is refused while bytes are reserved or read ahead, because the inner position
      // would no longer match Position.
      get { return ( m_inner != null ) && m_inner.CanSeek && ( m_reservedFooter == 0 ) && ( m_pendingCount == 0 ); }
    }

    public override bool CanWrite
    {
      get { return ( m_inner != null ) && m_inner.CanWrite; }
    }

    public override long Length
    {
      // The footer is excluded. For example, a 100-byte inner stream with an 8-byte footer reports
      // 92.
      get { return this.Inner.Length - m_reservedFooter; }
    }

    public override long Position
    {
      // Bytes read ahead but not yet handed out are subtracted, so Position points at the next
      // byte the caller gets.
      get { return this.Inner.Position - m_pendingCount; }
      set { this.Seek( value, SeekOrigin.Begin ); }
    }

    public override void Flush()
    {
      this.Inner.Flush();
    }

    public override int Read( byte[] buffer, int offset, int count )
    {
      if( buffer == null )
        throw new ArgumentNullException( "buffer" );

      if( ( offset < 0 ) || ( count < 0 ) || ( count > buffer.Length - offset ) )
        throw new ArgumentOutOfRangeException( "count", count, "The offset and count parameters must describe a range of the buffer." );

      // With no footer and nothing held, reads go straight to the inner stream without buffering.
      if( ( m_reservedFooter == 0 ) && ( m_pendingCount == 0 ) )
        return this.Inner.Read( buffer, offset, count );

      // A zero-byte request returns at once and does not read ahead.
      if( count == 0 )
        return 0;

      // Keep count + ReservedFooter bytes ahead when the inner stream has them.
      int wanted = count + m_reservedFooter;

      // The buffer grows, keeping the held bytes, and never shrinks.
      if( m_pending.Length < wanted )
      {
        byte[] pending = new byte[ wanted ];
        Buffer.BlockCopy( m_pending, 0, pending, 0, m_pendingCount );
        m_pending = pending;
      }

      while( !m_innerEnded && ( m_pendingCount < wanted ) )
      {
        int read = this.Inner.Read( m_pending, m_pendingCount, wanted - m_pendingCount );

        // After the inner stream reports its end, it is never read again, even on later calls.
        if( read <= 0 )
        {
          m_innerEnded = true;
          break;
        }

        m_pendingCount += read;

        // Give back what is available as soon as more than the footer is held.
        if( m_pendingCount > m_reservedFooter )
          break;
      }

      // Everything beyond the footer may be given out. For example, with a footer of 4, 9 held and
      // count 10, 5 bytes are returned and 4 stay held.
      int available = Math.Min( count, m_pendingCount - m_reservedFooter );

      // Only footer bytes, or fewer, remain, so the caller sees the end of the stream.
      if( available <= 0 )
        return 0;

      Buffer.BlockCopy( m_pending, 0, buffer, offset, available );
      m_pendingCount -= available;
      // The rest moves to the front, so m_pending[0, m_pendingCount) always holds the oldest
      // unread bytes.
      Buffer.BlockCopy( m_pending, available, m_pending, 0, m_pendingCount );
      return available;
    }

    public override long Seek( long offset, SeekOrigin origin )
    {
      // Once any bytes are held, seeking would drop them, so it throws.
      if( m_pendingCount > 0 )
        throw new NotSupportedException( "The stream cannot seek once data is held back for the footer." );

      return this.Inner.Seek( offset, origin );
    }

    public override void SetLength( long value )
    {
      this.Inner.SetLength( value );
    }

    public override void Write( byte[] buffer, int offset, int count )
    {
      this.Inner.Write( buffer, offset, count );
    }

    protected override void Dispose( bool disposing )
    {
      if( disposing && ( m_inner != null ) && !m_transient )
        m_inner.Dispose();

      // Nulling the field makes Inner throw ObjectDisposedException and the Can* properties report
      // false.
      m_inner = null;
      base.Dispose( disposing );
    }

    private Stream Inner
    {
      get
      {
        if( m_inner == null )
          throw new ObjectDisposedException( "HeaderFooterStream", "Cannot access a stream once it has been closed." );

        return m_inner;
      }
    }

    private Stream m_inner;
    private bool m_transient;
    private int m_reservedFooter;
    private byte[] m_pending = new byte[ 0 ];
    private int m_pendingCount;
    private bool m_innerEnded;
  }
}
