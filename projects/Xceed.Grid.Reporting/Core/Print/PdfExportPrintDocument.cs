using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Xceed.Reporting.Paper.Render;
using Environment = Xceed.Reporting.Paper.Render.Environment;

namespace Xceed.Reporting.Paper.Print
{
  /// <summary>
  /// Exports a report to a PDF file through Xceed.Pdf: one PDF page per report page, of the same
  /// size, holding the report's texts, fills, lines and images.
  /// </summary>
  internal class PdfExportPrintDocument : ExportPrintDocument
  {
    public PdfExportPrintDocument( Report report, Environment environment, string fileName )
      : base( report, environment )
    {
      // The name is only used in EndExport, but it is checked here.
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

    /// <summary>
    /// Read in CreateExporter, so it has to be set before the export starts.
    /// </summary>
    public bool UseCompression = true;

    /// <summary>
    /// Kept with the document; Xceed.Pdf offers no member to set an encryption password, so it is
    /// not applied to the file.
    /// </summary>
    public string EncryptionPassword = string.Empty;

    protected override Exporter CreateExporter()
    {
      // A new document for each export. EndExport sets it back to null.
      m_document = new Xceed.Pdf.Document();
      m_document.Options = this.UseCompression ? Xceed.Pdf.DocumentOption.Compress : Xceed.Pdf.DocumentOption.None;
      m_exporter = new PdfExporter();
      return m_exporter;
    }

    protected override void BeginExportPage( Rectangle pageBounds )
    {
      // The PDF page has the report page's size. Example: 850 by 1100 hundredths of an inch gives
      // 612 by 792 pt.
      Xceed.Pdf.Page page = m_document.Pages.Add( PdfExporter.ToPoints( pageBounds.Width ), PdfExporter.ToPoints( pageBounds.Height ) );
      m_exporter.Graphics = page.Graphics;
    }

    protected override void EndExportPage()
    {
      // Between pages Graphics is null, and every Export method then draws nothing.
      m_exporter.Graphics = null;
    }

    protected override void EndExport()
    {
      Xceed.Pdf.Info info = m_document.Info;

      info.Title = this.DocumentName;
      info.Author = this.Author;
      info.Subject = this.Description;
      info.Keywords = this.Keywords;
      info.Creator = this.Generator;

      m_document.Generate( m_fileName );
      // After this, EndExport cannot run again until CreateExporter builds a new document.
      m_document = null;
    }

    private string m_fileName;
    private Xceed.Pdf.Document m_document;
    private PdfExporter m_exporter;
  }

  /// <summary>
  /// Draws the exported report items on a page of an Xceed.Pdf document (coordinates in 1/100 inch
  /// become points).
  /// </summary>
  internal class PdfExporter : Exporter
  {
    public PdfExporter()
    {
      this.Reset();
    }

    public Xceed.Pdf.Graphics Graphics;

    public static float ToPoints( double hundredthsOfInch )
    {
      // 72 points per inch, which is 0.72 per hundredth. Example: 100 gives 72 pt.
      return (float)( hundredthsOfInch * 0.72 );
    }

    private static Xceed.Drawing.Color ToPdfColor( Color color )
    {
      // Unlike the HTML export, alpha is kept.
      return Xceed.Drawing.Color.Parse( color.A, color.R, color.G, color.B );
    }

    private static Color BrushColor( Brush brush, Color fallback )
    {
      SolidBrush solidBrush = brush as SolidBrush;
      return ( solidBrush != null ) ? solidBrush.Color : fallback;
    }

    private static Xceed.Drawing.Font ToPdfFont( Font font )
    {
      if( font == null )
        return new Xceed.Drawing.Font( "Arial", 10 );

      Xceed.Drawing.FontStyle style = Xceed.Drawing.FontStyle.Regular;

      if( font.Bold )
        style |= Xceed.Drawing.FontStyle.Bold;
      if( font.Italic )
        style |= Xceed.Drawing.FontStyle.Italic;
      if( font.Underline )
        style |= Xceed.Drawing.FontStyle.Underline;
      if( font.Strikeout )
        style |= Xceed.Drawing.FontStyle.Strikeout;

      return new Xceed.Drawing.Font( font.Name, font.SizeInPoints, style );
    }

