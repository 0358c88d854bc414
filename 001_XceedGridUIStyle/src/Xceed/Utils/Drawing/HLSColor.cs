/*
 * Converts between a System.Drawing.Color and hue, lightness and saturation. Hue is in degrees
 * from 0 up to but not including 360, and the other two range from 0 to 1. Building from a Color
 * runs RGBToHLS, which stores through the range-checked setters, and ToColor runs the reverse
 * conversion. Alpha is not kept, so ToColor always returns an opaque color.
 */
using System;
using System.Drawing;

namespace Xceed.Utils.Drawing
{
  internal class HLSColor
  {
    public HLSColor( Color color )
    {
      this.RGBToHLS( color );
    }

    public HLSColor( double hue, double lightness, double saturation )
    {
      this.Hue = hue;
      this.Lightness = lightness;
      this.Saturation = saturation;
    }

    public double Hue
    {
      get
      {
        return m_hue;
      }
      set
      {
        // Both 0 and 360 are accepted, and 360 is stored as 0, so the same red reads back as hue 0
        // either way.
        if( ( value < 0 ) || ( value > 360 ) )
          throw new System.ArgumentOutOfRangeException( "Hue", value, "The hue must be a between 0 and 360." );

        m_hue = ( value == 360 ) ? ( 0 ) : ( value );
      }
    }
    public double Lightness
    {
      get
      {
        return m_lightness;
      }
      set
      {
        if( ( value < 0 ) || ( value > 1 ) )
          throw new System.ArgumentOutOfRangeException( "Lightness", value, "The lightness must be a between 0 and 1." );

        m_lightness = value;
      }
    }
    public double Saturation
    {
      get
      {
        return m_saturation;
      }
      set
      {
        if( ( value < 0 ) || ( value > 1 ) )
          throw new System.ArgumentOutOfRangeException( "Saturation", value, "The saturation must be a between 0 and 1." );

        m_saturation = value;
      }
    }

    public Color ToColor()
    {
      return this.HLSToRGB();
    }

    /// <summary>
    /// Standard HLS-to-RGB: temp2 and temp1 are the upper and lower channel levels, and each
    /// channel samples GetColorValue at the hue shifted by +120, 0 and -120. For pure red (hue 0, L
    /// 0.5, S 1), temp2 = 1 and temp1 = 0. Red samples 120 and gets 1, green samples 0 and gets 0,
    /// and blue samples -120, wrapped to 240, and gets 0, giving (255, 0, 0).
    /// </summary>
    private Color HLSToRGB()
    {
      double saturation = m_saturation;
      double lightness = m_lightness;

      double blue, green, temp1, temp2, red;

      // Calculate the magic numbers
      if( lightness <= 0.5 )
      {
        temp2 = lightness * ( 1 + saturation );
      }
      else
      {
        temp2 = lightness + saturation - lightness * saturation;
      }

      temp1 = 2 * lightness - temp2;

      // Calculate the RGB
      if( saturation == 0 )
      {
        red = blue = green = lightness;
      }
      else
      {
        red = this.GetColorValue( temp1, temp2, m_hue + 120 );
        green = this.GetColorValue( temp1, temp2, m_hue );
        blue = this.GetColorValue( temp1, temp2, m_hue - 120 );
      }

      // The cast truncates rather than rounds, so 0.999 * 255 gives 254.
      return Color.FromArgb( ( int )( red * 255 ), ( int )( green * 255 ), ( int )( blue * 255 ) );
    }
    /// <summary>
    /// Lightness is the mean of the largest and smallest channel, and a gray (max equal to min)
    /// gets saturation and hue 0. Otherwise hue comes from whichever channel is largest, in sixths
    /// of the circle, then is scaled by 60. For (255, 0, 0) that gives 0 degrees, lightness 0.5 and
    /// saturation 1.
    /// </summary>
    private void RGBToHLS( Color color )
    {
      // Normalize the RGB value
      double r = color.R / 255.0;
      double g = color.G / 255.0;
      double b = color.B / 255.0;

      double max = System.Math.Max( System.Math.Max( r, g ), b );
      double min = System.Math.Min( System.Math.Min( r, g ), b );

      double hue = 0;
      double saturation = 0;
      double lightness = 0;

      // Calculate the lightness
      lightness = ( max + min ) / 2;

      if( max == min )
      {
        saturation = 0;
        hue = 0;
      }
      else
      {
        // Calculate the saturation
        if( lightness <= 0.5 )
        {
          saturation = ( max - min ) / ( max + min );
        }
        else
        {
          saturation = ( max - min ) / ( 2 - max - min );
        }

        // Calculate the hue
        double delta = max - min;

        if( r == max )
        {
          hue = ( g - b ) / delta;
        }
        else if( g == max )
        {
          hue = 2 + ( b - r ) / delta;
        }
        else if( b == max )
        {
          hue = 4 + ( r - g ) / delta;
        }

        // Convert to degrees
        hue = hue * 60;
        // A red-dominant color with blue above green yields a negative hue, which is wrapped into
        // range before the setter checks it.
        if( hue < 0 ) hue += 360;
      }

      this.Hue = hue;
      this.Saturation = saturation;
      this.Lightness = lightness;
    }

    /// <summary>
    /// Returns one channel's level at a hue: it rises linearly from n1 to n2 over 0 to 60, holds n2
    /// until 180, falls back to n1 over 180 to 240, and stays n1 beyond that. Callers pass -120 to
    /// 480, so a single wrap of 360 is enough.
    /// </summary>
    private double GetColorValue( double n1, double n2, double hue )
    {
      if( hue > 360 )
      {
        hue -= 360;
      }
      else if( hue < 0 )
      {
        hue += 360;
      }

      double color = n1;

      if( hue < 60 )
      {
        color = n1 + ( ( n2 - n1 ) * hue / 60 );
      }
      else if( hue < 180 )
      {
        color = n2;
      }
      else if( hue < 240 )
      {
        color = n1 + ( ( n2 - n1 ) * ( 240 - hue ) / 60 );
      }

      return color;
    }

    private double m_hue;
    private double m_lightness;
    private double m_saturation;
  }
}
