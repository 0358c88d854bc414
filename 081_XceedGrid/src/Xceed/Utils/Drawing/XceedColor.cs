/*
 * Holds a colour as hue in degrees (0 to 360) plus luminance and saturation (0 to 1), with range
 * checks in the constructor and every setter. FromColor converts RGB to these values and ToColor
 * converts back. Light and Dark make that round trip and only change luminance in between. Merge
 * blends two colours directly in RGB, and GetColorPattern reads fixed ARGB entries from a byte
 * table.
 */
namespace Xceed.Utils.Drawing
{
  using System;
  using System.Drawing;

  internal class XceedColor
  {
    private float m_hue;
    private float m_luminance;
    private float m_saturation;

    /// <summary>
    /// Computes one RGB channel from the lower bound rm1, the upper bound rm2 and a hue offset rh.
    /// The offset is wrapped once into range. Below 60 the value ramps from rm1 to rm2, up to 180
    /// it stays at rm2, up to 240 it ramps back down, and past that it stays rm1. The result is
    /// scaled to 0 to 255 and truncated.
    /// </summary>
    private static byte _ToRGB( float rm1, float rm2, float rh )
    {
      if( rh > 360f )
        rh -= 360f;
      else
        if( rh < 0f )
          rh += 360f;

      if( rh < 60f )
        rm1 = rm1 + ( rm2 - rm1 ) * rh / 60f;
      else
        if( rh < 180f )
          rm1 = rm2;
        else
          if( rh < 240f )
            rm1 = rm1 + ( rm2 - rm1 ) * ( 240f - rh ) / 60f;

      return ( byte )( rm1 * 255f );
    }

    /// <summary>
    /// Packs h into bits 0 to 7, l into bits 8 to 15 and s into bits 16 to 23; HLS_H, HLS_L and
    /// HLS_S below extract each byte again.
    /// </summary>
    private static uint HLS( byte h, byte l, byte s )
    {
      return ( ( uint )h | ( uint )l << 8 | ( uint )s << 16 );
    }

    private static byte HLS_H( uint hls )
    {
      return ( byte )( hls & 0x000000ff );
    }

    private static byte HLS_L( uint hls )
    {
      return ( byte )( ( hls >> 8 ) & 0x000000ff );
    }

    private static byte HLS_S( uint hls )
    {
      return ( byte )( ( hls >> 16 ) & 0x000000ff );
    }

    public XceedColor( float hue, float luminance, float saturation )
    {
      if( hue < 0f || hue > 360f )
        throw new ArgumentOutOfRangeException( "hue", hue, "The hue must be greater than or equal to zero and less than or equal to 360." );

      if( luminance < 0f || luminance > 1 )
        throw new ArgumentOutOfRangeException( "luminance", luminance, "The luminance must be greater than or equal to zero and less than or equal to 1." );

      if( saturation < 0f || saturation > 1 )
        throw new ArgumentOutOfRangeException( "saturation", saturation, "The saturation must be greater than or equal to zero and less than or equal to 1." );

      m_hue = hue;
      m_luminance = luminance;
      m_saturation = saturation;
    }

    public float Hue
    {
      get
      {
        return m_hue;
      }
      set
      {
        if( value < 0f || value > 360f )
          throw new ArgumentOutOfRangeException( "Hue", value, "The hue must be greater than or equal to zero and less than or equal to 360." );

        m_hue = value;
      }
    }

    public float Luminance
    {
      get
      {
        return m_luminance;
      }
      set
      {
        if( value < 0f || value > 1 )
          throw new ArgumentOutOfRangeException( "Luminance", value, "The luminance must be greater than or equal to zero and less than or equal to 1." );

        m_luminance = value;
      }
    }

    public float Saturation
    {
      get
      {
        return m_saturation;
      }
      set
      {
        if( value < 0f || value > 1 )
          throw new ArgumentOutOfRangeException( "Saturation", value, "The saturation must be greater than or equal to zero and less than or equal to 1." );

        m_saturation = value;
      }
    }

    public Color ToColor()
    {
      // A saturation of zero means grey, with all three channels equal to luminance times 255,
      // truncated. For example, 0.5 gives 127.
      if( m_saturation == 0f )
      {
        byte intValue = ( byte )( m_luminance * 255f );
        return Color.FromArgb( intValue, intValue, intValue );
      }

      float fLum1, fLum2;

      // fLum2 is the upper channel bound and fLum1 mirrors it below the luminance. For hue 0,
      // luminance 0.5 and saturation 1, fLum2 is 1 and fLum1 is 0. Red is then _ToRGB at 120,
      // which gives 255. Green at 0 gives 0, and blue at -120 wraps to 240 and gives 0, so the
      // result is (255, 0, 0).
      if( m_luminance <= 0.5f )
        fLum2 = m_luminance + ( m_luminance * m_saturation );
      else
        fLum2 = ( m_luminance + m_saturation ) - ( m_luminance * m_saturation );

      fLum1 = 2.0f * m_luminance - fLum2;

      byte red = _ToRGB( fLum1, fLum2, m_hue + 120 );
      byte green = _ToRGB( fLum1, fLum2, m_hue );
      byte blue = _ToRGB( fLum1, fLum2, m_hue - 120 );

      return Color.FromArgb( red, green, blue );
    }

