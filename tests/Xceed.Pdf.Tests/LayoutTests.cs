using System;
using System.Text.RegularExpressions;

using Xceed.Drawing;
using Xceed.Pdf.Layout;
using Xceed.Pdf.Layout.Text;
using Xunit;

namespace Xceed.Pdf.Tests
{
  /// <summary>
  /// The layout elements measured and drawn on a page: styled and rich text with
  /// hyperlinks, a table, a grid with spans, lists, a shape and a bordered group.
  /// </summary>
  public class LayoutTests
  {
    private static readonly Xceed.Drawing.Font Body = new Xceed.Drawing.Font( "DejaVu Sans", 11 );

    private static Style BodyStyle()
    {
      return new Style( Body, new SolidBrush( Color.Black ), null );
    }

    /// <summary>
    /// The width is fixed so measuring keeps the given width instead of fitting the content.
    /// Measure must run before Draw, which uses the measured sizes.
    /// </summary>
    private static void Place( Block block, Graphics g, float left, float top, float width )
    {
      block.Left = left;
      block.Top = top;
      block.Width = width;
      block.WidthIsFixed = true;
      block.Measure( g );
      block.Draw( g );
    }

    [Fact]
    public void StyledAndRichTextWithHyperlinks()
    {
      Document document = PdfTestHelper.NewDocument();
      Graphics g = document.Pages.Add().Graphics;
      Text text = new Text();

      text.AddContent( "Red bold underlined ", new Style( new Xceed.Drawing.Font( "DejaVu Sans", 14, FontStyle.Bold | FontStyle.Underline ), new SolidBrush( Color.Parse( 220, 0, 0 ) ), null ) );
      text.AddContent( "then a plain link", BodyStyle(), new Hyperlink( "http://example.org/plain" ) );
      text.AddContent( "\n", BodyStyle() );
      text.AddRichContent( "<b>Rich bold</b> and <i>italic</i> <u>under</u> <font name=\"DejaVu Sans\" size=\"16\" color=\"#0000FF\">blue</font><br><a href=\"http://example.com/rich\">rich link</a>" );
      text.Alignment = TextAlignment.Left;
      Place( text, g, 50, 50, 400 );

      // The "\n" and the <br> give at least three lines, well above 40 points.
      Assert.True( text.Height > 40 );

      string file = PdfTestHelper.TempFile( "richtext.pdf" );

      document.Generate( file );
      PdfTestHelper.Check( file );

      string content = PdfTestHelper.Text( file );

      Assert.Contains( "Red bold underlined then a plain link", content );
      Assert.Contains( "Rich bold and italic under blue", content );
      Assert.Contains( "rich link", content );

      string raw = PdfTestHelper.Raw( file );

      Assert.Contains( "/URI (http://example.org/plain)", raw );
      Assert.Contains( "/URI (http://example.com/rich)", raw );
      Assert.Contains( "/Subtype /Link", raw );

      // Red text, and a red underline below it.
      PdfTestHelper.Pixels page = PdfTestHelper.Render( file, 1 );
      bool red = false;

      // Searches the area of the first line for red within 40 of (220, 0, 0), since antialiasing
      // softens exact colours.
      for( int x = 50; x < 200 && !red; x++ )
        for( int y = 50; y < 75 && !red; y++ )
          red = page.Is( x, y, 220, 0, 0, 40 );
      Assert.True( red );
    }

