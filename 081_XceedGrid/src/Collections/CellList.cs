using System;

namespace Xceed.Grid.Collections
{
  /// <summary>
  /// A row's cells. While columns are matched, the cell at index i belongs to column i for every i
  /// below FirstUnlinkedCellIndex; cells from there on have no column and may be held only weakly.
  /// </summary>
  public class CellList : VirtualListBase
  {
    #region Constructor

    internal CellList( CellRow parentRow, int initialCellCapacity )
      : this( parentRow, initialCellCapacity, false )
    {
    }

    internal CellList( CellRow parentRow, int initialCellCapacity, bool initCount )
      : base( initialCellCapacity, initCount )
    {
      if( parentRow == null )
        throw new System.ArgumentNullException( "parentRow" );

      m_parentRow = parentRow;
    }

    #endregion Constructor 

    #region Methods

    public bool Contains( Cell value )
    {
      return this.ListContains( value );
    }

    public int IndexOf( Cell value )
    {
      return this.ListIndexOf( value );
    }

    public int IndexOf( string name )
    {
      // The quick column lookup is used only when matching, outside batch initialisation and while
      // inside a grid; otherwise the cells are searched one by one.
      if( m_matchWithColumn && (!m_parentRow.InBatchInitialization) && (m_parentRow.ParentGrid != null) )
      {
        int columnIndex = m_parentRow.ParentGrid.Columns.IndexOf( name );

        if( columnIndex != -1 )
          return columnIndex;
      }

      int count = this.Count;
      for( int i = 0; i != count; i++ )
      {
        if( ( (Cell)this.ListGetItem( i ) ).FieldName == name )
          return i;
      }

      return -1;
    }

    public new Cell this[ int index ]
    {
      get
      {
        return (Cell)this.ListGetItem( index );
      }
    }

    public Cell this[ string name ]
    {
      get
      {
        if( name == null )
          throw new ArgumentNullException( "name" );

        int index = this.IndexOf( name );
        if( index == -1 )
          return null;

        return this[ index ];
      }
    }

    public void RemoveAt( int index )
    {
      this.ListRemoveAt( index );
    }

    public void Insert( int index, Cell value )
    {
      this.ListInsert( index, value );
    }

    public void Remove( Cell value )
    {
      this.ListRemove( value );
    }

    public void Clear()
    {
      this.ListClear();
    }

    public int Add( Cell value )
    {
      return this.ListAdd( value );
    }

    public void AddRange( Cell[] values )
    {
      if( values == null )
        throw new ArgumentNullException( "values" );

      foreach( Cell value in values )
        this.ListAdd( value );
    }

    #endregion Methods

    #region Properties

    /// <summary>
    /// The list can change only while its row is in batch initialisation; the OnInsert, OnRemove
    /// and OnClear handlers enforce the same rule.
    /// </summary>
    public override bool IsFixedSize
    {
      get
      {
        return ( !m_parentRow.InBatchInitialization );
      }
    }

    public override bool IsReadOnly
    {
      get
      {
        return ( !m_parentRow.InBatchInitialization );
      }
    }

    #endregion

    #region Event Handlers

