using System;
using System.IO;
using System.Text;

namespace Xceed.SSH.SFtp
{
  /// <summary>
  /// Builds the body of an SFTP packet: big-endian integers and length-prefixed strings (UTF-8 for
  /// text), as RFC 4251 section 5 defines them.
  /// </summary>
  internal class SFtpPacketWriter
  {
    private MemoryStream m_stream = new MemoryStream();

    public void WriteByte( byte value )
    {
      m_stream.WriteByte( value );
    }

    public void WriteUInt32( uint value )
    {
      // Most significant byte first: 0x01020304 is written as 01 02 03 04.
      m_stream.WriteByte( ( byte )( value >> 24 ) );
      m_stream.WriteByte( ( byte )( value >> 16 ) );
      m_stream.WriteByte( ( byte )( value >> 8 ) );
      m_stream.WriteByte( ( byte )value );
    }

    public void WriteUInt64( long value )
    {
      // The high word goes first. A negative long is written as its two's-complement bits.
      this.WriteUInt32( ( uint )( ( ulong )value >> 32 ) );
      this.WriteUInt32( ( uint )value );
    }

    public void WriteString( byte[] value, int offset, int count )
    {
      // The prefix is count, not the array's length, so only the slice is described.
      this.WriteUInt32( ( uint )count );
      m_stream.Write( value, offset, count );
    }

    public void WriteString( byte[] value )
    {
      this.WriteString( value, 0, value.Length );
    }

    public void WriteString( string value )
    {
      // Null is sent as an empty string with a zero length.
      this.WriteString( Encoding.UTF8.GetBytes( value ?? string.Empty ) );
    }

    public void WriteRaw( byte[] value )
    {
      // Writes the bytes with no length prefix.
      m_stream.Write( value, 0, value.Length );
    }

    public byte[] ToArray()
    {
      return m_stream.ToArray();
    }
  }

  /// <summary>
  /// Reads the body of a received SFTP packet.
  /// </summary>
  internal class SFtpPacketReader
  {
    private byte[] m_data;
    private int m_position;

    public SFtpPacketReader( byte[] data )
    {
      m_data = data;
    }

    public bool EndOfData
    {
      get { return m_position >= m_data.Length; }
    }

    public byte ReadByte()
    {
      this.Require( 1 );
      return m_data[ m_position++ ];
    }

    public uint ReadUInt32()
    {
      this.Require( 4 );
      uint value = ( ( uint )m_data[ m_position ] << 24 ) | ( ( uint )m_data[ m_position + 1 ] << 16 )
                 | ( ( uint )m_data[ m_position + 2 ] << 8 ) | m_data[ m_position + 3 ];
      m_position += 4;
      return value;
    }

    public long ReadUInt64()
    {
      ulong high = this.ReadUInt32();
      // A high word of 1 and a low word of 2 give 0x100000002. Results of 2^63 and above are
      // negative.
      return ( long )( ( high << 32 ) | this.ReadUInt32() );
    }

    public byte[] ReadBytes()
    {
      // A length above int.MaxValue turns negative here, and Require rejects it.
      int length = ( int )this.ReadUInt32();
      this.Require( length );

      byte[] value = new byte[ length ];
      Buffer.BlockCopy( m_data, m_position, value, 0, length );
      m_position += length;
      return value;
    }

    public string ReadString()
    {
      return Encoding.UTF8.GetString( this.ReadBytes() );
    }

    private void Require( int count )
    {
      // The check runs before the position moves, so a failed read consumes nothing.
      if( ( count < 0 ) || ( m_position + count > m_data.Length ) )
        throw new SFtpIOException( "The SFTP packet ends before its data: {0} bytes needed at {1} of {2}.", count, m_position, m_data.Length );
    }
  }
}
