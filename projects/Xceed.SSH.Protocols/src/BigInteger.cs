using System;
using System.Security.Cryptography;

namespace Xceed.Utils.Numerics
{
  /// <summary>
  /// A non-negative big integer in the form the key exchange and RSA code use (big-endian words
  /// and bytes, mutable random generation), over System.Numerics.BigInteger.
  /// </summary>
  public class BigInteger
  {
    private System.Numerics.BigInteger m_value;

    public BigInteger()
    {
    }

    /// <summary>
    /// Big-endian 32-bit words.
    /// </summary>
    public BigInteger( int[] words )
    {
      foreach( int word in words )
        m_value = ( m_value << 32 ) + (uint)word;
    }

    /// <summary>
    /// Big-endian unsigned bytes.
    /// </summary>
    public BigInteger( byte[] bytes )
    {
      byte[] littleEndian = new byte[ bytes.Length + 1 ];

      for( int i = 0; i < bytes.Length; i++ )
        littleEndian[ i ] = bytes[ bytes.Length - 1 - i ];

      m_value = new System.Numerics.BigInteger( littleEndian );
    }

    private BigInteger( System.Numerics.BigInteger value )
    {
      m_value = value;
    }

    /// <summary>
    /// Big-endian unsigned bytes, without leading zero.
    /// </summary>
    public byte[] getBytes()
    {
      return this.getBytes( false );
    }

    /// <summary>
    /// With insertLeadingZeroes, a zero byte precedes a first byte whose high bit is set, so
    /// the bytes also read as a positive two's complement number.
    /// </summary>
    public byte[] getBytes( bool insertLeadingZeroes )
    {
      byte[] littleEndian = m_value.ToByteArray();
      int length = littleEndian.Length;

      while( ( length > 1 ) && ( littleEndian[ length - 1 ] == 0 ) && ( insertLeadingZeroes ? ( littleEndian[ length - 2 ] & 0x80 ) == 0 : true ) )
        length--;

      byte[] bytes = new byte[ length ];

      for( int i = 0; i < length; i++ )
        bytes[ i ] = littleEndian[ length - 1 - i ];

      return bytes;
    }

    public int bitCount()
    {
      int bits = 0;

      for( System.Numerics.BigInteger value = m_value; value > 0; value >>= 1 )
        bits++;

      return bits;
    }

    /// <summary>
    /// Makes this number a random one of at most the given number of bits.
    /// </summary>
    public void genRandomBits( int bits, RandomNumberGenerator random )
    {
      byte[] bytes = new byte[ ( bits + 7 ) / 8 ];
      random.GetBytes( bytes );

      int extraBits = bytes.Length * 8 - bits;

      if( bytes.Length > 0 )
        bytes[ 0 ] &= (byte)( 0xFF >> extraBits );

      m_value = new BigInteger( bytes ).m_value;
    }

    public BigInteger modPow( BigInteger exponent, BigInteger modulus )
    {
      return new BigInteger( System.Numerics.BigInteger.ModPow( m_value, exponent.m_value, modulus.m_value ) );
    }

    public static BigInteger operator -( BigInteger a, BigInteger b ) { return new BigInteger( a.m_value - b.m_value ); }
    public static BigInteger operator -( BigInteger a, int b ) { return new BigInteger( a.m_value - b ); }
    public static BigInteger operator /( BigInteger a, BigInteger b ) { return new BigInteger( a.m_value / b.m_value ); }
    public static BigInteger operator /( BigInteger a, int b ) { return new BigInteger( a.m_value / b ); }
    public static BigInteger operator %( BigInteger a, BigInteger b ) { return new BigInteger( a.m_value % b.m_value ); }
    public static BigInteger operator %( BigInteger a, int b ) { return new BigInteger( a.m_value % b ); }
    public static bool operator <( BigInteger a, BigInteger b ) { return a.m_value < b.m_value; }
    public static bool operator >( BigInteger a, BigInteger b ) { return a.m_value > b.m_value; }
    public static bool operator <=( BigInteger a, BigInteger b ) { return a.m_value <= b.m_value; }
    public static bool operator >=( BigInteger a, BigInteger b ) { return a.m_value >= b.m_value; }
    public static bool operator <( BigInteger a, int b ) { return a.m_value < b; }
    public static bool operator >( BigInteger a, int b ) { return a.m_value > b; }
    public static bool operator <=( BigInteger a, int b ) { return a.m_value <= b; }
    public static bool operator >=( BigInteger a, int b ) { return a.m_value >= b; }

    public override string ToString()
    {
      return m_value.ToString( "X" );
    }
  }
}
