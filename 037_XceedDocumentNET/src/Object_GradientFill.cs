using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Xceed.Document.NET
{
  /// <summary>
  /// A color stop within a gradient fill.
  /// </summary>
  public class GradientStop
  {
    /// <summary>
    /// Position of the stop along the gradient, from 0 to 100.
    /// </summary>
    public double Position { get; set; }

    /// <summary>
    /// Color at this stop.
    /// </summary>
    public Xceed.Drawing.Color Color { get; set; }

    /// <summary>
    /// Transparency at this stop, from 0 (fully opaque) to 100 (fully transparent).
    /// </summary>
    public double Transparency { get; set; }

    public GradientStop()
    {
    }

    public GradientStop( double position, Xceed.Drawing.Color color )
    {
      this.Position = position;
      this.Color = color;
    }

    internal XElement ToXml()
    {
      string ns = Document.a.NamespaceName;
      // Position is clamped to 0..100 and written in thousandths of a percent, so 37.5 becomes
      // 37500, and 120 becomes 100000 instead of failing.
      int gsPos = (int)System.Math.Round( System.Math.Max( 0, System.Math.Min( 100, this.Position ) ) * 1000 );
      return new XElement( XName.Get( "gs", ns ),
        new XAttribute( "pos", gsPos.ToString( CultureInfo.InvariantCulture ) ),
        ChartLineHelper.BuildColor( this.Color, this.Transparency ) );
    }
  }

  /// <summary>
  /// A gradient fill for a data point.
  /// </summary>
  public class GradientFill
  {
    /// <summary>
    /// Color stops of the gradient.
    /// </summary>
    public List<GradientStop> Stops { get; set; }

    /// <summary>
    /// Gradient type.
    /// </summary>
    public GradientType Type { get; set; }

    /// <summary>
    /// Angle in degrees (for linear gradients).
    /// </summary>
    public double Angle { get; set; }

    public GradientFill()
    {
      this.Stops = new List<GradientStop>();
      this.Type = GradientType.Linear;
      this.Angle = 90;
    }

    internal XElement ToXml()
    {
      string ns = Document.a.NamespaceName;
      var gradFill = new XElement( XName.Get( "gradFill", ns ) );

      var gsLst = new XElement( XName.Get( "gsLst", ns ) );
      // A null Stops list still writes an empty gsLst.
      if( this.Stops != null )
      {
        // Stops are written in ascending position whatever the list order, and the list itself is
        // left unsorted. OrderBy is stable, so stops at equal positions keep their list order.
        foreach( var stop in this.Stops.OrderBy( s => s.Position ) )
          gsLst.Add( stop.ToXml() );
      }
      gradFill.Add( gsLst );

      if( this.Type == GradientType.Linear )
      {
        // Degrees become 60000ths of a degree, wrapped into 0..21600000 (one full turn). For
        // example, 450 gives 27000000 % 21600000 = 5400000, and -90 gives -5400000 + 21600000 =
        // 16200000.
        int ang = (int)System.Math.Round( this.Angle * 60000 ) % 21600000;
        if( ang < 0 )
          ang += 21600000;
        gradFill.Add( new XElement( XName.Get( "lin", ns ),
          new XAttribute( "ang", ang.ToString( CultureInfo.InvariantCulture ) ),
          new XAttribute( "scaled", "0" ) ) );
      }
      else
      {
        // Any type other than Linear, Radial or Rectangle writes "shape".
        string path = this.Type == GradientType.Radial ? "circle" :
                      this.Type == GradientType.Rectangle ? "rect" : "shape";
        // Every fillToRect edge is 50000 (50% in thousandths of a percent), which puts the
        // gradient focus at the center.
        gradFill.Add( new XElement( XName.Get( "path", ns ),
          new XAttribute( "path", path ),
          new XElement( XName.Get( "fillToRect", ns ),
            new XAttribute( "l", "50000" ),
            new XAttribute( "t", "50000" ),
            new XAttribute( "r", "50000" ),
            new XAttribute( "b", "50000" ) ) ) );
      }

      return gradFill;
    }
  }
}
