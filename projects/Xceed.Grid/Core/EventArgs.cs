using System;
using System.Collections;
using System.Drawing.Printing;

namespace Xceed.Grid
{
  public delegate void AddingDataRowEventHandler( object sender, AddingDataRowEventArgs e );
  public delegate void InitializingNewDataRowEventHandler( object sender, InitializingNewDataRowEventArgs e );
  public delegate void ColumnAddedEventHandler( object sender, ColumnAddedEventArgs e );
  public delegate void ColumnRemovedEventHandler( object sender, ColumnRemovedEventArgs e );
  public delegate void GroupAddedEventHandler( object sender, GroupAddedEventArgs e );
  public delegate void QueryGroupKeysEventHandler( object sender, QueryGroupKeysEventArgs e );
  public delegate void InitializingDetailGridEventHandler( object sender, InitializingDetailGridEventArgs e );
  public delegate void QueryPrintPageEventHandler( object sender, QueryPrintPageEventArgs e );
  public delegate void RowInsertedEventHandler( object sender, RowInsertedEventArgs e );
  internal delegate void ColumnPaintableStateChangedEventHandler( object sender, ColumnPaintableStateChangedEventArgs e );

  /// <summary>
  /// Raised before a data row is created: a handler may supply the row to add.
  /// </summary>
  public class AddingDataRowEventArgs : EventArgs
  {
    public AddingDataRowEventArgs( DataRow dataRow )
    {
      m_dataRow = dataRow;
    }

    public DataRow DataRow
    {
      get { return m_dataRow; }
    }

    private DataRow m_dataRow;
  }

  public class ColumnAddedEventArgs : EventArgs
  {
    public ColumnAddedEventArgs( Column column )
    {
      m_column = column;
    }

    public Column Column
    {
      get { return m_column; }
    }

    private Column m_column;
  }

  public class ColumnRemovedEventArgs : EventArgs
  {
    public ColumnRemovedEventArgs( Column column )
    {
      m_column = column;
    }

    public Column Column
    {
      get { return m_column; }
    }

    private Column m_column;
  }

  public class GroupAddedEventArgs : EventArgs
  {
    public GroupAddedEventArgs( Group group, DataRow dataRow )
    {
      m_group = group;
      m_dataRow = dataRow;
    }

    public Group Group
    {
      get { return m_group; }
    }

    public DataRow DataRow
    {
      get { return m_dataRow; }
    }

    private Group m_group;
    private DataRow m_dataRow;
  }

  /// <summary>
  /// Lets a handler replace the keys a data row is grouped by (one key per group level).
  /// </summary>
  public class QueryGroupKeysEventArgs : EventArgs
  {
    public QueryGroupKeysEventArgs( DataRow dataRow, ArrayList groupKeys )
    {
      m_dataRow = dataRow;
      m_groupKeys = groupKeys;
    }

    public DataRow DataRow
    {
      get { return m_dataRow; }
    }

    public ArrayList GroupKeys
    {
      get { return m_groupKeys; }
    }

    private DataRow m_dataRow;
    private ArrayList m_groupKeys;
  }

  public class InitializingDetailGridEventArgs : EventArgs
  {
    public InitializingDetailGridEventArgs( DetailGrid grid )
    {
      m_grid = grid;
    }

    public DetailGrid Grid
    {
      get { return m_grid; }
    }

    private DetailGrid m_grid;
  }

  public class QueryPrintPageEventArgs : EventArgs
  {
    public QueryPrintPageEventArgs( PrintPageEventArgs printPageEventArgs, int pageNumber, bool isPageSelected )
    {
      m_printPageEventArgs = printPageEventArgs;
      m_pageNumber = pageNumber;
      m_isPageSelected = isPageSelected;
    }

    public PrintPageEventArgs PrintPageEventArgs
    {
      get { return m_printPageEventArgs; }
    }

    public int PageNumber
    {
      get { return m_pageNumber; }
    }

    public bool IsPageSelected
    {
      get { return m_isPageSelected; }
    }

    private PrintPageEventArgs m_printPageEventArgs;
    private int m_pageNumber;
    private bool m_isPageSelected;
  }

  internal class ColumnPaintableStateChangedEventArgs : EventArgs
  {
    public ColumnPaintableStateChangedEventArgs( Column column, DetailGrid grid, int oldPaintIndex )
    {
      m_column = column;
      m_grid = grid;
      m_oldPaintIndex = oldPaintIndex;
    }

    public Column Column
    {
      get { return m_column; }
    }

    public DetailGrid Grid
    {
      get { return m_grid; }
    }

    public int OldPaintIndex
    {
      get { return m_oldPaintIndex; }
    }

    private Column m_column;
    private DetailGrid m_grid;
    private int m_oldPaintIndex;
  }
}

namespace Xceed.Grid
{
  public delegate void EditLeftEventHandler( object sender, EditLeftEventArgs e );
  public delegate void EnteringEditEventHandler( object sender, EnteringEditEventArgs e );
  public delegate void LeavingEditEventHandler( object sender, LeavingEditEventArgs e );
  public delegate void CellValidationErrorEventHandler( object sender, CellValidationErrorEventArgs e );
  public delegate void RowValidationErrorEventHandler( object sender, RowValidationErrorEventArgs e );

  /// <summary>
  /// A cell is about to be edited; Cancel keeps its editor closed.
  /// </summary>
  public class EnteringEditEventArgs : EventArgs
  {
    public bool Cancel
    {
      get { return m_cancel; }
      set { m_cancel = value; }
    }

    private bool m_cancel; // = false
  }

  /// <summary>
  /// A cell's editor is about to close; NewValue is the value it would commit (the cell still
  /// holds the old one), Commit tells whether it will. Cancel keeps the editor open.
  /// </summary>
  public class LeavingEditEventArgs : EventArgs
  {
    public LeavingEditEventArgs( object newValue, bool commit )
    {
      m_newValue = newValue;
      m_commit = commit;
    }

    public object NewValue
    {
      get { return m_newValue; }
    }

    public bool Commit
    {
      get { return m_commit; }
    }

    public bool Cancel
    {
      get { return m_cancel; }
      set { m_cancel = value; }
    }

    private object m_newValue;
    private bool m_commit;
    private bool m_cancel; // = false
  }

  /// <summary>
  /// A value could not be committed. With CancelEdit (the default) the edit is cancelled and the
  /// exception goes on to the caller; set to false, the edit stays open and nothing is thrown.
  /// </summary>
  public class CellValidationErrorEventArgs : EventArgs
  {
    public CellValidationErrorEventArgs( Exception exception )
    {
      m_exception = exception;
    }

    public Exception Exception
    {
      get { return m_exception; }
    }

    public bool CancelEdit
    {
      get { return m_cancelEdit; }
      set { m_cancelEdit = value; }
    }

    private Exception m_exception;
    private bool m_cancelEdit = true;
  }

  /// <summary>
  /// The values of a row could not be committed (EndEdit); see CellValidationErrorEventArgs.
  /// </summary>
  public class RowValidationErrorEventArgs : CellValidationErrorEventArgs
  {
    public RowValidationErrorEventArgs( Exception exception )
      : base( exception )
    {
    }
  }
}
