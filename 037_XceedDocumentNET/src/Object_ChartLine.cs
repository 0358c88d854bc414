using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Xceed.Document.NET;
using Xceed.Drawing;

namespace Xceed.Document.NET
{
  /// <summary>
  /// Style of a line's end (arrow or dot).
  /// </summary>
  public class LineEnd
  {
    /// <summary>
    /// Type of the line end.
    /// </summary>
    public LineEndType Type { get; set; }

    /// <summary>
    /// Width of the line end. This is a preset within the chart, compared against the weight of the line.
    /// </summary>
    public LineEndSize Width { get; set; }

    /// <summary>
    /// Length of the line end. This is a preset within the chart, compared against the weight of the line.
    /// </summary>
    public LineEndSize Length { get; set; }

    public LineEnd()
    {
      this.Type = LineEndType.None;
      this.Width = LineEndSize.Medium;
      this.Length = LineEndSize.Medium;
    }

    internal XElement ToXml( string elementName )
    {
      string ns = Document.a.NamespaceName;
      return new XElement( XName.Get( elementName, ns ),
        new XAttribute( "type", ChartLineHelper.LineEndTypeToken( this.Type ) ),
        new XAttribute( "w", ChartLineHelper.LineEndSizeToken( this.Width ) ),
        new XAttribute( "len", ChartLineHelper.LineEndSizeToken( this.Length ) ) );
    }
  }

  /// <summary>
  /// Appearance of a line: line color, line width, transparency and dash style.
  /// </summary>
  public class ChartLine
  {
    /// <summary>
    /// Wrapper around &lt;a:ln&gt;.
    /// </summary>
    internal XElement Xml { get; set; }

    /// <summary>
    /// Transparency is cached here and never read back from the XML. A ChartLine wrapped around
    /// existing markup reports null even when its color carries an alpha.
    /// </summary>
    private double? _transparency;
    /// <summary>
    /// This is a cached object. The XML holds a snapshot taken at assignment, so later edits to the
    /// GradientFill object are not written until it is assigned again.
    /// </summary>
    private GradientFill _gradientFill;

    /// <summary>
    /// The element is edited in place; every setter writes straight into it.
    /// </summary>
    internal ChartLine( XElement ln )
    {
      this.Xml = ln;
    }

    /// <summary>
    /// Fill method.
    /// </summary>
    public LineFillType FillType
    {
      get
      {
        string ns = Document.a.NamespaceName;
        // The first fill child found wins, in this order. With no fill child the line is
        // Automatic.
        if( this.Xml.Element( XName.Get( "noFill", ns ) ) != null )
          return LineFillType.None;
        if( this.Xml.Element( XName.Get( "solidFill", ns ) ) != null )
          return LineFillType.Solid;
        if( this.Xml.Element( XName.Get( "gradFill", ns ) ) != null )
          return LineFillType.Gradient;
        return LineFillType.Automatic;
      }
      set
      {
        string ns = Document.a.NamespaceName;
        switch( value )
        {
          case LineFillType.None:
            this.SetExclusiveChild( new XElement( XName.Get( "noFill", ns ) ), FillGroup );
            break;
          case LineFillType.Solid:
            // This keeps the current solid color if there is one, otherwise it falls back to
            // 808080. A missing transparency counts as 0.
            this.SetExclusiveChild( ChartLineHelper.BuildSolidFill( this.Color ?? Xceed.Drawing.Color.Parse( "808080" ), this.Transparency ?? 0 ), FillGroup );
            break;
          case LineFillType.Gradient:
            // Without a stored GradientFill, a default one is written (linear, 90 degrees, no
            // stops) but not cached.
            this.SetExclusiveChild( ( this.GradientFill ?? new GradientFill() ).ToXml(), FillGroup );
            break;
          default:
            // Automatic removes every fill child, so the reader's default applies.
            this.RemoveChildren( FillGroup );
            break;
        }
      }
    }

    /// <summary>
    /// Color of the line. If null, that doesn't mean that color = automatic, but that no <solidFill> is present.
    /// </summary>
    public Color? Color
    {
      get
      {
        string ns = Document.a.NamespaceName;
        // Only an srgbClr inside solidFill is read. A line with any other fill, or another color
        // element, reads as null.
        var colorElement = this.Xml.Element( XName.Get( "solidFill", ns ) )?.Element( XName.Get( "srgbClr", ns ) );
        string colorHex = colorElement?.Attribute( "val" )?.Value;
        if( string.IsNullOrEmpty( colorHex ) )
          return null;
        // A leading '#' in the stored value is stripped before parsing.
        return Xceed.Drawing.Color.Parse( colorHex.Replace( "#", "" ) );
      }
      set
      {
        if( value == null )
        {
          // Null removes the whole fill group, including a noFill or gradFill, so the line becomes
          // Automatic.
          this.RemoveChildren( FillGroup );
          return;
        }
        // Any other fill is replaced by a solidFill that uses the cached transparency.
        this.SetExclusiveChild( ChartLineHelper.BuildSolidFill( value.Value, this.Transparency ?? 0 ), FillGroup );
      }
    }

