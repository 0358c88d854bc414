using System;
using System.Collections;
using System.ComponentModel;

namespace Xceed.Grid.Collections
{
  /// <summary>
  /// A list of grid elements with a place in the grid's structure: the body of a group, the
  /// header or footer rows of a group or grid, the fixed header/footer rows of the root grid.
  /// </summary>
  public interface IStructuredList
  {
    int Count { get; }
    object this[ int index ] { get; }
    GridElement Parent { get; }
    int IndexOf( object value );
    StructuredListType ListType { get; }
    bool IsInGridBody();
    bool IsInFixedHeaderFooter();
  }

  /// <summary>
  /// Base of the grid's element lists: an ArrayList with typed members in the subclasses.
  /// </summary>
  public abstract class GridElementListBase : ICollection
  {
    internal GridElementListBase()
    {
    }

    public int Count
    {
      get { return m_items.Count; }
    }

    public IEnumerator GetEnumerator()
    {
      // The enumerator runs over a copy, so the list can be changed while a caller enumerates it.
      // The caller keeps seeing the items as they were when enumeration began.
      return ( ( ArrayList )m_items.Clone() ).GetEnumerator();
    }

    internal ArrayList Items
    {
      get { return m_items; }
    }

    public void CopyTo( Array array, int index )
    {
      m_items.CopyTo( array, index );
    }

    bool ICollection.IsSynchronized
    {
      get { return false; }
    }

    public object SyncRoot
    {
      get { return m_items.SyncRoot; }
    }

    private ArrayList m_items = new ArrayList();
  }

  /// <summary>
  /// Rows of a group or grid section (header, footer, fixed header/footer, template).
  /// </summary>
  public class RowList : GridElementListBase, IStructuredList, IList
  {
    internal RowList( GroupBase parent, StructuredListType listType )
    {
      m_parent = parent;
      m_listType = listType;
    }

    public Row this[ int index ]
    {
      get { return ( Row )this.Items[ index ]; }
    }

    public int Add( Row row )
    {
      // Adding always appends, so the new row's index is Count - 1 after the insert.
      this.Insert( this.Count, row );
      return this.Count - 1;
    }

    public void AddRange( Row[] rows )
    {
      foreach( Row row in rows )
        this.Add( row );
    }

    public void Insert( int index, Row row )
    {
      if( row == null )
        throw new ArgumentNullException( "row" );

      // A row belongs to at most one list. It has to be removed from its list before it is added
      // to another.
      if( row.ContainingList != null )
        throw new InvalidOperationException( "An attempt was made to add a row that already belongs to a list." );

      // The row is inserted before it is marked as contained. If the index is out of range, the
      // insert throws and the row stays free.
      this.Items.Insert( index, row );
      row.SetContainingList( this );
      this.OnChanged();
    }

    public void Remove( Row row )
    {
      int index = this.Items.IndexOf( row );

      if( index >= 0 )
        this.RemoveAt( index );
    }

    public void RemoveAt( int index )
    {
      // The row is read before removal so that its containing list can be cleared afterwards.
      Row row = this[ index ];
      this.Items.RemoveAt( index );
      row.SetContainingList( null );
      this.OnChanged();
    }

    public void Clear()
    {
      // The loop runs over a copy because Items is cleared and may change during the callbacks.
      foreach( Row row in this.Items.ToArray() )
        row.SetContainingList( null );

      this.Items.Clear();
      this.OnChanged();
    }

    public bool Contains( Row row )
    {
      return this.Items.Contains( row );
    }

    public int IndexOf( Row row )
    {
      return this.Items.IndexOf( row );
    }

    object IStructuredList.this[ int index ]
    {
      get { return this.Items[ index ]; }
    }

    int IStructuredList.IndexOf( object value )
    {
      return this.Items.IndexOf( value );
    }

    public GridElement Parent
    {
      get { return m_parent; }
    }

    internal GroupBase ParentGroup
    {
      get { return m_parent; }
    }

    public StructuredListType ListType
    {
      get { return m_listType; }
    }

