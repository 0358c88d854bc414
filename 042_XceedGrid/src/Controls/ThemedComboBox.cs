/*
 * Draws a combo box's border and drop-down button through an Xceed.UI theme. The native combo box
 * is left to paint its text area. After the base WndProc handles WM_PAINT or WM_PRINT,
 * RepaintBorders clips to the border ring and the button and calls the theme to paint there. The
 * button rectangle and whether the mouse is over it are saved during that repaint. OnMouseMove and
 * WM_LBUTTONUP use those saved values to invalidate just the button when its hot or pressed look
 * may change.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using Xceed.UI;

namespace Xceed.Grid.Controls
{
  [ToolboxItem( false )]
  public class ThemedComboBox : ComboBox
  {
    internal ThemedComboBox()
    {
      base.SetStyle( ControlStyles.DoubleBuffer, true );
    }

    internal Theme Theme
    {
      get
      {
        return this.AmbientTheme;
      }
    }

    internal Theme AmbientTheme
    {
      get
      {
        // This code is placed as a property instead of in
        // OnPaint/OnPaintDisabled so that other methods may
        // know about the ambient theme before a paint (which
        // may never happen, e.g., if the combo box is flat and
        // the mouse remains outside the control).

        EditorContainer editorContainer = this.Parent as EditorContainer;

        if( ( this.Parent != null ) && ( editorContainer != null ) )
          return editorContainer.Theme;

        return this.DefaultTheme;
      }
    }

    internal Theme DefaultTheme
    {
      get
      {
        return ThemeCache.System;
      }
    }

    protected override void OnMouseEnter( EventArgs e )
    {
      base.OnMouseEnter( e );
      this.Invalidate();
    }

    protected override void OnMouseLeave( EventArgs e )
    {
      base.OnMouseLeave( e );
      this.Invalidate();
    }

    protected override void OnMouseMove( MouseEventArgs e )
    {
      base.OnMouseMove( e );

      // Invalidate iff overButton has changed.

      bool mouseInButton = m_buttonRectangle.Contains( e.X, e.Y );

      // m_overButton holds the state seen at the last repaint, so the button is invalidated only
      // when the mouse crosses its edge. While it is still -1, before any repaint, neither test
      // matches.
      if( (  mouseInButton && ( m_overButton == 0 ) ) ||
          ( !mouseInButton && ( m_overButton == 1 ) ) )
      {
        this.Invalidate( m_buttonRectangle );
      }
    }

    [System.Security.Permissions.SecurityPermission(
      System.Security.Permissions.SecurityAction.InheritanceDemand,
      UnmanagedCode = true )]
    [System.Security.Permissions.SecurityPermission(
      System.Security.Permissions.SecurityAction.LinkDemand,
      UnmanagedCode = true )]
    protected override void WndProc( ref Message m )
    {
      // The native window paints first, and the themed border and button are drawn over its output
      // afterwards.
      base.WndProc( ref m );

      switch( m.Msg )
      {
        case 514: // WM_LBUTTONUP

          // Releasing the left button ends the pressed look, so the button area is repainted.
          this.Invalidate( m_buttonRectangle );
          break;

        case 15: // WM_PAINT         

          using( Graphics graphics = Graphics.FromHwnd( this.Handle ) )
          {
            this.RepaintBorders( graphics );
          }

          break;

        case Xceed.Utils.Win32.Messages.WM_PRINT:

          // For WM_PRINT, WParam carries the device context to draw into, so the borders also
          // appear in printed or captured images of the control.
          using( Graphics graphics = Graphics.FromHdc( m.WParam ) )
          {
            this.RepaintBorders( graphics );
          }

          break;
      }
    }

    private void RepaintBorders( Graphics graphics )
    {
      // The container makes the SetClip call below undone at EndContainer, so the caller's
      // Graphics is left with its own clip.
      GraphicsContainer gcontainer = graphics.BeginContainer();

      try
      {
        Color foreColor = this.ForeColor;
        Color backColor = this.BackColor;
        Rectangle clientRect = this.ClientRectangle;
        Rectangle outterBorderRect = Rectangle.Empty;
        Rectangle innerBorderRect = Rectangle.Empty;
        int flags = 0;

        // Writing m_buttonRectangle on every repaint keeps the hit testing in OnMouseMove in step
        // with the current size and RightToLeft layout.
        this.Theme.CalculateComboBoxRectangles( clientRect,
          ( this.RightToLeft == System.Windows.Forms.RightToLeft.Yes ), out outterBorderRect, out m_buttonRectangle );

        // When disabled, m_overButton keeps its last value and only the Disabled state is painted.
        if( !this.Enabled )
        {
          flags = ButtonUIState.Disabled;
        }
        else if( !m_buttonRectangle.Contains( PointToClient( MousePosition ) ) )
        {
          m_overButton = 0;
        }
        else
        {
          m_overButton = 1;

          // The pressed look needs the left button held and the combo box focused; otherwise a
          // hover shows Hot.
          if( ( MouseButtons == MouseButtons.Left ) && this.Focused )
            flags = ButtonUIState.Down;
          else
            flags = ButtonUIState.Hot;
        }

        // The clip covers a 2-pixel ring inside the outer border plus the button. For example, an
        // outer rectangle of (0,0,100,21) removes (2,2,96,17), so theme painting cannot cover the
        // native text area.
        using( Region region = new Region( outterBorderRect ) )
        {
          innerBorderRect = outterBorderRect;
          innerBorderRect.Inflate( -2, -2 );
          region.Exclude( innerBorderRect );
          region.Union( m_buttonRectangle );
          graphics.SetClip( region, CombineMode.Intersect );

          ButtonUIState state = new ButtonUIState( flags );

          this.Theme.PaintComboBox( graphics, clientRect, state,
            foreColor, backColor, 1.0, outterBorderRect, m_buttonRectangle );
        }
      }
      finally
      {
        graphics.EndContainer( gcontainer );
      }
    }

    /// <summary>
    /// -1 until the first repaint, then 0 when the mouse was outside the button at that repaint and
    /// 1 when it was inside.
    /// </summary>
    int m_overButton = -1;
    Rectangle m_buttonRectangle = Rectangle.Empty;
  }
}