    public override void ExportText( bool multiline )
    {
      if( this.Graphics == null || string.IsNullOrEmpty( this.Text ) )
        return;

      Xceed.Pdf.Graphics g = this.Graphics;
      g.Font = ToPdfFont( this.Font );
      g.Brush = new Xceed.Drawing.SolidBrush( ToPdfColor( BrushColor( this.Brush, this.Color ) ) );

      float left = ToPoints( this.Bounds.X );
      float top = ToPoints( this.Bounds.Y );
      float width = ToPoints( this.Bounds.Width );
      float height = ToPoints( this.Bounds.Height );
      float lineHeight = g.FontMetrics.Height;

      if( lineHeight <= 0 )
        lineHeight = ( this.Font != null ) ? this.Font.SizeInPoints * 1.2f : 12f;

      System.Collections.Generic.List<string> lines = this.BreakLines( g, this.Text, width, multiline || this.WordWrap );
      float textHeight = lines.Count * lineHeight;
      float y = top;

      // Text taller than its box starts above top under Center or Far, and the clip then cuts it.
      if( this.VerticalAlignment == StringAlignment.Center )
        y = top + ( height - textHeight ) / 2;
      else if( this.VerticalAlignment == StringAlignment.Far )
        y = top + height - textHeight;

      // The text stays within its bounds.
      g.SaveClip( left, top, Math.Max( 0, width ), Math.Max( 0, height ) );

      foreach( string line in lines )
      {
        // Stops at the first line whose bottom passes the box. The 0.01 allows for float rounding.
        // Example: with height 36 and line height 12, three lines are drawn and the fourth is not.
        if( this.ClipPartialLine && ( y + lineHeight > top + height + 0.01f ) )
          break;

        float x = left;
        float lineWidth = g.StringWidth( line );

        if( this.HorizontalAlignment == StringAlignment.Center )
          x = left + ( width - lineWidth ) / 2;
        else if( this.HorizontalAlignment == StringAlignment.Far )
          x = left + width - lineWidth;

        g.DrawString( x, y, line );
        y += lineHeight;
      }

      g.RestoreClip();
    }

    /// <summary>
    /// Splits the text at its line breaks and, when it wraps, between words that do not fit the
    /// width.
    /// </summary>
    private System.Collections.Generic.List<string> BreakLines( Xceed.Pdf.Graphics g, string text, float width, bool wrap )
    {
      System.Collections.Generic.List<string> lines = new System.Collections.Generic.List<string>();

      // CRLF becomes LF before splitting, and a lone CR stays in the text. An empty paragraph adds
      // an empty line, so blank lines keep their height.
      foreach( string paragraph in text.Replace( "\r\n", "\n" ).Split( '\n' ) )
      {
        if( !wrap || g.StringWidth( paragraph ) <= width )
        {
          lines.Add( paragraph );
          continue;
        }

        string current = string.Empty;

        foreach( string word in paragraph.Split( ' ' ) )
        {
          string candidate = ( current.Length == 0 ) ? word : current + " " + word;

          // A word wider than the whole width is never split. It gets a line of its own and may
          // overflow.
          if( current.Length > 0 && g.StringWidth( candidate ) > width )
          {
            lines.Add( current );
            current = word;
          }
          else
          {
            current = candidate;
          }
        }

        lines.Add( current );
      }

      return lines;
    }

    public override void ExportImage( string filename, System.Drawing.Image image, ImageAttributes attributes, WrapMode wrapMode, RectangleD targetBounds, RectangleD portionBounds )
    {
      if( this.Graphics == null || image == null )
        return;

      RectangleD bounds = targetBounds;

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

      // Copying into a Bitmap gives GetPixel a readable bitmap whatever the source type. The
      // pixel-by-pixel copy costs width × height calls.
      using( Bitmap source = new Bitmap( image ) )
      using( Xceed.Drawing.Bitmap bitmap = new Xceed.Drawing.Bitmap( source.Width, source.Height ) )
      {
        for( int y = 0; y < source.Height; y++ )
        {
          for( int x = 0; x < source.Width; x++ )
            bitmap.SetPixel( x, y, ToPdfColor( source.GetPixel( x, y ) ) );
        }

        this.Graphics.DrawImage( Xceed.Drawing.Image.FromBitmap( bitmap ), ToPoints( bounds.X ), ToPoints( bounds.Y ), ToPoints( bounds.Width ), ToPoints( bounds.Height ) );
      }
    }

    public override void ExportFill()
    {
      if( this.Graphics == null )
        return;

      this.Graphics.Pen = null;
      this.Graphics.Brush = new Xceed.Drawing.SolidBrush( ToPdfColor( BrushColor( this.Brush, this.Color ) ) );
      this.Graphics.FillRectangle( ToPoints( this.Bounds.X ), ToPoints( this.Bounds.Y ), ToPoints( this.Bounds.Width ), ToPoints( this.Bounds.Height ) );
    }

    public override void ExportLine( double x1, double y1, double x2, double y2 )
    {
      if( this.Graphics == null )
        return;

      Color color = ( this.Pen != null ) ? this.Pen.Color : this.Color;
      // Without a pen, 0.72 pt, which is one hundredth of an inch.
      float width = ( this.Pen != null ) ? ToPoints( this.Pen.Width ) : 0.72f;

      this.Graphics.Pen = new Xceed.Drawing.Pen( ToPdfColor( color ), width );
      this.Graphics.DrawLine( ToPoints( x1 ), ToPoints( y1 ), ToPoints( x2 ), ToPoints( y2 ) );
    }

    public override void ExportSpace()
    {
    }
  }
}
