using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Xceed.Grid.Samples
{
  /// <summary>
  /// The custom preview of StandardPrinting: a PrintPreviewControl with zoom, page and print
  /// buttons.
  /// </summary>
  public class PrintPreviewForm : Form
  {
    public PrintPreviewForm( PrintDocument document )
    {
      m_document = document;
      this.InitializeComponent();
      // This assignment must come after InitializeComponent, because the preview control does not
      // exist before that call.
      m_previewControl.Document = document;
    }

    private void InitializeComponent()
    {
      m_previewControl = new PrintPreviewControl();
      m_toolBar = new Panel();
      m_btnPrint = new Button();
      m_btnZoomIn = new Button();
      m_btnZoomOut = new Button();
      m_btnPrevious = new Button();
      m_btnNext = new Button();
      m_pageLabel = new Label();
      m_btnClose = new Button();

      m_toolBar.Dock = DockStyle.Top;
      m_toolBar.Height = 32;

      Button[] buttons = new Button[] { m_btnPrint, m_btnZoomIn, m_btnZoomOut, m_btnPrevious, m_btnNext, m_btnClose };
      string[] texts = new string[] { "Print...", "Zoom in", "Zoom out", "< Page", "Page >", "Close" };
      int left = 4;
      for( int i = 0; i < buttons.Length; i++ )
      {
        buttons[ i ].Text = texts[ i ];
        buttons[ i ].SetBounds( left, 4, 72, 24 );
        m_toolBar.Controls.Add( buttons[ i ] );
        left += 76;
      }
      m_pageLabel.SetBounds( left, 8, 80, 20 );
      m_toolBar.Controls.Add( m_pageLabel );

      m_btnPrint.Click += new EventHandler( this.btnPrint_Click );
      m_btnZoomIn.Click += new EventHandler( this.btnZoomIn_Click );
      m_btnZoomOut.Click += new EventHandler( this.btnZoomOut_Click );
      m_btnPrevious.Click += new EventHandler( this.btnPrevious_Click );
      m_btnNext.Click += new EventHandler( this.btnNext_Click );
      m_btnClose.Click += new EventHandler( this.btnClose_Click );

      m_previewControl.Dock = DockStyle.Fill;
      m_previewControl.AutoZoom = true;
      m_previewControl.StartPageChanged += new EventHandler( this.previewControl_StartPageChanged );

      this.Text = "Print preview";
      this.ClientSize = new Size( 640, 560 );
      this.StartPosition = FormStartPosition.CenterParent;
      this.Controls.Add( m_previewControl );
      this.Controls.Add( m_toolBar );
      this.UpdatePageLabel();
    }

    private void btnPrint_Click( object sender, EventArgs e )
    {
      PrintDialog printDialog = new PrintDialog();
      printDialog.Document = m_document;

      if( printDialog.ShowDialog( this ) == DialogResult.OK )
      {
        // The preview control may leave its preview controller on the document (Mono does): print
        // through the standard one.
        m_document.PrintController = new StandardPrintController();
        m_document.Print();
      }
    }

    private void btnZoomIn_Click( object sender, EventArgs e )
    {
      // The base is ShownZoom, not Zoom, because under AutoZoom Mono reports 0 and 0 * 1.25 would
      // stay 0.
      m_previewControl.Zoom = this.ShownZoom() * 1.25;
    }

    private void btnZoomOut_Click( object sender, EventArgs e )
    {
      m_previewControl.Zoom = this.ShownZoom() / 1.25;
    }

    /// <summary>
    /// Mono reports a Zoom of 0 while the control fits the page to its window (AutoZoom): the
    /// fitted zoom is then the one Mono shows. It fits the page's image (one pixel a hundredth of
    /// an inch of the paper) inside an 8-pixel padding, Columns pages wide and Rows + 1 high.
    /// </summary>
    private double ShownZoom()
    {
      if( !m_previewControl.AutoZoom || ( m_previewControl.Zoom > 0 ) )
        return m_previewControl.Zoom;

      const int padding = 8;
      PaperSize paper = m_document.DefaultPageSettings.PaperSize;
      Size client = m_previewControl.ClientSize;
      // Example: with a client area of 640 x 528, one column, one row and a paper of 850 x 1100,
      // width = (640 - 16) / 1 = 624 and height = (528 - 24) / 2 = 252. The zoom is then
      // min(0.734, 0.229) = 0.229.
      int width = ( client.Width - ( m_previewControl.Columns + 1 ) * padding ) / m_previewControl.Columns;
      int height = ( client.Height - ( m_previewControl.Rows + 2 ) * padding ) / ( m_previewControl.Rows + 1 );
      return Math.Min( ( double )width / paper.Width, ( double )height / paper.Height );
    }

    private void btnPrevious_Click( object sender, EventArgs e )
    {
      if( m_previewControl.StartPage > 0 )
        m_previewControl.StartPage--;
    }

    private void btnNext_Click( object sender, EventArgs e )
    {
      m_previewControl.StartPage++;
    }

    private void btnClose_Click( object sender, EventArgs e )
    {
      this.Close();
    }

    private void previewControl_StartPageChanged( object sender, EventArgs e )
    {
      this.UpdatePageLabel();
    }

    private void UpdatePageLabel()
    {
      // StartPage counts from 0, while the label counts from 1.
      m_pageLabel.Text = "Page " + ( m_previewControl.StartPage + 1 );
    }

    private PrintDocument m_document;
    private PrintPreviewControl m_previewControl;
    private Panel m_toolBar;
    private Button m_btnPrint;
    private Button m_btnZoomIn;
    private Button m_btnZoomOut;
    private Button m_btnPrevious;
    private Button m_btnNext;
    private Label m_pageLabel;
    private Button m_btnClose;
  }
}
