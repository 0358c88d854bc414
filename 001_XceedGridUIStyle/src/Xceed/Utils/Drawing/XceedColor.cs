/*
 * Static color helpers. Light and Dark move a color's lightness through HLSColor, Merge blends two
 * colors by weight, and GetColorPattern reads a color from a built-in byte table. The Light, Dark
 * and Merge results are built from red, green and blue only, so they come back opaque.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Globalization;

namespace Xceed.Utils.Drawing
{
  internal sealed class XceedColor
  {
    private XceedColor()
    {
    }

    #region Public Methods

    /// <summary>
    /// Moves lightness toward 1 by the given fraction of the remaining gap, so lightness 0.4 with
    /// percent 0.5 becomes 0.4 + 0.6 * 0.5 = 0.7. Percent 0 keeps the lightness, and percent 1
    /// gives white.
    /// </summary>
    public static Color Light( Color color, double percent )
    {
      if( ( percent < 0 ) || ( percent > 1 ) )
        throw new System.ArgumentOutOfRangeException( "percent", percent, "The percentage must be greater than or equal to zero and less than or equal to 1." );

      HLSColor hls = new HLSColor( color );

      hls.Lightness += ( 1 - hls.Lightness ) * percent;

      return hls.ToColor();
    }

    /// <summary>
    /// Moves lightness toward 0 by the given fraction, so lightness 0.4 with percent 0.5 becomes
    /// 0.2. Percent 1 gives black.
    /// </summary>
    public static Color Dark( Color color, double percent )
    {
      if( ( percent < 0 ) || ( percent > 1 ) )
        throw new System.ArgumentOutOfRangeException( "percent", percent, "The percentage must be greater than or equal to zero and less than or equal to 1." );

      HLSColor hls = new HLSColor( color );

      hls.Lightness -= hls.Lightness * percent;

      return hls.ToColor();
    }

    /// <summary>
    /// Merges 2 colors.
    /// </summary>
    public static Color Merge( Color firstColor, double firstColorWeight, Color secondColor )
    {
      // weightedAverage = value1 * weight1 + value2 * weight2 + ...
      return Color.FromArgb(
        ( int )Math.Round( firstColor.R * firstColorWeight + secondColor.R * ( 1 - firstColorWeight ) ),
        ( int )Math.Round( firstColor.G * firstColorWeight + secondColor.G * ( 1 - firstColorWeight ) ),
        ( int )Math.Round( firstColor.B * firstColorWeight + secondColor.B * ( 1 - firstColorWeight ) )
        );
    }
    #endregion

    /// <summary>
    /// Entry i is the four bytes starting at 4 * i, passed to Color.FromArgb as alpha, red, green
    /// and blue; index 2 reads bytes 8 to 11. Indexes from 0 up to but not including Length / 4 are
    /// accepted.
    /// </summary>
    internal static Color GetColorPattern( int colorIndex )
    {
      if( ( colorIndex < 0 ) || ( colorIndex >= ( _styleColorPatterns.Length / 4 ) ) )
        throw new ArgumentOutOfRangeException( "colorIndex", colorIndex, "The color index must be between 0 and " + ( _styleColorPatterns.Length / 4 ).ToString( CultureInfo.InvariantCulture ) );

      return Color.FromArgb(
        _styleColorPatterns[ colorIndex * 4 ],
        _styleColorPatterns[ colorIndex * 4 + 1 ],
        _styleColorPatterns[ colorIndex * 4 + 2 ],
        _styleColorPatterns[ colorIndex * 4 + 3 ] );
    }

    /// <summary>
    /// Length must stay a multiple of 4, since each entry takes four bytes and the index bound is
    /// Length / 4.
    /// </summary>
    private static byte[] _styleColorPatterns = {
      0x0b, 0x37, 0xba, 0x8f, 0x38, 0x2c, 0x49, 0x5b, 0x44, 0x0c, 0x5e, 0x6b,
      0x5f, 0x0a, 0x8c, 0xcb, 0x0a, 0x5d, 0x7a, 0x58, 0x5f, 0x3d, 0x5d, 0x5b,
      0x21, 0x0b, 0x86, 0xf1, 0x34, 0x5d, 0x7b, 0x57, 0x56, 0x3a, 0x2c, 0x45,
      0x1c, 0x3b, 0xba, 0xfd, 0x32, 0x1e, 0x7d, 0x52, 0x2d, 0x34, 0x59, 0x2c,
      0x2f, 0x0c, 0x8f, 0xfb, 0x4d, 0x2c, 0x49, 0x2f, 0x59, 0x37, 0x6b, 0x2c,
      0x17, 0x0a, 0xba, 0xc8, 0x09, 0x5d, 0x5a, 0x50, 0x6e, 0x3d, 0x58, 0x7b,
      0x04, 0x4f, 0x83, 0xcc, 0x32, 0x1a, 0x7a, 0x5f, 0x6e, 0x0a, 0x6b, 0x12,
      0x5f, 0x14, 0x89, 0x8f, 0x36, 0x28, 0x0f, 0x0a, 0x5c, 0x3f, 0x47, 0x5e,
      0x24, 0x36, 0x85, 0xfb, 0x4d, 0x65, 0x4a, 0x14, 0x2d, 0x7d, 0x1c, 0x1c,
      0x6a, 0x4f, 0xc2, 0x8f, 0x05, 0x18, 0x48, 0x68, 0x69, 0x4f, 0x79, 0x5d,
      0x19, 0x3b, 0x94, 0xcc, 0x3f, 0x1a, 0x0f, 0x74, 0x53, 0x0a, 0x12, 0x2c
    };
  }
}
