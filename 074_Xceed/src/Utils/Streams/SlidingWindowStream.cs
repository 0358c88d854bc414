using System;
using System.IO;

namespace Xceed.Utils.Streams
{
  /// <summary>
  /// Reads the inner stream forward only, but keeps the last bytes read (the window, at least
  /// WindowSize bytes behind the current position) so that the reader can step back over them.
  /// Relative positions are markers of absolute positions; they do not hold the window. Bytes that
  /// leave the window after a DiscardedDataStream is set are written to it. Writing passes through.
  /// Closing closes the inner stream unless Transient.
  /// </summary>
  internal class SlidingWindowStream : Stream, IPassThroughStream, ITransientStream
  {
    public const int WindowSize = 131072;

    public SlidingWindowStream( Stream inner )
    {
      if( inner == null )
        throw new ArgumentNullException( "inner" );

      m_inner = inner;
    }

    #region Window

    /// <summary>
    /// Whether CanSeek reports true (seeking is possible inside the window).
    /// </summary>
    public bool AdvertiseSeek
    {
      get { return m_advertiseSeek; }
      set { m_advertiseSeek = value; }
    }

    /// <summary>
    /// While locked, no byte leaves the window.
    /// </summary>
    public void LockWindow()
    {
      m_lockCount++;
    }

    public void UnlockWindow()
    {
      if( m_lockCount > 0 )
        m_lockCount--;

      this.TrimWindow();
    }

    /// <summary>
    /// A marker of the current position.
    /// </summary>
    public object AddRelativePosition()
    {
      return this.AddRelativePosition( 0 );
    }

    /// <summary>
    /// A marker of the current position moved by offset.
    /// </summary>
    public object AddRelativePosition( long offset )
    {
      return new RelativePosition( m_position + offset );
    }

    /// <summary>
    /// The number of bytes from the marker to the current position.
    /// </summary>
    public long GetRelativePosition( object relativePosition )
    {
      return m_position - GetMarker( relativePosition ).Position;
    }

    public void RemoveRelativePosition( object relativePosition )
    {
      // Markers hold nothing; the caller simply forgets it.
      GetMarker( relativePosition );
    }

    public void SeekFromCurrentPosition( long offset )
    {
      this.MoveTo( m_position + offset );
    }

    public void SeekFromCurrentPosition( object relativePosition )
    {
      this.MoveTo( GetMarker( relativePosition ).Position );
    }

    /// <summary>
    /// Receives the bytes leaving the window from the current position on; null stops it.
    /// </summary>
    public Stream DiscardedDataStream
    {
      get { return m_discardedDataStream; }
      set
      {
        m_discardedDataStream = value;
        m_discardedUpTo = m_position;
      }
    }

    /// <summary>
    /// Writes the window bytes not yet given to DiscardedDataStream, from the marker (or later) up
    /// to the current position.
    /// </summary>
    public void FlushWindowToDiscardedDataStream( object relativePosition )
    {
      long from = Math.Max( Math.Max( m_discardedUpTo, GetMarker( relativePosition ).Position ), m_windowStart );

      if( ( m_discardedDataStream != null ) && ( m_position > from ) )
        m_discardedDataStream.Write( m_window, ( int )( from - m_windowStart ), ( int )( m_position - from ) );

      m_discardedUpTo = Math.Max( m_discardedUpTo, m_position );
    }

    #endregion

    #region Stream

    public Stream InnerStream
    {
      get { return m_inner; }
    }

    public bool Transient
    {
      get { return m_transient; }
      set { m_transient = value; }
    }

    public override bool CanRead
    {
      get { return ( m_inner != null ) && m_inner.CanRead; }
    }

    public override bool CanSeek
    {
      get { return ( m_inner != null ) && m_advertiseSeek; }
    }

    public override bool CanWrite
    {
      get { return ( m_inner != null ) && m_inner.CanWrite; }
    }

    public override long Length
    {
      get { return this.Inner.Length; }
    }

