using System;
using System.Data;
using System.Drawing;
using System.IO;
using Xceed.Grid;
using Xceed.Grid.Exporting;
using Xunit;

namespace Xceed.Grid.Tests
{
  /// <summary>
  /// The Excel export writes an XML Spreadsheet that python's XML parser reads back: the column
  /// headers, then the grid's rows in the order it shows them, numbers typed as numbers.
  /// </summary>
  public class ExportTests
  {
    /// <summary>
    /// Prints the style IDs on the first line, then one line per Row as "Type:text" cells joined by
    /// '|'. Each Cell must hold a Data element, or the script fails on that cell.
    /// </summary>
    private const string Reader =
      "import sys, xml.etree.ElementTree as ET\n" +
      "ns = {'ss': 'urn:schemas-microsoft-com:office:spreadsheet'}\n" +
      "root = ET.parse(sys.argv[1]).getroot()\n" +
      "ids = [s.get('{urn:schemas-microsoft-com:office:spreadsheet}ID') for s in root.findall('ss:Styles/ss:Style', ns)]\n" +
      "print('styles=' + ','.join(ids))\n" +
      "for row in root.findall('ss:Worksheet/ss:Table/ss:Row', ns):\n" +
      "  cells = []\n" +
      "  for cell in row.findall('ss:Cell', ns):\n" +
      "    data = cell.find('ss:Data', ns)\n" +
      "    cells.append(data.get('{urn:schemas-microsoft-com:office:spreadsheet}Type') + ':' + data.text)\n" +
      "  print('|'.join(cells))\n";

    [Fact]
    public void ExportsTheGridToAnXmlSpreadsheet()
    {
      using( GridForm form = new GridForm() )
      {
        GridControl grid = form.Grid;
        grid.DataSource = GridForm.CreateProducts();
        grid.Columns[ "UnitPrice" ].FormatSpecifier = "c";
        grid.SortedColumns.Add( grid.Columns[ "UnitPrice" ], SortDirection.Descending );
        form.DoEvents();

        // A fresh folder per run, so separate runs never share the exported file or the script.
        string folder = Path.Combine( Path.GetTempPath(), "XceedGridTests", Guid.NewGuid().ToString( "N" ) );
        Directory.CreateDirectory( folder );
        string file = Path.Combine( folder, "products.xml" );
        string script = Path.Combine( folder, "read.py" );
        File.WriteAllText( script, Reader );

        ExcelExporter exporter = new ExcelExporter();
        exporter.Export( grid, file );

        // Both paths are quoted so a temp path with spaces stays one argument. The output is
        // trimmed so a trailing newline adds no empty line.
        string[] lines = PrintingTests.Run( "/usr/bin/python3", "\"" + script + "\" \"" + file + "\"" ).Trim().Split( '\n' );
        Assert.Equal( "styles=Default,ch,xs1,xs2", lines[ 0 ] );
        Assert.Equal( "String:ProductID|String:ProductName|String:Category|String:UnitPrice", lines[ 1 ] );
        // 8 lines: the styles line, the header row and the six product rows.
        Assert.Equal( 8, lines.Length );
        // Sorted by UnitPrice descending, so the 30 row comes first. The "c" format does not
        // change the exported cell, which stays a Number with the raw value.
        Assert.Equal( "Number:6|String:Uncle Bob's Organic Dried Pears|String:Produce|Number:30", lines[ 2 ] );
        // lines[7] is the last data row, which has the lowest price, 10.
        Assert.Equal( "Number:3|String:Aniseed Syrup|String:Condiments|Number:10", lines[ 7 ] );

        // The text the grid shows instead of the values; no header row.
        exporter.CellDataFormat = CellDataFormat.DisplayText;
        exporter.IncludeColumnHeaders = false;
        exporter.Export( grid, file );

        lines = PrintingTests.Run( "/usr/bin/python3", "\"" + script + "\" \"" + file + "\"" ).Trim().Split( '\n' );
        // 7 lines: the styles line and six data rows, with no header row.
        Assert.Equal( 7, lines.Length );
        // DataRows keeps source order, so index 2 is the Aniseed Syrup row even though it is
        // exported last. The expected text comes from the grid itself, so the test does not depend
        // on the currency format of the machine's culture.
        Assert.Equal( "String:3|String:Aniseed Syrup|String:Condiments|String:" + grid.DataRows[ 2 ].Cells[ "UnitPrice" ].GetDisplayText(), lines[ 6 ] );
      }
    }

    /// <summary>
    /// A Cell with ss:Index jumps to that 1-based column; without it, the cell takes the column
    /// after the previous one. Each line prints "column=text" for every cell of a Row.
    /// </summary>
    private const string PositionReader =
      "import sys, xml.etree.ElementTree as ET\n" +
      "SS = '{urn:schemas-microsoft-com:office:spreadsheet}'\n" +
      "for row in ET.parse(sys.argv[1]).getroot().iter(SS + 'Row'):\n" +
      "  cells, column = [], 0\n" +
      "  for cell in row.findall(SS + 'Cell'):\n" +
      "    column = int(cell.get(SS + 'Index', column + 1))\n" +
      "    cells.append(str(column) + '=' + cell.find(SS + 'Data').text)\n" +
      "  print('|'.join(cells))\n";

