using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Xml.Linq;
using Xceed.Drawing;

namespace Xceed.Document.NET
{
  /// <summary>
  /// Base of every chart: the chart part (c:chartSpace, or cx:chartSpace for the extension charts),
  /// its plot area and the series in it.
  /// </summary>
  public abstract class BaseChart
  {
    internal static readonly string ColorXml = "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><cs:colorStyle xmlns:cs=\"http://schemas.microsoft.com/office/drawing/2012/chartStyle\" xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" meth=\"cycle\" id=\"10\"><a:schemeClr val=\"accent1\"/></cs:colorStyle>";
    internal static readonly string StyleXml = "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><cs:chartStyle xmlns:cs=\"http://schemas.microsoft.com/office/drawing/2012/chartStyle\" xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" id=\"201\"/>";

    /// <summary>
    /// Used by GetChartUri. An index of 3 gives /word/charts/chart3.xml.
    /// </summary>
    internal int _chartIndex;

    protected BaseChart()
    {
      // A new chart starts as chartSpace → chart → plotArea (with layout) plus plotVisOnly.
      this.ExternalXml = new XElement( Document.c + "chartSpace",
        new XAttribute( XNamespace.Xmlns + "c", Document.c.NamespaceName ),
        new XAttribute( XNamespace.Xmlns + "a", Document.a.NamespaceName ),
        new XAttribute( XNamespace.Xmlns + "r", Document.r.NamespaceName ),
        new XElement( Document.c + "chart",
          new XElement( Document.c + "plotArea", new XElement( Document.c + "layout" ) ),
          new XElement( Document.c + "plotVisOnly", new XAttribute( "val", "1" ) ) ) );
      var plotArea = this.ExternalXml.Descendants( Document.c + "plotArea" ).First();
      // These virtual members run before the derived constructor body, so overrides must not rely
      // on fields the derived class sets itself.
      var chartXml = this.CreateExternalChartXml();
      plotArea.Add( chartXml );
      // Axes are created only for charts that report IsAxisExist.
      if( this.IsAxisExist )
        this.CreateChartAxis( chartXml, plotArea );
    }

    internal BaseChart( Paragraph parentParagraph, PackageRelationship packageRelationship, PackagePart packagePart, XDocument chartDocument, XElement plotArea )
    {
      this.ParentParagraph = parentParagraph;
      this.RelationPackage = packageRelationship;
      this.PackagePart = packagePart;
      // Document is null when no paragraph is given.
      this.Document = parentParagraph?.Document;
      this.ExternalXml = chartDocument?.Root;
    }

    internal Document Document { get; set; }
    internal Paragraph ParentParagraph { get; set; }
    internal PackageRelationship RelationPackage { get; set; }
    public PackagePart PackagePart { get; set; }

    /// <summary>The chart part's root element.</summary>
    public XElement ExternalXml { get; internal set; }

    public virtual bool IsAxisExist { get { return true; } }
    public virtual short MaxSeriesCount { get { return short.MaxValue; } }

    public bool ShowLegend
    {
      get { return this.ChartRoot?.Element( Document.c + "legend" ) != null; }
      set
      {
        var root = this.ChartRoot;
        // Without a c:chart element, setting does nothing.
        if( root == null )
          return;
        var legend = root.Element( Document.c + "legend" );
        // The new legend goes right after c:plotArea. Asking for a legend that already exists
        // leaves it as is.
        if( value && legend == null )
          root.Element( Document.c + "plotArea" )?.AddAfterSelf( new ChartLegend( ChartLegendPosition.Right, false ).Xml );
        else if( !value )
          legend?.Remove();
      }
    }

    /// <summary>The chart's c:title; null when it has none. Setting null removes it.</summary>
    public ChartTitle Title
    {
      get
      {
        var title = this.ChartRoot?.Element( Document.c + "title" );
        return title == null ? null : new ChartTitle( title );
      }
      set
      {
        var root = this.ChartRoot;
        if( root == null )
          return;
        // Both elements are removed before re-adding, so there is never more than one of each.
        root.Element( Document.c + "title" )?.Remove();
        root.Element( Document.c + "autoTitleDeleted" )?.Remove();
        // The title goes first in c:chart, followed by autoTitleDeleted set to 0.
        if( value != null )
          root.AddFirst( value.Xml, new XElement( Document.c + "autoTitleDeleted", new XAttribute( "val", "0" ) ) );
      }
    }

