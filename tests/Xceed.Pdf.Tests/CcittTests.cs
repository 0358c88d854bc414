using System;
using System.IO;
using System.Text;

using Xunit;

namespace Xceed.Pdf.Tests
{
  /// <summary>
  /// The CCITT Group 4 engine (internal; no compressor of the library calls it): its output,
  /// put in a hand-made PDF image with the CCITTFaxDecode filter, is decoded by poppler into the
  /// same bits.
  /// </summary>
  public class CcittTests
  {
    [Fact]
    public void Group4CodesDecodeToTheSameBitmap()
    {
      const int width = 200;
      const int height = 40;
      int rowLength = ( width + 7 ) / 8;
      byte[] bits = new byte[ rowLength * height ];

      // Rows 10-29: a black run of 130 pixels (makeup and terminating codes); rows 30-39: stripes
      // shifting by one pixel a row (vertical modes).
      for( int y = 0; y < height; y++ )
        for( int x = 0; x < width; x++ )
        {
          bool black = ( y >= 10 && y < 30 && x >= 20 && x < 150 ) ||
                       ( y >= 30 && ( ( x + y ) / 3 ) % 2 == 0 );
          if( black )
            bits[ y * rowLength + x / 8 ] |= ( byte )( 0x80 >> ( x % 8 ) );
        }

      Xceed.Pdf.Utils.Compression.CCITT.OutputStream encoded = new Xceed.Pdf.Utils.Compression.CCITT.Engine().Deflate( bits, width, height );
      byte[] data = new byte[ encoded.Size ];

      Array.Copy( encoded.Buffer, data, data.Length );

      string file = PdfTestHelper.TempFile( "ccitt.pdf" );

      File.WriteAllBytes( file, ImagePdf( width, height, data ) );
      PdfTestHelper.Check( file );

      // pdfimages writes the decoded image as a PBM (P4: rows padded to bytes, 1 = black).
      string prefix = PdfTestHelper.TempFile( "ccitt" );

      PdfTestHelper.Tool( "pdfimages", "\"" + file + "\" \"" + prefix + "\"" );

      byte[] pbm = File.ReadAllBytes( prefix + "-000.pbm" );
      string header = "P4\n" + width + " " + height + "\n";

      Assert.Equal( header, System.Text.Encoding.ASCII.GetString( pbm, 0, header.Length ) );
      for( int i = 0; i < bits.Length; i++ )
        Assert.True( bits[ i ] == pbm[ header.Length + i ], "row " + ( i / rowLength ) + ", byte " + ( i % rowLength ) );
    }

    [Fact]
    public void Group4CodesKeepAChangeInARowsLastPartialByte()
    {
      // Rows of 20 pixels, black at pixels 17 and 18: both changes lie in the byte holding pixels 16-19.
      byte[] bits = { 0, 0, 0x60, 0, 0, 0x60 };
      Xceed.Pdf.Utils.Compression.CCITT.OutputStream encoded = new Xceed.Pdf.Utils.Compression.CCITT.Engine().Deflate( bits, 20, 2 );
      byte[] data = new byte[ encoded.Size ];

      Array.Copy( encoded.Buffer, data, data.Length );

      string file = PdfTestHelper.TempFile( "ccitt.pdf" );
      string prefix = PdfTestHelper.TempFile( "ccitt" );

      File.WriteAllBytes( file, ImagePdf( 20, 2, data ) );
      PdfTestHelper.Tool( "pdfimages", "\"" + file + "\" \"" + prefix + "\"" );

      byte[] pbm = File.ReadAllBytes( prefix + "-000.pbm" );

      // The 4 bits after pixel 19 pad the row; the decoder may fill them.
      for( int i = 0; i < bits.Length; i++ )
        Assert.Equal( bits[ i ], pbm[ pbm.Length - bits.Length + i ] & ( i % 3 == 2 ? 0xF0 : 0xFF ) );
    }

    /// <summary>
    /// A one-page PDF (page of the image's size) drawing the encoded image at 1 point per pixel.
    /// </summary>
    private static byte[] ImagePdf( int width, int height, byte[] data )
    {
      MemoryStream output = new MemoryStream();
      long[] offsets = new long[ 6 ];
      string content = width + " 0 0 " + height + " 0 0 cm /Im1 Do";
      string[] objects =
      {
        "<< /Type /Catalog /Pages 2 0 R >>",
        "<< /Type /Pages /Kids [ 3 0 R ] /Count 1 >>",
        "<< /Type /Page /Parent 2 0 R /MediaBox [ 0 0 " + width + " " + height + " ] /Resources << /XObject << /Im1 4 0 R >> >> /Contents 5 0 R >>",
        null,
        "<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream"
      };

      Write( output, "%PDF-1.4\n" );
      for( int i = 0; i < 5; i++ )
      {
        offsets[ i + 1 ] = output.Position;
        Write( output, ( i + 1 ) + " 0 obj\n" );
        if( objects[ i ] != null )
          Write( output, objects[ i ] );
        else
        {
          Write( output, "<< /Type /XObject /Subtype /Image /Width " + width + " /Height " + height +
            " /ColorSpace /DeviceGray /BitsPerComponent 1 /Filter /CCITTFaxDecode /DecodeParms << /K -1 /Columns " +
            width + " /Rows " + height + " /BlackIs1 false >> /Length " + data.Length + " >>\nstream\n" );
          output.Write( data, 0, data.Length );
          Write( output, "\nendstream" );
        }
        Write( output, "\nendobj\n" );
      }

      long xref = output.Position;

      Write( output, "xref\n0 6\n0000000000 65535 f \n" );
      for( int i = 1; i < 6; i++ )
        Write( output, offsets[ i ].ToString( "0000000000" ) + " 00000 n \n" );
      Write( output, "trailer\n<< /Size 6 /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF" );
      return output.ToArray();
    }

    private static void Write( MemoryStream output, string text )
    {
      byte[] bytes = System.Text.Encoding.ASCII.GetBytes( text );

      output.Write( bytes, 0, bytes.Length );
    }
  }
}
