using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Xceed.Reporting.Paper.Render;

// Report elements the renderers of Paper/Render draw (Label, MultiLineLabel, Line, Image, PageBreak):
// each holds its values and the "...Expression"/"...ExpressionSchedule" pairs its renderer evaluates.
// By default an Image takes the size of its picture (area sizings ImageSize, no aspect-ratio axis).
namespace Xceed.Reporting.Paper
{
  /// <summary>
  /// Report text element drawn by LabelRenderer. Every expression schedule defaults to EveryPage,
  /// and the text is black 8.25 pt generic sans-serif, unwrapped, aligned top-left.
  /// </summary>
  [DefaultRenderer( typeof( LabelRenderer ) )]
  internal class Label : Element
  {
    public Label()
    {
      this.InitializeProperties();
    }

    public Label( string text )
    {
      // InitializeProperties resets Text to empty, so the text has to be assigned after it, not
      // before.
      this.InitializeProperties();
      this.Text = text;
    }

    private void InitializeProperties()
    {
      this.TextExpressionSchedule = ExpressionSchedule.EveryPage;
      this.HorizontalAlignmentExpressionSchedule = ExpressionSchedule.EveryPage;
      this.VerticalAlignmentExpressionSchedule = ExpressionSchedule.EveryPage;
      this.TrimmingExpressionSchedule = ExpressionSchedule.EveryPage;
      this.ClipPartialLineExpressionSchedule = ExpressionSchedule.EveryPage;
      this.WordWrapExpressionSchedule = ExpressionSchedule.EveryPage;
      this.ColorExpressionSchedule = ExpressionSchedule.EveryPage;
      this.BrushExpressionSchedule = ExpressionSchedule.EveryPage;
      this.FontSizeExpressionSchedule = ExpressionSchedule.EveryPage;
      this.FontStyleExpressionSchedule = ExpressionSchedule.EveryPage;
      this.FontExpressionSchedule = ExpressionSchedule.EveryPage;
      this.Text = string.Empty;
      this.HorizontalAlignment = StringAlignment.Near;
      this.VerticalAlignment = StringAlignment.Near;
      // Trimming starts at Character, but WordWrap starts false, so a plain Label keeps to one
      // line.
      this.Trimming = StringTrimming.Character;
      this.ClipPartialLine = false;
      this.WordWrap = false;
      // This also creates Brush through the Color setter, so Brush is never null after
      // construction. Assigning Color later replaces any Brush set before it.
      this.Color = Color.Black;
      // 8.25 pt on the generic sans-serif family.
      this.Font = new System.Drawing.Font( FontFamily.GenericSansSerif, 8.25f );
    }

    public StringExpression TextExpression { get; set; }
    public ExpressionSchedule TextExpressionSchedule { get; set; }
    public StringAlignmentExpression HorizontalAlignmentExpression { get; set; }
    public ExpressionSchedule HorizontalAlignmentExpressionSchedule { get; set; }
    public StringAlignmentExpression VerticalAlignmentExpression { get; set; }
    public ExpressionSchedule VerticalAlignmentExpressionSchedule { get; set; }
    public StringTrimmingExpression TrimmingExpression { get; set; }
    public ExpressionSchedule TrimmingExpressionSchedule { get; set; }
    public BooleanExpression ClipPartialLineExpression { get; set; }
    public ExpressionSchedule ClipPartialLineExpressionSchedule { get; set; }
    public BooleanExpression WordWrapExpression { get; set; }
    public ExpressionSchedule WordWrapExpressionSchedule { get; set; }
    public ColorExpression ColorExpression { get; set; }
    public ExpressionSchedule ColorExpressionSchedule { get; set; }
    public BrushExpression BrushExpression { get; set; }
    public ExpressionSchedule BrushExpressionSchedule { get; set; }
    public SingleExpression FontSizeExpression { get; set; }
    public ExpressionSchedule FontSizeExpressionSchedule { get; set; }
    public FontStyleExpression FontStyleExpression { get; set; }
    public ExpressionSchedule FontStyleExpressionSchedule { get; set; }
    public FontExpression FontExpression { get; set; }
    public ExpressionSchedule FontExpressionSchedule { get; set; }
    public string Text { get; set; }
    public StringAlignment HorizontalAlignment { get; set; }
    public StringAlignment VerticalAlignment { get; set; }
    public StringTrimming Trimming { get; set; }
    public bool ClipPartialLine { get; set; }
    public bool WordWrap { get; set; }
    /// <summary>
    /// The text color; setting it paints the text with a solid brush of that color.
    /// </summary>
    public Color Color
    {
      get { return m_color; }
      set
      {
        // Brush may be replaced afterwards without touching m_color. The exporters draw with a
        // SolidBrush's own color and fall back to Color only for other brush types.
        m_color = value;
        this.Brush = new SolidBrush( value );
      }
    }

