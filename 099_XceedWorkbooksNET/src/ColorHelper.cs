using System;
using System.Collections.Generic;
using System.Globalization;
using Xceed.Drawing;

namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// Conversions between colors and their file forms: hex (AARRGGBB or RRGGBB, with or without
  /// '#'), the legacy indexed palette and the VML color names.
  /// </summary>
  internal static class ColorHelper
  {
    /// <summary>
    /// The legacy palette of the indexed="n" attribute, as "#RRGGBB"; 64 and 65 are the system
    /// foreground and background.
    /// </summary>
    internal static readonly List<string> rgbIndexedColorValue = new List<string>
    {
      "#000000", "#FFFFFF", "#FF0000", "#00FF00", "#0000FF", "#FFFF00", "#FF00FF", "#00FFFF",
      "#000000", "#FFFFFF", "#FF0000", "#00FF00", "#0000FF", "#FFFF00", "#FF00FF", "#00FFFF",
      "#800000", "#008000", "#000080", "#808000", "#800080", "#008080", "#C0C0C0", "#808080",
      "#9999FF", "#993366", "#FFFFCC", "#CCFFFF", "#660066", "#FF8080", "#0066CC", "#CCCCFF",
      "#000080", "#FF00FF", "#FFFF00", "#00FFFF", "#800080", "#800000", "#008080", "#0000FF",
      "#00CCFF", "#CCFFFF", "#CCFFCC", "#FFFF99", "#99CCFF", "#FF99CC", "#CC99FF", "#FFCC99",
      "#3366FF", "#33CCCC", "#99CC00", "#FFCC00", "#FF9900", "#FF6600", "#666699", "#969696",
      "#003366", "#339966", "#003300", "#333300", "#993300", "#993366", "#333399", "#333333",
      "#000000", "#FFFFFF"
    };

    internal static Color ToColor( string hex )
    {
      if( hex == null )
        throw new ArgumentNullException( "hex" );

      var value = hex.Trim().TrimStart( '#' );
      if( value.Length == 6 )
        value = "FF" + value;

      if( value.Length != 8 )
        throw new FormatException( "The color " + hex + " is not in the format AARRGGBB or RRGGBB." );

      return Color.Parse( unchecked( ( int )uint.Parse( value, NumberStyles.HexNumber, CultureInfo.InvariantCulture ) ) );
    }

    internal static Color ToColor( int red, int green, int blue )
    {
      return Color.Parse( red, green, blue );
    }

    /// <summary>
    /// "AARRGGBB" with alpha, else "RRGGBB".
    /// </summary>
    internal static string ToHex( Color color, bool alpha )
    {
      return ( alpha ? color.A.ToString( "X2" ) : string.Empty ) + color.R.ToString( "X2" ) + color.G.ToString( "X2" ) + color.B.ToString( "X2" );
    }

    /// <summary>
    /// "#RRGGBB", the form of the indexed palette.
    /// </summary>
    internal static string ToHtmlColor( Color color )
    {
      return "#" + ColorHelper.ToHex( color, false );
    }

    /// <summary>
    /// An index outside the palette gives black.
    /// </summary>
    internal static Color FromIndexedColor( int index )
    {
      if( index < 0 || index >= rgbIndexedColorValue.Count )
        return Color.Black;

      return ColorHelper.ToColor( rgbIndexedColorValue[ index ] );
    }

    /// <summary>
    /// The first palette index of the color's RGB value, or -1.
    /// </summary>
    internal static int ToIndexColor( Color color )
    {
      return rgbIndexedColorValue.IndexOf( ColorHelper.ToHtmlColor( color ) );
    }

    /// <summary>
    /// A VML color name ("red", "infoBackground"...); a name that is not known gives a NamedColor
    /// whose Name is "0".
    /// </summary>
    internal static NamedColor FromColorName( string name )
    {
      if( !string.IsNullOrEmpty( name ) )
      {
        var knownColor = System.Drawing.Color.FromName( name.Trim() );
        if( knownColor.IsKnownColor )
          return new NamedColor( knownColor.Name, Color.Parse( knownColor.ToArgb() ) );
      }

      return new NamedColor( "0", Color.Black );
    }

    /// <summary>
    /// The lower-case name of a known color of that ARGB value (VML form), else "#RRGGBB".
    /// </summary>
    internal static string GetColorName( int argb )
    {
      foreach( System.Drawing.KnownColor knownColorName in Enum.GetValues( typeof( System.Drawing.KnownColor ) ) )
      {
        var knownColor = System.Drawing.Color.FromKnownColor( knownColorName );
        if( !knownColor.IsSystemColor && knownColor.ToArgb() == argb )
          return knownColor.Name.ToLowerInvariant();
      }

      return ColorHelper.ToHtmlColor( Color.Parse( argb ) );
    }

    internal struct NamedColor
    {
      internal NamedColor( string name, Color color )
      {
        this.Name = name;
        this.Color = color;
      }

      internal string Name { get; private set; }

      internal Color Color { get; private set; }

      public static implicit operator Color( NamedColor namedColor )
      {
        return namedColor.Color;
      }
    }
  }
}