    public bool IsInGridBody()
    {
      // Every list type except the fixed header, the fixed footer and the template counts as body,
      // including the headers and footers of groups.
      return ( m_listType != StructuredListType.FixedHeader ) && ( m_listType != StructuredListType.FixedFooter ) && ( m_listType != StructuredListType.Template );
    }

    public bool IsInFixedHeaderFooter()
    {
      return ( m_listType == StructuredListType.FixedHeader ) || ( m_listType == StructuredListType.FixedFooter );
    }

    private void OnChanged()
    {
      if( m_parent != null )
        m_parent.OnStructureChanged();
    }

    #region IList (the report reads row lists as lists)

    object IList.this[ int index ]
    {
      get { return this.Items[ index ]; }
      // Assigning through the indexer is refused, so every replacement goes through RemoveAt and
      // Insert. Those update the row's containing list and raise the structure change.
      set { throw new NotSupportedException( "Use RemoveAt and Insert to replace a row." ); }
    }

    bool IList.IsReadOnly
    {
      get { return false; }
    }

    bool IList.IsFixedSize
    {
      get { return false; }
    }

    int IList.Add( object value )
    {
      // A value that is not a Row throws InvalidCastException.
      return this.Add( ( Row )value );
    }

    bool IList.Contains( object value )
    {
      return this.Items.Contains( value );
    }

    int IList.IndexOf( object value )
    {
      return this.Items.IndexOf( value );
    }

    void IList.Insert( int index, object value )
    {
      this.Insert( index, ( Row )value );
    }

    void IList.Remove( object value )
    {
      // A value that is not a Row becomes null here, is not found, and leaves the list unchanged.
      this.Remove( value as Row );
    }

    #endregion

    private GroupBase m_parent;
    private StructuredListType m_listType;
  }

  internal class StructuredRowList : RowList
  {
    public StructuredRowList( StructuredListType listType, GroupBase parent )
      : base( parent, listType )
    {
    }
  }

  /// <summary>
  /// The columns of a grid. A column not yet initialized (no field name) waits in the list's
  /// pending set and joins it when it is initialized.
  /// </summary>
  public class ColumnList : GridElementListBase
  {
    internal ColumnList( DetailGrid parentGrid )
    {
      m_parentGrid = parentGrid;
    }

    public Column this[ int index ]
    {
      get { return ( Column )this.Items[ index ]; }
    }

    public Column this[ string fieldName ]
    {
      get
      {
        int index = this.IndexOf( fieldName );
        return ( index < 0 ) ? null : this[ index ];
      }
    }

    internal DetailGrid ParentGrid
    {
      get { return m_parentGrid; }
    }

    public void Add( Column column )
    {
      if( column == null )
        throw new ArgumentNullException( "column" );

      // An uninitialized column is not put in Items and is not counted. It only remembers this
      // list, and InternalAdd adds it once it is initialized.
      if( !column.Initialized )
      {
        column.FuturContainingList = this;
        return;
      }

      this.InternalAdd( column );
    }

    public void AddRange( Column[] columns )
    {
      foreach( Column column in columns )
        this.Add( column );
    }

    internal void InternalAdd( Column column )
    {
      // Field names are unique within the list and are compared ordinally, so they are
      // case-sensitive.
      if( this.IndexOf( column.FieldName ) >= 0 )
        throw new ArgumentException( "A column with the same field name already exists in the grid: " + column.FieldName + ".", "column" );

      int index = this.Items.Count;
      this.Items.Add( column );
      column.SetIndex( index );

      // A visible index left negative or past the end is replaced by the column's position. For
      // example, a fourth column (index 3) with VisibleIndex 7 gets 3. A valid index can equal
      // another column's index, and UpdatePaintIndexes then orders the two by Index.
      if( column.VisibleIndex < 0 || column.VisibleIndex > index )
        column.VisibleIndex = index;

      // A data bound column stands for the field of its name (-1 when the data source has none);
      // any other column is always linked.
      if( column is DataBoundColumn )
        column.DataIndex = ( m_parentGrid == null ) ? -1 : m_parentGrid.GetDataIndex( column.FieldName );
      else
        column.DataIndex = index;

      column.ContainingList = this;
      this.UpdatePaintIndexes();

      if( m_parentGrid != null )
        m_parentGrid.OnColumnAdded( column );
    }

