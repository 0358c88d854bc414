using System.Xml;
using System.Xml.Linq;
using Xceed.Document.NET;
using Xceed.Drawing;

namespace Xceed.Document.NET
{
  /// <summary>
  /// Represents major gridlines (bound to &lt;c:majorGridlines&gt; XML element).
  /// </summary>
  public class GridLines
  {
    /// <summary>
    /// Wrapper around &lt;c:majorGridlines&gt;.
    /// </summary>
    internal XElement Xml { get; set; }

    /// <summary>
    /// The element created here is detached; it belongs to the chart namespace and must be attached
    /// by the caller.
    /// </summary>
    public GridLines() : this( new XElement( XName.Get( "majorGridlines", Document.c.NamespaceName ) ) )
    {
    }

    internal GridLines( XElement xml )
    {
      this.Xml = xml;
    }

    private ChartLine _line;

    /// <summary>
    /// Appearance of the gridlines. Lazily creates &lt;c:spPr&gt; and &lt;a:ln&gt; on first access.
    /// </summary>
    public ChartLine Line
    {
      get
      {
        // The ChartLine is bound to the ln element found or created on the first access. Replacing
        // Xml later leaves it pointing at the old element.
        if( _line != null )
          return _line;

        // spPr lives in the chart namespace while ln lives in the drawing namespace.
        string ns = Document.c.NamespaceName;
        string aNs = Document.a.NamespaceName;
        var spPr = this.Xml.Element( XName.Get( "spPr", ns ) );
        if( spPr == null )
        {
          spPr = new XElement( XName.Get( "spPr", ns ) );
          // spPr is appended after any existing children of majorGridlines.
          this.Xml.Add( spPr );
        }
        var ln = spPr.Element( XName.Get( "ln", aNs ) );
        if( ln == null )
        {
          ln = new XElement( XName.Get( "ln", aNs ) );
          spPr.Add( ln );
        }
        _line = new ChartLine( ln );
        return _line;
      }
    }

    /// <summary>
    /// Sets a solid-color line for the gridlines.
    /// </summary>
    /// <param name="color">Line color.</param>
    /// <param name="widthInPoints">Line width in points.</param>
    /// <param name="dashStyle">Line dash style.</param>
    /// <returns>The current <see cref="GridLines"/> instance.</returns>
    public GridLines SetSolidLine( Color color, double widthInPoints = 0.75, LineDashStyle dashStyle = LineDashStyle.Solid )
    {
      // FillType first writes a solidFill using the existing color or 808080, then Color replaces
      // it with the argument. Width goes from points to EMUs.
      this.Line.FillType = LineFillType.Solid;
      this.Line.Color = color;
      this.Line.Width = widthInPoints;
      // Solid writes an explicit prstDash "solid" instead of removing the dash element.
      this.Line.DashStyle = dashStyle;
      return this;
    }

    /// <summary>
    /// Hides the gridlines entirely by sending a noFill line. Equivalent to <c>Line.FillType = LineFillType.None</c>.
    /// </summary>
    /// <returns>The current <see cref="GridLines"/> instance.</returns>
    public GridLines Hide()
    {
      // noFill replaces any fill. Width, dash, join and arrow settings stay in the markup.
      this.Line.FillType = LineFillType.None;
      return this;
    }
  }
}
