/*
 * Draws a button through an Xceed.UI theme in place of the standard button look. Mouse enter,
 * leave, down and up events update two flags and force an immediate repaint. OnPaint turns those
 * flags and Enabled into a ButtonUIState, paints the parent's back color, then the themed button
 * face, then the text aligned according to TextAlign. SimulatePush shows the pressed look for one
 * timer tick and then lets Push release it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Xceed.UI;

namespace Xceed.Grid.Controls
{
  [ToolboxItem( false )]
  public class ThemedButton : Button
  {
    internal ThemedButton()
    {
      // Turning off Opaque and turning on SupportsTransparentBackColor is what lets the next line
      // set a transparent BackColor; Windows Forms rejects a transparent BackColor on a control
      // that does not support it.
      base.SetStyle( ControlStyles.Opaque, false );
      base.SetStyle( ControlStyles.SupportsTransparentBackColor, true );

      this.BackColor = Color.Transparent;
    }

    #region Public Properties

    protected internal virtual Xceed.UI.Theme Theme
    {
      get
      {
        if( m_theme != null )
          return m_theme;

        return this.DefaultTheme;
      }
      set
      {
        // Assigning null clears the explicit theme, so the getter falls back to DefaultTheme.
        // Assigning a theme equal to the current one is ignored.
        if( value == null )
        {
          m_theme = null;
          return;
        }

        if( value.Equals( m_theme ) )
          return;

        m_theme = value;
      }
    }

    protected internal virtual Xceed.UI.Theme DefaultTheme
    {
      get
      {
        return ThemeCache.System;
      }
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Changes only the visual state; no Click is raised here. Update forces the pressed look to
    /// paint at once, and the timer's first Tick, at its default interval, calls Push to release
    /// it.
    /// </summary>
    public void SimulatePush()
    {
      m_isMouseDown = true;
      this.Invalidate();
      this.Update();

      // Disposing any timer still pending means a second call before the first releases starts the
      // delay over, with only one Push to come.
      if( m_timer != null )
        m_timer.Dispose();

      m_timer = new Timer();
      m_timer.Tick += new EventHandler( this.Push );
      m_timer.Start();
    }
    #endregion

    #region Protected Methods
    protected override void OnMouseDown( MouseEventArgs e )
    {
      // Only the left button sets the pressed look, matching how a standard button reacts.
      if( e.Button == MouseButtons.Left )
        m_isMouseDown = true;

      base.OnMouseDown( e );

      this.Invalidate();
      this.Update();
    }

    protected override void OnMouseUp( MouseEventArgs e )
    {
      if( e.Button == MouseButtons.Left )
        m_isMouseDown = false;

      base.OnMouseUp( e );

      this.Invalidate();
      this.Update();
    }

    protected override void OnMouseEnter( EventArgs e )
    {
      m_isMouseOver = true;

      base.OnMouseEnter( e );

      this.Invalidate();
      this.Update();
    }

    protected override void OnMouseLeave( EventArgs e )
    {
      m_isMouseOver = false;

      base.OnMouseLeave( e );

      this.Invalidate();
      this.Update();
    }

    protected override void OnPaint( PaintEventArgs e )
    {
      // The state is chosen in order of precedence: Disabled over Down over Hot, and none (0) when
      // the button is enabled, not pressed and not under the mouse.
      int flags = 0;

      base.OnPaint( e );

      if( !this.Enabled )
      {
        flags = ButtonUIState.Disabled;
      }
      else if( m_isMouseDown )
      {
        flags = ButtonUIState.Down;
      }
      else if( m_isMouseOver )
      {
        flags = ButtonUIState.Hot;
      }

      // Filling with the parent's back color stands in for the transparent background before the
      // themed face is painted on top.
      e.Graphics.FillRectangle( new SolidBrush( this.Parent.BackColor ), e.ClipRectangle );

      this.Theme.PaintButton( e.Graphics, this.ClientRectangle, new ButtonUIState( flags ), this.ForeColor, this.BackColor, 1.0 );

      // A shared static clone of GenericTypographic, so changing its alignment does not alter the
      // framework's global instance.
      StringFormat format = GenericTypographicStringFormat;

      // The horizontal half of TextAlign goes to Alignment and the vertical half to LineAlignment.
      // For example, BottomRight gives Far/Far, which puts the text in the lower-right corner of
      // the client area. All nine ContentAlignment values are handled.
      switch( this.TextAlign )
      {
        case ContentAlignment.BottomCenter:

          {
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Far;
            break;
          }
        case ContentAlignment.TopCenter:

          {
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Near;
            break;
          }
        case ContentAlignment.MiddleCenter:

          {
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;
            break;
          }
        case ContentAlignment.BottomLeft:

          {
            format.Alignment = StringAlignment.Near;
            format.LineAlignment = StringAlignment.Far;
            break;
          }
        case ContentAlignment.TopLeft:

          {
            format.Alignment = StringAlignment.Near;
            format.LineAlignment = StringAlignment.Near;
            break;
          }
        case ContentAlignment.MiddleLeft:

          {
            format.Alignment = StringAlignment.Near;
            format.LineAlignment = StringAlignment.Center;
            break;
          }
        case ContentAlignment.BottomRight:

          {
            format.Alignment = StringAlignment.Far;
            format.LineAlignment = StringAlignment.Far;
            break;
          }
        case ContentAlignment.TopRight:

          {
            format.Alignment = StringAlignment.Far;
            format.LineAlignment = StringAlignment.Near;
            break;
          }
        case ContentAlignment.MiddleRight:

          {
            format.Alignment = StringAlignment.Far;
            format.LineAlignment = StringAlignment.Center;
            break;
          }
      }

      e.Graphics.DrawString( this.Text, this.Font, new SolidBrush( this.ForeColor ), this.ClientRectangle, format );
    }
    #endregion Protected Methods

    /// <summary>
    /// Tick handler for SimulatePush. It stops and discards the timer so it fires only once, then
    /// clears the pressed flag and repaints at once.
    /// </summary>
    private void Push( object sender, EventArgs e )
    {
      m_timer.Stop();
      m_timer.Dispose();
      m_timer = null;

      m_isMouseDown = false;

      this.Invalidate();
      this.Update();
    }

    private static readonly StringFormat GenericTypographicStringFormat =
    ( StringFormat )StringFormat.GenericTypographic.Clone();

    Rectangle m_textRectangle = Rectangle.Empty;

    Theme m_theme;
    bool m_isMouseDown;
    bool m_isMouseOver;
    Timer m_timer;
  }
}
