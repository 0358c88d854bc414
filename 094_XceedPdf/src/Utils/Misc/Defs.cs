namespace Xceed.Pdf.Utils.Misc
{
  /// <summary>
  /// Digit and numbering tables of Converter and the byte orders of the char readers and writers.
  /// </summary>
  public class Defs
  {
    /// <summary>
    /// HighFirst and LowFirst read or write two bytes per char; HighOnly and LowOnly one byte.
    /// </summary>
    public enum ByteOrder
    {
      HighFirst,
      LowFirst,
      HighOnly,
      LowOnly
    }

    public static readonly char[] HexDigits = "0123456789ABCDEF".ToCharArray();

    /// <summary>
    /// Units[n] and Tenths[n] are the last and the tens digit of n, for n from 0 to 99.
    /// </summary>
    public static readonly char[] Units = MakeDigits( false );
    public static readonly char[] Tenths = MakeDigits( true );

    public static readonly string[] RomanUnits = { "", "i", "ii", "iii", "iv", "v", "vi", "vii", "viii", "ix" };
    public static readonly string[] RomanTens = { "", "x", "xx", "xxx", "xl", "l", "lx", "lxx", "lxxx", "xc" };
    public static readonly string[] RomanHundreds = { "", "c", "cc", "ccc", "cd", "d", "dc", "dcc", "dccc", "cm" };
    public static readonly string[] RomanThousands = { "", "m", "mm", "mmm", "mmmm", "mmmmm" };

    private static char[] MakeDigits( bool tens )
    {
      char[] digits = new char[ 100 ];

      for( int i = 0; i < 100; i++ )
        digits[ i ] = ( char )( '0' + ( tens ? i / 10 : i % 10 ) );
      return digits;
    }
  }
}

namespace Xceed.Pdf.Utils.Misc.Assert
{
}
