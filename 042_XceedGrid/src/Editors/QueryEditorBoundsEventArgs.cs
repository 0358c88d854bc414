/*
 * Event data carrying a proposed rectangle for a cell's editor control; the control and cell go to
 * CellEditorEventArgs, and a handler may replace Bounds.
 */
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;


namespace Xceed.Grid.Editors
{
  public class QueryEditorBoundsEventArgs : CellEditorEventArgs
  {
    public QueryEditorBoundsEventArgs( Control control, Cell cell, Rectangle bounds )
      : base( control, cell )
    {
      m_bounds = bounds;
    }

    public Rectangle Bounds
    {
      get
      {
        return m_bounds;
      }
      set
      {
        m_bounds = value;
      }
    }

    private Rectangle m_bounds;
  }
}