    /// <summary>
    /// Builds the cell for column index on demand. A template row's cell is copied by position when
    /// detail grids are synchronised and by field name otherwise; failing both, the row makes a new
    /// cell.
    /// </summary>
    protected override object CreateItemFromTemplate( int index )
    {
      DetailGrid parentGrid = m_parentRow.ParentGrid;
      if( parentGrid == null )
        throw new System.InvalidOperationException( "An attempt was made to create a cell when its parent row is not part of a grid." );

      Column column = parentGrid.Columns[ index ];
      Cell cell = null;

      CellRow templateParentRow = m_parentRow.Template as CellRow;

      // A template that has left its grid (another DataRowTemplate was set since) cannot make
      // cells any more: unless it still holds this cell, the row makes its own.
      if( ( templateParentRow != null ) && ( templateParentRow.ParentGrid == null )
          && ( ( index >= templateParentRow.Cells.Count ) || ( templateParentRow.Cells.GetRawItem( index ) == null ) ) )
        templateParentRow = null;

      if( templateParentRow != null )
      {
        // A detail grid template (no root grid yet) matches its cells by field name.
        MasterGrid rootGrid = parentGrid.GetRootGrid();

        if( ( rootGrid != null ) && rootGrid.SynchronizeDetailGridsToUse )
        {
          Cell templateParentRowCell = templateParentRow.Cells.ListGetItem( index ) as Cell;
          cell = templateParentRowCell.CreateInstance();
        }
        else
        {
          Cell templateColumnCell = templateParentRow.Cells[ column.FieldName ];
          if( templateColumnCell != null )
            cell = templateColumnCell.CreateInstance();
          else
            cell = m_parentRow.CreateCell( column );
        }
      }
      else
      {
        cell = m_parentRow.CreateCell( column );
      }

      // Parent row and column are set on every path, so a created cell is never orphaned.
      cell.SetParentRow( m_parentRow );
      cell.SetParentColumn( column );
      return cell;
    }

    protected override void OnItemCreatedFromTemplate( int index )
    {
      base.OnItemCreatedFromTemplate( index );

      // The raw item may be a weak reference whose target is gone; then there is nothing to set
      // up.
      Cell cell = this.GetRawItem( index ) as Cell;
      if( cell == null )
        return;

      DetailGrid parentDetailGrid = m_parentRow.ParentGrid;
      if( parentDetailGrid == null )
        throw new System.InvalidOperationException( "An attempt was made to create a cell when its parent row is not part of a grid." );

      MasterGrid rootGrid = parentDetailGrid.GetRootGrid();
      UIVirtualizationMode virtualizationMode = UIVirtualizationMode.None;

      if( rootGrid != null )
      {
        virtualizationMode = rootGrid.UIVirtualizationMode;
      }

      if( ( virtualizationMode == UIVirtualizationMode.None ) || ( virtualizationMode == UIVirtualizationMode.Disabled ) )
      {
        // Promote the this column cell to a strong reference when
        // there is no virtualization applied on the grid.
        this.PromoteToStrongRef( index );
      }

      // Get this new cell's column.  If the column is a DataBoundColumn, then we need to 
      // inform new cell's value has changed since the row has just been added.
      Column column = parentDetailGrid.Columns[ index ];

      bool onSiblingValueChanged = true;

      // New data rows load the value of a bound column at once.
      if( m_parentRow is DataRow )
      {
        if( column is DataBoundColumn )
          cell.InvokeOnValueChanged( false );

        // While data rows are being built without virtualisation, sibling notifications are
        // skipped, presumably to avoid one notice per cell on every row.
        if( ( parentDetailGrid.DataManager.InCreateDataRows )
            && ( rootGrid != null )
            && ( virtualizationMode == UIVirtualizationMode.None ) )
        {
          onSiblingValueChanged = false;
        }
      }

      if( onSiblingValueChanged )
        cell.OnSiblingValueChanged( EventArgs.Empty );
    }

    protected override void OnValidate( object value )
    {
      base.OnValidate( value );

      if( !m_parentRow.CellType.IsAssignableFrom( value.GetType() ) )
        throw new System.ArgumentException( "The cell must be of type : " + m_parentRow.CellType.ToString() + ".", "value" );
    }

