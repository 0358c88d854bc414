using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using Xceed.Reporting.Paper;
using Xceed.Reporting.Paper.Render;

namespace Xceed.Grid.Reporting
{
  public enum ExportFormat
  {
    Html,
    Pdf,
    Jpeg,
    Tiff,
  }

  /// <summary>
  /// Resolution of exported images: the factor applied to the page size in 1/100 inch (Medium:
  /// 200 dpi, Fine: 300 dpi).
  /// </summary>
  public enum ImageExportResolution
  {
    Medium = 2,
    Fine = 3,
  }

  public enum GenerateReportStatus
  {
    Preparing,
    Rendering,
    Exporting,
  }

  public enum ProgressionValueType
  {
    PageNumber,
    RowNumber,
  }

  public class GenerateReportProgressionEventArgs : EventArgs
  {
    public GenerateReportProgressionEventArgs( GenerateReportStatus status, int value, ProgressionValueType valueType )
    {
      m_status = status;
      m_value = value;
      m_valueType = valueType;
    }

    public GenerateReportStatus Status
    {
      get { return m_status; }
    }

    /// <summary>
    /// The page number or the row number reached, as ValueType tells.
    /// </summary>
    public int Value
    {
      get { return m_value; }
    }

    public ProgressionValueType ValueType
    {
      get { return m_valueType; }
    }

    public bool Cancel
    {
      get { return m_cancel; }
      set { m_cancel = value; }
    }

    private GenerateReportStatus m_status;
    private int m_value;
    private ProgressionValueType m_valueType;
    private bool m_cancel;
  }

  public delegate void GenerateReportProgressionEventHandler( object sender, GenerateReportProgressionEventArgs e );

  /// <summary>
  /// Asks for the text of a header/footer variable (%NAME% or %NAME:format%); VariableText comes
  /// in formatted with the default value and may be replaced.
  /// </summary>
  public class QueryVariableTextEventArgs : EventArgs
  {
    public QueryVariableTextEventArgs( IFormatProvider formatProvider, string format, int pageNumber, int totalPages, string variableName, string variableText )
    {
      m_formatProvider = formatProvider;
      m_format = format;
      m_pageNumber = pageNumber;
      m_totalPages = totalPages;
      m_variableName = variableName;
      this.VariableText = variableText;
    }

    public IFormatProvider FormatProvider
    {
      get { return m_formatProvider; }
    }

    public string Format
    {
      get { return m_format; }
    }

    public int PageNumber
    {
      get { return m_pageNumber; }
    }

    public int TotalPages
    {
      get { return m_totalPages; }
    }

    public string VariableName
    {
      get { return m_variableName; }
    }

    public string VariableText;

    private IFormatProvider m_formatProvider;
    private string m_format;
    private int m_pageNumber;
    private int m_totalPages;
    private string m_variableName;
  }

  public delegate void QueryVariableTextEventHandler( object sender, QueryVariableTextEventArgs e );

  /// <summary>
  /// Settings of a report export; each one is used only once it is defined.
  /// </summary>
  public class ExportSettings
  {
    public ExportSettings()
    {
    }

    public bool Landscape
    {
      get { return m_landscape; }
      set { m_landscape = value; m_isLandscapeDefined = true; }
    }

    public bool IsLandscapeDefined
    {
      get { return m_isLandscapeDefined; }
    }

    public void ResetLandscape()
    {
      m_landscape = false;
      m_isLandscapeDefined = false;
    }

    public Margins Margins
    {
      get { return m_margins; }
      set { m_margins = value; }
    }

    public bool IsMarginsDefined
    {
      get { return m_margins != null; }
    }

    public void ResetMargins()
    {
      m_margins = null;
    }

    public PaperSize PaperSize
    {
      get { return m_paperSize; }
      set { m_paperSize = value; }
    }

    public bool IsPaperSizeDefined
    {
      get { return m_paperSize != null; }
    }

    public void ResetPaperSize()
    {
      m_paperSize = null;
    }

