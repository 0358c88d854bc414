using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using Xceed.Reporting.Paper.Render;
using Environment = Xceed.Reporting.Paper.Render.Environment;

namespace Xceed.Reporting.Paper.Print
{
  /// <summary>
  /// A PrintDocument that prints a paper report: each PrintPage lays out and renders the next page
  /// of the report through the Engine into the page's Graphics, in the page's margin bounds.
  /// </summary>
  internal class ReportPrintDocument : PrintDocument
  {
    public ReportPrintDocument( Report report, Environment environment )
    {
      this.Report = report;
      this.Environment = environment;
    }

    public Report Report;
    public Environment Environment;

    /// <summary>
    /// The number of the page being printed (1-based), counting the pages skipped before FromPage.
    /// </summary>
    public int PageNumber
    {
      get
      {
        return m_pageNumber;
      }
    }

    protected ReportRenderer ReportRenderer
    {
      get
      {
        return m_reportRenderer;
      }
    }

    protected override void OnBeginPrint( PrintEventArgs e )
    {
      // The BeginPrint handlers run first: they may still change the report and its settings.
      base.OnBeginPrint( e );

      if( e.Cancel )
        return;

      if( this.Report == null )
        throw new InvalidOperationException( "The document has no report to print." );

      if( this.Environment == null )
        this.Environment = new Environment();

      m_pageNumber = 0;
      m_started = false;
      m_reportRenderer = null;
    }

    protected override void OnPrintPage( PrintPageEventArgs e )
    {
      base.OnPrintPage( e );

      if( e.Cancel )
        return;

      Environment environment = this.Environment;

      if( !m_started )
      {
        m_started = true;

        if( this.Report.CalculateTotalNumberOfPages )
          m_totalNumberOfPages = this.CountPages( e );
        else
          m_totalNumberOfPages = -1;

        if( !this.StartRender( environment ) )
        {
          e.HasMorePages = false;
          return;
        }

        // Pages before the first one asked for are laid out and drawn into a scratch page only.
        if( this.PrinterSettings.PrintRange == PrintRange.SomePages )
        {
          int fromPage = this.PrinterSettings.FromPage;
          bool more = true;

          using( Bitmap bitmap = new Bitmap( Math.Max( 1, e.PageBounds.Width ), Math.Max( 1, e.PageBounds.Height ) ) )
          using( Graphics graphics = Graphics.FromImage( bitmap ) )
          {
            while( more && ( m_pageNumber + 1 < fromPage ) && !environment.Cancel )
            {
              this.SetupPage( environment, graphics, e );
              more = this.RenderPage( environment, graphics, false );
            }
          }

          if( !more )
          {
            e.HasMorePages = false;
            return;
          }
        }
      }

      // On a printer, world units stay 1/100 inch but through points: Mono's printing surface
      // places clip regions (the Engine clips each element to its bounds) in points, so with the
      // default Display unit everything clipped would land off its place.
      if( ( this.PrintController is StandardPrintController ) || ( this.PrintController is System.Windows.Forms.PrintControllerWithStatusDialog ) )
      {
        e.Graphics.PageUnit = GraphicsUnit.Point;
        e.Graphics.ScaleTransform( 0.72f, 0.72f );
      }

      this.SetupPage( environment, e.Graphics, e );

      bool hasMorePages = this.RenderPage( environment, e.Graphics, true );

      if( environment.Cancel )
      {
        e.Cancel = true;
        hasMorePages = false;
      }

      if( hasMorePages && ( this.PrinterSettings.PrintRange == PrintRange.SomePages ) && ( m_pageNumber >= this.PrinterSettings.ToPage ) )
        hasMorePages = false;

      e.HasMorePages = hasMorePages;
    }

    protected override void OnEndPrint( PrintEventArgs e )
    {
      if( m_reportRenderer != null )
      {
        Engine.CleanupRender( this.Environment, m_reportRenderer );
        m_reportRenderer = null;
      }

      base.OnEndPrint( e );
    }

    /// <summary>
    /// Lays out the current page and draws it (or, when output is false, draws it into a scratch
    /// Graphics). Returns true while the report has more pages.
    /// </summary>
    protected virtual bool RenderPage( Environment environment, Graphics graphics, bool output )
    {
      if( !Engine.PrepareRender( environment, m_reportRenderer ) )
        return false;

      Engine.Render( environment, m_reportRenderer );

      bool inconclusive = false;
      return Engine.EndRender( environment, m_reportRenderer, ref inconclusive );
    }

