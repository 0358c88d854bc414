/*
 * Wraps one Cell and exposes read-only views of it: its grid context, column, row, data item and
 * content. Each is read live from the cell on every access. The internal constructor rejects a
 * null cell, so Cell is never null.
 */
using System;
using System.Windows;
using Xceed.Utils;

namespace Xceed.Wpf.DataGrid
{
  public sealed class SpannedCellFragment
  {
    internal SpannedCellFragment( Cell cell )
    {
      if( cell == null )
        throw new ArgumentNullException( "cell" );

      m_cell = cell;
    }

    public Cell Cell
    {
      get
      {
        return m_cell;
      }
    }

    public DataGridContext DataGridContext
    {
      get
      {
        return DataGridControl.GetDataGridContext( m_cell );
      }
    }

    public ColumnBase Column
    {
      get
      {
        return m_cell.ParentColumn;
      }
    }

    public Row Row
    {
      get
      {
        return m_cell.ParentRow;
      }
    }

    public Object DataItem
    {
      get
      {
        return m_cell.DataContext;
      }
    }

    public Object Content
    {
      get
      {
        return m_cell.Content;
      }
    }

    private readonly Cell m_cell;
  }
}