    protected override void OnInsert( ref int index, object value, ref bool cancel )
    {
      Cell valueCell = (Cell)value;

      if( !m_parentRow.InBatchInitialization )
        throw new System.InvalidOperationException( "An attempt was made to add a cell to a CellList when its parent row is not in batch initialisation." );

      if( valueCell.ParentRow != null )
        throw new System.InvalidOperationException( "An attempt was made to add a cell which already belongs to a row to a CellList." );

      // A cell not yet initialised is not added; it remembers this list and joins it later, and
      // the insert is cancelled.
      if( !valueCell.Initialized )
      {
        valueCell.FuturContainingList = this;
        cancel = true;
        return;
      }

      // A cell whose field already has its column's cell here takes that cell's place: the
      // designer adds a row's cells after the grid has its columns.
      DetailGrid grid = m_parentRow.ParentGrid;
      int linkedIndex = ( m_matchWithColumn && ( grid != null ) ) ? grid.Columns.IndexOf( valueCell.FieldName ) : -1;

      if( ( linkedIndex >= 0 ) && ( linkedIndex < m_firstUnlinkedCellIndex ) )
      {
        Cell linkedCell = this.GetRawItem( linkedIndex ) as Cell;

        if( linkedCell != null )
        {
          linkedCell.SetParentColumn( null );
          linkedCell.SetParentRow( null );
        }

        valueCell.SetParentColumn( grid.Columns[ linkedIndex ] );
        this.InternalRemoveAt( linkedIndex );
        this.InternalInsert( linkedIndex, valueCell );
        valueCell.SetParentRow( m_parentRow );
        cancel = true;
        return;
      }

      int count = this.Count;

      // While matching, only the unlinked tail after FirstUnlinkedCellIndex can hold a placeholder
      // with the same field name; if that tail is empty, there is nothing to search.
      bool searchExistingColumnIndex = ( m_matchWithColumn ) ? ( count != m_firstUnlinkedCellIndex ) : true;

      if( searchExistingColumnIndex )
      {
        int columnIndex = -1;

        if( !m_matchWithColumn )
        {
          columnIndex = this.IndexOf( valueCell.FieldName );
        }
        else
        {
          string fieldName = valueCell.FieldName;

          // The search goes backward and stops at FirstUnlinkedCellIndex, so linked cells are
          // never replaced.
          for( int i = count - 1; i >= m_firstUnlinkedCellIndex; --i )
          {
            if( this[ i ].FieldName == fieldName )
            {
              columnIndex = i;
              break;
            }
          }
        }

        // A placeholder with the same field name is replaced: the new cell takes its column and
        // sits where that column's index puts it, and the normal insert is cancelled.
        if( columnIndex != -1 )
        {
          Cell unmatchedCell = this[ columnIndex ];

          // Move the column reference from the unmatchedCell to this one.
          valueCell.SetParentColumn( unmatchedCell.ParentColumn );
          unmatchedCell.SetParentColumn( null );

          // Remove the unmatchedCell from this list.
          this.InternalRemoveAt( columnIndex );

          Column column = valueCell.ParentColumn;

          if( m_matchWithColumn && ( column != null ) )
          {
            // Re-insert in order to have the correct column index.
            this.InternalInsert( column.Index, valueCell );
          }
          else
          {
            // Add the Cell without inserting it, so no reordering occurs.
            this.InternalAdd( valueCell );
          }

          cancel = true;
        }
      }

      if( !cancel )
        base.OnInsert( ref index, value, ref cancel );
    }

    protected override void OnPlaceHolderInserted( int index )
    {
      this.UpdateFirstUnlinkedCellIndex( index );
    }

    protected override void OnPlaceHolderRemoved( int index )
    {
      // Removing a placeholder below the boundary moves the boundary down by one.
      if( index < m_firstUnlinkedCellIndex )
        m_firstUnlinkedCellIndex--;
    }

    private void UpdateFirstUnlinkedCellIndex( int index )
    {
      if( !m_matchWithColumn )
        return;

      // Each column linked cell pushes the boundary between linked and unlinked cells up by one.
      m_firstUnlinkedCellIndex++;
    }

    /// <summary>
    /// Reads raw items, so weakly held cells whose target is gone are skipped instead of being
    /// rebuilt.
    /// </summary>
    internal int FindUnlinkedColumnIndex( string fieldname )
    {
      int count = this.Count;
      for( int i = 0; i != count; i++ )
      {
        Cell cell = this.GetRawItem( i ) as Cell;

        if( cell == null )
          continue;

        if( cell.FieldName == fieldname )
          return i;
      }

      return -1;
    }