    private Color m_color;
    public Brush Brush { get; set; }
    public System.Drawing.Font Font { get; set; }
  }

  /// <summary>
  /// Same as Label except that text wraps by default.
  /// </summary>
  [DefaultRenderer( typeof( MultiLineLabelRenderer ) )]
  internal class MultiLineLabel : Label
  {
    public MultiLineLabel()
    {
      // Runs after Label's InitializeProperties has set WordWrap to false.
      this.WordWrap = true;
    }

    public MultiLineLabel( string text )
      : base( text )
    {
      this.WordWrap = true;
    }
  }

  /// <summary>
  /// Line element drawn by LineRenderer. By default it is horizontal, with a one-unit black pen.
  /// </summary>
  [DefaultRenderer( typeof( LineRenderer ) )]
  internal class Line : Element
  {
    public Line()
    {
      this.InitializeProperties();
    }

    public Line( bool vertical )
    {
      this.InitializeProperties();
      // Applied after InitializeProperties, which sets Vertical to false.
      this.Vertical = vertical;
    }

    public Line( Pen pen, bool vertical )
    {
      this.InitializeProperties();
      // The given pen object is stored as passed, replacing the default black pen.
      this.Pen = pen;
      this.Vertical = vertical;
    }

    private void InitializeProperties()
    {
      this.HorizontalExpressionSchedule = ExpressionSchedule.EveryPage;
      this.VerticalExpressionSchedule = ExpressionSchedule.EveryPage;
      this.PenExpressionSchedule = ExpressionSchedule.EveryPage;
      this.Vertical = false;
      this.Pen = new Pen( Color.Black );
    }

    public BooleanExpression HorizontalExpression { get; set; }
    public ExpressionSchedule HorizontalExpressionSchedule { get; set; }
    public BooleanExpression VerticalExpression { get; set; }
    public ExpressionSchedule VerticalExpressionSchedule { get; set; }
    public PenExpression PenExpression { get; set; }
    public ExpressionSchedule PenExpressionSchedule { get; set; }
    public bool Vertical { get; set; }
    public Pen Pen { get; set; }
  }

  /// <summary>
  /// Picture element drawn by ImageRenderer. Without a picture, SystemImage stays null.
  /// </summary>
  [DefaultRenderer( typeof( ImageRenderer ) )]
  internal class Image : Element
  {
    public Image()
    {
      this.InitializeProperties();
    }

    public Image( System.Drawing.Image image )
    {
      this.InitializeProperties();
      this.SystemImage = image;
    }

    public Image( string filename )
    {
      this.InitializeProperties();
      // Filename is kept next to the loaded picture. Image.FromFile throws if the file is missing
      // or is not a readable image, and it keeps the file open while the image is alive.
      this.Filename = filename;
      this.SystemImage = System.Drawing.Image.FromFile( filename );
    }

