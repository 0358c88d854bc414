using System;
using System.IO;

namespace Xceed.Utils.Streams
{
  /// <summary>
  /// Read-only view of the bytes [offset, offset + length) of a stream. Positions are relative to
  /// the window. Closing it closes the inner stream.
  /// </summary>
  internal class WindowStream : Stream, IPassThroughStream, ITransientStream
  {
    /// <summary>
    /// The window starts at the inner stream's current position when it can seek; otherwise it
    /// starts at 0.
    /// </summary>
    public WindowStream( Stream inner, long length )
      : this( inner, inner.CanSeek ? inner.Position : 0, length )
    {
    }

    public WindowStream( Stream inner, long offset, long length )
    {
      if( inner == null )
        throw new ArgumentNullException( "inner" );

      if( ( offset < 0 ) || ( length < 0 ) )
        throw new ArgumentOutOfRangeException( "length" );

      m_inner = inner;
      m_offset = offset;
      m_length = length;
    }

    public Stream InnerStream { get { return m_inner; } }
    public bool Transient { get; set; }

    public override bool CanRead { get { return m_inner.CanRead; } }
    public override bool CanSeek { get { return m_inner.CanSeek; } }
    public override bool CanWrite { get { return false; } }
    public override long Length { get { return m_length; } }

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
      // For example, with length 100, position 90 and count 32, only 10 bytes are requested.
      long left = m_length - m_position;

      // At the end of the window this returns 0 without touching the inner stream.
      if( left <= 0 )
        return 0;

      if( count > left )
        count = ( int )left;

      // Reads from wherever the inner stream currently is. m_position stays in step only while
      // nothing else moves the inner stream.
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
          target = m_length + offset;
          break;
      }

      // A target equal to m_length, the end of the window, is allowed; anything beyond is not.
      if( ( target < 0 ) || ( target > m_length ) )
        throw new ArgumentOutOfRangeException( "offset", "The position is outside the window." );

      // The inner seek runs first, so if it fails the window position is unchanged.
      m_inner.Seek( m_offset + target, SeekOrigin.Begin );
      m_position = target;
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
      // Transient leaves the inner stream open.
      if( disposing && !this.Transient )
        m_inner.Close();

      base.Dispose( disposing );
    }

    private Stream m_inner;
    private long m_offset;
    private long m_length;
    private long m_position;
  }
}
