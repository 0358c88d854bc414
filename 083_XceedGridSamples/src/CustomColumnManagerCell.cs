using System.Drawing;
using System.Drawing.Drawing2D;
using Xceed.Grid;

namespace Xceed.Grid.Samples
{
  /// <summary>
  /// Header cell drawn as two stacked gradient bands with its own sort arrow while the
  /// column-manager option is checked; otherwise the base class paints it.
  /// </summary>
  public class CustomColumnManagerCell : ColumnManagerCell
  {
    private CustomUI m_customUI = null;

    public CustomColumnManagerCell( Column parentColumn, CustomUI customUI )
      : base ( parentColumn )
    {
      m_customUI = customUI;
    }

    public CustomColumnManagerCell( CustomUI customUI )
    {
      m_customUI = customUI;
    }

    protected override void PaintBackground( GridPaintEventArgs e )
    {
      if( m_customUI.CheckColumnManager.Checked )
      {
        Rectangle cellRect = e.DisplayRectangle;

        // The saved state scopes the clip set below. Restore brings the previous clip back, so the
        // separator line and the arrow are not limited to it. (A container, which does the same,
        // is not used: libgdiplus (Mono) paints nothing in one begun on an already clipped
        // graphics, as the grid's cells are.)
        GraphicsState graphicsState = e.Graphics.Save();

        e.Graphics.SetClip( cellRect );

        // Inflate the width so that nothing is painted on the right side.
        cellRect.Width += 5;

        // Draw the upper part of the cell
        int halfHeight = cellRect.Height / 2;

        // Each band is half the cell high and gets its own gradient, and the two meet at the upper
        // end color. Example: height 20 gives two 10 px bands, the lower starting at Y + 10.
        cellRect = new Rectangle( cellRect.X, cellRect.Location.Y, cellRect.Width, halfHeight );

        Color upperStartColor = Color.White;
        Color upperEndColor = Color.FromArgb( 232, 232, 232 );
        // Without hover, the lower band fades back to white.
        Color lowerEndColor = upperStartColor;

        if( MouseState == ColumnManagerCellMouseState.Over )
        {
          upperStartColor = Color.FromArgb( 208, 224, 244 );
          upperEndColor = Color.FromArgb( 106, 170, 235 );
          lowerEndColor = Color.FromArgb( 184, 250, 255 );
        }

        e.Graphics.FillRectangle( new LinearGradientBrush( cellRect, upperStartColor, upperEndColor, 90, false ), cellRect );

        cellRect.Offset( 0, halfHeight );

        e.Graphics.FillRectangle( new LinearGradientBrush( cellRect, upperEndColor, lowerEndColor, 90, false ), cellRect );

        e.Graphics.Restore( graphicsState );

        // Draw a vertical line on the right side to seperate the cells
        e.Graphics.DrawLine( Pens.DarkGray,
            e.DisplayRectangle.Right - 1,
            e.DisplayRectangle.Top,
            e.DisplayRectangle.Right - 1,
            e.DisplayRectangle.Bottom );

        // Draw the sort direction
        Rectangle sortRect = e.DisplayRectangle;

        // The 8x8 arrow box sits 4 px below the top, and its right edge is 4 px inside the cell
        // (Right - 12 + 8).
        Rectangle arrowRect = new Rectangle(
            sortRect.Right - 12,
            e.DisplayRectangle.Top + 4,
            8,
            8 );

        // Any other sort direction draws no arrow.
        switch( ParentColumn.SortDirection )
        {
          case SortDirection.Ascending:
            Point top = new Point( arrowRect.Left + arrowRect.Width / 2, arrowRect.Top );
            Point left = new Point( arrowRect.Left, arrowRect.Bottom );
            Point right = new Point( arrowRect.Right, arrowRect.Bottom );

            e.Graphics.FillPolygon( new LinearGradientBrush( arrowRect,
                Color.FromArgb( 137, 137, 137 ), Color.FromArgb( 94, 94, 94 ), 90, true ),
                new Point[] { top, right, left }, FillMode.Winding );

            break;

          case SortDirection.Descending:
            Point bottom = new Point( arrowRect.Left + arrowRect.Width / 2, arrowRect.Bottom );
            top = new Point( arrowRect.Left, arrowRect.Top );
            right = new Point( arrowRect.Right, arrowRect.Top );

            e.Graphics.FillPolygon( new LinearGradientBrush( arrowRect,
                Color.FromArgb( 94, 94, 94 ), Color.FromArgb( 137, 137, 137 ), 90, true ),
                new Point[] { bottom, right, top }, FillMode.Winding );

            break;
        }
      }
      else
      {
        base.PaintBackground( e );
      }
    }
  }
}
