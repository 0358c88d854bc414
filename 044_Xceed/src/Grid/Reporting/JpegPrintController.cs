using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;

namespace Xceed.Grid.Reporting
{
  // JpegPrintController
  // This class is a PrintController that exports each page to a JPEG image.
  internal class JpegPrintController : PrintController
  {
    #region Constructors

    /// <summary>
    /// Resolution is a scale factor from 1 to 3 applied to the page bounds. The saved image uses
    /// 100 × factor dots per inch. For example, an 850 × 1100 page at factor 2 becomes 1700 × 2200
    /// pixels at 200 dpi.
    /// </summary>
    public JpegPrintController( string fileName, int resolution )
    {
      if( fileName == null )
        throw new ArgumentNullException( "fileName" );
      if( fileName.Length == 0 )
        throw new ArgumentException( "The file name cannot be empty.", "fileName" );
      if( ( resolution < 1 ) || ( resolution > 3 ) )
        throw new ArgumentException( "The resolution must be between 1 and 3.", "resolution" );

      // The name is split so the page number can go before the extension. For example, report.jpg
      // becomes report_001.jpg, report_002.jpg and so on.
      m_fileNameWithoutExtension = Path.Combine( Path.GetDirectoryName( fileName ),
                                                  Path.GetFileNameWithoutExtension( fileName ) );
      m_fileExtension = Path.GetExtension( fileName );
      if( ( m_fileExtension.Length > 0 ) && ( !( m_fileExtension.StartsWith( "." ) ) ) )
        m_fileExtension = "." + m_fileExtension;
      m_resolution = resolution;
    }

    #endregion

    #region OnStartPrint Overload

    public override void OnStartPrint( PrintDocument document, PrintEventArgs e )
    {
      // This disposes any page objects left over from a print run that did not reach OnEndPage.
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

      base.OnStartPrint (document, e);
    }

    #endregion

    #region OnStartPage Overload

    public override Graphics OnStartPage( PrintDocument document, PrintPageEventArgs e )
    {
      // The page is drawn straight into a bitmap of the requested final size, scaled: libgdiplus
      // (Mono) records EMF+ metafiles but does not play them back, so a recorded page came out blank.
      m_currentBitmap = new Bitmap( ( e.PageBounds.Width * m_resolution ),
                                      ( e.PageBounds.Height * m_resolution ) );
      m_currentBitmap.SetResolution( ( 100 * m_resolution ), ( 100 * m_resolution ) );
      m_currentGraphics = Graphics.FromImage( m_currentBitmap );
      m_currentGraphics.PageUnit = GraphicsUnit.Pixel;
      m_currentGraphics.ScaleTransform( m_resolution, m_resolution );
      // JPEG has no transparency. Without this white fill, undrawn areas of the page would
      // come out black.
      m_currentGraphics.FillRectangle( Brushes.White, e.PageBounds );

      // The document draws the page into this Graphics, which stays alive until OnEndPage.
      return m_currentGraphics;
    }

    #endregion

    #region OnEndPage Overload

    public override void OnEndPage( PrintDocument document, PrintPageEventArgs e )
    {
      // The page's drawing is completed only when its Graphics is disposed, before the bitmap is saved.
      if( m_currentGraphics != null )
      {
        m_currentGraphics.Dispose();
        m_currentGraphics = null;
      }
      if( m_currentBitmap != null )
      {
        Bitmap bitmap = m_currentBitmap;
        m_currentBitmap = null;

        // Save the page bitmap.
        string fileName = string.Format(  "{0}_{1:000}{2}",
                                          m_fileNameWithoutExtension,
                                          ++m_currentPage,
                                          m_fileExtension );
        // The counter is pre-incremented, so the first page is _001. The three-digit padding keeps
        // names sorting in page order up to page 999.
        bitmap.Save( fileName, ImageFormat.Jpeg );
        bitmap.Dispose();
      }

      base.OnEndPage (document, e);
    }

    #endregion

    private Bitmap m_currentBitmap;
    private Graphics m_currentGraphics;
    private string m_fileNameWithoutExtension;
    private string m_fileExtension;
    private int m_resolution;
    private int m_currentPage = 0;
  }
}
