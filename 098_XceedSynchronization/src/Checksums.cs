/*
 * Computes an Adler-32 checksum over part of a byte array, continuing from an earlier checksum
 * value so that long input can be fed in pieces. The running value is split into two 16-bit sums.
 * These are updated byte by byte and reduced modulo 65521 after each block.
 */
namespace Xceed.Synchronization
{
  internal class Checksums
  {

    /// <summary>
    /// Example with adler = 1 and bytes {1, 2}: s1 goes 1, 2, 4 and s2 goes 0, 2, 6, so the result
    /// is (6 &lt;&lt; 16) | 4. A negative count makes the checked cast throw OverflowException.
    /// Reading past the end of the array throws IndexOutOfRangeException. startindex is a local
    /// copy, so the caller's index does not move.
    /// </summary>
    public static uint CalculateAdler32Checksum( uint adler, byte [] buf, int startindex, int count )
    {
      uint s1 = ( ( adler ) & 0xFFFF );
      uint s2 = ( ( adler >> 16 ) & 0xFFFF );

      // A null buffer returns 1, the Adler-32 starting value, whatever adler was passed.
      if ( buf == null )
        return 1; // uLong adler32(0L, Z_NULL, 0)

      uint iCount = checked( ( uint ) count );

      uint n;

      while ( iCount > 0 )
      {

        // 5552 is the largest block that keeps s2 inside a uint until the modulo. A larger block
        // could make the checked additions throw OverflowException.
        n = ( iCount < 5552 ? iCount : 5552 );
        iCount = checked( iCount - n );

        while ( n >= 16 )
        {
          s1 = checked( s1 + buf[ startindex++ ] );
          s2 = checked( s2 + s1 );
          s1 = checked( s1 + buf[ startindex++ ] );
          s2 = checked( s2 + s1 );
          s1 = checked( s1 + buf[ startindex++ ] );
          s2 = checked( s2 + s1 );
          s1 = checked( s1 + buf[ startindex++ ] );
          s2 = checked( s2 + s1 );
          s1 = checked( s1 + buf[ startindex++ ] );
          s2 = checked( s2 + s1 );
          s1 = checked( s1 + buf[ startindex++ ] );
          s2 = checked( s2 + s1 );
          s1 = checked( s1 + buf[ startindex++ ] );
          s2 = checked( s2 + s1 );
          s1 = checked( s1 + buf[ startindex++ ] );
          s2 = checked( s2 + s1 );
          s1 = checked( s1 + buf[ startindex++ ] );
          s2 = checked( s2 + s1 );
          s1 = checked( s1 + buf[ startindex++ ] );
          s2 = checked( s2 + s1 );
          s1 = checked( s1 + buf[ startindex++ ] );
          s2 = checked( s2 + s1 );
          s1 = checked( s1 + buf[ startindex++ ] );
          s2 = checked( s2 + s1 );
          s1 = checked( s1 + buf[ startindex++ ] );
          s2 = checked( s2 + s1 );
          s1 = checked( s1 + buf[ startindex++ ] );
          s2 = checked( s2 + s1 );
          s1 = checked( s1 + buf[ startindex++ ] );
          s2 = checked( s2 + s1 );
          s1 = checked( s1 + buf[ startindex++ ] );
          s2 = checked( s2 + s1 );
          n = checked( n - 16 );
        }

        if ( n != 0 )
        {
          do
          {
            s1 = checked( s1 + buf[ startindex++ ] );
            s2 = checked( s2 + s1 );
          }
          while ( checked( --n ) != 0 );
        }


        s1 %= 65521;
        s2 %= 65521;

      }

      return ( s2 << 16 | s1 );
    }

    private static int RollingChecksum( byte[] data, int length )
    {
      return 0;
    }

  }
}
