/*
 * Base for rectangular layout boxes: a position relative to the parent's client area, a size,
 * spacing, borders, padding and a background color. A parent's layout pass fills in the sizes,
 * DropLayout clears them unless they are marked fixed, and drawing reads them back. Coordinates
 * convert between a block's own client space and view space by walking the parent chain up to the
 * root, whose site supplies the view origin. Two static helpers paint backgrounds and borders for
 * any subclass that draws a box.
 */
namespace Xceed.Pdf.Layout
{
  using System.Drawing;
  using System.Drawing.Drawing2D;

  using Xceed.Pdf.Layout;
  using Xceed.Pdf.Utils;

  public class Block : Element
  {
    #region Constructors and destructor

    /// <summary>
    /// A new block starts at the origin with zero size, no parent and a transparent background,
    /// with empty spacing, border and padding objects; none of its sizes are fixed, so a parent's
    /// layout may overwrite them.
    /// </summary>
    internal Block() : base()
    {
      _parent          = null;
      _left            = 0f;
      _top             = 0f;
      _width           = 0f;
      _widthPercentage = 0f;
      _height          = 0f;
      _widthIsFixed    = false;
      _heightIsFixed   = false;
      _spacings        = new Spacings();
      _borders         = new Borders();
      _paddings        = new Paddings();
      _backColor       = Color.Transparent;
    }

    #endregion Constructors and destructor

    #region Public properties

    internal Block Parent
    {
      get
      {
        return _parent;
      }
      set
      {
        _parent = value;
      }
    }

    // recherche le block qui n'a pas de parent (qui est le plus haut dans la hiérarchie)
    internal Block Root
    {
      get
      {
        if (_parent != null)
          return _parent.Root;
        return this;
      }
    }

    public float Left
    {
      get
      {
        return _left;
      }
      set
      {
        _left = value;
      }
    }

    public float Top
    {
      get
      {
        return _top;
      }
      set
      {
        _top = value;
      }
    }

    public float Width
    {
      get
      {
        return _width;
      }
      set
      {
        _width = value;
      }
    }

    /// <summary>
    /// Share of the parent's content width that Group.Measure assigns to this block when
    /// WidthIsFixed is false; 100 fills the whole width and 0 gives zero width there.
    /// </summary>
    internal float WidthPercentage
    {
      get
      {
        return _widthPercentage;
      }
      set
      {
        _widthPercentage = value;
      }
    }

    public float Height
    {
      get
      {
        return _height;
      }
      set
      {
        _height = value;
      }
    }

    /// <summary>
    /// When true, DropLayout keeps Width and Group.Measure does not overwrite it from
    /// WidthPercentage.
    /// </summary>
    public bool WidthIsFixed
    {
      get
      {
        return _widthIsFixed;
      }
      set
      {
        _widthIsFixed = value;
      }
    }

    /// <summary>
    /// When true, DropLayout keeps Height, and a Group measuring itself does not replace it with
    /// its summed content height.
    /// </summary>
    public bool HeightIsFixed
    {
      get
      {
        return _heightIsFixed;
      }
      set
      {
        _heightIsFixed = value;
      }
    }

    public Spacings Spacings
    {
      get
      {
        return _spacings;
      }
    }

    public Borders Borders
    {
      get
      {
        return _borders;
      }
    }

    public Paddings Paddings
    {
      get
      {
        return _paddings;
      }
    }

    public Color BackColor
    {
      get
      {
        return _backColor;
      }
      set
      {
        _backColor = value;
      }
    }

    /// <summary>
    /// Builds a new Location on every read from the current box and the rotation settings inherited
    /// from Element; changing the returned object does not move the block.
    /// </summary>
    internal override Location Location
    {
      get
      {
        return new Location( _left, _top, _width, _height, _rotationAngle, _rotationBase );
      }
    }

    #endregion Public properties

    #region Static helper methods

    /// <summary>
    /// Skipped only for the named Color.Transparent; a zero-alpha color built from ARGB values does
    /// not compare equal to it and is still filled.
    /// </summary>
    internal static void DrawBackground( Graphics graphics, float left, float top, float width, float height, Color color )
    {
      if( color != Color.Transparent )
      {
        graphics.Pen   = new Pen( Color.Transparent, 0f );
        graphics.Brush = new SolidBrush( color );
        graphics.FillRectangle( left, top, width, height );
      }
    }

