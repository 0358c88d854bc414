using System;
using System.Drawing;
using System.Windows.Forms;

namespace Xceed.Grid.Viewers
{
  public delegate void CellViewerEventHandler( object sender, CellViewerEventArgs e );
  public delegate void QueryViewerFittedWidthEventHandler( object sender, QueryViewerFittedWidthEventArgs e );
  public delegate void QueryViewerFittedHeightEventHandler( object sender, QueryViewerFittedHeightEventArgs e );
  public delegate void QueryViewerControlBoundsEventHandler( object sender, QueryViewerControlBoundsEventArgs e );

  /// <summary>
  /// The control a cell viewer manager shows a cell through, and the cell.
  /// </summary>
  public class CellViewerEventArgs : EventArgs
  {
    public CellViewerEventArgs( Control control, Cell cell )
    {
      m_control = control;
      m_cell = cell;
    }

    public Control Control
    {
      get { return m_control; }
    }

    public Cell Cell
    {
      get { return m_cell; }
    }

    private Control m_control;
    private Cell m_cell;
  }

  /// <summary>
  /// FittedWidth starts at the viewer's own result and can be changed by a handler.
  /// </summary>
  public class QueryViewerFittedWidthEventArgs : CellViewerEventArgs
  {
    public QueryViewerFittedWidthEventArgs( Control control, Cell cell, AutoWidthMode mode, Graphics graphics, bool printing, int fittedWidth )
      : base( control, cell )
    {
      m_mode = mode;
      m_graphics = graphics;
      m_printing = printing;
      m_fittedWidth = fittedWidth;
    }

    public AutoWidthMode Mode
    {
      get { return m_mode; }
    }

    public Graphics Graphics
    {
      get { return m_graphics; }
    }

    public bool Printing
    {
      get { return m_printing; }
    }

    public int FittedWidth
    {
      get { return m_fittedWidth; }
      set { m_fittedWidth = value; }
    }

    private AutoWidthMode m_mode;
    private Graphics m_graphics;
    private bool m_printing;
    private int m_fittedWidth;
  }

  /// <summary>
  /// FittedHeight starts at the viewer's own result and can be changed by a handler.
  /// </summary>
  public class QueryViewerFittedHeightEventArgs : CellViewerEventArgs
  {
    public QueryViewerFittedHeightEventArgs( Control control, Cell cell, AutoHeightMode mode, int cellDisplayWidth, Graphics graphics, bool printing, int fittedHeight )
      : base( control, cell )
    {
      m_mode = mode;
      m_cellDisplayWidth = cellDisplayWidth;
      m_graphics = graphics;
      m_printing = printing;
      m_fittedHeight = fittedHeight;
    }

    public AutoHeightMode Mode
    {
      get { return m_mode; }
    }

    public int CellDisplayWidth
    {
      get { return m_cellDisplayWidth; }
    }

    public Graphics Graphics
    {
      get { return m_graphics; }
    }

    public bool Printing
    {
      get { return m_printing; }
    }

    public int FittedHeight
    {
      get { return m_fittedHeight; }
      set { m_fittedHeight = value; }
    }

    private AutoHeightMode m_mode;
    private int m_cellDisplayWidth;
    private Graphics m_graphics;
    private bool m_printing;
    private int m_fittedHeight;
  }

  /// <summary>
  /// Bounds, in the cell's display area, where the viewer's control is painted; a handler may
  /// change them (and adjust the control).
  /// </summary>
  public class QueryViewerControlBoundsEventArgs : CellViewerEventArgs
  {
    public QueryViewerControlBoundsEventArgs( Control control, Cell cell, Rectangle bounds )
      : base( control, cell )
    {
      m_bounds = bounds;
    }

    public Rectangle Bounds
    {
      get { return m_bounds; }
      set { m_bounds = value; }
    }

    private Rectangle m_bounds;
  }
}
