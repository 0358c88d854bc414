/*
 * Event data for a fitted-height query on a cell's editor control. It carries the auto-height
 * mode, the cell's display width, the Graphics in use and a Printing flag, all read-only.
 * FittedHeight starts at the value passed in and can be replaced.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;


namespace Xceed.Grid.Editors
{
  public class QueryEditorFittedHeightEventArgs : CellEditorEventArgs
  {
    public QueryEditorFittedHeightEventArgs( Control control, Cell cell, AutoHeightMode mode, int cellDisplayWidth, Graphics graphics, Boolean printing, int fittedHeight )
      : base( control, cell, true )
    {
      m_mode = mode;
      m_cellDisplayWidth = cellDisplayWidth;
      m_graphics = graphics;
      m_printing = printing;
      // Only FittedHeight has a setter, so it is the one value a handler can send back.
      m_fittedHeight = fittedHeight;
    }

    public AutoHeightMode Mode
    {
      get
      {
        return m_mode;
      }
    }

    public int CellDisplayWidth
    {
      get
      {
        return m_cellDisplayWidth;
      }
    }

    public Graphics Graphics
    {
      get
      {
        return m_graphics;
      }
    }

    public Boolean Printing
    {
      get
      {
        return m_printing;
      }
    }

    public int FittedHeight
    {
      get
      {
        return m_fittedHeight;
      }
      set
      {
        m_fittedHeight = value;
      }
    }

    private AutoHeightMode m_mode;
    private int m_cellDisplayWidth;
    private Graphics m_graphics;
    private Boolean m_printing;
    private int m_fittedHeight;
  }
}