    /// <summary>The chart's c:legend, as ShowLegend adds it; null when it has none.</summary>
    public ChartLegend Legend
    {
      get
      {
        var legend = this.ChartRoot?.Element( Document.c + "legend" );
        return legend == null ? null : new ChartLegend( legend );
      }
    }

    internal List<BaseSeries> Series
    {
      get
      {
        // A fresh list of new wrappers on each read. Adding to it writes nothing back.
        var result = new List<BaseSeries>();
        var chartXml = this.GetChartTypeXElement();
        // With no chart-type element the list is empty.
        if( chartXml == null )
          return result;
        foreach( var element in chartXml.Elements( this.SeriesElementName ) )
          result.Add( this.CreateSeries( element ) );
        return result;
      }
    }

    public void AddSeries( BaseSeries series )
    {
      if( series == null )
        throw new ArgumentNullException( "series" );
      if( !this.AllowedSeriesType.IsInstanceOfType( series ) )
        throw new InvalidOperationException( "Series type " + series.GetType().Name + " is not allowed in " + this.GetType().Name + "." );
      var chartXml = this.GetChartTypeXElement();
      var existing = chartXml.Elements( this.SeriesElementName ).ToList();
      // With MaxSeriesCount 1, a second series is refused.
      if( existing.Count >= this.MaxSeriesCount )
        throw new InvalidOperationException( "Maximum series for this chart is " + this.MaxSeriesCount + "." );
      // The index is the series count before adding. A third series gets idx 2 and order 2.
      var index = existing.Count;
      // Only c:ser series are renumbered. Series in other namespaces keep their own elements.
      if( series.Xml.Name.Namespace == Document.c )
      {
        // A c:ser starts with its index and order, numbered in the chart.
        series.Xml.Element( Document.c + "order" )?.Remove();
        series.Xml.Element( Document.c + "idx" )?.Remove();
        series.Xml.AddFirst( new XElement( Document.c + "idx", new XAttribute( "val", index ) ), new XElement( Document.c + "order", new XAttribute( "val", index ) ) );
      }
      // A new series goes after the last existing one, which keeps all series together.
      if( existing.Count > 0 )
        existing.Last().AddAfterSelf( series.Xml );
      else
      {
        var varyColors = chartXml.Element( Document.c + "varyColors" );
        // The first series goes after the last head element of the chart type that is present, or
        // first when none is.
        var last = chartXml.Elements().LastOrDefault( e => e.Name.LocalName == "barDir" || e.Name.LocalName == "grouping" || e.Name.LocalName == "varyColors" || e.Name.LocalName == "scatterStyle" || e.Name.LocalName == "radarStyle" || e.Name.LocalName == "ofPieType" );
        if( last != null )
          last.AddAfterSelf( series.Xml );
        else
          chartXml.AddFirst( series.Xml );
      }
      // The series takes the chart's part after it is placed in the XML.
      series.PackagePart = this.PackagePart;
      this.AdjustXml( series );
    }

    protected XElement ChartRoot { get { return this.ExternalXml?.Element( Document.c + "chart" ); } }

    protected virtual XName SeriesElementName { get { return Document.c + "ser"; } }
    protected abstract BaseSeries CreateSeries( XElement element );
    protected abstract Type AllowedSeriesType { get; }
    protected abstract XElement CreateExternalChartXml();
    protected virtual XElement GetChartTypeXElement()
    {
      // Finds the first element of that name anywhere under chartSpace.
      return this.ExternalXml?.Descendants( Document.c + this.GetChartTypeXmlName() ).FirstOrDefault();
    }
    protected abstract string GetChartTypeXmlName();

    /// <summary>A category axis and a value axis, each crossing the other.</summary>
    protected virtual void CreateChartAxis( XElement chartXml, XElement plotAreaXml )
    {
      // Ids come from one shared counter, so the two axes never get the same id.
      var catId = Axis.GenerateAxisPositionId();
      var valId = Axis.GenerateAxisPositionId();
      // The chart-type element lists both ids, and each axis's crossAx names the other axis.
      chartXml.Add( new XElement( Document.c + "axId", new XAttribute( "val", catId ) ) );
      chartXml.Add( new XElement( Document.c + "axId", new XAttribute( "val", valId ) ) );
      plotAreaXml.Add( new XElement( Document.c + "catAx",
        new XElement( Document.c + "axId", new XAttribute( "val", catId ) ),
        new XElement( Document.c + "scaling", new XElement( Document.c + "orientation", new XAttribute( "val", "minMax" ) ) ),
        new XElement( Document.c + "delete", new XAttribute( "val", "0" ) ),
        new XElement( Document.c + "axPos", new XAttribute( "val", ValueAxis.BottomAxPos ) ),
        new XElement( Document.c + "crossAx", new XAttribute( "val", valId ) ) ) );
      plotAreaXml.Add( ValueAxis.CreateValAxXml( valId, ValueAxis.LeftAxPos, catId ) );
    }

