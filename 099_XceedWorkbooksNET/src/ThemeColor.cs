/*
 * A theme color reference: a ThemeColorType plus a tint limited to the range -1.0 to 1.0, compared
 * by value.
 */
using System;
using System.IO;

namespace Xceed.Workbooks.NET
{
  public class ThemeColor : IReadonlyThemeColor
  {
    private double m_tint;

    public ThemeColor( ThemeColorType type, double tint = 0 )
    {
      this.Type = type;
      this.Tint = tint;
    }

    public double Tint
    {
      get
      {
        return m_tint;
      }

      set
      {
        // value must be between -1.0 and 1.0
        if( value > 1.0 || value < -1.0 )
          throw new InvalidDataException( "Tint value for ThemeColor must be between -1.0 and 1.0 where -1.0 means 100% darken and 1.0 means 100% lighten. Also, 0.0 means no change." );

        m_tint = value;
      }
    }

    public ThemeColorType Type
    {
      get;
      set;
    }

    public override bool Equals( object obj )
    {
      ThemeColor themeColor = obj as ThemeColor;
      if( themeColor == null )
        return false;

      // Only another ThemeColor can be equal; type and tint must both match.
      return this.Type.Equals( themeColor.Type ) && this.m_tint.Equals( themeColor.m_tint );
    }

    public override int GetHashCode()
    {
      return this.Tint.GetHashCode() ^ this.Type.GetHashCode();
    }

    /// <summary>
    /// Returns an independent instance with the same type and tint; the value already passed the
    /// Tint range check.
    /// </summary>
    internal ThemeColor Clone()
    {
      return new ThemeColor( this.Type, this.Tint );
    }
  }

}
