using System;
using System.Drawing;
using System.Windows.Forms;

namespace Xceed.DockingWindows.TabStrip
{
  public enum RenderStyle
  {
    VS2003,
    VS2005
  }

  internal delegate void CloseButtonClickEventHandler( object sender, CloseButtonClickEventArgs e );

  internal class CloseButtonClickEventArgs : EventArgs
  {
    public CloseButtonClickEventArgs( Tab tab )
    {
      m_tab = tab;
    }

    public Tab Tab
    {
      get
      {
        return m_tab;
      }
    }

    private Tab m_tab;
  }

  internal sealed class WinMessages
  {
    private WinMessages()
    {
    }

    public const int WM_CANCELMODE = 0x001F;
    public const int WM_CAPTURECHANGED = 0x0215;
  }

  /// <summary>
  /// A small self-painted button of the strip: a glyph, a border while the mouse is over it in
  /// VS2003 style, a filled highlight in VS2005 style, grey when disabled.
  /// </summary>
  internal abstract class TabStripButton : Control
  {
    protected TabStripButton()
    {
      // All painting happens in OnPaint into a buffer, so the background fill and the glyph never
      // flicker as two separate passes.
      this.SetStyle( ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true );
      // Not selectable, so clicking a button never takes focus away from the strip.
      this.SetStyle( ControlStyles.Selectable, false );
    }

    public RenderStyle Style
    {
      get
      {
        return m_style;
      }
      set
      {
        m_style = value;
        this.Invalidate();
      }
    }

    protected abstract void PaintGlyph( Graphics graphics, Rectangle bounds, Color color );

    /// <summary>
    /// Under Mono hiding a control repaints its parent at once (Control.Update), and the strip
    /// hides its buttons while it lays itself out in its own paint: there the button is hidden
    /// once the strip's paint is over.
    /// </summary>
    protected override void SetVisibleCore( bool value )
    {
      // Records the last requested state even when the hide is deferred, so a Show that arrives
      // before the queued hide runs cancels it.
      m_visible = value;

      // Showing, non-Unix platforms, and controls without a created handle or parent handle go
      // straight through. BeginInvoke needs a handle.
      if( value || !Xceed.Utils.Win32.User32.IsUnix || !this.IsHandleCreated || ( this.Parent == null ) || !this.Parent.IsHandleCreated )
      {
        base.SetVisibleCore( value );
        return;
      }

      // The posted call runs once the message loop is free, which is after the strip's current
      // paint has returned.
      this.BeginInvoke( new MethodInvoker( delegate
      {
        // Skipped if the button was shown again meanwhile or has been disposed.
        if( !m_visible && !this.IsDisposed )
          base.SetVisibleCore( false );
      } ) );
    }

    protected override void OnPaint( PaintEventArgs e )
    {
      Rectangle bounds = this.ClientRectangle;
      // Filled with the parent's colour so the button blends into the strip.
      Color backColor = ( this.Parent != null ) ? this.Parent.BackColor : SystemColors.Control;

      using( Brush brush = new SolidBrush( backColor ) )
        e.Graphics.FillRectangle( brush, bounds );

      if( m_hot && this.Enabled )
      {
        // One pixel narrower and shorter, because DrawRectangle covers width + 1 pixels and the
        // right and bottom edges would otherwise fall outside the control.
        Rectangle border = new Rectangle( 0, 0, bounds.Width - 1, bounds.Height - 1 );

        // VS2005 shows a filled highlight with a border. VS2003 shows a 3D edge that is sunken
        // while pressed and raised otherwise.
        if( m_style == RenderStyle.VS2005 )
        {
          e.Graphics.FillRectangle( SystemBrushes.GradientInactiveCaption, border );
          e.Graphics.DrawRectangle( SystemPens.Highlight, border );
        }
        else
          ControlPaint.DrawBorder3D( e.Graphics, bounds, m_pressed ? Border3DStyle.SunkenOuter : Border3DStyle.RaisedInner );
      }

      this.PaintGlyph( e.Graphics, bounds, this.Enabled ? SystemColors.ControlText : SystemColors.GrayText );
      base.OnPaint( e );
    }

