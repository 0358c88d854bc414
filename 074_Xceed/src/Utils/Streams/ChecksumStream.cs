using System;
using System.IO;

namespace Xceed.Utils.Streams
{
  /// <summary>
  /// Passes the data through and computes the CRC-32 (CRC16: the CRC-32 folded to 16 bits) or the
  /// Adler-32 of every byte read or written. When an expected checksum (other than 0) is given, the
  /// end of reading checks it. Closing closes the inner stream unless Transient.
  /// </summary>
  internal class ChecksumStream : Stream, IPassThroughStream, ITransientStream
  {
    public ChecksumStream( Stream inner, ChecksumType type )
      : this( inner, type, 0, 0 )
    {
    }

    public ChecksumStream( Stream inner, ChecksumType type, int expectedChecksum )
      : this( inner, type, expectedChecksum, 0 )
    {
    }

    /// <param name="expectedChecksum">The checksum the data read must have; 0 checks nothing.</param>
    /// <param name="initialChecksum">The running value to start from; 0 is the usual start.</param>
    public ChecksumStream( Stream inner, ChecksumType type, int expectedChecksum, int initialChecksum )
    {
      if( inner == null )
        throw new ArgumentNullException( "inner" );

      m_inner = inner;
      m_type = type;
      m_expectedChecksum = expectedChecksum;

      if( type == ChecksumType.Adler32 )
        m_value = ( initialChecksum == 0 ) ? 1u : ( uint )initialChecksum;
      else
        m_value = ( uint )initialChecksum;
    }

    #region Checksums

    public int Checksum
    {
      get
      {
        if( m_type == ChecksumType.CRC16 )
          return CalculateCrc16( ( int )m_value );

        return ( int )m_value;
      }
    }

    /// <summary>
    /// Continues the CRC-32 crc (0 to start) over the bytes.
    /// </summary>
    public static int CalculateCrc32( byte[] buffer, int offset, int count, int crc )
    {
      uint value = ~( uint )crc;

      for( int i = offset; i < offset + count; i++ )
        value = CrcTable[ ( value ^ buffer[ i ] ) & 0xFF ] ^ ( value >> 8 );

      return ( int )~value;
    }

    /// <summary>
    /// Folds a CRC-32 to 16 bits.
    /// </summary>
    public static int CalculateCrc16( int crc32 )
    {
      return ( ( crc32 >> 16 ) ^ crc32 ) & 0xFFFF;
    }

    /// <summary>
    /// One step of the CRC-32 table on the low byte of b, without the pre/post inversion (the
    /// ZipCrypto key update).
    /// </summary>
    public static uint UniqueCrc32( uint crc, uint b )
    {
      return CrcTable[ ( crc ^ b ) & 0xFF ] ^ ( crc >> 8 );
    }

    public static int CalculateAdler32( byte[] buffer, int offset, int count, int adler )
    {
      uint a = ( uint )adler & 0xFFFF;
      uint b = ( ( uint )adler >> 16 ) & 0xFFFF;

      while( count > 0 )
      {
        // 3800 bytes cannot overflow the sums before the modulo.
        int block = Math.Min( count, 3800 );

        for( int i = 0; i < block; i++ )
        {
          a += buffer[ offset++ ];
          b += a;
        }

        a %= 65521;
        b %= 65521;
        count -= block;
      }

      return ( int )( ( b << 16 ) | a );
    }

    private void Update( byte[] buffer, int offset, int count )
    {
      if( m_type == ChecksumType.Adler32 )
        m_value = ( uint )CalculateAdler32( buffer, offset, count, ( int )m_value );
      else
        m_value = ( uint )CalculateCrc32( buffer, offset, count, ( int )m_value );
    }

    private static uint[] CreateCrcTable()
    {
      uint[] table = new uint[ 256 ];

      for( uint n = 0; n < 256; n++ )
      {
        uint c = n;

        for( int k = 0; k < 8; k++ )
          c = ( ( c & 1 ) != 0 ) ? ( 0xEDB88320 ^ ( c >> 1 ) ) : ( c >> 1 );

        table[ n ] = c;
      }

      return table;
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
      get { return false; }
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
      set { throw new NotSupportedException( "A ChecksumStream is not seekable." ); }
    }

    public override void Flush()
    {
      this.Inner.Flush();
    }

    public override int Read( byte[] buffer, int offset, int count )
    {
      int read = this.Inner.Read( buffer, offset, count );

      if( read > 0 )
      {
        this.Update( buffer, offset, read );
      }
      else if( ( count > 0 ) && ( m_expectedChecksum != 0 ) && ( this.Checksum != m_expectedChecksum ) )
      {
        throw new IOException( "The calculated checksum differs from the stored checksum." );
      }

      return read;
    }

    public override long Seek( long offset, SeekOrigin origin )
    {
      throw new NotSupportedException( "A ChecksumStream is not seekable." );
    }

    public override void SetLength( long value )
    {
      throw new NotSupportedException( "A ChecksumStream is not seekable." );
    }

    public override void Write( byte[] buffer, int offset, int count )
    {
      this.Inner.Write( buffer, offset, count );

      if( count > 0 )
        this.Update( buffer, offset, count );
    }

    protected override void Dispose( bool disposing )
    {
      if( disposing && ( m_inner != null ) && !m_transient )
        m_inner.Dispose();

      m_inner = null;
      base.Dispose( disposing );
    }

    private Stream Inner
    {
      get
      {
        if( m_inner == null )
          throw new ObjectDisposedException( "ChecksumStream", "Cannot access a stream once it has been closed." );

        return m_inner;
      }
    }

    #endregion

    private static readonly uint[] CrcTable = CreateCrcTable();

    private Stream m_inner;
    private ChecksumType m_type;
    private int m_expectedChecksum;
    private uint m_value;
    private bool m_transient;
  }
}
