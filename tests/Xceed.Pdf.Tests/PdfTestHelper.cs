using System;
using System.Diagnostics;
using System.IO;

using Xunit;

namespace Xceed.Pdf.Tests
{
  /// <summary>
  /// Temp folder, the licence (a PdfLicense made through its private constructor and set as the
  /// Licenser's licence by reflection, from test code only) and the Debian checkers qpdf and pdftotext.
  /// </summary>
  internal static class PdfTestHelper
  {
    internal static Document NewDocument()
    {
      BeginBehindLicenceCheck();
      return new Document();
    }

    internal static void BeginBehindLicenceCheck()
    {
      var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;
      Type licenseType = typeof( Licenser ).Assembly.GetType( "Xceed.Pdf.PdfLicense", true );
      typeof( Licenser ).GetField( "_license", flags ).SetValue( null, Activator.CreateInstance( licenseType, true ) );
    }

    internal static string TempFile( string name )
    {
      string folder = Path.Combine( Path.GetTempPath(), "XceedPdfTests" );

      Directory.CreateDirectory( folder );
      return Path.Combine( folder, Guid.NewGuid().ToString( "N" ) + "-" + name );
    }

    internal static string Run( string program, string arguments, out int exitCode )
    {
      ProcessStartInfo info = new ProcessStartInfo( program, arguments );

      info.UseShellExecute = false;
      info.RedirectStandardOutput = true;
      info.RedirectStandardError = true;
      using( Process process = Process.Start( info ) )
      {
        string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();

        process.WaitForExit();
        exitCode = process.ExitCode;
        return output;
      }
    }

    /// <summary>
    /// qpdf --check must find no error nor warning.
    /// </summary>
    internal static string Check( string file, string password = null )
    {
      int exitCode;
      string args = ( password != null ? "--password=" + password + " " : "" ) + "--check \"" + file + "\"";
      string output = Run( "qpdf", args, out exitCode );

      Assert.True( exitCode == 0, "qpdf --check failed:\n" + output );
      Assert.DoesNotContain( "WARNING", output );
      return output;
    }

    /// <summary>
    /// Output of a poppler tool (pdfinfo, pdffonts, pdfimages) that must succeed.
    /// </summary>
    internal static string Tool( string program, string arguments )
    {
      int exitCode;
      string output = Run( program, arguments, out exitCode );

      Assert.True( exitCode == 0, program + " failed:\n" + output );
      return output;
    }

    /// <summary>
    /// Renders a page at 72 dpi (one pixel per point) with pdftoppm and returns its RGB pixels.
    /// </summary>
    internal static Pixels Render( string file, int page )
    {
      string prefix = TempFile( "render" );

      Tool( "pdftoppm", "-r 72 -f " + page + " -l " + page + " -singlefile \"" + file + "\" \"" + prefix + "\"" );

      byte[] ppm = File.ReadAllBytes( prefix + ".ppm" );
      int position = 0;
      string[] header = new string[ 4 ];

      for( int i = 0; i < 4; i++ )
      {
        while( char.IsWhiteSpace( ( char )ppm[ position ] ) )
          position++;
        int start = position;
        while( !char.IsWhiteSpace( ( char )ppm[ position ] ) )
          position++;
        header[ i ] = System.Text.Encoding.ASCII.GetString( ppm, start, position - start );
      }
      Assert.Equal( "P6", header[ 0 ] );
      return new Pixels( int.Parse( header[ 1 ] ), int.Parse( header[ 2 ] ), ppm, position + 1 );
    }

    internal class Pixels
    {
      internal Pixels( int width, int height, byte[] data, int offset )
      {
        Width = width;
        Height = height;
        _data = data;
        _offset = offset;
      }

      internal int Width { get; private set; }
      internal int Height { get; private set; }

      internal int[] At( int x, int y )
      {
        int i = _offset + ( y * Width + x ) * 3;

        return new int[] { _data[ i ], _data[ i + 1 ], _data[ i + 2 ] };
      }

      /// <summary>
      /// True when the pixel is within tolerance of the colour.
      /// </summary>
      internal bool Is( int x, int y, int r, int g, int b, int tolerance = 24 )
      {
        int[] p = At( x, y );

        return Math.Abs( p[ 0 ] - r ) <= tolerance && Math.Abs( p[ 1 ] - g ) <= tolerance && Math.Abs( p[ 2 ] - b ) <= tolerance;
      }

      private byte[] _data;
      private int _offset;
    }

    /// <summary>
    /// The file's bytes as Latin-1 text, to look for uncompressed PDF syntax.
    /// </summary>
    internal static string Raw( string file )
    {
      return System.Text.Encoding.GetEncoding( 28591 ).GetString( File.ReadAllBytes( file ) );
    }

    internal static string Text( string file )
    {
      int exitCode;
      string output = Run( "pdftotext", "-layout \"" + file + "\" -", out exitCode );

      Assert.True( exitCode == 0, "pdftotext failed:\n" + output );
      return output;
    }
  }
}
