using System;
using System.IO;

namespace Xceed.Utils.Streams
{
  /// <summary>
  /// Lets a read-only stream that cannot seek move forward: seeking ahead reads and drops the
  /// bytes in between. Seeking back throws.
  /// </summary>
  internal class ForwardSeekableStream : Stream, IPassThroughStream, ITransientStream
  {
    /// <summary>
    /// inner must be readable for forward seeks to work, since every forward seek reads and drops
    /// the skipped bytes.
    /// </summary>
    public ForwardSeekableStream( Stream inner )
    {
      if( inner == null )
        throw new ArgumentNullException( "inner" );

      m_inner = inner;
    }

    public Stream InnerStream { get { return m_inner; } }
    public bool Transient { get; set; }

    public override bool CanRead { get { return m_inner.CanRead; } }
    /// <summary>
    /// Reports true although only forward moves succeed; a target before the current position
    /// throws.
    /// </summary>
    public override bool CanSeek { get { return true; } }
    public override bool CanWrite { get { return false; } }

    public override long Length
    {
      get
      {
        // SeekOrigin.End relies on this, so End-relative seeks work only when the inner stream can
        // report its length.
        return m_inner.Length;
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
        this.Seek( value, SeekOrigin.Begin );
      }
    }

    public override void Flush()
    {
    }

    public override int Read( byte[] buffer, int offset, int count )
    {
      int read = m_inner.Read( buffer, offset, count );
      m_position += read;
      return read;
    }

    public override long Seek( long offset, SeekOrigin origin )
    {
      long target;

      switch( origin )
      {
        case SeekOrigin.Begin:
          target = offset;
          break;
        case SeekOrigin.Current:
          target = m_position + offset;
          break;
        default:
          target = this.Length + offset;
          break;
      }

      // A target equal to the current position reads nothing and returns it unchanged.
      if( target < m_position )
        throw new NotSupportedException( "This stream can only seek forward." );

      byte[] buffer = new byte[ 8192 ];

      while( m_position < target )
      {
        // Goes through this.Read so m_position advances; the cast is safe because the amount is at
        // most the 8192-byte buffer.
        int read = this.Read( buffer, 0, ( int )Math.Min( buffer.Length, target - m_position ) );

        // Leaves m_position at the last byte reached, not at the target.
        if( read == 0 )
          throw new EndOfStreamException( "Cannot seek past the end of the stream." );
      }

      return m_position;
    }

    public override void SetLength( long value )
    {
      throw new NotSupportedException();
    }

    public override void Write( byte[] buffer, int offset, int count )
    {
      throw new NotSupportedException();
    }

    protected override void Dispose( bool disposing )
    {
      // A transient wrapper leaves the inner stream open.
      if( disposing && !this.Transient )
        m_inner.Close();

      base.Dispose( disposing );
    }

    private Stream m_inner;
    private long m_position;
  }
}