    /// <summary>
    /// Each side's Distance pushes that edge outward before drawing, so borders are drawn around
    /// the given box rather than on it. Example: left 10, width 100, left and right Distance 3 give
    /// left 7 and width 106, which puts the right line at 113. A null Borders draws nothing; a side
    /// that is null or has Width 0 is skipped.
    /// </summary>
    public static void DrawBorders(Graphics graphics, float left, float top, float width, float height, Borders borders)
    {
      if (borders == null)
        return;
      
      if(borders.Left != null)
      {
        left    -= borders.Left.Distance;
        width   += borders.Left.Distance;
      }

      if(borders.Right != null)
        width += borders.Right.Distance;
      
      if (borders.Top != null)
      {
        top     -= borders.Top.Distance;
        height  += borders.Top.Distance;
      }

      if (borders.Bottom != null)
        height  += borders.Bottom.Distance;

      // left border
      if (borders.Left != null && borders.Left.Width > 0)
      {
        Pen leftPen = new Pen(borders.Left.Color, borders.Left.Width);
        leftPen.DashStyle = borders.Left.DashStyle;
        // The dash pattern is applied only for Custom; other styles ignore DashPattern.
        if (leftPen.DashStyle == DashStyle.Custom)
          leftPen.DashPattern = borders.Left.DashPattern;
        
        graphics.Pen = leftPen;
        graphics.DrawLine(left, top, left, top + height);

        if (borders.Left.IsDouble)
        {
          float topPosition     = borders.Top != null && borders.Top.IsDouble ? top + 2 : top;
          float heightPosition  = borders.Bottom != null && borders.Bottom.IsDouble ? top + height - 2 : top + height;

          graphics.DrawLine(left + 2 , topPosition, left + 2 , heightPosition);
        }
      }

      // right border
      if (borders.Right != null  && borders.Right.Width > 0)
      {
        Pen rightPen = new Pen(borders.Right.Color, borders.Right.Width);
        rightPen.DashStyle = borders.Right.DashStyle;
        if (rightPen.DashStyle == DashStyle.Custom)
          rightPen.DashPattern = borders.Right.DashPattern;

        graphics.Pen        = rightPen;
        graphics.DrawLine(left + width, top, left + width, top + height);
        
        // Same inset rule mirrored: the inner line sits 2 units left of the right edge.
        if( borders.Right.IsDouble )
        {
          float topPosition = borders.Top != null && borders.Top.IsDouble ? top + 2 : top;
          float heightPosition = borders.Bottom != null && borders.Bottom.IsDouble ? top + height - 2 : top + height;

          graphics.DrawLine( left + width - 2, topPosition, left + width - 2, heightPosition );
        }
      }

      // top border
      if (borders.Top != null && borders.Top.Width > 0)
      {
        Pen topPen = new Pen(borders.Top.Color, borders.Top.Width);
        topPen.DashStyle = borders.Top.DashStyle;
        if (topPen.DashStyle == DashStyle.Custom)
          topPen.DashPattern = borders.Top.DashPattern;
        
        graphics.Pen        = topPen;
        graphics.DrawLine(left, top, left + width, top);
        
        // The inner line runs 2 units below the top edge and is shortened at each end where the
        // left or right side is also double.
        if (borders.Top.IsDouble)
        {
          float leftPosition    = borders.Left != null && borders.Left.IsDouble ? left + 2 : left;
          float widthPosition   = borders.Right != null && borders.Right.IsDouble ? left + width - 2 : left + width;

          graphics.DrawLine(leftPosition, top + 2 , widthPosition, top + 2 );
        }
      }

      // bottom border
      if (borders.Bottom != null  && borders.Bottom.Width > 0)
      {
        Pen bottomPen = new Pen(borders.Bottom.Color, borders.Bottom.Width);
        bottomPen.DashStyle = borders.Bottom.DashStyle;
        if (bottomPen.DashStyle == DashStyle.Custom)
          bottomPen.DashPattern = borders.Bottom.DashPattern;
        
        graphics.Pen        = bottomPen;
        graphics.DrawLine(left, top + height, left + width, top + height);
        
        // The inner line runs 2 units above the bottom edge, with the same shortening at double
        // corners.
        if (borders.Bottom.IsDouble)
        {
          float leftPosition = borders.Left != null && borders.Left.IsDouble ? left + 2 : left;
          float widthPosition = borders.Right != null && borders.Right.IsDouble ? left + width - 2 : left + width;

          graphics.DrawLine(leftPosition, top + height - 2 , widthPosition, top + height - 2 );        
        }
      }
    }

