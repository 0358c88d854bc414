/*
 * Custom-drawn control that shows SubSection items as a centred grid of tiles, each a thumbnail
 * above a title. Setting Items triggers layout, and OnLayout computes how many tiles fit per line
 * and one bounds rectangle per item. Painting, hit-testing and invalidation all read those
 * rectangles by the item's array index, so the two arrays must correspond. Hovering over a tile
 * sets MouseOverItem and also makes that tile current, while arrow keys move the current item by
 * one step or by one line. The current tile gets a translucent rounded highlight, bordered only
 * while the control has focus, and both changes raise events.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Resources;

namespace Xceed.Grid.Samples
{
  public class WelcomeListView : System.Windows.Forms.Control
  {
    public WelcomeListView()
    {
      // All painting happens in OnPaint through a back buffer, and ResizeRedraw repaints the whole
      // control on resize.
      this.SetStyle( ControlStyles.UserPaint |
                     ControlStyles.ResizeRedraw | 
                     ControlStyles.UserMouse | 
                     ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.DoubleBuffer, true );


      this.Font = WelcomeListView.LabelsFont;
      this.ForeColor = WelcomeListView.LabelsForeColor;
      base.BackColor = Color.White;
 
    }

    public SubSection[] Items
    {
      get
      {
        return m_items;
      }
      set
      {
        // PerformLayout rebuilds the tile rectangles for the new array; mutating the old array in
        // place does not trigger this.
        m_items = value;
        this.PerformLayout();
      }
    }

    public SubSection MouseOverItem
    {
      get
      {
        return m_mouseOverItem;
      }
    }

    public event EventHandler MouseOverItemChanged;

    public SubSection CurrentItem
    {
      get
      {
        return m_currentItem;
      }
      set
      {
        // Assigning the same item does nothing and raises no event. Otherwise both the old and the
        // new tile are invalidated, so only those two repaint.
        if( m_currentItem == value )
          return;

        if( m_currentItem != null )
          this.Invalidate( this.GetItemBounds( m_currentItem ) );

        m_currentItem = value;

        if( m_currentItem != null )
          this.Invalidate( this.GetItemBounds( m_currentItem ) );

        this.OnCurrentItemChanged( EventArgs.Empty );
      }
    }

    public event EventHandler CurrentItemChanged;

    protected virtual void OnCurrentItemChanged( EventArgs e )
    {
      if( this.CurrentItemChanged != null )
        this.CurrentItemChanged( this, EventArgs.Empty );
    }

    protected virtual void OnMouseOverItemChanged( EventArgs e )
    {
      if( this.MouseOverItemChanged != null )
        this.MouseOverItemChanged( this, EventArgs.Empty );
    }

    protected override void OnLeave( EventArgs e )
    {
      // The highlight border depends on Focused, so the current tile is repainted whenever focus
      // leaves or enters.
      if( m_currentItem != null )
        this.Invalidate( this.GetItemBounds( m_currentItem ) );

      base.OnLeave( e );
    }

    protected override void OnEnter( EventArgs e )
    {
      if( m_currentItem != null )
        this.Invalidate( this.GetItemBounds( m_currentItem ) );

      base.OnEnter( e );
    }

    protected override void OnMouseDown( MouseEventArgs e )
    {
      if( m_mouseOverItem != null )
        Cursor.Current = Cursors.Hand;

      base.OnMouseDown( e );
    }

    protected override void OnMouseMove( MouseEventArgs e )
    {
      Point point = new Point( e.X, e.Y );

      // Repeated moves at the same point skip the hit test, but the hand cursor is still set below
      // on every move.
      if( m_lastMouseMovePoint != point )
      {
        m_lastMouseMovePoint = point;

        SubSection newMouseOverItem = this.GetItemAtPoint( point );

        if( m_mouseOverItem != newMouseOverItem )
        {
          m_mouseOverItem = newMouseOverItem;
          this.OnMouseOverItemChanged( EventArgs.Empty );
        }

        // Hovering makes the tile current, so mouse and keyboard share one selection; moving onto
        // empty space leaves the current item unchanged.
        if( ( newMouseOverItem != null ) && ( newMouseOverItem != this.CurrentItem ) )
          this.CurrentItem = m_mouseOverItem;
      }

      if( m_mouseOverItem != null )
        Cursor.Current = Cursors.Hand;

      base.OnMouseMove( e );
    }

    protected override void OnMouseLeave( EventArgs e )
    {
      if( m_mouseOverItem != null )
      {
        m_mouseOverItem = null;
        this.OnMouseOverItemChanged( EventArgs.Empty );
      }

      base.OnMouseLeave( e );
    }

    /// <summary>
    /// Claiming the arrow keys as input keys makes them reach OnKeyDown instead of moving focus to
    /// another control.
    /// </summary>
    protected override bool IsInputKey( Keys keyData )
    {
      return ( ( keyData == Keys.Left )
          | ( keyData == Keys.Right )
          | ( keyData == Keys.Up )
          | ( keyData == Keys.Down ) );
    }

    protected override void OnKeyDown( KeyEventArgs e )
    {
      base.OnKeyDown( e );

      if( e.Handled )
        return;

      switch( e.KeyData )
      {
        case Keys.Left:
          // GetItemIndex gives -1 when there is no current item, and the keys then do nothing.
          // Left and Right step through the linear index, so they wrap across line ends. Up and
          // Down jump by m_itemPerLine: with 4 per line, index 6 goes to 2 or to 10 if that
          // exists. When the control is narrower than one tile, m_itemPerLine is 0 and Up and Down
          // reselect the same item.
          int sectionIndexLeft = this.GetItemIndex( m_currentItem );

          if( ( sectionIndexLeft != -1 ) && ( sectionIndexLeft > 0 ) )
          {
            this.CurrentItem = this.m_items[ sectionIndexLeft - 1 ];
            e.Handled = true;
          }
          break;
        case Keys.Right:
          int sectionIndexRight = this.GetItemIndex( m_currentItem );

          if( ( sectionIndexRight != -1 ) && ( sectionIndexRight < ( this.m_items.Length - 1 ) ) )
          {
            this.CurrentItem = this.m_items[ sectionIndexRight + 1 ];
            e.Handled = true;
          }
          break;
        case Keys.Up:
          int sectionIndexUp = this.GetItemIndex( m_currentItem );

          if( ( sectionIndexUp != -1 ) && ( ( sectionIndexUp - m_itemPerLine ) >= 0 ) )
          {
            this.CurrentItem = this.m_items[ sectionIndexUp - m_itemPerLine ];
            e.Handled = true;
          }
          break;
        case Keys.Down:
          int sectionIndexDown = this.GetItemIndex( m_currentItem );

          if( ( sectionIndexDown != -1 ) && ( ( sectionIndexDown + m_itemPerLine ) < this.m_items.Length ) )
          {
            this.CurrentItem = this.m_items[ sectionIndexDown + m_itemPerLine ];
            e.Handled = true;
          }
          break;
      }
    }

    protected override void OnLayout( LayoutEventArgs levent )
    {
      if( m_items != null )
      {
        Rectangle clientRectangle = this.ClientRectangle;

        // The label area is two lines of the font, rounded up.
        int labelHeight = ( int )Math.Ceiling( WelcomeListView.LabelsFont.GetHeight() ) * 2;
        int itemHeight = labelHeight + WelcomeListView.ThumbnailSize.Height + InnerPadding + ( 2 * ItemBorderPadding );
        // With the constants, itemWidth is max(135, 105) + 8 = 143.
        int itemWidth = Math.Max( WelcomeListView.LabelWidth, WelcomeListView.ThumbnailSize.Width )
            + ( 2 * WelcomeListView.ItemBorderPadding );

        // Example: client width 600 gives 605 / 148 = 4 tiles, totalWidth 4 * 148 - 5 = 587 and
        // leftOffset (600 - 587) / 2 = 6, centring the block.
        m_itemPerLine = ( clientRectangle.Width + InnerPadding ) / ( itemWidth + InnerPadding );

        int totalWidth = m_itemPerLine * ( itemWidth + InnerPadding ) - InnerPadding;
        int leftOffset = ( clientRectangle.Width - totalWidth ) / 2;
        Rectangle bounds = clientRectangle;
        bounds.X += leftOffset;
        bounds.Width = totalWidth;

        m_itemsBounds = new Rectangle[ m_items.Length ];

        int top = bounds.Y;
        int left = bounds.X;

        for( int i = 0; i < m_items.Length; i++ )
        {
          // A tile wraps to a new line when it would pass the right edge; the left != 0 test keeps
          // a tile starting at x 0 on the current line even when it does not fit.
          if( ( left + itemWidth ) > bounds.Right && left != 0 )
          {
            left = bounds.X;
            top += InnerPadding + itemHeight;
          }

          m_itemsBounds[ i ] = new Rectangle( left, top, itemWidth, itemHeight );

          left += itemWidth + InnerPadding;
        }
      }
      else
      {
        // With no items there are no rectangles, so painting and hit-testing find nothing.
        m_itemsBounds = null;
      }
      
      base.OnLayout (levent);
    }

    protected override void OnPaint( PaintEventArgs e )
    {
      using ( SolidBrush backGroudBrush = new SolidBrush( this.BackColor ) )
        e.Graphics.FillRectangle( backGroudBrush, this.ClientRectangle );

      if( m_itemsBounds != null )
      {
        for( int i = 0; i < m_itemsBounds.Length; i++ )
        {
          // Rectangles and items are matched by index, so drawing stops at the shorter array.
          if(i>=m_items.Length)
            break;

          Rectangle bounds = m_itemsBounds[ i ];

          // Tiles outside the invalidated region are skipped, which makes invalidating one tile
          // cheap.
          if( !bounds.IntersectsWith( e.ClipRectangle ) )
            continue;

          SubSection item = m_items[ i ];

          // The thumbnail area is the tile inset by ItemBorderPadding and one thumbnail tall; the
          // text fills from InnerPadding below it to the tile bottom. With width 143 - 8 = 135, a
          // 105-wide image is offset by 15 to centre it.
          Rectangle drwBounds = bounds;
          drwBounds.X += WelcomeListView.ItemBorderPadding;
          drwBounds.Y += WelcomeListView.ItemBorderPadding;
          drwBounds.Width -= 2 * WelcomeListView.ItemBorderPadding;
          drwBounds.Height = WelcomeListView.ThumbnailSize.Height;

          Rectangle textBounds = drwBounds;
          textBounds.Y = drwBounds.Bottom + WelcomeListView.InnerPadding;
          textBounds.Height = bounds.Bottom - textBounds.Y;
          e.Graphics.DrawImage( item.Thumbnail, 
                                drwBounds.X + ( drwBounds.Width - WelcomeListView.ThumbnailSize.Width ) / 2, 
                                drwBounds.Y );

          using( SolidBrush foreBrush = new SolidBrush( this.ForeColor ) )
            e.Graphics.DrawString( item.Title, this.Font, foreBrush, textBounds, WelcomeListView.LabelsStringFormat );

          // Drawn last, so the translucent highlight lies over the thumbnail and title.
          if( m_currentItem == item )
            this.DrawHotEffect( e.Graphics, bounds );
        }
      }

      base.OnPaint( e );
    }

    /// <summary>
    /// Uses the same rounded-path technique as the header rows but with 16x16 corners, shrinking by
    /// 1 for the path and restoring the size for the gradient.
    /// </summary>
    private void DrawHotEffect( Graphics graphics, Rectangle bounds )
    {
      Rectangle area = bounds;

      using( GraphicsPath graphicsPath = new GraphicsPath() )
      {
        Size cornerSize = new Size( 16, 16 );

        area.Width -= 1;
        area.Height -= 1;

        graphicsPath.AddArc(   area.X,
          area.Y,
          cornerSize.Width,
          cornerSize.Height,
          180,
          90 );

        graphicsPath.AddArc(   area.Right - cornerSize.Width,
          area.Y,
          cornerSize.Width,
          cornerSize.Height,
          270,
          90 );

        graphicsPath.AddArc(   area.Right - cornerSize.Width,
          area.Bottom - cornerSize.Height,
          cornerSize.Width,
          cornerSize.Height,
          0,
          90 );

        graphicsPath.AddArc(   area.X,
          area.Bottom - cornerSize.Height,
          cornerSize.Width,
          cornerSize.Height,
          90,
          90 );

        graphicsPath.CloseFigure();

        area.Width += 1;
        area.Height += 1;

        SmoothingMode oldSmothingMode = graphics.SmoothingMode;

        try
        {
          graphics.SmoothingMode = SmoothingMode.AntiAlias;

          //Fill the back
          using( Brush brush = new LinearGradientBrush( area, 
            WelcomeListView.HotColor1,
            WelcomeListView.HotColor2,
            90.0F ) )
            graphics.FillPath( brush, graphicsPath );

          // The border marks keyboard focus; without focus only the tinted fill shows.
          if( this.Focused )
          {
            //Draw the border
            using( Pen pen = new Pen( WelcomeListView.HotBorderColor, 1 ) )
            {
              graphics.DrawPath( pen, graphicsPath );
            }
          }
        }
        finally
        {
          graphics.SmoothingMode = oldSmothingMode;
        }
      }
    }

    private int GetItemIndex( SubSection item )
    {
      // Returns -1 when the item is null or not in Items.
      return Array.IndexOf( m_items, item );
    }

    private SubSection GetItemAtPoint( Point point )
    {
      // Returns the first tile containing the point; the layout does not overlap tiles.
      if( m_itemsBounds == null )
        return null;

      for( int i = 0; i < m_itemsBounds.Length; i++ )
      {
        if( m_itemsBounds[ i ].Contains( point ) )
        {
          if( i >= m_items.Length )
            return null;
          else
            return m_items[ i ];
        }
      }

      return null;
    }

    private Rectangle GetItemBounds( SubSection item )
    {
      // Returns Rectangle.Empty when the item is absent or no layout has run yet.
      int index = Array.IndexOf( m_items, item );

      if( index == -1 )
        return Rectangle.Empty;

      if( m_itemsBounds == null )
        return Rectangle.Empty;

      return m_itemsBounds[ index ];
    }
    
    private const int BorderPadding = 0;
    private const int InnerPadding = 5;

    private const int ItemBorderPadding = 4;
    private const int ItemInnerPadding = 5;

    private const int LabelWidth = 135;
    private const int ThumbnailWidth = 105;

    /// <summary>
    /// Thumbnail height keeps DemoExplorer.PlayAreaSize's aspect ratio at a width of 105; for
    /// example, a 400x300 play area gives 105x78.
    /// </summary>
    public static readonly Size ThumbnailSize = new Size( ThumbnailWidth,
      ( DemoExplorer.PlayAreaSize.Height * ThumbnailWidth ) / DemoExplorer.PlayAreaSize.Width );

    private static readonly StringFormat LabelsStringFormat = new StringFormat();

    private static readonly Font LabelsFont = new Font( "Arial",
      10,
      System.Drawing.FontStyle.Bold );
    private static readonly Color LabelsForeColor = Color.FromArgb( 123, 119, 118 );

    private static readonly Color HotColor1 = Color.FromArgb( 28, 216, 84, 2 );
    private static readonly Color HotColor2 = Color.FromArgb( 100, 216, 84, 2 );
    private static readonly Color HotBorderColor = Color.FromArgb( 216, 84, 2 );
    
    /// <summary>
    /// Lets OnMouseMove skip hit-testing when the pointer has not actually moved.
    /// </summary>
    private Point m_lastMouseMovePoint;

    private Rectangle[] m_itemsBounds;
    private SubSection[] m_items;
    private SubSection m_currentItem;
    private SubSection m_mouseOverItem;
    /// <summary>
    /// Set by OnLayout and read by Up and Down; it stays 0 until the first layout with items.
    /// </summary>
    private int m_itemPerLine;

    /// <summary>
    /// Centres every label horizontally, for all instances, through the shared StringFormat.
    /// </summary>
    static WelcomeListView ()
    {
      LabelsStringFormat.Alignment = StringAlignment.Center;
    }
  }
}
