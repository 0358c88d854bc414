using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Grid.Collections;

namespace Xceed.Grid
{
  /// <summary>
  /// A row of data: in a bound grid it stands for one item of the data source (DataIndex), in an
  /// unbound grid its cells hold the values. New rows come from the grid's data row template
  /// (DataRows.AddNew) and join the grid when their edit ends. Under a master grid with detail
  /// grid templates, each data row has its detail grids.
  /// </summary>
  public partial class DataRow : CellRow
  {
    public DataRow()
      : base()
    {
    }

    public DataRow( RowSelector rowSelector )
      : base( rowSelector )
    {
    }

    protected DataRow( DataRow template )
      : base( template )
    {
    }

    protected internal override Row CreateInstance()
    {
      return new DataRow( this );
    }

    protected internal override Type CellType
    {
      get { return typeof( DataCell ); }
    }

    protected internal override Cell CreateCell( Column parentColumn )
    {
      return new DataCell( parentColumn );
    }

    #region Structure

    /// <summary>
    /// The grid the row belongs to, also while it is new and not yet in the grid's lists.
    /// </summary>
    public override DetailGrid ParentGrid
    {
      get
      {
        if( m_newRowParentGrid != null )
          return m_newRowParentGrid;

        return base.ParentGrid;
      }
    }

    /// <summary>
    /// The group that shows the row (the grid itself when it is not grouped).
    /// </summary>
    public override GroupBase ParentGroup
    {
      get
      {
        if( m_parentGroup != null )
          return m_parentGroup;

        return base.ParentGroup;
      }
    }

    internal void SetParentGroup( GroupBase group )
    {
      m_parentGroup = group;
    }

    internal void SetNewRowParentGrid( DetailGrid grid )
    {
      m_newRowParentGrid = grid;
    }

    internal bool IsNew
    {
      get { return m_newRowParentGrid != null; }
    }

    /// <summary>
    /// The index of the row in its grid's data rows.
    /// </summary>
    [Browsable( false )]
    public int Index
    {
      get
      {
        DetailGrid grid = this.ParentGrid;
        return ( grid == null ) ? -1 : grid.GetDataRowsCore().IndexOf( this );
      }
    }

    /// <summary>
    /// The index of the item of the data source the row stands for; -1 when unbound.
    /// </summary>
    internal int DataIndex
    {
      get { return m_dataIndex; }
      set { m_dataIndex = value; }
    }

    #endregion

    #region Edit

    public override void BeginEdit()
    {
      base.BeginEdit();
    }

    protected override void CommitEdit()
    {
      DetailGrid grid = this.ParentGrid;

      if( grid == null )
        return;

      if( m_newRowParentGrid != null )
      {
        // A new row joins its grid (and the data source) when its edit ends.
        grid.CommitNewDataRow( this );
        m_newRowParentGrid = null;
        return;
      }

      grid.CommitDataRowValues( this );
    }

    public override void CancelEdit()
    {
      DetailGrid newRowGrid = m_newRowParentGrid;

      base.CancelEdit();

      if( newRowGrid != null )
      {
        m_newRowParentGrid = null;
        newRowGrid.OnNewDataRowCancelled( this );
      }
    }

    internal override void CommitCellValue( Cell cell )
    {
      if( m_newRowParentGrid != null )
        return;

      DetailGrid grid = this.ParentGrid;

      if( grid != null )
        grid.CommitCellValue( this, cell );
    }

    internal override void OnCellValueChanged( Cell cell )
    {
      base.OnCellValueChanged( cell );

      DetailGrid grid = this.ParentGrid;

      if( ( grid != null ) && ( m_newRowParentGrid == null ) )
        grid.OnDataRowValueChanged( this, cell );
    }

    /// <summary>
    /// Removes the row from its grid (and its item from the data source when bound).
    /// </summary>
    public override void Remove()
    {
      DetailGrid grid = this.ParentGrid;

      if( grid == null )
        throw new InvalidOperationException( "An attempt was made to remove a data row that does not belong to a grid." );

      grid.RemoveDataRow( this );
    }

    #endregion

    #region Detail grids

    [Browsable( false )]
    public ReadOnlyDetailGridList DetailGrids
    {
      get { return this.GetDetailGridsCore(); }
    }

    internal ReadOnlyDetailGridList GetDetailGridsCore()
    {
      if( m_detailGrids == null )
      {
        m_detailGrids = new ReadOnlyDetailGridList( this );
        DetailGrid grid = this.ParentGrid;

        if( grid != null )
          grid.CreateDetailGrids( this, m_detailGrids );
      }

      return m_detailGrids;
    }

    internal void ResetDetailGrids()
    {
      m_detailGrids = null;
    }

    internal bool HasDetailGridsCreated
    {
      get { return m_detailGrids != null; }
    }

    internal bool GetDetailGridsAreCollapsed()
    {
      ReadOnlyDetailGridList detailGrids = this.GetDetailGridsCore();

      foreach( DetailGrid detailGrid in detailGrids )
      {
        if( !detailGrid.Collapsed )
          return false;
      }

      return true;
    }

    public void ExpandDetailGrids()
    {
      foreach( DetailGrid detailGrid in this.GetDetailGridsCore() )
        detailGrid.Collapsed = false;
    }

    public void CollapseDetailGrids()
    {
      foreach( DetailGrid detailGrid in this.GetDetailGridsCore() )
        detailGrid.Collapsed = true;
    }

    [Category( "Appearance" )]
    [Description( "Whether the row shows the button that expands and collapses its detail grids." )]
    public ShowPlusMinus ShowPlusMinus
    {
      get
      {
        object value = this.GetPropertyValue( DataRow.ShowPlusMinusPropertyKey );
        return ( value != GridElementBase.PropertyNotSetObject ) ? ( ShowPlusMinus )value : this.DefaultShowPlusMinus;
      }
      set
      {
        this.SetPropertyValue( DataRow.ShowPlusMinusPropertyKey, value );
        this.Invalidate();
      }
    }

    protected virtual ShowPlusMinus DefaultShowPlusMinus
    {
      get { return ShowPlusMinus.WhenApplicable; }
    }

    /// <summary>
    /// True when the row shows its expand/collapse button (its grid has detail grid templates).
    /// </summary>
    internal bool ShowsPlusMinus
    {
      get
      {
        switch( this.ShowPlusMinus )
        {
          case ShowPlusMinus.True:
            return true;
          case ShowPlusMinus.False:
            return false;
          default:
            return this.GetDetailGridsCore().Count > 0;
        }
      }
    }

    /// <summary>
    /// The element that paints the row's expand/collapse button and toggles its detail grids.
    /// </summary>
    internal DetailGridManager DetailGridManager
    {
      get
      {
        if( m_detailGridManager == null )
          m_detailGridManager = new DetailGridManager( this );

        return m_detailGridManager;
      }
    }

    private static readonly object ShowPlusMinusPropertyKey = new object();
    private DetailGridManager m_detailGridManager; // = null

    public void ToggleDetailGridsExpansion()
    {
      if( this.GetDetailGridsAreCollapsed() )
        this.ExpandDetailGrids();
      else
        this.CollapseDetailGrids();
    }

    #endregion

    private int m_dataIndex = -1;
    private GroupBase m_parentGroup; // = null
    private DetailGrid m_newRowParentGrid; // = null
    private ReadOnlyDetailGridList m_detailGrids; // = null
  }
}