    /// <summary>
    /// Transparency of the line, from 0 (fully opaque) to 100 (fully transparent).
    /// </summary>
    public double? Transparency
    {
      get
      {
        return _transparency;
      }
      set
      {
        _transparency = value;
        // The solidFill is rebuilt only when a solid color exists. Otherwise the value only takes
        // effect on the next Color or Solid assignment.
        if( this.Color != null )
        {
          this.SetExclusiveChild( ChartLineHelper.BuildSolidFill( this.Color.Value, value ?? 0 ), FillGroup );
        }
      }
    }

    /// <summary>
    /// Gradient fill of the line. Only used with <see cref="LineFillType.Gradient"/>.
    /// </summary>
    public GradientFill GradientFill
    {
      get
      {
        return _gradientFill;
      }
      set
      {
        _gradientFill = value;
        // Null removes any fill, not only a gradient. A non-null value replaces whatever fill is
        // present.
        if( value == null )
          this.RemoveChildren( FillGroup );
        else
          this.SetExclusiveChild( value.ToXml(), FillGroup );
      }
    }

    /// <summary>
    /// Width of the line, in points. If null, that doesn't mean width = automatic. Confer to <see cref="LineFillType.Automatic"/>.
    /// </summary>
    public double? Width
    {
      get
      {
        string w = this.Xml.Attribute( "w" )?.Value;
        if( string.IsNullOrEmpty( w ) )
          return null;
        // The width is stored in EMUs (12700 per point). An empty or non-integer value reads as
        // null.
        if( !long.TryParse( w, NumberStyles.Integer, CultureInfo.InvariantCulture, out long emu ) )
          return null;
        return emu / 12700d;
      }
      set
      {
        if( value == null )
        {
          this.Xml.Attribute( "w" )?.Remove();
          return;
        }
        // 0.75 pt becomes 9525 EMUs, rounded to the nearest whole EMU.
        long emu = (long)System.Math.Round( value.Value * 12700d );
        this.Xml.SetAttributeValue( "w", emu.ToString( CultureInfo.InvariantCulture ) );
      }
    }

    /// <summary>
    /// Cap type of the line. If null, that doesn't mean cap type = automatic, but that no cap is present (which corresponds to <see cref="LineCapType.Flat"/>).
    /// </summary>
    public LineCapType? CapType
    {
      get
      {
        string cap = this.Xml.Attribute( "cap" )?.Value;
        // A missing or unrecognized cap token reads as null.
        switch( cap )
        {
          case "flat":
            return LineCapType.Flat;
          case "rnd":
            return LineCapType.Round;
          case "sq":
            return LineCapType.Square;
          default:
            return null;
        }
      }
      set
      {
        if( value == null )
        {
          this.Xml.Attribute( "cap" )?.Remove();
          return;
        }
        string token;
        switch( value.Value )
        {
          case LineCapType.Round:
            token = "rnd";
            break;
          case LineCapType.Square:
            token = "sq";
            break;
          // Flat and any unlisted enum value write "flat".
          default:
            token = "flat";
            break;
        }
        this.Xml.SetAttributeValue( "cap", token );
      }
    }

    /// <summary>
    /// Compound line type. If null, that doesn't mean compound type = simple, but that no compound type is present (which corresponds to <see cref="CompoundLineType.Single"/>).
    /// </summary>
    public CompoundLineType? CompoundType
    {
      get
      {
        string cmpd = this.Xml.Attribute( "cmpd" )?.Value;
        switch( cmpd )
        {
          case "sng":
            return CompoundLineType.Single;
          case "dbl":
            return CompoundLineType.Double;
          case "thickThin":
            return CompoundLineType.ThickThin;
          case "thinThick":
            return CompoundLineType.ThinThick;
          case "tri":
            return CompoundLineType.Triple;
          default:
            return null;
        }
      }
      set
      {
        if( value == null )
        {
          this.Xml.Attribute( "cmpd" )?.Remove();
          return;
        }
        string token;
        switch( value.Value )
        {
          case CompoundLineType.Double:
            token = "dbl";
            break;
          case CompoundLineType.ThickThin:
            token = "thickThin";
            break;
          case CompoundLineType.ThinThick:
            token = "thinThick";
            break;
          case CompoundLineType.Triple:
            token = "tri";
            break;
          // Single and any unlisted enum value write "sng".
          default:
            token = "sng";
            break;
        }
        this.Xml.SetAttributeValue( "cmpd", token );
      }
    }

