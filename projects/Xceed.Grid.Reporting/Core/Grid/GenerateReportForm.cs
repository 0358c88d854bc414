using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Xceed.Grid.Reporting
{
  /// <summary>
  /// The end-user report dialog: it lists the stock report style sheets and those saved in a
  /// folder, and previews, prints or exports the grid's report with the chosen one.
  /// </summary>
  public class GenerateReportForm : Form
  {
    public GenerateReportForm( GridControl gridControl, string styleSheetsFolder )
    {
      // Only the grid is required. A null or missing style sheet folder just leaves the list with
      // the stock style sheets.
      if( gridControl == null )
        throw new ArgumentNullException( "gridControl" );

      m_gridControl = gridControl;
      m_styleSheetsFolder = styleSheetsFolder;

      this.Text = "Generate Report";
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.StartPosition = FormStartPosition.CenterParent;
      this.MinimizeBox = false;
      this.MaximizeBox = false;
      this.ShowInTaskbar = false;
      this.ClientSize = new Size( 360, 260 );

      Label label = new Label();
      label.Text = "Report style:";
      label.Location = new Point( 12, 12 );
      label.Size = new Size( 230, 18 );

      m_styleSheetList = new ListBox();
      m_styleSheetList.Location = new Point( 12, 32 );
      m_styleSheetList.Size = new Size( 230, 216 );
      // Double-clicking a style sheet previews it, the same as the Preview button.
      m_styleSheetList.DoubleClick += new EventHandler( this.PreviewButton_Click );

      this.Controls.Add( label );
      this.Controls.Add( m_styleSheetList );
      this.AddButton( "Preview...", 32, new EventHandler( this.PreviewButton_Click ) );
      this.AddButton( "Print...", 64, new EventHandler( this.PrintButton_Click ) );
      this.AddButton( "Export...", 96, new EventHandler( this.ExportButton_Click ) );
      // Close is also the cancel button, so Esc closes the form.
      Button close = this.AddButton( "Close", 224, new EventHandler( this.CloseButton_Click ) );
      this.CancelButton = close;

      this.FillStyleSheetList();
    }

    /// <summary>
    /// The report style sheet chosen in the list.
    /// </summary>
    public ReportStyleSheet SelectedStyleSheet
    {
      get
      {
        // With no selection the default style sheet is used. Sheets listed from files are loaded
        // on first use and kept in their item. If the load throws, nothing is kept, and the next
        // access tries the file again.
        StyleSheetItem item = m_styleSheetList.SelectedItem as StyleSheetItem;

        if( item == null )
          return ReportStyleSheet.Default;

        if( item.StyleSheet == null )
          item.StyleSheet = ReportStyleSheet.Load( item.FileName );

        return item.StyleSheet;
      }
    }

    /// <summary>
    /// A report of the grid with the chosen style sheet.
    /// </summary>
    public Report CreateReport()
    {
      // Every call builds a new report, so each preview, print or export uses the current
      // selection.
      return new Report( m_gridControl, this.SelectedStyleSheet );
    }

    private Button AddButton( string text, int top, EventHandler handler )
    {
      Button button = new Button();
      button.Text = text;
      // The buttons form a right-hand column ending 12 pixels from the edge: 254 + 94 = 348, out
      // of 360.
      button.Location = new Point( 254, top );
      button.Size = new Size( 94, 24 );
      button.Click += handler;
      this.Controls.Add( button );
      return button;
    }

    private void FillStyleSheetList()
    {
      // Default is always added first, which keeps index 0 valid for the selection at the end.
      m_styleSheetList.Items.Add( new StyleSheetItem( "Default", ReportStyleSheet.Default, null ) );

      foreach( ReportStyleSheet styleSheet in ReportStyleSheet.StockStyleSheets )
        m_styleSheetList.Items.Add( new StyleSheetItem( styleSheet.Name, styleSheet, null ) );

      if( ( m_styleSheetsFolder != null ) && Directory.Exists( m_styleSheetsFolder ) )
      {
        string[] files = Directory.GetFiles( m_styleSheetsFolder, "*.xml" );
        // The files are sorted so the list order does not depend on the order the directory
        // returns them in. Each is shown by its name without ".xml".
        Array.Sort( files );

        foreach( string file in files )
          m_styleSheetList.Items.Add( new StyleSheetItem( Path.GetFileNameWithoutExtension( file ), null, file ) );
      }

      m_styleSheetList.SelectedIndex = 0;
    }

    private void PreviewButton_Click( object sender, EventArgs e )
    {
      this.CreateReport().PrintPreview();
    }

    private void PrintButton_Click( object sender, EventArgs e )
    {
      this.CreateReport().Print( true );
    }

    private void ExportButton_Click( object sender, EventArgs e )
    {
      using( SaveFileDialog dialog = new SaveFileDialog() )
      {
        dialog.Filter = "PDF document (*.pdf)|*.pdf|HTML document (*.html)|*.html|JPEG images (*.jpg)|*.jpg|TIFF image (*.tif)|*.tif";

        // Cancelling the save dialog exports nothing.
        if( dialog.ShowDialog( this ) != DialogResult.OK )
          return;

        // This array must keep the order of the filter entries. FilterIndex is 1-based, so the
        // second filter (HTML) maps to formats[1].
        ExportFormat[] formats = new ExportFormat[] { ExportFormat.Pdf, ExportFormat.Html, ExportFormat.Jpeg, ExportFormat.Tiff };
        this.CreateReport().Export( dialog.FileName, formats[ dialog.FilterIndex - 1 ], true, true );
      }
    }

    private void CloseButton_Click( object sender, EventArgs e )
    {
      this.Close();
    }

    private class StyleSheetItem
    {
      public StyleSheetItem( string name, ReportStyleSheet styleSheet, string fileName )
      {
        this.Name = name;
        this.StyleSheet = styleSheet;
        this.FileName = fileName;
      }

      public override string ToString()
      {
        return this.Name;
      }

      public string Name;
      public ReportStyleSheet StyleSheet;
      public string FileName;
    }

    private GridControl m_gridControl;
    private string m_styleSheetsFolder;
    private ListBox m_styleSheetList;
  }
}
