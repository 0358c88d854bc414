/*
 * A floating tooltip window painted in the system Info colours. SetToolTip measures the text,
 * sizes the window to it plus Margin on each side, and can place it centred below the mouse. The
 * window is then kept inside the working area of its screen. Null or empty text hides the window
 * and clears the stored text. OnPaint draws a frame and the text at the Margin offset.
 */
namespace Xceed.Utils.Windows
{
  using System;
  using System.Drawing;
  using System.Windows.Forms;

  internal class XceedToolTip : FloatingWindow
  {
    bool m_autoLocation = true;
    string m_toolTipText = string.Empty;
 	int m_verticalMargin = 0;
    /// <summary>
    /// Padding in pixels, added on each side when sizing and used as the text origin in OnPaint.
    /// </summary>
    const int Margin = 2;

    public XceedToolTip(Form owner):base(owner)
    {
      this.BackColor = SystemColors.Info;
      this.ForeColor = SystemColors.InfoText;
    }

    public XceedToolTip( int verticalMargin, Form owner )
      : this(owner)
    {
      // Gap between the cursor and the tooltip, applied below the cursor and also when the window
      // flips above it.
      m_verticalMargin = verticalMargin;
    }


    public bool AutoLocation
    {
      get
      {
        return m_autoLocation;
      }
      set
      {
        m_autoLocation = value;
      }
    }

    public void SetToolTip( string toolTip )
    {
      if( ( toolTip == null ) || ( toolTip == string.Empty ) )
      {
        HideWindow();
        m_toolTipText = string.Empty;
      }
      else
      {
        // Passing the current text again does nothing, so the window is neither resized nor moved.
        if( toolTip != m_toolTipText )
        {
          m_toolTipText = toolTip;

          using( Graphics g = this.CreateGraphics() )
          {
            SizeF size = g.MeasureString( m_toolTipText, this.Font );

            this.Width = Convert.ToInt32( size.Width ) + ( 2 * Margin );
            this.Height = Convert.ToInt32( size.Height ) + ( 2 * Margin );

            if( m_autoLocation )
            {
              this.Top = Control.MousePosition.Y + m_verticalMargin;
              this.Left = Control.MousePosition.X - ( this.Width / 2 );
            }

            // The screen is chosen from the window's new location, not from the mouse position.
            Rectangle workingArea = Screen.FromPoint( this.Location ).WorkingArea;

            if( this.Right > workingArea.Right )
            {
              this.Left = workingArea.Right - this.Width;
            }

            if( this.Left < workingArea.Left )
            {
              this.Left = workingArea.Left;
            }

            // Flips the window above the cursor, using the mouse position even when AutoLocation
            // is false.
            if( this.Bottom > workingArea.Bottom )
            {
              this.Top = Control.MousePosition.Y - this.Height - m_verticalMargin;
            }

            if( this.Top < workingArea.Top )
            {
              this.Top = workingArea.Top;
            }
          }

          if( !this.Visible )
            this.ShowWindow();

          this.Invalidate();
        }
      }
    }

    protected override void OnPaint( PaintEventArgs e )
    {
      base.OnPaint( e );

      Rectangle bounds = this.ClientRectangle;
      // Shrinks the rectangle by one pixel because DrawRectangle draws its right and bottom edges
      // one pixel past the given width and height.
      bounds.Width -= 1;
      bounds.Height -= 1;

      e.Graphics.DrawRectangle( SystemPens.WindowFrame, bounds );

      e.Graphics.DrawString( m_toolTipText, this.Font, SystemBrushes.FromSystemColor( SystemColors.InfoText ), ( float )Margin, ( float )Margin );
    }
  }
}
