using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using Xceed.Reporting.Paper;
using Xceed.Reporting.Paper.Print;
using Xceed.Reporting.Paper.Render;
using Xunit;

namespace Xceed.Grid.Reporting.Tests
{
  // The engine's report, not the grid report API of the parent namespace.
  using Report = Xceed.Reporting.Paper.Report;

  /// <summary>
  /// The page-layout engine (Xceed.Reporting.Paper) driven through its own classes: a report whose
  /// root element is taller than a page is laid out and rendered over several pages.
  /// </summary>
  public class PaperEngineTests
  {
    private sealed class RenderedPage
    {
      public readonly List<RectangleD> LabelBounds = new List<RectangleD>();
      public readonly List<string> Texts = new List<string>();
      public bool Inked;

      /// <summary>
      /// Puts the labels in their order on the page (top to bottom).
      /// </summary>
      public void SortTopDown()
      {
        int[] order = new int[ this.Texts.Count ];
        for( int i = 0; i < order.Length; i++ )
          order[ i ] = i;

        List<RectangleD> bounds = new List<RectangleD>( this.LabelBounds );
        List<string> texts = new List<string>( this.Texts );
        Array.Sort( order, ( a, b ) => bounds[ a ].Y != bounds[ b ].Y ? bounds[ a ].Y.CompareTo( bounds[ b ].Y ) : a.CompareTo( b ) );

        for( int i = 0; i < order.Length; i++ )
        {
          this.LabelBounds[ i ] = bounds[ order[ i ] ];
          this.Texts[ i ] = texts[ order[ i ] ];
        }
      }
    }

