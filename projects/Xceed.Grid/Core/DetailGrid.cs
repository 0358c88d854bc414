/*
 * Keeps a grid's columns, data rows and templates together, and keeps the rows sorted, grouped and
 * in step with a bound data source. Changes come in through the On... methods, which are called by
 * columns, by data rows and by the data manager's source notifications. Most of them end in
 * OnDataRowsChangedCore, which re-runs UpdateSortAndGrouping and then tells the header and footer
 * rows, the groups and, for a MasterGrid, the GridControl. BeginInit and EndInit put that work off
 * until the last EndInit. Each data row carries a DataIndex into the source, and ShiftDataIndexes
 * keeps those positions aligned when items are inserted or removed. Detail grids are made per data
 * row from the templates, bound to the parent item's related list, and can copy column width and
 * order changes to their template and siblings.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Grid.Collections;

namespace Xceed.Grid
{
  /// <summary>
  /// A grid: columns, data rows made from a data row template, sorting by its sorted columns,
  /// grouping by its group templates and, under each data row, detail grids made from its detail
  /// grid templates. The root grid (MasterGrid) is the one the GridControl shows; a detail grid
  /// template bound to "Master.Relation" gives each master row a detail grid over the related
  /// items.
  /// </summary>
  public partial class DetailGrid : GroupBase, ISupportInitialize
  {
    #region Report style

    [Browsable( false )]
    public new Xceed.Grid.Reporting.GridReportStyle ReportStyle
    {
      // The base ReportStyle is the object made by CreateReportStyle below, so the cast to
      // GridReportStyle holds.
      get { return ( Xceed.Grid.Reporting.GridReportStyle )( ( GridElement )this ).ReportStyle; }
    }

    internal override Xceed.Grid.Reporting.GridElementReportStyle CreateReportStyle()
    {
      return new Xceed.Grid.Reporting.GridReportStyle();
    }

    #endregion

    public DetailGrid()
      : this( new RowSelectorPane(), new DetailGridMargin(), new FixedColumnSplitter() )
    {
    }

    /// <summary>
    /// InitializeCore has to run first because it creates m_dataRowTemplateList, which
    /// SetDataRowTemplateCore adds the template to.
    /// </summary>
    internal DetailGrid( RowSelectorPane rowSelectorPane, GroupMargin sideMargin, FixedColumnSplitter fixedColumnSplitter )
    {
      this.InitializeCore( rowSelectorPane, sideMargin, fixedColumnSplitter );
      this.SetDataRowTemplateCore( new DataRow() );
    }

    /// <summary>
    /// A detail grid made from a template: the template's columns, rows and settings.
    /// </summary>
    protected DetailGrid( DetailGrid template )
      : base( template )
    {
      // The row selector pane and side margin are made from the template's own through their
      // CreateInstance. The splitter is always new.
      this.InitializeCore(
        ( RowSelectorPane )template.m_rowSelectorPane.CreateInstance( this ),
        template.m_sideMargin.CreateInstance( this ),
        new FixedColumnSplitter() );

      // Points at the template this grid follows. The (template, synchronizationRoot) constructor
      // may replace it, and SynchronizedRootGrid, EnsureMarginRows, BindToParentRow and column
      // synchronization all read it.
      m_gridTemplate = template;
      m_autoCreatedFromTemplate = true;

      // Columns are new instances made from the template's columns. Group and detail grid
      // templates, in the next loops, are the same objects the template lists hold.
      foreach( Column column in template.m_columns )
        m_columns.Add( column.CreateInstance() );

      foreach( Group group in template.m_groupTemplates )
        m_groupTemplates.Add( group );

      foreach( DetailGrid detailGrid in template.m_detailGridTemplates )
        m_detailGridTemplates.Add( detailGrid );

      // Sort settings are carried over by FieldName onto the copied columns. A sorted column with
      // no same-named copy is left out, so for example a template sorted by "Name" and "Date"
      // without a "Date" copy sorts only by "Name".
      foreach( Column column in template.m_sortedColumns )
      {
        Column copy = m_columns[ column.FieldName ];

        if( copy != null )
          m_sortedColumns.Add( copy, column.SortDirection );
      }

      // The data row template is a new instance of the template's, so rows made in this grid come
      // from their own template.
      this.SetDataRowTemplateCore( ( DataRow )template.m_dataRowTemplate.CreateInstance() );
      this.CopyEntriesFrom( template, true );

      // Width and order changes of the copied columns reach SynchronizedColumn_Changed. The
      // handler acts only for grids that have a parent data row and a grid template.
      foreach( Column column in m_columns )
      {
        column.WidthChanged += new EventHandler( this.SynchronizedColumn_Changed );
        column.VisibleIndexChanged += new EventHandler( this.SynchronizedColumn_Changed );
      }
    }

    /// <summary>
    /// Gives the grid (its data rows, header and footer rows, group templates) the styles of a
    /// style sheet.
    /// </summary>
    public void ApplyStyleSheet( StyleSheet styleSheet )
    {
      // Passing null throws instead of reaching ApplyTo.
      if( styleSheet == null )
        throw new ArgumentNullException( "styleSheet" );

      styleSheet.ApplyTo( this );
      // After the style sheet is applied, rows are sorted and grouped again, which also re-applies
      // the data row template styles in display order.
      this.UpdateSortAndGrouping();
    }

    #region Synchronized detail grids

    /// <summary>
    /// With SynchronizeDetailGrids, a column resized or moved in one detail grid is resized or
    /// moved in its template and in every other detail grid made from that template, so that
    /// the detail grids stay alike. Without it, each detail grid keeps its own layout.
    /// </summary>
    private void SynchronizedColumn_Changed( object sender, EventArgs e )
    {
      // s_synchronizing stops the Width and VisibleIndex assignments below from starting another
      // round through this handler on each target. m_initializing leaves out changes made while
      // the InitializingDetailGrid handler runs. Root grids and templates have no parent row or
      // template and so are left out too.
      if( DetailGrid.s_synchronizing || m_initializing || ( m_parentDataRow == null ) || ( m_gridTemplate == null ) )
        return;

      if( !this.SynchronizeDetailGrids )
        return;

      Column source = ( Column )sender;

      // This is set before any target is changed. The finally block clears it even on the early
      // return when there is no parent grid.
      DetailGrid.s_synchronizing = true;

      try
      {
        // The template's same-named column gets the layout first, so detail grids made later from
        // the template start with it.
        DetailGrid.CopyColumnLayout( source, m_gridTemplate.m_columns[ source.FieldName ] );

        DetailGrid parentGrid = m_parentDataRow.ParentGrid;

        if( parentGrid == null )
          return;

        // Only rows whose detail grids already exist are visited. Others get the template's layout
        // when they are first made.
        foreach( DataRow row in parentGrid.DataRows )
        {
          if( !row.HasDetailGridsCreated )
            continue;

          foreach( DetailGrid sibling in row.DetailGrids )
          {
            // A sibling counts only when it follows the same m_gridTemplate. Grids from other
            // templates under the same row keep their layout.
            if( ( sibling != this ) && ( sibling.m_gridTemplate == m_gridTemplate ) )
              DetailGrid.CopyColumnLayout( source, sibling.m_columns[ source.FieldName ] );
          }
        }
      }
      finally
      {
        DetailGrid.s_synchronizing = false;
      }
    }

    private static void CopyColumnLayout( Column source, Column target )
    {
      // No column with the source's FieldName exists in the target grid, so there is nothing to
      // copy.
      if( target == null )
        return;

      // Each property is assigned only when it differs, so equal values raise no change event.
      if( target.Width != source.Width )
        target.Width = source.Width;

      if( target.VisibleIndex != source.VisibleIndex )
        target.VisibleIndex = source.VisibleIndex;
    }

    /// <summary>
    /// The flag is per thread. Synchronization running on one thread does not block it on another.
    /// </summary>
    [ThreadStatic]
    private static bool s_synchronizing;
    /// <summary>
    /// This is true only while CreateDetailGrids raises InitializingDetailGrid for this grid.
    /// </summary>
    private bool m_initializing; // = false

    #endregion

    /// <summary>
    /// Every list is created empty and owned by this grid. The pane, margin and splitter are told
    /// this grid is their parent group or grid.
    /// </summary>
    private void InitializeCore( RowSelectorPane rowSelectorPane, GroupMargin sideMargin, FixedColumnSplitter fixedColumnSplitter )
    {
      m_columns = new ColumnList( this );
      m_dataRows = new DataRowList( this );
      m_dataRowTemplateList = new StructuredRowList( StructuredListType.Template, this );
      m_dataRowTemplateStyles = new VisualGridElementStyleList();
      m_sortedColumns = new SortedColumnList( this );
      m_groupTemplates = new GroupList( this );
      m_detailGridTemplates = new DetailGridList( this );
      m_dataManager = new GridDataManager( this );

      m_rowSelectorPane = rowSelectorPane;
      m_rowSelectorPane.SetParentGroup( this );
      m_sideMargin = sideMargin;
      m_sideMargin.SetParentGroup( this );
      m_fixedColumnSplitter = fixedColumnSplitter;
      m_fixedColumnSplitter.SetParentGrid( this );
    }

    /// <summary>
    /// A detail grid made from this template; synchronizationRoot is the template the grids
    /// made from it stay synchronized with (SynchronizeDetailGrids).
    /// </summary>
    protected internal virtual DetailGrid CreateInstance( DetailGrid synchronizationRoot )
    {
      // The grid is made through the (template, synchronizationRoot) constructor, so the root,
      // when given, replaces the template as the grid followed.
      return new DetailGrid( this, synchronizationRoot );
    }

    protected DetailGrid( DetailGrid template, DetailGrid synchronizationRoot )
      : this( template )
    {
      // With null, m_gridTemplate stays the template the grid was copied from.
      if( synchronizationRoot != null )
        m_gridTemplate = synchronizationRoot;
    }

    #region Structure

    [Category( "Data" )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public ColumnList Columns
    {
      get { return m_columns; }
    }

    [Browsable( false )]
    public DataRowList DataRows
    {
      get { return m_dataRows; }
    }

    internal ReadOnlyDataRowList GetDataRowsCore()
    {
      // Each call builds a new read-only list around the data rows' items. DataRow.Index relies on
      // it to find a row's position.
      return new ReadOnlyDataRowList( this, m_dataRows.Items );
    }

    [Category( "Appearance" )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public DataRow DataRowTemplate
    {
      get { return m_dataRowTemplate; }
      set
      {
        // A grid always has a data row template. CreateDataRow and GetAllCellRows use it without
        // checking for null.
        if( value == null )
          throw new ArgumentNullException( "value" );

        this.SetDataRowTemplateCore( value );
      }
    }

    private void SetDataRowTemplateCore( DataRow row )
    {
      // The old template leaves the template list, so that list holds only the current template.
      if( m_dataRowTemplate != null )
        m_dataRowTemplateList.Remove( m_dataRowTemplate );

      m_dataRowTemplate = row;
      m_dataRowTemplateList.Add( row );
    }

    [Category( "Appearance" )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public VisualGridElementStyleList DataRowTemplateStyles
    {
      get { return m_dataRowTemplateStyles; }
    }

    [Browsable( false )]
    public SortedColumnList SortedColumns
    {
      get { return m_sortedColumns; }
    }

    [Category( "Data" )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public GroupList GroupTemplates
    {
      get { return m_groupTemplates; }
    }

    internal ArrayList GroupLevels
    {
      get { return m_groupLevels; }
    }

    [Category( "Data" )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public DetailGridList DetailGridTemplates
    {
      get { return m_detailGridTemplates; }
    }

    internal bool HaveDetailGrids
    {
      get { return m_detailGridTemplates.Count > 0; }
    }

    [Browsable( false )]
    public RowSelectorPane RowSelectorPane
    {
      get { return m_rowSelectorPane; }
    }

    [Browsable( false )]
    public FixedColumnSplitter FixedColumnSplitter
    {
      get { return m_fixedColumnSplitter; }
    }

    public override GroupMargin SideMargin
    {
      get { return m_sideMargin; }
    }

    internal GridDataManager DataManager
    {
      get { return m_dataManager; }
    }

    /// <summary>
    /// The data row the detail grid belongs to; null for the root grid and for templates.
    /// </summary>
    [Browsable( false )]
    public DataRow ParentDataRow
    {
      get { return m_parentDataRow; }
    }

    public override DetailGrid ParentGrid
    {
      get
      {
        // A detail grid under a row reports the grid of that row. A template reports the grid set
        // by SetTemplateParent, and the root grid reports null.
        if( m_parentDataRow != null )
          return m_parentDataRow.ParentGrid;

        return m_templateParent;
      }
    }

    public override GroupBase ParentGroup
    {
      // A detail grid sits in the group that shows its parent row. Without a parent row it has no
      // parent group.
      get { return ( m_parentDataRow == null ) ? null : m_parentDataRow.ParentGroup; }
    }

    public override IStructuredList ContainingList
    {
      get { return m_containingList; }
    }

    /// <summary>
    /// The index of the detail grid among the detail grids of its data row.
    /// </summary>
    [Browsable( false )]
    public int Index
    {
      // The result is -1 for a grid that is in no row's detail grid list, such as the root grid or
      // a template.
      get { return ( m_containingList == null ) ? -1 : m_containingList.IndexOf( this ); }
    }

    internal void SetTemplateParent( DetailGrid grid )
    {
      m_templateParent = grid;
    }

    internal DetailGrid GridTemplate
    {
      get { return m_gridTemplate; }
    }

    public override void BringIntoView()
    {
      // When there are no header rows, nothing is scrolled.
      if( this.HeaderRows.Count > 0 )
        this.HeaderRows[ 0 ].BringIntoView();
    }

    internal override bool GetPaintableAssumingParentIsPaintable()
    {
      // The root grid is always paintable. A detail grid is paintable only when its parent row is
      // paintable and that row's group is expanded.
      if( this is MasterGrid )
        return true;

      return ( m_parentDataRow != null ) && m_parentDataRow.Paintable && ( !m_parentDataRow.ParentGroup.Collapsed );
    }

    internal override bool GetPaintable()
    {
      return this.GetPaintableAssumingParentIsPaintable();
    }

    /// <summary>
    /// True when the grid and the other grid share the same root grid (null: when it is a root).
    /// </summary>
    internal bool IsSynchronizedRoot( DetailGrid grid )
    {
      // Passing null asks whether this grid is itself a root, meaning it has no parent grid.
      if( grid == null )
        return ( this.ParentGrid == null );

      return this.SynchronizedRootGrid == grid.SynchronizedRootGrid;
    }

    /// <summary>
    /// The grid whose template this grid follows: its root template (itself for a root grid).
    /// </summary>
    internal DetailGrid SynchronizedRootGrid
    {
      get
      {
        DetailGrid grid = this;

        // The walk follows the template links to the first grid that has no template. For example,
        // detail grid D made from template T gives T, and T with no template gives itself.
        while( grid.m_gridTemplate != null )
          grid = grid.m_gridTemplate;

        return grid;
      }
    }

    /// <summary>
    /// A collapsed detail grid shows nothing under its data row.
    /// </summary>
    internal override void CollectDisplayRows( ArrayList rows, bool paintableOnly )
    {
      // A collapsed detail grid adds no rows at all, not even its margins. The root grid has no
      // parent row and is never left out this way.
      if( ( m_parentDataRow != null ) && this.Collapsed )
        return;

      // A detail grid under its master row has its margins above and below it.
      bool margins = ( m_parentDataRow != null );

      // A margin of 0 pixels adds no row, so by default only the grid's own rows are listed.
      if( margins && ( this.TopMargin.Height > 0 ) )
        rows.Add( this.TopMargin );

      base.CollectDisplayRows( rows, paintableOnly );

      if( margins && ( this.BottomMargin.Height > 0 ) )
        rows.Add( this.BottomMargin );
    }

    /// <summary>
    /// The room above the detail grid, under its master row (0 pixels high by default).
    /// </summary>
    [Category( "Layout" )]
    public Row TopMargin
    {
      get
      {
        this.EnsureMarginRows();
        return m_topMargin;
      }
    }

    /// <summary>
    /// The room below the detail grid (0 pixels high by default).
    /// </summary>
    [Category( "Layout" )]
    public Row BottomMargin
    {
      get
      {
        this.EnsureMarginRows();
        return m_bottomMargin;
      }
    }

    private void EnsureMarginRows()
    {
      // The margin rows are made once, on first use of TopMargin or BottomMargin.
      if( m_marginRows != null )
        return;

      m_marginRows = new RowList( this, StructuredListType.Header );
      DetailGrid template = m_gridTemplate;

      // A detail grid copies its template's margins. Reading template.TopMargin makes the
      // template's margins first if needed, so heights set on the template carry over.
      m_topMargin = ( template != null ) ? template.TopMargin.CreateInstance() : new DetailGridMarginRow( RowLocation.TopMargin );
      m_bottomMargin = ( template != null ) ? template.BottomMargin.CreateInstance() : new DetailGridMarginRow( RowLocation.BottomMargin );
      // Both margins go into a header-type row list that this grid owns.
      m_marginRows.Add( m_topMargin );
      m_marginRows.Add( m_bottomMargin );
    }

    private RowList m_marginRows; // = null
    private Row m_topMargin; // = null
    private Row m_bottomMargin; // = null

    internal override bool GetParentVisible()
    {
      return true;
    }

    #endregion

    internal override GridElementAccessibleObject CreateAccessibilityInstance()
    {
      return new DetailGridAccessibleObject( this );
    }

    #region Columns

    internal int GetDataIndex( string fieldName )
    {
      return m_dataManager.GetFieldIndex( fieldName );
    }

    internal void OnColumnAdded( Column column )
    {
      // Data rows and every other cell row get a cell for the new column. The layout is then
      // redone, and only the root grid tells the GridControl.
      foreach( DataRow row in m_dataRows )
        row.OnColumnAdded( column );

      foreach( Row row in this.GetAllCellRows() )
      {
        CellRow cellRow = row as CellRow;

        if( cellRow != null )
          cellRow.OnColumnAdded( column );
      }

      this.UpdateRectangles();

      GridControl gridControl = this.GridControl;

      if( ( gridControl != null ) && ( this is MasterGrid ) )
        gridControl.OnColumnAddedCore( column );
    }

    internal void OnColumnRemoved( Column column, int index )
    {
      foreach( DataRow row in m_dataRows )
        row.OnColumnRemoved( column, index );

      foreach( Row row in this.GetAllCellRows() )
      {
        CellRow cellRow = row as CellRow;

        if( cellRow != null )
          cellRow.OnColumnRemoved( column, index );
      }

      // A removed column also leaves the sorted columns. Otherwise DataRowComparer would still
      // compare by it.
      m_sortedColumns.Remove( column );
      this.UpdateRectangles();

      GridControl gridControl = this.GridControl;

      if( ( gridControl != null ) && ( this is MasterGrid ) )
        gridControl.OnColumnRemovedCore( column );
    }

    /// <summary>
    /// The rows other than data rows that have cells: header/footer rows of the grid and of its
    /// groups, fixed rows of the root grid, the data row template.
    /// </summary>
    internal virtual ArrayList GetAllCellRows()
    {
      ArrayList rows = new ArrayList();
      // The header and footer rows of the grid, the data row template, the group templates' rows
      // and the rows of every live group are all gathered, so column changes reach each one.
      rows.AddRange( this.HeaderRows.Items );
      rows.AddRange( this.FooterRows.Items );
      rows.Add( m_dataRowTemplate );

      foreach( Group group in m_groupTemplates )
      {
        rows.AddRange( group.HeaderRows.Items );
        rows.AddRange( group.FooterRows.Items );
      }

      ArrayList groups = new ArrayList();
      // Groups nested at any depth are gathered, parent before children.
      this.CollectGroups( this, groups );

      foreach( Group group in groups )
      {
        rows.AddRange( group.HeaderRows.Items );
        rows.AddRange( group.FooterRows.Items );
      }

      return rows;
    }

    private void CollectGroups( GroupBase parent, ArrayList groups )
    {
      // The walk goes depth first, so each group is followed by all of its subgroups.
      foreach( Group group in parent.GroupsCore )
      {
        groups.Add( group );
        this.CollectGroups( group, groups );
      }
    }

    internal void OnColumnLayoutChanged()
    {
      this.UpdateRectangles();
    }

    /// <summary>
    /// The width that fits the content of a column: the widest of its cells in the rows shown.
    /// </summary>
    internal int GetColumnFittedWidth( int columnIndex, AutoWidthMode mode, Graphics graphics, bool printing )
    {
      int width = 0;
      // Data rows are added to the other cell rows, so the fitted width covers headers, footers
      // and data.
      ArrayList rows = new ArrayList( this.GetAllCellRows() );
      rows.AddRange( m_dataRows.Items );

      foreach( Row row in rows )
      {
        CellRow cellRow = row as CellRow;

        // The template row and rows without a cell at columnIndex are skipped. When no row
        // qualifies, the width is 0.
        if( ( cellRow == null ) || ( row == m_dataRowTemplate ) || ( columnIndex >= cellRow.Cells.Count ) )
          continue;

        width = Math.Max( width, cellRow.Cells[ columnIndex ].GetFittedDisplayWidth( mode, graphics, printing ) );
      }

      return width;
    }

    #endregion

    #region Data rows

    /// <summary>
    /// A new row from the template, being edited: it joins the grid when its edit ends.
    /// </summary>
    internal DataRow AddNewDataRow()
    {
      // A bound source has to allow new items. An unbound grid always can add rows.
      if( m_dataManager.Bound && !m_dataManager.AllowNew )
        throw new InvalidOperationException( "The data source does not allow new items." );

      DataRow row = this.CreateDataRow();
      // The row is marked new before BeginEdit, so ParentGrid resolves to this grid while the row
      // is not yet in m_dataRows. DataRow.CommitEdit later calls CommitNewDataRow.
      row.SetNewRowParentGrid( this );
      row.BeginEdit();

      GridControl gridControl = this.GridControl;

      // InitializingNewDataRow handlers see the row while it is being edited and before it joins
      // the grid.
      if( gridControl != null )
        gridControl.OnInitializingNewDataRowCore( row );

      return row;
    }

    private DataRow CreateDataRow()
    {
      return ( DataRow )m_dataRowTemplate.CreateInstance();
    }

    /// <summary>
    /// The new row's edit ended: it is added to the source (when bound) and to the grid.
    /// </summary>
    internal void CommitNewDataRow( DataRow row )
    {
      if( m_dataManager.Bound )
      {
        // The index the data manager returns for the new item is also the row's position in
        // m_dataRows. An index past the end appends the row.
        int index = m_dataManager.AddItem( row );
        this.InsertDataRowCore( row, index );

        // Each cell's ResetValueToBound is called only after the row has been inserted.
        foreach( Cell cell in row.Cells )
          cell.ResetValueToBound();
      }
      else
      {
        // An unbound new row is always appended at the end.
        this.InsertDataRowCore( row, -1 );
      }

      // Sorting and grouping run again, so the new row moves to its sorted place and group.
      this.OnDataRowsChangedCore();
    }

    internal void OnNewDataRowCancelled( DataRow row )
    {
    }

    internal void CommitDataRowValues( DataRow row )
    {
      // Only a bound row with a valid DataIndex is written to the source. An unbound row keeps its
      // values in its cells.
      if( m_dataManager.Bound && ( row.DataIndex >= 0 ) )
        m_dataManager.WriteRow( row );

      // A null cell means the whole row may have changed, so OnDataRowValueChanged sorts and
      // groups again.
      this.OnDataRowValueChanged( row, null );
    }

    internal void CommitCellValue( DataRow row, Cell cell )
    {
      if( m_dataManager.Bound && ( row.DataIndex >= 0 ) )
        m_dataManager.WriteCell( row, cell );
    }

    /// <summary>
    /// A value of a data row changed: sorting, grouping and statistics follow.
    /// </summary>
    internal void OnDataRowValueChanged( DataRow row, Cell cell )
    {
      // During BeginInit/EndInit, value changes are ignored here and do not set
      // m_dataRowsChangedInInit.
      if( m_inBatchInit > 0 )
        return;

      // A change can move a row when the cell is null, or its column is sorted, or its field is
      // grouped by, so those cases rebuild everything. Any other change only resets the statistic
      // functions.
      if( ( cell == null ) || m_sortedColumns.Contains( cell.ParentColumn ) || this.IsGroupedBy( cell.FieldName ) )
        this.UpdateSortAndGrouping();
      else
        this.ResetStatFunctionsFromThisGroupOn();
    }

    private bool IsGroupedBy( string fieldName )
    {
      foreach( Group group in m_groupTemplates )
      {
        // Field names are compared with exact, case-sensitive string equality.
        if( group.GroupBy == fieldName )
          return true;
      }

      return false;
    }

    /// <summary>
    /// A row is appended for a source item whose position is dataIndex.
    /// </summary>
    internal void AddBoundDataRow( int dataIndex )
    {
      DataRow row = this.CreateDataRow();
      row.DataIndex = dataIndex;
      this.InsertDataRowCore( row, -1 );

      // Virtualization disabled: the row's cells are made with it (and kept), not on first use.
      if( this.UIVirtualizationMode == UIVirtualizationMode.Disabled )
      {
        CellList cells = row.Cells;

        for( int i = 0; i < cells.Count; i++ )
        {
          Cell cell = cells[ i ];
        }
      }
    }

    private void InsertDataRowCore( DataRow row, int index )
    {
      // AddingDataRow tells of each data row about to join the grid (its cells made).
      GridControl gridControl = this.GridControl;

      if( gridControl != null )
        gridControl.OnAddingDataRowCore( row );

      // A negative index or one past the end appends. For example, with 3 rows, index 3 or -1 adds
      // a fourth row at the end, and index 1 inserts before the second row.
      if( ( index < 0 ) || ( index > m_dataRows.Count ) )
        m_dataRows.Items.Add( row );
      else
        m_dataRows.Items.Insert( index, row );

      // The row is told its list, so DataRow and its base can tell it belongs to this grid.
      row.SetContainingList( m_dataRows );
    }

    internal void RemoveDataRow( DataRow row )
    {
      // A row from another grid, or one already removed, is rejected before anything changes.
      if( !m_dataRows.Contains( row ) )
        throw new ArgumentException( "The data row does not belong to the grid.", "row" );

      MasterGrid rootGrid = this.GetRootGrid();
      // The next current row is chosen while the row is still in the sorted list, because its
      // position is needed.
      DataRow nextCurrentRow = this.GetNextCurrentRow( rootGrid, row );

      // The root grid hears of the removal before the row leaves the list.
      if( rootGrid != null )
        rootGrid.OnRowRemoving( row );

      // The source item is removed first, then the row. Later rows' DataIndex values go down by
      // one, so for example removing item 2 of 5 turns indexes 3 and 4 into 2 and 3.
      if( m_dataManager.Bound && ( row.DataIndex >= 0 ) )
      {
        int dataIndex = row.DataIndex;
        m_dataManager.RemoveItem( dataIndex );
        this.RemoveDataRowCore( row );
        this.ShiftDataIndexes( dataIndex, -1 );
      }
      else
      {
        this.RemoveDataRowCore( row );
      }

      this.OnDataRowsChangedCore();
      // This runs after re-sorting, so the chosen row has to still be in the grid.
      this.MoveCurrentRowTo( rootGrid, nextCurrentRow );
    }

    /// <summary>
    /// When the current row goes away, the row shown after it (or else before it) becomes current.
    /// </summary>
    private DataRow GetNextCurrentRow( MasterGrid rootGrid, DataRow row )
    {
      // A next row is chosen only when the removed row is the root grid's current row.
      if( ( rootGrid == null ) || ( rootGrid.CurrentRow != row ) )
        return null;

      ReadOnlyDataRowList rows = this.GetSortedDataRows( true );
      int index = rows.IndexOf( row );

      if( index < 0 )
        return null;

      // For sorted rows [A, B, C], removing B gives C and removing C gives B. Removing the only
      // row gives null.
      if( index + 1 < rows.Count )
        return rows[ index + 1 ];

      return ( index > 0 ) ? rows[ index - 1 ] : null;
    }

    private void MoveCurrentRowTo( MasterGrid rootGrid, DataRow row )
    {
      // The row becomes current only when the root grid has no current row by then. rootGrid is
      // not null here, because GetNextCurrentRow returns a row only when it has a root grid.
      if( ( row != null ) && ( m_dataRows.Contains( row ) ) && row.CanBeCurrent && ( rootGrid.CurrentRow == null ) )
        rootGrid.CurrentRow = row;
    }

    private void RemoveDataRowCore( DataRow row )
    {
      // Clearing the list and the group leaves the detached row with no containing list and a base
      // ParentGroup.
      m_dataRows.Items.Remove( row );
      row.SetContainingList( null );
      row.SetParentGroup( null );
    }

    internal void ClearDataRows()
    {
      // A bound grid's rows follow its source, so only an unbound grid can be cleared.
      if( m_dataManager.Bound )
        throw new InvalidOperationException( "The data rows of a bound grid cannot be cleared; unbind it first." );

      this.ClearDataRowsCore();
      this.OnDataRowsChangedCore();
    }

    internal void ClearDataRowsCore()
    {
      MasterGrid rootGrid = this.GetRootGrid();

      // The loop runs over a copy of the rows, so each row can be detached while the list itself
      // is cleared afterwards.
      foreach( DataRow row in m_dataRows.Items.ToArray() )
      {
        if( rootGrid != null )
          rootGrid.OnRowRemoving( row );

        row.SetContainingList( null );
        row.SetParentGroup( null );
      }

      m_dataRows.Items.Clear();
    }

    /// <summary>
    /// Every row whose DataIndex is fromIndex or more is moved by delta. Rows without an index (-1)
    /// never match a fromIndex of 0 or more.
    /// </summary>
    private void ShiftDataIndexes( int fromIndex, int delta )
    {
      foreach( DataRow row in m_dataRows )
      {
        if( row.DataIndex >= fromIndex )
          row.DataIndex += delta;
      }
    }

    internal void OnSourceItemInserted( int index )
    {
      // Existing indexes are shifted before the new row takes the free one. For example, inserting
      // at 1 over indexes 0, 1, 2 makes 0, 2, 3, and the new row is 1 at list position 1.
      this.ShiftDataIndexes( index, 1 );

      DataRow row = this.CreateDataRow();
      row.DataIndex = index;
      this.InsertDataRowCore( row, index );
      this.OnDataRowsChangedCore();
    }

    internal void OnSourceItemRemoved( int index )
    {
      DataRow removed = null;

      // Only the first row with that DataIndex is taken.
      foreach( DataRow row in m_dataRows )
      {
        if( row.DataIndex == index )
        {
          removed = row;
          break;
        }
      }

      MasterGrid rootGrid = this.GetRootGrid();
      // The next current row is chosen only when a row for the item exists.
      DataRow nextCurrentRow = ( removed == null ) ? null : this.GetNextCurrentRow( rootGrid, removed );

      if( removed != null )
      {
        if( rootGrid != null )
          rootGrid.OnRowRemoving( removed );

        this.RemoveDataRowCore( removed );
      }

      // Indexes past the removed item go down by one, even when no row had that item.
      this.ShiftDataIndexes( index + 1, -1 );
      this.OnDataRowsChangedCore();
      this.MoveCurrentRowTo( rootGrid, nextCurrentRow );
    }

    internal void OnSourceItemModified( int index )
    {
      foreach( DataRow row in m_dataRows )
      {
        // The first row showing the item is repainted and sorted and grouped again, since any of
        // its values may have changed.
        if( row.DataIndex == index )
        {
          row.Invalidate();
          this.OnDataRowValueChanged( row, null );
          return;
        }
      }
    }

    internal void OnDataRowsReset()
    {
      this.OnDataRowsChangedCore();
    }

    private void OnDataRowsChangedCore()
    {
      // Inside BeginInit/EndInit, the change is only recorded. EndInit replays it once when the
      // last batch ends.
      if( m_inBatchInit > 0 )
      {
        m_dataRowsChangedInInit = true;
        return;
      }

      this.UpdateSortAndGrouping();
      this.OnDataRowsChanged( EventArgs.Empty );
    }

    /// <summary>
    /// Called when the data rows change: the header and footer rows (summaries) follow, then the
    /// grid control's DataRowsChanged.
    /// </summary>
    protected internal virtual void OnDataRowsChanged( EventArgs e )
    {
      // The grid's own header and footer rows are told first, then each top-level group, and last
      // the GridControl, only for the root grid.
      foreach( Row row in this.HeaderRows )
        row.OnSiblingDataRowsChanged( e );

      foreach( Row row in this.FooterRows )
        row.OnSiblingDataRowsChanged( e );

      foreach( Group group in this.GroupsCore )
        group.InvokeOnDataRowsChanged();

      GridControl gridControl = this.GridControl;

      if( ( gridControl != null ) && ( this is MasterGrid ) )
        gridControl.OnDataRowsChangedCore();
    }

    #endregion

    #region Sorting and grouping

    internal void OnSortedColumnsChanged()
    {
      // Inside a batch this sets the same flag as data row changes. The replay in EndInit goes
      // through OnDataRowsChangedCore.
      if( m_inBatchInit > 0 )
      {
        m_dataRowsChangedInInit = true;
        return;
      }

      // The order is re-sort, then SortedColumnsChanged on this grid, then the GridControl for the
      // root grid.
      this.UpdateSortAndGrouping();
      this.RaiseEvent( DetailGrid.SortedColumnsChangedEventKey, EventArgs.Empty );

      GridControl gridControl = this.GridControl;

      if( ( gridControl != null ) && ( this is MasterGrid ) )
        gridControl.OnSortedColumnsChangedCore();
    }

    public void ResortDataRows()
    {
      this.UpdateSortAndGrouping();
    }

    internal void ResortGroups( int level, bool recursive )
    {
      // The whole sort and grouping is rebuilt, whatever the level and recursive values are.
      this.UpdateSortAndGrouping();
    }

    /// <summary>
    /// Sorts the data rows by the sorted columns (stable: equal rows keep their order) and
    /// distributes them in groups by the group templates.
    /// </summary>
    internal void UpdateSortAndGrouping()
    {
      // Sorting works on a copy of the rows, so the order of m_dataRows, which DataIndex and Index
      // rely on, never changes here.
      ArrayList rows = new ArrayList( m_dataRows.Items );
      DataRowComparer comparer = new DataRowComparer( m_sortedColumns );

      if( m_sortedColumns.Count > 0 )
        DetailGrid.StableSort( rows, comparer );

      // Keep the collapsed state of the groups by key.
      Hashtable collapsedGroups = new Hashtable();
      // Collapsed groups are recorded before the groups are cleared, so groups rebuilt with the
      // same key path stay collapsed.
      this.CollectCollapsedGroups( this, string.Empty, collapsedGroups );

      this.GroupsCore.Items.Clear();
      this.SortedDataRowsCore.Items.Clear();

      if( m_groupTemplates.Count == 0 )
      {
        foreach( DataRow row in rows )
        {
          // Without group templates, the grid itself is the parent group of each row and holds
          // them in sorted order.
          row.SetParentGroup( this );
          this.SortedDataRowsCore.Items.Add( row );
        }
      }
      else
      {
        // The rows, already sorted, are split by key level by level. Within a group they keep
        // their sorted order.
        this.BuildGroups( this, rows, 0, string.Empty, collapsedGroups );

        // The new groups' header and footer rows (item counts, summaries) follow their rows.
        foreach( Group group in this.GroupsCore )
          group.InvokeOnDataRowsChanged();
      }

      this.ApplyDataRowTemplateStyles();
      this.UpdateRectangles();
    }

    /// <summary>
    /// The data rows take the data row template styles in turn, in display order (alternating
    /// rows with two styles).
    /// </summary>
    private void ApplyDataRowTemplateStyles()
    {
      // Without template styles, the rows keep whatever styles they have.
      int count = m_dataRowTemplateStyles.Count;

      if( count == 0 )
        return;

      ReadOnlyDataRowList rows = this.GetSortedDataRows( true );

      // Style i % count goes to the i-th shown row. For example, with 2 styles, rows 0 to 4 get
      // styles 0, 1, 0, 1, 0.
      for( int i = 0; i < rows.Count; i++ )
        m_dataRowTemplateStyles[ i % count ].Apply( rows[ i ] );
    }

    private void CollectCollapsedGroups( GroupBase parent, string path, Hashtable collapsed )
    {
      foreach( Group group in parent.GroupsCore )
      {
        // A key path joins the invariant text of each key, as in "/2024/North". A null key turns
        // into empty text, and keys with the same text share an entry.
        string key = path + "/" + Convert.ToString( group.Key, System.Globalization.CultureInfo.InvariantCulture );

        if( group.Collapsed )
          collapsed[ key ] = true;

        this.CollectCollapsedGroups( group, key, collapsed );
      }
    }

    private void BuildGroups( GroupBase parent, ArrayList rows, int level, string path, Hashtable collapsedGroups )
    {
      Group template = m_groupTemplates[ level ];
      ArrayList keys = new ArrayList();
      Hashtable rowsByKey = new Hashtable();
      // A Hashtable cannot take a null key, so rows with a null key are filed under this sentinel
      // while keys keeps the real null.
      object nullKey = new object();

      foreach( DataRow row in rows )
      {
        object key = this.GetGroupKey( row, level, template );
        object hashKey = ( key == null ) ? nullKey : key;

        ArrayList groupRows = ( ArrayList )rowsByKey[ hashKey ];

        if( groupRows == null )
        {
          groupRows = new ArrayList();
          rowsByKey[ hashKey ] = groupRows;
          // Each distinct key is listed once, in the order it first appears. The stable sort below
          // keeps that order for keys that compare equal.
          keys.Add( key );
        }

        groupRows.Add( row );
      }

      // Groups are ordered by key; descending when the grouping column sorts descending.
      Column groupColumn = m_columns[ template.GroupBy ];
      // Groups sort descending only when the column named by GroupBy exists and sorts descending.
      // Otherwise they sort ascending.
      bool descending = ( groupColumn != null ) && ( groupColumn.SortDirection == SortDirection.Descending );
      DetailGrid.StableSort( keys, new KeyComparer( descending ) );

      foreach( object key in keys )
      {
        Group group = template.CreateInstance();
        // The group is made from its level's template and tied to this grid, its parent, its key
        // and its level before it is listed.
        group.Initialize( this, parent, parent.GroupsCore, key, level );
        parent.GroupsCore.Items.Add( group );

        string groupPath = path + "/" + Convert.ToString( key, System.Globalization.CultureInfo.InvariantCulture );

        if( collapsedGroups.Contains( groupPath ) )
          group.Collapsed = true;

        ArrayList groupRows = ( ArrayList )rowsByKey[ ( key == null ) ? nullKey : key ];

        // Groups below the last level hold subgroups. Only groups at the last level hold the data
        // rows themselves.
        if( level + 1 < m_groupTemplates.Count )
        {
          this.BuildGroups( group, groupRows, level + 1, groupPath, collapsedGroups );
        }
        else
        {
          foreach( DataRow row in groupRows )
          {
            row.SetParentGroup( group );
            group.SortedDataRowsCore.Items.Add( row );
          }
        }

        GridControl gridControl = this.GridControl;

        // GroupAdded gets the group's first row, in sorted order, which is not null for a group
        // built from rows.
        if( gridControl != null )
          gridControl.OnGroupAddedCore( group, ( groupRows.Count > 0 ) ? ( DataRow )groupRows[ 0 ] : null );
      }
    }

    /// <summary>
    /// The key of a data row for a level: the value of the GroupBy cell, unless a QueryGroupKeys
    /// handler gives other keys.
    /// </summary>
    private object GetGroupKey( DataRow row, int level, Group template )
    {
      GridControl gridControl = this.GridControl;

      if( gridControl != null )
      {
        // QueryGroupKeys is asked for each row at each level. Its list is used only when it has an
        // entry for this level.
        ArrayList keys = gridControl.OnQueryGroupKeysCore( row, m_groupTemplates );

        if( ( keys != null ) && ( level < keys.Count ) )
          return keys[ level ];
      }

      // The GroupBy cell supplies the key. A missing cell gives null.
      Cell cell = row.Cells[ template.GroupBy ];
      object value = ( cell == null ) ? null : cell.Value;

      // DBNull is turned into null, so rows holding DBNull and rows holding null fall into one
      // group.
      return ( value == DBNull.Value ) ? null : value;
    }

    internal static void StableSort( ArrayList list, IComparer comparer )
    {
      // Insertion by binary search keeps equal items in their order.
      object[] items = list.ToArray();
      list.Clear();

      foreach( object item in items )
      {
        int low = 0;
        // Binary search over the sorted part finds the point after the last item that compares
        // less than or equal to the new one.
        int high = list.Count;

        while( low < high )
        {
          int middle = ( low + high ) / 2;

          // Using <= 0 moves past equal items. For example, inserting c(1) into [a(1), b(2)]
          // places it after a, giving [a, c, b].
          if( comparer.Compare( list[ middle ], item ) <= 0 )
            low = middle + 1;
          else
            high = middle;
        }

        list.Insert( low, item );
      }
    }

    private class DataRowComparer : IComparer
    {
      public DataRowComparer( SortedColumnList sortedColumns )
      {
        // The sorted columns are captured when the comparer is made. Later changes to the list do
        // not affect one sort run.
        m_columns = new Column[ sortedColumns.Count ];

        for( int i = 0; i < m_columns.Length; i++ )
          m_columns[ i ] = sortedColumns[ i ];
      }

      public int Compare( object x, object y )
      {
        DataRow xRow = ( DataRow )x;
        DataRow yRow = ( DataRow )y;

        foreach( Column column in m_columns )
        {
          int index = column.Index;
          // Cells are found by the column's Index, and values are compared through the column's
          // CompareData.
          int result = column.CompareData( xRow.Cells[ index ].Value, yRow.Cells[ index ].Value );

          // The first column that tells the rows apart decides. A descending column flips the
          // sign, so 1 becomes -1.
          if( result != 0 )
            return ( column.SortDirection == SortDirection.Descending ) ? -result : result;
        }

        // Rows equal on every sorted column compare as equal, so StableSort keeps them in their
        // earlier order.
        return 0;
      }

      private Column[] m_columns;
    }

    private class KeyComparer : IComparer
    {
      public KeyComparer( bool descending )
      {
        m_descending = descending;
      }

      public int Compare( object x, object y )
      {
        // Keys are compared through Column.CompareData, and the result is negated for descending
        // groups.
        int result = Column.CompareData( null, x, y );
        return m_descending ? -result : result;
      }

      private bool m_descending;
    }

    #endregion

    #region Detail grids

    /// <summary>
    /// Makes the detail grids of a data row from the detail grid templates: each is bound to the
    /// items the row's item relates to (the last part of the template's data member names the
    /// relation), or copies the template's rows when unbound.
    /// </summary>
    internal void CreateDetailGrids( DataRow row, ReadOnlyDetailGridList detailGrids )
    {
      foreach( DetailGrid template in m_detailGridTemplates )
      {
        // Passing the template as its own synchronization root makes it the grid each new detail
        // grid follows.
        DetailGrid detailGrid = template.CreateInstance( template );
        detailGrid.m_parentDataRow = row;
        detailGrid.m_containingList = detailGrids;
        // Every detail grid starts collapsed, so a data row shows no detail grid until it is
        // expanded.
        detailGrid.Collapsed = true;
        detailGrids.Items.Add( detailGrid );

        GridControl gridControl = this.GridControl;

        if( gridControl != null )
        {
          // While InitializingDetailGrid handlers run, column changes they make stay in this
          // detail grid and are not copied to its siblings.
          detailGrid.m_initializing = true;

          try
          {
            gridControl.OnInitializingDetailGridCore( detailGrid );
          }
          finally
          {
            detailGrid.m_initializing = false;
          }
        }

        // Binding comes after the handlers run, so the handlers see the grid before it has data.
        detailGrid.BindToParentRow();
      }
    }

    private void BindToParentRow()
    {
      if( ( m_gridTemplate == null ) || ( m_parentDataRow == null ) )
        return;

      string member = m_gridTemplate.DataManager.DataMember;
      DetailGrid parentGrid = m_parentDataRow.ParentGrid;

      // A detail grid is bound only when its template has a data member and its parent row's grid
      // is bound. Otherwise it keeps the rows copied from the template.
      if( string.IsNullOrEmpty( member ) || ( parentGrid == null ) || ( !parentGrid.DataManager.Bound ) )
        return;

      object item = parentGrid.DataManager.GetItem( m_parentDataRow.DataIndex );

      if( item == null )
        return;

      // The text after the last '.' names the relation, so "Orders.OrderDetails" gives
      // "OrderDetails". A member without a dot is used whole, because LastIndexOf returns -1.
      string relation = member.Substring( member.LastIndexOf( '.' ) + 1 );
      PropertyDescriptor property = TypeDescriptor.GetProperties( item )[ relation ];

      if( property == null )
        return;

      object childList = property.GetValue( item );

      // The grid binds only to a related value that is an IList or IListSource. It binds with an
      // empty member, and any other value leaves the grid unbound.
      if( childList is IList || childList is IListSource )
        m_dataManager.SetDataBinding( childList, string.Empty );
    }

    /// <summary>
    /// Makes the detail grids of every data row again from the templates.
    /// </summary>
    public void UpdateDetailGrids()
    {
      // Each row's detail grids are dropped here. DataRow.GetDetailGridsCore makes new ones from
      // the templates the next time they are asked for.
      foreach( DataRow row in m_dataRows )
        row.ResetDetailGrids();

      this.UpdateRectangles();
    }

    #endregion

    #region Binding

    [Category( "Data" )]
    [Description( "The data source of the grid." )]
    [AttributeProvider( typeof( IListSource ) )]
    public object DataSource
    {
      get { return m_dataManager.DataSource; }
      // Setting the source keeps the current DataMember, and setting the member keeps the current
      // DataSource. Both go through SetDataBinding.
      set { this.SetDataBinding( value, m_dataManager.DataMember ); }
    }

    [Category( "Data" )]
    [Description( "The list of the data source the grid shows." )]
    public string DataMember
    {
      get { return m_dataManager.DataMember; }
      set { this.SetDataBinding( m_dataManager.DataSource, value ); }
    }

    /// <summary>
    /// Binds the grid to a list, a list source (DataTable), or a list of a data set (DataSet and
    /// table name, or "Table.Relation" for a detail grid template).
    /// </summary>
    public virtual void SetDataBinding( object dataSource, string dataMember )
    {
      // Auto-created columns from the previous binding are removed before the data manager binds
      // the new source.
      this.RemoveUnlinkedAutoColumns();
      m_dataManager.SetDataBinding( dataSource, dataMember );
      this.UpdateRectangles();
    }

    /// <summary>
    /// Columns made for the fields of the previous data source go when the grid binds again.
    /// </summary>
    private void RemoveUnlinkedAutoColumns()
    {
      if( !this.AutoCreateColumns )
        return;

      // The loop walks backwards, so removing a column does not skip the one after it.
      for( int i = m_columns.Count - 1; i >= 0; i-- )
      {
        DataBoundColumn column = m_columns[ i ] as DataBoundColumn;

        if( ( column != null ) && column.AutoCreated )
          m_columns.Remove( column );
      }
    }

    #endregion

    #region Styles

    [Category( "Appearance" )]
    public StatelessVisualGridElementStyle SelectionVisualStyle
    {
      get { return this.GetSelectionVisualStyleCore(); }
      // Setting null is allowed. The next get then makes a new default style, and the same holds
      // for the two styles below.
      set { m_selectionVisualStyle = value; this.Invalidate(); }
    }

    internal StatelessVisualGridElementStyle GetSelectionVisualStyleCore()
    {
      if( m_selectionVisualStyle == null )
        m_selectionVisualStyle = new StatelessVisualGridElementStyle();

      return m_selectionVisualStyle;
    }

    [Category( "Appearance" )]
    public StatelessVisualGridElementStyle InactiveSelectionVisualStyle
    {
      get { return this.GetInactiveSelectionVisualStyleCore(); }
      set { m_inactiveSelectionVisualStyle = value; this.Invalidate(); }
    }

    internal StatelessVisualGridElementStyle GetInactiveSelectionVisualStyleCore()
    {
      if( m_inactiveSelectionVisualStyle == null )
        m_inactiveSelectionVisualStyle = new StatelessVisualGridElementStyle();

      return m_inactiveSelectionVisualStyle;
    }

    [Category( "Appearance" )]
    public StatelessVisualGridElementStyle ErrorVisualStyle
    {
      get { return this.GetErrorVisualStyleCore(); }
      set { m_errorVisualStyle = value; this.Invalidate(); }
    }

    internal StatelessVisualGridElementStyle GetErrorVisualStyleCore()
    {
      if( m_errorVisualStyle == null )
        m_errorVisualStyle = new StatelessVisualGridElementStyle();

      return m_errorVisualStyle;
    }

    #endregion

    #region Layout

    /// <summary>
    /// The layout changed: the grid control lays out and repaints.
    /// </summary>
    internal void UpdateRectangles()
    {
      GridControl gridControl = this.GridControl;

      // The method only asks the paint manager to repaint. It does nothing while the grid has no
      // control or paint manager.
      if( ( gridControl != null ) && ( gridControl.PaintManager != null ) )
        gridControl.PaintManager.Invalidate();
    }

    #endregion

    #region ISupportInitialize

    public virtual void BeginInit()
    {
      // BeginInit calls nest. For example, two BeginInit calls need two EndInit calls before
      // deferred work runs.
      m_inBatchInit++;
    }

    public virtual void EndInit()
    {
      // An EndInit without a matching BeginInit is ignored, so the counter never goes below 0.
      if( m_inBatchInit == 0 )
        return;

      m_inBatchInit--;

      // Changes recorded during the batch are replayed once, after the last EndInit, as a single
      // re-sort and notification.
      if( ( m_inBatchInit == 0 ) && m_dataRowsChangedInInit )
      {
        m_dataRowsChangedInInit = false;
        this.OnDataRowsChangedCore();
      }
    }

    [Browsable( false )]
    public bool InBatchInitialization
    {
      get { return m_inBatchInit > 0; }
    }

    #endregion

    private ColumnList m_columns;
    private DataRowList m_dataRows;
    private StructuredRowList m_dataRowTemplateList;
    private DataRow m_dataRowTemplate; // = null
    private VisualGridElementStyleList m_dataRowTemplateStyles;
    private SortedColumnList m_sortedColumns;
    private GroupList m_groupTemplates;
    private ArrayList m_groupLevels = new ArrayList();
    private DetailGridList m_detailGridTemplates;
    private GridDataManager m_dataManager;
    private RowSelectorPane m_rowSelectorPane;
    private GroupMargin m_sideMargin;
    private FixedColumnSplitter m_fixedColumnSplitter;
    /// <summary>
    /// This is set by CreateDetailGrids. It stays null for the root grid and for templates.
    /// </summary>
    private DataRow m_parentDataRow; // = null
    private ReadOnlyDetailGridList m_containingList; // = null
    /// <summary>
    /// This is the grid a template belongs to, and ParentGrid returns it when there is no parent
    /// row.
    /// </summary>
    private DetailGrid m_templateParent; // = null
    private DetailGrid m_gridTemplate; // = null
    private bool m_autoCreatedFromTemplate; // = false
    private StatelessVisualGridElementStyle m_selectionVisualStyle; // = null
    private StatelessVisualGridElementStyle m_inactiveSelectionVisualStyle; // = null
    private StatelessVisualGridElementStyle m_errorVisualStyle; // = null
    /// <summary>
    /// This counts BeginInit calls that have no matching EndInit yet, and is 0 outside a batch.
    /// </summary>
    private int m_inBatchInit; // = 0
    private bool m_dataRowsChangedInInit; // = false
  }
}
