using System;
using System.Drawing;
using System.Windows.Forms;

namespace Xceed.Grid.Reporting
{
  /// <summary>
  /// The dialog shown while a report is prepared, rendered or exported: it tells the status and
  /// the page (or row) reached, and lets the user cancel.
  /// </summary>
  internal class GenerateReportProgressionForm : Form
  {
    public GenerateReportProgressionForm()
    {
      this.Text = "Generating Report";
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.StartPosition = FormStartPosition.CenterScreen;
      this.MinimizeBox = false;
      this.MaximizeBox = false;
      this.ShowInTaskbar = false;
      this.ClientSize = new Size( 320, 96 );

      m_statusLabel = new Label();
      m_statusLabel.Location = new Point( 12, 12 );
      m_statusLabel.Size = new Size( 296, 20 );
      m_statusLabel.Text = "Preparing...";

      m_valueLabel = new Label();
      m_valueLabel.Location = new Point( 12, 36 );
      m_valueLabel.Size = new Size( 296, 20 );

      m_cancelButton = new Button();
      m_cancelButton.Text = "Cancel";
      m_cancelButton.Location = new Point( 233, 62 );
      m_cancelButton.Size = new Size( 75, 24 );
      m_cancelButton.Click += new EventHandler( this.CancelButton_Click );

      this.Controls.Add( m_statusLabel );
      this.Controls.Add( m_valueLabel );
      this.Controls.Add( m_cancelButton );
      this.CancelButton = m_cancelButton;
    }

    /// <summary>
    /// Shows the progression and returns true once the user asked to cancel.
    /// </summary>
    public bool SetProgressInfo( GenerateReportProgressionEventArgs e )
    {
      switch( e.Status )
      {
        case GenerateReportStatus.Preparing:
          m_statusLabel.Text = "Preparing...";
          break;
        case GenerateReportStatus.Rendering:
          m_statusLabel.Text = "Rendering...";
          break;
        case GenerateReportStatus.Exporting:
          m_statusLabel.Text = "Exporting...";
          break;
      }

      m_valueLabel.Text = ( e.ValueType == ProgressionValueType.PageNumber ? "Page " : "Row " ) + e.Value.ToString();

      // Lets the dialog paint and its Cancel button be clicked while the report is generated.
      Application.DoEvents();

      return m_canceled || e.Cancel;
    }

    private void CancelButton_Click( object sender, EventArgs e )
    {
      m_canceled = true;
      m_cancelButton.Enabled = false;
    }

    private Label m_statusLabel;
    private Label m_valueLabel;
    private Button m_cancelButton;
    private bool m_canceled;
  }
}