    public string Title
    {
      get { return m_title; }
      set { m_title = ( value == null ) ? string.Empty : value; }
    }

    public bool IsTitleDefined
    {
      get { return m_title.Length > 0; }
    }

    public void ResetTitle()
    {
      m_title = string.Empty;
    }

    public string Author
    {
      get { return m_author; }
      set { m_author = ( value == null ) ? string.Empty : value; }
    }

    public bool IsAuthorDefined
    {
      get { return m_author.Length > 0; }
    }

    public void ResetAuthor()
    {
      m_author = string.Empty;
    }

    public string Description
    {
      get { return m_description; }
      set { m_description = ( value == null ) ? string.Empty : value; }
    }

    public bool IsDescriptionDefined
    {
      get { return m_description.Length > 0; }
    }

    public void ResetDescription()
    {
      m_description = string.Empty;
    }

    public string Keywords
    {
      get { return m_keywords; }
      set { m_keywords = ( value == null ) ? string.Empty : value; }
    }

    public bool IsKeywordsDefined
    {
      get { return m_keywords.Length > 0; }
    }

    public void ResetKeywords()
    {
      m_keywords = string.Empty;
    }

    public int FromPage
    {
      get { return m_fromPage; }
      set { m_fromPage = value; m_isFromPageDefined = true; }
    }

    public bool IsFromPageDefined
    {
      get { return m_isFromPageDefined; }
    }

    public void ResetFromPage()
    {
      m_fromPage = 0;
      m_isFromPageDefined = false;
    }

    public int ToPage
    {
      get { return m_toPage; }
      set { m_toPage = value; m_isToPageDefined = true; }
    }

    public bool IsToPageDefined
    {
      get { return m_isToPageDefined; }
    }

    public void ResetToPage()
    {
      m_toPage = 0;
      m_isToPageDefined = false;
    }

    private bool m_landscape;
    private bool m_isLandscapeDefined;
    private Margins m_margins;
    private PaperSize m_paperSize;
    private string m_title = string.Empty;
    private string m_author = string.Empty;
    private string m_description = string.Empty;
    private string m_keywords = string.Empty;
    private int m_fromPage;
    private bool m_isFromPageDefined;
    private int m_toPage;
    private bool m_isToPageDefined;
  }

  /// <summary>
  /// An exporter that writes nothing (used when a report is only measured).
  /// </summary>
  internal class NullExporter : Exporter
  {
    public NullExporter()
    {
      this.Reset();
    }

    public override void ExportText( bool multiline )
    {
    }

    public override void ExportImage( string filename, System.Drawing.Image image, ImageAttributes attributes, WrapMode wrapMode, RectangleD targetBounds, RectangleD portionBounds )
    {
    }

    public override void ExportFill()
    {
    }

    public override void ExportLine( double x1, double y1, double x2, double y2 )
    {
    }

    public override void ExportSpace()
    {
    }
  }

  /// <summary>
  /// A horizontal grid line of a report (row and group borders): a band of the line's thickness
  /// filled with its color.
  /// </summary>
  internal class GridLine : Fill
  {
    public GridLine( ReportLine reportLine )
      : base( new SolidBrush( reportLine.ForeColor ) )
    {
      // Thin and Thick lines are one and two hundredths of an inch high.
      m_height = Math.Max( 1, (int)reportLine.Thickness );
      this.MinHeight = m_height;
      this.MaxHeight = m_height;
    }

    /// <summary>
    /// The thickness of the line, in 1/100 inch.
    /// </summary>
    public int Height
    {
      get { return m_height; }
    }

    private int m_height;
  }

  /// <summary>
  /// The render environment of a grid report: the report it renders and whether it is exported.
  /// </summary>
  internal class GridReportEnvironment : Xceed.Reporting.Paper.Render.Environment
  {
    public GridReportEnvironment( Report report )
    {
      this.GridReport = report;
    }

    public Report GridReport;
    public bool IsExport;
  }
}
