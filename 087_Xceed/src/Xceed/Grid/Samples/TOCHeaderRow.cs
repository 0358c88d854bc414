/*
 * Grid data row used as a header in the table of contents grid: it cannot become current by
 * default, has no borders, and uses its own fixed white bold Verdana text without word wrap or
 * partial-line clipping, trimmed with an ellipsis. Its back colour is reported as transparent and
 * ambient, and the visible background comes from PaintBackground, which fills a rounded rectangle
 * with a vertical gradient built from one fixed colour. CreateInstance and the protected copy
 * constructor let the grid clone the row from a template while keeping this type.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Xceed.Grid.Samples
{
  public class TOCHeaderRow : Xceed.Grid.DataRow
  {
    public TOCHeaderRow()
    {
    }

    /// <summary>
    /// Used by CreateInstance so copies made by the grid remain TOCHeaderRow instances with the
    /// same overrides.
    /// </summary>
    protected TOCHeaderRow( TOCHeaderRow template )
      : base ( template )
    {
    }

    protected override Xceed.Grid.Row CreateInstance()
    {
      return new TOCHeaderRow( this );
    }

    protected override Color AmbientBackColor
    {
      get
      {
        return Color.Transparent;
      }
    }

    public override bool IsBackColorAmbient
    {
      get
      {
        return true;
      }
    }

    protected override Color DefaultBackColor
    {
      get
      {
        return TOCHeaderRow.StaticDefaultBackColor;
      }
    }

    protected override Xceed.Grid.ShowPlusMinus DefaultShowPlusMinus
    {
      get
      {
        return Xceed.Grid.ShowPlusMinus.WhenApplicable;
      }
    }

    /// <summary>
    /// By default this row cannot become the grid's current row.
    /// </summary>
    protected override bool DefaultCanBeCurrent
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Returning false here and in the other Is*Ambient overrides below makes the row use its own
    /// Default* values instead of inheriting from the grid; back colour is the one exception.
    /// </summary>
    public override bool IsForeColorAmbient
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Always empty, so no border lines are drawn whatever the row's settings.
    /// </summary>
    public override Xceed.Grid.Borders Borders
    {
      get
      {
        return Xceed.Grid.Borders.Empty;
      }
    }

    protected override Color DefaultForeColor
    {
      get
      {
        return Color.White;
      }
    }

    public override bool IsWordWrapAmbient
    {
      get
      {
        return false;
      }
    }

    protected override bool DefaultWordWrap
    {
      get
      {
        return false;
      }
    }

    public override bool IsClipPartialLineAmbient
    {
      get
      {
        return false;
      }
    }

    protected override bool DefaultClipPartialLine
    {
      get
      {
        return false;
      }
    }

    public override bool IsTrimmingAmbient
    {
      get
      {
        return false;
      }
    }

    protected override StringTrimming DefaultTrimming
    {
      get
      {
        return StringTrimming.EllipsisCharacter;
      }
    }

    public override bool IsFontAmbient
    {
      get
      {
        return false;
      }
    }

    protected override Font DefaultFont
    {
      get
      {
        return TOCHeaderRow.StaticDefaultFont;
      }
    }

    protected override void PaintBackground( Xceed.Grid.GridPaintEventArgs e)
    {
      // Builds a rounded rectangle from four 11x11 quarter-circle arcs. Width and height are
      // shrunk by 1 so the outline stays inside the display rectangle. Example: at (0, 0), 200x24
      // becomes 199x23, putting the right arcs at x 188 and the bottom arcs at y 12.
      Size cornerSize = new Size( 11, 11 );
      Rectangle panelBounds = e.DisplayRectangle;
      panelBounds.Width -= 1;
      panelBounds.Height -= 1;

      GraphicsPath graphicsPath = new GraphicsPath();
      
      graphicsPath.AddArc(   panelBounds.X,
        panelBounds.Y,
        cornerSize.Width,
        cornerSize.Height,
        180,
        90 );

      graphicsPath.AddArc(   panelBounds.Right - cornerSize.Width,
        panelBounds.Y,
        cornerSize.Width,
        cornerSize.Height,
        270,
        90 );

      graphicsPath.AddArc(   panelBounds.Right - cornerSize.Width,
        panelBounds.Bottom - cornerSize.Height,
        cornerSize.Width,
        cornerSize.Height,
        0,
        90 );

      graphicsPath.AddArc(   panelBounds.X,
        panelBounds.Bottom - cornerSize.Height,
        cornerSize.Width,
        cornerSize.Height,
        90,
        90 );

      graphicsPath.CloseFigure();

      // Restores the full size before sizing the gradient brush.
      panelBounds.Width += 1;
      panelBounds.Height += 1;

      // Gradient runs at 90 degrees from a lightened shade down to the base colour over a
      // rectangle inflated by 1 pixel on each side, so the path's edges stay within the brush
      // area.
      using( Brush fillBrush = new LinearGradientBrush( Rectangle.Inflate( panelBounds, 1, 1 ),
        ControlPaint.LightLight( TOCHeaderRow.StaticDefaultBackColor ),
        TOCHeaderRow.StaticDefaultBackColor,
        90.0f,
        true ) )
      {
        // Saved and restored in finally so later painting on this Graphics is not left
        // anti-aliased.
        SmoothingMode smoothingMode = e.Graphics.SmoothingMode;

        try
        {
          e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

          e.Graphics.FillPath( fillBrush, graphicsPath );
          // Outline uses the same gradient brush so the smoothed edge blends with the fill.
          e.Graphics.DrawPath( new Pen( fillBrush, 1 ), graphicsPath );
        }
        finally
        {
          e.Graphics.SmoothingMode = smoothingMode;
        }
      }
    }
    
    /// <summary>
    /// Static and shared by every header row; the font is created once and kept for the life of the
    /// process.
    /// </summary>
    private static readonly Color StaticDefaultBackColor = Color.FromArgb( 216, 84, 2 );
    private static readonly Font StaticDefaultFont = new Font( "Verdana",
                                                               10,
                                                               System.Drawing.FontStyle.Bold );
  }
}
