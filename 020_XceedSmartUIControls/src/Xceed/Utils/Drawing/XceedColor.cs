using System;
using System.Drawing;
using System.Globalization;

namespace Xceed.Utils.Drawing
{
  #region XceedColor class

  /// <summary>
  /// Utilitary methods that deals with colors.
  /// </summary>
  internal sealed class XceedColor
  {
    #region Constructors

    /// <summary>
    /// To prevent this class from being instantiated.
    /// </summary>
    private XceedColor()
    {
    }

    #endregion Constructors

    #region Public static methods

    /// <summary>
    /// Returns a light colored based on the specified one.
    /// </summary>
    /// <param name="color">The base color.</param>
    /// <param name="percent">The percentage of lightness added to a color up to the maximum lightness value (White).</param>
    /// <returns>A value of a Color struct.</returns>
    public static Color Light( Color color, double percent )
    {
      // percent is a fraction from 0 to 1, not 0 to 100. A value of 0.5 means halfway.
      if( percent < 0 || percent > 1 )
        throw new ArgumentOutOfRangeException( "percent", percent, "The percentage must be greater than or equal to zero and less than or equal to 1." );

      HLSColor hlsColor = new HLSColor( color );

      // Lightness moves that fraction of the way toward 1 (white). Lightness 0.4 with percent 0.5
      // gives 0.4 + 0.6 × 0.5 = 0.7. Percent 1 yields white and 0 keeps the colour.
      hlsColor.Lightness += ( 1.0 - hlsColor.Lightness ) * percent;

      return hlsColor.ToColor();
    }// End of Light method

    /// <summary>
    /// Returns a dark colored based on the specified one.
    /// </summary>
    /// <param name="color">The base color.</param>
    /// <param name="percent">The percentage of darkness added to a color up to the maximum darkness value (Black).</param>
    /// <returns>A value of a Color struct.</returns>
    public static Color Dark( Color color, double percent )
    {
      if( percent < 0 || percent > 1 )
        throw new ArgumentOutOfRangeException( "percent", percent, "The percentage must be greater than or equal to zero and less than or equal to 1." );

      HLSColor hlsColor = new HLSColor( color );

      // Lightness is scaled toward 0 (black). Lightness 0.4 with percent 0.5 gives 0.2. Percent 1
      // yields black.
      hlsColor.Lightness -= hlsColor.Lightness * percent;

      return hlsColor.ToColor();
    }// End of Dark method

    /// <summary>
    /// Returns a color from the result of the mix of two colors using the specified ponderation factors.
    /// </summary>
    /// <param name="firstColor">The first color.</param>
    /// <param name="firstColorWeight">Weight of the first color.</param>
    /// <param name="secondColor">The second color.</param>
    /// <returns>A value of a Color struct.</returns>
    public static Color Merge( Color firstColor, double firstColorWeight, Color secondColor )
    {
      // Each channel is a weighted average, with firstColorWeight for the first colour and the
      // remainder for the second. Red 200 and 100 with weight 0.25 gives 50 + 75 = 125. Alpha is
      // not blended, because the three-component Color.FromArgb returns an opaque colour. The
      // weight is not checked, so values outside 0 to 1 can push a channel outside 0 to 255, and
      // FromArgb then throws ArgumentException.
      return Color.FromArgb
        (
        ( int )Math.Round
        (
        firstColor.R * firstColorWeight + secondColor.R * ( 1.0 - firstColorWeight )
        ),
        ( int )Math.Round
        (
        firstColor.G * firstColorWeight + secondColor.G * ( 1.0 - firstColorWeight )
        ),
        ( int )Math.Round
        (
        firstColor.B * firstColorWeight + secondColor.B * ( 1.0 - firstColorWeight )
        )
        );
    }// End of Merge method

    #endregion Public static methods

    #region Internal Methods

