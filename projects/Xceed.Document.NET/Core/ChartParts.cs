/*
 * Keeps chart XML in the child order its schema expects and reads or writes a few chart pieces
 * over live XElements. PlaceInOrder inserts a child by looking up its local name in one of the
 * DataLabelsBase order arrays. DataLabelVisibility reads and writes on/off attributes of the
 * element it wraps, TextProperties supplies a default text-properties element, and
 * SunburstDataPoint builds and reads a cx:dPt with its cx:idx.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace Xceed.Document.NET
{
  /// <summary>Base of the data label lists: the element and its namespace, and the children's schema order.</summary>
  public abstract class DataLabelsBase
  {
    /// <summary>
    /// Each array lists child local names in the order PlaceInOrder keeps; an element's index in
    /// the array is its rank.
    /// </summary>
    internal static readonly string[] DLblOrder = { "idx", "delete", "layout", "tx", "numFmt", "spPr", "txPr", "dLblPos", "showLegendKey", "showVal", "showCatName", "showSerName", "showPercent", "showBubbleSize", "separator", "extLst" };
    internal static readonly string[] CxDataLabelsOrder = { "numFmt", "spPr", "txPr", "visibility", "separator", "dataLabel", "dataLabelHidden", "extLst" };
    internal static readonly string[] CxDataLabelOrder = { "numFmt", "spPr", "txPr", "visibility", "separator", "extLst" };

    /// <summary>
    /// The namespace given at construction; the constructor without an element leaves Xml null
    /// until it is set internally.
    /// </summary>
    internal XNamespace _ns;

    protected DataLabelsBase( XNamespace ns )
    {
      _ns = ns;
    }

    protected DataLabelsBase( XElement xml, XNamespace ns )
    {
      this.Xml = xml;
      _ns = ns;
    }

    public XElement Xml { get; internal set; }

    public abstract DataLabelPositionType? Position { get; set; }

    /// <summary>
    /// Puts the element among the parent's children in the order given (by local name): after the
    /// last child that comes before it. With append false, it goes before the first child that
    /// comes after it. Returns the element.
    /// </summary>
    internal static XElement PlaceInOrder( XElement parent, XElement element, string[] order, bool append = true )
    {
      // A name missing from the order array ranks -1, and such an element is simply appended at
      // the end.
      int rank = Array.IndexOf( order, element.Name.LocalName );
      if( rank < 0 )
      {
        parent.Add( element );
        return element;
      }
      // Example with DLblOrder: inserting showVal (rank 9) into children idx (0), spPr (5),
      // showPercent (12). Append puts it after spPr, the last child ranked 9 or lower; append
      // false puts it before showPercent, the first child ranked above 9. The two modes differ
      // when unranked children sit between those two, and when neither kind exists: append then
      // puts it first, append false puts it last.
      if( append )
      {
        // Children that rank the same as the element count as before it, so a second showVal goes
        // after the existing one.
        var before = parent.Elements().LastOrDefault( e => { int r = Array.IndexOf( order, e.Name.LocalName ); return r >= 0 && r <= rank; } );
        if( before != null )
          before.AddAfterSelf( element );
        else
          parent.AddFirst( element );
      }
      else
      {
        var after = parent.Elements().FirstOrDefault( e => Array.IndexOf( order, e.Name.LocalName ) > rank );
        if( after != null )
          after.AddBeforeSelf( element );
        else
          parent.Add( element );
      }
      return element;
    }
  }

  /// <summary>The cx:visibility flags of data labels; a set flag is written on the element.</summary>
  public class DataLabelVisibility
  {
    private readonly XElement m_xml;

    public DataLabelVisibility( XElement xml )
    {
      m_xml = xml;
    }

    public bool? SeriesName { get { return this.Get( "seriesName" ); } set { this.Set( "seriesName", value ); } }
    public bool? CategoryName { get { return this.Get( "categoryName" ); } set { this.Set( "categoryName", value ); } }
    public bool? Value { get { return this.Get( "value" ); } set { this.Set( "value", value ); } }
    public bool? ConnectorLines { get { return this.Get( "connectorLines" ); } set { this.Set( "connectorLines", value ); } }
    public bool? MeanLine { get { return this.Get( "meanLine" ); } set { this.Set( "meanLine", value ); } }
    public bool? MeanMarker { get { return this.Get( "meanMarker" ); } set { this.Set( "meanMarker", value ); } }
    public bool? NonOutliers { get { return this.Get( "nonoutliers" ); } set { this.Set( "nonoutliers", value ); } }
    public bool? Outliers { get { return this.Get( "outliers" ); } set { this.Set( "outliers", value ); } }

    private bool? Get( string name )
    {
      // A null wrapped element or a missing attribute gives null, meaning not set.
      var value = m_xml?.Attribute( name )?.Value;
      if( value == null )
        return null;
      // Only "1" or "true" in any case reads as true; any other value, such as "0" or "yes", reads
      // as false.
      return value == "1" || string.Equals( value, "true", StringComparison.OrdinalIgnoreCase );
    }

    private void Set( string name, bool? value )
    {
      // Writes "1" or "0"; null removes the attribute. With no wrapped element both get and set do
      // nothing.
      m_xml?.SetAttributeValue( name, value.HasValue ? ( value.Value ? "1" : "0" ) : null );
    }
  }

  /// <summary>The c:txPr text properties of a chart title.</summary>
  public class TextProperties : TextPropertiesBase
  {
    internal TextProperties( XElement xml ) : base( xml ) { }

    protected override XElement CreateTextPropertiesXml()
    {
      // A default text-properties skeleton: empty body and list-style properties and one paragraph
      // with empty default run properties and an end-of-paragraph language attribute.
      return new XElement( Document.c + "txPr",
        new XElement( Document.a + "bodyPr" ), new XElement( Document.a + "lstStyle" ),
        new XElement( Document.a + "p", new XElement( Document.a + "pPr", new XElement( Document.a + "defRPr" ) ), new XElement( Document.a + "endParaRPr", new XAttribute( "lang", "en-US" ) ) ) );
    }
  }

  /// <summary>A point of a sunburst series: its category path and size.</summary>
  public class SunburstDataPoint : DataPointBase
  {
    public string[] Categories { get; set; }
    public double? Size { get; set; }

    internal override int Idx
    {
      get
      {
        var idx = this.Xml.Element( Document.cx + "idx" );
        // A missing cx:idx gives -1; a cx:idx without a val attribute gives 0, because
        // Convert.ToInt32 turns a null string into 0.
        return idx == null ? -1 : Convert.ToInt32( idx.Attribute( "val" )?.Value );
      }
    }

    internal SunburstDataPoint( int idx ) : base( idx )
    {
      // The new point's element holds only its index, written as text, e.g. idx 3 gives val="3".
      this.Xml = new XElement( Document.cx + "dPt", new XElement( Document.cx + "idx", new XAttribute( "val", idx.ToString() ) ) );
    }
  }
}