    /// <summary>
    /// The number of bytes from the start of this stream.
    /// </summary>
    public override long Position
    {
      get { return m_position; }
      set { this.MoveTo( value ); }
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

      if( count == 0 )
        return 0;

      long windowEnd = m_windowStart + m_windowCount;

      if( m_position == windowEnd )
      {
        // Read ahead from the inner stream into the window.
        this.EnsureCapacity( m_windowCount + count );

        int read = this.Inner.Read( m_window, m_windowCount, count );

        if( read <= 0 )
          return 0;

        m_windowCount += read;
        windowEnd += read;
      }

      int copy = ( int )Math.Min( count, windowEnd - m_position );
      Buffer.BlockCopy( m_window, ( int )( m_position - m_windowStart ), buffer, offset, copy );
      m_position += copy;

      this.TrimWindow();
      return copy;
    }

    public override long Seek( long offset, SeekOrigin origin )
    {
      switch( origin )
      {
        case SeekOrigin.Begin:
          this.MoveTo( offset );
          break;

        case SeekOrigin.Current:
          this.MoveTo( m_position + offset );
          break;

        default:
          this.MoveTo( this.Inner.Length + offset );
          break;
      }

      return m_position;
    }

    public override void SetLength( long value )
    {
      throw new NotSupportedException( "The length of a SlidingWindowStream cannot be set." );
    }

    public override void Write( byte[] buffer, int offset, int count )
    {
      this.Inner.Write( buffer, offset, count );

      // What was written is not part of any window.
      m_position += count;
      m_windowStart = m_position;
      m_windowCount = 0;
    }

    protected override void Dispose( bool disposing )
    {
      if( disposing && ( m_inner != null ) && !m_transient )
        m_inner.Dispose();

      m_inner = null;
      base.Dispose( disposing );
    }

    #endregion

    #region Private

    private void MoveTo( long position )
    {
      if( position < m_windowStart )
        throw new ArgumentOutOfRangeException( "position", position, "The position is no longer inside the sliding window." );

      // Moving forward past the window reads the bytes in between.
      byte[] skip = null;

      while( position > m_windowStart + m_windowCount )
      {
        if( skip == null )
          skip = new byte[ 65536 ];

        m_position = m_windowStart + m_windowCount;

        if( this.Read( skip, 0, ( int )Math.Min( skip.Length, position - m_position ) ) == 0 )
          throw new ArgumentOutOfRangeException( "position", position, "The position is beyond the end of the stream." );
      }

      m_position = position;
    }

    private void EnsureCapacity( int capacity )
    {
      if( m_window.Length >= capacity )
        return;

      byte[] window = new byte[ Math.Max( capacity, m_window.Length * 2 ) ];
      Buffer.BlockCopy( m_window, 0, window, 0, m_windowCount );
      m_window = window;
    }

    private void TrimWindow()
    {
      if( m_lockCount > 0 )
        return;

      // Drop what is more than WindowSize behind, once there is WindowSize to drop.
      long keepFrom = m_position - WindowSize;

      if( keepFrom - m_windowStart < WindowSize )
        return;

      int drop = ( int )( keepFrom - m_windowStart );

      if( ( m_discardedDataStream != null ) && ( keepFrom > m_discardedUpTo ) )
      {
        long from = Math.Max( m_discardedUpTo, m_windowStart );
        m_discardedDataStream.Write( m_window, ( int )( from - m_windowStart ), ( int )( keepFrom - from ) );
        m_discardedUpTo = keepFrom;
      }

      m_windowCount -= drop;
      Buffer.BlockCopy( m_window, drop, m_window, 0, m_windowCount );
      m_windowStart = keepFrom;
    }

    private static RelativePosition GetMarker( object relativePosition )
    {
      RelativePosition marker = relativePosition as RelativePosition;

      if( marker == null )
        throw new ArgumentException( "The object is not a position of this SlidingWindowStream.", "relativePosition" );

      return marker;
    }

    private Stream Inner
    {
      get
      {
        if( m_inner == null )
          throw new ObjectDisposedException( "SlidingWindowStream", "Cannot access a stream once it has been closed." );

        return m_inner;
      }
    }

    private class RelativePosition
    {
      public RelativePosition( long position )
      {
        Position = position;
      }

      public readonly long Position;
    }

    #endregion

    private Stream m_inner;
    private bool m_transient;
    private bool m_advertiseSeek;
    private int m_lockCount;
    private byte[] m_window = new byte[ 0 ];
    private long m_windowStart;
    private int m_windowCount;
    private long m_position;
    private Stream m_discardedDataStream;
    private long m_discardedUpTo;
  }
}