    /// <summary>
    /// Returns palette entry colorIndex from the table below.
    /// </summary>
    internal static Color GetColorPattern( int colorIndex )
    {
      // The table holds four bytes per colour, so Length >> 2 is the number of entries. Valid
      // indexes run from 0 to that count minus one.
      if( colorIndex < 0 || colorIndex >= ( _styleColorPatterns.Length >> 2 ) )
        throw new ArgumentOutOfRangeException( "colorIndex", colorIndex, "The color index must be between 0 and " + ( _styleColorPatterns.Length >> 2 ).ToString( CultureInfo.InvariantCulture ) );

      // Entry n occupies bytes 4n to 4n + 3, read in alpha, red, green, blue order. Entry 2 uses
      // bytes 8 to 11.
      return Color.FromArgb
        (
        ( int )_styleColorPatterns[ ( colorIndex << 2 ) ],
        ( int )_styleColorPatterns[ ( colorIndex << 2 ) + 1 ],
        ( int )_styleColorPatterns[ ( colorIndex << 2 ) + 2 ],
        ( int )_styleColorPatterns[ ( colorIndex << 2 ) + 3 ]
        );
    }

    #endregion Internal Methods

    #region StyleColorPatterns Fields

    // Each group of 4 values represent aARGB color value
    private static byte[] _styleColorPatterns = 
    {
      ( byte )11,
      ( byte )55,
      ( byte )186,
      ( byte )143,
      ( byte )56,
      ( byte )44,
      ( byte )73,
      ( byte )91,
      ( byte )68,
      ( byte )12,
      ( byte )94,
      ( byte )107,
      ( byte )95,
      ( byte )10,
      ( byte )140,
      ( byte )203,
      ( byte )10,
      ( byte )93,
      ( byte )122,
      ( byte )88,
      ( byte )95,
      ( byte )61,
      ( byte )93,
      ( byte )91,
      ( byte )33,
      ( byte )11,
      ( byte )134,
      ( byte )241,
      ( byte )52,
      ( byte )93,
      ( byte )123,
      ( byte )87,
      ( byte )86,
      ( byte )58,
      ( byte )44,
      ( byte )69,
      ( byte )28,
      ( byte )59,
      ( byte )186,
      ( byte )253,
      ( byte )50,
      ( byte )30,
      ( byte )125,
      ( byte )82,
      ( byte )45,
      ( byte )52,
      ( byte )89,
      ( byte )44,
      ( byte )47,
      ( byte )12,
      ( byte )143,
      ( byte )251,
      ( byte )77,
      ( byte )44,
      ( byte )73,
      ( byte )47,
      ( byte )89,
      ( byte )55,
      ( byte )107,
      ( byte )44,
      ( byte )23,
      ( byte )10,
      ( byte )186,
      ( byte )200,
      ( byte )9,
      ( byte )93,
      ( byte )90,
      ( byte )80,
      ( byte )110,
      ( byte )61,
      ( byte )88,
      ( byte )123,
      ( byte )4,
      ( byte )79,
      ( byte )131,
      ( byte )204,
      ( byte )50,
      ( byte )26,
      ( byte )122,
      ( byte )95,
      ( byte )110,
      ( byte )10,
      ( byte )107,
      ( byte )18,
      ( byte )95,
      ( byte )20,
      ( byte )137,
      ( byte )143,
      ( byte )54,
      ( byte )40,
      ( byte )15,
      ( byte )10,
      ( byte )92,
      ( byte )63,
      ( byte )71,
      ( byte )94,
      ( byte )36,
      ( byte )54,
      ( byte )133,
      ( byte )251,
      ( byte )77,
      ( byte )101,
      ( byte )74,
      ( byte )20,
      ( byte )45,
      ( byte )125,
      ( byte )28,
      ( byte )28,
      ( byte )106,
      ( byte )79,
      ( byte )194,
      ( byte )143,
      ( byte )5,
      ( byte )24,
      ( byte )72,
      ( byte )104,
      ( byte )105,
      ( byte )79,
      ( byte )121,
      ( byte )93,
      ( byte )25,
      ( byte )59,
      ( byte )148,
      ( byte )204,
      ( byte )63,
      ( byte )26,
      ( byte )15,
      ( byte )116,
      ( byte )83,
      ( byte )10,
      ( byte )18,
      ( byte )44
    };

    #endregion StyleColorPatterns Fields
  }// End of XceedColor class

  #endregion XceedColor class
}
