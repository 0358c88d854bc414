using System;
using System.IO;

namespace Xceed.Utils.Streams
{
  /// <summary>
  /// Passes everything to the inner stream, but closing it leaves the inner stream open.
  /// </summary>
  internal class TransientStream : Stream, IPassThroughStream
  {
    public TransientStream( Stream inner )
    {
      if( inner == null )
        throw new ArgumentNullException( "inner" );

      m_inner = inner;
    }

    public Stream InnerStream
    {
      get { return m_inner; }
    }

    public override bool CanRead
    {
      // After closing, the Can* properties report false instead of throwing.
      get { return ( m_inner != null ) && m_inner.CanRead; }
    }

    public override bool CanSeek
    {
      get { return ( m_inner != null ) && m_inner.CanSeek; }
    }

    public override bool CanWrite
    {
      get { return ( m_inner != null ) && m_inner.CanWrite; }
    }

    public override long Length
    {
      get { return this.Inner.Length; }
    }

    public override long Position
    {
      get { return this.Inner.Position; }
      set { this.Inner.Position = value; }
    }

    public override void Flush()
    {
      this.Inner.Flush();
    }

    public override int Read( byte[] buffer, int offset, int count )
    {
      return this.Inner.Read( buffer, offset, count );
    }

    /// <summary>
    /// Forwarded directly instead of through the base version, which goes through Read.
    /// </summary>
    public override int ReadByte()
    {
      return this.Inner.ReadByte();
    }

    public override long Seek( long offset, SeekOrigin origin )
    {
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

    /// <summary>
    /// Forwarded directly instead of through the base version, which goes through Write.
    /// </summary>
    public override void WriteByte( byte value )
    {
      this.Inner.WriteByte( value );
    }

    /// <summary>
    /// After this, every member that uses Inner throws ObjectDisposedException.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      // The inner stream stays open.
      m_inner = null;
      base.Dispose( disposing );
    }

    private Stream Inner
    {
      get
      {
        if( m_inner == null )
          throw new ObjectDisposedException( "TransientStream", "Cannot access a stream once it has been closed." );

        return m_inner;
      }
    }

    private Stream m_inner;
  }
}
