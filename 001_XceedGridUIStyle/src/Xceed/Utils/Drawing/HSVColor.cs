using System;
using Drawing = System.Drawing;

namespace Xceed.Utils.Drawing
{
  /// <summary>
  /// Represents a color in the HSV color space.
  /// </summary>
  internal class HSVColor
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="HSVColor"/> class from
    /// a <see cref="System.Drawing.Color"/>.
    /// </summary>
    /// <param name="color">A <see cref="System.Drawing.Color"/></param>
    public HSVColor( System.Drawing.Color color )
    {
      RGBToHSV( color );
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="HSVColor"/> class from
    /// specified hue, saturation and value values.
    /// </summary>
    /// <param name="hue">Hue value (must be between 0 and 360).</param>
    /// <param name="saturation">Saturation value (must be between 0 and 1).</param>
    /// <param name="value">Value (must be between 0 and 1).</param>
    public HSVColor( double hue, double saturation, double value )
    {
      this.Hue = hue;
      this.Saturation = saturation;
      this.Value = value;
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
    /// Value is calculated as the maximum strength of the R, G and B components.
    /// Value values range from 0 to 1.
    /// </summary>
    public double Value
    {
      get
      {
        return m_value;
      }
      set
      {
        if( ( value < 0 )
          || ( value > 1 ) )
          throw new ArgumentOutOfRangeException( "Value", value,
            "The value must be a between 0 and 1." );

        m_value = value;
      }
    }

    /// <summary>
    /// Returns a <see cref="System.Drawing.Color"/> from the current
    /// <see cref="HSVColor"/> instance.
    /// </summary>
    public System.Drawing.Color ToColor()
    {
      return HSVToRGB();
    }

    private System.Drawing.Color HSVToRGB()
    {
      double red = 0;
      double green = 0;
      double blue = 0;

      if( m_saturation == 0 )
      {
        red = m_value;
        green = m_value;
        blue = m_value;
      }
      else
      {
        // h lies in 0..6, and i selects one of six 60-degree sectors. A hue of exactly 360 gives
        // i=6, which is handled the same as 0.
        double h = m_hue / 60.0d;
        int i = (int)( Math.Floor( h ) );

        // f is the position within the sector. For example, hue 90 gives h=1.5, i=1 and f=0.5.
        double f = h - (double)( i );

        // p is the lowest channel, while q falls and t rises across the sector.
        double p = m_value * ( 1 - m_saturation );
        double q = m_value * ( 1 - m_saturation * f );
        double t = m_value * ( 1 - m_saturation * ( 1 - f ) );

        switch( i )
        {
          case 0:
          case 6:
            red = m_value;
            green = t;
            blue = p;
            break;

          case 1:
            red = q;
            green = m_value;
            blue = p;
            break;

          case 2:
            red = p;
            green = m_value;
            blue = t;
            break;

          case 3:
            red = p;
            green = q;
            blue = m_value;
            break;

          case 4:
            red = t;
            green = p;
            blue = m_value;
            break;

          case 5:
            red = m_value;
            green = p;
            blue = q;
            break;
        }
      }

      // Components are truncated when scaled from 0..1 to 0..255. Alpha is always 255.
      return System.Drawing.Color.FromArgb( (int)( red * 255.0d ), (int)( green * 255.0d ), (int)( blue * 255.0d ) );
    }

    private void RGBToHSV( System.Drawing.Color color )
    {
      double red = (double)color.R / 255.0d;
      double green = (double)color.G / 255.0d;
      double blue = (double)color.B / 255.0d;

      double min = Math.Min( Math.Min( red, green ), blue );
      double max = Math.Max( Math.Max( red, green ), blue );

      double delta = max - min;

      double hue;
      double sat;
      double val = max;

      // Black or gray input has no defined hue, so hue and saturation are set to 0.
      if( ( max == 0.0d )
        || ( delta == 0.0d ) )
      {
        sat = 0.0d;
        hue = 0.0d;
      }
      else
      {
        sat = delta / max;

        // The raw hue lands in -1..5 sector units. Red being largest can give a negative value,
        // which is wrapped into range below.
        if( red == max )
          hue = ( green - blue ) / delta;
        else if( green == max )
          hue = 2.0d + ( blue - red ) / delta;
        else
          hue = 4.0d + ( red - green ) / delta;
      }

      // Scaling by 60 converts sectors to degrees. Negative results get 360 added, so for example
      // -30 becomes 330.
      hue *= 60.0d;
      if( hue < 0.0d )
        hue += 360.0d;

      Hue = hue;
      Saturation = sat;
      Value = val;
    }

    private double m_hue = 0.0d;
    private double m_saturation = 0.0d;
    private double m_value = 0.0d;
  }
}