    private static bool HasInk( Bitmap bitmap )
    {
      for( int y = 0; y < bitmap.Height; y++ )
      {
        for( int x = 0; x < bitmap.Width; x++ )
        {
          if( bitmap.GetPixel( x, y ).R < 128 )
            return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Renders every page of the report into a bitmap-backed Graphics with the given margin bounds
    /// and returns what each page holds (bounds and text of its labels).
    /// </summary>
    private static List<RenderedPage> RenderPages( Report report, Rectangle marginBounds )
    {
      List<RenderedPage> pages = new List<RenderedPage>();

      using( Bitmap bitmap = new Bitmap( marginBounds.Right + 10, marginBounds.Bottom + 10 ) )
      using( Graphics graphics = Graphics.FromImage( bitmap ) )
      {
        Xceed.Reporting.Paper.Render.Environment environment = new Xceed.Reporting.Paper.Render.Environment();
        environment.Graphics = graphics;
        environment.MeasurementGraphics = graphics;
        environment.MarginBounds = marginBounds;
        environment.PageBounds = new Rectangle( 0, 0, bitmap.Width, bitmap.Height );

        ReportRenderer reportRenderer;
        Assert.True( Engine.SetupRender( environment, report, out reportRenderer ) );

        bool more = true;
        while( more && pages.Count < 50 )
        {
          environment.PageNumber = pages.Count + 1;
          graphics.Clear( Color.White );
          Assert.True( Engine.PrepareRender( environment, reportRenderer ) );

          // What the layout put on this page, read before rendering consumes the page's list.
          RenderedPage page = new RenderedPage();
          CollectLabels( reportRenderer.CurrentPageRenderer.RootElementRenderer, page, new HashSet<object>() );
          page.SortTopDown();
          pages.Add( page );

          Engine.Render( environment, reportRenderer );
          page.Inked = HasInk( bitmap );

          bool inconclusive = false;
          more = Engine.EndRender( environment, reportRenderer, ref inconclusive );
        }

        Engine.CleanupRender( environment, reportRenderer );
      }

      return pages;
    }

    private static void CollectLabels( ILayoutable layoutable, RenderedPage page, HashSet<object> seen )
    {
      if( layoutable == null || !seen.Add( layoutable ) )
        return;

      LabelRenderer labelRenderer = layoutable as LabelRenderer;
      if( labelRenderer != null )
      {
        page.LabelBounds.Add( labelRenderer.Results.Bounds );
        page.Texts.Add( labelRenderer.Text );
      }

      MultiLineLabelRenderer multiLineLabelRenderer = layoutable as MultiLineLabelRenderer;
      if( multiLineLabelRenderer != null )
      {
        page.LabelBounds.Add( multiLineLabelRenderer.Results.Bounds );
        page.Texts.Add( multiLineLabelRenderer.Text );
      }

      GroupAreaResults groupResults = layoutable.Results as GroupAreaResults;
      if( groupResults != null && groupResults.Layoutables != null )
      {
        foreach( ILayoutable child in groupResults.Layoutables )
          CollectLabels( child, page, seen );
      }
    }

    [Fact]
    public void LaysOutAReportOverSeveralPages()
    {
      VerticalGroup root = new VerticalGroup( new SpacingList( 0f ) );
      for( int i = 0; i < 30; i++ )
      {
        Label label = new Label( "Line " + i );
        label.MinHeight = 20;
        label.MaxHeight = 20;
        root.Elements.Add( label );
      }

      Report report = new Report( new Page( root ) );

      // 30 lines of 20 points on pages of 200 points: 10 lines a page.
      List<RenderedPage> pages = RenderPages( report, new Rectangle( 10, 10, 300, 200 ) );

      Assert.Equal( 3, pages.Count );
      Assert.Equal( new[] { "Line 0", "Line 1", "Line 2", "Line 3", "Line 4", "Line 5", "Line 6", "Line 7", "Line 8", "Line 9" }, pages[ 0 ].Texts );
      Assert.Equal( "Line 10", pages[ 1 ].Texts[ 0 ] );
      Assert.Equal( "Line 29", pages[ 2 ].Texts[ pages[ 2 ].Texts.Count - 1 ] );

      Assert.True( pages.TrueForAll( p => p.Inked ) );

      // Each page starts at the top margin and stacks its lines.
      Assert.Equal( 10.0, pages[ 1 ].LabelBounds[ 0 ].Y, 3 );
      Assert.Equal( 30.0, pages[ 1 ].LabelBounds[ 1 ].Y, 3 );
    }
  
    private static Label CreateLine( string text )
    {
      Label label = new Label( text );
      label.MinHeight = 20;
      label.MaxHeight = 20;
      return label;
    }

    /// <summary>
    /// The page's header and footer borders are repeated on every page; the content takes the
    /// room left between them.
    /// </summary>
    [Fact]
    public void RepeatsPageHeaderAndFooterOnEveryPage()
    {
      VerticalGroup root = new VerticalGroup( new SpacingList( 0f ) );
      for( int i = 0; i < 20; i++ )
        root.Elements.Add( CreateLine( "Line " + i ) );

      Page page = new Page( root );
      page.Borders.AddVerticalHeader( CreateLine( "Header" ) );
      page.Borders.AddVerticalFooter( CreateLine( "Footer" ) );

      List<RenderedPage> pages = RenderPages( new Report( page ), new Rectangle( 10, 10, 300, 200 ) );

      // 200 points less a 20-point header and footer leave room for 8 lines.
      Assert.Equal( 3, pages.Count );
      foreach( RenderedPage rendered in pages )
      {
        Assert.Equal( "Header", rendered.Texts[ 0 ] );
        Assert.Equal( 10.0, rendered.LabelBounds[ 0 ].Y, 3 );
        Assert.Equal( "Footer", rendered.Texts[ rendered.Texts.Count - 1 ] );
        Assert.Equal( 190.0, rendered.LabelBounds[ rendered.Texts.Count - 1 ].Y, 3 );
      }

      Assert.Equal( 10, pages[ 0 ].Texts.Count );
      Assert.Equal( "Line 8", pages[ 1 ].Texts[ 1 ] );
      Assert.Equal( 30.0, pages[ 1 ].LabelBounds[ 1 ].Y, 3 );
      Assert.Equal( "Line 19", pages[ 2 ].Texts[ pages[ 2 ].Texts.Count - 2 ] );
    }

    /// <summary>
    /// A layer (a header's fill) lies behind its element: the header's text stays visible on it.
    /// </summary>
    [Fact]
    public void DrawsALayerBehindTheElementItBorders()
    {
      HorizontalGroup header = new HorizontalGroup();
      header.Elements.Add( new Label( "Header" ) );
      header.Borders.AddLayer( new Fill( Color.LightSteelBlue ) );

      List<RenderedPage> pages = RenderPages( new Report( new Page( header ) ), new Rectangle( 10, 10, 300, 200 ) );

      Assert.Equal( "Header", pages[ 0 ].Texts[ 0 ] );
      Assert.True( pages[ 0 ].Inked );
    }

    /// <summary>
    /// A page header band (a group, as a grid report makes it) keeps its height on a page the
    /// content does not fill: the content starts right under it, and the footer stays at the bottom.
    /// </summary>
    [Fact]
    public void KeepsThePageHeaderToItsHeightOnTheLastPage()
    {
      VerticalGroup root = new VerticalGroup( new SpacingList( 0f ) );
      for( int i = 0; i < 12; i++ )
        root.Elements.Add( CreateLine( "Line " + i ) );

      Page page = new Page( root );
      page.Borders.AddVerticalHeader( new HorizontalGroup( new Label( "Header" ) ) );
      page.Borders.AddVerticalFooter( new HorizontalGroup( new Label( "Footer" ) ) );

      List<RenderedPage> pages = RenderPages( new Report( page ), new Rectangle( 10, 10, 300, 200 ) );

      Assert.Equal( 2, pages.Count );
      foreach( RenderedPage rendered in pages )
      {
        Assert.Equal( rendered.LabelBounds[ 0 ].Y + rendered.LabelBounds[ 0 ].Height, rendered.LabelBounds[ 1 ].Y, 3 );
        RectangleD footer = rendered.LabelBounds[ rendered.Texts.Count - 1 ];
        Assert.Equal( 210.0, footer.Y + footer.Height, 3 );
      }
    }

    /// <summary>
    /// A group kept together that does not fit in the rest of the page goes whole to the next one.
    /// </summary>
    [Fact]
    public void MovesAGroupKeptTogetherWholeToTheNextPage()
    {
      VerticalGroup root = new VerticalGroup( new SpacingList( 0f ) );
      for( int i = 0; i < 8; i++ )
        root.Elements.Add( CreateLine( "Line " + i ) );

      VerticalGroup keptTogether = new VerticalGroup( new SpacingList( 0f ) );
      keptTogether.KeepTogether = true;
      for( int i = 0; i < 3; i++ )
        keptTogether.Elements.Add( CreateLine( "Kept " + i ) );
      root.Elements.Add( keptTogether );
      root.Elements.Add( CreateLine( "After" ) );

      List<RenderedPage> pages = RenderPages( new Report( new Page( root ) ), new Rectangle( 10, 10, 300, 200 ) );

      // The 8 lines leave 40 points: not enough for the 60 points of the group.
      Assert.Equal( 2, pages.Count );
      Assert.Equal( 8, pages[ 0 ].Texts.Count );
      Assert.Equal( new[] { "Kept 0", "Kept 1", "Kept 2", "After" }, pages[ 1 ].Texts );
      Assert.Equal( 10.0, pages[ 1 ].LabelBounds[ 0 ].Y, 3 );
    }

    /// <summary>
    /// A PageBreak element ends the page even when there is room left.
    /// </summary>
    [Fact]
    public void BreaksThePageAtAPageBreak()
    {
      VerticalGroup root = new VerticalGroup( new SpacingList( 0f ) );
      for( int i = 0; i < 5; i++ )
        root.Elements.Add( CreateLine( "Line " + i ) );
      root.Elements.Insert( 2, new Xceed.Reporting.Paper.PageBreak() );

      List<RenderedPage> pages = RenderPages( new Report( new Page( root ) ), new Rectangle( 10, 10, 300, 200 ) );

      Assert.Equal( 2, pages.Count );
      Assert.Equal( new[] { "Line 0", "Line 1" }, pages[ 0 ].Texts );
      Assert.Equal( new[] { "Line 2", "Line 3", "Line 4" }, pages[ 1 ].Texts );
      Assert.Equal( 10.0, pages[ 1 ].LabelBounds[ 0 ].Y, 3 );
    }

    /// <summary>
    /// A group whose spacing list holds no value is laid out with the default spacing (4 points
    /// between vertical neighbours).
    /// </summary>
    [Fact]
    public void LaysOutAGroupWithAnEmptySpacingList()
    {
      VerticalGroup root = new VerticalGroup( new SpacingList() );
      for( int i = 0; i < 3; i++ )
        root.Elements.Add( CreateLine( "Line " + i ) );

      List<RenderedPage> pages = null;
      System.Threading.Thread layout = new System.Threading.Thread( () => pages = RenderPages( new Report( new Page( root ) ), new Rectangle( 10, 10, 300, 200 ) ) );
      layout.IsBackground = true;
      layout.Start();

      Assert.True( layout.Join( 30000 ), "the layout does not end" );
      Assert.Single( pages );
      Assert.Equal( new[] { "Line 0", "Line 1", "Line 2" }, pages[ 0 ].Texts );
      Assert.Equal( 34.0, pages[ 0 ].LabelBounds[ 1 ].Y, 3 );
    }

    /// <summary>
    /// An image element with no picture takes no room and draws nothing; the elements around it
    /// are laid out as usual.
    /// </summary>
    [Fact]
    public void LaysOutAnImageElementThatHasNoPicture()
    {
      VerticalGroup root = new VerticalGroup( new SpacingList( 0f ) );
      root.Elements.Add( CreateLine( "Before" ) );
      root.Elements.Add( new Xceed.Reporting.Paper.Image() );
      root.Elements.Add( CreateLine( "After" ) );

      List<RenderedPage> pages = RenderPages( new Report( new Page( root ) ), new Rectangle( 10, 10, 300, 200 ) );

      Assert.Single( pages );
      Assert.Equal( new[] { "Before", "After" }, pages[ 0 ].Texts );
      Assert.Equal( 30.0, pages[ 0 ].LabelBounds[ 1 ].Y, 3 );
    }

    /// <summary>
    /// Rows of cells (a horizontal group per row, with a wrapping multi-line cell) share the page
    /// width side by side and go whole to the next page when they no longer fit.
    /// </summary>
    [Fact]
    public void KeepsRowsOfCellsWholeAcrossPages()
    {
      VerticalGroup root = new VerticalGroup( new SpacingList( 0f ) );
      for( int r = 0; r < 12; r++ )
      {
        HorizontalGroup row = new HorizontalGroup( new SpacingList( 5f ) );
        Label fixedCell = new Label( "A" + r );
        fixedCell.MinWidth = 50;
        fixedCell.MaxWidth = 50;
        row.Elements.Add( fixedCell );
        row.Elements.Add( new Label( "B" + r ) );
        row.Elements.Add( new MultiLineLabel( "C" + r + " holds a long text that wraps over several lines" ) );
        root.Elements.Add( row );
      }

      List<RenderedPage> pages = RenderPages( new Report( new Page( root ) ), new Rectangle( 10, 10, 300, 200 ) );

      Assert.True( pages.Count > 1 );
      List<string> seen = new List<string>();

      foreach( RenderedPage page in pages )
      {
        for( int i = 0; i < page.Texts.Count; i++ )
        {
          string text = page.Texts[ i ];
          RectangleD bounds = page.LabelBounds[ i ];
          seen.Add( text.Split( ' ' )[ 0 ] );

          // Every cell lies within the page's margins.
          Assert.True( bounds.Y >= 10 && bounds.Bottom <= 210.001, text + " " + bounds );
          Assert.True( bounds.X >= 10 && bounds.Right <= 310.001, text + " " + bounds );
        }

        // The cells of a row are on the same page, side by side at the same height.
        for( int r = 0; r < 12; r++ )
        {
          int a = page.Texts.IndexOf( "A" + r );
          int b = page.Texts.IndexOf( "B" + r );
          int c = page.Texts.FindIndex( t => t.StartsWith( "C" + r + " " ) );

          Assert.True( ( a < 0 ) == ( b < 0 ) && ( b < 0 ) == ( c < 0 ), "row " + r + " split" );

          if( a >= 0 )
          {
            Assert.Equal( page.LabelBounds[ a ].Y, page.LabelBounds[ c ].Y, 3 );
            Assert.Equal( 50.0, page.LabelBounds[ a ].Width, 3 );
            Assert.True( page.LabelBounds[ a ].Right + 5 <= page.LabelBounds[ b ].X + 0.001 );
            Assert.True( page.LabelBounds[ b ].Right + 5 <= page.LabelBounds[ c ].X + 0.001 );
            // The long text is wrapped: its cell is taller than the single-line cells.
            Assert.True( page.LabelBounds[ c ].Height > page.LabelBounds[ a ].Height );
          }
        }
      }

      seen.Sort( StringComparer.Ordinal );
      List<string> expected = new List<string>();
      for( int r = 0; r < 12; r++ )
      {
        expected.Add( "A" + r );
        expected.Add( "B" + r );
        expected.Add( "C" + r );
      }
      expected.Sort( StringComparer.Ordinal );
      Assert.Equal( expected, seen );
    }

    /// <summary>
    /// Text of the repeated label: the repetition reached by the loop of the RepeatElement.
    /// </summary>
    private sealed class RepetitionText : StringExpression
    {
      public RepetitionText( CounterForExpression counter )
      {
        m_counter = counter;
      }

      public override ExpressionSchedule EvaluationSchedule
      {
        get { return ExpressionSchedule.OnSetup; }
      }

      protected override string EvaluateStringCore( ElementRenderer renderer, Xceed.Reporting.Paper.Render.Environment environment )
      {
        return "Row " + m_counter.Current;
      }

      public override Expression Clone()
      {
        return new RepetitionText( m_counter );
      }

      private CounterForExpression m_counter;
    }

    /// <summary>
    /// A RepeatElement makes its repetitions while the page is laid out and goes on with the next
    /// ones on the following pages.
    /// </summary>
    [Fact]
    public void RepeatsAnElementOverSeveralPages()
    {
      CounterForExpression counter = new CounterForExpression( 50 );
      Label row = CreateLine( "row" );
      row.TextExpression = new RepetitionText( counter );

      RepeatElement repeat = new RepeatElement( counter, row );
      repeat.Spacing = new SpacingList( 0f );

      List<RenderedPage> pages = RenderPages( new Report( new Page( new VerticalGroup( new SpacingList( 0f ), repeat ) ) ), new Rectangle( 10, 10, 300, 200 ) );

      Assert.Equal( 5, pages.Count );
      List<string> rows = new List<string>();
      foreach( RenderedPage page in pages )
      {
        Assert.Equal( 10, page.Texts.Count );
        Assert.Equal( 10.0, page.LabelBounds[ 0 ].Y, 3 );
        rows.AddRange( page.Texts );
      }

      Assert.Equal( 50, new HashSet<string>( rows ).Count );
    }

    /// <summary>
    /// A RepeatElement stops at its MaxRepetitions even though its loop could go on: no empty page
    /// follows the last repetition.
    /// </summary>
    [Fact]
    public void StopsRepeatingAnElementAtItsMaxRepetitions()
    {
      CounterForExpression counter = new CounterForExpression( 50 );
      Label row = CreateLine( "row" );
      row.TextExpression = new RepetitionText( counter );

      RepeatElement repeat = new RepeatElement( 15, counter, row );
      repeat.Spacing = new SpacingList( 0f );

      List<RenderedPage> pages = RenderPages( new Report( new Page( new VerticalGroup( new SpacingList( 0f ), repeat ) ) ), new Rectangle( 10, 10, 300, 200 ) );

      Assert.Equal( 2, pages.Count );
      Assert.Equal( 10, pages[ 0 ].Texts.Count );
      Assert.Equal( 5, pages[ 1 ].Texts.Count );
    }

    private static Report CreateLinesReport( int count )
    {
      VerticalGroup root = new VerticalGroup( new SpacingList( 0f ) );
      for( int i = 0; i < count; i++ )
      {
        Label label = new Label( "Line " + i );
        label.MinHeight = 20;
        label.MaxHeight = 20;
        root.Elements.Add( label );
      }

      return new Report( new Page( root ) );
    }

    /// <summary>
    /// The print documents over the engine: print preview builds one page per report page, and
    /// printing sends them to the CUPS PDF printer, whose PDF holds the report's text.
    /// </summary>
    [Fact]
    public void PrintsAndPreviewsAReport()
    {
      ReportPrintDocument preview = new ReportPrintDocument( CreateLinesReport( 120 ), null );
      PreviewPrintController previewController = new PreviewPrintController();
      preview.PrintController = previewController;
      preview.Print();

      // 120 lines of 0.2 inch need three pages of the default paper.
      Assert.Equal( 3, previewController.GetPreviewPageInfo().Length );

      string[] before = Xceed.Tests.PrintQueue.PrintedPdfs();
      ReportPrintDocument document = new ReportPrintDocument( CreateLinesReport( 120 ), null );
      document.Print();

      string pdf = Xceed.Tests.PrintQueue.WaitForPrintedPdf( before, "Line 119" );
      string text = TestHelper.PdfText( pdf );
      Assert.Contains( "Line 0", text );
      Assert.Contains( "Line 119", text );
      Assert.Equal( 3, text.Split( '\f' ).Length - 1 );
    }

    /// <summary>
    /// A page range prints only the pages asked for, laying out the ones before in a scratch page.
    /// </summary>
    [Fact]
    public void PreviewsAPageRange()
    {
      ReportPrintDocument document = new ReportPrintDocument( CreateLinesReport( 120 ), null );
      PreviewPrintController controller = new PreviewPrintController();
      document.PrintController = controller;
      document.PrinterSettings.PrintRange = PrintRange.SomePages;
      document.PrinterSettings.FromPage = 2;
      document.PrinterSettings.ToPage = 2;
      document.Print();

      Assert.Single( controller.GetPreviewPageInfo() );
    }

    /// <summary>
    /// The export documents write the same pages to PDF (read back by pdftotext), HTML and a
    /// multi-page TIFF (read back by ImageMagick).
    /// </summary>
    [Fact]
    public void ExportsAReportToPdfHtmlAndTiff()
    {
      TestHelper.BeginBehindPdfLicenceCheck();

      string pdf = TestHelper.TempFile( "report.pdf" );
      PdfExportPrintDocument pdfDocument = new PdfExportPrintDocument( CreateLinesReport( 120 ), null, pdf );
      pdfDocument.DocumentName = "Lines";
      pdfDocument.Author = "Tests";
      pdfDocument.Print();

      string text = TestHelper.PdfText( pdf );
      Assert.Contains( "Line 0", text );
      Assert.Contains( "Line 119", text );
      Assert.Equal( 3, text.Split( '\f' ).Length - 1 );
      string info = TestHelper.Run( "pdfinfo", "\"" + pdf + "\"" );
      Assert.Contains( "Lines", info );
      Assert.Contains( "Tests", info );

      string html = TestHelper.TempFile( "report.html" );
      new HTML4ExportPrintDocument( CreateLinesReport( 120 ), null, html ).Print();
      string markup = File.ReadAllText( html );
      Assert.Equal( 3, markup.Split( new[] { "class=\"page\"" }, StringSplitOptions.None ).Length - 1 );
      Assert.Contains( ">Line 119</div>", markup );

      string tiff = TestHelper.TempFile( "report.tif" );
      ExportPrintDocument tiffDocument = new ExportPrintDocument( CreateLinesReport( 120 ), null );
      tiffDocument.PrintController = new TiffPrintController( tiff, 1 );
      tiffDocument.Print();
      string frames = TestHelper.Run( "identify", "\"" + tiff + "\"" );
      Assert.Equal( 3, frames.Trim().Split( '\n' ).Length );
    }
  
    /// <summary>
    /// Fills, lines and images reach the exported files: the PDF holds the picture (pdfimages),
    /// the HTML page a coloured block, a ruled line and the picture saved beside it.
    /// </summary>
    [Fact]
    public void ExportsFillsLinesAndImages()
    {
      TestHelper.BeginBehindPdfLicenceCheck();

      Func<Report> createReport = () =>
      {
        VerticalGroup root = new VerticalGroup( new SpacingList( 4f ) );
        root.Elements.Add( new Label( "Title" ) );

        Fill fill = new Fill( Color.Red );
        fill.MinHeight = 10;
        fill.MaxHeight = 10;
        root.Elements.Add( fill );

        Line line = new Line();
        line.MinHeight = 2;
        line.MaxHeight = 2;
        root.Elements.Add( line );

        Bitmap picture = new Bitmap( 20, 10 );
        picture.SetResolution( 96, 96 );
        using( Graphics graphics = Graphics.FromImage( picture ) )
          graphics.Clear( Color.Blue );
        root.Elements.Add( new Xceed.Reporting.Paper.Image( picture ) );

        root.Elements.Add( new Label( "End" ) );
        return new Report( new Page( root ) );
      };

      string pdf = TestHelper.TempFile( "elements.pdf" );
      new PdfExportPrintDocument( createReport(), null, pdf ).Print();
      string images = TestHelper.Run( "pdfimages", "-list \"" + pdf + "\"" );
      Assert.Contains( "image      20    10", images );
      Assert.Contains( "End", TestHelper.PdfText( pdf ) );

      string html = TestHelper.TempFile( "elements.html" );
      new HTML4ExportPrintDocument( createReport(), null, html ).Print();
      string markup = File.ReadAllText( html );
      Assert.Contains( "background-color:#ff0000", markup );
      Assert.Contains( "border-top:1px solid #000000", markup );
      Assert.Contains( "<img src=\"elements_files/image001.png\"", markup );
      Assert.Contains( "width:20px;height:10px;", markup );
      Assert.True( File.Exists( Path.Combine( Path.GetDirectoryName( html ), "elements_files", "image001.png" ) ) );
    }

    [Fact]
    public void KeepsStepRulesInAscendingOrder()
    {
      StepRuleCollection rules = new StepRuleCollection( new StepRule( 10, 20, 5 ) );

      Assert.Equal( 0, rules.Add( 0, 10, 2 ) );
      Assert.Equal( 0, rules[ 0 ].From );
      Assert.Equal( 10, rules[ 1 ].From );
    }

    [Fact]
    public void RestoresARepeatedSequenceFromOnePositionTwice()
    {
      RepeatedSequence sequence = new RepeatedSequence( new System.Collections.ArrayList { "a", "b", "c" }, 1 );
      IPositionedEnumerator enumerator = sequence.GetEnumerator( null );
      enumerator.MoveNext();
      IListPosition position = enumerator.GetCurrentPosition();

      // Each enumerator restored from the saved position starts after "a".
      for( int i = 0; i < 2; i++ )
      {
        IPositionedEnumerator restored = sequence.GetEnumerator( position );
        Assert.True( restored.MoveNext() );
        Assert.Equal( "b", restored.Current );
      }
    }
  }
}
