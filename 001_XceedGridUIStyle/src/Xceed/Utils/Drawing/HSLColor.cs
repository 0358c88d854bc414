using System;
using Drawing = System.Drawing;

namespace Xceed.Utils.Drawing
{
  /// <summary>
  /// Represents a color in the HSL color space.
  /// </summary>
  internal class HSLColor
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="HSLColor"/> class from
    /// a <see cref="System.Drawing.Color"/>.
    /// </summary>
    /// <param name="color">A <see cref="System.Drawing.Color"/></param>
    public HSLColor( Drawing.Color color )
    {
      RGBToHSL( color );
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="HSLColor"/> class from
    /// specified hue, saturation and lightness values.
    /// </summary>
    /// <param name="hue">Hue value (must be between 0 and 360).</param>
    /// <param name="saturation">Saturation value (must be between 0 and 1).</param>
    /// <param name="lightness">Lightness value (must be between 0 and 1).</param>
    public HSLColor( double hue, double saturation, double lightness )
    {
      this.Hue = hue;
      this.Saturation = saturation;
      this.Lightness = lightness;
    }

    /// <summary>
    /// Hue is a weighted percentage of maximum color component strength
    /// and the complementary color; that is red, orange, yellow, green,
    /// blue, violet and back to red (yielding a Hue triangle in the
    /// RGB color-cube from Red->Yellow->Green->Cyan->Blue->Magenta->Red).
    /// Hue values range from 0 to 360.
    /// </summary>
    public double Hue
    {
      get
      {
        return m_hue;
      }
      set
      {
        if( ( value < 0 )
          || ( value > 360 ) )
          throw new ArgumentOutOfRangeException( "Hue", value,
            "The hue must be a between 0 and 360." );

        m_hue = value;
      }
    }

    /// <summary>
    /// Saturation is calculated as a function of the maximum strength
    /// of the R, G and B components, and the complementary color.
    /// Saturation values range from 0 to 1.
    /// </summary>
    public double Saturation
    {
      get
      {
        return m_saturation;
      }
      set
      {
        if( ( value < 0 )
          || ( value > 1 ) )
          throw new ArgumentOutOfRangeException( "Saturation", value,
            "The saturation must be a between 0 and 1." );

        m_saturation = value;
      }
    }

    /// <summary>
    /// Lightness is calculated according to the following algorithm :
    /// L = 1/2 * maxColor + 1/2 * minColor (Where maxColor is the maximum
    /// value R, G or B is, and minColor the minimum)
    /// Lightness values range from 0 to 1.
    /// </summary>
    public double Lightness
    {
      get
      {
        return m_lightness;
      }
      set
      {
        if( ( value < 0 )
          || ( value > 1 ) )
          throw new ArgumentOutOfRangeException( "Lightness", value,
            "The lightness must be a between 0 and 1." );

        m_lightness = value;
      }
    }

    /// <summary>
    /// Returns a <see cref="System.Drawing.Color"/> from the current
    /// <see cref="HSLColor"/> instance.
    /// </summary>
    public Drawing.Color ToColor()
    {
      return HSLToRGB();
    }

    private Drawing.Color HSLToRGB()
    {
      double red = 0;
      double green = 0;
      double blue = 0;

      // With no saturation every channel equals the lightness, which gives a gray. Hue is ignored.
      if( m_saturation == 0 )
      {
        red = m_lightness;
        green = m_lightness;
        blue = m_lightness;
      }
      else
      {
        double rm2;
        // rm2 is the strongest channel and rm1 the weakest. For L=0.25 and S=0.5, rm2=0.375 and
        // rm1=0.125.
        if( m_lightness <= 0.5d )
          rm2 = m_lightness + m_lightness * m_saturation;
        else
          rm2 = m_lightness + m_saturation - m_lightness * m_saturation;

        double rm1 = 2.0d * m_lightness - rm2;

        // Red is sampled 120 degrees ahead of the hue and blue 120 degrees behind. ToRGB wraps
        // these offsets back into 0..360.
        red = ToRGB( rm1, rm2, m_hue + 120.0d );
        green = ToRGB( rm1, rm2, m_hue );
        blue = ToRGB( rm1, rm2, m_hue - 120.0d );
      }

      // Components lie in 0..1 and are scaled to 0..255 by truncation, so 0.999 gives 254, not
      // 255. Alpha is always 255.
      return Drawing.Color.FromArgb( (int)( red * 255.0d ), (int)( green * 255.0d ), (int)( blue * 255.0d ) );
    }

    private void RGBToHSL( Drawing.Color color )
    {
      double min = Math.Min( Math.Min( color.R, color.G ), color.B );
      double max = Math.Max( Math.Max( color.R, color.G ), color.B );
      double delta = max - min;
      double sum = max + min;

      double hue = 0.0d;
      double sat = 0.0d;
      // R, G and B are 0..255 bytes, so dividing the sum of max and min by 510 gives the midpoint
      // in 0..1.
      double lum = sum / 510.0d;

      // When max equals min the color is gray and hue and saturation stay 0. This also keeps delta
      // from being zero in the divisions below.
      if( max != min )
      {
        double c1 = ( max - color.R ) / delta;
        double c2 = ( max - color.G ) / delta;
        double c3 = ( max - color.B ) / delta;

        // Both denominators are at least delta, so the saturation stays within 0..1.
        if( lum <= 0.5d )
          sat = delta / sum;
        else
          sat = delta / ( 510.0d - sum );

        // These checks are not exclusive, so on ties the last match wins. Pure red gives
        // 60*(6+0-0)=360, and the wrap below only fires above 360, so Hue can be exactly 360.
        if( color.R == max )
          hue = 60.0d * ( 6.0d + c3 - c2 );

        if( color.G == max )
          hue = 60.0d * ( 2.0d + c1 - c3 );

        if( color.B == max )
          hue = 60.0d * ( 4.0d + c2 - c1 );

        if( hue > 360.0d )
          hue -= 360.0d;
      }

      Hue = hue;
      Saturation = sat;
      Lightness = lum;
    }

    private double ToRGB( double rm1, double rm2, double rh )
    {
      double val = rm1;

      // Only one wrap is applied, which is enough because callers pass hue plus or minus 120 with
      // hue in 0..360.
      if( rh > 360.0d )
        rh -= 360.0d;
      else if( rh < 0.0d )
        rh += 360.0d;

      // The hue ramps up over 0..60, holds at rm2 until 180, ramps down until 240, and stays at
      // rm1 from 240 to 360.
      if( rh < 60.0d )
        val = rm1 + ( rm2 - rm1 ) * rh / 60.0d;
      else if( rh < 180.0d )
        val = rm2;
      else if( rh < 240.0d )
        val = rm1 + ( rm2 - rm1 ) * ( 240.0d - rh ) / 60.0d;

      return val;
    }

    private double m_hue = 0.0d;
    private double m_saturation = 0.0d;
    private double m_lightness = 0.0d;
  }
}