    private bool StartRender( Environment environment )
    {
      environment.Reset();

      ReportRenderer reportRenderer;
      bool started = Engine.SetupRender( environment, this.Report, out reportRenderer );

      m_reportRenderer = reportRenderer;

      if( reportRenderer != null )
        reportRenderer.TotalNumberOfPages = m_totalNumberOfPages;

      m_pageNumber = 0;
      return started;
    }

    private void SetupPage( Environment environment, Graphics graphics, PrintPageEventArgs e )
    {
      environment.Graphics = graphics;
      environment.MeasurementGraphics = graphics;
      environment.MarginBounds = e.MarginBounds;
      environment.PageBounds = e.PageBounds;
      environment.PageSettings = e.PageSettings;
      environment.PageNumber = ++m_pageNumber;
    }

    /// <summary>
    /// Runs the whole report once into a scratch page to know its number of pages (for the
    /// total-pages variables of headers and footers).
    /// </summary>
    private int CountPages( PrintPageEventArgs e )
    {
      Environment environment = this.Environment;

      if( !this.StartRender( environment ) )
        return 0;

      int count = 0;

      using( Bitmap bitmap = new Bitmap( Math.Max( 1, e.PageBounds.Width ), Math.Max( 1, e.PageBounds.Height ) ) )
      using( Graphics graphics = Graphics.FromImage( bitmap ) )
      {
        bool more = true;

        while( more && !environment.Cancel )
        {
          this.SetupPage( environment, graphics, e );

          if( !Engine.PrepareRender( environment, m_reportRenderer ) )
            break;

          Engine.Render( environment, m_reportRenderer );
          count++;

          bool inconclusive = false;
          more = Engine.EndRender( environment, m_reportRenderer, ref inconclusive );
        }
      }

      Engine.CleanupRender( environment, m_reportRenderer );
      m_reportRenderer = null;

      return count;
    }

    private ReportRenderer m_reportRenderer;
    private int m_pageNumber;
    private int m_totalNumberOfPages = -1;
    private bool m_started;
  }

  /// <summary>
  /// A report document written to a file instead of a printer: the report pages go through an
  /// Exporter (PDF, HTML) or through an image PrintController (JPEG, TIFF). It carries the
  /// document information written with the file.
  /// </summary>
  internal class ExportPrintDocument : ReportPrintDocument
  {
    public ExportPrintDocument( Report report, Environment environment )
      : base( report, environment )
    {
      // Pages are drawn into memory, never sent to a printer.
      this.PrintController = new ExportPrintController();
    }

    public string Generator = string.Empty;
    public string Author = string.Empty;
    public string Description = string.Empty;
    public string Keywords = string.Empty;

    /// <summary>
    /// The exporter the pages go through; null: they are drawn into the PrintController's Graphics.
    /// </summary>
    protected virtual Exporter CreateExporter()
    {
      return null;
    }

    /// <summary>
    /// Called for each page before it is exported, with the page bounds (1/100 inch).
    /// </summary>
    protected virtual void BeginExportPage( Rectangle pageBounds )
    {
    }

    protected virtual void EndExportPage()
    {
    }

    protected virtual void EndExport()
    {
    }

    protected override void OnBeginPrint( PrintEventArgs e )
    {
      base.OnBeginPrint( e );

      if( e.Cancel )
        return;

      m_exporter = this.CreateExporter();
    }

    protected override bool RenderPage( Environment environment, Graphics graphics, bool output )
    {
      if( !output || ( m_exporter == null ) )
        return base.RenderPage( environment, graphics, output );

      if( !Engine.PrepareRender( environment, this.ReportRenderer ) )
        return false;

      this.BeginExportPage( environment.PageBounds );
      m_exporter.Reset();
      Engine.Export( m_exporter, environment, this.ReportRenderer );
      this.EndExportPage();

      bool inconclusive = false;
      return Engine.EndRender( environment, this.ReportRenderer, ref inconclusive );
    }

    protected override void OnEndPrint( PrintEventArgs e )
    {
      try
      {
        base.OnEndPrint( e );

        if( m_exporter != null && !e.Cancel )
          this.EndExport();
      }
      finally
      {
        if( m_exporter != null )
        {
          m_exporter.Dispose();
          m_exporter = null;
        }
      }
    }

    private Exporter m_exporter;