    private void InitializeProperties()
    {
      this.ImageExpressionSchedule = ExpressionSchedule.EveryPage;
      this.ImageWidthSizingExpressionSchedule = ExpressionSchedule.EveryPage;
      this.ImageWidthExpressionSchedule = ExpressionSchedule.EveryPage;
      this.ImageSizeExpressionSchedule = ExpressionSchedule.EveryPage;
      this.AlignmentExpressionSchedule = ExpressionSchedule.EveryPage;
      this.PreserveAspectRatioExpressionSchedule = ExpressionSchedule.EveryPage;
      this.FilenameExpressionSchedule = ExpressionSchedule.EveryPage;
      this.ImageHeightSizingExpressionSchedule = ExpressionSchedule.EveryPage;
      this.ImageSizingExpressionSchedule = ExpressionSchedule.EveryPage;
      this.ImageHeightExpressionSchedule = ExpressionSchedule.EveryPage;
      this.PreserveAspectRatioOnHorizontalAxisExpressionSchedule = ExpressionSchedule.EveryPage;
      this.PreserveAspectRatioOnVerticalAxisExpressionSchedule = ExpressionSchedule.EveryPage;
      this.SystemImage = null;
      // Min, max and default area both ways take the picture's size until one of the area setters
      // below changes them.
      this.MinImageAreaWidth = ImageAreaSizing.ImageSize;
      this.MaxImageAreaWidth = ImageAreaSizing.ImageSize;
      this.DefaultImageAreaWidth = ImageAreaSizing.ImageSize;
      this.MinImageAreaHeight = ImageAreaSizing.ImageSize;
      this.MaxImageAreaHeight = ImageAreaSizing.ImageSize;
      this.DefaultImageAreaHeight = ImageAreaSizing.ImageSize;
      this.ImageWidthSizing = ImageSizing.Flexible;
      this.ImageHeightSizing = ImageSizing.Flexible;
      // NaN rather than 0. Every comparison with NaN is false, so code reading these must test
      // with double.IsNaN.
      this.ImageWidth = double.NaN;
      this.ImageHeight = double.NaN;
      // Each element gets its own ImageAttributes, so changing one element's attributes leaves the
      // others alone.
      this.Attributes = new ImageAttributes();
      this.WrapMode = WrapMode.Clamp;
      // AutoOffset and Alignment both start top-left, and Offset starts at the origin.
      this.AutoOffset = ContentAlignment.TopLeft;
      this.Offset = PointF.Empty;
      this.Alignment = ContentAlignment.TopLeft;
      // All aspect-ratio flags start off, so by default each axis is sized on its own.
      this.PreserveAspectRatio = false;
      this.PreserveAspectRatioOnHorizontalAxis = false;
      this.PreserveAspectRatioOnVerticalAxis = false;
      // Both PPI flags start off, so the picture's resolution counts on both axes.
      this.IgnoreWidthPPI = false;
      this.IgnoreHeightPPI = false;
      this.Filename = null;
    }