    public void RemoveAt( int index )
    {
      this.Remove( ( Column )this.Items[ index ] );
    }

    public void Remove( Column column )
    {
      int index = this.Items.IndexOf( column );

      if( index < 0 )
        return;

      this.Items.RemoveAt( index );

      // Only the columns after the removed one shift down, so only they are renumbered. A data
      // bound column keeps its DataIndex because that index follows its field, not its position.
      for( int i = index; i < this.Items.Count; i++ )
      {
        this[ i ].SetIndex( i );

        if( !( this[ i ] is DataBoundColumn ) )
          this[ i ].DataIndex = i;
      }

      column.ContainingList = null;
      column.PaintIndex = -1;
      this.UpdatePaintIndexes();

      if( m_parentGrid != null )
        m_parentGrid.OnColumnRemoved( column, index );
    }

    public void Clear()
    {
      // Removing from the end means each Remove has no later columns to renumber, and the indexes
      // used here stay valid.
      for( int i = this.Count - 1; i >= 0; i-- )
        this.Remove( this[ i ] );
    }

    public bool Contains( Column column )
    {
      return this.Items.Contains( column );
    }

    public int IndexOf( Column column )
    {
      return this.Items.IndexOf( column );
    }

    public int IndexOf( string fieldName )
    {
      for( int i = 0; i < this.Items.Count; i++ )
      {
        if( string.Equals( this[ i ].FieldName, fieldName, StringComparison.Ordinal ) )
          return i;
      }

      return -1;
    }

    /// <summary>
    /// The column shown at the position (VisibleIndex order), or null.
    /// </summary>
    public Column GetColumnAtVisibleIndex( int visibleIndex )
    {
      // This returns the first column with that visible index, or null when no column has it.
      foreach( Column column in this.Items )
      {
        if( column.VisibleIndex == visibleIndex )
          return column;
      }

      return null;
    }

    internal void UpdateColumnName( Column column, string newName )
    {
      // This only checks; it changes nothing. Renaming a column to its own current name is
      // allowed. A name held by another column throws.
      int index = this.IndexOf( newName );

      if( ( index >= 0 ) && ( this[ index ] != column ) )
        throw new ArgumentException( "A column with the same field name already exists in the grid: " + newName + "." );
    }

    internal int PaintableFixedColumnCount
    {
      get { return m_fixedColumns.Count; }
    }

    internal int PaintableScrollingColumnCount
    {
      get { return m_scrollingColumns.Count; }
    }

    internal Column GetFixedColumnFromPaintIndex( int paintIndex )
    {
      return ( Column )m_fixedColumns[ paintIndex ];
    }

    internal Column GetScrollingColumnFromPaintIndex( int paintIndex )
    {
      return ( Column )m_scrollingColumns[ paintIndex ];
    }

    /// <summary>
    /// The paintable columns as shown: the fixed ones, then the scrolling ones.
    /// </summary>
    internal ArrayList GetPaintableColumnsInOrder()
    {
      // This is a new list on every call, so a caller may change it without affecting the list's
      // own state.
      ArrayList columns = new ArrayList( m_fixedColumns );
      columns.AddRange( m_scrollingColumns );
      return columns;
    }

