using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text;
using Xceed.Reporting.Paper.Render;
using Environment = Xceed.Reporting.Paper.Render.Environment;

namespace Xceed.Reporting.Paper.Print
{
  /// <summary>
  /// Exports a report to one HTML 4 file: each page is a block of the page size in which every
  /// text, fill, line and image is placed at its position. Images are written as PNG files in a
  /// "&lt;name&gt;_files" folder beside the HTML file.
  /// </summary>
  internal class HTML4ExportPrintDocument : ExportPrintDocument
  {
    public HTML4ExportPrintDocument( Report report, Environment environment, string fileName )
      : base( report, environment )
    {
      // The name sets both the HTML file and its "_files" image folder, so it cannot be null.
      if( fileName == null )
        throw new ArgumentNullException( "fileName" );

      m_fileName = fileName;
    }

    public string FileName
    {
      get
      {
        return m_fileName;
      }
    }

    protected override Exporter CreateExporter()
    {
      // A fresh buffer for each export, so a second export does not append to the first. The
      // exporter writes into this same buffer, so items fall between their page's opening and
      // closing div in call order. The page methods below use m_html and need this to have run
      // first.
      m_html = new StringBuilder();
      m_exporter = new HTML4Exporter( m_html, m_fileName );
      return m_exporter;
    }

    protected override void BeginExportPage( Rectangle pageBounds )
    {
      // The page block is position:relative, so the items' absolute positions count from its
      // corner, and overflow:hidden crops what runs past the page. Example: 850 by 1100 hundredths
      // of an inch becomes 816 by 1056 px.
      m_html.AppendFormat( CultureInfo.InvariantCulture,
        "<div class=\"page\" style=\"position:relative;width:{0}px;height:{1}px;margin:0 auto 16px auto;background:#ffffff;border:1px solid #c0c0c0;overflow:hidden\">\n",
        HTML4Exporter.ToPixels( pageBounds.Width ), HTML4Exporter.ToPixels( pageBounds.Height ) );
    }

    protected override void EndExportPage()
    {
      m_html.Append( "</div>\n" );
    }

    protected override void EndExport()
    {
      // The head is built only at the end because the metadata is read now. The whole file is then
      // written in one go.
      StringBuilder document = new StringBuilder();

      document.Append( "<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01//EN\" \"http://www.w3.org/TR/html4/strict.dtd\">\n" );
      document.Append( "<html>\n<head>\n<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">\n" );
      // Encode turns a null name into an empty title.
      document.AppendFormat( "<title>{0}</title>\n", HTML4Exporter.Encode( this.DocumentName ) );

      if( !string.IsNullOrEmpty( this.Generator ) )
        document.AppendFormat( "<meta name=\"generator\" content=\"{0}\">\n", HTML4Exporter.Encode( this.Generator ) );
      if( !string.IsNullOrEmpty( this.Author ) )
        document.AppendFormat( "<meta name=\"author\" content=\"{0}\">\n", HTML4Exporter.Encode( this.Author ) );
      if( !string.IsNullOrEmpty( this.Description ) )
        document.AppendFormat( "<meta name=\"description\" content=\"{0}\">\n", HTML4Exporter.Encode( this.Description ) );
      if( !string.IsNullOrEmpty( this.Keywords ) )
        document.AppendFormat( "<meta name=\"keywords\" content=\"{0}\">\n", HTML4Exporter.Encode( this.Keywords ) );

      document.Append( "</head>\n<body style=\"background:#e0e0e0\">\n" );
      document.Append( m_html.ToString() );
      document.Append( "</body>\n</html>\n" );

      // UTF-8 without a byte-order mark, matching the charset meta. An existing file is
      // overwritten.
      File.WriteAllText( m_fileName, document.ToString(), new UTF8Encoding( false ) );
    }

    private string m_fileName;
    private StringBuilder m_html;
    private HTML4Exporter m_exporter;
  }

  /// <summary>
  /// Writes the exported report items as absolutely positioned HTML blocks (coordinates in
  /// 1/100 inch become pixels at 96 dpi).
  /// </summary>
  internal class HTML4Exporter : Exporter
  {
    public HTML4Exporter( StringBuilder html, string fileName )
    {
      m_html = html;
      // "C:\out\report.html" gives "report_files". The relative name goes into img src and the
      // full path is used for writing.
      m_filesFolderName = Path.GetFileNameWithoutExtension( fileName ) + "_files";
      m_filesFolder = Path.Combine( Path.GetDirectoryName( Path.GetFullPath( fileName ) ), m_filesFolderName );
      this.Reset();
    }

    public static int ToPixels( double hundredthsOfInch )
    {
      // 96 px per 100 hundredths of an inch. Example: 52.6 × 0.96 = 50.496, which becomes 50.
      // Math.Round rounds a .5 to the even neighbour, so 62.5 becomes 62.
      return (int)Math.Round( hundredthsOfInch * 0.96 );
    }

    public static string Encode( string text )
    {
      if( text == null )
        return string.Empty;

      StringBuilder encoded = new StringBuilder( text.Length );

      foreach( char c in text )
      {
        switch( c )
        {
          case '&': encoded.Append( "&amp;" ); break;
          case '<': encoded.Append( "&lt;" ); break;
          case '>': encoded.Append( "&gt;" ); break;
          case '"': encoded.Append( "&quot;" ); break;
          // A CR is dropped, so CRLF and LF each give a single <br>.
          case '\n': encoded.Append( "<br>" ); break;
          case '\r': break;
          default: encoded.Append( c ); break;
        }
      }

      return encoded.ToString();
    }

