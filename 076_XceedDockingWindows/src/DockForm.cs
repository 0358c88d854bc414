using System;
using System.Windows.Forms;
using System.Drawing;
using Xceed.Utils.Win32;

namespace Xceed.DockingWindows
{
  internal class DockForm : Form
  {
    public DockForm()
    {
      // User painting into a double buffer means OnPaint alone draws the outline, without flicker
      // while it follows the mouse.
      SetStyle( ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true );

      this.MinimumSize  = new Size( 1, 1 );
      this.StartPosition = FormStartPosition.Manual; // Explicit for awareness
      this.ShowInTaskbar = false;
      this.FormBorderStyle = FormBorderStyle.None;
      this.TopLevel = true;

      // The brush lives as long as the form and is released in Dispose, not per paint.
      // Under Mono gdi32 has no CreateBitmap: the same one-pixel checkerboard as a hatch brush.
      m_backgroundBrush = User32.IsUnix ? ( Brush )new System.Drawing.Drawing2D.HatchBrush( System.Drawing.Drawing2D.HatchStyle.Percent50, Color.Black, Color.White ) : CreateWindowMoveFrameBrush();
    }

    protected override void Dispose ( bool disposing )
    {
      base.Dispose ( disposing );

      if ( disposing )
      {
        if ( m_backgroundBrush != null )
        {
          m_backgroundBrush.Dispose();
          m_backgroundBrush = null;
        }
      }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      Graphics g = e.Graphics;

      // Paint the background
      g.FillRegion( m_backgroundBrush, Region );
    }

    private System.Drawing.Brush m_backgroundBrush = null;

    private static TextureBrush CreateWindowMoveFrameBrush()
    {
      // Alternating rows 85 and 170 (01010101, 10101010) give a one-pixel checkerboard in a
      // monochrome 8x8 bitmap.
      short[] bitmap8x8 = new short[] { 85, 170, 85, 170, 85, 170, 85, 170 };
      Bitmap bmp = Image.FromHbitmap ( Gdi32.CreateBitmap(8, 8, 1, 1, bitmap8x8), IntPtr.Zero );
      TextureBrush brush = null ;

      brush = new TextureBrush ( bmp );
      return brush;
    }
  }
}
