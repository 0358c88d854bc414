/*
 * Width counterpart of the fitted-height query: it carries the auto-width mode, the Graphics in
 * use and a Printing flag as read-only values. FittedWidth starts at the value passed in and is
 * the one value a handler can change.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;


namespace Xceed.Grid.Editors
{
  public class QueryEditorFittedWidthEventArgs : CellEditorEventArgs
  {
    public QueryEditorFittedWidthEventArgs( Control control, Cell cell, AutoWidthMode mode, Graphics graphics, Boolean printing, int fittedWidth )
      : base( control, cell, true )
    {
      m_mode = mode;
      m_graphics = graphics;
      m_printing = printing;
      m_fittedWidth = fittedWidth;
    }

    public AutoWidthMode Mode
    {
      get
      {
        return m_mode;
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

    public int FittedWidth
    {
      get
      {
        return m_fittedWidth;
      }
      set
      {
        m_fittedWidth = value;
      }
    }

    private AutoWidthMode m_mode;
    private Graphics m_graphics;
    private Boolean m_printing;
    private int m_fittedWidth;
  }
}