    internal void ColumnDisplayPositionChanged( Column column )
    {
      // The column moves to its new visible index and the others keep their order around it, so
      // the visible indexes stay 0 to Count - 1.
      if( !m_repositioning )
      {
        ArrayList ordered = new ArrayList( this.Items );
        ordered.Remove( column );
        ordered.Sort( new VisibleIndexComparer() );
        // The column is taken out before sorting so that it can go to any slot among the others,
        // and its visible index is clamped to 0..Count-1 of that smaller list. For example, with
        // A, B, C, D at 0 to 3 and C set to 0, the sort gives A, B, D, the insert gives C, A, B,
        // D, and the numbering gives 0 to 3. A visible index of 9 with three other columns puts
        // the column last, at 3.
        ordered.Insert( Math.Max( 0, Math.Min( column.VisibleIndex, ordered.Count ) ), column );
        // Setting VisibleIndex in the loop below can call back into this method while the flag is
        // set. Such a nested call skips the reordering and only refreshes the paint indexes. The
        // finally block clears the flag even if a setter throws.
        m_repositioning = true;

        try
        {
          for( int i = 0; i < ordered.Count; i++ )
            ( ( Column )ordered[ i ] ).VisibleIndex = i;
        }
        finally
        {
          m_repositioning = false;
        }
      }

      this.UpdatePaintIndexes();

      if( m_parentGrid != null )
        m_parentGrid.OnColumnLayoutChanged();
    }

    internal void InvokePaintableScrollingColumnChanged( Column column, int oldPaintIndex, bool paintableChanged, int oldPaintableCount )
    {
      // The paint indexes are recomputed before any notification, so handlers read the new ones.
      // The old paint index travels in the event args.
      this.UpdatePaintIndexes();

      if( m_parentGrid == null )
        return;

      m_parentGrid.OnColumnLayoutChanged();

      GridControl gridControl = m_parentGrid.GridControl;

      if( ( gridControl != null ) && ( gridControl.PaintManager != null ) )
        gridControl.PaintManager.OnScrollingColumnPaintableStateChanged( new ColumnPaintableStateChangedEventArgs( column, m_parentGrid, oldPaintIndex ) );
    }

    /// <summary>
    /// Orders the paintable columns by VisibleIndex (then Index) and numbers the fixed and the
    /// scrolling ones separately.
    /// </summary>
    internal void UpdatePaintIndexes()
    {
      ArrayList ordered = new ArrayList( this.Items );
      ordered.Sort( new VisibleIndexComparer() );

      m_fixedColumns.Clear();
      m_scrollingColumns.Clear();

      foreach( Column column in ordered )
      {
        // A column that is not paintable gets -1. The fixed and the scrolling columns are numbered
        // from 0 each, in visible order. For example, A fixed, B, C fixed, and D not paintable
        // give A 0 and C 1 among the fixed columns, B 0 among the scrolling ones, and D -1.
        if( !column.GetPaintableAssumingParentIsPaintable() )
        {
          column.PaintIndex = -1;
          continue;
        }

        if( column.Fixed )
        {
          column.PaintIndex = m_fixedColumns.Count;
          m_fixedColumns.Add( column );
        }
        else
        {
          column.PaintIndex = m_scrollingColumns.Count;
          m_scrollingColumns.Add( column );
        }
      }
    }

    private class VisibleIndexComparer : IComparer
    {
      public int Compare( object x, object y )
      {
        Column cx = ( Column )x;
        Column cy = ( Column )y;

        int result = cx.VisibleIndex.CompareTo( cy.VisibleIndex );
        // ArrayList.Sort is not stable, so ties on VisibleIndex are broken by Index. This keeps
        // the column order, and therefore the paint indexes, the same from one sort to the next.
        return ( result != 0 ) ? result : cx.Index.CompareTo( cy.Index );
      }
    }

    private DetailGrid m_parentGrid;
    private bool m_repositioning;
    private ArrayList m_fixedColumns = new ArrayList();
    private ArrayList m_scrollingColumns = new ArrayList();
  }

  /// <summary>
  /// The data rows of a grid, in the order they were added (the order of the data source when
  /// bound). AddNew creates a row from the grid's data row template.
  /// </summary>
  public class DataRowList : GridElementListBase, IStructuredList
  {
    internal DataRowList( DetailGrid parentGrid )
    {
      m_parentGrid = parentGrid;
    }

    public DataRow this[ int index ]
    {
      get { return ( DataRow )this.Items[ index ]; }
    }