    /// <summary>
    /// Only the unlinked tail is scanned, since linked cells are held strongly and cannot die.
    /// </summary>
    internal void CleanUpUnlinkedWeakCells()
    {
      // Remove all entries that are WeakReferences and point to dead cells.
      // Therefore the cell must belong to the unlinked weak cells part of the list.
      for( int i = this.Count - 1; i >= m_firstUnlinkedCellIndex; --i )
      {
        Cell item = this.GetRawItem( i ) as Cell;

        if( item == null )
          this.InternalRemoveAt( i );
      }
    }

    protected override void OnInsertComplete( int index, object value )
    {
      Cell cell = (Cell)value;
      Column column = cell.ParentColumn;
      if( column != null )
        this.UpdateFirstUnlinkedCellIndex( index );

      // The boundary is raised before the base handler runs, so later handlers see the count that
      // includes this cell.
      base.OnInsertComplete( index, value );

      // Promote it automatically since it is parented.
      this.PromoteToStrongRef( index );

      cell.SetParentRow( m_parentRow );
    }

    protected override void OnRemove( int index, object value, ref bool cancel )
    {
      if( !m_parentRow.InBatchInitialization )
        throw new System.InvalidOperationException( "An attempt was made to remove a cell from a CellList when its parent row is not in batch initialisation." );

      base.OnRemove( index, value, ref cancel );
    }

    protected override void OnRemoveComplete( int index, object value )
    {
      Cell cell = (Cell)value;
      if( cell != null )
      {
        // Removing a linked cell breaks the index to column match, so matching is turned off for
        // the whole list.
        if( cell.ParentColumn != null )
        {
          cell.SetParentColumn( null );

          // The ColumnChanged event's ChangeAction of Remove will automatically remove all cells from Rows, resulting in Clear.
          // Therefore, we reset the matching information to indicate that we no longer match to Columns.
          m_matchWithColumn = false;
          m_firstUnlinkedCellIndex = 0;
        }

        cell.SetParentRow( null );
      }

      // This also runs after matching was turned off, when the boundary is 0, so the check stays
      // false there.
      if( index < m_firstUnlinkedCellIndex )
        m_firstUnlinkedCellIndex--;

      base.OnRemoveComplete( index, value );
    }

    protected override void OnSet( int index, object oldValue, object newValue, ref bool cancel )
    {
      throw new System.NotSupportedException( "The indexer is not supported by a CellList object." );
    }

    protected override void OnClear( ref bool cancel )
    {
      if( !m_parentRow.InBatchInitialization )
        throw new System.InvalidOperationException( "An attempt was made to clear a CellList when its parent row is not in batch initialisation." );

      // The ColumnChanged event's ChangeAction of Remove will automatically remove all cells from Rows, resulting in Clear.
      // Therefore, we reset the matching information to indicate that we no longer match to Columns.
      m_matchWithColumn = false;

      // The loop runs backward over the raw items, skipping collected cells; it detaches every
      // live cell before the base clear.
      for( int i = this.Count - 1; i >= 0; --i )
      {
        Cell cell = this.GetRawItem( i ) as Cell;
        if( cell == null )
          continue;
        cell.SetParentColumn( null );
        cell.SetParentRow( null );
      }

      m_firstUnlinkedCellIndex = 0;

      if( !cancel )
        base.OnClear( ref cancel );
    }
    #endregion Event Handlers 

    #region Members

    private CellRow m_parentRow;
    private int m_firstUnlinkedCellIndex;
    private bool m_matchWithColumn;

    #endregion

    #region Internal Implementation

    internal bool MatchWithColumn
    {
      get
      {
        return m_matchWithColumn;
      }
      set
      {
        m_matchWithColumn = value;
      }
    }