    /// <summary>
    /// Gives each page a Graphics over an in-memory bitmap of the page size (used to measure text).
    /// </summary>
    internal class ExportPrintController : PrintController
    {
      public override Graphics OnStartPage( PrintDocument document, PrintPageEventArgs e )
      {
        this.DisposePage();

        m_bitmap = new Bitmap( Math.Max( 1, e.PageBounds.Width ), Math.Max( 1, e.PageBounds.Height ) );
        m_bitmap.SetResolution( 100, 100 );
        m_graphics = Graphics.FromImage( m_bitmap );
        m_graphics.PageUnit = GraphicsUnit.Display;
        return m_graphics;
      }

      public override void OnEndPage( PrintDocument document, PrintPageEventArgs e )
      {
        this.DisposePage();
        base.OnEndPage( document, e );
      }

      public override void OnEndPrint( PrintDocument document, PrintEventArgs e )
      {
        this.DisposePage();
        base.OnEndPrint( document, e );
      }

      private void DisposePage()
      {
        if( m_graphics != null )
        {
          m_graphics.Dispose();
          m_graphics = null;
        }

        if( m_bitmap != null )
        {
          m_bitmap.Dispose();
          m_bitmap = null;
        }
      }

      private Bitmap m_bitmap;
      private Graphics m_graphics;
    }
  }

  /// <summary>
  /// A PrintController that writes the printed pages into one multi-page TIFF file (uncompressed
  /// RGB, one image file directory per page).
  /// </summary>
  internal class TiffPrintController : PrintController
  {
    /// <summary>
    /// Resolution is a scale factor from 1 to 3 applied to the page bounds (100 × factor dpi), as
    /// for the JPEG controller.
    /// </summary>
    public TiffPrintController( string fileName, int resolution )
    {
      if( fileName == null )
        throw new ArgumentNullException( "fileName" );
      if( fileName.Length == 0 )
        throw new ArgumentException( "The file name cannot be empty.", "fileName" );
      if( ( resolution < 1 ) || ( resolution > 3 ) )
        throw new ArgumentException( "The resolution must be between 1 and 3.", "resolution" );

      m_fileName = fileName;
      m_resolution = resolution;
    }

    public override void OnStartPrint( PrintDocument document, PrintEventArgs e )
    {
      this.DisposePage();
      m_pages.Clear();
      base.OnStartPrint( document, e );
    }

    public override Graphics OnStartPage( PrintDocument document, PrintPageEventArgs e )
    {
      this.DisposePage();

      m_currentBitmap = new Bitmap( Math.Max( 1, e.PageBounds.Width * m_resolution ), Math.Max( 1, e.PageBounds.Height * m_resolution ), PixelFormat.Format24bppRgb );
      m_currentBitmap.SetResolution( 100 * m_resolution, 100 * m_resolution );

      m_currentGraphics = Graphics.FromImage( m_currentBitmap );
      m_currentGraphics.PageUnit = GraphicsUnit.Pixel;
      m_currentGraphics.ScaleTransform( m_resolution, m_resolution );
      // TIFF pages have no transparency: undrawn areas are white.
      m_currentGraphics.FillRectangle( Brushes.White, e.PageBounds );

      return m_currentGraphics;
    }

    public override void OnEndPage( PrintDocument document, PrintPageEventArgs e )
    {
      if( m_currentGraphics != null )
      {
        m_currentGraphics.Dispose();
        m_currentGraphics = null;
      }

      if( m_currentBitmap != null )
      {
        m_pages.Add( TiffPrintController.GetRgbPage( m_currentBitmap ) );
        m_currentBitmap.Dispose();
        m_currentBitmap = null;
      }

      base.OnEndPage( document, e );
    }

    public override void OnEndPrint( PrintDocument document, PrintEventArgs e )
    {
      this.DisposePage();

      if( m_pages.Count > 0 )
        this.WriteTiff();

      m_pages.Clear();
      base.OnEndPrint( document, e );
    }

    private class RgbPage
    {
      public int Width;
      public int Height;
      public byte[] Pixels;
    }

    private static RgbPage GetRgbPage( Bitmap bitmap )
    {
      RgbPage page = new RgbPage();
      page.Width = bitmap.Width;
      page.Height = bitmap.Height;
      page.Pixels = new byte[ page.Width * page.Height * 3 ];

      BitmapData data = bitmap.LockBits( new Rectangle( 0, 0, page.Width, page.Height ), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb );
      try
      {
        byte[] row = new byte[ Math.Abs( data.Stride ) ];

        for( int y = 0; y < page.Height; y++ )
        {
          System.Runtime.InteropServices.Marshal.Copy( new IntPtr( data.Scan0.ToInt64() + (long)y * data.Stride ), row, 0, row.Length );

          // GDI+ keeps BGR; TIFF RGB.
          for( int x = 0; x < page.Width; x++ )
          {
            int target = ( y * page.Width + x ) * 3;
            page.Pixels[ target ] = row[ x * 3 + 2 ];
            page.Pixels[ target + 1 ] = row[ x * 3 + 1 ];
            page.Pixels[ target + 2 ] = row[ x * 3 ];
          }
        }
      }
      finally
      {
        bitmap.UnlockBits( data );
      }

      return page;
    }