    /// <summary>
    /// Creates a data row from the template and starts its edit; EndEdit adds it to the grid
    /// (and to the data source when bound).
    /// </summary>
    public DataRow AddNew()
    {
      // The parent grid creates and adds the row. This list does not change its own Items here.
      return m_parentGrid.AddNewDataRow();
    }

    public void Remove( DataRow row )
    {
      m_parentGrid.RemoveDataRow( row );
    }

    public void RemoveAt( int index )
    {
      m_parentGrid.RemoveDataRow( this[ index ] );
    }

    public void Clear()
    {
      m_parentGrid.ClearDataRows();
    }

    public bool Contains( DataRow row )
    {
      return this.Items.Contains( row );
    }

    public int IndexOf( DataRow row )
    {
      return this.Items.IndexOf( row );
    }

    object IStructuredList.this[ int index ]
    {
      get { return this.Items[ index ]; }
    }

    int IStructuredList.IndexOf( object value )
    {
      return this.Items.IndexOf( value );
    }

    public GridElement Parent
    {
      get { return m_parentGrid; }
    }

    public StructuredListType ListType
    {
      get { return StructuredListType.Body; }
    }

    public bool IsInGridBody()
    {
      return true;
    }

    public bool IsInFixedHeaderFooter()
    {
      return false;
    }

    private DetailGrid m_parentGrid;
  }

  /// <summary>
  /// A read-only list of data rows (sorted rows, the rows of a group).
  /// </summary>
  public class ReadOnlyDataRowList : GridElementListBase, IStructuredList, IList
  {
    internal ReadOnlyDataRowList( GroupBase parent )
    {
      m_parent = parent;
    }

    internal ReadOnlyDataRowList( GroupBase parent, ICollection rows )
      : this( parent )
    {
      // The rows are copied at construction. Later changes to the source collection do not show
      // here.
      this.Items.AddRange( rows );
    }

    public DataRow this[ int index ]
    {
      get { return ( DataRow )this.Items[ index ]; }
    }

    public bool Contains( DataRow row )
    {
      return this.Items.Contains( row );
    }

    public int IndexOf( DataRow row )
    {
      return this.Items.IndexOf( row );
    }

    object IStructuredList.this[ int index ]
    {
      get { return this.Items[ index ]; }
    }

    int IStructuredList.IndexOf( object value )
    {
      return this.Items.IndexOf( value );
    }

    public GridElement Parent
    {
      get { return m_parent; }
    }

    public StructuredListType ListType
    {
      get { return StructuredListType.Body; }
    }

    public bool IsInGridBody()
    {
      return true;
    }

    public bool IsInFixedHeaderFooter()
    {
      return false;
    }

    #region IList (read-only; the report reads row lists as lists)

    object IList.this[ int index ]
    {
      get { return this.Items[ index ]; }
      set { throw new NotSupportedException( "The list is read-only." ); }
    }

    bool IList.IsReadOnly
    {
      get { return true; }
    }

    bool IList.IsFixedSize
    {
      get { return true; }
    }

    int IList.Add( object value )
    {
      throw new NotSupportedException( "The list is read-only." );
    }

    void IList.Clear()
    {
      throw new NotSupportedException( "The list is read-only." );
    }

    bool IList.Contains( object value )
    {
      return this.Items.Contains( value );
    }

    int IList.IndexOf( object value )
    {
      return this.Items.IndexOf( value );
    }

    void IList.Insert( int index, object value )
    {
      throw new NotSupportedException( "The list is read-only." );
    }

    void IList.Remove( object value )
    {
      throw new NotSupportedException( "The list is read-only." );
    }

    void IList.RemoveAt( int index )
    {
      throw new NotSupportedException( "The list is read-only." );
    }

    #endregion

    private GroupBase m_parent;
  }

  /// <summary>
  /// The group templates of a grid: one per grouping level, in level order.
  /// </summary>
  public class GroupList : GridElementListBase
  {
    internal GroupList( DetailGrid parentGrid )
    {
      m_parentGrid = parentGrid;
    }

    public Group this[ int index ]
    {
      get { return ( Group )this.Items[ index ]; }
    }