    internal virtual string GetChartUri( int chartIndex ) { return "/word/charts/chart" + chartIndex + ".xml"; }
    internal virtual string GetContentType() { return "application/vnd.openxmlformats-officedocument.drawingml.chart+xml"; }
    internal virtual string GetRelashionshipType() { return "http://schemas.openxmlformats.org/officeDocument/2006/relationships/chart"; }
    internal virtual void AddColorAndStyle() { }
    internal virtual void ReplaceDataPoint() { }
    internal virtual void AdjustXml( BaseSeries serie ) { }

    internal static string GetRelationshipIdByTargetUri( PackageRelationshipCollection relationships, Uri target )
    {
      foreach( var relationship in relationships )
      {
        // Relative targets are resolved against their source, so they compare with an absolute
        // part URI. The comparison is on the original strings, so the forms must match exactly.
        var uri = relationship.TargetUri.IsAbsoluteUri ? relationship.TargetUri : PackUriHelper.ResolvePartUri( relationship.SourceUri, relationship.TargetUri );
        if( uri.OriginalString == target.OriginalString )
          return relationship.Id;
      }
      // Null when no relationship targets the URI.
      return null;
    }
  }

  /// <summary>Base of the charts drawn in c:chartSpace with c:ser series.</summary>
  public abstract class Chart : BaseChart
  {
    protected Chart() : base() { }
    internal Chart( Paragraph parentParagraph, PackageRelationship packageRelationship, PackagePart packagePart, XDocument chartDocument, XElement plotArea )
      : base( parentParagraph, packageRelationship, packagePart, chartDocument, plotArea ) { }
  }

  /// <summary>Base of every series: its XML element (c:ser or cx:series) and the data points.</summary>
  public abstract class BaseSeries
  {
    internal const float DefaultWidth = 0.75f;
    /// <summary>
    /// In EMU: 1584 pt × 12700 EMU per point = 20,116,800.
    /// </summary>
    internal const float MaxWidth = 1584f * 12700f;

    protected BaseSeries( string name )
    {
      // A new series starts with idx and order 0, which AddSeries renumbers. Its name is cached as
      // a single point with an empty formula.
      this.Xml = new XElement( Document.c + "ser",
        new XElement( Document.c + "idx", new XAttribute( "val", "0" ) ),
        new XElement( Document.c + "order", new XAttribute( "val", "0" ) ),
        new XElement( Document.c + "tx", new XElement( Document.c + "strRef", new XElement( Document.c + "f", "" ),
          new XElement( Document.c + "strCache", new XElement( Document.c + "ptCount", new XAttribute( "val", "1" ) ),
            new XElement( Document.c + "pt", new XAttribute( "idx", "0" ), new XElement( Document.c + "v", name ) ) ) ) ) );
    }

    protected BaseSeries( XElement xml )
    {
      this.Xml = xml;
    }

    internal XElement Xml { get; set; }
    internal PackagePart _packagePart;
    internal virtual PackagePart PackagePart { get { return _packagePart; } set { _packagePart = value; } }

    internal void SetXml( XElement xml ) { this.Xml = xml; }

    /// <summary>A cx:series takes its spPr right after its tx, or first without one, ahead of the labels, dataId and layoutPr.</summary>
    protected void AddSpPr( XElement spPr )
    {
      // Looks up cx:tx, so this applies to cx:series elements.
      var tx = this.Xml.Element( Document.cx + "tx" );
      if( tx != null )
        tx.AddAfterSelf( spPr );
      else
        this.Xml.AddFirst( spPr );
    }

