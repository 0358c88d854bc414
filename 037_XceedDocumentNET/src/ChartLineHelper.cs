/*
 * Converts chart line settings to and from XML: it builds solid-fill and sRGB color elements with
 * an optional alpha child, and maps dash style, line-end type and line-end size enums to attribute
 * tokens and back. Each token writer has a matching reader, and the readers map unknown or missing
 * tokens to Solid, None or Medium. ReadLineEnd combines the readers to rebuild a LineEnd from a
 * headEnd or tailEnd element.
 */
using System;
using System.Globalization;
using System.Xml.Linq;

namespace Xceed.Document.NET
{
  internal static class ChartLineHelper
  {
    internal static XElement BuildSolidFill( Xceed.Drawing.Color color, double transparencyPercent )
    {
      string ns = Document.a.NamespaceName;
      return new XElement( XName.Get( "solidFill", ns ), BuildColor( color, transparencyPercent ) );
    }

    internal static XElement BuildColor( Xceed.Drawing.Color color, double transparency )
    {
      string ns = Document.a.NamespaceName;
      var srgbClr = new XElement( XName.Get( "srgbClr", ns ), new XAttribute( "val", color.ToHex() ) );
      // Only a positive transparency adds an alpha child, so 0 or a negative value leaves the
      // color fully opaque.
      if( transparency > 0 )
      {
        // Clamping to 0–100 and storing opacity in thousandths of a percent: transparency 25 gives
        // alpha 75000, and 150 clamps to 100, giving alpha 0.
        double t = System.Math.Max( 0, System.Math.Min( 100, transparency ) );
        int alphaThousandths = (int)System.Math.Round( (100 - t) * 1000 );
        srgbClr.Add( new XElement( XName.Get( "alpha", ns ), new XAttribute( "val", alphaThousandths.ToString( CultureInfo.InvariantCulture ) ) ) );
      }
      return srgbClr;
    }

    /// <summary>
    /// Any value not listed, Solid included, falls to "solid", which TokenToDashStyle reads back as
    /// Solid, so every enum value round-trips.
    /// </summary>
    internal static string DashStyleToken( LineDashStyle style )
    {
      switch( style )
      {
        case LineDashStyle.Dot:
          return "dot";
        case LineDashStyle.Dash:
          return "dash";
        case LineDashStyle.LargeDash:
          return "lgDash";
        case LineDashStyle.DashDot:
          return "dashDot";
        case LineDashStyle.LargeDashDot:
          return "lgDashDot";
        case LineDashStyle.LargeDashDotDot:
          return "lgDashDotDot";
        case LineDashStyle.SystemDash:
          return "sysDash";
        case LineDashStyle.SystemDot:
          return "sysDot";
        case LineDashStyle.SystemDashDot:
          return "sysDashDot";
        case LineDashStyle.SystemDashDotDot:
          return "sysDashDotDot";
        default:
          return "solid";
      }
    }

    /// <summary>
    /// A null token, from an absent attribute, reaches the default and yields Solid, just like an
    /// unrecognized one.
    /// </summary>
    internal static LineDashStyle TokenToDashStyle( string token )
    {
      switch( token )
      {
        case "dot":
          return LineDashStyle.Dot;
        case "dash":
          return LineDashStyle.Dash;
        case "lgDash":
          return LineDashStyle.LargeDash;
        case "dashDot":
          return LineDashStyle.DashDot;
        case "lgDashDot":
          return LineDashStyle.LargeDashDot;
        case "lgDashDotDot":
          return LineDashStyle.LargeDashDotDot;
        case "sysDash":
          return LineDashStyle.SystemDash;
        case "sysDot":
          return LineDashStyle.SystemDot;
        case "sysDashDot":
          return LineDashStyle.SystemDashDot;
        case "sysDashDotDot":
          return LineDashStyle.SystemDashDotDot;
        default:
          return LineDashStyle.Solid;
      }
    }

    internal static string LineEndTypeToken( LineEndType type )
    {
      switch( type )
      {
        case LineEndType.Triangle:
          return "triangle";
        case LineEndType.Stealth:
          return "stealth";
        case LineEndType.Diamond:
          return "diamond";
        case LineEndType.Oval:
          return "oval";
        case LineEndType.Arrow:
          return "arrow";
        default:
          return "none";
      }
    }

    internal static LineEndType TokenToLineEndType( string token )
    {
      switch( token )
      {
        case "triangle":
          return LineEndType.Triangle;
        case "stealth":
          return LineEndType.Stealth;
        case "diamond":
          return LineEndType.Diamond;
        case "oval":
          return LineEndType.Oval;
        case "arrow":
          return LineEndType.Arrow;
        default:
          return LineEndType.None;
      }
    }

    /// <summary>
    /// Medium has no case of its own and is written as "med" through the default branch, which
    /// TokenToLineEndSize reads back as Medium.
    /// </summary>
    internal static string LineEndSizeToken( LineEndSize size )
    {
      switch( size )
      {
        case LineEndSize.Small:
          return "sm";
        case LineEndSize.Large:
          return "lg";
        default:
          return "med";
      }
    }

    internal static LineEndSize TokenToLineEndSize( string token )
    {
      switch( token )
      {
        case "sm":
          return LineEndSize.Small;
        case "lg":
          return LineEndSize.Large;
        default:
          return LineEndSize.Medium;
      }
    }

    /// <summary>
    /// A null result means the element is absent, which differs from a present element whose type
    /// is none.
    /// </summary>
    internal static LineEnd ReadLineEnd( XElement element )
    {
      if( element == null )
        return null;
      // A missing attribute passes null into the token readers, so it becomes None or Medium, the
      // same defaults the LineEnd constructor sets.
      return new LineEnd()
      {
        Type = TokenToLineEndType( element.Attribute( "type" )?.Value ),
        Width = TokenToLineEndSize( element.Attribute( "w" )?.Value ),
        Length = TokenToLineEndSize( element.Attribute( "len" )?.Value )
      };
    }
  }
}