    public int Add( Group group )
    {
      if( group == null )
        throw new ArgumentNullException( "group" );

      this.Items.Add( group );
      // The group becomes a template of this list's grid. The returned value is its index at the
      // end of the list.
      group.SetTemplateParentGrid( m_parentGrid );
      return this.Items.Count - 1;
    }

    public void Insert( int index, Group group )
    {
      if( group == null )
        throw new ArgumentNullException( "group" );

      this.Items.Insert( index, group );
      group.SetTemplateParentGrid( m_parentGrid );
    }

    public void Remove( Group group )
    {
      this.Items.Remove( group );
    }

    public void RemoveAt( int index )
    {
      this.Items.RemoveAt( index );
    }

    public void Clear()
    {
      this.Items.Clear();
    }

    public bool Contains( Group group )
    {
      return this.Items.Contains( group );
    }

    public int IndexOf( Group group )
    {
      return this.Items.IndexOf( group );
    }

    private DetailGrid m_parentGrid;
  }

  /// <summary>
  /// The groups of a group or grid body (read-only: UpdateGrouping builds them).
  /// </summary>
  public class ReadOnlyGroupList : GridElementListBase, IStructuredList
  {
    internal ReadOnlyGroupList( GroupBase parent )
    {
      m_parent = parent;
    }

    public Group this[ int index ]
    {
      get { return ( Group )this.Items[ index ]; }
    }

    public int IndexOf( Group group )
    {
      return this.Items.IndexOf( group );
    }

    object IStructuredList.this[ int index ]
    {
      get { return this.Items[ index ]; }
    }

    int IStructuredList.IndexOf( object value )
    {
      return this.Items.IndexOf( value );
    }

    public GridElement Parent
    {
      get { return m_parent; }
    }

    public StructuredListType ListType
    {
      get { return StructuredListType.Body; }
    }

    public bool IsInGridBody()
    {
      return true;
    }

    public bool IsInFixedHeaderFooter()
    {
      return false;
    }

    private GroupBase m_parent;
  }

  /// <summary>
  /// The detail grid templates of a grid: each data row gets one detail grid per template.
  /// </summary>
  public class DetailGridList : GridElementListBase
  {
    internal DetailGridList( DetailGrid parentGrid )
    {
      m_parentGrid = parentGrid;
    }

    public DetailGrid this[ int index ]
    {
      get { return ( DetailGrid )this.Items[ index ]; }
    }

    public int Add( DetailGrid detailGrid )
    {
      if( detailGrid == null )
        throw new ArgumentNullException( "detailGrid" );

      this.Items.Add( detailGrid );
      // The detail grid becomes a template under this list's grid.
      detailGrid.SetTemplateParent( m_parentGrid );
      return this.Items.Count - 1;
    }

    public void Remove( DetailGrid detailGrid )
    {
      this.Items.Remove( detailGrid );
    }

    public void Clear()
    {
      this.Items.Clear();
    }

    public bool Contains( DetailGrid detailGrid )
    {
      return this.Items.Contains( detailGrid );
    }

    public int IndexOf( DetailGrid detailGrid )
    {
      return this.Items.IndexOf( detailGrid );
    }

    private DetailGrid m_parentGrid;
  }

  /// <summary>
  /// The detail grids of a data row.
  /// </summary>
  public class ReadOnlyDetailGridList : GridElementListBase, IStructuredList
  {
    internal ReadOnlyDetailGridList( DataRow parentRow )
    {
      m_parentRow = parentRow;
    }

    public DetailGrid this[ int index ]
    {
      get { return ( DetailGrid )this.Items[ index ]; }
    }

    public int IndexOf( DetailGrid detailGrid )
    {
      return this.Items.IndexOf( detailGrid );
    }

    object IStructuredList.this[ int index ]
    {
      get { return this.Items[ index ]; }
    }

    int IStructuredList.IndexOf( object value )
    {
      return this.Items.IndexOf( value );
    }

    public GridElement Parent
    {
      get { return m_parentRow; }
    }

