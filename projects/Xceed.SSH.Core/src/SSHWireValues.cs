using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Xceed.SSH.Core
{
  /// <summary>
  /// The data type representations of RFC 4251 section 5: byte, boolean, uint32, string, mpint
  /// and name-list, read from and written to streams in network byte order.
  /// </summary>
  public static class SSHByte
  {
    /// <summary>
    /// count grows only after a successful read; every reader here adds the bytes it consumed to
    /// it.
    /// </summary>
    public static byte Read( Stream stream, ref int count )
    {
      int value = stream.ReadByte();

      // ReadByte returns -1 at the end of the stream.
      if( value < 0 )
        throw new EndOfStreamException();

      count += 1;
      return (byte)value;
    }

    public static byte Read( byte[] buffer, int offset )
    {
      return buffer[ offset ];
    }

    public static int Write( byte value, Stream stream )
    {
      stream.WriteByte( value );
      return 1;
    }

    public static int Write( byte[] buffer, int offset, int count, Stream stream )
    {
      stream.Write( buffer, offset, count );
      return count;
    }

    internal static void ReadFull( Stream stream, byte[] buffer, int offset, int count )
    {
      // Stream.Read may return fewer bytes than asked, so it loops until count bytes are in or the
      // stream ends.
      while( count > 0 )
      {
        int read = stream.Read( buffer, offset, count );

        if( read <= 0 )
          throw new EndOfStreamException();

        offset += read;
        count -= read;
      }
    }
  }

  public struct SSHBool
  {
    public bool Value;

    public SSHBool( bool value )
    {
      Value = value;
    }

    public static bool Read( Stream stream, ref int count )
    {
      // Any nonzero byte reads as true, as RFC 4251 requires; only 0 or 1 is written.
      return SSHByte.Read( stream, ref count ) != 0;
    }

    public static int Write( bool value, Stream stream )
    {
      return SSHByte.Write( (byte)( value ? 1 : 0 ), stream );
    }
  }

  /// <summary>
  /// A 32-bit unsigned value, kept in an int; as a value it is the packet sequence counter that
  /// wraps around after 2^32 packets.
  /// </summary>
  public struct SSHUInt32
  {
    private int m_value;

    public SSHUInt32( int value )
    {
      m_value = value;
    }

    public int Value
    {
      get { return m_value; }
      set { m_value = value; }
    }

    public void Increment()
    {
      // Wraps the way the unsigned counter does: -1 (0xFFFFFFFF) plus one gives 0, and
      // int.MaxValue plus one gives int.MinValue (2^31).
      m_value = unchecked( m_value + 1 );
    }

    public static int Read( Stream stream, ref int count )
    {
      byte[] buffer = new byte[ 4 ];
      SSHByte.ReadFull( stream, buffer, 0, 4 );
      count += 4;
      return SSHUInt32.Read( buffer, 0 );
    }

    public static int Read( byte[] buffer, int offset )
    {
      // Big-endian: 00 00 01 02 gives 258. Values of 2^31 or more come back negative: FF FF FF FF
      // gives -1.
      return ( buffer[ offset ] << 24 ) | ( buffer[ offset + 1 ] << 16 ) | ( buffer[ offset + 2 ] << 8 ) | buffer[ offset + 3 ];
    }

    /// <summary>
    /// Returns false, with nothing counted, when the stream ends before the four bytes.
    /// </summary>
    public static bool TryRead( Stream stream, ref int value, ref int count )
    {
      byte[] buffer = new byte[ 4 ];
      int offset = 0;

      while( offset < 4 )
      {
        int read = stream.Read( buffer, offset, 4 - offset );

        // On false, value and count are left untouched, while bytes already read are gone from the
        // stream.
        if( read <= 0 )
          return false;

        offset += read;
      }

      value = SSHUInt32.Read( buffer, 0 );
      count += 4;
      return true;
    }

    public static int Write( int value, Stream stream )
    {
      byte[] buffer = new byte[ 4 ];
      SSHUInt32.Write( value, buffer, 0 );
      stream.Write( buffer, 0, 4 );
      return 4;
    }

    public static int Write( int value, Stream stream, ref int count )
    {
      int written = SSHUInt32.Write( value, stream );
      count += written;
      return written;
    }

    public static void Write( int value, byte[] buffer, int offset )
    {
      buffer[ offset ] = (byte)( value >> 24 );
      buffer[ offset + 1 ] = (byte)( value >> 16 );
      buffer[ offset + 2 ] = (byte)( value >> 8 );
      buffer[ offset + 3 ] = (byte)value;
    }

    public static int Write( long value, Stream stream )
    {
      // Only the low 32 bits are written: 0x100000005 writes 5.
      return SSHUInt32.Write( unchecked( (int)value ), stream );
    }
  }

  public static class SSHUInt64
  {
    public static long Read( Stream stream, ref int count )
    {
      // Cast through uint so a set top bit doesn't sign-extend: low FF FF FF FF stays 0xFFFFFFFF
      // instead of -1.
      long high = (uint)SSHUInt32.Read( stream, ref count );
      long low = (uint)SSHUInt32.Read( stream, ref count );
      return ( high << 32 ) | low;
    }

    public static int Write( long value, Stream stream )
    {
      SSHUInt32.Write( (int)( value >> 32 ), stream );
      SSHUInt32.Write( (int)value, stream );
      return 8;
    }
  }

  public static class SSHString
  {
    public static void Read( Stream stream, ref byte[] data, ref int count )
    {
      data = SSHString.Read( stream, ref count );
    }

    public static byte[] Read( Stream stream, ref int count )
    {
      int length = SSHUInt32.Read( stream, ref count );

      // A length of 2^31 or more arrives negative and is refused before any allocation.
      if( length < 0 )
        throw new InvalidLengthException( int.MaxValue, length );

      byte[] data = new byte[ length ];
      SSHByte.ReadFull( stream, data, 0, length );
      count += length;
      return data;
    }

    public static string Read( Stream stream, Encoding encoding, ref int count )
    {
      return encoding.GetString( SSHString.Read( stream, ref count ) );
    }

    public static int Write( byte[] data, Stream stream )
    {
      // A null array is written as an empty string: four zero bytes.
      return SSHString.Write( data, 0, ( data == null ) ? 0 : data.Length, stream );
    }

    public static int Write( byte[] data, int offset, int count, Stream stream )
    {
      SSHUInt32.Write( count, stream );

      // With count 0 only the length is written, so data may then be null.
      if( count > 0 )
        stream.Write( data, offset, count );

      return 4 + count;
    }

    public static int Write( byte[] data, int offset, int length, Stream stream, ref int count )
    {
      int written = SSHString.Write( data, offset, length, stream );
      count += written;
      return written;
    }

    public static int Write( string value, Encoding encoding, Stream stream )
    {
      // A null string is written as an empty one.
      return SSHString.Write( encoding.GetBytes( value ?? string.Empty ), stream );
    }

    public static int GetSize( byte[] data )
    {
      return 4 + ( ( data == null ) ? 0 : data.Length );
    }

    public static int GetSize( byte[] data, int count )
    {
      return 4 + count;
    }

    public static int GetSize( string value, Encoding encoding )
    {
      return 4 + encoding.GetByteCount( value ?? string.Empty );
    }
  }

  /// <summary>
  /// Multiple precision integers in two's complement, big-endian. The byte arrays handed to and
  /// returned by this class hold the unsigned magnitude, big-endian.
  /// </summary>
  public static class SSHMPInt
  {
    public static byte[] Read( Stream stream, ref int count )
    {
      // Returns the bytes as on the wire; a leading zero byte added for the sign is kept.
      return SSHString.Read( stream, ref count );
    }

    public static int Write( byte[] value, Stream stream )
    {
      byte[] encoded = SSHMPInt.Encode( value );
      return SSHString.Write( encoded, stream );
    }

    public static int GetSize( byte[] value )
    {
      return SSHString.GetSize( SSHMPInt.Encode( value ) );
    }

    private static byte[] Encode( byte[] value )
    {
      if( value == null )
        return new byte[ 0 ];

      int start = 0;

      // Leading zeros are dropped, since RFC 4251 forbids unnecessary ones.
      while( ( start < value.Length ) && ( value[ start ] == 0 ) )
        start++;

      // Zero, or an empty array, is written as a zero-length string, as RFC 4251 encodes zero.
      if( start == value.Length )
        return new byte[ 0 ];

      // A set high bit would read as negative: a zero byte is put in front.
      int extra = ( ( value[ start ] & 0x80 ) != 0 ) ? 1 : 0;
      // Example: 00 00 80 01 gives start 2 and extra 1, so 00 80 01, written as 00 00 00 03 00 80
      // 01.
      byte[] encoded = new byte[ value.Length - start + extra ];
      Buffer.BlockCopy( value, start, encoded, extra, value.Length - start );
      return encoded;
    }
  }

  public static class SSHNameList
  {
    public static string[] Read( Stream stream, ref int count )
    {
      string names = SSHString.Read( stream, Encoding.ASCII, ref count );

      // Split on an empty string would give one empty name, so none is returned instead.
      if( names.Length == 0 )
        return new string[ 0 ];

      // Names are split as sent; ",," yields an empty entry.
      return names.Split( ',' );
    }

    public static int Write( IEnumerable<string> names, Stream stream )
    {
      // A null list is written as an empty name-list.
      return SSHString.Write( SSHNameList.ToString( names, "," ), Encoding.ASCII, stream );
    }

    public static int GetSize( IEnumerable<string> names )
    {
      return SSHString.GetSize( SSHNameList.ToString( names, "," ), Encoding.ASCII );
    }

    public static string ToString( IEnumerable<string> names )
    {
      return SSHNameList.ToString( names, "," );
    }

    private static string ToString( IEnumerable<string> names, string separator )
    {
      if( names == null )
        return string.Empty;

      // RFC 4251 forbids commas in names, so joining needs no escaping.
      return string.Join( separator, names );
    }
  }
}