    /// <summary>
    /// Baseline little-endian TIFF: header, then for each page its pixels, its resolution and
    /// bits-per-sample values and its image file directory, linked to the next page's.
    /// </summary>
    private void WriteTiff()
    {
      using( System.IO.FileStream stream = new System.IO.FileStream( m_fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write ) )
      using( System.IO.BinaryWriter writer = new System.IO.BinaryWriter( stream ) )
      {
        writer.Write( (byte)'I' );
        writer.Write( (byte)'I' );
        writer.Write( (ushort)42 );
        long nextIfdPointer = stream.Position;
        writer.Write( (uint)0 );

        int dpi = 100 * m_resolution;

        foreach( RgbPage page in m_pages )
        {
          uint pixelsOffset = (uint)stream.Position;
          writer.Write( page.Pixels );

          uint bitsOffset = (uint)stream.Position;
          writer.Write( (ushort)8 );
          writer.Write( (ushort)8 );
          writer.Write( (ushort)8 );

          uint resolutionOffset = (uint)stream.Position;
          writer.Write( (uint)dpi );
          writer.Write( (uint)1 );

          if( ( stream.Position & 1 ) != 0 )
            writer.Write( (byte)0 );

          uint ifdOffset = (uint)stream.Position;
          stream.Position = nextIfdPointer;
          writer.Write( ifdOffset );
          stream.Position = ifdOffset;

          const ushort Short = 3, Long = 4, Rational = 5;
          writer.Write( (ushort)12 );
          TiffPrintController.WriteEntry( writer, 256, Long, 1, (uint)page.Width );              // ImageWidth
          TiffPrintController.WriteEntry( writer, 257, Long, 1, (uint)page.Height );             // ImageLength
          TiffPrintController.WriteEntry( writer, 258, Short, 3, bitsOffset );                   // BitsPerSample
          TiffPrintController.WriteEntry( writer, 259, Short, 1, 1 );                            // Compression: none
          TiffPrintController.WriteEntry( writer, 262, Short, 1, 2 );                            // Photometric: RGB
          TiffPrintController.WriteEntry( writer, 273, Long, 1, pixelsOffset );                 // StripOffsets
          TiffPrintController.WriteEntry( writer, 277, Short, 1, 3 );                            // SamplesPerPixel
          TiffPrintController.WriteEntry( writer, 278, Long, 1, (uint)page.Height );             // RowsPerStrip
          TiffPrintController.WriteEntry( writer, 279, Long, 1, (uint)page.Pixels.Length );      // StripByteCounts
          TiffPrintController.WriteEntry( writer, 282, Rational, 1, resolutionOffset );          // XResolution
          TiffPrintController.WriteEntry( writer, 283, Rational, 1, resolutionOffset );          // YResolution
          TiffPrintController.WriteEntry( writer, 296, Short, 1, 2 );                            // ResolutionUnit: inch
          nextIfdPointer = stream.Position;
          writer.Write( (uint)0 );
        }
      }
    }

    private static void WriteEntry( System.IO.BinaryWriter writer, ushort tag, ushort type, uint count, uint value )
    {
      writer.Write( tag );
      writer.Write( type );
      writer.Write( count );

      // A single SHORT is left-justified in the 4-byte value field.
      if( type == 3 && count == 1 )
      {
        writer.Write( (ushort)value );
        writer.Write( (ushort)0 );
      }
      else
      {
        writer.Write( value );
      }
    }

    private void DisposePage()
    {
      if( m_currentGraphics != null )
      {
        m_currentGraphics.Dispose();
        m_currentGraphics = null;
      }

      if( m_currentBitmap != null )
      {
        m_currentBitmap.Dispose();
        m_currentBitmap = null;
      }
    }

    private string m_fileName;
    private int m_resolution;
    private Bitmap m_currentBitmap;
    private Graphics m_currentGraphics;
    private System.Collections.Generic.List<RgbPage> m_pages = new System.Collections.Generic.List<RgbPage>();
  }
}
