using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Xceed.DockingWindows.TabStrip
{
  /// <summary>
  /// One tab of a TabStrip: its text and image, its selected and collapsed states, its length in
  /// the strip's layout and its painting. The strip routes mouse input to it in tab coordinates.
  /// </summary>
  internal class Tab
  {
    /// <summary>
    /// Padding on each end of the tab along the strip's axis. c_imageGap separates the image from
    /// the text.
    /// </summary>
    private const int c_padding = 6;
    private const int c_imageGap = 3;

    public Tab( TabStrip tabStrip )
    {
      if( tabStrip == null )
        throw new ArgumentNullException( "tabStrip" );

      m_tabStrip = tabStrip;
    }

    public TabStrip TabStrip
    {
      get
      {
        return m_tabStrip;
      }
    }

    public string Text
    {
      get
      {
        return m_text;
      }
      set
      {
        // Null is stored as empty, so the Length checks elsewhere never meet null.
        if( value == null )
          value = string.Empty;

        // An unchanged value skips the relayout.
        if( m_text == value )
          return;

        m_text = value;
        m_tabStrip.InvalidateLayout();
      }
    }

    public Image Image
    {
      get
      {
        return m_image;
      }
      set
      {
        if( m_image == value )
          return;

        m_image = value;
        m_tabStrip.InvalidateLayout();
      }
    }

    public bool Selected
    {
      get
      {
        return ( m_tabStrip.SelectedTab == this );
      }
      set
      {
        // Setting false clears the strip's selection only when this tab is the selected one. It
        // never deselects another tab.
        if( value )
          m_tabStrip.SelectedTab = this;
        else if( this.Selected )
          m_tabStrip.SelectedTab = null;
      }
    }

    /// <summary>
    /// A collapsed tab shows its image only (the strip's CollapseUnselectedTabs).
    /// </summary>
    public bool Collapsed
    {
      get
      {
        return m_collapsed;
      }
      set
      {
        // Setting this neither lays out nor repaints the strip.
        m_collapsed = value;
      }
    }

    /// <summary>
    /// The tab's rectangle in the strip's (unscrolled) layout; empty when the layout left it out.
    /// </summary>
    public Rectangle Bounds
    {
      get
      {
        return m_tabStrip.GetTabBounds( this );
      }
    }

    public int GetExpandedLength()
    {
      // Example: 2 × 6 padding, a 16-pixel image plus a 3-pixel gap, and 40 pixels of text give 12
      // + 19 + 40 = 71.
      int length = ( 2 * c_padding ) + this.GetImageLength();

      if( m_text.Length > 0 )
      {
        // The measuring font is a copy, disposed right after use.
        using( Font font = this.CopyFontToPaint() )
        {
          length += TextRenderer.MeasureText( m_text, font ).Width;
        }
      }

      return length;
    }

    public int GetCollapsedLength()
    {
      // Without an image, a collapsed tab would have nothing to show, so it keeps its full length.
      if( m_image == null )
        return this.GetExpandedLength();

      // Example: 12 + 16 = 28. GetImageLength adds no gap for a collapsed tab.
      return ( 2 * c_padding ) + this.GetImageLength();
    }

    public void Invalidate()
    {
      // Repaints the whole strip, not just this tab's rectangle.
      m_tabStrip.Invalidate();
    }

    public Point TabStripPointToClient( Point point )
    {
      // Converts strip coordinates into this tab's own coordinates by subtracting the tab's
      // origin.
      Rectangle bounds = this.Bounds;
      return new Point( point.X - bounds.X, point.Y - bounds.Y );
    }

    /// <summary>
    /// Paints the tab in its bounds on the strip's graphics (already shifted by the scroll offset)
    /// in the strip's render style and colours.
    /// </summary>
    public virtual void Paint( Graphics graphics )
    {
      Rectangle bounds = this.Bounds;
      bool selected = this.Selected;
      bool horizontal = ( m_tabStrip.Orientation == Orientation.Horizontal );
      Color backColor = selected ? m_tabStrip.SelectedTabBackColor : m_tabStrip.TabBackColor;

      // In VS2005 every tab gets a filled outline. In VS2003 only the selected tab is filled, and
      // the others get a separator line.
      if( m_tabStrip.Style == RenderStyle.VS2005 )
      {
        using( GraphicsPath path = this.CreateVS2005Outline( bounds, horizontal ) )
        {
          using( Brush brush = new SolidBrush( backColor ) )
            graphics.FillPath( brush, path );

          using( Pen pen = new Pen( m_tabStrip.TabBorderColor ) )
            graphics.DrawPath( pen, path );
        }
      }
      else if( selected )
      {
        using( Brush brush = new SolidBrush( backColor ) )
          graphics.FillRectangle( brush, bounds );

        // Raised on the side away from the content: light edges there, a dark edge at the far end
        graphics.DrawLine( SystemPens.ControlLightLight, bounds.Left, bounds.Top, bounds.Left, bounds.Bottom - 1 );
        graphics.DrawLine( SystemPens.ControlDarkDark, bounds.Right - 1, bounds.Top, bounds.Right - 1, bounds.Bottom - 1 );

        if( m_tabStrip.ContentPosition == ContentPosition.Bottom )
          graphics.DrawLine( SystemPens.ControlLightLight, bounds.Left, bounds.Top, bounds.Right - 1, bounds.Top );
        else
          graphics.DrawLine( SystemPens.ControlDarkDark, bounds.Left, bounds.Bottom - 1, bounds.Right - 1, bounds.Bottom - 1 );
      }
      else
      {
        // Unselected VS2003 tabs are separated by a short line
        if( horizontal )
          graphics.DrawLine( SystemPens.ControlDark, bounds.Right - 1, bounds.Top + 3, bounds.Right - 1, bounds.Bottom - 4 );
        else
          graphics.DrawLine( SystemPens.ControlDark, bounds.Left + 3, bounds.Bottom - 1, bounds.Right - 4, bounds.Bottom - 1 );
      }

      // The content area is the bounds minus the padding along the strip's axis only.
      Rectangle content = bounds;

      if( horizontal )
        content.Inflate( -c_padding, 0 );
      else
        content.Inflate( 0, -c_padding );

      if( m_image != null )
      {
        Size size = this.GetImageSize();
        // The image sits at the start of the content along the axis and is centred across it.
        Point location = horizontal
          ? new Point( content.X, content.Y + ( content.Height - size.Height ) / 2 )
          : new Point( content.X + ( content.Width - size.Width ) / 2, content.Y );

        // Images larger than 16 pixels are scaled down into the capped size.
        graphics.DrawImage( m_image, new Rectangle( location, size ) );

        if( horizontal )
        {
          content.X += size.Width + c_imageGap;
          content.Width -= size.Width + c_imageGap;
        }
        else
        {
          content.Y += size.Height + c_imageGap;
          content.Height -= size.Height + c_imageGap;
        }
      }

      // A collapsed tab shows only its image. Text is also skipped when there is none or when no
      // room is left after the image.
      if( ( m_collapsed ) || ( m_text.Length == 0 ) || ( content.Width <= 0 ) || ( content.Height <= 0 ) )
        return;

      Color foreColor = selected ? m_tabStrip.SelectedTabForeColor : m_tabStrip.TabForeColor;

      // The hot colour applies only to unselected tabs.
      if( m_hot && !selected )
        foreColor = SystemColors.HotTrack;

      using( Font font = this.CopyFontToPaint() )
      using( StringFormat format = new StringFormat( StringFormatFlags.NoWrap ) )
      using( Brush brush = new SolidBrush( foreColor ) )
      {
        format.Alignment = StringAlignment.Near;
        format.LineAlignment = StringAlignment.Center;
        format.Trimming = StringTrimming.EllipsisCharacter;

        if( horizontal )
        {
          graphics.DrawString( m_text, font, brush, content, format );
          return;
        }

        // Vertical strips: the text turned a quarter clockwise, top to bottom
        GraphicsState state = graphics.Save();
        // After moving to the content's top-right corner and rotating 90°, x runs downward. The
        // layout rectangle therefore swaps width and height.
        graphics.TranslateTransform( content.Right, content.Top );
        graphics.RotateTransform( 90 );
        graphics.DrawString( m_text, font, brush, new Rectangle( 0, 0, content.Height, content.Width ), format );
        graphics.Restore( state );
      }
    }

    protected internal virtual void OnMouseDown( MouseEventArgs e )
    {
      // Only the left button selects a tab.
      if( ( e != null ) && ( e.Button == MouseButtons.Left ) )
        this.Selected = true;
    }

    protected internal virtual void OnMouseMove( MouseEventArgs e )
    {
    }

    protected internal virtual void OnMouseUp( MouseEventArgs e )
    {
    }

    protected internal virtual void OnMouseEnter( EventArgs e )
    {
      m_hot = true;
      this.Invalidate();
    }

    protected internal virtual void OnMouseLeave( EventArgs e )
    {
      m_hot = false;
      this.Invalidate();
    }

    protected internal virtual void OnClick( EventArgs e )
    {
    }

    protected internal virtual void OnDoubleClick( EventArgs e )
    {
    }

    protected internal virtual void OnCancelMode( EventArgs e )
    {
      // Clears the hot state without repainting.
      m_hot = false;
    }

    /// <summary>
    /// The selected tab uses the strip's SelectedTabFont, the others its Font. The caller owns
    /// nothing: CopyFontToPaint copies it for a using block.
    /// </summary>
    protected virtual Font GetFontToPaint()
    {
      return this.Selected ? m_tabStrip.SelectedTabFont : m_tabStrip.Font;
    }

    private Font CopyFontToPaint()
    {
      // Returns a clone, so disposing it in a using block never disposes the strip's own font.
      return ( Font )this.GetFontToPaint().Clone();
    }

    private Size GetImageSize()
    {
      if( m_image == null )
        return Size.Empty;

      // Capped at 16 × 16 per side. A 24 × 12 image becomes 16 × 12.
      return new Size( Math.Min( m_image.Width, 16 ), Math.Min( m_image.Height, 16 ) );
    }

    private int GetImageLength()
    {
      if( m_image == null )
        return 0;

      Size size = this.GetImageSize();
      int length = ( m_tabStrip.Orientation == Orientation.Horizontal ) ? size.Width : size.Height;

      // The gap is counted only when expanded text follows the image.
      return length + ( ( m_text.Length > 0 && !m_collapsed ) ? c_imageGap : 0 );
    }

    /// <summary>
    /// The VS2005 tab: a slanted leading edge, straight elsewhere, open on the content side.
    /// </summary>
    private GraphicsPath CreateVS2005Outline( Rectangle bounds, bool horizontal )
    {
      GraphicsPath path = new GraphicsPath();
      // The slant is at most 6 pixels and never more than half the height. A 10-pixel-high tab
      // gets a slant of 5.
      int slant = Math.Min( 6, bounds.Height / 2 );
      bool contentBelow = ( m_tabStrip.ContentPosition == ContentPosition.Bottom );

      // Vertical strips use a plain rectangle with no slant.
      if( !horizontal )
      {
        path.AddRectangle( new Rectangle( bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1 ) );
        return path;
      }

      // The near edge faces the content. The path has no line along it, which leaves the outline
      // open on that side.
      int near = contentBelow ? bounds.Bottom - 1 : bounds.Top;
      int far = contentBelow ? bounds.Top : bounds.Bottom - 1;

      path.AddLine( bounds.Left, near, bounds.Left + slant, far );
      path.AddLine( bounds.Left + slant, far, bounds.Right - 1, far );
      path.AddLine( bounds.Right - 1, far, bounds.Right - 1, near );
      return path;
    }

    private TabStrip m_tabStrip;
    private string m_text = string.Empty;
    private Image m_image;
    private bool m_collapsed;
    private bool m_hot;
  }
}