    /// <summary>
    /// Detail grids: Joined puts their columns right of the master's (repeating the master's
    /// values when asked), Independent puts them one column in under their master row with their
    /// own column headers.
    /// </summary>
    [Fact]
    public void ExportsDetailGridsJoinedOrIndependent()
    {
      using( GridForm form = new GridForm( 520, 400 ) )
      {
        GridControl grid = form.Grid;
        DataSet set = new DataSet();
        DataTable categories = set.Tables.Add( "Categories" );
        categories.Columns.Add( "CategoryID", typeof( int ) );
        categories.Columns.Add( "CategoryName", typeof( string ) );
        categories.Rows.Add( 1, "Beverages" );
        categories.Rows.Add( 2, "Produce" );
        DataTable products = set.Tables.Add( "Products" );
        products.Columns.Add( "ProductName", typeof( string ) );
        products.Columns.Add( "CategoryID", typeof( int ) );
        products.Rows.Add( "Chai", 1 );
        products.Rows.Add( "Chang", 1 );
        products.Rows.Add( "Tofu", 2 );
        set.Relations.Add( "CategoriesProducts", categories.Columns[ "CategoryID" ], products.Columns[ "CategoryID" ] );

        grid.SetDataBinding( set, "Categories" );
        DetailGrid detail = new DetailGrid();
        detail.SetDataBinding( set, "Categories.CategoriesProducts" );
        grid.DetailGridTemplates.Add( detail );
        grid.UpdateDetailGrids();
        form.DoEvents();

        string folder = Path.Combine( Path.GetTempPath(), "XceedGridTests", Guid.NewGuid().ToString( "N" ) );
        Directory.CreateDirectory( folder );
        string file = Path.Combine( folder, "categories.xml" );
        string script = Path.Combine( folder, "read.py" );
        File.WriteAllText( script, PositionReader );

        ExcelExporter exporter = new ExcelExporter();
        exporter.RepeatParentData = true;
        exporter.Export( grid, file );

        string[] lines = PrintingTests.Run( "/usr/bin/python3", "\"" + script + "\" \"" + file + "\"" ).Trim().Split( '\n' );
        // Joined with RepeatParentData: each product row repeats its category's two values in
        // columns 1 and 2, with the product's own columns at 3 and 4. The master row is still
        // written on its own line before them.
        Assert.Equal( new string[] {
          "1=CategoryID|2=CategoryName",
          "1=1|2=Beverages",
          "1=1|2=Beverages|3=Chai|4=1",
          "1=1|2=Beverages|3=Chang|4=1",
          "1=2|2=Produce",
          "1=2|2=Produce|3=Tofu|4=2" }, lines );

        exporter.RepeatParentData = false;
        exporter.DetailGridsMode = DetailGridsMode.Independent;
        exporter.Export( grid, file );

        lines = PrintingTests.Run( "/usr/bin/python3", "\"" + script + "\" \"" + file + "\"" ).Trim().Split( '\n' );
        // Independent: each detail grid starts at column 2 and repeats its own header row under
        // every master row.
        Assert.Equal( new string[] {
          "1=CategoryID|2=CategoryName",
          "1=1|2=Beverages",
          "2=ProductName|3=CategoryID",
          "2=Chai|3=1",
          "2=Chang|3=1",
          "1=2|2=Produce",
          "2=ProductName|3=CategoryID",
          "2=Tofu|3=2" }, lines );
      }
    }

    /// <summary>
    /// A style added after a removal takes an ID no remaining style holds, so each ID still finds
    /// its own style.
    /// </summary>
    [Fact]
    public void CustomStylesKeepDistinctIdsAfterARemoval()
    {
      using( Font font = new Font( "DejaVu Sans", 9f ) )
      {
        ExcelExporter exporter = new ExcelExporter();
        ExcelStyle red = new ExcelStyle( Color.Red, Color.Black, font, ContentAlignment.MiddleLeft );
        ExcelStyle green = new ExcelStyle( Color.Green, Color.Black, font, ContentAlignment.MiddleLeft );
        ExcelStyle blue = new ExcelStyle( Color.Blue, Color.Black, font, ContentAlignment.MiddleLeft );
        ExcelStyle yellow = new ExcelStyle( Color.Yellow, Color.Black, font, ContentAlignment.MiddleLeft );

        exporter.CustomStyles.Add( red );
        exporter.CustomStyles.Add( green );
        string blueID = exporter.CustomStyles.Add( blue );
        // Removing red leaves two styles. An ID taken from that count could then repeat the one
        // blue already holds, which the asserts below would catch.
        exporter.CustomStyles.Remove( red.ID );

        string yellowID = exporter.CustomStyles.Add( yellow );
        Assert.NotEqual( blueID, yellowID );
        Assert.Same( blue, exporter.CustomStyles[ blueID ] );
        Assert.Same( yellow, exporter.CustomStyles[ yellowID ] );
      }
    }
  }
}