    protected override void OnMouseEnter( EventArgs e )
    {
      m_hot = true;
      this.Invalidate();
      base.OnMouseEnter( e );
    }

    protected override void OnMouseLeave( EventArgs e )
    {
      m_hot = false;
      // Leaving also clears the pressed state, so coming back with the button still down draws the
      // raised edge.
      m_pressed = false;
      this.Invalidate();
      base.OnMouseLeave( e );
    }

    protected override void OnMouseDown( MouseEventArgs e )
    {
      m_pressed = true;
      this.Invalidate();
      base.OnMouseDown( e );
    }

    protected override void OnMouseUp( MouseEventArgs e )
    {
      m_pressed = false;
      this.Invalidate();
      base.OnMouseUp( e );
    }

    protected override void OnEnabledChanged( EventArgs e )
    {
      this.Invalidate();
      base.OnEnabledChanged( e );
    }

    protected static void FillTriangle( Graphics graphics, Color color, Point a, Point b, Point c )
    {
      using( Brush brush = new SolidBrush( color ) )
        graphics.FillPolygon( brush, new Point[] { a, b, c } );
    }

    private RenderStyle m_style;
    private bool m_visible;
    private bool m_hot;
    private bool m_pressed;
  }

  internal class CloseButton : TabStripButton
  {
    protected override void PaintGlyph( Graphics graphics, Rectangle bounds, Color color )
    {
      // Centres a 7 × 7 glyph. In a 15 × 15 button, x and y are offset by 4.
      int x = bounds.X + ( bounds.Width - 7 ) / 2;
      int y = bounds.Y + ( bounds.Height - 7 ) / 2;

      using( Pen pen = new Pen( color ) )
      {
        // Two strokes one pixel apart give a 2-pixel-thick cross. Each stroke runs from x + i to x
        // + 5 + i.
        for( int i = 0; i < 2; i++ )
        {
          graphics.DrawLine( pen, x + i, y, x + 6 + i - 1, y + 6 );
          graphics.DrawLine( pen, x + i, y + 6, x + 6 + i - 1, y );
        }
      }
    }
  }

  internal class ScrollButton : TabStripButton
  {
    /// <summary>
    /// True: the arrow points to the previous tabs (left, or up in a vertical strip).
    /// </summary>
    public bool PreviousScrollButtonDirection
    {
      get
      {
        return m_previous;
      }
      set
      {
        m_previous = value;
        this.Invalidate();
      }
    }

    protected override void PaintGlyph( Graphics graphics, Rectangle bounds, Color color )
    {
      // The arrow is 4 pixels wide and 8 high around the centre. It points left when m_previous is
      // set and right otherwise.
      int cx = bounds.X + bounds.Width / 2;
      int cy = bounds.Y + bounds.Height / 2;

      if( m_previous )
        FillTriangle( graphics, color, new Point( cx - 2, cy ), new Point( cx + 2, cy - 4 ), new Point( cx + 2, cy + 4 ) );
      else
        FillTriangle( graphics, color, new Point( cx + 2, cy ), new Point( cx - 2, cy - 4 ), new Point( cx - 2, cy + 4 ) );
    }

    private bool m_previous;
  }

  internal class DropDownButton : TabStripButton
  {
    protected override void PaintGlyph( Graphics graphics, Rectangle bounds, Color color )
    {
      int cx = bounds.X + bounds.Width / 2;
      int cy = bounds.Y + bounds.Height / 2;

      // A downward triangle 8 pixels wide and 4 high, drawn just below the centre.
      FillTriangle( graphics, color, new Point( cx - 4, cy - 1 ), new Point( cx + 4, cy - 1 ), new Point( cx, cy + 3 ) );
    }
  }
}
