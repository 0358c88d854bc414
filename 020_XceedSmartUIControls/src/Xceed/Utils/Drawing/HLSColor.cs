/*
 * Holds a colour as hue in degrees from 0 to 360 and lightness and saturation as fractions from 0
 * to 1. The constructor converts from a System.Drawing.Color, and ToColor converts back to RGB.
 * Both constructors go through the validating setters, so out-of-range values throw
 * ArgumentOutOfRangeException. Alpha is not kept, and ToColor returns an opaque colour.
 */
using System;
using System.Drawing;

namespace Xceed.Utils.Drawing
{
  internal class HLSColor
  {
    private double m_hue;
    private double m_lightness;
    private double m_saturation;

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
      get{ return m_hue; }
      set
      {
        if( ( value < 0 ) || ( value > 360 ) )
          throw new ArgumentOutOfRangeException( "Hue", value,
            "The hue must be a between 0 and 360." );

        // globe edge case
        m_hue = ( value == 360 ) ? 0 : value;
      }
    }

    public double Lightness
    {
      get{ return m_lightness; }
      set
      {
        if( ( value < 0 ) || ( value > 1 ) )
          throw new ArgumentOutOfRangeException( "Lightness", value,
            "The lightness must be a between 0 and 1." );

        m_lightness = value;
      }
    }

    public double Saturation
    {
      get{ return m_saturation; }
      set
      {
        if( ( value < 0 ) || ( value > 1 ) )
          throw new ArgumentOutOfRangeException( "Saturation", value,
            "The saturation must be a between 0 and 1." );

        m_saturation = value;
      }
    }

    public Color ToColor()
    {
      return this.HLSToRGB();
    }

    private Color HLSToRGB()
    {
      double r, g, b;

      double temp1, temp2;

      // temp2 is the highest channel value and temp1 is the lowest, mirrored around lightness: L
      // 0.25 and S 0.5 give temp2 0.375 and temp1 0.125.
      if( m_lightness <= 0.5 )
      {
        temp2 = m_lightness * ( 1.0f + m_saturation );
      }
      else
      {
        temp2 = m_lightness + m_saturation - m_lightness * m_saturation;
      }

      temp1 = 2f * m_lightness - temp2;

      if( m_saturation == 0 )
      {
        r = g = b = m_lightness;
      }
      else
      {
        // Red, green and blue sample the same hue ramp at +120, 0 and -120 degrees.
        r = this.GetColorValue( temp1, temp2, m_hue + 120.0f );
        g = this.GetColorValue( temp1, temp2, m_hue );
        b = this.GetColorValue( temp1, temp2, m_hue - 120.0f );
      }

			// unchecked(int)(d) produces a discrepany in the 32bits and 64bits version
			return checked(Color.FromArgb( (int)(r * 255), 
				(int)(g * 255), 
				(int)(b * 255)));
    }

    private void RGBToHLS( Color color )
    {
      double r = (double)color.R / 255f;
      double g = (double)color.G / 255f;
      double b = (double)color.B / 255f;

      double max = Math.Max( Math.Max( r, g ), b );
      double min = Math.Min( Math.Min( r, g ), b );

      double hue = 0;
      double lightness = 0;
      double saturation = 0;

      lightness = ( max + min ) / 2;

      if( max == min )
      {
        saturation = 0;
        hue = 0;
      }
      else
      {

        // The dark branch divides by max+min and the light branch by 2-max-min, which keeps
        // saturation between 0 and 1.
        if( lightness <= 0.5 )
        {
          saturation = ( max - min ) / ( max + min );
        }
        else
        {
          saturation = ( max - min ) / ( 2 - max - min );
        }

        double delta = max - min;
        // The largest channel chooses the sixth of the circle, checked in the order red, green,
        // blue; e.g. (1, 0.5, 0) gives 0.5 × 60 = 30 degrees.
        if( r == max )
        {
          hue = ( g - b ) / delta;
        }
        else if( g == max )
        {
          hue = 2.0d + ( b - r ) / delta;
        }
        else if( b == max )
        {
          hue = 4.0d + ( r - g ) / delta;
        }

        hue *= 60;
        // Only the red branch can go negative, when blue exceeds green: (1, 0, 0.5) gives -30,
        // which is stored as 330.
        if( hue < 0.0f )
        {
          hue += 360;
        }
      }

      this.Hue = hue;
      this.Saturation = saturation;
      this.Lightness = lightness;
    }

    /// <summary>
    /// Builds a trapezoid ramp: the value rises from n1 to n2 over 0–60 degrees, holds n2 until
    /// 180, falls back to n1 by 240, and stays at n1 after that. A single wrap is enough because
    /// the callers pass values from -120 to below 480.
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

      double retVal = n1;

      if( hue < 60 )
      {
        retVal = n1 + ( n2 - n1 ) * hue / 60.0f;
      }
      else if( hue < 180 )
      {
        retVal = n2;
      }
      else if( hue < 240 )
      {
        retVal = n1 + ( n2 - n1 ) * ( 240 - hue ) / 60;
      }

      return retVal;
    }
  }
}
