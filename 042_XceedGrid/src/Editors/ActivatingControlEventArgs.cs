/*
 * Event data that hands handlers one read-only Cell; only code inside the assembly can create it.
 */
using System;

namespace Xceed.Grid.Editors
{
  public class ActivatingControlEventArgs : EventArgs
  {
    private Cell m_cell;

    public Cell Cell
    {
      get
      {
        return m_cell;
      }
    }

    internal ActivatingControlEventArgs( Cell cell )
    {
      m_cell = cell;
    }
  }
}
