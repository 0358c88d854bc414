/*
 * A 12-pixel text row that cannot become current or selected. It paints itself as a light band
 * with a lighter block at a fixed left margin, holding the upper-cased description in small Arial.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Xceed.Grid.Design
{
  internal class EmptySectionRow : TextRow
  {
    public EmptySectionRow()
    {
      this.Height = DefaultHeight;
      this.MinHeight = DefaultHeight;
      this.MaxHeight = DefaultHeight;
      this.CanBeCurrent = false;
      this.CanBeSelected = false;
    }

    public EmptySectionRow( string description )
    {
      this.Height = DefaultHeight;
      this.MinHeight = DefaultHeight;
      this.MaxHeight = DefaultHeight;
      this.CanBeCurrent = false;
      this.CanBeSelected = false;

      // Upper-casing uses the invariant culture, so the result does not depend on the current
      // culture.
      this.Text = description.ToUpper( System.Globalization.CultureInfo.InvariantCulture );
    }

    /// <summary>
    /// The constructors set Height, MinHeight and MaxHeight all to this value, which pins the row
    /// at 12 pixels.
    /// </summary>
    protected override int DefaultHeight
    {
      get
      {
        return ROW_HEIGHT;
      }
    }

    protected override void PaintForeground( GridPaintEventArgs e )
    {
      base.PaintForeground( e );

      // The base foreground is drawn first and is then covered by the full-width fill. The lighter
      // text block goes on top of that, and the dark text is drawn last.
      using( Font font = new Font( DESCRIPTION_FONT_FAMILY, DESCRIPTION_FONT_SIZE ) )
      {
        // Measure the text.
        SizeF measuredSize = e.Graphics.MeasureString( this.Text, font );
        // Ceiling rounds the measured size up. For example, a width of 41.3 becomes 42.
        Size txtSize = Size.Ceiling( measuredSize );

        Rectangle textRect = e.DisplayRectangle;
        // The text block starts at x = 20 and is as wide as the text. Its vertical position and
        // height come from the display rectangle.
        textRect.X = LEFT_MARGIN;
        textRect.Width = txtSize.Width;

        // paint background
        Brush backBrush = new SolidBrush( Color.FromArgb( SystemColors.Control.A, ControlPaint.Light( SystemColors.Control ) ) );
        try
        {
          e.Graphics.FillRectangle( backBrush, e.DisplayRectangle );
        }
        finally
        {
          if( backBrush != null )
          {
            ( ( IDisposable )( backBrush ) ).Dispose();
          }
        }


        using( Brush shadBrush = new SolidBrush( Color.FromArgb( SystemColors.Control.A, ControlPaint.LightLight( SystemColors.Control ) ) ) )
        {
          e.Graphics.FillRectangle( shadBrush, textRect );
        }

        using( Brush bckBrush = new SolidBrush( Color.FromArgb( SystemColors.Control.A, ControlPaint.Dark( SystemColors.Control ) ) ) )
        {
          e.Graphics.DrawString( this.Text, font, bckBrush, textRect );
        }
      }
    }

    private const int LEFT_MARGIN = 20;

    private const string DESCRIPTION_FONT_FAMILY = "Arial";
    private const int DESCRIPTION_FONT_SIZE = 7;

    private const int ROW_HEIGHT = 12;
  }
}
