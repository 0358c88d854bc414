using System;
using System.IO;
using Xunit;
using Xceed.Drawing;

namespace Xceed.Drawing.Tests
{
  public class DrawingTests
  {
    [Fact]
    public void Color_ArgbRoundTrip_AndEquality()
    {
      // The unchecked cast keeps the bit pattern 0x80FF8000 as a negative int, so alpha 0x80 stays
      // in the high byte and red, green and blue follow.
      var color = Color.Parse( unchecked( ( int )0x80FF8000 ) );
      Assert.Equal( new byte[] { 0x80, 0xFF, 0x80, 0x00 }, new[] { color.A, color.R, color.G, color.B } );
      Assert.Equal( Color.Parse( 255, 140, 0 ), Color.DarkOrange );
      // Opaque black is alpha 255 over zero channels, which reads as a negative int: 0xFF000000.
      Assert.Equal( unchecked( ( int )0xFF000000 ), Color.Black.ToArgb() );
      Assert.True( Color.Transparent != Color.White );
    }

    [Fact]
    public void Font_MeasuresText_WiderForLongerAndLargerText()
    {
      float narrow = Font.GetTextWidth( "iii", "DejaVu Sans", 11 );
      float wide = Font.GetTextWidth( "WWW", "DejaVu Sans", 11 );
      float large = Font.GetTextWidth( "WWW", "DejaVu Sans", 22 );
      Assert.True( narrow > 0 && wide > narrow, narrow + " < " + wide );
      // Width should scale with the size: 11 to 22 points gives about twice the width, with 10%
      // slack either way.
      Assert.InRange( large / wide, 1.8f, 2.2f );

      // A width of int.MaxValue never forces a wrap, so this is the one-line height.
      float oneLine = Font.GetTextHeight( "word word word word", "DejaVu Sans", 11, int.MaxValue );
      // The limit fits one "word " plus 2 pixels, so each of the four words takes its own line and
      // the height must exceed two lines.
      float wrapped = Font.GetTextHeight( "word word word word", "DejaVu Sans", 11, ( int )Font.GetTextWidth( "word ", "DejaVu Sans", 11 ) + 2 );
      Assert.True( wrapped > oneLine * 2, oneLine + " / " + wrapped );
    }

    [Fact]
    public void Font_GetFontImage_ReturnsTrueTypeFile()
    {
      byte[] image;
      int size;
      bool corrupted;
      using( var font = new Font( "DejaVu Sans", 10, FontStyle.Bold ) )
        Font.GetFontImage( font, out image, out size, out corrupted );

      Assert.False( corrupted );
      Assert.Equal( image.Length, size );
      // sfnt version 1.0 of a TrueType file
      Assert.Equal( new byte[] { 0, 1, 0, 0 }, new[] { image[ 0 ], image[ 1 ], image[ 2 ], image[ 3 ] } );
    }

    [Fact]
    public void Image_FromBitmap_Pixels_Clone_Jpeg()
    {
      var bitmap = new Bitmap( 3, 2 );
      bitmap.SetPixel( 0, 0, Color.Parse( 255, 0, 0 ) );
      bitmap.SetPixel( 2, 1, Color.White );
      var image = Image.FromBitmap( bitmap );

      Assert.Equal( 3, image.Width );
      Assert.Equal( 2, image.Height );
      var rows = image.GetRgbRows();
      // 3 x 2 pixels at 3 bytes each make 18 bytes, row after row, so pixel (2, 1) is the last
      // three bytes.
      Assert.Equal( 18, rows.Length );
      Assert.Equal( new byte[] { 255, 0, 0 }, new[] { rows[ 0 ], rows[ 1 ], rows[ 2 ] } );
      Assert.Equal( new byte[] { 255, 255, 255 }, new[] { rows[ 15 ], rows[ 16 ], rows[ 17 ] } );
      // One bit per pixel, each 3-pixel row in one byte with the leftmost pixel in the high bit.
      // Red counts as black, so row 0 is 0x00, and white (2, 1) is bit 0x20 of row 1.
      Assert.Equal( new byte[] { 0x00, 0x20 }, image.GetBlackWhiteRows() );

      var clone = Image.Clone( image );
      Assert.Equal( Color.Parse( 255, 0, 0 ), clone.GetPixel( 0, 0 ) );

      var jpeg = Image.CompressJPEG( image, 90 );
      // 0xFF 0xD8 is the JPEG start-of-image marker.
      Assert.Equal( new byte[] { 0xFF, 0xD8 }, new[] { jpeg.GetBuffer()[ 0 ], jpeg.GetBuffer()[ 1 ] } );
      var reloaded = Image.FromStream( new MemoryStream( jpeg.ToArray() ) );
      Assert.Equal( 3, reloaded.Width );
    }
  }
}
