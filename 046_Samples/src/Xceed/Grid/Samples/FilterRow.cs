using System;
using System.Drawing;
using Xceed.Grid;

namespace Xceed.Grid.Samples
{
  /// <summary>
  /// A row of FilterCells, one per column: each cell's drop-down lists the values of its column,
  /// and the data rows whose values do not match every chosen filter are hidden.
  /// </summary>
  public class FilterRow : CellRow
  {
    public FilterRow()
    {
      // The cells hold FilterKeys, not values of their columns' types.
      this.EnforceCellDataTypes = false;
    }

    protected FilterRow( FilterRow template )
      : base( template )
    {
    }

    protected override Row CreateInstance()
    {
      return new FilterRow( this );
    }

    protected override Type CellType
    {
      get { return typeof( FilterCell ); }
    }

    protected override Cell CreateCell( Column parentColumn )
    {
      return new FilterCell( parentColumn );
    }

    protected override bool DefaultCanBeSelected
    {
      get { return false; }
    }

    /// <summary>
    /// Fills the drop-down list of every filter cell from the grid's data rows.
    /// </summary>
    public void FillFilters()
    {
      foreach( Cell cell in this.Cells )
        ( ( FilterCell )cell ).FillFilterList();
    }

    /// <summary>
    /// Shows the data rows that match the filter of every cell and hides the others.
    /// </summary>
    public void ApplyFilters()
    {
      DetailGrid grid = this.ParentGrid;

      if( grid == null )
        return;

      foreach( DataRow dataRow in grid.DataRows )
      {
        bool visible = true;

        foreach( Cell cell in this.Cells )
        {
          if( !( ( FilterCell )cell ).Matches( dataRow.Cells[ cell.FieldName ].Value ) )
          {
            visible = false;
            break;
          }
        }

        ( ( GridElement )dataRow ).Visible = visible;
      }
    }
  }

  /// <summary>
  /// A filter cell: its value is a FilterKey (any value, no value or one value of the column),
  /// picked in a FilterEditor drop-down and shown by a FilterViewer.
  /// </summary>
  public class FilterCell : Cell
  {
    public FilterCell()
    {
      this.Initialize();
    }

    protected FilterCell( FilterCell template )
      : base( template )
    {
      this.Initialize();
      this.AnyImage = template.AnyImage;
    }

    protected internal FilterCell( Column parentColumn )
      : base( parentColumn )
    {
      this.Initialize();
    }

    protected override Cell CreateInstance()
    {
      return new FilterCell( this );
    }

    /// <summary>
    /// The image shown beside the "( any )" entry.
    /// </summary>
    public Image AnyImage
    {
      get
      {
        return m_editor.AnyImage;
      }
      set
      {
        m_editor.AnyImage = value;
        m_viewer.AnyImage = value;

        // The image goes left of the text, in the editor (asked through QueryImage) and the viewer.
        m_editor.TemplateControl.ImagePosition = ( value == null ) ? Xceed.Editors.ImagePosition.None : Xceed.Editors.ImagePosition.Left;
        m_viewer.ImageArea = ( value == null ) ? ImageArea.None : ImageArea.Left;
      }
    }

    /// <summary>
    /// Lists "( any )", "( null )" when a row has no value, and each value of the column once.
    /// </summary>
    public void FillFilterList()
    {
      SingleOccuranceFilterInfoList filterInfos = new SingleOccuranceFilterInfoList();
      DetailGrid grid = ( this.ParentRow == null ) ? null : this.ParentRow.ParentGrid;

      if( grid != null )
      {
        foreach( DataRow dataRow in grid.DataRows )
        {
          Cell cell = dataRow.Cells[ this.FieldName ];

          if( cell == null )
            continue;

          object value = cell.Value;

          if( ( value == null ) || ( value == DBNull.Value ) )
          {
            filterInfos.AddNullFilterEntry();
          }
          else
          {
            FilterKey key = new FilterKey( FilterKeyType.TrueValue, value );

            if( !filterInfos.ContainsKey( key ) )
              filterInfos.Add( key, new FilterInfo( key, cell ) );
          }
        }
      }

      Xceed.Editors.WinComboBox comboBox = m_editor.TemplateControl;
      comboBox.Items.Clear();

      foreach( FilterInfo filterInfo in filterInfos.GetFilterInfoArray() )
        comboBox.Items.Add( new object[] { filterInfo.Key, filterInfo.DisplayText } );

      // A value that no row holds any more falls back to any value.
      FilterKey current = this.Value as FilterKey;

      if( ( current == null ) || !filterInfos.ContainsKey( current ) )
        this.Value = FilterKey.AnyKey;
    }

    /// <summary>
    /// Tells whether a data cell's value passes this cell's filter.
    /// </summary>
    public bool Matches( object value )
    {
      FilterKey key = this.Value as FilterKey;

      if( key == null )
        return true;

      switch( key.FilterKeyType )
      {
        case FilterKeyType.AnyValue:
          return true;
        case FilterKeyType.NullValue:
          return ( value == null ) || ( value == DBNull.Value );
        default:
          return object.Equals( key.Value, value );
      }
    }

    protected override void OnValueChanged( EventArgs e )
    {
      base.OnValueChanged( e );

      FilterRow row = this.ParentRow as FilterRow;

      if( row != null )
        row.ApplyFilters();
    }

    private void Initialize()
    {
      m_editor = new FilterEditor();
      m_viewer = new FilterViewer();

      Xceed.Editors.WinComboBox comboBox = m_editor.TemplateControl;
      comboBox.Columns.Clear();
      comboBox.Columns.Add( new Xceed.Editors.ColumnInfo( "Key", typeof( FilterKey ), 0 ) );
      comboBox.Columns.Add( new Xceed.Editors.ColumnInfo( "Text", typeof( string ) ) );
      comboBox.ValueMember = "Key";
      comboBox.DisplayFormat = "%Text%";

      this.CellEditorManager = m_editor;
      this.CellViewerManager = m_viewer;
    }

    /// <summary>
    /// A cell no filter was chosen in filters nothing: any value.
    /// </summary>
    protected override object GetValue()
    {
      return base.GetValue() ?? FilterKey.AnyKey;
    }

    private FilterEditor m_editor;
    private FilterViewer m_viewer;
  }
}