    public static XceedColor FromColor( Color color )
    {
      byte min = Math.Min( color.R, Math.Min( color.G, color.B ) );
      byte max = Math.Max( color.R, Math.Max( color.G, color.B ) );

      float minmax = max - min;
      float maxmin = max + min;

      // Luminance is the mean of the largest and smallest channel, scaled to 0 to 1, because 510
      // is 2 times 255.
      float luminance = maxmin / 510.0f;

      float saturation = 0f;
      float hue = 0f;

      // With all channels equal, hue and saturation stay 0 and only luminance carries the grey
      // level.
      if( max != min )
      {
        float r = ( max - color.R ) / minmax;
        float g = ( max - color.G ) / minmax;
        float b = ( max - color.B ) / minmax;

        saturation = ( luminance <= 0.5f ) ? ( minmax / maxmin ) : ( minmax / ( 510f - maxmin ) );

        // The three tests are not exclusive, so when two channels tie for the maximum the later
        // test wins. For (255, 0, 0), b and g are both 1, so hue is 60 times 6, which is 360. That
        // value is kept, because only values above 360 are wrapped and the constructor accepts
        // 360.
        if( color.R == max )
          hue = 60f * ( 6f + b - g );

        if( color.G == max )
          hue = 60f * ( 2f + r - b );

        if( color.B == max )
          hue = 60f * ( 4f + g - r );

        if( hue > 360f )
          hue = hue - 360f;
      }

      return new XceedColor( hue, luminance, saturation );
    }

    public static Color Light( Color color, float percent )
    {
      if( percent < 0f || percent > 1 )
        throw new ArgumentOutOfRangeException( "percent", percent, "The percentage must be greater than or equal to zero and less than or equal to 1." );

      XceedColor xceedColor = FromColor( color );
      // Moves luminance the given fraction of the way toward 1. For example, 0.5 with percent 0.5
      // becomes 0.75. The result cannot exceed 1 while percent is at most 1.
      xceedColor.Luminance = xceedColor.Luminance + ( 1f - xceedColor.Luminance ) * percent;

      return xceedColor.ToColor();
    }

    public static Color Dark( Color color, float percent )
    {
      if( percent < 0f || percent > 1 )
        throw new ArgumentOutOfRangeException( "percent", percent, "The percentage must be greater than or equal to zero and less than or equal to 1." );

      XceedColor xceedColor = FromColor( color );
      // Scales luminance toward 0. For example, 0.5 with percent 0.5 becomes 0.25.
      xceedColor.Luminance = xceedColor.Luminance - ( xceedColor.Luminance * percent );

      return xceedColor.ToColor();
    }

    public static Color Merge( Color firstColor, float firstColorWeight, Color secondColor )
    {
      // Takes a weighted average of each channel and leaves the result opaque. For example, with
      // weight 0.25, red 200 and red 100 give 50 plus 75, which is 125. A weight outside 0 to 1
      // can push a channel outside 0 to 255, and Color.FromArgb then throws.
      return Color.FromArgb(
        ( int )Math.Round( firstColor.R * firstColorWeight + secondColor.R * ( 1 - firstColorWeight ) ),
        ( int )Math.Round( firstColor.G * firstColorWeight + secondColor.G * ( 1 - firstColorWeight ) ),
        ( int )Math.Round( firstColor.B * firstColorWeight + secondColor.B * ( 1 - firstColorWeight ) ) );
    }

    /// <summary>
    /// Each run of four bytes is one entry, read as alpha, red, green and blue. The 33 rows give
    /// valid indices 0 to 32.
    /// </summary>
    private static byte[] _styleColorPatterns = new byte[]
    {
      11, 55, 186, 143,
      56, 44, 73, 91,
      68, 12, 94, 107,
      95, 10, 140, 203,
      10, 93, 122, 88,
      95, 61, 93, 91,
      33, 11, 134, 241,
      52, 93, 123, 87,
      86, 58, 44, 69,
      28, 59, 186, 253,
      50, 30, 125, 82,
      45, 52, 89, 44,
      47, 12, 143, 251,
      77, 44, 73, 47,
      89, 55, 107, 44,
      23, 10, 186, 200,
      9, 93, 90, 80,
      110, 61, 88, 123,
      4, 79, 131, 204,
      50, 26, 122, 95,
      110, 10, 107, 18,
      95, 20, 137, 143,
      54, 40, 15, 10,
      92, 63, 71, 94,
      36, 54, 133, 251,
      77, 101, 74, 20,
      45, 125, 28, 28,
      106, 79, 194, 143,
      5, 24, 72, 104,
      105, 79, 121, 93,
      25, 59, 148, 204,
      63, 26, 15, 116,
      83, 10, 18, 44
    };

    internal static Color GetColorPattern( int colorIndex )
    {
      // Dividing the length by 4 gives the number of entries, so index i reads bytes 4i through 4i
      // + 3.
      if( ( colorIndex < 0 ) || ( colorIndex >= ( _styleColorPatterns.Length / 4 ) ) )
        throw new ArgumentOutOfRangeException( "colorIndex", colorIndex, "The color index must be between 0 and " + ( _styleColorPatterns.Length / 4 ).ToString() );

      return Color.FromArgb( 
        ( int )_styleColorPatterns[ colorIndex * 4 ],
        ( int )_styleColorPatterns[ colorIndex * 4 + 1 ],
        ( int )_styleColorPatterns[ colorIndex * 4 + 2 ],
        ( int )_styleColorPatterns[ colorIndex * 4 + 3 ]
      );
    }
  }
}