    /// <summary>
    /// Line dash style. If null, that doesn't mean dash style = automatic, but that no presetDash is present (which corresponds to <see cref="LineDashStyle.Solid"/>).
    /// </summary>
    public LineDashStyle? DashStyle
    {
      get
      {
        string ns = Document.a.NamespaceName;
        var prstDash = this.Xml.Element( XName.Get( "prstDash", ns ) );
        string val = prstDash?.Attribute( "val" )?.Value;
        if( string.IsNullOrEmpty( val ) )
          return null;
        // An unrecognized token reads as Solid, not null.
        return ChartLineHelper.TokenToDashStyle( val );
      }
      set
      {
        string ns = Document.a.NamespaceName;
        if( value == null )
        {
          // prstDash and custDash are alternatives. Clearing removes both, and setting a preset
          // drops any custom dash.
          this.RemoveChildren( new[] { "prstDash", "custDash" } );
          return;
        }
        var prstDash = new XElement( XName.Get( "prstDash", ns ),
          new XAttribute( "val", ChartLineHelper.DashStyleToken( value.Value ) ) );
        this.SetExclusiveChild( prstDash, new[] { "prstDash", "custDash" } );
      }
    }

    /// <summary>
    /// Line join type. If null, that doesn't mean join type = automatic, but that no join element is present (which corresponds to <see cref="LineJoinType.Round"/>).
    /// </summary>
    public LineJoinType? JoinType
    {
      get
      {
        string ns = Document.a.NamespaceName;
        // At most one join element should exist; if several do, the first match in this order
        // wins.
        if( this.Xml.Element( XName.Get( "round", ns ) ) != null )
          return LineJoinType.Round;
        if( this.Xml.Element( XName.Get( "bevel", ns ) ) != null )
          return LineJoinType.Bevel;
        if( this.Xml.Element( XName.Get( "miter", ns ) ) != null )
          return LineJoinType.Miter;
        return null;
      }
      set
      {
        string ns = Document.a.NamespaceName;
        if( value == null )
        {
          this.RemoveChildren( JoinGroup );
          return;
        }
        XElement joinEl;
        switch( value.Value )
        {
          case LineJoinType.Bevel:
            joinEl = new XElement( XName.Get( "bevel", ns ) );
            break;
          case LineJoinType.Miter:
            // Miter is always written with lim 800000, so an existing limit is not kept.
            joinEl = new XElement( XName.Get( "miter", ns ), new XAttribute( "lim", "800000" ) );
            break;
          default:
            joinEl = new XElement( XName.Get( "round", ns ) );
            break;
        }
        this.SetExclusiveChild( joinEl, JoinGroup );
      }
    }

    /// <summary>
    /// Begin arrow (start of the line). If null, that doesn't mean there's no arrow, but that no headEnd element is present.
    /// </summary>
    public LineEnd BeginArrow
    {
      get
      {
        string ns = Document.a.NamespaceName;
        var el = this.Xml.Element( XName.Get( "headEnd", ns ) );
        return ChartLineHelper.ReadLineEnd( el );
      }
      set
      {
        if( value == null )
        {
          this.RemoveChildren( new[] { "headEnd" } );
          return;
        }
        // The whole headEnd is replaced, not merged with the existing attributes.
        this.SetExclusiveChild( value.ToXml( "headEnd" ), new[] { "headEnd" } );
      }
    }

    /// <summary>
    /// End arrow (tail of the line). If null, that doesn't mean there's no arrow, but that no tailEnd element is present.
    /// </summary>
    public LineEnd EndArrow
    {
      get
      {
        string ns = Document.a.NamespaceName;
        var el = this.Xml.Element( XName.Get( "tailEnd", ns ) );
        return ChartLineHelper.ReadLineEnd( el );
      }
      set
      {
        if( value == null )
        {
          this.RemoveChildren( new[] { "tailEnd" } );
          return;
        }
        this.SetExclusiveChild( value.ToXml( "tailEnd" ), new[] { "tailEnd" } );
      }
    }

    // Insert the new element right before the first sibling that comes later in the schema order.
    private void SetExclusiveChild( XElement child, string[] group )
    {
      // The whole group is removed first, so at most one member remains. The child is then placed
      // before the first sibling that comes later in LnChildOrder. For example, prstDash added to
      // [solidFill, round, tailEnd] lands before round. Children not listed get index -1 and are
      // never used as the insertion point.
      this.RemoveChildren( group );
      int childOrder = Array.IndexOf( LnChildOrder, child.Name.LocalName );
      XElement before = null;
      foreach( var el in this.Xml.Elements() )
      {
        if( Array.IndexOf( LnChildOrder, el.Name.LocalName ) > childOrder )
        {
          before = el;
          break;
        }
      }
      if( before != null )
        before.AddBeforeSelf( child );
      else
        this.Xml.Add( child );
    }

    private void RemoveChildren( string[] localNames )
    {
      string ns = Document.a.NamespaceName;
      foreach( var name in localNames )
        this.Xml.Elements( XName.Get( name, ns ) ).Remove();
    }

    // EG_LineFillProperties, EG_LineDashProperties, EG_LineJoinProperties, headEnd, tailEnd, extLst.
    private static readonly string[] LnChildOrder = new[] { "noFill", "solidFill", "gradFill", "pattFill", "prstDash", "custDash", "round", "bevel", "miter", "headEnd", "tailEnd", "extLst" };
    private static readonly string[] FillGroup = new[] { "noFill", "solidFill", "gradFill", "pattFill" };
    private static readonly string[] JoinGroup = new[] { "round", "bevel", "miter" };
  }
}