    public StructuredListType ListType
    {
      get { return StructuredListType.Body; }
    }

    public bool IsInGridBody()
    {
      return true;
    }

    public bool IsInFixedHeaderFooter()
    {
      return false;
    }

    private DataRow m_parentRow;
  }

  /// <summary>
  /// The columns the data rows are sorted by, first key first. Adding a column sorts by it.
  /// </summary>
  public class SortedColumnList : GridElementListBase
  {
    internal SortedColumnList( DetailGrid parentGrid )
    {
      m_parentGrid = parentGrid;
    }

    public Column this[ int index ]
    {
      get { return ( Column )this.Items[ index ]; }
    }

    public void Add( Column column )
    {
      // A column with no sort direction is sorted ascending. Otherwise it keeps its current
      // direction.
      this.Add( column, ( column.SortDirection == SortDirection.None ) ? SortDirection.Ascending : column.SortDirection );
    }

    public void Add( Column column, bool ascending )
    {
      this.Add( column, ascending ? SortDirection.Ascending : SortDirection.Descending );
    }

    public void Add( string fieldName, bool ascending )
    {
      // The column is looked up by field name. This throws when there is no parent grid or no such
      // column.
      Column column = ( m_parentGrid == null ) ? null : m_parentGrid.Columns[ fieldName ];

      if( column == null )
        throw new ArgumentException( "The grid has no column named " + fieldName + ".", "fieldName" );

      this.Add( column, ascending );
    }

    public void Add( Column column, SortDirection direction )
    {
      if( column == null )
        throw new ArgumentNullException( "column" );

      if( direction == SortDirection.None )
        throw new ArgumentException( "A sorted column needs a sort direction.", "direction" );

      // A column already in the list keeps its place as a sort key. Only its direction changes.
      int index = this.Items.IndexOf( column );

      if( index < 0 )
      {
        this.Items.Add( column );
        index = this.Items.Count - 1;
      }

      column.SetSortDirection( direction, false );
      this.OnChanged();
    }

    public void Insert( int index, Column column, SortDirection direction )
    {
      // The column is taken out first, so the index counts positions in the list without it.
      this.Items.Remove( column );
      this.Items.Insert( index, column );
      column.SetSortDirection( direction, false );
      this.OnChanged();
    }

    public void Remove( Column column )
    {
      // A column not in the list leaves it as it is and raises no notification.
      if( !this.Items.Contains( column ) )
        return;

      this.Items.Remove( column );
      column.SetSortDirection( SortDirection.None, false );
      this.OnChanged();
    }

    public void Clear()
    {
      // Every column is reset to no sort direction before the list empties. The grid is notified
      // even when the list was already empty.
      foreach( Column column in this.Items.ToArray() )
        column.SetSortDirection( SortDirection.None, false );

      this.Items.Clear();
      this.OnChanged();
    }

    public bool Contains( Column column )
    {
      return this.Items.Contains( column );
    }

    public int IndexOf( Column column )
    {
      return this.Items.IndexOf( column );
    }

    private void OnChanged()
    {
      if( m_parentGrid != null )
        m_parentGrid.OnSortedColumnsChanged();
    }

    private DetailGrid m_parentGrid;
  }

  /// <summary>
  /// The selected rows of the grid.
  /// </summary>
  public class SelectedRowList : GridElementListBase
  {
    internal SelectedRowList( MasterGrid rootGrid )
    {
      m_rootGrid = rootGrid;
    }

    public Row this[ int index ]
    {
      get { return ( Row )this.Items[ index ]; }
    }

    public void Add( Row row )
    {
      if( row == null )
        throw new ArgumentNullException( "row" );

      // Rows that cannot be selected, and rows already selected, are ignored silently, with no
      // change notification.
      if( !row.CanBeSelected || this.Items.Contains( row ) )
        return;

      this.Items.Add( row );
      this.OnChanged( row );
    }

    public void Remove( Row row )
    {
      if( !this.Items.Contains( row ) )
        return;

      this.Items.Remove( row );
      this.OnChanged( row );
    }

