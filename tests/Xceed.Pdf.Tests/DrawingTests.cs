using System;

using Xceed.Drawing;
using Xunit;

namespace Xceed.Pdf.Tests
{
  /// <summary>
  /// Lines, shapes and colours drawn on a page, checked on the page rendered by pdftoppm
  /// (one pixel per point, origin at the top left like the Graphics coordinates).
  /// </summary>
  public class DrawingTests
  {
    private static readonly Color Red = Color.Parse( 255, 0, 0 );
    private static readonly Color Green = Color.Parse( 0, 160, 0 );
    private static readonly Color Blue = Color.Parse( 0, 0, 255 );

    [Fact]
    public void LinesShapesAndColours()
    {
      Document document = PdfTestHelper.NewDocument();
      Graphics g = document.Pages.Add().Graphics;

      // Filled rectangle without outline.
      g.Pen = new Pen( Color.Transparent );
      g.Brush = new SolidBrush( Red );
      g.FillRectangle( 50, 50, 100, 60 );

      // Filled ellipse with a thick blue outline.
      g.Pen = new Pen( Blue, 6 );
      g.Brush = new SolidBrush( Green );
      g.FillEllipse( 200, 50, 120, 80 );

      // A dashed horizontal line and a polyline.
      g.Pen = new Pen( Color.Black, 4 );
      g.DrawLine( 50, 200, 300, 200 );
      g.Pen = new Pen( Blue, 2 ) { DashStyle = DashStyle.Dash };
      g.DrawLines( new PointF[] { new PointF( 50, 250 ), new PointF( 150, 300 ), new PointF( 250, 250 ) } );

      // Pie, chord, arc, polygon and a rounded rectangle.
      g.Pen = new Pen( Color.Transparent );
      g.Brush = new SolidBrush( Blue );
      g.FillPie( 350, 50, 100, 100, 0, 90 );
      g.Brush = new SolidBrush( Red );
      g.FillPolygon( new PointF[] { new PointF( 50, 400 ), new PointF( 150, 400 ), new PointF( 100, 330 ) } );
      g.Brush = new SolidBrush( Green );
      g.FillRoundRect( 200, 330, 120, 70, 30, 30 );

      // Half transparent red over white.
      g.Opacity( 0.5f );
      g.Brush = new SolidBrush( Red );
      g.FillRectangle( 400, 330, 80, 60 );
      g.Opacity( 1.0f );

      // Rotated square: 45 degrees around its centre reaches the corners' diagonal.
      g.SaveState();
      g.RotateAxes( 125, 525, 45 );
      g.Brush = new SolidBrush( Blue );
      g.FillRectangle( 100, 500, 50, 50 );
      g.RestoreState();

      // A clip keeps only the left half of a rectangle.
      g.SaveClip( 300, 500, 50, 50 );
      g.Brush = new SolidBrush( Red );
      g.FillRectangle( 300, 500, 100, 50 );
      g.RestoreClip();

      string file = PdfTestHelper.TempFile( "drawing.pdf" );

      document.Generate( file );
      PdfTestHelper.Check( file );

      PdfTestHelper.Pixels page = PdfTestHelper.Render( file, 1 );

      Assert.Equal( 612, page.Width );
      Assert.True( page.Is( 100, 80, 255, 0, 0 ) );          // rectangle
      Assert.True( page.Is( 20, 20, 255, 255, 255 ) );       // background
      Assert.True( page.Is( 260, 90, 0, 160, 0 ) );          // ellipse inside
      Assert.True( page.Is( 260, 52, 0, 0, 255, 60 ) );      // ellipse outline (top)
      Assert.True( page.Is( 205, 55, 255, 255, 255 ) );      // outside the ellipse, inside its box
      Assert.True( page.Is( 150, 200, 0, 0, 0, 60 ) );       // line
      Assert.True( page.Is( 420, 120, 0, 0, 255 ) );         // pie: lower right quarter (clockwise from 0)
      Assert.True( page.Is( 380, 80, 255, 255, 255 ) );      // pie: upper left quarter is empty
      Assert.True( page.Is( 100, 390, 255, 0, 0 ) );         // triangle
      Assert.True( page.Is( 260, 365, 0, 160, 0 ) );         // rounded rectangle
      Assert.True( page.Is( 202, 332, 255, 255, 255 ) );     // its cut corner
      Assert.True( page.Is( 440, 360, 255, 128, 128, 30 ) ); // half transparent red
      Assert.True( page.Is( 125, 490, 0, 0, 255 ) );         // rotated square reaches above its box
      Assert.True( page.Is( 325, 525, 255, 0, 0 ) );         // clipped rectangle, inside the clip
      Assert.True( page.Is( 375, 525, 255, 255, 255 ) );     // outside the clip
    }

    [Fact]
    public void AMetafileSolidBrushKeepsItsColour()
    {
      // A CREATEBRUSHINDIRECT record's log brush: solid style, red COLORREF, hatch.
      Utils.WMF.InputStream stream = new Utils.WMF.InputStream();
      stream.Buffer = new byte[] { 0, 0, 255, 0, 0, 0, 0, 0 };

      Utils.WMF.Brush brush = new Utils.WMF.Brush();
      brush.Load( stream );

      Assert.Equal( Red, brush.Color );
      Assert.Null( brush.Bitmap );
    }
  }
}
