using System;
using System.Globalization;

namespace Xceed.Pdf.Utils.Markup
{
  /// <summary>
  /// Reads a start tag's attribute (name compared without case) as text, number or colour; an
  /// absent or unreadable attribute gives the default.
  /// </summary>
  internal static class Utils
  {
    internal static string GetAttribute( StartTag tag, string name, string defaultValue )
    {
      if( tag == null || tag.Attributes == null )
        return defaultValue;

      AttributeCollection attributes = tag.Attributes;

      // The first matching attribute wins. If it has no value, the default is returned without
      // looking further.
      for( int i = 0; i < attributes.Size; i++ )
      {
        Attribute attribute = attributes[ i ];

        if( attribute != null && attribute.Name != null &&
            string.Equals( attribute.Name, name, StringComparison.OrdinalIgnoreCase ) )
          return ( attribute.Value != null ) ? attribute.Value : defaultValue;
      }
      return defaultValue;
    }

    internal static float GetAttribute( StartTag tag, string name, float defaultValue )
    {
      string value = GetAttribute( tag, name, ( string )null );
      float result;

      // Invariant culture, so "1.5" reads as 1.5 under any current culture. Surrounding blanks are
      // ignored.
      if( value != null && float.TryParse( value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out result ) )
        return result;
      return defaultValue;
    }

    internal static Xceed.Drawing.Color GetAttribute( StartTag tag, string name, Xceed.Drawing.Color defaultValue )
    {
      string value = GetAttribute( tag, name, ( string )null );

      if( value == null )
        return defaultValue;

      value = value.Trim();

      int rgb;

      // Only exactly six hex digits are read as hex: "#FF8000" gives 255, 128, 0. "#F80" falls
      // through to the colour names, where it is unknown.
      if( value.StartsWith( "#" ) && value.Length == 7 &&
          int.TryParse( value.Substring( 1 ), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgb ) )
        return Xceed.Drawing.Color.Parse( ( rgb >> 16 ) & 0xFF, ( rgb >> 8 ) & 0xFF, rgb & 0xFF );

      // A name known to System.Drawing, such as "Red". Anything else gives the default.
      System.Drawing.Color known = System.Drawing.Color.FromName( value );

      if( known.IsKnownColor )
        return Xceed.Drawing.Color.Parse( known.R, known.G, known.B );
      return defaultValue;
    }
  }
}
