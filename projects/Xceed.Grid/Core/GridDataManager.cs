using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Xceed.Utils.Data;

namespace Xceed.Grid
{
  /// <summary>
  /// Ties a grid to its data source: binds through DataBindingManager with the grid control's
  /// binding context, makes the columns and data rows from the fields and items, and follows the
  /// changes of the source. New rows, edited values and removals go back to the source through
  /// its currency manager.
  /// </summary>
  internal class GridDataManager : IDisposable
  {
    public GridDataManager( DetailGrid grid )
    {
      if( grid == null )
        throw new ArgumentNullException( "grid" );

      m_grid = grid;
      m_bindingManager.DataChanged += new DataChangedEventHandler( this.BindingManager_DataChanged );
    }

    #region Properties

    public bool Bound
    {
      get { return m_bindingManager.Bound; }
    }

    public object DataSource
    {
      get { return m_dataSource; }
    }

    public string DataMember
    {
      get { return m_dataMember; }
    }

    public int RowCount
    {
      get { return m_bindingManager.RowCount; }
    }

    public bool AllowNew
    {
      get { return m_bindingManager.AllowNew; }
    }

    public bool AllowEdit
    {
      get { return m_bindingManager.AllowEdit; }
    }

    public bool AllowRemove
    {
      get { return m_bindingManager.AllowRemove; }
    }

    /// <summary>
    /// True while the data rows are being built from the source.
    /// </summary>
    public bool InCreateDataRows
    {
      get { return m_inCreateDataRows; }
    }

    internal DataBindingManager.FieldDescriptor[] Fields
    {
      get { return m_bindingManager.Fields; }
    }

    #endregion

    #region Binding

    public void SetDataBinding( object dataSource, string dataMember )
    {
      if( dataMember == null )
        dataMember = string.Empty;

      m_dataSource = dataSource;
      m_dataMember = dataMember;

      if( m_bindingManager.BindingContext == null )
        m_bindingManager.BindingContext = this.GetBindingContext();

      m_bindingManager.SetDataBinding( dataSource, dataMember );

      // Binding to the same list again raises no change: the rows are read anyway.
      this.ReadFields();
      this.ReadDataRows();
    }

    private BindingContext GetBindingContext()
    {
      GridControl gridControl = m_grid.GridControl;

      if( ( gridControl != null ) && ( gridControl.BindingContext != null ) && ( m_grid is MasterGrid ) )
        return gridControl.BindingContext;

      return new BindingContext();
    }

    /// <summary>
    /// Called when the grid control's binding context changes: true when the grid must bind again
    /// (it then holds the new context).
    /// </summary>
    public bool ChangingBindingContext()
    {
      GridControl gridControl = m_grid.GridControl;

      if( ( gridControl == null ) || ( m_dataSource == null ) )
        return false;

      BindingContext context = gridControl.BindingContext;

      if( ( context == null ) || ( context == m_bindingManager.BindingContext ) )
        return false;

      m_bindingManager.BindingContext = context;
      return true;
    }

    /// <summary>
    /// The currency manager of the bound list, for adding and removing items.
    /// </summary>
    private CurrencyManager CurrencyManager
    {
      get
      {
        BindingContext context = m_bindingManager.BindingContext;

        if( ( context == null ) || ( m_dataSource == null ) )
          return null;

        return context[ m_dataSource, m_dataMember ] as CurrencyManager;
      }
    }

    internal IList List
    {
      get
      {
        CurrencyManager manager = this.CurrencyManager;
        return ( manager == null ) ? null : manager.List;
      }
    }

    public int GetFieldIndex( string fieldName )
    {
      DataBindingManager.FieldDescriptor[] fields = m_bindingManager.Fields;

      for( int i = 0; i < fields.Length; i++ )
      {
        if( string.Equals( fields[ i ].Name, fieldName, StringComparison.Ordinal ) )
          return i;
      }

      return -1;
    }

    public object GetFieldValue( int rowIndex, int fieldIndex )
    {
      if( ( rowIndex < 0 ) || ( rowIndex >= m_bindingManager.RowCount ) )
        return null;

      return m_bindingManager.GetFieldValue( rowIndex, fieldIndex );
    }

    public void SetFieldValue( int rowIndex, int fieldIndex, object value )
    {
      m_bindingManager.Fields[ fieldIndex ].DataStore.SetData( rowIndex, value );
    }

    /// <summary>
    /// The item of the bound list a row stands for.
    /// </summary>
    public object GetItem( int rowIndex )
    {
      IList list = this.List;

      if( ( list == null ) || ( rowIndex < 0 ) || ( rowIndex >= list.Count ) )
        return null;

      return list[ rowIndex ];
    }

    #endregion

    #region Reading

