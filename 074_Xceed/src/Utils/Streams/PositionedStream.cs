using System;
using System.IO;

namespace Xceed.Utils.Streams
{
  /// <summary>
  /// Keeps its own position over a stream, so a stream that cannot seek (or is shared) still
  /// reports where the next byte goes. Seeking is only allowed when the inner stream can seek.
  /// </summary>
  internal class PositionedStream : Stream, IPassThroughStream, ITransientStream
  {
    /// <summary>
    /// The starting position is taken from the inner stream when it can seek; otherwise it is 0.
    /// </summary>
    public PositionedStream( Stream inner )
      : this( inner, inner.CanSeek ? inner.Position : 0 )
    {
    }

    /// <summary>
    /// position is trusted as given and is not checked against the inner stream.
    /// </summary>
    public PositionedStream( Stream inner, long position )
    {
      if( inner == null )
        throw new ArgumentNullException( "inner" );

      m_inner = inner;
      m_position = position;
    }

    public Stream InnerStream { get { return m_inner; } }
    public bool Transient { get; set; }

    public override bool CanRead { get { return m_inner.CanRead; } }
    public override bool CanSeek { get { return m_inner.CanSeek; } }
    public override bool CanWrite { get { return m_inner.CanWrite; } }
    public override long Length { get { return m_inner.Length; } }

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
      m_inner.Flush();
    }

    public override int Read( byte[] buffer, int offset, int count )
    {
      int read = m_inner.Read( buffer, offset, count );
      // The position advances by the bytes actually read, so 0 at the end leaves it unchanged.
      m_position += read;
      return read;
    }

    public override void Write( byte[] buffer, int offset, int count )
    {
      m_inner.Write( buffer, offset, count );
      // The position advances only after the inner write returns, so a failing write leaves it
      // unchanged.
      m_position += count;
    }

    public override long Seek( long offset, SeekOrigin origin )
    {
      if( !m_inner.CanSeek )
        throw new NotSupportedException( "The inner stream cannot seek." );

      // The result of the inner seek becomes the new position, resyncing any offset given to the
      // constructor.
      m_position = m_inner.Seek( offset, origin );
      return m_position;
    }

    public override void SetLength( long value )
    {
      m_inner.SetLength( value );
    }

    protected override void Dispose( bool disposing )
    {
      if( disposing && !this.Transient )
        m_inner.Close();

      base.Dispose( disposing );
    }

    private Stream m_inner;
    private long m_position;
  }
}
