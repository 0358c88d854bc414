/*
 * Holds one border's line style and its colour, which is either a fixed Color or a ThemeColor,
 * since setting one through its setter clears the other. The public setters refuse changes on a
 * readonly instance and report each change through OnPropertyChanged with the old and new value.
 * SetProperties and Merge write the fields directly. SetProperty routes named changes back through
 * the setters. The two static converters map LineStyle to and from text names such as
 * "dashDotDot".
 */
using System;
using System.IO;
using Xceed.Drawing;

namespace Xceed.Workbooks.NET
{
  public class Border : StyleBase<IReadonlyBorder>, IReadonlyBorder
  {
    /// <summary>
    /// Property names passed to OnPropertyChanged and matched by SetProperty; the theme colour uses
    /// a key that differs from its property name.
    /// </summary>
    internal const string ColorProperty = "Color";
    internal const string StyleProperty = "Style";
    internal const string ThemeColorProperty = "BorderThemeColor";

    public Border()
      : base()
    {

    }

    private Border( Workbooks.NET.Border baseBorder, bool isReadonly = false )
      : base( baseBorder, isReadonly )
    {
    }

    private Color? m_color;
    public Color? Color
    {
      get
      {
        return m_color;
      }
      set
      {
        // A readonly instance rejects every change with InvalidDataException before any field is
        // touched.
        if( this.IsReadonly() )
          throw new InvalidDataException( "You are trying to modify a readonly Border!" );

        Color? oldColor = m_color;
        m_color = value;
        // Color and ThemeColor exclude each other: choosing a fixed colour drops any theme colour.
        m_themeColor = null;

        this.OnPropertyChanged( ColorProperty, oldColor, m_color );
      }
    }

    private LineStyle m_style;
    public LineStyle Style
    {
      get
      {
        return m_style;
      }
      set
      {
        if( this.IsReadonly() )
          throw new InvalidDataException( "You are trying to modify a readonly Border!" );

        LineStyle oldLineStyle = m_style;
        m_style = value;

        this.OnPropertyChanged( StyleProperty, oldLineStyle, m_style );
      }
    }

    private ThemeColor m_themeColor;
    public ThemeColor ThemeColor
    {
      get
      {
        return m_themeColor;
      }
      set
      {
        if( this.IsReadonly() )
          throw new InvalidDataException( "You are trying to modify a readonly Border!" );

        ThemeColor oldThemeColor = m_themeColor;
        m_themeColor = value;
        // Likewise a theme colour replaces any fixed colour, so these setters never leave both
        // set.
        m_color = null;

        this.OnPropertyChanged( ThemeColorProperty, oldThemeColor, m_themeColor );
      }
    }

    /// <summary>
    /// Two borders match when their styles are equal and they agree on which colour kinds are
    /// present. Any fixed colours present must also have the same ARGB value, and any theme colours
    /// present must be equal. For example, Thin Red against Thin Red matches, while Thin Red
    /// against Thin with no colour fails at the HasValue check.
    /// </summary>
    public override bool Equals( object obj )
    {
      Border border = obj as Border;

      if( border == null )
        return false;

      if( m_color.HasValue != border.m_color.HasValue )
        return false;

      if( ( m_themeColor == null && border.m_themeColor != null ) || ( m_themeColor != null && border.m_themeColor == null ) )
        return false;

      if( m_style.Equals( border.m_style ) )
      {
        if( !m_color.HasValue || !border.m_color.HasValue || ( ( Color )m_color ).ToArgb().Equals( ( ( Color )border.m_color ).ToArgb() ) )
        {
          if( ( m_themeColor == null ) || ( border.m_themeColor == null ) || m_themeColor.Equals( border.m_themeColor ) )
            return true;
        }
      }

      return false;
    }

    public override int GetHashCode()
    {
      return ( ( m_color != null ) ? ( m_color.GetHashCode() ) : 0 ) ^ m_style.GetHashCode() ^ ( ( m_themeColor != null ) ? ( m_themeColor.GetHashCode() ) : 0 );
    }

