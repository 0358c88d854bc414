/*
 * Pins output rules through the public API and internal helpers: how real numbers are formatted,
 * raw writes that bypass the stream's format, escaping in literal strings, and spreading many
 * non-ASCII characters of one font over extra encodings. Each PDF case generates a file, runs qpdf
 * --check on it, and reads it back with pdftotext, qpdf --json or the raw bytes.
 */
using System;
using System.Text;

using Xceed.Drawing;
using Xceed.Pdf.Utils.Misc;
using Xunit;

namespace Xceed.Pdf.Tests
{
  /// <summary>
  /// Rules the jobs rest on: PDF numbers and strings written right, fonts needing more than one
  /// encoding for their characters.
  /// </summary>
  public class RulesTests
  {
    [Fact]
    public void NumbersAreWrittenAsPdfReals()
    {
      // Whole values drop their decimals. Other values keep exactly the requested 3 digits, with a
      // leading zero and the sign, so 0.05 gives "0.050".
      Assert.Equal( "12", Converter.ToString( 12.0f, 3 ) );
      Assert.Equal( "1.500", Converter.ToString( 1.5f, 3 ) );
      Assert.Equal( "0.050", Converter.ToString( 0.05f, 3 ) );
      Assert.Equal( "-0.050", Converter.ToString( -0.05f, 3 ) );
      Assert.Equal( "-2.250", Converter.ToString( -2.25f, 3 ) );
    }

    [Fact]
    public void UncheckedBytesAreNotEncodedAgain()
    {
      Utils.OutputStream stream = new Utils.OutputStream();

      stream.Format = Utils.StreamFormat.Hex;
      // The expected buffer "41\)" is the four bytes exactly as passed, so neither the Hex nor the
      // Escape format alters unchecked bytes.
      stream.WriteUnchecked( new byte[] { ( byte )'4', ( byte )'1' } );
      stream.Format = Utils.StreamFormat.Escape;
      stream.WriteUnchecked( new byte[] { ( byte )'\\', ( byte )')' }, 2 );

      Assert.Equal( "41\\)", System.Text.Encoding.ASCII.GetString( stream.Buffer, 0, stream.Size ) );
    }

    [Fact]
    public void TextDelimitersAreEscaped()
    {
      Document document = PdfTestHelper.NewDocument();
      Graphics g = document.Pages.Add().Graphics;

      g.Font = new Xceed.Drawing.Font( "DejaVu Sans", 12 );
      // The text holds both parentheses and a backslash. For pdftotext to return the same
      // characters, each delimiter has to survive inside the literal string.
      g.DrawString( 50, 50, "f(x) = (a \\ b)" );

      string file = PdfTestHelper.TempFile( "escape.pdf" );

      document.Generate( file );
      PdfTestHelper.Check( file );
      Assert.Contains( "f(x) = (a \\ b)", PdfTestHelper.Text( file ) );
    }

    [Fact]
    public void ACarriageReturnInAStringIsReadBackAsACarriageReturn()
    {
      Document document = PdfTestHelper.NewDocument();

      document.Info.Title = "one\rtwo";
      document.Pages.Add();

      string file = PdfTestHelper.TempFile( "cr.pdf" );

      document.Generate( file );
      PdfTestHelper.Check( file );
      // qpdf reads an unescaped carriage return in a literal string as a line feed
      Assert.Contains( "\"/Title\": \"u:one\\rtwo\"", PdfTestHelper.Tool( "qpdf", "--json \"" + file + "\"" ) );
    }

    [Fact]
    public void ManyCharactersBeyondAsciiSpreadOverSeveralEncodings()
    {
      Document document = PdfTestHelper.NewDocument();

      // AddUnicodeMap is set so that the text read back can be compared with the strings that were
      // drawn.
      document.Options = DocumentOption.AddUnicodeMap | DocumentOption.SubsetFonts;

      Graphics g = document.Pages.Add().Graphics;
      StringBuilder greek = new StringBuilder();
      StringBuilder cyrillic = new StringBuilder();

      // Greek alpha to omega is 25 code points, final sigma included, and Cyrillic а to я is 32,
      // for 57 characters in all.
      for( char ch = '\u03B1'; ch <= '\u03C9'; ch++ )
        greek.Append( ch );
      for( char ch = '\u0430'; ch <= '\u044F'; ch++ )
        cyrillic.Append( ch );

      g.Font = new Xceed.Drawing.Font( "DejaVu Sans", 10 );
      g.DrawString( 20, 50, greek.ToString() );
      g.DrawString( 20, 80, cyrillic.ToString() );

      string file = PdfTestHelper.TempFile( "encodings.pdf" );

      document.Generate( file );
      PdfTestHelper.Check( file );

      string text = PdfTestHelper.Text( file );

      Assert.Contains( greek.ToString(), text );
      Assert.Contains( cyrillic.ToString(), text );
      // 57 characters need two encodings of 52 codes besides the ASCII one.
      Assert.Contains( "/F1R2", PdfTestHelper.Raw( file ) );
    }
  }
}