    [Fact]
    public void TableGridListShapeAndBorders()
    {
      Document document = PdfTestHelper.NewDocument();
      Graphics g = document.Pages.Add().Graphics;

      // Table: a header row with a background, borders around it.
      Xceed.Pdf.Layout.Table.Table table = new Xceed.Pdf.Layout.Table.Table();

      table.Borders.Left = new Border( 1, Color.Black );
      table.Borders.Right = new Border( 1, Color.Black );
      table.Borders.Top = new Border( 1, Color.Black );
      table.Borders.Bottom = new Border( 1, Color.Black );
      for( int r = 0; r < 3; r++ )
      {
        Xceed.Pdf.Layout.Table.Row row = table.AddRow();

        row.IsTableHeader = ( r == 0 );
        for( int c = 0; c < 3; c++ )
        {
          Xceed.Pdf.Layout.Table.Cell cell = row.AddCell();

          cell.Width = 100;
          cell.WidthIsFixed = true;
          if( r == 0 )
            cell.BackColor = Color.Parse( 200, 200, 255 );
          cell.AddText().AddContent( "T" + r + c, BodyStyle() );
        }
      }
      // Three fixed 100-point cells plus the outer borders fit in 310.
      Place( table, g, 50, 50, 310 );

      // Grid: the first cell spans two columns, the last two rows.
      Xceed.Pdf.Layout.Grid.Grid grid = new Xceed.Pdf.Layout.Grid.Grid();

      for( int c = 0; c < 3; c++ )
      {
        Xceed.Pdf.Layout.Grid.Column column = grid.AddColumn();

        column.Width = 100;
        column.WidthIsFixed = true;
      }
      Xceed.Pdf.Layout.Grid.Row row1 = grid.AddRow();
      Xceed.Pdf.Layout.Grid.Cell wide = row1.AddCell();

      wide.ColSpan = 2;
      wide.AddText().AddContent( "Wide cell", BodyStyle() );
      Xceed.Pdf.Layout.Grid.Cell tall = row1.AddCell();

      // The wide cell covers columns 0 and 1 and the tall one covers column 2 in both rows, so row
      // 2 needs only two cells.
      tall.RowSpan = 2;
      tall.BackColor = Color.Parse( 255, 230, 150 );
      tall.AddText().AddContent( "Tall cell", BodyStyle() );
      Xceed.Pdf.Layout.Grid.Row row2 = grid.AddRow();

      row2.AddCell().AddText().AddContent( "G10", BodyStyle() );
      row2.AddCell().AddText().AddContent( "G11", BodyStyle() );
      Place( grid, g, 50, 200, 300 );

      // Lists: decimal and roman numbering.
      Xceed.Pdf.Layout.List.List numbers = new Xceed.Pdf.Layout.List.List();

      numbers.Bullets.Type = BulletType.Decimal;
      numbers.Bullets.Style = BodyStyle();
      numbers.Bullets.Indent = 30;
      numbers.AddItem().AddText().AddContent( "first item", BodyStyle() );
      numbers.AddItem().AddText().AddContent( "second item", BodyStyle() );
      Place( numbers, g, 50, 330, 300 );

      Xceed.Pdf.Layout.List.List romans = new Xceed.Pdf.Layout.List.List();

      romans.Bullets.Type = BulletType.BigRoman;
      romans.Bullets.Style = BodyStyle();
      romans.Bullets.Indent = 30;
      // Numbering starts at 3, so the items read III and IV.
      romans.StartNumber = 3;
      romans.AddItem().AddText().AddContent( "third", BodyStyle() );
      romans.AddItem().AddText().AddContent( "fourth", BodyStyle() );
      Place( romans, g, 50, 400, 300 );

      // Shape: a filled rectangle, an ellipse and a label.
      Xceed.Pdf.Layout.Shape.Shape shape = new Xceed.Pdf.Layout.Shape.Shape();
      Xceed.Pdf.Layout.Shape.Rectangle rectangle = shape.AddRectangle();

      rectangle.X = 0;
      rectangle.Y = 0;
      rectangle.Width = 80;
      rectangle.Height = 40;
      rectangle.Fill = true;
      rectangle.Style = new Style( null, new SolidBrush( Color.Parse( 0, 160, 0 ) ), new Pen( Color.Black ) );
      // A fixed height gives the shape room for its rectangle.
      shape.Height = 60;
      shape.HeightIsFixed = true;
      Place( shape, g, 400, 330, 100 );

      // Group with a thick border around a text.
      Xceed.Pdf.Layout.Table.Table boxed = new Xceed.Pdf.Layout.Table.Table();
      Xceed.Pdf.Layout.Table.Cell only = boxed.AddRow().AddCell();

      only.Width = 150;
      only.WidthIsFixed = true;
      only.Borders.Left = new Border( 4, Color.Parse( 0, 0, 255 ) );
      only.Borders.Top = new Border( 4, Color.Parse( 0, 0, 255 ) );
      only.Borders.Right = new Border( 4, Color.Parse( 0, 0, 255 ) );
      only.Borders.Bottom = new Border( 4, Color.Parse( 0, 0, 255 ) );
      only.AddText().AddContent( "Boxed", BodyStyle() );
      Place( boxed, g, 50, 500, 160 );

      string file = PdfTestHelper.TempFile( "layout.pdf" );

      document.Generate( file );
      PdfTestHelper.Check( file );

      string content = PdfTestHelper.Text( file );

      Assert.Matches( @"T00\s+T01\s+T02\s*\n\s*T10\s+T11\s+T12\s*\n\s*T20\s+T21\s+T22", content );
      Assert.Matches( @"Wide cell\s+Tall cell\s*\n\s*G10\s+G11", content );
      // Accepts "1", "1." or "1)", whichever form the bullet is printed in.
      Assert.Matches( @"1\)?\.?\s+first item\s*\n\s*2\)?\.?\s+second item", content );
      Assert.Matches( @"III\)?\.?\s+third\s*\n\s*IV\)?\.?\s+fourth", content );
      Assert.Contains( "Boxed", content );

      PdfTestHelper.Pixels page = PdfTestHelper.Render( file, 1 );

      // Checks two rows because the top border may cover y 52 after rounding.
      Assert.True( page.Is( 150, 52, 200, 200, 255, 30 ) || page.Is( 150, 53, 200, 200, 255, 30 ) ); // header background
      // The shape starts at (400, 330) and its rectangle spans 80 x 40, so (440, 350) lies inside
      // the green fill.
      Assert.True( page.Is( 440, 350, 0, 160, 0 ) );                                               // shape rectangle
    }

