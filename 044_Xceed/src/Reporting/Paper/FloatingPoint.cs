using System;

namespace Xceed.Reporting.Paper
{
  /// <summary>
  /// Tolerant comparison of doubles, used so that tiny rounding differences in layout arithmetic
  /// compare as equal.
  /// </summary>
  internal class FloatingPoint
  {
    /// <summary>
    /// Compares two doubles, x and y, tolerating a small difference in units in the last place.
    /// Returns 0 if the values are almost equal, 1 if x is NaN, -1 if y is NaN,
    /// otherwise 1 if x > y and -1 if x &lt; y (or the sign difference when the signs differ).
    /// </summary>
    public static int Compare( double x , double y )
    {
      long ux = BitConverter.DoubleToInt64Bits( x );
      long uy = BitConverter.DoubleToInt64Bits( y );

      // The tolerance test runs before the NaN and sign checks, so values within 10 units of each
      // other return 0 at once.
      if( AlmostEqualUlpsFinal( ux, uy, 10 ) )
        return 0;

      if( double.IsNaN( x ) )
        return 1;

      if( double.IsNaN( y ) )
        return -1;

      // An arithmetic shift of the sign bit gives 0 for a non-negative value and -1 for a negative
      // one.
      int SignX = ( int )( ux >> 63 );
      int SignY = ( int )( uy >> 63 );

      // With equal signs a plain comparison is enough, because equality was already ruled out
      // above.
      if( SignX == SignY )
        return x > y ? 1 : -1;

      // With differing signs the difference gives the order. For x negative and y positive it is
      // -1 - 0 = -1, so x < y.
      return SignX - SignY;
    }

    /// <summary>
    /// Compares two values by the distance between their 64-bit integer representations.
    /// </summary>
    /// <param name="A">First value as a 64-bit integer.</param>
    /// <param name="B">Second value as a 64-bit integer.</param>
    /// <param name="maxUlps">Maximum allowed distance.</param>
    /// <returns>Returns true if the values are almost equal, false otherwise.</returns>
    public static
    bool AlmostEqualUlpsFinal( long A , long B , Int32 maxUlps )
    {
      long aInt = BitConverter.DoubleToInt64Bits(A);
      // Make aInt lexicographically ordered as a twos-complement int
      if (aInt < 0)
          aInt = 2147483648L - aInt;
      // Make bInt lexicographically ordered as a twos-complement int
      long bInt = BitConverter.DoubleToInt64Bits(B);
      if (bInt < 0)
          bInt = 2147483648L - bInt;

        if (Math.Abs(aInt - bInt) <= maxUlps)
            return true;
        return false;
    }
  }
}