    public virtual float Width
    {
      get
      {
        var width = this.Xml.Element( Document.c + "spPr" )?.Element( Document.a + "ln" )?.Attribute( "w" );
        // w is in EMU. 9525 ÷ 12700 = 0.75 pt, which is also the result when w is missing.
        return width == null ? DefaultWidth : float.Parse( width.Value, CultureInfo.InvariantCulture ) / 12700f;
      }
      set
      {
        // Example: 2 pt is 25400 EMU. The int cast drops any fraction of an EMU.
        var size = value * 12700f;
        if( size < 0 || size > MaxWidth )
          throw new ArgumentOutOfRangeException( "Width", "Argument is outside the allowable range of values." );
        this.GetOrCreateLine().SetAttributeValue( "w", ( ( int )size ).ToString( CultureInfo.InvariantCulture ) );
      }
    }

    public virtual Color Color
    {
      get
      {
        var value = this.Xml.Element( Document.c + "spPr" )?.Element( Document.a + "solidFill" )?.Element( Document.a + "srgbClr" )?.Attribute( "val" )?.Value;
        // FF is prefixed as alpha, so the six-digit RGB value parses as an opaque colour.
        return string.IsNullOrEmpty( value ) ? Color.Empty : Color.Parse( int.Parse( "FF" + value, NumberStyles.HexNumber ) );
      }
      set
      {
        var spPr = this.GetOrCreateSpPr();
        // Any existing fill is replaced, and the new fill goes first in spPr.
        spPr.Element( Document.a + "solidFill" )?.Remove();
        spPr.AddFirst( new XElement( Document.a + "solidFill", new XElement( Document.a + "srgbClr", new XAttribute( "val", value.ToHex() ) ) ) );
      }
    }

    internal virtual void DataPointsPicture( BaseChart chart ) { }

    internal bool IsPicture()
    {
      return this.Points.Any( point => point.IsPicture() );
    }

    internal void AppendPicture()
    {
      foreach( var point in this.Points )
      {
        // Every point gets the series' part, including points without a picture.
        point.PackagePart = this.PackagePart;
        if( point.IsPicture() )
          point.AppendPicture();
      }
    }

    internal void AddMarker()
    {
      foreach( var point in this.Points )
        point.AddMarker();
    }

    /// <summary>The points the series holds in memory; null when none were bound or loaded.</summary>
    protected virtual IEnumerable<DataPointBase> LoadedDataPoints { get { return Enumerable.Empty<DataPointBase>(); } }

    /// <summary>
    /// A null LoadedDataPoints counts as empty, and only DataPoint instances are kept.
    /// </summary>
    private IEnumerable<DataPoint> Points { get { return ( this.LoadedDataPoints ?? Enumerable.Empty<DataPointBase>() ).OfType<DataPoint>(); } }
    protected virtual void InitializeDataPoint() { }
    protected virtual void InsertDataPoint( DataPointBase dataPoint ) { }
    internal virtual void AddDataPointXml() { }

    /// <summary>Reads the markers of the loaded points from their XML, as each point does.</summary>
    internal void MarkerXml()
    {
      foreach( var point in this.Points )
        point.MarkerXml();
    }

    private XElement GetOrCreateSpPr()
    {
      var spPr = this.Xml.Element( Document.c + "spPr" );
      if( spPr == null )
      {
        spPr = new XElement( Document.c + "spPr" );
        ( this.Xml.Element( Document.c + "tx" ) ?? this.Xml.Element( Document.c + "order" ) )?.AddAfterSelf( spPr );
        if( spPr.Parent == null )
          this.Xml.AddFirst( spPr );
      }
      return spPr;
    }

    private XElement GetOrCreateLine()
    {
      var spPr = this.GetOrCreateSpPr();
      var ln = spPr.Element( Document.a + "ln" );
      if( ln == null )
        spPr.Add( ln = new XElement( Document.a + "ln" ) );
      return ln;
    }
  }

  /// <summary>A c:ser series with per-point markers and pictures.</summary>
  public abstract class CommonSeries : BaseSeries
  {
    protected CommonSeries( string name ) : base( name ) { }
    protected CommonSeries( XElement xml ) : base( xml ) { }

    protected virtual XElement GetSpPrElement( XElement colorData, string widthValue = null )
    {
      var ln = new XElement( Document.a + "ln" );
      // w is written only when a width is given.
      if( widthValue != null )
        ln.SetAttributeValue( "w", widthValue );
      return new XElement( Document.c + "spPr", colorData, ln );
    }
  }

