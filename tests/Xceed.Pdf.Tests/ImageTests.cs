using System;
using System.Text.RegularExpressions;

using Xceed.Drawing;
using Xceed.Pdf.Utils;
using Xunit;

namespace Xceed.Pdf.Tests
{
  /// <summary>
  /// Images through each compressor (JPEG, Flate RGB, grey and black-and-white), a
  /// transparent colour, the image cache, and templates placed twice.
  /// </summary>
  public class ImageTests
  {
    /// <summary>
    /// Left half red, right half white.
    /// </summary>
    private static Xceed.Drawing.Image HalfRed()
    {
      Xceed.Drawing.Bitmap bitmap = new Xceed.Drawing.Bitmap( 40, 20 );

      for( int y = 0; y < 20; y++ )
        for( int x = 0; x < 40; x++ )
          bitmap.SetPixel( x, y, x < 20 ? Color.Parse( 255, 0, 0 ) : Color.White );
      return Xceed.Drawing.Image.FromBitmap( bitmap );
    }

    [Fact]
    public void ImagesThroughEachCompressor()
    {
      // A JPEG file made with System.Drawing, read back through Xceed.Drawing.
      string jpegFile = PdfTestHelper.TempFile( "photo.jpg" );

      using( System.Drawing.Bitmap photo = new System.Drawing.Bitmap( 64, 32 ) )
      {
        using( System.Drawing.Graphics pg = System.Drawing.Graphics.FromImage( photo ) )
          pg.Clear( System.Drawing.Color.FromArgb( 0, 128, 255 ) );
        photo.Save( jpegFile, System.Drawing.Imaging.ImageFormat.Jpeg );
      }

      Document document = PdfTestHelper.NewDocument();
      Graphics g = document.Pages.Add().Graphics;
      Xceed.Drawing.Image halfRed = HalfRed();

      g.DrawImage( Xceed.Drawing.Image.FromFile( jpegFile ), 50, 50, 128, 64 );
      g.DrawImage( halfRed, new FlateRGBImageCompressor(), 50, 150, 80, 40 );
      g.DrawImage( halfRed, new FlateRGBImageCompressor(), 200, 150, 80, 40 );   // cached: same object
      g.DrawImage( halfRed, new FlateGreyImageCompressor(), 50, 250, 80, 40 );
      g.DrawImage( halfRed, new FlateBWImageCompressor(), 50, 350, 80, 40 );

      // White shown transparent over a blue background.
      g.Pen = new Pen( Color.Transparent );
      g.Brush = new SolidBrush( Color.Parse( 0, 0, 255 ) );
      g.FillRectangle( 300, 250, 100, 60 );
      g.DrawImage( halfRed, new FlateRGBImageCompressor(), 300, 250, 80, 40, Color.White );

      string file = PdfTestHelper.TempFile( "images.pdf" );

      document.Generate( file );
      PdfTestHelper.Check( file );

      // page num type width height color comp bpc enc interp object ID ...
      string list = PdfTestHelper.Tool( "pdfimages", "-list \"" + file + "\"" );

      Assert.Matches( @"image\s+64\s+32\s+rgb\s+3\s+8\s+jpeg", list );
      Assert.Matches( @"image\s+40\s+20\s+rgb\s+3\s+8\s+image", list );
      Assert.Matches( @"image\s+40\s+20\s+gray\s+1\s+8\s+image", list );
      Assert.Matches( @"image\s+40\s+20\s+gray\s+1\s+1\s+image", list );

      MatchCollection rgb = Regex.Matches( list, @"40\s+20\s+rgb\s+3\s+8\s+image\s+\S+\s+(\d+)" );

      Assert.Equal( 3, rgb.Count );
      Assert.Equal( rgb[ 0 ].Groups[ 1 ].Value, rgb[ 1 ].Groups[ 1 ].Value );

      PdfTestHelper.Pixels page = PdfTestHelper.Render( file, 1 );

      Assert.True( page.Is( 110, 80, 0, 128, 255, 40 ) );    // JPEG colour
      Assert.True( page.Is( 60, 170, 255, 0, 0 ) );          // RGB: red half
      Assert.True( page.Is( 120, 170, 255, 255, 255 ) );     // RGB: white half
      Assert.True( page.Is( 60, 270, 76, 76, 76, 30 ) );     // grey: red becomes dark grey
      Assert.True( page.Is( 60, 370, 0, 0, 0 ) );            // black and white: red under the level
      Assert.True( page.Is( 120, 370, 255, 255, 255 ) );
      Assert.True( page.Is( 310, 270, 255, 0, 0 ) );         // masked image: red stays
      Assert.True( page.Is( 370, 270, 0, 0, 255 ) );         // white is not painted
    }

    [Fact]
    public void TemplateDrawnTwice()
    {
      Document document = PdfTestHelper.NewDocument();
      Template stamp = new Template( document, 200, 50 );
      Graphics t = stamp.Graphics;

      t.Pen = new Pen( Color.Transparent );
      t.Brush = new SolidBrush( Color.Parse( 0, 160, 0 ) );
      t.FillRectangle( 0, 0, 200, 20 );
      t.Font = new Xceed.Drawing.Font( "DejaVu Sans", 12 );
      t.Brush = new SolidBrush( Color.Black );
      t.DrawString( 0, 25, "Template stamp" );

      Graphics g = document.Pages.Add().Graphics;

      g.DrawTemplate( stamp, 50, 100 );
      g.DrawTemplate( stamp, 300, 400 );

      Graphics g2 = document.Pages.Add().Graphics;

      g2.DrawTemplate( stamp, 10, 10 );

      string file = PdfTestHelper.TempFile( "template.pdf" );

      document.Generate( file );
      PdfTestHelper.Check( file );

      string text = PdfTestHelper.Text( file );

      Assert.Equal( 3, Regex.Matches( text, "Template stamp" ).Count );

      PdfTestHelper.Pixels page = PdfTestHelper.Render( file, 1 );

      Assert.True( page.Is( 150, 110, 0, 160, 0 ) );
      Assert.True( page.Is( 400, 410, 0, 160, 0 ) );
      Assert.True( page.Is( 150, 90, 255, 255, 255 ) );
    }
  }
}
