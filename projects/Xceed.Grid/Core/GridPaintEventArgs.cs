using System;
using System.Drawing;
using System.Windows.Forms;

namespace Xceed.Grid
{
  public delegate void GridPaintEventHandler( object sender, GridPaintEventArgs e );

  /// <summary>
  /// What a grid element needs to paint itself: the graphics, where the element stands in client
  /// coordinates, the part to draw and the resolved visual style.
  /// </summary>
  public class GridPaintEventArgs : EventArgs
  {
    /// <summary>
    /// This overload leaves GridControl null, so handlers must cope without a grid control.
    /// </summary>
    public GridPaintEventArgs( Graphics graphics, Point clientPosition, Rectangle clientRectangle,
      Rectangle displayRectangle, StatelessVisualGridElementStyle displayVisualStyle,
      int bottomBorderWidth, bool printing )
      : this( graphics, clientPosition, clientRectangle, displayRectangle, displayVisualStyle,
        bottomBorderWidth, printing, null )
    {
    }

    public GridPaintEventArgs( Graphics graphics, Point clientPosition, Rectangle clientRectangle,
      Rectangle displayRectangle, StatelessVisualGridElementStyle displayVisualStyle,
      int bottomBorderWidth, bool printing, GridControl gridControl )
    {
      // Only the graphics is required; the visual style and the grid control may still be null.
      if( graphics == null )
        throw new ArgumentNullException( "graphics" );

      m_graphics = graphics;
      m_clientPosition = clientPosition;
      m_clientRectangle = clientRectangle;
      m_displayRectangle = displayRectangle;
      m_displayVisualStyle = displayVisualStyle;
      m_bottomBorderWidth = bottomBorderWidth;
      m_printing = printing;
      m_gridControl = gridControl;
    }

    public Graphics Graphics
    {
      get { return m_graphics; }
    }

    public Point ClientPosition
    {
      get { return m_clientPosition; }
    }

    public Rectangle ClientRectangle
    {
      get { return m_clientRectangle; }
    }

    public Rectangle DisplayRectangle
    {
      get { return m_displayRectangle; }
    }

    public StatelessVisualGridElementStyle DisplayVisualStyle
    {
      get { return m_displayVisualStyle; }
    }

    /// <summary>
    /// Passed through unchecked; any range or zero meaning comes from the caller.
    /// </summary>
    public int BottomBorderWidth
    {
      get { return m_bottomBorderWidth; }
    }

    /// <summary>
    /// True when the element is painted for printing rather than on screen.
    /// </summary>
    public bool Printing
    {
      get { return m_printing; }
    }

    public GridControl GridControl
    {
      get { return m_gridControl; }
    }

    private Graphics m_graphics;
    private Point m_clientPosition;
    private Rectangle m_clientRectangle;
    private Rectangle m_displayRectangle;
    private StatelessVisualGridElementStyle m_displayVisualStyle;
    private int m_bottomBorderWidth;
    private bool m_printing;
    private GridControl m_gridControl;
  }
}
