/*
 * Carries what a cell viewer needs to paint one cell: the graphics surface, positions, rectangles,
 * visual style, bottom border width and printing flag all go to the grid paint base, and the
 * constructors only add the cell itself.
 */
using System.Drawing;

namespace Xceed.Grid.Viewers
{
  public class CellViewerPaintEventArgs : GridPaintEventArgs
  {
    private Cell m_cell;

    #region CONSTRUCTORS

    /// <summary>
    /// Builds a new, empty stateless style as the display style, then chains to the full
    /// constructor.
    /// </summary>
    public CellViewerPaintEventArgs( Cell cell, Graphics graphics, Point clientPosition,
      Rectangle clientRectangle, Rectangle displayRectangle,
      int bottomBorderWidth, bool printing )
      : this( cell, graphics, clientPosition, clientRectangle,
        displayRectangle, new StatelessVisualGridElementStyle(), bottomBorderWidth, printing )
    {
    }

    public CellViewerPaintEventArgs( Cell cell, Graphics graphics, Point clientPosition,
      Rectangle clientRectangle, Rectangle displayRectangle,
      StatelessVisualGridElementStyle displayVisualStyle,
      int bottomBorderWidth, bool printing )
      : base( graphics, clientPosition, clientRectangle, displayRectangle,
        displayVisualStyle, bottomBorderWidth, printing )
    {
      m_cell = cell;
    }

    #endregion

    public Cell Cell
    {
      get
      {
        return m_cell;
      }
    }
  }
}
