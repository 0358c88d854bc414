extern alias GridReporting;

using System;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using Xceed.Editors;
using Xceed.Grid.Reporting;
using Xunit;

namespace Xceed.Grid.Samples.Tests
{
  public class GridReportingTests
  {
    // Main sets a placeholder key first: the licence check refuses it before any window opens.
    [Fact]
    public void MainStopsAtTheLicenceCheck()
    {
      Harness.MainStopsAtTheLicenceCheck( typeof( GridReporting::Xceed.Grid.Samples.MainEntry ) );
    }

    /// <summary>
    /// The products grouped by supplier, then category; each supplier group ends with a summary
    /// row whose "Total:" cell sums the supplier's units in stock.
    /// </summary>
    [Fact]
    public void GridReporting_GroupsTheProductsBySupplierAndCategoryWithSummaries()
    {
      Harness.Unlock();
      DataSet northwind = Harness.Northwind();
      Control demo = GridReporting::Xceed.Grid.Samples.DemoStarter.GetDemoControl( northwind );

      using( Form form = Harness.Show( demo ) )
      {
        GridControl grid = Harness.Find<GridControl>( demo, "gridControl1" );
        Assert.Equal( northwind.Tables[ "Products" ].Rows.Count, grid.DataRows.Count );
        Assert.Equal( 2, grid.GroupTemplates.Count );
        Assert.Equal( northwind.Tables[ "Suppliers" ].Rows.Count, grid.Groups.Count );

        Group supplier = grid.Groups[ 0 ];
        Assert.NotEmpty( supplier.Groups );

        int stock = 0;
        foreach( System.Data.DataRow product in northwind.Tables[ "Products" ].Select( "SupplierID = " + supplier.Key ) )
          stock += ( short )product[ "UnitsInStock" ];

        SummaryCell total = ( SummaryCell )( ( SummaryRow )supplier.FooterRows[ 0 ] ).Cells[ "UnitsInStock" ];
        Assert.Equal( "Total:", total.Title );
        Assert.Equal( stock, Convert.ToInt32( total.Value ) );
      }
    }

    /// <summary>
    /// "Using built-in end-user report form": the dialog lists the stock style sheets and the
    /// ones the sample saved in its style folder; a saved sheet is picked and the report printed
    /// (print dialog, OK) to the CUPS "PDF" queue with that sheet's page header.
    /// </summary>
    [Fact]
    public void GridReporting_PrintsFromTheEndUserReportForm()
    {
      Harness.Unlock();
      DataSet northwind = Harness.Northwind();
      Control demo = GridReporting::Xceed.Grid.Samples.DemoStarter.GetDemoControl( northwind );

      using( Form form = Harness.Show( demo ) )
      {
        string[] printed = Xceed.Tests.PrintQueue.PrintedPdfs();
        GenerateReportForm reportForm = null;

        DialogScript script = new DialogScript(
          () =>
          {
            reportForm = DialogScript.Find<GenerateReportForm>();
            if( reportForm == null )
              return false;

            // "Default", the 8 stock sheets, then the 8 files the sample wrote.
            ListBox list = Harness.FindFirst<ListBox>( reportForm );
            Assert.Equal( 17, list.Items.Count );
            Assert.Equal( "Corporate Confidential", list.Items[ 4 ].ToString() );
            list.SelectedIndex = list.FindStringExact( "CorporateConfidential" );
            Assert.True( list.SelectedIndex > 8 );
            Assert.Equal( "CONFIDENTIAL", reportForm.SelectedStyleSheet.PageHeader.CenterElement.TextFormat );

            DialogScript.ClickButton( reportForm, "Print..." );
            return true;
          },
          DialogScript.Accept( typeof( PrintDialog ) ),
          () =>
          {
            if( DialogScript.Find<Form>( typeof( PrintDialog ) ) != null )
              return false;

            DialogScript.ClickButton( reportForm, "Close" );
            return true;
          } );

        script.Click( Harness.Find<WinButton>( demo, "butGenerateReport" ) );

        string text = DialogScript.PdfText( Xceed.Tests.PrintQueue.WaitForPrintedPdf( printed, "CONFIDENTIAL" ) );
        Assert.Contains( "Page 1 of ", text );
        Assert.Contains( ( string )northwind.Tables[ "Products" ].Rows[ 0 ][ "ProductName" ], text );
        Assert.Contains( "Total:", text );
      }
    }

    /// <summary>
    /// "Directly with the programming API": the report styled in code is previewed on landscape
    /// pages; the previewed document prints with the page header's title, page number and date,
    /// and the summary titles. Closing the preview resets the report styles.
    /// </summary>
    [Fact]
    public void GridReporting_PreviewsTheCodeBuiltLandscapeReport()
    {
      Harness.Unlock();
      DataSet northwind = Harness.Northwind();
      Control demo = GridReporting::Xceed.Grid.Samples.DemoStarter.GetDemoControl( northwind );

      using( Form form = Harness.Show( demo ) )
      {
        GridControl grid = Harness.Find<GridControl>( demo, "gridControl1" );
        string[] printed = Xceed.Tests.PrintQueue.PrintedPdfs();
        int pageCount = 0;

        DialogScript script = new DialogScript(
          () =>
          {
            PrintPreviewDialog preview = DialogScript.Find<PrintPreviewDialog>();
            if( preview == null )
              return false;

            PrintDocument document = preview.Document;
            Assert.True( document.DefaultPageSettings.Landscape );

            PreviewPrintController previewController = new PreviewPrintController();
            document.PrintController = previewController;
            document.Print();
            PreviewPageInfo[] pages = previewController.GetPreviewPageInfo();
            pageCount = pages.Length;
            Assert.True( document.DefaultPageSettings.Bounds.Width > document.DefaultPageSettings.Bounds.Height );

            document.PrintController = new StandardPrintController();
            document.Print();
            DialogScript.Close( preview );
            return true;
          } );

        script.Click( Harness.Find<WinButton>( demo, "butGenerateCodeReport" ) );

        string text = DialogScript.PdfText( Xceed.Tests.PrintQueue.WaitForPrintedPdf( printed, "Product pricing and stock report" ) );
        Assert.True( pageCount > 1 );
        Assert.Equal( pageCount, text.Split( '\f' ).Length - 1 );
        Assert.Contains( "Page : 001", text );
        Assert.Contains( "Page : " + pageCount.ToString( "000" ), text );
        Assert.Contains( "Date : ", text );
        Assert.Contains( "Total:", text );
        Assert.Contains( ( string )northwind.Tables[ "Products" ].Rows[ 0 ][ "ProductName" ], text );

        Assert.False( grid.Columns[ "ProductName" ].ReportStyle.IsBackColorDefined );
      }
    }
  }
}
