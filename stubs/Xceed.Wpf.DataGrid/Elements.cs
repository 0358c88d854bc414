// Stand-in: columns, rows, cells, groups and headers/footers of the grid core. Plain: values stored; a row
// makes one cell per visible column (CreateCell) when prepared for an item; a cell shows its column's value.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Xceed.Utils.Collections;
using Xceed.Utils.Wpf.DragDrop;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid
{
  public abstract partial class ColumnBase : DependencyObject, INotifyPropertyChanged
  {
    public static readonly DependencyProperty CellEditorProperty = DependencyProperty.Register( "CellEditor", typeof( CellEditor ), typeof( ColumnBase ) );
    public static readonly DependencyProperty CellEditorSelectorProperty = DependencyProperty.Register( "CellEditorSelector", typeof( CellEditorSelector ), typeof( ColumnBase ) );
    public static readonly DependencyProperty SortDirectionProperty = DependencyProperty.Register( "SortDirection", typeof( SortDirection ), typeof( ColumnBase ) );
    public static readonly DependencyProperty FilterExpressionEditorStyleProperty = DependencyProperty.Register( "FilterExpressionEditorStyle", typeof( Style ), typeof( ColumnBase ) );
    public static readonly DependencyProperty AllowAutoFilterProperty = DependencyProperty.Register( "AllowAutoFilter", typeof( bool ), typeof( ColumnBase ), new PropertyMetadata( true ) );
    public static readonly DependencyProperty AllowAdvancedFilterProperty = DependencyProperty.Register( "AllowAdvancedFilter", typeof( bool ), typeof( ColumnBase ), new PropertyMetadata( true ) );

    public CellEditor CellEditor
    {
      get { return ( CellEditor )GetValue( CellEditorProperty ); }
      set { SetValue( CellEditorProperty, value ); }
    }

    public CellEditorSelector CellEditorSelector
    {
      get { return ( CellEditorSelector )GetValue( CellEditorSelectorProperty ); }
      set { SetValue( CellEditorSelectorProperty, value ); }
    }

    public SortDirection SortDirection
    {
      get { return ( SortDirection )GetValue( SortDirectionProperty ); }
      internal set { SetValue( SortDirectionProperty, value ); }
    }

    public bool AllowAutoFilter
    {
      get { return ( bool )GetValue( AllowAutoFilterProperty ); }
      set { SetValue( AllowAutoFilterProperty, value ); }
    }

    public bool AllowAdvancedFilter
    {
      get { return ( bool )GetValue( AllowAdvancedFilterProperty ); }
      set { SetValue( AllowAdvancedFilterProperty, value ); }
    }

    public double ActualWidth { get; internal set; } = 125d;
    public double MinWidth { get; set; }
    public double MaxWidth { get; set; } = double.PositiveInfinity;
    public object AdvancedFilterControlTitle { get; set; }
    public string Description { get; set; }
    public ColumnDraggableStatus DraggableStatus { get; set; }
    public bool IsFirstVisible { get; internal set; }
    public bool IsLastVisible { get; internal set; }
    public MergedColumn ParentMergedColumn { get; internal set; }
    public ColumnCollection ContainingCollection { get; internal set; }
    public DataTemplate TitleTemplate { get; set; }
    public DataTemplateSelector TitleTemplateSelector { get; set; }
    public DataTemplate CellContentTemplate { get; set; }
    public DataTemplateSelector CellContentTemplateSelector { get; set; }
    public string CellContentStringFormat { get; set; }
    public HorizontalAlignment CellHorizontalContentAlignment { get; set; }
    public VerticalAlignment CellVerticalContentAlignment { get; set; }
    public CultureInfo DefaultCulture { get; set; }
    public GroupConfiguration GroupConfiguration { get; set; }
    public string GroupValueStringFormat { get; set; }
    public DataTemplate GroupValueTemplate { get; set; }
    public DataTemplateSelector GroupValueTemplateSelector { get; set; }
    public TextTrimming TextTrimming { get; set; }
    public TextWrapping TextWrapping { get; set; }
    public bool ReadOnly { get; set; }
    public bool AllowSort { get; set; } = true;
    public bool AllowGroup { get; set; } = true;

    internal event EventHandler NotifyFilteringDistinctValuesChanged;

    public static readonly DependencyProperty FieldNameProperty = DependencyProperty.Register( "FieldName", typeof( string ), typeof( ColumnBase ) );
    public static readonly DependencyProperty TitleProperty = DependencyProperty.Register( "Title", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty WidthProperty = DependencyProperty.Register( "Width", typeof( ColumnWidth ), typeof( ColumnBase ), new PropertyMetadata( new ColumnWidth( 125d ) ) );
    public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register( "Visible", typeof( bool ), typeof( ColumnBase ), new PropertyMetadata( true ) );
    public static readonly DependencyProperty VisiblePositionProperty = DependencyProperty.Register( "VisiblePosition", typeof( int ), typeof( ColumnBase ), new PropertyMetadata( -1 ) );

    public string FieldName
    {
      get { return ( string )GetValue( FieldNameProperty ); }
      set { SetValue( FieldNameProperty, value ); }
    }

    public object Title
    {
      get { return GetValue( TitleProperty ); }
      set { SetValue( TitleProperty, value ); }
    }

    public ColumnWidth Width
    {
      get { return ( ColumnWidth )GetValue( WidthProperty ); }
      set { SetValue( WidthProperty, value ); }
    }

    public bool Visible
    {
      get { return ( bool )GetValue( VisibleProperty ); }
      set { SetValue( VisibleProperty, value ); }
    }

    public int VisiblePosition
    {
      get { return ( int )GetValue( VisiblePositionProperty ); }
      set { SetValue( VisiblePositionProperty, value ); }
    }

    public IValueConverter DisplayedValueConverter { get; set; }
    public object DisplayedValueConverterParameter { get; set; }
    public CultureInfo DisplayedValueConverterCulture { get; set; }

    internal CultureInfo GetCulture( CultureInfo culture )
    {
      return culture ?? CultureInfo.CurrentCulture;
    }

    // The value shown in this column's cell for an item (its FieldName property, or the item itself for ".").
    internal object GetCellValue( object item )
    {
      var name = this.FieldName;
      if( item == null || string.IsNullOrEmpty( name ) )
        return null;

      if( name == "." )
        return item;

      var property = TypeDescriptor.GetProperties( item )[ name ];
      return ( property != null ) ? property.GetValue( item ) : null;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged( string name )
    {
      this.PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( name ) );
    }
  }

  public class Column : ColumnBase
  {
    public static readonly DependencyProperty ForeignKeyConfigurationProperty = DependencyProperty.Register( "ForeignKeyConfiguration", typeof( ForeignKeyConfiguration ), typeof( Column ) );

    public ForeignKeyConfiguration ForeignKeyConfiguration
    {
      get { return ( ForeignKeyConfiguration )GetValue( ForeignKeyConfigurationProperty ); }
      set { SetValue( ForeignKeyConfigurationProperty, value ); }
    }

    public BindingBase DisplayMemberBinding { get; set; }

    // The values the filter offers for this column (set by the application).
    public IEnumerable FilteringDistinctValues { get; set; }

    internal BindingBase GetDisplayMemberBinding()
    {
      return this.DisplayMemberBinding;
    }

    internal static Column Create( string fieldName, object title, BindingBase displayMemberBinding )
    {
      return new Column { FieldName = fieldName, Title = title, DisplayMemberBinding = displayMemberBinding };
    }

  }

  public partial class MergedColumn : ColumnBase
  {
    public ColumnCollection ChildColumns { get; } = new ColumnCollection( null, null );
    public bool HasFixedWidth { get; set; }
    internal MergedHeader ParentMergedHeader { get; set; }

  }

  public struct ColumnWidth
  {
    public static implicit operator ColumnWidth( double value )
    {
      return new ColumnWidth( value );
    }

    public ColumnWidth( double value ) : this( value, ColumnWidthUnitType.Pixel ) { }

    public ColumnWidth( double value, ColumnWidthUnitType unitType )
    {
      this.Value = value;
      this.UnitType = unitType;
    }

    public double Value { get; private set; }
    public ColumnWidthUnitType UnitType { get; private set; }
  }

  public class ColumnCollection : ObservableCollection<ColumnBase>
  {
    internal ColumnCollection()
    {
    }

    internal ColumnCollection( ILogicalParent parent )
    {
      this.Parent = parent;
    }

    internal ILogicalParent Parent { get; private set; }

    internal ColumnCollection( DataGridControl dataGridControl, DetailConfiguration parentDetailConfiguration )
    {
      this.DataGridControl = dataGridControl;
      this.ParentDetailConfiguration = parentDetailConfiguration;
    }

    internal DataGridControl DataGridControl { get; set; }
    internal DetailConfiguration ParentDetailConfiguration { get; set; }

    public virtual ColumnBase MainColumn { get; set; }

    public ColumnBase this[ string fieldName ]
    {
      get
      {
        return this.FirstOrDefault( column => column.FieldName == fieldName );
      }
    }

    internal ReadOnlyColumnCollection ColumnChooserColumns
    {
      get
      {
        return new ReadOnlyColumnCollection( this );
      }
    }

    protected override void InsertItem( int index, ColumnBase item )
    {
      this.OnItemAdding( index, item );
      base.InsertItem( index, item );
      item.ContainingCollection = this;
    }

    protected override void RemoveItem( int index )
    {
      var item = this[ index ];
      base.RemoveItem( index );
      this.OnItemRemoved( index, item );
    }

    protected virtual void OnItemAdding( int index, ColumnBase item )
    {
    }

    protected virtual void OnItemRemoved( int index, ColumnBase item )
    {
    }
  }

  public class ReadOnlyColumnCollection : ReadOnlyObservableCollection<ColumnBase>
  {
    internal ReadOnlyColumnCollection( ObservableCollection<ColumnBase> columns )
      : base( columns )
    {
    }
  }

  // The columns' layout (visible order) of one context.
  internal sealed class ColumnHierarchyManager
  {
    internal ColumnHierarchyManager( ColumnCollection columns )
    {
      this.Columns = columns;
      columns.CollectionChanged += ( s, e ) => this.OnLayoutChanged();
    }

    internal ColumnCollection Columns { get; private set; }
    internal MergedHeaderCollection MergedHeaders { get; } = new MergedHeaderCollection();

    internal event EventHandler LayoutChanged;

    internal int GetFixedColumnCount() { return m_fixedColumnCount; }

    internal void SetFixedColumnCount( int count )
    {
      m_fixedColumnCount = count;
      this.OnLayoutChanged();
    }

    // Layout changes made inside are reported once, at the end.
    internal IDisposable DeferUpdate()
    {
      m_deferCount++;
      return new Xceed.Utils.Wpf.ActionDisposable( () =>
      {
        if( --m_deferCount == 0 )
          this.OnLayoutChanged();
      } );
    }

    private void OnLayoutChanged()
    {
      if( m_deferCount == 0 )
        this.LayoutChanged?.Invoke( this, EventArgs.Empty );
    }

    private int m_fixedColumnCount;
    private int m_deferCount;
  }

  public partial class Cell : ContentControl, IWeakEventListener
  {
    internal const string FieldNamePropertyName = "FieldName";

    bool IWeakEventListener.ReceiveWeakEvent( Type managerType, object sender, EventArgs e )
    {
      return this.OnReceiveWeakEvent( managerType, sender, e );
    }

    public static readonly DependencyProperty ParentRowProperty = DependencyProperty.Register( "ParentRow", typeof( Row ), typeof( Cell ) );
    private static readonly DependencyProperty ParentCellProperty = DependencyProperty.RegisterAttached( "ParentCell", typeof( Cell ), typeof( Cell ),
      new FrameworkPropertyMetadata( null, FrameworkPropertyMetadataOptions.Inherits ) );
    private static readonly DependencyProperty CellEditorContextProperty = DependencyProperty.RegisterAttached( "CellEditorContext", typeof( CellEditorContext ), typeof( Cell ),
      new FrameworkPropertyMetadata( null, FrameworkPropertyMetadataOptions.Inherits ) );

    internal static Cell GetParentCell( DependencyObject obj ) { return ( Cell )obj.GetValue( ParentCellProperty ); }
    internal static void SetParentCell( DependencyObject obj, Cell cell ) { obj.SetValue( ParentCellProperty, cell ); }
    internal static void ClearParentCell( DependencyObject obj ) { obj.ClearValue( ParentCellProperty ); }
    internal static CellEditorContext GetCellEditorContext( DependencyObject obj ) { return ( CellEditorContext )obj.GetValue( CellEditorContextProperty ); }
    internal static void SetCellEditorContext( DependencyObject obj, CellEditorContext context ) { obj.SetValue( CellEditorContextProperty, context ); }
    internal static void ClearCellEditorContext( DependencyObject obj ) { obj.ClearValue( CellEditorContextProperty ); }

    // A value set by a style or template (not locally) may be shared by recycled cells.
    internal static bool IsValueSourceHazardingCellRecycling( ValueSource valueSource )
    {
      return ( valueSource.BaseValueSource == BaseValueSource.Style ) || ( valueSource.BaseValueSource == BaseValueSource.ParentTemplate );
    }

    public bool ReadOnly { get; set; }
    public bool IsBeingEdited { get; private set; }
    public DataGridContext DataGridContext { get { return DataGridControl.GetDataGridContext( this ); } }
    internal bool IsContainerPrepared { get; private set; }
    internal bool IsContainerVirtualized { get; set; }
    internal bool IsContainerPartiallyCleared { get; set; }
    public CellValidationError ValidationError { get; private set; }

    public void BeginEdit()
    {
      if( !this.ReadOnly )
        this.IsBeingEdited = true;
    }

    public void EndEdit()
    {
      this.IsBeingEdited = false;
    }

    internal void EnsureCellEditorContext()
    {
      if( Cell.GetCellEditorContext( this ) == null )
        Cell.SetCellEditorContext( this, new CellEditorContext() );
    }

    internal void SetValidationError( CellValidationError error )
    {
      this.ValidationError = error;
    }

    public static readonly DependencyProperty FieldNameProperty = DependencyProperty.Register( "FieldName", typeof( string ), typeof( Cell ) );
    public static readonly DependencyProperty ParentColumnProperty = DependencyProperty.Register( "ParentColumn", typeof( ColumnBase ), typeof( Cell ),
      new PropertyMetadata( null, OnParentColumnChanged ) );

    public string FieldName
    {
      get { return ( string )GetValue( FieldNameProperty ); }
      set { SetValue( FieldNameProperty, value ); }
    }

    public ColumnBase ParentColumn
    {
      get { return ( ColumnBase )GetValue( ParentColumnProperty ); }
      internal set { SetValue( ParentColumnProperty, value ); }
    }

    public Row ParentRow { get; internal set; }

    protected internal virtual bool CanBeRecycled { get { return true; } }

    protected internal virtual void PrepareDefaultStyleKey( ViewBase view )
    {
      ViewBase.SetDefaultStyleKey( this, view, typeof( Cell ), DefaultStyleKeyProperty );
    }

    protected virtual CellEditor GetCellEditor()
    {
      return null;
    }

    protected internal virtual void PrepareContainer( DataGridContext dataGridContext, object item )
    {
      this.PrepareDefaultStyleKey( dataGridContext.View );

      var column = this.ParentColumn;
      if( column != null )
        this.Content = column.GetCellValue( item );

      this.IsContainerPrepared = true;
      this.IsContainerPartiallyCleared = false;
    }

    protected internal virtual void ClearContainer()
    {
      this.IsContainerPrepared = false;
    }

    protected internal virtual void CleanUpOnRemove()
    {
    }

    internal virtual bool GetCalculatedCanBeCurrent()
    {
      return true;
    }

    internal virtual void OnParentColumnChanged( ColumnBase oldColumn, ColumnBase newColumn )
    {
    }

    protected virtual bool OnReceiveWeakEvent( Type managerType, object sender, EventArgs e )
    {
      return false;
    }

    private static void OnParentColumnChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ( ( Cell )sender ).OnParentColumnChanged( ( ColumnBase )e.OldValue, ( ColumnBase )e.NewValue );
    }
  }

  public class DataCell : Cell
  {
  }

  public partial class ColumnManagerCell : Cell
  {
    internal DragSourceManagerBase DragSourceManager { get; set; }

    protected internal override void PrepareDefaultStyleKey( ViewBase view )
    {
      ViewBase.SetDefaultStyleKey( this, view, typeof( ColumnManagerCell ), DefaultStyleKeyProperty );
    }

    // The cell shows its column's title, and hands the column's filter context down to the
    // ColumnFilterControlToggleButton of its template (the attached property inherits).
    protected internal override void PrepareContainer( DataGridContext dataGridContext, object item )
    {
      base.PrepareContainer( dataGridContext, item );

      var column = this.ParentColumn;
      this.Content = ( column != null ) ? column.Title : null;

      if( column != null && ColumnFilterControl.GetColumnFilterContext( this )?.Column != column )
        ColumnFilterControl.SetColumnFilterContext( this, new ColumnFilterContext { Column = column, DataGridContext = dataGridContext } );
    }
    internal bool IsBeingDragged { get; set; }

    // Sets the column's width (within its bounds).
    internal void DoResize( double newWidth, ColumnBase column )
    {
      column.ActualWidth = Math.Max( column.MinWidth, Math.Min( column.MaxWidth, newWidth ) );
      column.Width = new ColumnWidth( column.ActualWidth );
    }

    // Sorts on the column, toggling its direction.
    internal void DoSort( bool shouldModifyExistingSortDescriptions )
    {
      var column = this.ParentColumn;
      var dataGridContext = this.DataGridContext;
      if( column == null || dataGridContext == null || !column.AllowSort )
        return;

      var direction = ( column.SortDirection == SortDirection.Ascending ) ? SortDirection.Descending : SortDirection.Ascending;
      column.SortDirection = direction;

      var sortDescriptions = dataGridContext.Items.SortDescriptions;
      // This stub ignores shouldModifyExistingSortDescriptions and always clears the sort first,
      // so sorting on one column always drops any earlier sort on other columns. The Xceed grid,
      // when that argument is true, keeps the existing sort descriptions and adds or updates this
      // column's.
      sortDescriptions.Clear();
      sortDescriptions.Add( new SortDescription( column.FieldName, ( direction == SortDirection.Ascending ) ? ListSortDirection.Ascending : ListSortDirection.Descending ) );
    }

    // A column moves only when it is draggable and its row allows reordering.
    internal static bool CanMove( ColumnManagerCell cell )
    {
      var row = cell.ParentRow as ColumnManagerRow;
      return ( cell.ParentColumn != null ) && ( cell.ParentColumn.DraggableStatus == ColumnDraggableStatus.Draggable ) && ( row == null || row.AllowColumnReorder );
    }

    internal bool CanMoveBefore( ColumnBase column ) { return this.ParentColumn != null && this.ParentColumn.DraggableStatus == ColumnDraggableStatus.Draggable; }
    internal bool CanMoveAfter( ColumnBase column ) { return this.CanMoveBefore( column ); }

    // The dragged cell's column moves before or after this cell's column, by the side it was dropped on.
    internal void ProcessDrop( ColumnManagerCell draggedCell, RelativePoint mousePosition )
    {
      var dataGridContext = this.DataGridContext;
      if( dataGridContext == null || draggedCell.ParentColumn == null || this.ParentColumn == null )
        return;

      bool after = mousePosition.GetPoint( this ).X > this.ActualWidth / 2d;
      if( after )
        dataGridContext.MoveColumnAfter( draggedCell.ParentColumn, this.ParentColumn );
      else
        dataGridContext.MoveColumnAfter( draggedCell.ParentColumn, dataGridContext.Columns.Where( c => c.VisiblePosition < this.ParentColumn.VisiblePosition ).OrderBy( c => c.VisiblePosition ).LastOrDefault() );
    }

    internal virtual bool AllowResize { get { return true; } }
    internal virtual void OnColumnResizerThumbDragStarted( DragStartedEventArgs e ) { }
    internal virtual void OnColumnResizerThumbDragDelta( DragDeltaEventArgs e ) { }
    internal virtual void OnColumnResizerThumbDragCompleted( DragCompletedEventArgs e ) { }
  }

  // Drags a column manager cell to reorder the columns.
  internal class ColumnReorderingDragSourceManager : DragSourceManagerBase
  {
    internal ColumnReorderingDragSourceManager( ColumnManagerCell draggedElement, System.Windows.Documents.AdornerLayer adornerLayer, UIElement container )
      : base( draggedElement, adornerLayer, container, true )
    {
    }

    internal bool IsAnimatedColumnReorderingEnabled { get; set; }

    // The dragged cell may land beside target when both are movable and in the same row's context.
    internal bool CanReorder( ColumnManagerCell draggedCell, ColumnManagerCell target, RelativePoint mousePosition )
    {
      if( !ColumnManagerCell.CanMove( draggedCell ) || ( target.DataGridContext != draggedCell.DataGridContext ) )
        return false;

      m_target = target;
      m_position = mousePosition;
      return true;
    }

    // Moves the dragged column beside the last target accepted.
    internal void CommitReordering()
    {
      var dragged = this.DraggedElement as ColumnManagerCell;
      if( dragged != null && m_target != null )
        m_target.ProcessDrop( dragged, m_position );

      m_target = null;
    }

    private ColumnManagerCell m_target;
    private RelativePoint m_position;
  }

  public class CellEditor : DependencyObject
  {
    public DataTemplate EditTemplate { get; set; }
  }

  public abstract class CellEditorSelector
  {
    public abstract CellEditor SelectCellEditor( ColumnBase column, object item );
  }

  [System.Windows.Markup.ContentProperty( "Cells" )]
  public partial class Row : Control
  {
    static Row()
    {
      DefaultStyleKeyProperty.OverrideMetadata( typeof( Row ), new FrameworkPropertyMetadata( typeof( Row ) ) );
    }

    public Panel CellsHostPanel { get; internal set; }
    public IEnumerable<Cell> CellsInView { get { return this.Cells; } }
    internal int CellsInViewCount { get { return this.Cells.Count; } }
    public bool IsBeingEdited { get; internal set; }

    // The row of a container (the container itself, or the row its template holds).
    public static Row FromContainer( DependencyObject container )
    {
      var row = container as Row;
      if( row != null )
        return row;

      var headerFooterItem = container as HeaderFooterItem;
      return ( headerFooterItem != null ) ? headerFooterItem.Container as Row : null;
    }

    public CellCollection Cells { get; } = new CellCollection();

    internal virtual RowLevel LevelCache { get { return default( RowLevel ); } }

    protected internal virtual void PrepareDefaultStyleKey( ViewBase view )
    {
      ViewBase.SetDefaultStyleKey( this, view, typeof( Row ), DefaultStyleKeyProperty );
    }

    // One cell per visible column, given the item.
    protected virtual void PrepareContainer( DataGridContext dataGridContext, object item )
    {
      this.DataContext = item;
      DataGridControl.SetDataGridContext( this, dataGridContext );
      this.PrepareDefaultStyleKey( dataGridContext.View );
      this.SynchronizeActualAndTemplateCells( dataGridContext, dataGridContext.Columns, false );

      foreach( var cell in this.Cells )
        cell.PrepareContainer( dataGridContext, item );
    }

    protected virtual void ClearContainer()
    {
      foreach( var cell in this.Cells )
        cell.ClearContainer();
    }

    internal void PrepareContainerForItem( DataGridContext dataGridContext, object item )
    {
      this.PrepareContainer( dataGridContext, item );
    }

    internal void ClearContainerForItem()
    {
      this.ClearContainer();
    }

    protected virtual Cell CreateCell( ColumnBase column )
    {
      return new DataCell();
    }

    protected virtual bool IsValidCellType( Cell cell )
    {
      return cell != null;
    }

    // The cells set in the row's template are kept for their columns; the others are made.
    protected virtual void SynchronizeActualAndTemplateCells( DataGridContext dataGridContext, ColumnCollection columns, bool hasVirtualizingCellsHost )
    {
      var templateCells = m_templateCells ?? ( m_templateCells = this.Cells.ToList() );
      this.Cells.Clear();
      foreach( var column in ( ( IEnumerable<ColumnBase> )columns ?? Enumerable.Empty<ColumnBase>() ).Where( c => c.Visible ) )
      {
        var cell = templateCells.FirstOrDefault( c => c.FieldName == column.FieldName ) ?? this.CreateCell( column );
        if( !this.IsValidCellType( cell ) )
          continue;

        cell.ParentColumn = column;
        cell.ParentRow = this;
        cell.FieldName = column.FieldName;
        this.Cells.Add( cell );
      }
    }

    internal virtual HashedLinkedList<ColumnBase> GetColumnsByVisiblePosition( DataGridContext dataGridContext )
    {
      var list = new HashedLinkedList<ColumnBase>();
      foreach( var column in dataGridContext.Columns.Where( c => c.Visible ).OrderBy( c => c.VisiblePosition ) )
        list.AddLast( column );

      return list;
    }

    private List<Cell> m_templateCells;
  }

  public class CellCollection : Collection<Cell>
  {
    public Cell this[ ColumnBase column ]
    {
      get
      {
        return this.FirstOrDefault( cell => cell.ParentColumn == column );
      }
    }

    public Cell this[ string fieldName ]
    {
      get
      {
        return this.FirstOrDefault( cell => cell.FieldName == fieldName );
      }
    }
  }

  public class DataRow : Row
  {
  }

  public partial class ColumnManagerRow : Row
  {
    public static readonly DependencyProperty AllowAutoFilterProperty = DependencyProperty.Register( "AllowAutoFilter", typeof( bool ), typeof( ColumnManagerRow ), new FrameworkPropertyMetadata( true ) );
    public static readonly DependencyProperty AllowSortProperty = DependencyProperty.Register( "AllowSort", typeof( bool ), typeof( ColumnManagerRow ), new FrameworkPropertyMetadata( true ) );

    public bool AllowAutoFilter
    {
      get { return ( bool )GetValue( AllowAutoFilterProperty ); }
      set { SetValue( AllowAutoFilterProperty, value ); }
    }

    public bool AllowSort
    {
      get { return ( bool )GetValue( AllowSortProperty ); }
      set { SetValue( AllowSortProperty, value ); }
    }

    public bool AllowColumnReorder { get; set; } = true;
    internal ColumnManagerRowConfiguration Configuration { get; set; }
    internal ReadOnlyColumnCollection ColumnChooserColumns { get; private set; }

    internal void SetColumnChooserColumns( ReadOnlyColumnCollection columns )
    {
      this.ColumnChooserColumns = columns;
    }

    protected override Cell CreateCell( ColumnBase column )
    {
      return new ColumnManagerCell();
    }
  }

  public partial class GroupHeaderControl : ContentControl, INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;

    protected override void OnPropertyChanged( DependencyPropertyChangedEventArgs e )
    {
      base.OnPropertyChanged( e );
      this.PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( e.Property.Name ) );
    }

    public Group Group { get { return this.Content as Group; } }

    protected virtual Row CreateRow() { return new DataRow(); }
    protected virtual void InitializeRow( Row row ) { }

    protected internal virtual void PrepareDefaultStyleKey( ViewBase view )
    {
      ViewBase.SetDefaultStyleKey( this, view, typeof( GroupHeaderControl ), DefaultStyleKeyProperty );
    }
  }

  public class HeaderFooterItem : ContentPresenter
  {
    // The row its template made is prepared for the grid's context, its template standing for its item.
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      var row = this.Container as Row;
      var dataGridContext = DataGridControl.GetDataGridContext( this );
      if( row != null && dataGridContext != null )
        row.PrepareContainerForItem( dataGridContext, this.ContentTemplate );
    }

    // The element the template made, and its type.
    public DependencyObject Container { get { return ( System.Windows.Media.VisualTreeHelper.GetChildrenCount( this ) > 0 ) ? System.Windows.Media.VisualTreeHelper.GetChild( this, 0 ) : null; } }
    internal Type VisualRootElementType { get { return ( this.ContentTemplate != null && this.ContentTemplate.VisualTree != null ) ? this.ContentTemplate.VisualTree.Type : null; } }
  }

  public partial class DetailConfiguration : DependencyObject
  {
    public string RelationName { get; set; }
    public object Title { get; set; }
    public DataTemplate TitleTemplate { get; set; }
    public bool AutoCreateColumns { get; set; } = true;
    public bool AutoCreateDetailConfigurations { get; set; }
    public bool AutoCreateForeignKeyConfigurations { get; set; }
    public DefaultDetailConfiguration DefaultDetailConfiguration { get; set; }
    public GroupConfiguration DefaultGroupConfiguration { get; set; }
    public GroupConfigurationSelector GroupConfigurationSelector { get; set; }
    public Style ItemContainerStyle { get; set; }
    public StyleSelector ItemContainerStyleSelector { get; set; }
    public DetailConfigurationCollection DetailConfigurations { get; } = new DetailConfigurationCollection();
    internal ColumnHierarchyManager ColumnManager { get; private set; }
    public ColumnCollection Columns { get; private set; }
    public ObservableCollection<DataTemplate> Headers { get; } = new ObservableCollection<DataTemplate>();
    public ObservableCollection<DataTemplate> Footers { get; } = new ObservableCollection<DataTemplate>();
    public DataGridDetailDescription DetailDescription { get; set; }
    public bool UseDefaultHeadersFooters { get; set; }

    public DetailConfiguration()
    {
      this.Columns = new ColumnCollection( null, this );
      this.ColumnManager = new ColumnHierarchyManager( this.Columns );
    }
  }

  public class DetailConfigurationCollection : ObservableCollection<DetailConfiguration>
  {
  }

  public partial class ForeignKeyConfiguration : DependencyObject
  {
    public bool? UseDefaultFilterCriterion { get; set; }
    public IValueConverter ForeignKeyValueConverter { get; set; }
    public object ForeignKeyValueConverterParameter { get; set; }
    public CultureInfo ForeignKeyValueConverterCulture { get; set; }
    internal Type ValuePathDataType { get; set; }
    public bool UseDisplayedValueWhenExporting { get; set; }
    public CellEditor DefaultCellEditor { get; set; }
    public IEnumerable ItemsSource { get; set; }
    public string ValuePath { get; set; }
    public string DisplayMemberPath { get; set; }

    internal event EventHandler NotifiyCollectionChanged;

    // The displayed member of the foreign item whose ValuePath value is value.
    internal object GetDisplayMemberValue( object value )
    {
      if( this.ItemsSource == null || string.IsNullOrEmpty( this.ValuePath ) )
        return value;

      foreach( var item in this.ItemsSource )
      {
        var valueProperty = TypeDescriptor.GetProperties( item )[ this.ValuePath ];
        if( valueProperty != null && object.Equals( valueProperty.GetValue( item ), value ) )
        {
          var displayProperty = string.IsNullOrEmpty( this.DisplayMemberPath ) ? null : TypeDescriptor.GetProperties( item )[ this.DisplayMemberPath ];
          return ( displayProperty != null ) ? displayProperty.GetValue( item ) : item;
        }
      }

      return value;
    }
  }

  public class MergedHeaderCollection : ObservableCollection<MergedHeader>
  {
    // The header of a row's level; null when the level has none.
    internal MergedHeader this[ RowLevel level ]
    {
      get
      {
        int index;
        return ( level != null && level.TryGetValue( out index ) && index >= 0 && index < this.Count ) ? this[ index ] : null;
      }
    }
  }
}