  /// <summary>The series of the bar, line, pie and radar charts: a value for each category.</summary>
  public abstract class Series : CommonSeries
  {
    protected Series( string name ) : base( name ) { }
    protected Series( XElement xml ) : base( xml ) { }

    /// <summary>The categories (c:cat) and the values (c:val) of the series, in order.</summary>
    public void Bind( ICollection list, string categoryPropertyName, string valuePropertyName )
    {
      if( list == null )
        throw new ArgumentNullException( "list" );
      XNamespace c = Document.c;
      // ptCount is list.Count. Both caches are filled in one pass, so category and value share
      // each idx.
      var strCache = new XElement( c + "strCache", new XElement( c + "ptCount", new XAttribute( "val", list.Count ) ) );
      var numCache = new XElement( c + "numCache", new XElement( c + "formatCode", "General" ), new XElement( c + "ptCount", new XAttribute( "val", list.Count ) ) );
      int idx = 0;
      foreach( object item in list )
      {
        // A missing property name or a null item throws NullReferenceException. A null value
        // converts to 0.
        var category = item.GetType().GetProperty( categoryPropertyName ).GetValue( item, null );
        var value = Convert.ToDouble( item.GetType().GetProperty( valuePropertyName ).GetValue( item, null ) );
        // Invariant culture, so 1.5 is written as "1.5" whatever the current culture.
        strCache.Add( new XElement( c + "pt", new XAttribute( "idx", idx ), new XElement( c + "v", Convert.ToString( category, CultureInfo.InvariantCulture ) ) ) );
        numCache.Add( new XElement( c + "pt", new XAttribute( "idx", idx ), new XElement( c + "v", value.ToString( CultureInfo.InvariantCulture ) ) ) );
        idx++;
      }
      // Existing cat and val are replaced, not duplicated.
      this.Xml.Element( c + "cat" )?.Remove();
      this.Xml.Element( c + "val" )?.Remove();
      var cat = new XElement( c + "cat", new XElement( c + "strRef", new XElement( c + "f", "" ), strCache ) );
      var val = new XElement( c + "val", new XElement( c + "numRef", new XElement( c + "f", "" ), numCache ) );
      // cat and val go after the last head element present, keeping the schema order of a c:ser.
      var after = this.Xml.Elements().LastOrDefault( e => Array.IndexOf( SeriesHead, e.Name.LocalName ) >= 0 );
      if( after != null )
        after.AddAfterSelf( cat, val );
      else
        this.Xml.AddFirst( cat, val );
    }

    /// <summary>
    /// The elements that come before c:cat in a c:ser.
    /// </summary>
    private static readonly string[] SeriesHead = { "idx", "order", "tx", "spPr", "invertIfNegative", "pictureOptions", "marker", "explosion", "dPt", "dLbls", "trendline", "errBars" };
  }

  internal static class Axis
  {
    private static int s_lastId = 148921728;

    internal static string GenerateAxisPositionId()
    {
      // Interlocked gives distinct ids across threads. The first id is the seed plus 1.
      return System.Threading.Interlocked.Increment( ref s_lastId ).ToString( CultureInfo.InvariantCulture );
    }
  }

  /// <summary>A c:valAx element.</summary>
  public class ValueAxis
  {
    internal const string BottomAxPos = "b";
    internal const string LeftAxPos = "l";

    internal ValueAxis( XElement xml )
    {
      this.Xml = xml;
    }

    internal XElement Xml { get; private set; }

    /// <summary>The axis's c:majorGridlines; null when it has none.</summary>
    public GridLines MajorGridLines
    {
      get
      {
        var gridLines = this.Xml.Element( Document.c + "majorGridlines" );
        return gridLines == null ? null : new GridLines( gridLines );
      }
    }

    internal static XElement CreateValAxXml( string id, string position, string crossId )
    {
      // A new value axis has minMax scaling, is not deleted, and has major gridlines.
      return new XElement( Document.c + "valAx",
        new XElement( Document.c + "axId", new XAttribute( "val", id ) ),
        new XElement( Document.c + "scaling", new XElement( Document.c + "orientation", new XAttribute( "val", "minMax" ) ) ),
        new XElement( Document.c + "delete", new XAttribute( "val", "0" ) ),
        new XElement( Document.c + "axPos", new XAttribute( "val", position ) ),
        new XElement( Document.c + "majorGridlines" ),
        new XElement( Document.c + "crossAx", new XAttribute( "val", crossId ) ) );
    }
  }
}
