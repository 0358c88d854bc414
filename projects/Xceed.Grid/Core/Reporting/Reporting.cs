using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;

namespace Xceed.Grid.Reporting
{
  /// <summary>
  /// How thick a report line is; None draws no line.
  /// </summary>
  public enum ReportLineThickness
  {
    None = 0,
    Thin = 1,
    Thick = 2,
  }

  /// <summary>
  /// A line of a report (a border): thickness, colour and dash style,
  /// each defined or not (undefined values come from the report's defaults).
  /// </summary>
  [TypeConverter( typeof( Xceed.Grid.Reporting.Design.ReportLineConverter ) )]
  public class ReportLine : ICloneable
  {
    public ReportLine()
    {
    }

    public ReportLine( ReportLineThickness thickness, Color foreColor, DashStyle dashStyle )
    {
      this.Thickness = thickness;
      this.ForeColor = foreColor;
      this.DashStyle = dashStyle;
    }

    [Description( "The thickness of the line." )]
    public ReportLineThickness Thickness
    {
      // An undefined thickness reads as None, so a line built with the parameterless constructor
      // draws nothing.
      get { return m_thicknessDefined ? m_thickness : ReportLineThickness.None; }
      set
      {
        m_thickness = value;
        m_thicknessDefined = true;
      }
    }

    [Browsable( false )]
    public bool IsThicknessDefined
    {
      get { return m_thicknessDefined; }
    }

    public void ResetThickness()
    {
      // Only the flag is cleared; the stored value stays but the getter ignores it.
      m_thicknessDefined = false;
    }

    [Description( "The color of the line." )]
    public Color ForeColor
    {
      get { return m_foreColorDefined ? m_foreColor : Color.Black; }
      set
      {
        m_foreColor = value;
        // Color.Empty counts as undefined, so assigning it acts like ResetForeColor and the getter
        // returns Black.
        m_foreColorDefined = !value.IsEmpty;
      }
    }

    [Browsable( false )]
    public bool IsForeColorDefined
    {
      get { return m_foreColorDefined; }
    }

    public void ResetForeColor()
    {
      m_foreColorDefined = false;
    }

    [Description( "The dash style of the line." )]
    public DashStyle DashStyle
    {
      get { return m_dashStyleDefined ? m_dashStyle : DashStyle.Solid; }
      set
      {
        m_dashStyle = value;
        m_dashStyleDefined = true;
      }
    }

    [Browsable( false )]
    public bool IsDashStyleDefined
    {
      get { return m_dashStyleDefined; }
    }

    public void ResetDashStyle()
    {
      m_dashStyleDefined = false;
    }

    public object Clone()
    {
      // Every field is a value type, so a memberwise copy shares no state with the source.
      return this.MemberwiseClone();
    }

    private ReportLineThickness m_thickness;
    private bool m_thicknessDefined;
    private Color m_foreColor;
    private bool m_foreColorDefined;
    private DashStyle m_dashStyle;
    private bool m_dashStyleDefined;
  }

  /// <summary>
  /// How a column prints: whether it shows and its width in a report (0: its grid width).
  /// </summary>
  public class ColumnReportStyle : GridElementReportStyle
  {
    public ColumnReportStyle()
    {
    }

    internal ColumnReportStyle( Column column )
    {
      m_column = column;
    }

    protected ColumnReportStyle( ColumnReportStyle template )
      : base( template )
    {
      // The copy refers to the same column as the template.
      m_column = template.m_column;
      m_visible = template.m_visible;
      m_width = template.m_width;
      m_widthDefined = template.m_widthDefined;
    }

    public override object Clone()
    {
      return new ColumnReportStyle( this );
    }

    [Category( "Appearance" )]
    [Description( "Indicates if the column is printed." )]
    public bool Visible
    {
      get { return m_visible; }
      set { m_visible = value; }
    }

    [Category( "Layout" )]
    [Description( "The width of the column in the report, in hundredths of an inch (0: its width in the grid)." )]
    public int Width
    {
      get { return m_width; }
      set
      {
        // A negative width throws before anything is stored.
        if( value < 0 )
          throw new ArgumentOutOfRangeException( "value", value, "The width cannot be negative." );

        m_width = value;
        // An explicit 0 still counts as defined even though it prints at the grid width.
        m_widthDefined = true;
      }
    }

    [Browsable( false )]
    public bool IsWidthDefined
    {
      get { return m_widthDefined; }
    }

