/*
 * Builds Word documents with charts through the library, saves them, and reads them back with
 * python-docx or by opening the chart parts of the saved package to check their elements, order
 * and values. MakeSeries turns one shared two-point data set into a series of the type each chart
 * class takes, with its Y values scaled by a factor, so the tests can predict the cached values
 * exactly. The constructor runs the licence unlock before each test, since xUnit makes a new
 * instance of the class for every test.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Xceed.Document.NET.Tests
{
  public class ChartTests
  {
    /// <summary>
    /// Namespace of the chart elements; R below qualifies the r:id attribute that ties each c:chart
    /// reference in the body to its chart part.
    /// </summary>
    private static readonly XNamespace C = "http://schemas.openxmlformats.org/drawingml/2006/chart";
    private static readonly XNamespace R = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";

    public ChartTests()
    {
      TestHelpers.Unlock();
    }

    /// <summary>
    /// Series bind to these members by name, so X, Y, Size and Name must keep matching the strings
    /// passed to Bind.
    /// </summary>
    private class Point
    {
      public string Name { get; set; }
      public double X { get; set; }
      public double Y { get; set; }
      public double Size { get; set; }
    }

    /// <summary>
    /// With factor 1 the Y values are 10 and 20; with factor 2 they become 20 and 40, the two
    /// strings the first test expects.
    /// </summary>
    private static readonly Point[] Points = { new Point { Name = "a", X = 1, Y = 10, Size = 3 }, new Point { Name = "b", X = 2, Y = 20, Size = 4 } };

    /// <summary>
    /// New points are made on each call, so the shared array keeps its original Y values whatever
    /// factor is used. Bubble series bind X, Y and Size, scatter series bind X and Y, and every
    /// other chart gets a category series bound to Name and Y.
    /// </summary>
    private static BaseSeries MakeSeries( BaseChart chart, string name, double factor )
    {
      var points = Points.Select( p => new Point { Name = p.Name, X = p.X, Y = p.Y * factor, Size = p.Size } ).ToArray();
      if( chart is BubbleChart )
      {
        var bubble = new BubbleSeries( name );
        bubble.Bind( points, "X", "Y", "Size" );
        return bubble;
      }
      if( chart is ScatterChart )
      {
        var scatter = new ScatterSeries( name );
        scatter.Bind( points, "X", "Y" );
        return scatter;
      }
      // Any chart that is neither bubble, scatter nor radar, here the doughnut and of-pie charts,
      // gets a PieSeries.
      Series series = chart is RadarChart ? ( Series )new RadarSeries( name ) : new PieSeries( name );
      series.Bind( points, "Name", "Y" );
      return series;
    }

    [Fact]
    public void FiveChartClasses_WithTwoSeries_WriteTheirChartParts()
    {
      var path = TestHelpers.TempFile();
      var document = Document.Create( path );
      // The order of this array must match the types array below, because each chart found in the
      // body is checked against the type at the same index.
      var charts = new BaseChart[] { document.AddChart<BubbleChart>(), document.AddChart<ScatterChart>(), document.AddChart<RadarChart>(), document.AddChart<DoughnutChart>(), document.AddChart<OfPieChart>() };
      foreach( var chart in charts )
      {
        chart.AddSeries( MakeSeries( chart, "first", 1 ) );
        // The doughnut and of-pie charts hold a single series: a second one is refused.
        var second = MakeSeries( chart, "second", 2 );
        // MaxSeriesCount decides the case: charts allowing more than one series take the second,
        // the others must throw.
        if( chart.MaxSeriesCount > 1 )
          chart.AddSeries( second );
        else
          Assert.Throws<System.InvalidOperationException>( () => chart.AddSeries( second ) );
        document.InsertChart( chart );
      }
      document.Save();

      // python-docx opens it and finds the five charts inline (shape type 12: chart).
      Assert.Equal( "12,12,12,12,12", TestHelpers.Docx( path, "print(','.join(str(int(s.type)) for s in doc.inline_shapes))" ) );
      // Each c:chart in the body is resolved through the document relationships to its part path;
      // Target is relative to the word folder, hence the prefix added below.
      var body = TestHelpers.Part( path, "word/document.xml" ).Root;
      var relationIds = body.Descendants( C + "chart" ).Select( e => ( string )e.Attribute( R + "id" ) ).ToArray();
      var rels = TestHelpers.Part( path, "word/_rels/document.xml.rels" ).Root.Elements().Where( e => ( ( string )e.Attribute( "Type" ) ).EndsWith( "/chart" ) ).ToDictionary( e => ( string )e.Attribute( "Id" ), e => ( string )e.Attribute( "Target" ) );
      var types = new[] { "bubbleChart", "scatterChart", "radarChart", "doughnutChart", "ofPieChart" };
      Assert.Equal( 5, relationIds.Length );
      for( int i = 0; i < 5; i++ )
      {
        var chartXml = TestHelpers.Part( path, "word/" + rels[ relationIds[ i ] ] ).Root;
        var typeElement = chartXml.Descendants( C + types[ i ] ).Single();
        var series = typeElement.Elements( C + "ser" ).ToList();
        Assert.Equal( charts[ i ].MaxSeriesCount > 1 ? 2 : 1, series.Count );
        // Bubble and scatter series keep their values under yVal, the others under val; the v
        // texts are joined, giving "10,20" for the first series.
        var values = series.Select( s => string.Join( ",", s.Elements().Where( e => e.Name == C + "yVal" || e.Name == C + "val" ).Descendants( C + "v" ).Select( v => v.Value ) ) ).ToArray();
        Assert.Equal( "10,20", values[ 0 ] );
        if( series.Count > 1 )
          Assert.Equal( "20,40", values[ 1 ] );
        // Series indexes must run 0, 1 in order, with no gap or repeat between the two series.
        Assert.Equal( Enumerable.Range( 0, series.Count ).Select( n => n.ToString() ), series.Select( s => ( string )s.Element( C + "idx" ).Attribute( "val" ) ) );
      }
    }

    [Fact]
    public void BubbleSeries_ValuesAndAColouredPointMarker_KeepTheSchemaForm()
    {
      var path = TestHelpers.TempFile();
      var document = Document.Create( path );
      var chart = document.AddChart<BubbleChart>();
      var series = ( BubbleSeries )MakeSeries( chart, "first", 1 );
      // XValues replaces the two bound X values, so the point count written stays 2.
      series.XValues = new[] { 5.0, 6.0 };
      series.DataPoints[ 0 ].Color = Xceed.Drawing.Color.Parse( 255, 0, 0 );
      series.DataPoints[ 0 ].Marker = new Marker();
      chart.AddSeries( series );
      document.InsertChart( chart );
      document.Save();

      // The point count is a plain val attribute, and the point holds one marker, before spPr.
      var ser = TestHelpers.Part( path, "word/charts/chart1.xml" ).Root.Descendants( C + "ser" ).Single();
      Assert.Equal( "2", ( string )ser.Element( C + "xVal" ).Descendants( C + "ptCount" ).Single().Attribute( "val" ) );
      Assert.Equal( new[] { "idx", "marker", "spPr" }, ser.Element( C + "dPt" ).Elements().Select( e => e.Name.LocalName ) );
    }

    [Fact]
    public void ChartTitleLegendAndGridLines_AreWrittenInTheChartPart()
    {
      var path = TestHelpers.TempFile();
      var document = Document.Create( path );
      var chart = document.AddChart<ScatterChart>();
      chart.AddSeries( MakeSeries( chart, "first", 1 ) );
      chart.Title = new ChartTitle();
      // The title text is written as drawing runs, so the check below joins every a:t element
      // inside c:title.
      chart.Title.Title.Text = "Growth";
      chart.ShowLegend = true;
      chart.Legend.Position = ChartLegendPosition.Bottom;
      chart.ValuesAxis[ 0 ].MajorGridLines.SetSolidLine( Xceed.Drawing.Color.Parse( 255, 0, 0 ) );
      document.InsertChart( chart );
      document.Save();

      var chartXml = TestHelpers.Part( path, "word/charts/chart1.xml" ).Root.Element( C + "chart" );
      XNamespace a = "http://schemas.openxmlformats.org/drawingml/2006/main";
      // The expected order also holds autoTitleDeleted and plotVisOnly, which the test never sets.
      Assert.Equal( new[] { "title", "autoTitleDeleted", "plotArea", "legend", "plotVisOnly" }, chartXml.Elements().Select( e => e.Name.LocalName ) );
      Assert.Equal( "Growth", string.Concat( chartXml.Element( C + "title" ).Descendants( a + "t" ).Select( t => t.Value ) ) );
      // The bottom legend position is written as "b", and the red solid gridline as the colour
      // FF0000.
      Assert.Equal( "b", ( string )chartXml.Element( C + "legend" ).Element( C + "legendPos" ).Attribute( "val" ) );
      Assert.Equal( "FF0000", ( string )chartXml.Descendants( C + "valAx" ).First().Element( C + "majorGridlines" ).Descendants( a + "srgbClr" ).Single().Attribute( "val" ) );
    }

    [Fact]
    public void RadarChart_WritesItsStyleBeforeVaryColors()
    {
      var path = TestHelpers.TempFile();
      var document = Document.Create( path );
      var chart = document.AddChart<RadarChart>();
      chart.AddSeries( MakeSeries( chart, "first", 1 ) );
      document.InsertChart( chart );
      document.Save();

      var radarChart = TestHelpers.Part( path, "word/charts/chart1.xml" ).Root.Descendants( C + "radarChart" ).Single();
      // Only the first three children are checked: radarStyle, then varyColors, then the single
      // series.
      Assert.Equal( new[] { "radarStyle", "varyColors", "ser" }, radarChart.Elements().Take( 3 ).Select( e => e.Name.LocalName ) );
    }

    [Fact]
    public void Surface3DSeries_Categories_WriteAStringCacheWithoutFormatCode()
    {
      // The series is built alone, with no document, and its XML is read directly from the object.
      var series = new Surface3DSeries( "first" ) { Categories = new[] { "a", "b" } };

      var strCache = series.Xml.Element( C + "cat" ).Descendants( C + "strCache" ).Single();
      // Two categories give one ptCount and two pt elements, with no formatCode before them.
      Assert.Equal( new[] { "ptCount", "pt", "pt" }, strCache.Elements().Select( e => e.Name.LocalName ) );
    }
  }
}