    /// <summary>
    /// Matching is case-sensitive; a null or unknown name such as "Thin" falls to the default and
    /// throws InvalidDataException.
    /// </summary>
    internal static LineStyle GetLineStyleFromString( string lineStyle )
    {
      switch( lineStyle )
      {
        case "none":
          return LineStyle.None;
        case "hair":
          return LineStyle.Hair;
        case "dotted":
          return LineStyle.Dotted;
        case "dashDotDot":
          return LineStyle.DashDotDot;
        case "dashDot":
          return LineStyle.DashDot;
        case "dashed":
          return LineStyle.Dashed;
        case "thin":
          return LineStyle.Thin;
        case "mediumDashDotDot":
          return LineStyle.MediumDashDotDot;
        case "slantDashDot":
          return LineStyle.SlantDashDot;
        case "mediumDashDot":
          return LineStyle.MediumDashDot;
        case "mediumDashed":
          return LineStyle.MediumDashed;
        case "medium":
          return LineStyle.Medium;
        case "thick":
          return LineStyle.Thick;
        case "double":
          return LineStyle.Double;
        default:
          throw new System.IO.InvalidDataException( "Unknown Line style" );
      }
    }

    /// <summary>
    /// Inverse of GetLineStyleFromString, so each name written here reads back to the same value.
    /// </summary>
    internal static string GetLineStyleAsString( LineStyle lineStyle )
    {
      switch( lineStyle )
      {
        case LineStyle.None:
          return "none";
        case LineStyle.Hair:
          return "hair";
        case LineStyle.Dotted:
          return "dotted";
        case LineStyle.DashDotDot:
          return "dashDotDot";
        case LineStyle.DashDot:
          return "dashDot";
        case LineStyle.Dashed:
          return "dashed";
        case LineStyle.Thin:
          return "thin";
        case LineStyle.MediumDashDotDot:
          return "mediumDashDotDot";
        case LineStyle.SlantDashDot:
          return "slantDashDot";
        case LineStyle.MediumDashDot:
          return "mediumDashDot";
        case LineStyle.MediumDashed:
          return "mediumDashed";
        case LineStyle.Medium:
          return "medium";
        case LineStyle.Thick:
          return "thick";
        case LineStyle.Double:
          return "double";
        default:
          throw new InvalidDataException( "Unknown line style" );
      }
    }

    /// <summary>
    /// Copies all three fields straight from the source, skipping the readonly check and change
    /// notifications; a null source leaves the border unchanged.
    /// </summary>
    internal override void SetProperties( IReadonlyBorder baseBorder, bool isReadonly = false )
    {
      if( baseBorder == null )
        return;

      m_color = baseBorder.Color;
      m_style = baseBorder.Style;
      m_themeColor = baseBorder.ThemeColor;
    }

    /// <summary>
    /// The value must be a boxed value of the property's type or the cast throws; an unknown name
    /// throws InvalidDataException.
    /// </summary>
    internal override void SetProperty( string propertyName, object newPropertyValue )
    {
      switch( propertyName )
      {
        case Border.ColorProperty:
          this.Color = ( Color )newPropertyValue;
          break;
        case Border.StyleProperty:
          this.Style = ( Workbooks.NET.LineStyle )newPropertyValue;
          break;
        case Border.ThemeColorProperty:
          this.ThemeColor = ( ThemeColor )newPropertyValue;
          break;
        default:
          throw new InvalidDataException( "PropertyName is unknown." );
      }
    }

    /// <summary>
    /// Fills only the parts still unset: the colour pair comes from border when neither colour is
    /// set, and the style comes from border when this style is None. For example, Thin with no
    /// colour merged with Dashed Red gives Thin Red. border must not be null.
    /// </summary>
    internal override void Merge( IReadonlyBorder border )
    {
      if( !Color.HasValue && ThemeColor == null )
      {
        m_color = border.Color;
        m_themeColor = border.ThemeColor;
      }

      if( Style == LineStyle.None )
      {
        m_style = border.Style;
      }
    }

    internal Border Clone( bool isReadonly )
    {
      return new Border( this, isReadonly );
    }

    /// <summary>
    /// The interface copy is always writable.
    /// </summary>
    Border IReadonlyBorder.Clone( )
    {
      return this.Clone( isReadonly: false );
    }
  }
}