    public void ResetWidth()
    {
      // Resetting stores 0, so an undefined width reads as "use the grid width".
      m_width = 0;
      m_widthDefined = false;
    }

    private Column m_column; // = null
    private bool m_visible = true;
    private int m_width; // = 0
    private bool m_widthDefined; // = false
  }
}

namespace Xceed.Grid
{
  /// <summary>
  /// How the columns fill the width of a report page.
  /// </summary>
  public enum ColumnLayout
  {
    Spanned = 0,
    Fill,
    FitToPage,
  }

  /// <summary>
  /// The settings of a printed grid: title, custom variables, printer and page. Each value is
  /// defined or falls back to the printer's default.
  /// </summary>
  public class ReportSettings
  {
    internal ReportSettings( GridControl gridControl )
    {
      m_gridControl = gridControl;
    }

    [Category( "Appearance" )]
    public string Title
    {
      // A null title means undefined; assigning an empty string defines it although the getter
      // returns the same text.
      get { return m_title ?? string.Empty; }
      set { m_title = value; }
    }

    public bool IsTitleDefined
    {
      get { return m_title != null; }
    }

    public void ResetTitle()
    {
      m_title = null;
    }

    /// <summary>
    /// Values for the %name% variables of the report's texts.
    /// </summary>
    [Browsable( false )]
    public System.Collections.Specialized.StringDictionary CustomVariables
    {
      get { return m_customVariables; }
    }

    public string PrinterName
    {
      get { return m_printerName ?? string.Empty; }
      set { m_printerName = value; }
    }

    public bool IsPrinterNameDefined
    {
      get { return m_printerName != null; }
    }

    public bool Color
    {
      // Undefined colour printing reads as true and undefined landscape as false.
      get { return m_color ?? true; }
      set { m_color = value; }
    }

    public bool IsColorDefined
    {
      get { return m_color.HasValue; }
    }

    public bool Landscape
    {
      get { return m_landscape ?? false; }
      set { m_landscape = value; }
    }

    public bool IsLandscapeDefined
    {
      get { return m_landscape.HasValue; }
    }

    public Margins Margins
    {
      // An undefined value gives a new one-inch Margins (hundredths of an inch) on each read, so
      // changes to the returned object are not kept.
      get { return m_margins ?? new Margins( 100, 100, 100, 100 ); }
      set { m_margins = value; }
    }

    public bool IsMarginsDefined
    {
      get { return m_margins != null; }
    }

    public PaperSize PaperSize
    {
      // Null when undefined; no printer default is substituted here.
      get { return m_paperSize; }
      set { m_paperSize = value; }
    }

    public bool IsPaperSizeDefined
    {
      get { return m_paperSize != null; }
    }

    public PaperSource PaperSource
    {
      get { return m_paperSource; }
      set { m_paperSource = value; }
    }

    public bool IsPaperSourceDefined
    {
      get { return m_paperSource != null; }
    }

    /// <summary>
    /// Whether a paper source is chosen (by its name in the designer).
    /// </summary>
    public bool IsPaperSourceNameDefined
    {
      get { return m_paperSource != null; }
    }

    public ColumnLayout ColumnLayout
    {
      // An undefined layout reads as Spanned.
      get { return m_columnLayout ?? ColumnLayout.Spanned; }
      set { m_columnLayout = value; }
    }

    public bool IsColumnLayoutDefined
    {
      get { return m_columnLayout.HasValue; }
    }

    public void ResetColumnLayout()
    {
      m_columnLayout = null;
    }

    /// <summary>
    /// By the designer's ShouldSerialize convention, the layout is written only when defined.
    /// </summary>
    public bool ShouldSerializeColumnLayout()
    {
      return m_columnLayout.HasValue;
    }

    private GridControl m_gridControl;
    private string m_title; // = null
    /// <summary>
    /// Created with the settings, so CustomVariables is never null; StringDictionary stores keys
    /// lower-cased, so lookups ignore case.
    /// </summary>
    private System.Collections.Specialized.StringDictionary m_customVariables = new System.Collections.Specialized.StringDictionary();
    private string m_printerName; // = null
    private bool? m_color; // = null
    private bool? m_landscape; // = null
    private Margins m_margins; // = null
    private PaperSize m_paperSize; // = null
    private PaperSource m_paperSource; // = null
    private ColumnLayout? m_columnLayout; // = null
  }

}