    /// <summary>
    /// Links the data bound columns to the fields, creating one per field when the grid makes its
    /// columns automatically. Fields holding lists (relations) make no column.
    /// </summary>
    public void ReadFields()
    {
      DataBindingManager.FieldDescriptor[] fields = m_bindingManager.Fields;

      if( m_grid.AutoCreateColumns )
      {
        foreach( DataBindingManager.FieldDescriptor field in fields )
        {
          if( GridDataManager.IsListType( field.DataType ) )
            continue;

          if( m_grid.Columns[ field.Name ] == null )
            m_grid.Columns.Add( new DataBoundColumn( field.Name, field.DataType, field.DisplayName, field.ReadOnly ) );
        }
      }

      for( int i = 0; i < m_grid.Columns.Count; i++ )
      {
        Column column = m_grid.Columns[ i ];

        if( column is DataBoundColumn )
          column.DataIndex = this.GetFieldIndex( column.FieldName );
      }

      m_grid.Columns.UpdatePaintIndexes();
    }

    internal static bool IsListType( Type type )
    {
      return ( type != null ) && ( type != typeof( string ) ) && ( !type.IsArray ) && typeof( IList ).IsAssignableFrom( type );
    }

    /// <summary>
    /// Makes one data row per item of the source.
    /// </summary>
    public void ReadDataRows()
    {
      m_inCreateDataRows = true;

      try
      {
        m_grid.ClearDataRowsCore();

        int count = m_bindingManager.RowCount;

        for( int i = 0; i < count; i++ )
          m_grid.AddBoundDataRow( i );
      }
      finally
      {
        m_inCreateDataRows = false;
      }

      m_grid.OnDataRowsReset();
    }

    private void BindingManager_DataChanged( object sender, DataChangedEventArgs e )
    {
      if( m_inOwnChange )
        return;

      switch( e.DataChangeType )
      {
        case DataChangeType.FieldsChanged:
          this.ReadFields();
          this.ReadDataRows();
          break;

        case DataChangeType.Reset:
        case DataChangeType.Moved:
          this.ReadDataRows();
          break;

        case DataChangeType.Inserted:
          m_grid.OnSourceItemInserted( e.NewIndex );
          break;

        case DataChangeType.Removed:
          m_grid.OnSourceItemRemoved( e.OldIndex );
          break;

        case DataChangeType.Modified:
          m_grid.OnSourceItemModified( e.NewIndex );
          break;
      }
    }

    #endregion

    #region Writing

    /// <summary>
    /// Adds an item to the source with the values of the new row; returns its index.
    /// </summary>
    public int AddItem( DataRow row )
    {
      CurrencyManager manager = this.CurrencyManager;

      if( manager == null )
        throw new InvalidOperationException( "The grid is not bound to a data source." );

      if( !this.AllowNew )
        throw new InvalidOperationException( "The data source does not allow new items." );

      m_inOwnChange = true;

      try
      {
        manager.AddNew();
        int index = manager.Position;

        foreach( Cell cell in row.Cells )
        {
          Column column = cell.ParentColumn;

          if( ( column is DataBoundColumn ) && ( column.DataIndex >= 0 ) && cell.HasOwnValue )
            this.SetFieldValue( index, column.DataIndex, cell.Value );
        }

        manager.EndCurrentEdit();
        return index;
      }
      catch
      {
        manager.CancelCurrentEdit();
        throw;
      }
      finally
      {
        m_inOwnChange = false;
      }
    }

    /// <summary>
    /// Writes the values the cells of a row hold to its item.
    /// </summary>
    public void WriteRow( DataRow row )
    {
      m_inOwnChange = true;

      try
      {
        foreach( Cell cell in row.Cells )
          this.WriteCell( row, cell );

        CurrencyManager manager = this.CurrencyManager;

        if( ( manager != null ) && ( manager.Position == row.DataIndex ) )
          manager.EndCurrentEdit();
      }
      finally
      {
        m_inOwnChange = false;
      }
    }

    public void WriteCell( DataRow row, Cell cell )
    {
      Column column = cell.ParentColumn;

      if( ( !( column is DataBoundColumn ) ) || ( column.DataIndex < 0 ) || ( !cell.HasOwnValue ) || ( row.DataIndex < 0 ) )
        return;

      bool ownChange = m_inOwnChange;
      m_inOwnChange = true;

      try
      {
        this.SetFieldValue( row.DataIndex, column.DataIndex, cell.Value );
        IEditableObject editable = this.GetItem( row.DataIndex ) as IEditableObject;

        if( editable != null )
          editable.EndEdit();
      }
      finally
      {
        m_inOwnChange = ownChange;
      }

      cell.ResetValueToBound();
    }

    public void RemoveItem( int index )
    {
      IList list = this.List;

      if( list == null )
        return;

      if( !this.AllowRemove )
        throw new InvalidOperationException( "The data source does not allow removing items." );

      m_inOwnChange = true;

      try
      {
        list.RemoveAt( index );
      }
      finally
      {
        m_inOwnChange = false;
      }
    }

    #endregion

    public void Dispose()
    {
      m_bindingManager.DataChanged -= new DataChangedEventHandler( this.BindingManager_DataChanged );
      m_bindingManager.Dispose();
    }

    private DetailGrid m_grid;
    private DataBindingManager m_bindingManager = new DataBindingManager();
    private object m_dataSource; // = null
    private string m_dataMember = string.Empty;
    private bool m_inCreateDataRows; // = false
    private bool m_inOwnChange; // = false
  }
}
