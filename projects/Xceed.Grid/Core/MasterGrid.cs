/*
 * Holds the root grid's shared state, which other code reaches through GetRootGrid: the current
 * row, cell and column, the selection and its anchor, the cell being edited, and the fixed header
 * and footer row lists around the scrolling body. Display-order navigation rebuilds one flat list
 * on each call from GetAllDisplayRows (fixed headers, the body collected by the base class, fixed
 * footers) and indexes into it. Making a cell current goes through SetCurrentCell, which first
 * ends another cell's edit and moves the current row through SetCurrentRowCore, which commits the
 * old row before switching. Every change is reported to the GridControl, whose font and colours
 * are read on demand as ambient values.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Xceed.Grid.Collections;

namespace Xceed.Grid
{
  /// <summary>
  /// The root grid a GridControl shows: on top of a grid, the fixed header and footer rows, the
  /// current row, cell and column, the selection, the cell being edited and the settings the
  /// GridControl forwards. Its font and colours are the GridControl's.
  /// </summary>
  public partial class MasterGrid : DetailGrid
  {
    public static readonly Color DefaultBackColorConst = SystemColors.Window;
    public static readonly Color DefaultForeColorConst = SystemColors.WindowText;

    /// <summary>
    /// Keys for m_gridControlSets: InGridControlSet is true for a key only between
    /// BeginGridControlSet and EndGridControlSet on that key.
    /// </summary>
    internal static readonly object InGridControlBackColorSetKey = new object();
    internal static readonly object InGridControlForeColorSetKey = new object();
    internal static readonly object InGridControlFontSetKey = new object();
    internal static readonly object InGridControlBackgroundImageSetKey = new object();

    /// <summary>
    /// The root grid of a clone: the copy methods fill it.
    /// </summary>
    internal MasterGrid( bool minimumContentForMasterGridClonning, GridControl gridControl )
      : this( gridControl, new RowSelectorPane(), new DetailGridMargin(), new SpacerRow(), new SpacerRow(), new FixedColumnSplitter() )
    {
    }

    /// <summary>
    /// The null check runs before any field is set, so every MasterGrid starts with a GridControl;
    /// only Dispose clears it.
    /// </summary>
    internal MasterGrid( GridControl gridControl, RowSelectorPane rowSelectorPane, DetailGridMargin detailGridMargin,
      SpacerRow fixedHeaderSpacerRow, SpacerRow fixedFooterSpacerRow, FixedColumnSplitter fixedColumnSplitter )
      : base( rowSelectorPane, detailGridMargin, fixedColumnSplitter )
    {
      if( gridControl == null )
        throw new ArgumentNullException( "gridControl" );

      m_gridControl = gridControl;
      // Both lists get this grid as owner; GetLists puts them first and last around the lists the
      // base class returns.
      m_fixedHeaderRows = new StructuredRowList( StructuredListType.FixedHeader, this );
      m_fixedFooterRows = new StructuredRowList( StructuredListType.FixedFooter, this );
      m_selectedRows = new SelectedRowList( this );
      m_cellEditorManagerCore = new CellEditorManagerCore( this );
    }

    #region Grid control

    internal GridControl InternalGridControl
    {
      get { return m_gridControl; }
    }

    internal override MasterGrid GetRootGrid()
    {
      return this;
    }

    public override DetailGrid ParentGrid
    {
      get { return null; }
    }

    internal override bool GetPaintable()
    {
      return true;
    }

    protected override Font AmbientFont
    {
      get { return m_gridControl.Font; }
    }

    protected override Color AmbientBackColor
    {
      get { return ( m_gridControl.BackgroundImage == null ) ? m_gridControl.BackColor : Color.Transparent; }
    }

    protected override Color AmbientForeColor
    {
      get { return m_gridControl.ForeColor; }
    }

    internal void BeginGridControlSet( object key )
    {
      m_gridControlSets[ key ] = true;
    }

    /// <summary>
    /// Hashtable.Remove ignores a key that is absent. The paint manager is invalidated at every
    /// end, even when nothing changed, and only when one exists.
    /// </summary>
    internal void EndGridControlSet( object key )
    {
      m_gridControlSets.Remove( key );

      if( m_gridControl.PaintManager != null )
        m_gridControl.PaintManager.Invalidate();
    }

    internal bool InGridControlSet( object key )
    {
      return m_gridControlSets.Contains( key );
    }

    /// <summary>
    /// Hooks the grid control events the root grid follows (none beyond its ambient values, which
    /// are read on demand).
    /// </summary>
    internal void InitEvents()
    {
    }

    /// <summary>
    /// Closes all cell editors, disposes the data manager, then drops the GridControl. Members that
    /// call the GridControl, such as SetCurrentRowCore, SetDataBinding or UpdateGrouping, need it
    /// set, so they belong before Dispose.
    /// </summary>
    public void Dispose()
    {
      if( m_cellEditorManagerCore != null )
        m_cellEditorManagerCore.RemoveAllEditors();

      this.DataManager.Dispose();

      // The grid's elements no longer belong to a grid control (GridControl is null).
      m_gridControl = null;
    }

    #endregion

    #region Rows

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public RowList FixedHeaderRows
    {
      get { return m_fixedHeaderRows; }
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public RowList FixedFooterRows
    {
      get { return m_fixedFooterRows; }
    }

    /// <summary>
    /// Whatever the base class returns stays in the middle: with base lists [H, B, F], the result
    /// is [FixedHeader, H, B, F, FixedFooter].
    /// </summary>
    internal override ArrayList GetLists()
    {
      ArrayList lists = base.GetLists();
      lists.Insert( 0, m_fixedHeaderRows );
      lists.Add( m_fixedFooterRows );
      return lists;
    }

    /// <summary>
    /// The fixed rows are appended after the base rows, so this list is not in display order;
    /// GetAllDisplayRows gives that order.
    /// </summary>
    internal override ArrayList GetAllCellRows()
    {
      ArrayList rows = base.GetAllCellRows();
      rows.AddRange( m_fixedHeaderRows.Items );
      rows.AddRange( m_fixedFooterRows.Items );
      return rows;
    }

    /// <summary>
    /// Every row the grid shows, in display order: the fixed header rows, the body, the fixed
    /// footer rows.
    /// </summary>
    internal ArrayList GetAllDisplayRows( bool paintableOnly )
    {
      ArrayList rows = new ArrayList();

      foreach( Row row in m_fixedHeaderRows )
      {
        if( !paintableOnly || row.Paintable )
          rows.Add( row );
      }

      this.CollectDisplayRows( rows, paintableOnly );

      foreach( Row row in m_fixedFooterRows )
      {
        if( !paintableOnly || row.Paintable )
          rows.Add( row );
      }

      return rows;
    }

    /// <summary>
    /// Builds the whole display list on each call; index gets the next row's position in that list
    /// and stays unchanged when null is returned, which happens when the row is absent or last.
    /// </summary>
    internal Row GetNextGridRow( Row row, RowState rowState, ref int index )
    {
      ArrayList rows = this.GetAllDisplayRows( ( rowState & RowState.Paintable ) != 0 );
      int position = rows.IndexOf( row );

      if( ( position < 0 ) || ( position + 1 >= rows.Count ) )
        return null;

      index = position + 1;
      return ( Row )rows[ position + 1 ];
    }

    /// <summary>
    /// The row that can be current at an offset from a row in display order; from no row, the
    /// first (offset > 0) or last one. The move stops at the first or last row.
    /// </summary>
    internal Row GetNavigableRow( Row from, int offset )
    {
      // Only paintable rows that can be current are kept. Example with rows A, B, C, D: from B
      // with offset +5, index 1+5=6 is clamped to 3, giving D; with offset -5 it is clamped to 0,
      // giving A. From null, an offset of 0 counts as not positive and gives the last row, and a
      // row missing from the list gives the first.
      ArrayList rows = new ArrayList();

      foreach( Row row in this.GetAllDisplayRows( true ) )
      {
        if( row.CanBeCurrent )
          rows.Add( row );
      }

      if( rows.Count == 0 )
        return null;

      if( from == null )
        return ( Row )rows[ ( offset > 0 ) ? 0 : rows.Count - 1 ];

      int index = rows.IndexOf( from );

      if( index < 0 )
        return ( Row )rows[ 0 ];

      index = Math.Max( 0, Math.Min( rows.Count - 1, index + offset ) );
      return ( Row )rows[ index ];
    }

    internal ArrayList GetRowsBetween( Row fromRow, Row toRow )
    {
      ArrayList rows = this.GetAllDisplayRows( true );
      int from = ( fromRow == null ) ? -1 : rows.IndexOf( fromRow );
      int to = ( toRow == null ) ? -1 : rows.IndexOf( toRow );

      // Only paintable rows are searched; when neither end is found the result is empty, and when
      // one end is missing the range collapses to the other end alone.
      if( ( from < 0 ) && ( to < 0 ) )
        return new ArrayList();

      if( from < 0 )
        from = to;

      if( to < 0 )
        to = from;

      // The order of the ends does not matter: from index 5 to index 2 gives GetRange(2, 4), rows
      // 2 through 5.
      return rows.GetRange( Math.Min( from, to ), Math.Abs( to - from ) + 1 );
    }

    internal override void CollectDisplayRows( ArrayList rows, bool paintableOnly )
    {
      base.CollectDisplayRows( rows, paintableOnly );
    }

    /// <summary>
    /// Removes the data rows and the columns, the fixed and scrolling header and footer rows,
    /// the group templates and the detail grid templates.
    /// </summary>
    public void Clear()
    {
      // The current row is cleared first, which commits its edit through SetCurrentRowCore, and
      // the selection is emptied before any row is removed. Unbinding comes before the rows are
      // cleared, and UpdateSortAndGrouping runs last, against the emptied group templates.
      this.SetCurrentRowCore( null );
      m_selectedRows.Clear();

      if( this.DataManager.Bound )
        this.SetDataBinding( null, string.Empty );

      this.ClearDataRowsCore();
      this.Columns.Clear();
      this.FixedHeaderRows.Clear();
      this.FixedFooterRows.Clear();
      this.HeaderRows.Clear();
      this.FooterRows.Clear();
      this.GroupTemplates.Clear();
      this.DetailGridTemplates.Clear();
      this.UpdateSortAndGrouping();
    }

    #endregion

    #region Grouping and detail grids

    /// <summary>
    /// Groups the data rows again by the group templates (after they changed).
    /// </summary>
    public void UpdateGrouping()
    {
      this.UpdateSortAndGrouping();
      // The GridControl is notified only after regrouping has finished.
      m_gridControl.OnGroupingUpdated( EventArgs.Empty );
    }

    internal bool SynchronizeDetailGridsToUse
    {
      get { return this.SynchronizeDetailGrids; }
    }

    public override void SetDataBinding( object dataSource, string dataMember )
    {
      // The old source and member are read before binding so the change events compare against
      // them: the source by reference, the member against DataMember as it reads after binding.
      // OnDataBindingChanged is raised on every call, even when nothing changed.
      object oldSource = this.DataSource;
      string oldMember = this.DataMember;

      // No current or selected row from the old data survives the rebind.
      this.SetCurrentRowCore( null );
      m_selectedRows.Clear();
      base.SetDataBinding( dataSource, dataMember );

      if( oldSource != dataSource )
        m_gridControl.OnDataSourceChanged( EventArgs.Empty );

      if( oldMember != this.DataMember )
        m_gridControl.OnDataMemberChanged( EventArgs.Empty );

      m_gridControl.OnDataBindingChanged( EventArgs.Empty );
    }

    #endregion

    #region Current row, cell and column

    [Browsable( false )]
    public Row CurrentRow
    {
      get { return m_currentRow; }
      set
      {
        // The public setter checks ownership and CanBeCurrent; SetCurrentRowCore checks neither,
        // so internal callers must pass a suitable row.
        if( ( value != null ) && ( value.GetRootGrid() != this ) )
          throw new ArgumentException( "The row does not belong to the grid.", "value" );

        if( ( value != null ) && !value.CanBeCurrent )
          throw new InvalidOperationException( "The row cannot be the current row." );

        this.SetCurrentRowCore( value );
      }
    }

    /// <summary>
    /// Makes the row current: the previous one ends its edit first; the current cell moves to the
    /// cell of the current column in the new row.
    /// </summary>
    internal void SetCurrentRowCore( Row row )
    {
      if( row == m_currentRow )
        return;

      Row oldRow = m_currentRow;

      // The old row is committed through the GridControl before the switch, while it is still
      // current.
      if( oldRow != null )
        m_gridControl.CommitCurrentRowAndCell( oldRow );

      m_currentRow = row;

      Cell oldCell = m_currentCell;
      m_currentCell = null;
      CellRow cellRow = row as CellRow;

      // A current cell is found only when the new row is a CellRow in the same grid as the current
      // column. Example: with current column index 2 and a new data row of that grid, cell 2
      // becomes current if it CanBeCurrent; otherwise the row has no current cell.
      if( ( cellRow != null ) && ( m_currentColumn != null ) && ( cellRow.ParentGrid != null ) && ( m_currentColumn.ParentGrid == cellRow.ParentGrid ) )
      {
        Cell cell = cellRow.Cells[ m_currentColumn.Index ];

        if( ( cell != null ) && cell.CanBeCurrent )
          m_currentCell = cell;
      }

      if( oldRow != null )
      {
        oldRow.Invalidate();
        oldRow.RowSelector.Invalidate();
      }

      if( row != null )
      {
        row.Invalidate();
        row.RowSelector.Invalidate();
      }

      // CurrentRowChanged is raised on every real row change, and CurrentCellChanged only when the
      // cell reference actually differs.
      m_gridControl.OnCurrentRowChanged( EventArgs.Empty );

      if( oldCell != m_currentCell )
        m_gridControl.OnCurrentCellChanged( EventArgs.Empty );
    }

    [Browsable( false )]
    public Cell CurrentCell
    {
      get { return m_currentCell; }
      set { this.SetCurrentCell( value, true ); }
    }

    /// <summary>
    /// Makes the cell current, with its row and column (null leaves the current row without a
    /// current cell).
    /// </summary>
    internal void SetCurrentCell( Cell cell, bool makeColumnCurrent )
    {
      if( cell == m_currentCell )
        return;

      // A null cell clears only the current cell: the row and column stay, and no edit is ended.
      if( cell == null )
      {
        m_currentCell = null;
        m_gridControl.OnCurrentCellChanged( EventArgs.Empty );
        return;
      }

      if( ( cell.ParentRow == null ) || ( cell.GetRootGrid() != this ) )
        throw new ArgumentException( "The cell does not belong to the grid.", "cell" );

      // Another cell's edit is ended with true before the row moves, so the old row's commit sees
      // the edit finished.
      if( ( m_editingCell != null ) && ( m_editingCell != cell ) )
        m_cellEditorManagerCore.EndEdit( true );

      // The row moves before m_currentCell is assigned because SetCurrentRowCore resets
      // m_currentCell; the reverse order would lose the new cell. That call may already raise
      // CurrentCellChanged, so the event can be raised twice.
      if( cell.ParentRow != m_currentRow )
        this.SetCurrentRowCore( cell.ParentRow );

      Cell oldCell = m_currentCell;
      m_currentCell = cell;

      if( oldCell != null )
        oldCell.Invalidate();

      cell.Invalidate();

      // SetCurrentCellToCurrentColumn passes false because the column is already current, which
      // also keeps it from raising CurrentColumnChanged again.
      if( makeColumnCurrent && ( cell.ParentColumn != m_currentColumn ) )
      {
        m_currentColumn = cell.ParentColumn;
        m_gridControl.OnCurrentColumnChanged( EventArgs.Empty );
      }

      m_gridControl.OnCurrentCellChanged( EventArgs.Empty );
    }

    [Browsable( false )]
    public Column CurrentColumn
    {
      get { return m_currentColumn; }
      set { this.SetCurrentColumn( value, true ); }
    }

    internal void SetCurrentColumn( Column column, bool updateCurrentCell )
    {
      if( column == m_currentColumn )
        return;

      m_currentColumn = column;
      m_gridControl.OnCurrentColumnChanged( EventArgs.Empty );

      // With updateCurrentCell false, the current cell stays in the previous column.
      if( updateCurrentCell )
        this.SetCurrentCellToCurrentColumn();
    }

    internal void SetCurrentCellToCurrentColumn()
    {
      CellRow row = m_currentRow as CellRow;

      // Returns without change when there is no current cell row or the column belongs to another
      // grid; the current cell then stays where it was.
      if( ( row == null ) || ( m_currentColumn == null ) || ( m_currentColumn.ParentGrid != row.ParentGrid ) )
        return;

      Cell cell = row.Cells[ m_currentColumn.Index ];

      if( ( cell != null ) && cell.CanBeCurrent )
        this.SetCurrentCell( cell, false );
    }

    /// <summary>
    /// The grid of the current row.
    /// </summary>
    [Browsable( false )]
    public DetailGrid CurrentGrid
    {
      get { return ( m_currentRow == null ) ? null : m_currentRow.ParentGrid; }
    }

    /// <summary>
    /// A row is going away: it stops being current, selected or edited.
    /// </summary>
    internal void OnRowRemoving( Row row )
    {
      // A removed current row has its edit cancelled, not committed, and the fields are cleared
      // directly, bypassing SetCurrentRowCore so the row is neither committed nor invalidated.
      // Both events are raised, even when no cell was current.
      if( m_currentRow == row )
      {
        CellRow cellRow = row as CellRow;

        if( ( cellRow != null ) && cellRow.IsBeingEdited )
          cellRow.CancelEdit();

        m_currentRow = null;
        m_currentCell = null;
        m_gridControl.OnCurrentRowChanged( EventArgs.Empty );
        m_gridControl.OnCurrentCellChanged( EventArgs.Empty );
      }

      if( m_selectedRows.Contains( row ) )
        m_selectedRows.Remove( row );
    }

    #endregion

    #region Selection

    [Browsable( false )]
    public SelectedRowList SelectedRows
    {
      get { return m_selectedRows; }
    }

    /// <summary>
    /// Updates the selection after the current row moved, as the selection mode and the keys held
    /// say: one row, a range from the anchor (Shift), or the rows kept with the new one (Control).
    /// </summary>
    internal void RefreshSelectionAfterMove( Keys modifiers, Keys key, Row oldCurrentRow )
    {
      // Example in MultiExtended with anchor A: moving to D with the range key calls
      // InternalAddRange(A, D, keep) and returns without moving the anchor, so further range moves
      // still extend from A. Without an anchor, the old current row, or else the new row itself,
      // serves as the start.
      Row row = m_currentRow;

      if( row == null )
        return;

      switch( this.SelectionMode )
      {
        case SelectionMode.None:
          m_selectedRows.Clear();
          return;

        case SelectionMode.One:
          m_selectedRows.ResetTo( row );
          m_selectionAnchor = row;
          return;
      }

      // The range key is honoured only in MultiExtended; in MultiSimple it falls through to the
      // add-or-toggle branch.
      bool range = ( modifiers & GridControl.RangeSelectionKey ) != 0;
      bool keep = ( modifiers & GridControl.KeepSelectionKey ) != 0;

      if( range && ( this.SelectionMode == SelectionMode.MultiExtended ) )
      {
        m_selectedRows.InternalAddRange( m_selectionAnchor ?? oldCurrentRow ?? row, row, keep );
        return;
      }

      if( keep || ( this.SelectionMode == SelectionMode.MultiSimple ) )
      {
        // With key None, a row that is already selected is toggled off; with any other key it is
        // added, or kept.
        if( m_selectedRows.Contains( row ) && ( key == Keys.None ) )
          m_selectedRows.Remove( row );
        else
          m_selectedRows.Add( row );
      }
      else
      {
        m_selectedRows.ResetTo( row );
      }

      // Every move that does not use the range path makes the new row the anchor.
      m_selectionAnchor = row;
    }

    #endregion

    #region Editing

    internal CellEditorManagerCore CellEditorManagerCore
    {
      get { return m_cellEditorManagerCore; }
    }

    /// <summary>
    /// The cell whose editor is open; null when none is.
    /// </summary>
    [Browsable( false )]
    public Cell EditingCell
    {
      get { return m_editingCell; }
    }

    internal void SetEditingCell( Cell cell )
    {
      m_editingCell = cell;
    }

    public Xceed.Grid.Collections.CellEditorManagerDictionary CellEditorManagerMapping
    {
      get
      {
        if( m_cellEditorManagerMapping == null )
          m_cellEditorManagerMapping = new Xceed.Grid.Collections.CellEditorManagerDictionary();

        return m_cellEditorManagerMapping;
      }
    }

    public Xceed.Grid.Collections.CellViewerManagerDictionary CellViewerManagerMapping
    {
      get
      {
        if( m_cellViewerManagerMapping == null )
          m_cellViewerManagerMapping = new Xceed.Grid.Collections.CellViewerManagerDictionary();

        return m_cellViewerManagerMapping;
      }
    }

    /// <summary>
    /// Validates the cells of the grid with the delegate and shows the errors found (icon and
    /// blinking): true when all are valid.
    /// </summary>
    internal bool InputValidatorValidateAndSetErrorParameters( Delegate validationDelegate, bool validateChildren,
      bool validateInvisibleElements, object[] ignoredElements, Icon errorIcon, int blinkRate, ErrorBlinkStyle blinkStyle )
    {
      if( validationDelegate == null )
        throw new ArgumentNullException( "validationDelegate" );

      // Only a boolean false result marks the grid invalid; null or non-boolean results count as
      // valid. Rows that are not paintable are skipped unless validateInvisibleElements is set,
      // and ignored rows and cells are matched with ArrayList.Contains.
      bool valid = true;
      ArrayList ignored = ( ignoredElements == null ) ? new ArrayList() : new ArrayList( ignoredElements );

      foreach( DataRow row in this.GetSortedDataRows( true ) )
      {
        if( ignored.Contains( row ) || ( !validateInvisibleElements && !row.Paintable ) )
          continue;

        foreach( Cell cell in row.Cells )
        {
          if( ignored.Contains( cell ) )
            continue;

          object result = validationDelegate.DynamicInvoke( new object[] { cell } );

          if( ( result is bool ) && !( bool )result )
            valid = false;
        }
      }

      return valid;
    }

    #endregion

    #region Pens

    internal Pen GridLinePen
    {
      get
      {
        // Each read builds a new Pen, which the caller then owns and must dispose.
        Pen pen = new Pen( this.GridLineColor );
        pen.DashStyle = this.GridLineStyle;
        return pen;
      }
    }

    internal Pen TreeLinePen
    {
      get
      {
        Pen pen = new Pen( this.TreeLineColor );
        pen.DashStyle = DashStyle.Dot;
        return pen;
      }
    }

    #endregion

    #region Style sheets

    /// <summary>
    /// Applies the parts of a style sheet the root grid holds: the data rows, the fixed rows and
    /// the rows of the grid's header and footer.
    /// </summary>

    #endregion

    #region Report style and serialization

    [Browsable( false )]
    public new Xceed.Grid.Reporting.GridControlReportStyle ReportStyle
    {
      // The cast relies on CreateReportStyle, overridden below, returning a
      // GridControlReportStyle.
      get { return ( Xceed.Grid.Reporting.GridControlReportStyle )( ( GridElement )this ).ReportStyle; }
    }

    internal override Xceed.Grid.Reporting.GridElementReportStyle CreateReportStyle()
    {
      return new Xceed.Grid.Reporting.GridControlReportStyle();
    }

    /// <summary>
    /// By the designer's ShouldSerialize convention, the property is written only when it differs
    /// from its default.
    /// </summary>
    internal bool ShouldSerializeBackgroundImageAlignment()
    {
      return this.BackgroundImageAlignment != this.DefaultBackgroundImageAlignment;
    }

    internal bool ShouldSerializeBackgroundImageStyle()
    {
      return this.BackgroundImageStyle != this.DefaultBackgroundImageStyle;
    }

    /// <summary>
    /// Makes a row current from the accessibility objects (with its paint index, ignored here:
    /// the paint manager finds it).
    /// </summary>
    internal void SetCurrentRow( Row row, int paintIndex, bool scroll )
    {
      // Goes through the public setter, so the ownership and CanBeCurrent checks apply and can
      // throw; scrolling happens only for a non-null row.
      this.CurrentRow = row;

      if( scroll && ( row != null ) )
        row.BringIntoView();
    }

    #endregion

    #region Cloning

    internal void CopyGroupBaseFrom( MasterGrid template )
    {
      // Adds the template's rows after any rows already present, without clearing first, unlike
      // CopyMasterGridFrom.
      foreach( Row row in template.HeaderRows )
        this.HeaderRows.Add( row.CreateInstance() );

      foreach( Row row in template.FooterRows )
        this.FooterRows.Add( row.CreateInstance() );
    }

    internal void CopyMasterGridFrom( MasterGrid template, RowSelectorPane rowSelectorPane )
    {
      this.FixedHeaderRows.Clear();
      this.FixedFooterRows.Clear();

      foreach( Row row in template.FixedHeaderRows )
        this.FixedHeaderRows.Add( row.CreateInstance() );

      foreach( Row row in template.FixedFooterRows )
        this.FixedFooterRows.Add( row.CreateInstance() );
    }

    internal void CopyDetailGridFrom( MasterGrid template, object unused )
    {
      // Columns are copied as new instances, while group templates and detail grid templates are
      // added as the same objects, shared with the template.
      foreach( Column column in template.Columns )
        this.Columns.Add( column.CreateInstance() );

      foreach( Group group in template.GroupTemplates )
        this.GroupTemplates.Add( group );

      foreach( DetailGrid detailGrid in template.DetailGridTemplates )
        this.DetailGridTemplates.Add( detailGrid );
    }

    internal void CopyDataFrom( MasterGrid template, Hashtable clonedColumns, bool a, bool b, bool c, Hashtable detachedObjects )
    {
      // With a bound template, the copy binds to the same source and member and copies no rows
      // itself.
      if( template.DataManager.Bound )
      {
        this.SetDataBinding( template.DataSource, template.DataMember );
        return;
      }

      foreach( DataRow templateRow in template.DataRows )
      {
        DataRow row = this.DataRows.AddNew();

        // Values are copied by position up to the smaller cell count: a template row with 5 cells
        // and a new row with 3 copy cells 0 to 2. EndEdit then commits each row.
        for( int i = 0; i < templateRow.Cells.Count && i < row.Cells.Count; i++ )
          row.Cells[ i ].Value = templateRow.Cells[ i ].Value;

        row.EndEdit();
      }
    }

    #endregion

    private GridControl m_gridControl;
    private StructuredRowList m_fixedHeaderRows;
    private StructuredRowList m_fixedFooterRows;
    private SelectedRowList m_selectedRows;
    private CellEditorManagerCore m_cellEditorManagerCore;
    private Hashtable m_gridControlSets = new Hashtable();
    private Row m_currentRow; // = null
    private Cell m_currentCell; // = null
    private Column m_currentColumn; // = null
    /// <summary>
    /// The start of range selections; set by RefreshSelectionAfterMove on every move except a range
    /// move.
    /// </summary>
    private Row m_selectionAnchor; // = null
    private Cell m_editingCell; // = null
    private Xceed.Grid.Collections.CellEditorManagerDictionary m_cellEditorManagerMapping; // = null
    private Xceed.Grid.Collections.CellViewerManagerDictionary m_cellViewerManagerMapping; // = null
  }
}