    internal int FirstUnlinkedCellIndex
    {
      get
      {
        return m_firstUnlinkedCellIndex;
      }
      set
      {
        m_firstUnlinkedCellIndex = value;
      }
    }

    #region DetachCellsFromColumns()

    /// <summary>
    /// After this, no cell has a column and the whole list counts as unlinked.
    /// </summary>
    internal void DetachCellsFromColumns()
    {
      // Disable the matchWithColumn mechanism, since the cells of this row will no longer match the corresponding column.
      this.MatchWithColumn = false;
      this.FirstUnlinkedCellIndex = 0;

      // Detach all Cells from columns.
      int count = this.Count;
      for( int i = 0; i < count; ++i )
      {
        Cell cell = this.GetRawItem( i ) as Cell;
        if( cell != null )
          cell.SetParentColumn( null );
      }
    }

    #endregion

    #region GetIndexFromColumn() METHOD

    internal int GetIndexFromColumn( Column column )
    {
      for( int i = this.Count - 1; i >= 0; --i )
      {
        if( this[ i ].ParentColumn == column )
          return i;
      }

      return -1;
    }
    #endregion

    #region Move method

    /// <summary>
    /// Moves the stored entry without reparenting it, keeping a weak entry weak and a strong one
    /// strong.
    /// </summary>
    internal void Move( int oldIndex, int newIndex )
    {
      // Validate the parameters before doing any change in 
      // member variables values, since moving an item isn't bulletproof.

      if( ( oldIndex < 0 ) || ( oldIndex >= this.Count ) )
        throw new System.ArgumentOutOfRangeException( "oldIndex", oldIndex, "The index must be greater than or equal to 0 and less than Count." );

      // newIndex may equal Count, which appends after the removal. For example, with Count 3,
      // Move(0, 3) puts the cell last.
      if( ( newIndex < 0 ) || ( newIndex > this.Count ) )
        throw new System.ArgumentOutOfRangeException( "newIndex", newIndex, "The index must be greater than or equal to 0 and less than or equal to Count." );

      if( oldIndex == newIndex )
        return;

      bool isWeakRef;
      Cell cell = this.GetRawItem( oldIndex, out isWeakRef ) as Cell;

      int count = this.Count;

      // Remove the Cell to move.
      this.ArrayRemoveAt( oldIndex );

      int insertIndex = Math.Min( newIndex, count - 1 );

      // Insert the Cell at its new position.
      if( ( cell != null ) && ( isWeakRef != false ) )
        this.ArrayInsert( insertIndex, new WeakReference( cell ) );
      else
        this.ArrayInsert( insertIndex, cell );

      // A cell crossing the linked boundary moves the boundary by one. For example, with the
      // boundary at 2, Move(3, 0) raises it to 3.
      if( m_matchWithColumn )
      {
        if( ( oldIndex >= m_firstUnlinkedCellIndex ) && ( newIndex < m_firstUnlinkedCellIndex ) )
        {
          m_firstUnlinkedCellIndex++;
        }
        else if( ( newIndex >= m_firstUnlinkedCellIndex ) && ( oldIndex < m_firstUnlinkedCellIndex ) )
        {
          m_firstUnlinkedCellIndex--;
        }
      }
    }

    #endregion Move method

    #region Utility methods

    internal int InternalAdd( Cell cell )
    {
      return ( base.InternalAdd( cell ) );
    }

    internal void InternalInsert( int index, Cell cell )
    {
      base.InternalInsert( index, cell );
    }

    internal void InternalRemoveAt( int index )
    {
      base.InternalRemoveAt( index );
    }

    /// <summary>
    /// Stores the cell weakly, so it can be collected unless it is promoted later.
    /// </summary>
    internal void ArraySetItem( int index, Cell cell )
    {
      this.Array[ index ] = new WeakReference( cell );
    }

    #endregion 

    #endregion Internal Implementation
  }
}
