using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

using Xceed.Drawing;
using Xunit;

namespace Xceed.Pdf.Tests
{
  /// <summary>
  /// Text in a standard font (not embedded) and in embedded TrueType fonts (DejaVu, Debian
  /// fonts-dejavu-core), with characters beyond ASCII; widths as measured by the Graphics.
  /// </summary>
  public class TextTests
  {
    [Fact]
    public void StandardAndEmbeddedTrueTypeFonts()
    {
      Document document = PdfTestHelper.NewDocument();

      document.Options = DocumentOption.AddUnicodeMap;

      Graphics g = document.Pages.Add().Graphics;
      Xceed.Drawing.Font dejaVu = new Xceed.Drawing.Font( "DejaVu Sans", 20 );

      g.Font = new Xceed.Drawing.Font( "Arial", 14 );
      g.DrawString( 50, 50, "Standard Arial" );
      g.Font = dejaVu;
      g.DrawString( 50, 100, "Embedded DejaVu: café 10 € Ωμέγα" );
      g.Font = new Xceed.Drawing.Font( "DejaVu Sans", 14, FontStyle.Bold );
      g.Brush = new SolidBrush( Color.Parse( 0, 0, 200 ) );
      g.DrawString( 50, 150, "Bold blue" );

      // Arial: here a file the TrueType reader refuses, written unembedded; its style and widths are kept.
      g.Font = new Xceed.Drawing.Font( "Arial", 14, FontStyle.Bold | FontStyle.Italic );
      g.DrawString( 50, 250, "Styled Arial" );
      Assert.True( g.StringWidth( "iiii" ) < g.StringWidth( "mmmm" ) / 2 );

      g.Font = dejaVu;
      g.Brush = new SolidBrush( Color.Black );
      float width = g.StringWidth( "Measured" );
      g.DrawString( 50, 200, "Measured" );

      string file = PdfTestHelper.TempFile( "text.pdf" );

      document.Generate( file );
      PdfTestHelper.Check( file );

      string text = PdfTestHelper.Text( file );

      Assert.Contains( "Standard Arial", text );
      Assert.Contains( "Embedded DejaVu: café 10 € Ωμέγα", text );
      Assert.Contains( "Bold blue", text );

      string fonts = PdfTestHelper.Tool( "pdffonts", "\"" + file + "\"" );

      Assert.Matches( @"\n\S+\s+TrueType\s+\S+\s+no\s+no\s+yes", fonts );
      Assert.Matches( @"DejaVuSans\s+TrueType\s+\S+\s+yes\s+no\s+yes", fonts );
      Assert.Matches( @"DejaVuSans-Bold\s+TrueType\s+\S+\s+yes\s+no\s+yes", fonts );
      Assert.Matches( @"[,-]BoldItalic\s+TrueType", fonts );

      // The word's box found by pdftotext has the width Graphics measured.
      string boxes = PdfTestHelper.Tool( "pdftotext", "-bbox \"" + file + "\" -" );
      Match word = Regex.Match( boxes, "<word xMin=\"([0-9.]+)\" yMin=\"([0-9.]+)\" xMax=\"([0-9.]+)\" yMax=\"[0-9.]+\">Measured</word>" );

      Assert.True( word.Success, boxes );
      float xMin = float.Parse( word.Groups[ 1 ].Value, CultureInfo.InvariantCulture );
      float xMax = float.Parse( word.Groups[ 3 ].Value, CultureInfo.InvariantCulture );

      Assert.Equal( 50.0f, xMin, 1 );
      Assert.Equal( width, xMax - xMin, 0 );
    }

    [Fact]
    public void SubsetKeepsTheComponentsOfNestedCompositeGlyphs()
    {
      PdfTestHelper.Pixels[] pages = new PdfTestHelper.Pixels[ 2 ];

      // DejaVu Sans Bold's s with caron is made of an s and a caron that is itself a composite glyph.
      for( int i = 0; i < 2; i++ )
      {
        Document document = PdfTestHelper.NewDocument();

        document.Options = ( i == 0 ) ? DocumentOption.SubsetFonts : 0;
        Graphics g = document.Pages.Add().Graphics;

        g.Font = new Xceed.Drawing.Font( "DejaVu Sans", 40, FontStyle.Bold );
        g.DrawString( 20, 20, "\u0161" );

        string file = PdfTestHelper.TempFile( "subset.pdf" );

        document.Generate( file );
        pages[ i ] = PdfTestHelper.Render( file, 1 );
      }
      for( int y = 0; y < 80; y++ )
        for( int x = 0; x < 80; x++ )
        {
          int[] whole = pages[ 1 ].At( x, y );

          Assert.True( pages[ 0 ].Is( x, y, whole[ 0 ], whole[ 1 ], whole[ 2 ], 0 ), "pixel " + x + ", " + y );
        }
    }

    [Fact]
    public void SubsetOfEveryGlyphKeepsTheGlyphData()
    {
      Xceed.Pdf.Utils.TrueType.Font font = new Xceed.Pdf.Utils.TrueType.Font( "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf" );
      uint checksum = font.FindDirectory( Xceed.Pdf.Utils.TrueType.Defs.TagGlyf ).Checksum;

      // Every glyph of the font (6253) is kept, so the subset's glyf table is the font's own.
      for( int id = 0; id < 8192; id++ )
        font.ActiveGlyphs.Add( id, id );
      font.Subset();

      string file = PdfTestHelper.TempFile( "subset.ttf" );
      byte[] image = new byte[ font.ImageSize ];

      Array.Copy( font.Image, image, image.Length );
      File.WriteAllBytes( file, image );
      Assert.Equal( checksum, new Xceed.Pdf.Utils.TrueType.Font( file ).FindDirectory( Xceed.Pdf.Utils.TrueType.Defs.TagGlyf ).Checksum );
    }
  }
}