    public void Clear()
    {
      if( this.Items.Count == 0 )
        return;

      // The rows are copied before the list is cleared so they can be repainted after they are no
      // longer selected.
      Row[] rows = ( Row[] )this.Items.ToArray( typeof( Row ) );
      this.Items.Clear();

      foreach( Row row in rows )
        row.Invalidate();

      this.OnChanged( null );
    }

    public bool Contains( Row row )
    {
      return this.Items.Contains( row );
    }

    public int IndexOf( Row row )
    {
      return this.Items.IndexOf( row );
    }

    /// <summary>
    /// Makes the row the only selected one (none when null).
    /// </summary>
    internal void ResetTo( Row row )
    {
      Row[] rows = ( Row[] )this.Items.ToArray( typeof( Row ) );
      this.Items.Clear();

      foreach( Row old in rows )
        old.Invalidate();

      // A row that cannot be selected leaves the selection empty. The change is still raised.
      if( ( row != null ) && ( row.CanBeSelected ) )
        this.Items.Add( row );

      this.OnChanged( row );
    }

    /// <summary>
    /// Selects the rows between two rows (both included) in display order; with keepSelection
    /// the rows already selected stay.
    /// </summary>
    internal void InternalAddRange( Row fromRow, Row toRow, bool keepSelection )
    {
      if( !keepSelection )
        this.Items.Clear();

      // Both end rows are included. Rows that cannot be selected and rows already selected are
      // skipped. A single change is raised for the whole range.
      ArrayList rows = m_rootGrid.GetRowsBetween( fromRow, toRow );

      foreach( Row row in rows )
      {
        if( row.CanBeSelected && !this.Items.Contains( row ) )
          this.Items.Add( row );
      }

      this.OnChanged( null );
    }

    private void OnChanged( Row row )
    {
      // The row is repainted first, then the grid control raises the selection change. Nothing is
      // raised when the grid is not in a control.
      if( row != null )
        row.Invalidate();

      GridControl gridControl = m_rootGrid.GridControl;

      if( gridControl != null )
        gridControl.OnSelectedRowsChangedCore();
    }

    private MasterGrid m_rootGrid;
  }

  /// <summary>
  /// The rows shown at a time, in display order (the painted body rows).
  /// </summary>
  public class VisibleRowList : GridElementListBase
  {
    internal VisibleRowList()
    {
    }

    internal VisibleRowList( ICollection rows )
    {
      this.Items.AddRange( rows );
    }

    public Row this[ int index ]
    {
      get { return ( Row )this.Items[ index ]; }
    }

    public bool Contains( Row row )
    {
      return this.Items.Contains( row );
    }

    public int IndexOf( Row row )
    {
      return this.Items.IndexOf( row );
    }
  }

  /// <summary>
  /// Styles applied in turn to the data rows (row 0 gets style 0, row 1 style 1, and so on).
  /// </summary>
  public class VisualGridElementStyleList : GridElementListBase
  {
    internal VisualGridElementStyleList()
    {
    }

    public VisualGridElementStyle this[ int index ]
    {
      get { return ( VisualGridElementStyle )this.Items[ index ]; }
    }

    public int Add( VisualGridElementStyle style )
    {
      if( style == null )
        throw new ArgumentNullException( "style" );

      // This returns the style's index, which is the end of the list.
      return this.Items.Add( style );
    }

    public void Remove( VisualGridElementStyle style )
    {
      this.Items.Remove( style );
    }

    public void Clear()
    {
      this.Items.Clear();
    }

    public int IndexOf( VisualGridElementStyle style )
    {
      return this.Items.IndexOf( style );
    }

    public bool Contains( VisualGridElementStyle style )
    {
      return this.Items.Contains( style );
    }

    public void Insert( int index, VisualGridElementStyle style )
    {
      if( style == null )
        throw new ArgumentNullException( "style" );

      this.Items.Insert( index, style );
    }

    public void RemoveAt( int index )
    {
      this.Items.RemoveAt( index );
    }
  }
}
