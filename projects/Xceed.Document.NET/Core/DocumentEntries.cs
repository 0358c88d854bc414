using System;
using System.Collections.Generic;
using System.IO.Packaging;
using System.Linq;
using System.Xml.Linq;

namespace Xceed.Document.NET
{
  public partial class Document
  {
    private readonly List<BaseChart> m_charts = new List<BaseChart>();

    /// <summary>A new chart of the type for this document; InsertChart places it.</summary>
    public T AddChart<T>() where T : BaseChart, new()
    {
      return new T() { Document = this };
    }

    /// <summary>
    /// Writes the chart's part (word/charts/chartN.xml) with its relationship from the main
    /// document and appends a paragraph holding the chart inline, in points.
    /// </summary>
    public Paragraph InsertChart( BaseChart chart, float widthInPoints = 432f, float heightInPoints = 252f )
    {
      if( chart == null )
        throw new ArgumentNullException( "chart" );
      chart.Document = this;
      int index = 1;
      while( _package.PartExists( new Uri( chart.GetChartUri( index ), UriKind.Relative ) ) )
        index++;
      chart._chartIndex = index;
      var uri = new Uri( chart.GetChartUri( index ), UriKind.Relative );
      chart.PackagePart = _package.CreatePart( uri, chart.GetContentType(), CompressionOption.Normal );
      chart.RelationPackage = this.PackagePart.CreateRelationship( PackUriHelper.GetRelativeUri( this.PackagePart.Uri, uri ), TargetMode.Internal, chart.GetRelashionshipType() );
      chart.AddColorAndStyle();
      foreach( var series in chart.Series )
        series.PackagePart = chart.PackagePart;
      chart.ReplaceDataPoint();
      m_charts.Add( chart );

      var paragraph = this.InsertParagraph();
      chart.ParentParagraph = paragraph;
      const int EmusPerPoint = 12700;
      var id = HelperFunctions.GetNextDocPrId( this );
      XNamespace graphicNs = chart.ExternalXml.Name.Namespace;
      paragraph.Xml.Add( new XElement( w + "r", new XElement( w + "drawing",
        new XElement( wp + "inline", new XAttribute( "distT", 0 ), new XAttribute( "distB", 0 ), new XAttribute( "distL", 0 ), new XAttribute( "distR", 0 ),
          new XElement( wp + "extent", new XAttribute( "cx", ( long )( widthInPoints * EmusPerPoint ) ), new XAttribute( "cy", ( long )( heightInPoints * EmusPerPoint ) ) ),
          new XElement( wp + "docPr", new XAttribute( "id", id ), new XAttribute( "name", "Chart " + id ) ),
          new XElement( a + "graphic", new XElement( a + "graphicData", new XAttribute( "uri", graphicNs.NamespaceName ),
            new XElement( graphicNs + "chart", new XAttribute( XNamespace.Xmlns + "r", r.NamespaceName ), new XAttribute( r + "id", chart.RelationPackage.Id ) ) ) ) ) ) ) );
      return paragraph;
    }

    /// <summary>
    /// Appends the HTML's headings, paragraphs, lists and tables to the body; returns the elements
    /// added, none for empty HTML.
    /// </summary>
    public List<DocumentElement> InsertHtml( string html )
    {
      return HtmlToWords.InsertHtml( this, this, html );
    }

    /// <summary>The document as HTML, following the options' doctype (HTML5 by default).</summary>
    public string ConvertToHtml( HtmlConversionOptions options = null )
    {
      return new HtmlConverter( this, options ).ConvertToHtml();
    }

    /// <summary>Splits the document into new documents, one a piece, as the options say.</summary>
    public List<Document> Split( SplitOptions options )
    {
      this.Flush();
      return new DocumentSplitter( this, options ).Split();
    }

    /// <summary>Writes the inserted charts' XML back to their parts.</summary>
    private void FlushCharts()
    {
      foreach( var chart in m_charts )
        WritePart( chart.PackagePart, new XDocument( chart.ExternalXml ) );
    }
  }
}