    public ImageExpression ImageExpression { get; set; }
    public ExpressionSchedule ImageExpressionSchedule { get; set; }
    public ImageSizingExpression ImageWidthSizingExpression { get; set; }
    public ExpressionSchedule ImageWidthSizingExpressionSchedule { get; set; }
    public DoubleExpression ImageWidthExpression { get; set; }
    public ExpressionSchedule ImageWidthExpressionSchedule { get; set; }
    public SizeDExpression ImageSizeExpression { get; set; }
    public ExpressionSchedule ImageSizeExpressionSchedule { get; set; }
    public ContentAlignmentExpression AlignmentExpression { get; set; }
    public ExpressionSchedule AlignmentExpressionSchedule { get; set; }
    public BooleanExpression PreserveAspectRatioExpression { get; set; }
    public ExpressionSchedule PreserveAspectRatioExpressionSchedule { get; set; }
    public StringExpression FilenameExpression { get; set; }
    public ExpressionSchedule FilenameExpressionSchedule { get; set; }
    public ExpressionSchedule ImageHeightSizingExpressionSchedule { get; set; }
    public ExpressionSchedule ImageSizingExpressionSchedule { get; set; }
    public ExpressionSchedule ImageHeightExpressionSchedule { get; set; }
    public ExpressionSchedule PreserveAspectRatioOnHorizontalAxisExpressionSchedule { get; set; }
    public ExpressionSchedule PreserveAspectRatioOnVerticalAxisExpressionSchedule { get; set; }
    public System.Drawing.Image SystemImage { get; set; }
    public ImageAreaSizing MinImageAreaWidth { get; set; }
    public ImageAreaSizing MaxImageAreaWidth { get; set; }
    public ImageAreaSizing DefaultImageAreaWidth { get; set; }
    public ImageAreaSizing MinImageAreaHeight { get; set; }
    public ImageAreaSizing MaxImageAreaHeight { get; set; }
    public ImageAreaSizing DefaultImageAreaHeight { get; set; }
    public ImageSizing ImageWidthSizing { get; set; }
    public ImageSizing ImageHeightSizing { get; set; }
    public double ImageWidth { get; set; }
    public double ImageHeight { get; set; }
    public ImageAttributes Attributes { get; set; }
    public WrapMode WrapMode { get; set; }
    public ContentAlignment AutoOffset { get; set; }
    public PointF Offset { get; set; }
    public ContentAlignment Alignment { get; set; }
    public bool PreserveAspectRatio { get; set; }
    public bool PreserveAspectRatioOnHorizontalAxis { get; set; }
    public bool PreserveAspectRatioOnVerticalAxis { get; set; }
    public bool IgnoreWidthPPI { get; set; }
    public bool IgnoreHeightPPI { get; set; }
    public string Filename { get; set; }
    public DoubleExpression ImageHeightExpression { get; set; }
    public ImageSizingExpression ImageHeightSizingExpression { get; set; }
    public ImageSizingExpression ImageSizingExpression { get; set; }
    public BooleanExpression PreserveAspectRatioOnHorizontalAxisExpression { get; set; }
    public BooleanExpression PreserveAspectRatioOnVerticalAxisExpression { get; set; }

    /// <summary>
    /// Write-only: sets both the width and the height of the image.
    /// </summary>
    public SizeD ImageSize
    {
      set
      {
        this.ImageWidth = value.Width;
        this.ImageHeight = value.Height;
      }
    }

    /// <summary>
    /// Write-only: sets the same sizing on both axes.
    /// </summary>
    public ImageSizing ImageSizing
    {
      set
      {
        this.ImageWidthSizing = value;
        this.ImageHeightSizing = value;
      }
    }

    /// <summary>
    /// Write-only: sets the minimum area on both axes. The per-axis properties hold the values.
    /// </summary>
    public ImageAreaSizing MinImageArea
    {
      set
      {
        this.MinImageAreaWidth = value;
        this.MinImageAreaHeight = value;
      }
    }

    /// <summary>
    /// Write-only: sets the maximum area on both axes.
    /// </summary>
    public ImageAreaSizing MaxImageArea
    {
      set
      {
        this.MaxImageAreaWidth = value;
        this.MaxImageAreaHeight = value;
      }
    }

    /// <summary>
    /// Write-only: sets the default area on both axes.
    /// </summary>
    public ImageAreaSizing DefaultImageArea
    {
      set
      {
        this.DefaultImageAreaWidth = value;
        this.DefaultImageAreaHeight = value;
      }
    }

    /// <summary>
    /// Write-only: sets the same sizing on both axes.
    /// </summary>
    public ImageSizing Sizing
    {
      set
      {
        // Same effect as ImageSizing.
        this.ImageWidthSizing = value;
        this.ImageHeightSizing = value;
      }
    }
  }

  /// <summary>
  /// Page break element drawn by PageBreakRenderer. The axis defaults to Vertical.
  /// </summary>
  [DefaultRenderer( typeof( PageBreakRenderer ) )]
  internal class PageBreak : Element
  {
    public PageBreak()
    {
      this.InitializeProperties();
    }

    public PageBreak( Axis axis )
    {
      this.InitializeProperties();
      // Applied after InitializeProperties, which sets Vertical.
      this.Axis = axis;
    }

    private void InitializeProperties()
    {
      this.AxisExpressionSchedule = ExpressionSchedule.EveryPage;
      this.Axis = Axis.Vertical;
    }

    public AxisExpression AxisExpression { get; set; }
    public ExpressionSchedule AxisExpressionSchedule { get; set; }
    public Axis Axis { get; set; }
  }

}
