using System;
using System.Xml;
using System.Xml.Linq;
using Xceed.Document.NET;

namespace Xceed.Document.NET
{
  /// <summary>
  /// Represents the (only) chart's legend.
  /// </summary>
  public class ChartLegend
  {
    /// <summary>
    /// Wrapper around &lt;c:legend&gt;.
    /// </summary>
    internal XElement Xml { get; private set; }

    /// <summary>
    /// Wether other elements can overlay the legend (true) or the charts' plot area will be shrunk to accommodate the legend (false).
    /// </summary>
    public bool Overlay
    {
      get
      {
        // This requires an overlay child with a val attribute; without it this throws. Only the
        // exact value "1" reads as true.
        return this.Xml.Element( XName.Get( "overlay", Document.c.NamespaceName ) ).Attribute( "val" ).Value == "1";
      }
      set
      {
        this.Xml.Element( XName.Get( "overlay", Document.c.NamespaceName ) ).Attribute( "val" ).Value = GetOverlayValue( value );
      }
    }

    /// <summary>
    /// Legend position.
    /// </summary>
    public ChartLegendPosition Position
    {
      get
      {
        // This requires a legendPos child to be present.
        return this.Xml.Element( XName.Get( "legendPos", Document.c.NamespaceName ) ).GetValueToEnum<ChartLegendPosition>();
      }
      set
      {
        this.Xml.Element( XName.Get( "legendPos", Document.c.NamespaceName ) ).SetValueFromEnum( value );
      }
    }

    internal ChartLegend( ChartLegendPosition position, bool overlay )
    {
      // legendPos is written before overlay.
      this.Xml = new XElement( XName.Get( "legend", Document.c.NamespaceName ),
        new XElement( XName.Get( "legendPos", Document.c.NamespaceName ),
          new XAttribute( "val", position.GetXmlNameFromEnum() ) ),
        new XElement( XName.Get( "overlay", Document.c.NamespaceName ),
          new XAttribute( "val", GetOverlayValue( overlay ) ) ) );
    }

    /// <summary>
    /// The other constructor builds a default legend element, which is then discarded. The given
    /// element is used as is and must contain legendPos and overlay for the properties to work.
    /// </summary>
    internal ChartLegend( XElement Xml ) : this( ChartLegendPosition.Right, false )
    {
      this.Xml = Xml;
    }

    /// <summary>
    /// The new element is not checked, so the same presence rules for legendPos and overlay apply.
    /// </summary>
    internal void SetXml( XElement xml )
    {
      this.Xml = xml;
    }

    private string GetOverlayValue( bool overlay )
    {
      if( overlay )
        return "1";
      return "0";
    }
  }
}
