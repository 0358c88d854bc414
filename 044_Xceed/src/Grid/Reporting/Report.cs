/*
 * Builds a paginated report from a GridControl's rows and groups, then sends it to a printer, a
 * preview window or an export file. CreateReport turns the grid into a tree of paper elements in
 * this order: the page header, the fixed header rows, the grid body (through PopulateGroup,
 * CreateGroup and AddRowList), the fixed footer rows and the page footer. Each repeated row or
 * group takes its content, visibility, borders and heights from expression objects that share one
 * index counter. CreatePrintDocument and InitializePrintDocument wrap that tree in a print
 * document carrying the grid's report settings, and Print, PrintPreview and Export configure that
 * document and start output. While the report is generated, ReportRowProgression raises progress
 * events and drives an optional progress form, and nested renderers and static callbacks adjust
 * layout when content is cut off or cannot fit.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using Xceed.Editors;

using Xceed.Reporting.Paper;
using Xceed.Reporting.Paper.Render;
using Xceed.Reporting.Paper.Print;

using Xceed.Grid;
using Xceed.Grid.Collections;

namespace Xceed.Grid.Reporting
{
  /// <summary>
  /// Allows for <see cref="Report">reports</see> to be created from the data contained in a <see cref="GridControl"/>.
  /// </summary>
  [Description( "Allows for reports to be created from the data contained in a GridControl." )]
  [
  DefaultProperty( "PaperSize" ),
  DefaultEvent( "PaperSizeChanged" )
  , ToolboxItem( false )
  ]
  public class Report
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="Report"/> class using the specified
    /// <see cref="GridControl"/>.
    /// </summary>
    /// <param name="gridControl">
    /// The <see cref="GridControl"/> containing the data to be printed.
    /// </param>
    public Report( GridControl gridControl )
      : this( gridControl, null )
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Report"/> class using the specified
    /// <see cref="GridControl"/> and <see cref="ReportStyleSheet"/>.
    /// </summary>
    /// <param name="gridControl">
    /// The <see cref="GridControl"/> containing the data to be printed.
    /// </param>
    /// <param name="reportStyleSheet">The <see cref="ReportStyleSheet"/> to apply to the new <see cref="Report"/>.</param>
    public Report( GridControl gridControl, ReportStyleSheet reportStyleSheet )
    {
      // A null grid is rejected and a null style sheet is replaced by a new default one, so both
      // fields are non-null from here on.
      if( gridControl == null )
        throw new ArgumentNullException( "gridControl" );

      m_gridControl = gridControl;

      if( reportStyleSheet == null )
        m_reportStyleSheet = new ReportStyleSheet();
      else
        m_reportStyleSheet = reportStyleSheet;

    }

    /// <summary>
    /// Gets or sets a value that indicates whether the total number
    /// pages will automatically be calculated when required to display
    /// the console or print. The default value is true.
    /// </summary>
    public bool CalculateTotalPages
    {
      get
      {
        return m_calculateTotalPages;
      }
      set
      {
        // Assigning the current value returns early, so the changed event is raised only on an
        // actual change; the other property setters follow the same pattern.
        if( m_calculateTotalPages == value )
          return;

        m_calculateTotalPages = value;
        this.OnCalculateTotalPagesChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Raised when the value of the CalculateTotalPages property is changed.
    /// </summary>
    [Description( "Raised when the value of the CalculateTotalPages property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler CalculateTotalPagesChanged;
    
    /// <summary>
    /// Raises the <see cref="CalculateTotalPagesChanged"/> event.
    /// </summary>
    /// <param name="e">
    /// An <see cref="EventArgs"/> containing the event data.
    /// </param>
    protected virtual void OnCalculateTotalPagesChanged( EventArgs e )
    {
      if( CalculateTotalPagesChanged != null )
        CalculateTotalPagesChanged( this, e );
    }

    /// <summary>
    /// Gets or sets the <see cref="GridControl"/> containing the data to be printed.
    /// </summary>
    public GridControl GridControl
    {
      get
      {
        return m_gridControl;
      }
      set
      {
        // The same-instance check comes first, then null is rejected, so m_gridControl stays
        // non-null for the licence check, ReportSettings and row access. The grid is read only
        // when a document is created, so a change here affects documents created afterwards.
        if( m_gridControl == value )
          return;

        if( value == null )
          throw new ArgumentNullException( "GridControl" );

        m_gridControl = value;
        this.OnGridControlChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Raised when the value of the GridControl property is changed.
    /// </summary>
    [Description( "Raised when the value of the GridControl property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler GridControlChanged;

    /// <summary>
    /// Raises the <see cref="GridControlChanged"/> event.
    /// </summary>
    /// <param name="e">
    /// An <see cref="EventArgs"/> containing the event data.
    /// </param>
    protected virtual void OnGridControlChanged( EventArgs e )
    {
      if( GridControlChanged != null )
        GridControlChanged( this, e );
    }


    /// <summary>
    /// Gets or sets the <see cref="ReportStyleSheet"/> to apply to the <see cref="Report"/>.
    /// </summary>
    public ReportStyleSheet ReportStyleSheet
    {
      get
      {
        return m_reportStyleSheet;
      }
      set
      {
        if( m_reportStyleSheet == value )
          return;

        // The field is never null, so assigning null always installs a new default sheet and
        // raises the changed event.
        if( value == null )
          m_reportStyleSheet = new ReportStyleSheet();
        else
          m_reportStyleSheet = value;

        this.OnReportStyleSheetChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Raised when the value of the ReportStyleSheet property is changed.
    /// </summary>
    [Description( "Raised when the value of the ReportStyleSheet property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler ReportStyleSheetChanged;

    /// <summary>
    /// Raises the <see cref="ReportStyleSheetChanged"/> event.
    /// </summary>
    /// <param name="e">
    /// An <see cref="EventArgs"/> containing the event data.
    /// </param>
    protected virtual void OnReportStyleSheetChanged( EventArgs e )
    {
      if( ReportStyleSheetChanged != null )
        ReportStyleSheetChanged( this, e );
    }

    /// <summary>
    ///  Occurs when the <see cref="Report"/> is printing.
    /// </summary>
    public event GenerateReportProgressionEventHandler GenerateReportProgression;

    /// <summary>
    /// Raises the <see cref="GenerateReportProgression"/> event.
    /// </summary>
    /// <param name="e">A <see cref="GenerateReportProgressionEventArgs"/> that contains the event data.</param>
    protected virtual void OnGenerateReportProgression( GenerateReportProgressionEventArgs e )
    {
      // The progress form is created lazily, on the first progress event of a run where Print or
      // Export asked for it. It stays open until ResetProgressionForm closes it.
      if( m_showProgressionDialog && m_progressionForm == null )
      {
        m_progressionForm = new GenerateReportProgressionForm();
        m_progressionForm.Show();
      }

      // The form's SetProgressInfo result becomes e.Cancel, and ReportRowProgression hands it back
      // to its caller. Subscribers run afterwards and can still change Cancel.
      if( m_progressionForm != null )
        e.Cancel = m_progressionForm.SetProgressInfo( e );

      if( this.GenerateReportProgression != null )
        this.GenerateReportProgression( this, e );
    }

    /// <summary>
    /// Occurs when the dynamic content of <see cref="Report"/> variable text must be
    /// rendered.
    /// </summary>
    public event QueryVariableTextEventHandler QueryVariableText;


    /// <summary>
    /// Raises the <see cref="QueryVariableText"/> event.
    /// </summary>
    /// <param name="e">A <see cref="QueryVariableTextEventArgs"/> that contains the event data.</param>
    protected virtual void OnQueryVariableText( QueryVariableTextEventArgs e )
    {
      if( this.QueryVariableText != null )
        this.QueryVariableText( this, e );
    }

    /// <summary>
    /// Gives other reporting classes in this assembly a way to raise the protected
    /// QueryVariableText path, including any override of OnQueryVariableText.
    /// </summary>
    internal void InvokeQueryVariableText( QueryVariableTextEventArgs e )
    {
      this.OnQueryVariableText( e );
    }

    /// <summary>
    /// Returns a <see cref="PrintDocument"/> containing the <see cref="Report"/>.
    /// </summary>
    /// <returns>The <see cref="PrintDocument "/> corresponding to the Report.</returns>
    /// <remarks>You can use the objects returned by this method to do your own printing</remarks>
    public PrintDocument CreatePrintDocument()
    {
      // The licence check runs before any report tree is built, so a failing check leaves no
      // half-built document.
      this.m_gridControl.VerifyLicense( Xceed.Grid.FeatureID.PrintAndPrintPreviewAPIs );

      // The document starts with no report and no environment; InitializePrintDocument supplies
      // both right after.
      ReportPrintDocument document = new ReportPrintDocument( null, null );

      this.InitializePrintDocument( document );

      return document;
    }

    private void InitializePrintDocument( ReportPrintDocument printDocument )
    {
      // A new report tree and environment are built on every call, so each document reflects the
      // grid's rows, groups and styles at the moment it is created.
      Xceed.Reporting.Paper.Report report = this.CreateReport();
      GridReportEnvironment environment = new GridReportEnvironment( this );

      printDocument.Report = report;
      printDocument.Environment = environment;

      // Hooked here so that every document, whether printed, previewed or exported, decides on
      // total-page calculation and the export flag just before printing starts.
      printDocument.BeginPrint += new PrintEventHandler( this.Document_BeginPrint );

      // Only settings the grid marks as defined replace the print document's defaults; undefined
      // ones leave the system values in place.
      ReportSettings reportSettings = m_gridControl.ReportSettings;

      if( reportSettings.IsPrinterNameDefined )
        printDocument.PrinterSettings.PrinterName = reportSettings.PrinterName;

      if( reportSettings.IsColorDefined )
        printDocument.DefaultPageSettings.Color = reportSettings.Color;

      if( reportSettings.IsLandscapeDefined )
        printDocument.DefaultPageSettings.Landscape = reportSettings.Landscape;

      if( reportSettings.IsMarginsDefined )
        printDocument.DefaultPageSettings.Margins = reportSettings.Margins;

      if( reportSettings.IsPaperSizeDefined )
        printDocument.DefaultPageSettings.PaperSize = reportSettings.PaperSize;

      if( reportSettings.IsPaperSourceNameDefined )
      {
        PaperSource paperSource = reportSettings.PaperSource;

        // PaperSource can still be null when a source name is defined; the document's default
        // paper source is then kept.
        if( paperSource != null )
          printDocument.DefaultPageSettings.PaperSource = paperSource;
      }
    }

    /// <summary>
    /// Prints the <see cref="Report"/> using the default printer.
    /// </summary>
    /// <param name="showProgressionDialog">
    /// Value indicating whether the progression dialog should be shown
    /// during the creation of the report.
    /// </param>
    public void Print( bool showProgressionDialog )
    {
      // The finally block closes any progress form and clears the dialog flag even when the dialog
      // or printing throws or the user cancels.
      try
      {
        // Counters are reset before the flag is set, so the progression mode is chosen afresh by
        // the first ReportRowProgression call of this run.
        this.ResetReportProgression();
        m_showProgressionDialog = showProgressionDialog;

        using( PrintDialog printDlg = new PrintDialog() )
        {
          using( PrintDocument document = this.CreatePrintDocument() )
          {
            // StandardPrintController prints without the status window that PrintDocument shows by
            // default; progress comes from the report's own form instead.
            document.PrintController = new StandardPrintController();

            PrinterSettings printerSettings = document.PrinterSettings;
            // The dialog's range is preset to the full span, with the start clamped to at least 1.
            // For example, MinimumPage 0 and MaximumPage 9999 give FromPage 1 and ToPage 9999.
            printerSettings.FromPage = ( printerSettings.MinimumPage < 1 ) ? 1 : printerSettings.MinimumPage;
            printerSettings.ToPage = printerSettings.MaximumPage;

            printDlg.Document = document;
            printDlg.AllowSelection = false;
            printDlg.AllowSomePages = true;

            // If the user cancels, nothing is printed and only the finally block runs.
            if( printDlg.ShowDialog() == DialogResult.OK )
            {
              // This is attached only when the user confirms, so the progress form closes as soon
              // as printing ends rather than waiting for the using blocks to unwind.
              printDlg.Document.EndPrint += new PrintEventHandler( this.Document_EndPrint );

              printDlg.Document.Print();
            }
          }
        }
      }
      finally
      {
        this.ResetProgressionForm();
        m_showProgressionDialog = false;
      }
    }

    /// <summary>
    /// Prints the <see cref="Report"/> using the specified instance of
    /// <see cref="PrinterSettings"/>.
    /// </summary>
    /// <param name="printerSettings">An instance of <see cref="PrinterSettings"/> that represents the printer settings to use.</param>
    /// <param name="showProgressionDialog">
    /// Value indicating whether the progression dialog should be shown
    /// during the creation of the report.
    /// </param>
    public void Print( PrinterSettings printerSettings, bool showProgressionDialog )
    {
      try
      {
        this.ResetReportProgression();
        m_showProgressionDialog = showProgressionDialog;

        using( PrintDocument document = this.CreatePrintDocument() )
        {
          document.PrintController = new StandardPrintController();
          // The caller's settings are cloned so that changes the print run makes to the document's
          // settings are not written back into the caller's objects.
          document.PrinterSettings = (PrinterSettings)printerSettings.Clone();
          document.DefaultPageSettings = (PageSettings)printerSettings.DefaultPageSettings.Clone();

          document.EndPrint += new PrintEventHandler( this.Document_EndPrint );

          document.Print();
        }
      }
      finally
      {
        this.ResetProgressionForm();
        m_showProgressionDialog = false;
      }
    }

    /// <summary>
    /// Opens a <see cref="Form"/> showing how the <see cref="Report"/> would look if printed.
    /// </summary>
    public void PrintPreview()
    {
      // The flag is cleared explicitly because this path does not call ResetReportProgression;
      // with the flag false, OnGenerateReportProgression creates no progress form.
      m_showProgressionDialog = false;
      using( PrintDialog printDlg = new PrintDialog() )
      {
        using( PrintDocument document = this.CreatePrintDocument() )
        {
          document.PrintController = new StandardPrintController();

          PrinterSettings printerSettings = document.PrinterSettings;
          printerSettings.FromPage = ( printerSettings.MinimumPage < 1 ) ? 1 : printerSettings.MinimumPage;
          printerSettings.ToPage = printerSettings.MaximumPage;

          printDlg.Document = document;
          printDlg.AllowSelection = false;
          printDlg.AllowSomePages = true;

          // The print dialog comes first so the user picks the printer and page range that the
          // preview then renders.
          if( printDlg.ShowDialog() == DialogResult.OK )
          {
            using( PrintPreviewDialog printPreviewDlg = new PrintPreviewDialog() )
            {
              printPreviewDlg.Document = document;
              printPreviewDlg.WindowState = FormWindowState.Maximized;
              printPreviewDlg.ShowDialog();
            }
          }
        }

      }
    }

    /// <summary>
    /// Opens a <see cref="Form"/> showing how the <see cref="Report"/> would look if printed,
    /// using the specified <see cref="PrinterSettings"/>.
    /// </summary>
    /// <param name="printerSettings">An instance of <see cref="PrinterSettings"/> that represents the printer settings to use</param>
    public void PrintPreview( PrinterSettings printerSettings )
    {
      // No print dialog is shown on this path; the preview uses a copy of the given settings as
      // they stand.
      m_showProgressionDialog = false;

      using( PrintDocument document = this.CreatePrintDocument() )
      {
        document.PrintController = new StandardPrintController();
        document.PrinterSettings = (PrinterSettings)printerSettings.Clone();
        document.DefaultPageSettings = (PageSettings)printerSettings.DefaultPageSettings.Clone();

        using( PrintPreviewDialog printPreviewDlg = new PrintPreviewDialog() )
        {
          printPreviewDlg.Document = document;
          printPreviewDlg.ShowDialog();
        }
      }
    }

    /// <summary>
    /// Exports the report to the specified filename using the specified <see cref="ExportFormat"/>.
    /// </summary>
    /// <param name="fileName">The name of the file that will contain the exported report.</param>
    /// <param name="format">The <see cref="ExportFormat"/> in which to export the report.</param>
    /// <param name="overwrite">Value indicating whether an existing file can be overwritten.</param>
    /// <param name="showProgressionDialog">
    /// Value indicating whether the progression dialog should be shown
    /// during the creation of the report.
    /// </param>
    public void Export( string fileName, ExportFormat format, bool overwrite, bool showProgressionDialog )
    {
      this.Export( fileName, format, overwrite, showProgressionDialog, null );
    }

    /// <summary>
    /// Exports the report to the specified filename using the specified <see cref="ExportFormat"/>.
    /// </summary>
    /// <param name="fileName">The name of the file that will contain the exported report.</param>
    /// <param name="format">The <see cref="ExportFormat"/> in which to export the report.</param>
    /// <param name="overwrite">Value indicating whether an existing file can be overwritten.</param>
    /// <param name="showProgressionDialog">
    /// Value indicating whether the progression dialog should be shown
    /// during the creation of the report.
    /// </param>
    /// <param name="exportSettings">An ExportSettings object specifying additional settings to use during the export of the report.</param>
    public void Export( string fileName, ExportFormat format, bool overwrite, bool showProgressionDialog, ExportSettings exportSettings )
    {
      // The file name is checked before any progression state is touched, so argument errors leave
      // the report's fields unchanged.
      if( fileName == null )
        throw new ArgumentNullException( "fileName" );
      if( fileName.Length == 0 )
        throw new ArgumentException( "A filename must be specified.", "fileName" );

      try
      {
        this.ResetReportProgression();
        m_showProgressionDialog = showProgressionDialog;

        ExportPrintDocument document = null;

        // The format decides the document type. HTML and PDF documents take the file name
        // directly, while JPEG and TIFF use a plain export document whose print controller writes
        // the image file. An ExportFormat value not listed here leaves document null.
        switch( format )
        {
          case ExportFormat.Html:
            document = new HTML4ExportPrintDocument( null, null, fileName );
            this.InitializePrintDocument( document );
            break;

          case ExportFormat.Pdf:
            PdfExportPrintDocument pdfDocument = new PdfExportPrintDocument( null, null, fileName );
            document = pdfDocument;
            this.InitializePrintDocument( document );

            // PDF-only options are read only when exportSettings is actually a PdfExportSettings;
            // a settings object of any other type is ignored here.
            PdfExportSettings pdfSettings = exportSettings as PdfExportSettings;

            if( pdfSettings != null )
            {
              if( pdfSettings.IsUseCompressionDefined )
                pdfDocument.UseCompression = pdfSettings.UseCompression;

              if( pdfSettings.IsEncryptionPasswordDefined )
                pdfDocument.EncryptionPassword = pdfSettings.EncryptionPassword;
            }
            break;

          case ExportFormat.Jpeg:
            document = new ExportPrintDocument( null, null );
            this.InitializePrintDocument( document );

            ImageExportSettings jpegSettings = exportSettings as ImageExportSettings;
            // Resolution defaults to Medium when no settings are given or they are not
            // ImageExportSettings; the enum value is passed to the controller as an int.
            ImageExportResolution jpegResolution = (jpegSettings != null) ? jpegSettings.Resolution : ImageExportResolution.Medium;

            document.PrintController = new JpegPrintController( fileName, (int)jpegResolution );
            break;

          case ExportFormat.Tiff:
            document = new ExportPrintDocument( null, null );
            this.InitializePrintDocument( document );

            ImageExportSettings tiffSettings = exportSettings as ImageExportSettings;
            ImageExportResolution tiffResolution = (tiffSettings != null) ? tiffSettings.Resolution : ImageExportResolution.Medium;

            document.PrintController = new TiffPrintController( fileName, (int)tiffResolution );
            break;
        }

        // Applied after InitializePrintDocument, so these export settings overwrite any landscape,
        // margin or paper size taken from the grid's ReportSettings.
        if( exportSettings != null )
        {
          if( exportSettings.IsLandscapeDefined )
            document.DefaultPageSettings.Landscape = exportSettings.Landscape;

          if( exportSettings.IsMarginsDefined )
            document.DefaultPageSettings.Margins = exportSettings.Margins;

          if( exportSettings.IsPaperSizeDefined )
            document.DefaultPageSettings.PaperSize = exportSettings.PaperSize;

          if( exportSettings.IsTitleDefined )
            document.DocumentName = exportSettings.Title;
        }

        // Stamps a fixed generator string into the exported document's metadata.
        document.Generator = "Xceed Grid for WinForms 4.3";

        if( exportSettings != null )
        {
          if( exportSettings.IsAuthorDefined )
            document.Author = exportSettings.Author;

          if( exportSettings.IsDescriptionDefined )
            document.Description = exportSettings.Description;

          if( exportSettings.IsKeywordsDefined )
            document.Keywords = exportSettings.Keywords;

          // A page range is applied only when both ends are defined, positive and in order. For
          // example, 3 to 5 exports pages 3–5, while 5 to 3 or 0 to 2 leaves the whole document
          // selected.
          if( exportSettings.IsFromPageDefined && exportSettings.IsToPageDefined )
          {
            int fromPage = exportSettings.FromPage;
            int toPage = exportSettings.ToPage;

            if( fromPage > 0 && toPage > 0 && fromPage <= toPage )
            {
              document.PrinterSettings.PrintRange = PrintRange.SomePages;
              document.PrinterSettings.FromPage = fromPage;
              document.PrinterSettings.ToPage = toPage;
            }
          }
        }

        // Closes the progress form as soon as printing ends; the finally block repeats the close
        // for failure paths.
        document.EndPrint += new PrintEventHandler( this.Document_EndPrint );

        document.Print();
      }
      finally
      {
        this.ResetProgressionForm();
        m_showProgressionDialog = false;
      }
    }

    /// <summary>
    /// Set by GetHeaderFooterText when a header or footer asks for TOTALPAGES, and reset at the
    /// start of CreateReport; Document_BeginPrint reads it.
    /// </summary>
    internal bool ContainsTotalPagesRequest
    {
      get
      {
        return m_containsTotalPagesRequest;
      }
    }

    /// <summary>
    /// Called while the report is generated; it turns status, page or row signals into throttled
    /// progress events and returns the resulting Cancel value, or false when no event was raised
    /// this call.
    /// </summary>
    internal bool ReportRowProgression( GenerateReportStatus status, int pageNumber, bool isPageInfinite )
    {
      GenerateReportProgressionEventArgs progressionArgs = null;

      // The counting mode is chosen on the first call after a reset, or while the value is still
      // 0: rows are counted when the page is infinite, otherwise the page number is reported.
      if( m_reportProgressionValue == 0 )
        m_progressionValueType = isPageInfinite ? ProgressionValueType.RowNumber : ProgressionValueType.PageNumber;

      // A status change, or the very first call, always produces an event.
      bool valueChanged = ( m_currentStatus != status ) || ( m_reportProgressionValue == 0 );
      m_currentStatus = status;

      if( m_progressionValueType == ProgressionValueType.PageNumber )
      {
        // Page mode raises an event only when the status or the page number changes, so repeated
        // calls for the same page stay quiet.
        if( valueChanged || m_reportProgressionValue != pageNumber )
        {
          m_reportProgressionValue = pageNumber;
          progressionArgs = new GenerateReportProgressionEventArgs( status, m_reportProgressionValue, ProgressionValueType.PageNumber );
        }
      }
      else
      {
        // Row mode restarts its count at each new status, so the value reported is the number of
        // rows seen under the current status.
        if( valueChanged )
          m_reportProgressionValue = 0;

        m_reportProgressionValue++;

        // For example, a new status reports row 1, then nothing until rows 25, 50 and 75, because
        // RowProgressionIncrement is 25.
        if( valueChanged || ( m_reportProgressionValue % Report.RowProgressionIncrement ) == 0 )
          progressionArgs = new GenerateReportProgressionEventArgs( status, m_reportProgressionValue, ProgressionValueType.RowNumber );
      }

      if( progressionArgs != null )
      {
        this.OnGenerateReportProgression( progressionArgs );

        return progressionArgs.Cancel;
      }

      return false;
    }

    /// <summary>
    /// Builds the whole paper report from the grid and the style sheet. Layout properties start
    /// from the sheet's Grid style, and the grid's own ReportStyle is merged in afterwards.
    /// </summary>
    private Xceed.Reporting.Paper.Report CreateReport()
    {
      ReportStyleSheet reportStyleSheet = this.ReportStyleSheet;
      PropertyManager gridProperties = new PropertyManager( reportStyleSheet.Grid );

      var group = new VerticalGroup();

      var page = new Xceed.Reporting.Paper.Page( group );
      page.RendererType = typeof( PageRenderer );

      var report = new InternalReport( gridProperties, page );

      // Both flags describe one report build, so they are cleared before the header and footer
      // text is parsed and before rendering can set them again.
      m_pageHeaderFooterRenderCanceled = false;
      m_containsTotalPagesRequest = false;

      // Zero spacing keeps rows flush. The tag lets FindMainGroup pick this group out of a
      // renderer list, and MainGroupRenderer reports page cut-offs for it.
      group.Spacing = Report.DefaultVerticalSpacingList;
      group.Tag = Report.MainGroupTag;
      group.RendererType = typeof( MainGroupRenderer );

      Xceed.Reporting.Paper.Group headerMarginGroup = this.CreateHeaderFooter( reportStyleSheet.PageHeader );
      // CreateHeaderFooter returns null when the header has nothing to show, and then no header
      // band is added.
      if( headerMarginGroup != null )
        page.Borders.AddVerticalHeader( headerMarginGroup );

      GridControlReportStyle controlStyle = m_gridControl.IsReportStyleDefined ? m_gridControl.ReportStyle : null;

      if( controlStyle != null )
      {
        // The grid's own style is merged into each row-type table after the style sheet's values,
        // and only for the row types the grid marks as defined.
        PropertyManager.UpdatePropertyTable( gridProperties.BodyRow, controlStyle );

        if( controlStyle.IsHeaderRowDefined )
          PropertyManager.UpdatePropertyTable( gridProperties.HeaderRow, controlStyle.HeaderRow );

        if( controlStyle.IsFooterRowDefined )
          PropertyManager.UpdatePropertyTable( gridProperties.FooterRow, controlStyle.FooterRow );

        if( controlStyle.IsGroupManagerRowDefined )
          PropertyManager.UpdatePropertyTable( gridProperties.GroupManagerRow, controlStyle.GroupManagerRow );

        if( controlStyle.IsColumnManagerRowDefined )
          PropertyManager.UpdatePropertyTable( gridProperties.ColumnManagerRow, controlStyle.ColumnManagerRow );

        if( controlStyle.IsSummaryRowDefined )
          PropertyManager.UpdatePropertyTable( gridProperties.SummaryRow, controlStyle.SummaryRow );
      }

      // Fill layout turns on AutoFit and hooks an AutoFitHandler to renderer creation of the main
      // group.
      if( m_gridControl.ReportSettings.ColumnLayout == ColumnLayout.Fill )
      {
        gridProperties.AutoFit = true;

        var autoFitHandler = new AutoFitHandler( m_gridControl, gridProperties );
        group.CreatingElementRenderer += new ElementRendererEventHandler( autoFitHandler.CreatingElementRenderer );
      }

      // Must run before the clones below: it moves the background onto the page and trims
      // non-ambient body values, so the fixed rows are copied from the trimmed properties.
      Report.ApplyGridBackground( page.Borders, gridProperties );

      // A clone keeps the fixed-header overrides, from the sheet first and then the grid style,
      // from leaking into the body group properties.
      var cloned = gridProperties.Clone();

      if( reportStyleSheet.Grid.IsFixedHeaderRowDefined )
        PropertyManager.UpdatePropertyTable( cloned.BodyRow, reportStyleSheet.Grid.FixedHeaderRow );

      if( ( controlStyle != null ) && controlStyle.IsFixedHeaderRowDefined )
        PropertyManager.UpdatePropertyTable( cloned.BodyRow, controlStyle.FixedHeaderRow );

      // Fixed header rows go above the body with no indentation.
      this.AddRowList( group.Elements, group, m_gridControl.FixedHeaderRows, RowLocation.BodyBefore, cloned, false );

      GroupBase baseGroup = null;

      // The body starts at the level that holds the top groups: the data-row template's parent
      // when the grid has no groups, otherwise the first group's parent.
      if( m_gridControl.Groups.Count == 0 )
        baseGroup = ( (DataRow)m_gridControl.DataRowTemplate ).ParentGroup;
      else
        baseGroup = ( (GroupBase)m_gridControl.Groups[ 0 ] ).ParentGroup;

      // masterGrid true makes the top-level group list reset its expression whenever a renderer is
      // created.
      this.PopulateGroup( group, baseGroup, group.Elements, gridProperties, true );


      // A fresh clone of the body properties for the fixed footer rows, built the same way as the
      // header clone.
      cloned = gridProperties.Clone();

      if( reportStyleSheet.Grid.IsFixedFooterRowDefined )
        PropertyManager.UpdatePropertyTable( cloned.BodyRow, reportStyleSheet.Grid.FixedFooterRow );

      if( ( controlStyle != null ) && controlStyle.IsFixedFooterRowDefined )
        PropertyManager.UpdatePropertyTable( cloned.BodyRow, controlStyle.FixedFooterRow );

      this.AddRowList( group.Elements, group, m_gridControl.FixedFooterRows, RowLocation.BodyAfter, cloned, false );

      Xceed.Reporting.Paper.Group footerMarginGroup = this.CreateHeaderFooter( reportStyleSheet.PageFooter );
      if( footerMarginGroup != null )
        page.Borders.AddVerticalFooter( footerMarginGroup );

      return report;
    }

    /// <summary>
    /// Builds one page header or footer band. Margins become top and bottom spacer borders, the
    /// background image and colour become layers, and the left, center and right elements become
    /// labels; null means there is nothing to show.
    /// </summary>
    private Xceed.Reporting.Paper.Group CreateHeaderFooter( HeaderFooter headerFooter )
    {
      // Returns early when no element is defined, there is no background image and MinHeight is 0.
      if( !headerFooter.IsLeftElementDefined && !headerFooter.IsCenterElementDefined && !headerFooter.IsRightElementDefined && headerFooter.BackgroundImage == null && headerFooter.MinHeight == 0 )
        return null;

      Xceed.Reporting.Paper.Group group = new HorizontalGroup();
      int topMargin = headerFooter.TopMargin;

      if( topMargin > 0 )
      {
        group.Borders.AddTopBorder(
          new Spacer( new SizeLimits( 0d, topMargin, double.NaN, topMargin, 0d, 0d ) )
          , 0f, true );
      }

      int bottomMargin = headerFooter.BottomMargin;

      if( bottomMargin > 0 )
      {
        group.Borders.AddBottomBorder(
          new Spacer( new SizeLimits( 0d, bottomMargin, double.NaN, bottomMargin, 0d, 0d ) )
          , 0f, true );
      }

      if( headerFooter.BackgroundImage != null )
      {
        group.Borders.Add(
          CreateImageLayer(
            headerFooter.BackgroundImage
            , headerFooter.BackgroundImageStyle
            , headerFooter.BackgroundImageAlignment
            , headerFooter.MinHeight
            , headerFooter.MaxHeight
            , headerFooter.PreserveImageAspectRatio )
            );
      }

      // A fully transparent back colour (alpha 0) adds no fill layer.
      if( headerFooter.BackColor.A > 0 )
        group.Borders.AddLayer( new Fill( headerFooter.BackColor ) );

      if( headerFooter.IsTopBorderDefined && ( headerFooter.TopBorder.Thickness != ReportLineThickness.None ) )
        group.Borders.AddTopBorder( RowBordersExpression.GetGridLine( headerFooter.TopBorder ), 0f, true );

      if( headerFooter.IsBottomBorderDefined && ( headerFooter.BottomBorder.Thickness != ReportLineThickness.None ) )
        group.Borders.AddBottomBorder( RowBordersExpression.GetGridLine( headerFooter.BottomBorder ), 0f, true );

      if( headerFooter.MinHeight > 0 )
        group.MinHeight = headerFooter.MinHeight;

      // Any non-negative MaxHeight is applied, including 0; negative values leave the height
      // unlimited.
      if( headerFooter.MaxHeight >= 0 )
        group.MaxHeight = headerFooter.MaxHeight;

      bool leftPresent = headerFooter.IsLeftElementDefined;

      if( leftPresent )
      {
        HeaderFooterElement leftElement = headerFooter.LeftElement;
        // A defined element still counts as absent when it has neither an image nor text.
        leftPresent = ( leftElement.Image != null ) || ( leftElement.TextFormat.Length > 0 );
      }

      bool centerPresent = headerFooter.IsCenterElementDefined;

      if( centerPresent )
      {
        HeaderFooterElement centerElement = headerFooter.CenterElement;
        centerPresent = ( centerElement.Image != null ) || ( centerElement.TextFormat.Length > 0 );
      }

      bool rightPresent = headerFooter.IsRightElementDefined;

      if( rightPresent )
      {
        HeaderFooterElement rightElement = headerFooter.RightElement;
        rightPresent = ( rightElement.Image != null ) || ( rightElement.TextFormat.Length > 0 );
      }

      // When the center is shown with only one side, the other side gets a slot too. For example,
      // center plus right gives left true and numValues 3; center alone stays at 1, and left plus
      // right without center stays at 2.
      if( !leftPresent )
        leftPresent = centerPresent && rightPresent;
      if( !rightPresent )
        rightPresent = centerPresent && leftPresent;

      // The slot count is passed to each label's width expression.
      int numValues = ( leftPresent ? 1 : 0 ) + ( centerPresent ? 1 : 0 ) + ( rightPresent ? 1 : 0 );

      if( leftPresent )
        group.Elements.Add( this.CreateHeaderFooterElement( headerFooter, headerFooter.LeftElement, HorizontalAlignment.Left, numValues ) );

      if( centerPresent )
        group.Elements.Add( this.CreateHeaderFooterElement( headerFooter, headerFooter.CenterElement, HorizontalAlignment.Center, numValues ) );

      if( rightPresent )
        group.Elements.Add( this.CreateHeaderFooterElement( headerFooter, headerFooter.RightElement, HorizontalAlignment.Right, numValues ) );

      // With no elements but a positive MinHeight, the spacer gives the band its height.
      if( headerFooter.MinHeight > 0 && numValues == 0 )
      {
        //We need a spacer to initialize the height.
        Spacer spacer = new Spacer();
        spacer.Height = headerFooter.MinHeight;

        group.Elements.Add( spacer );
      }

      // This can happen only when MinHeight is 0, there is no background image and no element has
      // content.
      if( ( group.Elements.Count <= 0 ) && ( headerFooter.BackgroundImage == null ) )
        return null;

      return group;
    }

    /// <summary>
    /// Turns one header or footer element into a word-wrapping label. Text, format provider,
    /// vertical alignment, font and colour come from the element first and fall back to the header
    /// or footer.
    /// </summary>
    private Element CreateHeaderFooterElement( HeaderFooter headerFooter, HeaderFooterElement element, Xceed.Grid.HorizontalAlignment alignment, int elementCount )
    {
      if( element == null )
        throw new ArgumentNullException( "element" );

      Xceed.Reporting.Paper.Label label = new MultiLineLabel( "" );

      // The element's format provider wins and the header or footer's is the fallback; both may be
      // null, and GetHeaderFooterText then uses the current culture for dates.
      IFormatProvider formatProvider = element.FormatProvider == null ? headerFooter.FormatProvider : element.FormatProvider;

      // Text is pre-expanded once now; the remaining %variables% are handed to
      // HeaderFooterTextExpression together with the provider.
      label.TextExpression = new HeaderFooterTextExpression( this, formatProvider, this.GetHeaderFooterText( formatProvider, element ) );
      label.FavorPhysicalHeight = true;
      label.WidthExpression = new HeaderFooterElementWidthExpression( elementCount );
      label.ClipPartialLine = true;
      label.WordWrap = true;
      label.Trimming = StringTrimming.EllipsisWord;

      Xceed.Grid.VerticalAlignment verticalAlignment = headerFooter.VerticalAlignment;
      // Default on the element defers to the header or footer's alignment; below, Default is
      // treated like Top.
      if( element.VerticalAlignment != Xceed.Grid.VerticalAlignment.Default )
        verticalAlignment = element.VerticalAlignment;

      if( element.Image != null )
      {
        // The slot position and vertical alignment pick the image anchor. For example, Center
        // vertical in the Right slot gives MiddleRight.
        ContentAlignment imageAlignment = ContentAlignment.TopLeft;

        switch( verticalAlignment )
        {
          case Xceed.Grid.VerticalAlignment.Top:
          case Xceed.Grid.VerticalAlignment.Default:
            switch( alignment )
            {
              case Xceed.Grid.HorizontalAlignment.Left:
                imageAlignment = ContentAlignment.TopLeft;
                break;
              case Xceed.Grid.HorizontalAlignment.Center:
                imageAlignment = ContentAlignment.TopCenter;
                break;
              case Xceed.Grid.HorizontalAlignment.Right:
                imageAlignment = ContentAlignment.TopRight;
                break;
            }
            break;
          case Xceed.Grid.VerticalAlignment.Center:
            switch( alignment )
            {
              case Xceed.Grid.HorizontalAlignment.Left:
                imageAlignment = ContentAlignment.MiddleLeft;
                break;
              case Xceed.Grid.HorizontalAlignment.Center:
                imageAlignment = ContentAlignment.MiddleCenter;
                break;
              case Xceed.Grid.HorizontalAlignment.Right:
                imageAlignment = ContentAlignment.MiddleRight;
                break;
            }
            break;
          case Xceed.Grid.VerticalAlignment.Bottom:
            switch( alignment )
            {
              case Xceed.Grid.HorizontalAlignment.Left:
                imageAlignment = ContentAlignment.BottomLeft;
                break;
              case Xceed.Grid.HorizontalAlignment.Center:
                imageAlignment = ContentAlignment.BottomCenter;
                break;
              case Xceed.Grid.HorizontalAlignment.Right:
                imageAlignment = ContentAlignment.BottomRight;
                break;
            }
            break;
        }

        // The image uses the band's height limits and never preserves aspect ratio, unlike the
        // band background.
        label.Borders.Add( CreateImageLayer( element.Image, element.ImageStyle, imageAlignment, headerFooter.MinHeight, headerFooter.MaxHeight, false ) );
      }


      switch( alignment )
      {
        case Xceed.Grid.HorizontalAlignment.Left:
          label.HorizontalAlignment = StringAlignment.Near;
          break;
        case Xceed.Grid.HorizontalAlignment.Center:
          label.HorizontalAlignment = StringAlignment.Center;
          break;
        case Xceed.Grid.HorizontalAlignment.Right:
          label.HorizontalAlignment = StringAlignment.Far;
          break;
      }

      switch( verticalAlignment )
      {
        case Xceed.Grid.VerticalAlignment.Top:
        case Xceed.Grid.VerticalAlignment.Default:
          label.VerticalAlignment = StringAlignment.Near;
          break;
        case Xceed.Grid.VerticalAlignment.Center:
          label.VerticalAlignment = StringAlignment.Center;
          break;
        case Xceed.Grid.VerticalAlignment.Bottom:
          label.VerticalAlignment = StringAlignment.Far;
          break;
      }

      // Font falls back from the element to the header or footer, then to DefaultFont.
      if( element.Font == null )
      {
        if( headerFooter.Font == null )
          label.Font = Report.DefaultFont;
        else
          label.Font = headerFooter.Font;
      }
      else
      {
        label.Font = element.Font;
      }

      // An empty element colour defers to the header or footer colour when its alpha is above 0;
      // otherwise the label keeps its own default colour.
      if( element.ForeColor.IsEmpty )
      {
        if( headerFooter.ForeColor.A > 0 )
          label.Color = headerFooter.ForeColor;
      }
      else
      {
        label.Color = element.ForeColor;
      }

      return label;
    }

    /// <summary>
    /// Expands %NAME% tokens in an element's TextFormat. Plain text is copied as is, and "%%" stays
    /// "%%"; for example, "50%% done" is unchanged. DATETIME is replaced now, and other names the
    /// regex accepts are kept as %NAME% for later expansion. Text between percent signs that the
    /// regex rejects is dropped.
    /// </summary>
    private string GetHeaderFooterText( IFormatProvider formatProvider, HeaderFooterElement element )
    {
      string textFormat = element.TextFormat;

      StringBuilder variableText = new StringBuilder( textFormat.Length );
      int offset = 0;

      int prefixMark = textFormat.IndexOf( '%' );

      while( prefixMark != -1 )
      {
        variableText.Append( textFormat.Substring( offset, prefixMark - offset ) );

        offset = prefixMark + 1;
        prefixMark = textFormat.IndexOf( '%', offset );

        // An opening % without a closing one throws. For example, "Page %PAGE" fails here.
        if( prefixMark == -1 )
          throw new Xceed.Grid.GridInternalException( "The TextFormat property value of one of the HeaderFooter element is set to an unexpected value : " + textFormat + "." );

        if( prefixMark == offset )
        {
          variableText.Append( "%%" );
        }
        else
        {
          string variable = textFormat.Substring( offset, prefixMark - offset );

          Match match = HeaderFooterTextExpression.VariableRegEx.Match( variable );

          if( match.Success )
          {
            // Names are upper-cased invariantly, so %datetime% and %DATETIME% behave alike.
            string variableName = match.Result( "${FctName}" ).ToUpper( CultureInfo.InvariantCulture );
            string variableFormat = match.Result( "${Format}" );

            if( variableName == "DATETIME" )
            {
              string formatedVariableText;

              // The date is formatted with the given format, or "d" when none is given, using the
              // provider or else the current culture's date format. For example, "%DATETIME:yyyy%"
              // would give only the year, if the regex splits Format that way.
              if( formatProvider != null )
              {
                if( variableFormat.Length > 0 )
                  formatedVariableText = string.Format( formatProvider, "{0:" + variableFormat + "}", DateTime.Now );
                else
                  formatedVariableText = string.Format( formatProvider, "{0:d}", DateTime.Now );
              }
              else
              {
                if( variableFormat.Length > 0 )
                  formatedVariableText = string.Format( System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat, "{0:" + variableFormat + "}", DateTime.Now );
                else
                  formatedVariableText = string.Format( System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat, "{0:d}", DateTime.Now );
              }

              // Handlers of QueryVariableText can replace the formatted date; whatever
              // VariableText holds afterwards is inserted.
              QueryVariableTextEventArgs eventArgs = new QueryVariableTextEventArgs( formatProvider, variableFormat, 0, 0, variableName, formatedVariableText );

              this.OnQueryVariableText( eventArgs );

              variableText.Append( eventArgs.VariableText );
            }
            else
            {
              // A total-pages request is only noted here; Document_BeginPrint uses the flag to
              // enable total-page calculation.
              if( variableName == "TOTALPAGES" )
                m_containsTotalPagesRequest = true;

              variableText.Append( "%" + variable + "%" );
            }
          }
        }

        // Skips the closing %, so the next search looks for the following opening mark.
        offset = prefixMark + 1;
        prefixMark = textFormat.IndexOf( '%', offset );
      }

      // Appends the text after the last token, or the whole string when it had no %.
      variableText.Append( textFormat.Substring( offset ) );

      return variableText.ToString();
    }

    /// <summary>
    /// Adds one repeat element that renders every row in rowList. A shared IndexForExpression
    /// counter tells each per-row expression which row it is handling. An empty list adds nothing.
    /// </summary>
    internal void AddRowList( System.Collections.IList groupElements, Element containingElement, System.Collections.IList rowList, RowLocation rowLocation, PropertyManager properties, bool shouldIndent )
    {
      if( rowList.Count == 0 )
        return;

      IndexForExpression forCounter = new IndexForExpression( rowList.Count );

      bool isThereDetailGrids = false;

      if( rowLocation == RowLocation.BodyItems )
      {
        // Only body items are checked, and only through the first row, so either every row in the
        // list gets the detail-grid layout or none does; the rows must be DataRow instances.
        isThereDetailGrids = ( ( (DataRow)rowList[ 0 ] ).DetailGrids ).Count > 0;
      }

      if( isThereDetailGrids )
      {
        // With detail grids, each row becomes a vertical group whose elements (the row and its
        // detail grids) come from DetailGridCreatorExpression, reusing the group's visibility
        // expression.
        var verticalGroupForDetailGrids = new ReportVerticalGroup();
        verticalGroupForDetailGrids.Spacing = Report.DefaultVerticalSpacingList;
        verticalGroupForDetailGrids.VisibleExpression = new RowVisibleExpression( forCounter, rowList, RowLocation.BodyItems, properties );
        verticalGroupForDetailGrids.ElementsExpression = new DetailGridCreatorExpression( forCounter, rowList, this, verticalGroupForDetailGrids.VisibleExpression, properties );

        var repeatGroup = new RepeatElement( forCounter, verticalGroupForDetailGrids );
        repeatGroup.Spacing = Report.DefaultVerticalSpacingList;
        repeatGroup.Tag = rowLocation;
        groupElements.Add( repeatGroup );
      }
      else
      {
        // Without detail grids, one ReportRow template is repeated, with its cells, repeat-with
        // link, visibility, borders and height limits computed per index.
        var body = new ReportRow( this );

        body.ElementsExpression = new RowCreatorExpression( forCounter, rowList, this, rowLocation, properties );
        body.RepeatWithExpression = new RowRepeatWithExpression( forCounter, rowList, rowLocation, properties, containingElement );
        body.VisibleExpression = new RowVisibleExpression( forCounter, rowList, rowLocation, properties );
        body.BordersExpression = new RowBordersExpression( forCounter, rowList, rowLocation, body.VisibleExpression, properties, shouldIndent );
        body.MaxHeightExpression = new RowMaxHeightExpression( forCounter, rowList, rowLocation, properties );
        body.MinHeightExpression = new RowMinHeightExpression( forCounter, rowList, rowLocation, properties );
        // A row keeps its own height: the room left on a page (its last) is not shared out to the rows.
        body.Weight = 0.0;

        var repeatBody = new RepeatElement( forCounter, body );
        repeatBody.Spacing = Report.DefaultVerticalSpacingList;
        // The row location is stored as the tag; FindMainGroup tells the main group apart by
        // comparing tags with MainGroupTag.
        repeatBody.Tag = rowLocation;
        groupElements.Add( repeatBody );
      }
    }

    /// <summary>
    /// Builds a repeat element over the child groups of gridGroup. Each instance is a vertical
    /// group whose contents, visibility, keep-together and borders come from expressions sharing
    /// one counter, and GroupListExpression drives the repeated template.
    /// </summary>
    internal RepeatElement CreateGroup( GroupBase gridGroup, PropertyManager properties )
    {
      var groups = gridGroup.Groups;
      var forCounter = new IndexForExpression( groups.Count );

      var group = new ReportVerticalGroup();

      // The next level's properties come from the detail grid itself when gridGroup is one,
      // otherwise from the grid that owns it.
      PropertyManager clonedProperties = properties.CreateNextGroupPropertyManager( ( gridGroup is DetailGrid ? (DetailGrid)gridGroup : gridGroup.ParentGrid ) );
      group.ElementsExpression = new GroupCreatorExpression( forCounter, groups, this, clonedProperties );
      group.VisibleExpression = new GroupVisibleExp( forCounter, groups, clonedProperties );
      group.KeepTogetherExpression = new GroupKeepTogetherExpression( forCounter, groups, clonedProperties );
      group.BordersExpression = new GroupBordersExpression( forCounter, groups, group.VisibleExpression, clonedProperties );
      group.Spacing = Report.DefaultVerticalSpacingList;

      return new RepeatElement( forCounter ) { ElementExpression = new GroupListExpression( forCounter, groups, group, clonedProperties ), Spacing = Report.DefaultVerticalSpacingList };
    }

    /// <summary>
    /// Adds one grid level in a fixed order: header rows, then subgroups (or the sorted data rows
    /// when there are none), then footer rows. Only Xceed.Grid.Group levels are indented.
    /// </summary>
    internal void PopulateGroup( Element containingElement, GroupBase gridGroup, ElementCollection targetList, PropertyManager properties, bool masterGrid )
    {
      bool shouldIndent = ( gridGroup is Xceed.Grid.Group );

      if( gridGroup.HeaderRows.Count > 0 )
        this.AddRowList( targetList, containingElement, gridGroup.HeaderRows, RowLocation.GroupsFirst, properties, shouldIndent );

      if( gridGroup.Groups.Count > 0 )
      {
        var collapsed = properties.GetValue( RowLocation.BodyItems, PropertyManager.Collapsed );

        // Subgroups are added only when Collapsed is unset or equals FalseValue. Any other value
        // leaves just the header and footer rows, with no subgroups and no data rows.
        if( ( collapsed == null ) || ( collapsed == PropertyManager.FalseValue ) )
        {
          var groupListCreator = this.CreateGroup( gridGroup, properties );

          if( masterGrid )
          {
            // The top-level list resets its GroupListExpression whenever a renderer is created for
            // it.
            groupListCreator.CreatingElementRenderer += new ElementRendererEventHandler( this.groupListCreator_CreatingElementRenderer );
          }
          else
          {
            // Nested grids get a left spacer, sized from the body row's SideMarginWidth or else
            // the group default; 0 or less adds no spacer.
            int sideMarginWidth = GroupReportStyleDefaults.SideMarginWidth;

            if( properties.BodyRow.Contains( PropertyManager.SideMarginWidth ) )
              sideMarginWidth = (int)properties.BodyRow[ PropertyManager.SideMarginWidth ];

            if( sideMarginWidth > 0 )
            {
              Spacer spacer = new Spacer();
              spacer.Width = sideMarginWidth;
              groupListCreator.Borders.Add( new LeftBorder( spacer, 0f ) );
            }
          }

          targetList.Add( groupListCreator );
        }
      }
      else
      {
        // Sorted data rows are used only at a level with no subgroups.
        this.AddRowList( targetList, containingElement, gridGroup.GetSortedDataRows( false ), RowLocation.BodyItems, properties, shouldIndent );
      }

      if( gridGroup.FooterRows.Count > 0 )
        this.AddRowList( targetList, containingElement, gridGroup.FooterRows, RowLocation.GroupsLast, properties, shouldIndent );
    }

    /// <summary>
    /// Moves the grid's background image and colour onto the given borders, using the page
    /// background on a PageBorderCollection, then strips non-ambient body values from the grid
    /// properties.
    /// </summary>
    internal static void ApplyGridBackground( IList borders, PropertyManager gridProperties )
    {
      object propertyValue = null;

      propertyValue = gridProperties.GetValue( RowLocation.BodyItems, PropertyManager.BackgroundImage );

      PageBorderCollection pageBorderCollection = borders as PageBorderCollection;

      if( propertyValue != null )
      {
        System.Drawing.Image image = (System.Drawing.Image)propertyValue;
        // Alignment and style fall back to the grid style defaults when the properties hold no
        // value.
        ContentAlignment backgroundImageAlignment = GridReportStyleDefaults.BackgroundImageAlignment;
        ImageStyle backgroundImageStyle = GridReportStyleDefaults.BackgroundImageStyle;

        propertyValue = gridProperties.GetValue( RowLocation.BodyItems, PropertyManager.BackgroundImageAlignment );

        if( propertyValue != null )
          backgroundImageAlignment = (ContentAlignment)propertyValue;

        propertyValue = gridProperties.GetValue( RowLocation.BodyItems, PropertyManager.BackgroundImageStyle );

        if( propertyValue != null )
          backgroundImageStyle = (ImageStyle)propertyValue;

        // Passing -1 sets no height limits, since CreateImageLayer only applies positive values.
        Layer layer = CreateImageLayer( image, backgroundImageStyle, backgroundImageAlignment, -1, -1, false );

        if( pageBorderCollection != null )
          pageBorderCollection.AddBackgroundLayer( layer );
        else
          borders.Add( layer );
      }

      propertyValue = gridProperties.GetValue( RowLocation.BodyItems, PropertyManager.BackColor );

      if( propertyValue != null )
      {
        // The colour layer is added after the image layer.
        Layer layer = new Layer( new Fill( (Color)propertyValue ) );

        if( pageBorderCollection != null )
          pageBorderCollection.AddBackgroundLayer( layer );
        else
          borders.Add( layer );
      }

      //Remove properties containing default values because Grid props
      //have the lowest priority.
      gridProperties.RemoveNonAmbientProperties( RowLocation.BodyItems );
    }

    /// <summary>
    /// Wraps an image in a layer sized by style. Stretch scales freely from zero to unbounded,
    /// starting at image size; Tile repeats the image over an unbounded area; Normal keeps a fixed
    /// size at least as large as the image. Positive min and max heights are applied in every
    /// style.
    /// </summary>
    internal static Layer CreateImageLayer( System.Drawing.Image image, ImageStyle imageStyle, ContentAlignment imageAlignment, int minHeight, int maxHeight, bool preserveAspectRatio )
    {
      Xceed.Reporting.Paper.Image reportImage = new Xceed.Reporting.Paper.Image( image );

      switch( imageStyle )
      {
        case ImageStyle.Stretch:
          reportImage.ImageSizing = ImageSizing.Flexible;

          if( minHeight > 0 )
            reportImage.MinHeight = minHeight;

          if( maxHeight > 0 )
            reportImage.MaxHeight = maxHeight;

          reportImage.MinImageArea = ImageAreaSizing.Zero;
          reportImage.MaxImageArea = ImageAreaSizing.Infinite;
          reportImage.DefaultImageArea = ImageAreaSizing.ImageSize;
          reportImage.AutoOffset = imageAlignment;
          // Aspect ratio is preserved only on the horizontal axis, and only when the caller asks.
          reportImage.PreserveAspectRatioOnHorizontalAxis = preserveAspectRatio;

          break;

        case ImageStyle.Tile:
          reportImage.ImageSizing = ImageSizing.Flexible;

          if( minHeight > 0 )
            reportImage.MinHeight = minHeight;

          if( maxHeight > 0 )
            reportImage.MaxHeight = maxHeight;

          reportImage.AutoOffset = imageAlignment;
          reportImage.MaxImageAreaHeight = ImageAreaSizing.Infinite;
          reportImage.MaxImageAreaWidth = ImageAreaSizing.Infinite;
          reportImage.WrapMode = WrapMode.Tile;

          break;

        case ImageStyle.Normal:
          reportImage.ImageSizing = ImageSizing.Fixed;

          if( minHeight > 0 )
            reportImage.MinHeight = minHeight;

          if( maxHeight > 0 )
            reportImage.MaxHeight = maxHeight;

          reportImage.AutoOffset = imageAlignment;
          reportImage.MaxImageAreaHeight = ImageAreaSizing.Infinite;
          reportImage.MaxImageAreaWidth = ImageAreaSizing.Infinite;
          reportImage.MinImageAreaHeight = ImageAreaSizing.ImageSize;
          reportImage.MinImageAreaWidth = ImageAreaSizing.ImageSize;

          break;
      }

      // Weight 0, as for report rows in AddRowList.
      reportImage.Weight = 0d;

      return new Xceed.Reporting.Paper.Layer( reportImage, true );
    }

    /// <summary>
    /// A pixel width is multiplied by a fixed factor. For example, 96 pixels gives about 100.0.
    /// </summary>
    internal static float ConvertWidth( int widthInPixel )
    {
      return widthInPixel * Report.s_pixelToInchFactor;
    }

    /// <summary>
    /// Heights use the same factor as widths.
    /// </summary>
    internal static float ConvertHeight( int heightInPixel )
    {
      return heightInPixel * Report.s_pixelToInchFactor;
    }

    /// <summary>
    /// When keeping a block together fails, this searches the block's renderers under the main
    /// group for a row with no RepeatWithElement. If no such row is found, keep-together is dropped
    /// and the failure count reset, so the block may split across pages.
    /// </summary>
    internal static void OnKeepTogetherFailed( GroupAreaResults sender, KeepTogetherEventArgs eventArgs )
    {
      if( eventArgs.KeepTogether )
      {
        Xceed.Reporting.Paper.Render.GroupRenderer group = Report.FindMainGroup( new MainElementRendererEnumerator( eventArgs.ParentList ) );

        if( group != null )
        {
          int depth = 0;
          int position = 0;
          BooleanObject isRepeatingContentFound = new BooleanObject( false );

          // Engine.FindChild receives FindNonRepeatingContentDelegate with the flag object as
          // context; the delegate sets the flag on the first qualifying row.
          Engine.FindChild( eventArgs.Layoutable, group, Report.FindNonRepeatingContentDelegate, ref depth, ref position, isRepeatingContentFound );

          if( !isRepeatingContentFound.Value )
          {
            eventArgs.KeepTogether = false;
            sender.ResetKeepTogetherFailureCount();
          }
        }
      }
    }

    /// <summary>
    /// Search callback: the first ReportRowRenderer with no RepeatWithElement sets the context flag
    /// and found; after that, every call does nothing.
    /// </summary>
    private static void FindNonRepeatingContent( ref bool found, ILayoutable current, ILayoutable child, int level, int position, object context )
    {
      if( !found )
      {
        ReportRowRenderer row;

        if( ( row = current as ReportRowRenderer ) != null )
        {
          if( row.RepeatWithElement == null )
          {
            ( (BooleanObject)context ).Value = true;
            found = true;
          }
        }
      }
    }

    /// <summary>
    /// Returns the first renderer whose element is tagged MainGroupTag, cast to GroupRenderer; it
    /// returns null when none matches or the match is not a group renderer. Any non-null tag must
    /// be a RowLocation, or the cast throws.
    /// </summary>
    internal static Xceed.Reporting.Paper.Render.GroupRenderer FindMainGroup( MainElementRendererEnumerator enumerator )
    {
      Xceed.Reporting.Paper.Render.GroupRenderer group = null;

      while( enumerator.MoveNext() )
      {
        ElementRenderer renderer = enumerator.CurrentElementRenderer;
        Element element = renderer.Element;

        if( ( element.Tag != null ) && ( (RowLocation)element.Tag == Report.MainGroupTag ) )
        {
          group = renderer as Xceed.Reporting.Paper.Render.GroupRenderer;
          break;
        }
      }

      return group;
    }

    internal static void OnInadequateSizeLimitsPosted( AreaResults sender, SizeLimitsPostedEventArgs eventArgs )
    {
      Axis axes = eventArgs.NeededSpaceAxes;

      // The first failure is left to the normal handling; from the second vertical failure on, the
      // posted size is forced into the constraints on the needed axes and Fit and NeededSpace are
      // recomputed, so the content is squeezed instead of retried.
      if( eventArgs.FailureCount > 1 && ( ( axes & Axis.Vertical ) != 0 ) )
      {
        SizeLimits constraints = sender.Constraints;

        SizeLimits posted = eventArgs.SizeLimits;
        posted.ForceFit( constraints, axes );
        eventArgs.Fit = posted.DoesFit( constraints, out eventArgs.NeededSpace );
      }
    }

    /// <summary>
    /// Puts progression back to its start state before each Print or Export; the form reference is
    /// dropped here without closing it.
    /// </summary>
    private void ResetReportProgression()
    {
      m_reportProgressionValue = 0;
      m_currentStatus = GenerateReportStatus.Preparing;
      m_progressionValueType = ProgressionValueType.PageNumber;
      m_progressionForm = null;
    }

    /// <summary>
    /// Safe to call twice, as EndPrint and the finally block both do, because the reference is
    /// cleared after closing.
    /// </summary>
    private void ResetProgressionForm()
    {
      if( m_progressionForm != null )
      {
        m_progressionForm.Close();
        m_progressionForm = null;
      }
    }

    private void Document_BeginPrint( object sender, PrintEventArgs e )
    {
      // Every document built by CreatePrintDocument or Export is a ReportPrintDocument carrying a
      // GridReportEnvironment, so these casts hold for the handler's own documents.
      ReportPrintDocument document = (ReportPrintDocument)sender;

      GridReportEnvironment environment = (GridReportEnvironment)document.Environment;
      Xceed.Grid.Reporting.Report report = environment.GridReport;

      // Total pages are computed only when the property allows it and a header or footer asked for
      // TOTALPAGES.
      document.Report.CalculateTotalNumberOfPages = report.CalculateTotalPages && report.ContainsTotalPagesRequest;

      // HTML, PDF and image exports all derive from ExportPrintDocument, so only printing and
      // previewing leave IsExport false.
      environment.IsExport = document is Xceed.Reporting.Paper.Print.ExportPrintDocument;
    }

    private void Document_EndPrint( object sender, PrintEventArgs e )
    {
      this.ResetProgressionForm();
    }

    private void groupListCreator_CreatingElementRenderer( object sender, ElementRendererEventArgs eventArgs )
    {
      // The sender is the RepeatElement from CreateGroup, whose ElementExpression is a
      // GroupListExpression; resetting it restarts the group enumeration for each new renderer.
      GroupListExpression expression = ( sender as RepeatElement ).ElementExpression as GroupListExpression;
      expression.Reset();
    }

    private GridControl m_gridControl;
    private ReportStyleSheet m_reportStyleSheet;
    /// <summary>
    /// Defaults to true; Document_BeginPrint still requires a TOTALPAGES request as well.
    /// </summary>
    private bool m_calculateTotalPages = true;
    private bool m_showProgressionDialog;
    /// <summary>
    /// Holds the last reported page number in page mode, or the rows counted under the current
    /// status in row mode.
    /// </summary>
    private int m_reportProgressionValue;
    private GenerateReportStatus m_currentStatus;
    private ProgressionValueType m_progressionValueType;
    private GenerateReportProgressionForm m_progressionForm;
    private bool m_containsTotalPagesRequest;
    /// <summary>
    /// Set by MainGroupRenderer when a cut-off happens with nothing spanned; PageRenderer.EndRender
    /// then drops the page borders. It is cleared only in CreateReport.
    /// </summary>
    private bool m_pageHeaderFooterRenderCanceled;

    /// <summary>
    /// Number of rows between progress events in row mode.
    /// </summary>
    private const int RowProgressionIncrement = 25;

    /// <summary>
    /// A fixed tag value that marks the main vertical group for FindMainGroup.
    /// </summary>
    private const RowLocation MainGroupTag = (RowLocation)5;

    private static Xceed.Reporting.Paper.Render.Engine.FindChildDelegate FindNonRepeatingContentDelegate = new Xceed.Reporting.Paper.Render.Engine.FindChildDelegate( Report.FindNonRepeatingContent );

    /// <summary>
    /// Factor used by ConvertWidth and ConvertHeight.
    /// </summary>
    private static float s_pixelToInchFactor = 1.0416666f;

    /// <summary>
    /// Fallback font for header and footer labels when neither the element nor the band sets one.
    /// </summary>
    internal static readonly System.Drawing.Font DefaultFont = new System.Drawing.Font( "Times New Roman", 9F );

    //Default setting for grid style when there is no style sheet, or when there is a style
    //but the property is not defined.
    internal static readonly GroupReportStyle GroupReportStyleDefaults = new GroupReportStyle();
    internal static readonly RowReportStyle RowReportStyleDefaults = new RowReportStyle();
    internal static readonly GridReportStyle GridReportStyleDefaults = new GridReportStyle();

    /// <summary>
    /// Zero vertical spacing, used by every group and repeat element built here.
    /// </summary>
    internal static readonly SpacingList DefaultVerticalSpacingList = (SpacingList)0f;

    /// <summary>
    /// Renderer for the main vertical group; after the base cut-off handling it flags the report
    /// when the environment's spanned list is empty.
    /// </summary>
    private class MainGroupRenderer : Xceed.Reporting.Paper.Render.GroupRenderer
    {
      public MainGroupRenderer( Xceed.Reporting.Paper.Group group )
        : base( group )
      {
      }

      protected override void OnCutOff( AreaResults sender, Xceed.Reporting.Paper.LayoutEventArgs eventArgs )
      {
        base.OnCutOff( sender, eventArgs );

        GridReportEnvironment environment = (GridReportEnvironment)eventArgs.Context;

        if( environment.SpannedList.Count <= 0 )
          environment.GridReport.m_pageHeaderFooterRenderCanceled = true;
      }
    }

    /// <summary>
    /// Label renderer that applies Report's squeeze-to-fit rule after the base handler.
    /// </summary>
    internal class LabelRenderer : Xceed.Reporting.Paper.Render.LabelRenderer
    {
      public LabelRenderer( Xceed.Reporting.Paper.Label label )
        : base( label )
      {
      }

      protected override void OnInadequateSizeLimitsPosted( AreaResults sender, SizeLimitsPostedEventArgs eventArgs )
      {
        base.OnInadequateSizeLimitsPosted( sender, eventArgs );

        Report.OnInadequateSizeLimitsPosted( sender, eventArgs );
      }
    }

    /// <summary>
    /// Multi-line label renderer that applies the same squeeze-to-fit rule as LabelRenderer.
    /// </summary>
    internal class MultiLineLabelRenderer : Xceed.Reporting.Paper.Render.MultiLineLabelRenderer
    {
      public MultiLineLabelRenderer( MultiLineLabel multiLineLabel )
        : base( multiLineLabel )
      {
      }

      protected override void OnInadequateSizeLimitsPosted( AreaResults sender, SizeLimitsPostedEventArgs eventArgs )
      {
        base.OnInadequateSizeLimitsPosted( sender, eventArgs );

        Report.OnInadequateSizeLimitsPosted( sender, eventArgs );
      }
    }

    internal class PageRenderer : Xceed.Reporting.Paper.Render.PageRenderer
    {
      public PageRenderer( Xceed.Reporting.Paper.Page page )
        : base( page )
      { }

      /// <summary>
      /// After normal end-of-page handling, a flagged report switches to the page root element
      /// renderer and removes the page border renderer, so the header and footer bands are not
      /// rendered.
      /// </summary>
      public override bool EndRender( Xceed.Reporting.Paper.Render.Environment _environment, ref bool inconclusive )
      {
        bool result = base.EndRender( _environment, ref inconclusive );

        if( ( (GridReportEnvironment)_environment ).GridReport.m_pageHeaderFooterRenderCanceled )
        {
          this.RendererInternal = this.PageRootElementRendererInternal;
          this.PageBordersRendererInternal = null;
        }

        return result;
      }
    }

  }
}