    private static string ToHtmlColor( Color color )
    {
      // Only R, G and B are written; the alpha channel is left out.
      return string.Format( CultureInfo.InvariantCulture, "#{0:x2}{1:x2}{2:x2}", color.R, color.G, color.B );
    }

    private static string BrushColor( Brush brush, Color fallback )
    {
      // For brushes other than SolidBrush, the fallback color is used.
      SolidBrush solidBrush = brush as SolidBrush;
      return ToHtmlColor( ( solidBrush != null ) ? solidBrush.Color : fallback );
    }

    private string BoxStyle( RectangleD bounds )
    {
      return string.Format( CultureInfo.InvariantCulture, "position:absolute;left:{0}px;top:{1}px;width:{2}px;height:{3}px;",
        ToPixels( bounds.X ), ToPixels( bounds.Y ), Math.Max( 0, ToPixels( bounds.Width ) ), Math.Max( 0, ToPixels( bounds.Height ) ) );
    }

    public override void ExportText( bool multiline )
    {
      // Empty or null text writes nothing.
      if( string.IsNullOrEmpty( this.Text ) )
        return;

      StringBuilder style = new StringBuilder( this.BoxStyle( this.Bounds ) );
      style.Append( "overflow:hidden;margin:0;padding:0;" );

      if( this.Font != null )
      {
        // SizeInPoints gives pt no matter which GraphicsUnit the font was made with.
        style.AppendFormat( CultureInfo.InvariantCulture, "font-family:'{0}';font-size:{1}pt;", this.Font.Name, this.Font.SizeInPoints );

        if( this.Font.Bold )
          style.Append( "font-weight:bold;" );
        if( this.Font.Italic )
          style.Append( "font-style:italic;" );
        if( this.Font.Underline )
          style.Append( "text-decoration:underline;" );
      }

      style.AppendFormat( "color:{0};", BrushColor( this.Brush, this.Color ) );

      switch( this.HorizontalAlignment )
      {
        case StringAlignment.Center: style.Append( "text-align:center;" ); break;
        case StringAlignment.Far: style.Append( "text-align:right;" ); break;
        default: style.Append( "text-align:left;" ); break;
      }

      style.Append( ( multiline || this.WordWrap ) ? "white-space:normal;" : "white-space:nowrap;" );

      if( this.TextDirectionRightToLeft )
        style.Append( "direction:rtl;" );

      m_html.AppendFormat( "<div style=\"{0}\">{1}</div>\n", style, Encode( this.Text ) );
    }

    public override void ExportImage( string filename, System.Drawing.Image image, ImageAttributes attributes, WrapMode wrapMode, RectangleD targetBounds, RectangleD portionBounds )
    {
      if( image == null )
        return;

      // The folder is created only when the first image is exported.
      if( !Directory.Exists( m_filesFolder ) )
        Directory.CreateDirectory( m_filesFolder );

      // The counter is raised before use, so names start at image001. After 999 the names just
      // grow longer.
      string imageName = string.Format( CultureInfo.InvariantCulture, "image{0:000}.png", ++m_imageCount );
      image.Save( Path.Combine( m_filesFolder, imageName ), ImageFormat.Png );

      RectangleD bounds = targetBounds;

      // The target may run from a corner leftwards or upwards (mirrored alignments).
      if( bounds.Width < 0 )
      {
        bounds.X += bounds.Width;
        bounds.Width = -bounds.Width;
      }

      if( bounds.Height < 0 )
      {
        bounds.Y += bounds.Height;
        bounds.Height = -bounds.Height;
      }

      // The path is relative, with '/', so the page finds the folder beside it.
      m_html.AppendFormat( "<img src=\"{0}/{1}\" alt=\"\" style=\"{2}\">\n", m_filesFolderName, imageName, this.BoxStyle( bounds ) );
    }

    public override void ExportFill()
    {
      m_html.AppendFormat( "<div style=\"{0}background-color:{1};\"></div>\n", this.BoxStyle( this.Bounds ), BrushColor( this.Brush, this.Color ) );
    }

    public override void ExportLine( double x1, double y1, double x2, double y2 )
    {
      Color color = ( this.Pen != null ) ? this.Pen.Color : this.Color;
      // At least 1 px. A missing pen counts as 1 hundredth, which is 0.96 and rounds to 1.
      int width = Math.Max( 1, ToPixels( ( this.Pen != null ) ? this.Pen.Width : 1.0 ) );
      string html;

      // Lines up to 45° are drawn as a horizontal border at y1, steeper ones as a vertical border
      // at x1, so a slanted line comes out axis-aligned.
      if( Math.Abs( y2 - y1 ) <= Math.Abs( x2 - x1 ) )
      {
        html = string.Format( CultureInfo.InvariantCulture,
          "<div style=\"position:absolute;left:{0}px;top:{1}px;width:{2}px;height:0;border-top:{3}px solid {4};\"></div>\n",
          ToPixels( Math.Min( x1, x2 ) ), ToPixels( y1 ), ToPixels( Math.Abs( x2 - x1 ) ), width, ToHtmlColor( color ) );
      }
      else
      {
        html = string.Format( CultureInfo.InvariantCulture,
          "<div style=\"position:absolute;left:{0}px;top:{1}px;width:0;height:{2}px;border-left:{3}px solid {4};\"></div>\n",
          ToPixels( x1 ), ToPixels( Math.Min( y1, y2 ) ), ToPixels( Math.Abs( y2 - y1 ) ), width, ToHtmlColor( color ) );
      }

      m_html.Append( html );
    }

    /// <summary>
    /// Spaces produce no HTML.
    /// </summary>
    public override void ExportSpace()
    {
    }

    private StringBuilder m_html;
    private string m_filesFolder;
    private string m_filesFolderName;
    private int m_imageCount;
  }
}