    #endregion Static helper methods

    #region Methods overridden from Element

    /// <summary>
    /// Clears only the dimensions a layout pass computes, so the next Measure recalculates them;
    /// Image.Measure, for one, reloads its natural height only while Height is 0.
    /// </summary>
    public override void DropLayout()
    {
      if (!_widthIsFixed)
        _width = 0f;

      if (!_heightIsFixed)
        _height = 0f;

      base.DropLayout();
    }

    #endregion Methods overridden from Element

    #region Client and View offset

    /// <summary>
    /// Sum of every ancestor's Left up to the root, plus the X of the root's site origin in view
    /// space, or 0 when the root has no site. A block with a parent never consults its own site
    /// here. Example: parent Left 20, whose parent is the root with Left 5 and a site mapping (0,0)
    /// to X 50, gives 20 + 5 + 50 = 75.
    /// </summary>
    internal float LeftOffset
    {
      get
      {
        if (_parent != null)
          return _parent.Left + _parent.LeftOffset;

        if (_site != null)
          return _site.SiteToView(0f, 0f).X;

        return 0f;
      }
    }

    /// <summary>
    /// Vertical counterpart of LeftOffset, built from Top values and the Y of the site origin.
    /// </summary>
    internal float TopOffset
    {
      get
      {
        if (_parent != null)
          return _parent.Top + _parent.TopOffset;

        if (_site != null)
          return _site.SiteToView(0f, 0f).Y;

        return 0f;
      }
    }

    /// <summary>
    /// A block with its own site maps straight through that site and skips the parent chain;
    /// otherwise the point is shifted by the accumulated offsets and this block's own position.
    /// Example: LeftOffset 75, Left 10, x 3 give view X 88. Draw methods call this with (0, 0) to
    /// find the box's top-left corner in view space.
    /// </summary>
    internal PointF ClientToView(float x, float y)
    {
      if (_site != null)
        return _site.SiteToView(_left + x, _top + y);

      return new PointF(x + this.LeftOffset + _left, y + this.TopOffset + _top);
    }

    internal PointF ClientToView(PointF position)
    {
      if (_site != null)
        return _site.SiteToView(_left + position.X, _top + position.Y);

      return new PointF(position.X + this.LeftOffset + _left, position.Y + this.TopOffset + _top);
    }

    /// <summary>
    /// Without a site this reverses ClientToView: view X 88 with LeftOffset 75 and Left 10 returns
    /// 3. With a site, this block's Left and Top are subtracted before the site's ViewToSite
    /// mapping.
    /// </summary>
    internal PointF ViewToClient(float x, float y)
    {
      if (_site != null)
        return _site.ViewToSite(x - _left, y - _top);

      return new PointF(x - this.LeftOffset - _left, y - this.TopOffset - _top);
    }

    internal PointF ViewToClient(PointF position)
    {
      if (_site != null)
        return _site.ViewToSite(position.X - _left, position.Y - _top);

      return new PointF(position.X - this.LeftOffset - _left, position.Y - this.TopOffset - _top);
    }

    #endregion Client and View offset

    #region Members

    /// <summary>
    /// Null for a root block; Root and the offset properties stop climbing here.
    /// </summary>
    protected Block _parent;
    protected float _left;
    protected float _top;
    protected float _width;
    /// <summary>
    /// Read as a percentage, not a fraction: Group.Measure divides it by 100.
    /// </summary>
    protected float _widthPercentage;
    protected float _height;
    protected bool _widthIsFixed;
    protected bool _heightIsFixed;
    protected Spacings _spacings;
    protected Borders _borders;
    protected Paddings _paddings;
    protected Color _backColor;

    #endregion Members
  }
}