    [Fact]
    public void AVerticalMergeBesideAnEmptyCellIsMeasured()
    {
      Graphics g = PdfTestHelper.NewDocument().Pages.Add().Graphics;
      Xceed.Pdf.Layout.Table.Table table = new Xceed.Pdf.Layout.Table.Table();
      Xceed.Pdf.Layout.Table.Row top = table.AddRow();
      Xceed.Pdf.Layout.Table.Cell merged = top.AddCell();

      merged.VMerge = "restart";
      merged.AddText().AddContent( "Merged", BodyStyle() );
      top.AddCell();
      Xceed.Pdf.Layout.Table.Row bottom = table.AddRow();

      bottom.AddCell().VMerge = "continue";
      bottom.AddCell().AddText().AddContent( "Below", BodyStyle() );
      Place( table, g, 50, 50, 300 );

      // The merged cell must reach the bottom of the row it spans into; 0.01 allows for rounding.
      Assert.True( merged.Top + merged.Height >= bottom.Cells[ 1 ].Top + bottom.Cells[ 1 ].Height - 0.01 );
    }

    [Fact]
    public void AMergeStartWithNothingBelowInALaterRowLaysOutAsAPlainCell()
    {
      Graphics g = PdfTestHelper.NewDocument().Pages.Add().Graphics;
      Func<bool, Xceed.Pdf.Layout.Table.Table> make = restart =>
      {
        Xceed.Pdf.Layout.Table.Table table = new Xceed.Pdf.Layout.Table.Table();

        for( int r = 0; r < 3; r++ )
        {
          Xceed.Pdf.Layout.Table.Row row = table.AddRow();

          for( int c = 0; c < 2; c++ )
            row.AddCell().AddText().AddContent( r == 0 ? "two\nlines" : "T" + r + c, BodyStyle() );
        }
        // A restart with no continuing cell below must lay out exactly like a plain cell.
        table.Rows[ 1 ].Cells[ 0 ].VMerge = restart ? "restart" : null;
        Place( table, g, 50, 50, 300 );
        return table;
      };
      Xceed.Pdf.Layout.Table.Table plain = make( false ), merged = make( true );

      for( int r = 0; r < 3; r++ )
        for( int c = 0; c < 2; c++ )
        {
          Assert.Equal( plain.Rows[ r ].Cells[ c ].Top, merged.Rows[ r ].Cells[ c ].Top, 2 );
          Assert.Equal( plain.Rows[ r ].Cells[ c ].Height, merged.Rows[ r ].Cells[ c ].Height, 2 );
        }
    }

    [Fact]
    public void AnAbsoluteRightTabBeforeTextWiderThanTheLineEndsItsLayout()
    {
      Document document = PdfTestHelper.NewDocument();
      Graphics g = document.Pages.Add().Graphics;
      Style style = BodyStyle();
      Text text = new Text();

      // A right tab at 100, followed by text wider than the 200-point block.
      style.TabPositions.Add( new TabPosition { Alignment = HorizontalAlignment.Right, Value = 100 } );
      text.AddContent( "a\vline of words much wider than the two hundred points of the block", style );

      // The layout runs aside, so a search for a tab stop that never ends fails the test.
      System.Threading.Tasks.Task layout = System.Threading.Tasks.Task.Run( () => Place( text, g, 50, 50, 200 ) );

      // Thirty seconds bounds the layout, so a loop that never ends fails instead of hanging the
      // run.
      Assert.True( layout.Wait( TimeSpan.FromSeconds( 30 ) ) );

      string file = PdfTestHelper.TempFile( "tab.pdf" );

      document.Generate( file );
      PdfTestHelper.Check( file );
      Assert.Contains( "two hundred points", PdfTestHelper.Text( file ) );
    }
  }
}
