// Stand-in: the smaller pieces of the grid core that 029 names (groups, stat and filter rows, the row presenter,
// item container generation, cell spanning selectors, selection event arguments). Plain: values stored.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid
{
  public class Group : INotifyPropertyChanged
  {
    internal Group( CollectionViewGroup collectionViewGroup, DataGridContext dataGridContext )
    {
      this.CollectionViewGroup = collectionViewGroup;
      this.DataGridContext = dataGridContext;
    }

    public CollectionViewGroup CollectionViewGroup { get; private set; }
    public DataGridContext DataGridContext { get; private set; }
    public object Value { get { return this.CollectionViewGroup?.Name; } }
    public IList<object> Items { get { return this.CollectionViewGroup?.Items; } }
    public bool IsExpanded { get; set; } = true;
    public bool IsComputedExpanded { get { return this.IsExpanded; } }
    public int Level { get; internal set; }
    public string GroupBy { get; internal set; }
    public bool IsBottomLevel { get { return this.CollectionViewGroup == null || this.CollectionViewGroup.IsBottomLevel; } }
    internal GroupGeneratorNode GeneratorNode { get; set; }

    public IList<object> GetItems() { return this.Items; }

    public IEnumerable<object> GetLeafItems()
    {
      return GetLeafItems( this.CollectionViewGroup );
    }

    private static IEnumerable<object> GetLeafItems( CollectionViewGroup group )
    {
      if( group == null )
        yield break;

      foreach( var item in group.Items )
      {
        var subGroup = item as CollectionViewGroup;
        if( subGroup == null )
          yield return item;
        else
          foreach( var leaf in GetLeafItems( subGroup ) )
            yield return leaf;
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;
  }

  public class StatRow : Row
  {
    public static readonly DependencyProperty AutoCreateCellsProperty = DependencyProperty.Register( "AutoCreateCells", typeof( bool ), typeof( StatRow ), new FrameworkPropertyMetadata( true ) );

    public bool AutoCreateCells
    {
      get { return ( bool )GetValue( AutoCreateCellsProperty ); }
      set { SetValue( AutoCreateCellsProperty, value ); }
    }

    // The cells set in the row's template (not the ones it makes itself).
    public IEnumerable<Cell> ExistingCells { get { return this.Cells; } }

    protected override Cell CreateCell( ColumnBase column )
    {
      return new StatCell();
    }
  }

  public partial class StatCell : Cell
  {
    public static readonly DependencyProperty ResultPropertyNameProperty = DependencyProperty.Register( "ResultPropertyName", typeof( string ), typeof( StatCell ) );

    public static readonly DependencyProperty LabelProperty = DependencyProperty.Register( "Label", typeof( object ), typeof( StatCell ) );
    public static readonly DependencyProperty LabelPlacementProperty = DependencyProperty.Register( "LabelPlacement", typeof( CellLabelPlacement ), typeof( StatCell ), new PropertyMetadata( CellLabelPlacement.Left ) );
    public static readonly DependencyProperty ResultConverterParameterProperty = DependencyProperty.Register( "ResultConverterParameter", typeof( object ), typeof( StatCell ) );

    public string ResultPropertyName
    {
      get { return ( string )GetValue( ResultPropertyNameProperty ); }
      set { SetValue( ResultPropertyNameProperty, value ); }
    }

    public object Label
    {
      get { return GetValue( LabelProperty ); }
      set { SetValue( LabelProperty, value ); }
    }

    public CellLabelPlacement LabelPlacement
    {
      get { return ( CellLabelPlacement )GetValue( LabelPlacementProperty ); }
      set { SetValue( LabelPlacementProperty, value ); }
    }

    public object ResultConverterParameter
    {
      get { return GetValue( ResultConverterParameterProperty ); }
      set { SetValue( ResultConverterParameterProperty, value ); }
    }

    // The cell shows its statistic over the grid's view (none without a result name).
    protected internal override void PrepareContainer( DataGridContext dataGridContext, object item )
    {
      base.PrepareContainer( dataGridContext, item );
      var collectionView = dataGridContext.ItemsSourceCollection as DataGridCollectionView;
      // Always shows the statistic of the grid's whole view, even for a cell inside a group,
      // unlike the library, where a stat cell in a group shows that group's result.
      this.Content = ( collectionView != null && !string.IsNullOrEmpty( this.ResultPropertyName ) ) ? collectionView.GetStatFunctionResult( this.ResultPropertyName ) : null;
    }
  }

  public partial class FilterRow : Row
  {
    public static readonly DependencyProperty ClearFilterButtonVisibilityProperty = DependencyProperty.Register( "ClearFilterButtonVisibility", typeof( ClearFilterButtonVisibility ), typeof( FilterRow ),
      new FrameworkPropertyMetadata( ClearFilterButtonVisibility.Visible, FrameworkPropertyMetadataOptions.Inherits ) );

    // Milliseconds between a filter cell's change and the filter it sets.
    public int ApplyFilterDelay { get; set; } = 500;

    internal void DispatchFocusToCellEditor( Cell cell )
    {
      cell.MoveFocus( new System.Windows.Input.TraversalRequest( System.Windows.Input.FocusNavigationDirection.First ) );
    }

    internal void InvalidateRequerySuggested()
    {
      System.Windows.Input.CommandManager.InvalidateRequerySuggested();
    }

    protected override Cell CreateCell( ColumnBase column )
    {
      return new FilterCell();
    }

  }

  public partial class InsertionRow : DataRow
  {
  }

  // The list of a column's distinct values (AutoFilterColumn, of the grid's collection view) whose selected ones
  // are the auto-filter values of that field; its commands select all or none.
  public partial class AutoFilterControl : ListBox
  {
    public static readonly RoutedCommand SelectAllAutoFilterValues = new RoutedCommand( "SelectAllAutoFilterValues", typeof( AutoFilterControl ) );
    public static readonly RoutedCommand ClearAutoFilterValues = new RoutedCommand( "ClearAutoFilterValues", typeof( AutoFilterControl ) );

    public static readonly DependencyProperty AutoFilterColumnProperty = DependencyProperty.Register( "AutoFilterColumn", typeof( ColumnBase ), typeof( AutoFilterControl ),
      new FrameworkPropertyMetadata( null, ( d, e ) => ( ( AutoFilterControl )d ).Refresh() ) );

    public AutoFilterControl()
    {
      this.SelectionMode = SelectionMode.Multiple;
      this.CommandBindings.Add( new CommandBinding( SelectAllAutoFilterValues, ( s, e ) => this.SelectAll(), this.OnCanExecute ) );
      this.CommandBindings.Add( new CommandBinding( ClearAutoFilterValues, ( s, e ) => this.UnselectAll(), this.OnCanExecute ) );
      this.Loaded += ( s, e ) => this.Refresh();
    }

    public ColumnBase AutoFilterColumn
    {
      get { return ( ColumnBase )GetValue( AutoFilterColumnProperty ); }
      set { SetValue( AutoFilterColumnProperty, value ); }
    }

    private DataGridCollectionViewBase CollectionView
    {
      get
      {
        var dataGridContext = DataGridControl.GetDataGridContext( this );
        return ( dataGridContext != null ) ? dataGridContext.ItemsSourceCollection as DataGridCollectionViewBase : null;
      }
    }

    private void OnCanExecute( object sender, CanExecuteRoutedEventArgs e )
    {
      e.CanExecute = ( m_values != null );
    }

    // Distinct values listed, the field's auto-filter values selected.
    private void Refresh()
    {
      var view = this.CollectionView;
      var column = this.AutoFilterColumn;
      m_values = null;

      if( view == null || column == null )
      {
        this.ItemsSource = null;
        return;
      }

      view.RefreshDistinctValuesForField( view.ItemProperties[ column.FieldName ] );
      var distinctValues = view.DistinctValues[ column.FieldName ];
      this.ItemsSource = distinctValues;

      var values = view.GetAutoFilterValues( column.FieldName );
      foreach( var value in values.Cast<object>().Where( distinctValues.Contains ).ToList() )
        this.SelectedItems.Add( value );

      m_values = values;
    }

    protected override void OnSelectionChanged( SelectionChangedEventArgs e )
    {
      base.OnSelectionChanged( e );

      if( m_values == null )
        return;

      foreach( var item in e.RemovedItems )
        m_values.Remove( item );

      foreach( var item in e.AddedItems )
      {
        if( !m_values.Contains( item ) )
          m_values.Add( item );
      }
    }

    private IList m_values;
  }

  public class RowPresenter : ContentPresenter
  {
    public Row Row
    {
      get { return this.Content as Row; }
      set { this.Content = value; }
    }
  }

  public class GroupNameCountPair
  {
    public GroupNameCountPair( object name, int itemCount )
    {
      this.Name = name;
      this.ItemCount = itemCount;
    }

    public object Name { get; private set; }
    public int ItemCount { get; private set; }
  }

  // Makes and keeps the item containers of a grid, over the control's own generator.
  internal sealed class CustomItemContainerGenerator : ICustomItemContainerGenerator
  {
    internal CustomItemContainerGenerator( DataGridControl dataGridControl )
    {
      m_dataGridControl = dataGridControl;
      m_dataGridControl.ItemContainerGenerator.ItemsChanged += ( s, e ) => this.ItemsChanged?.Invoke( this, new CustomGeneratorChangedEventArgs() );
    }

    private IItemContainerGenerator Generator { get { return m_dataGridControl.ItemContainerGenerator; } }

    public bool IsRecyclingEnabled { get; set; }
    public int ItemCount { get { return m_dataGridControl.Items.Count; } }
    public GeneratorStatus Status { get { return m_dataGridControl.ItemContainerGenerator.Status; } }
    internal HeaderFooterGeneratorNode Header { get; set; }
    internal HeaderFooterGeneratorNode Footer { get; set; }

    public IEnumerable<object> RealizedItems
    {
      get
      {
        return m_dataGridControl.Items.Cast<object>().Where( item => this.ContainerFromItem( item ) != null );
      }
    }

    public event EventHandler<CustomGeneratorChangedEventArgs> ItemsChanged;

    public DependencyObject ContainerFromItem( object item )
    {
      return m_dataGridControl.ItemContainerGenerator.ContainerFromItem( item );
    }

    public object ItemFromContainer( DependencyObject container )
    {
      return m_dataGridControl.ItemContainerGenerator.ItemFromContainer( container );
    }

    public GeneratorPosition GeneratorPositionFromIndex( int itemIndex ) { return this.Generator.GeneratorPositionFromIndex( itemIndex ); }
    public IDisposable StartAt( GeneratorPosition position, GeneratorDirection direction, bool allowStartAtRealizedItem ) { return this.Generator.StartAt( position, direction, allowStartAtRealizedItem ); }
    public DependencyObject GenerateNext( out bool isNewlyRealized ) { return this.Generator.GenerateNext( out isNewlyRealized ); }
    public void Remove( GeneratorPosition position, int count ) { this.Generator.Remove( position, count ); }
    public int GetRealizedIndexForContainer( DependencyObject container ) { return m_dataGridControl.ItemContainerGenerator.IndexFromContainer( container ); }

    internal IList<object> GetRealizedDataItems() { return this.RealizedItems.ToList(); }
    internal IList GetRealizedDataItemsForGroup( GroupGeneratorNode node ) { return ( node != null && node.UIGroup != null ) ? node.UIGroup.GetLeafItems().ToList() : new List<object>(); }
    internal bool IsGroupRealized( Group group ) { return group != null && group.Items != null && group.Items.Any( item => this.ContainerFromItem( item ) != null ); }
    internal Group GetGroupFromCollectionViewGroup( CollectionViewGroup group ) { return new Group( group, m_dataGridControl.DataGridContext ); }
    internal void CleanRecyclingCandidates() { }

    internal IEnumerable<StickyContainerGenerated> GenerateStickyHeaders( DependencyObject container, bool areHeadersSticky, bool areGroupHeadersSticky, bool areParentRowsSticky )
    {
      return Enumerable.Empty<StickyContainerGenerated>();
    }

    internal static DataItemDataProviderBase GetDataItemProperty( DependencyObject container )
    {
      return null;
    }

    private readonly DataGridControl m_dataGridControl;
  }

  internal sealed class HeaderFooterGeneratorNode
  {
    internal IList Items { get; set; }

    internal object GetAt( int index )
    {
      return this.Items[ index ];
    }
  }

  internal interface ICustomItemContainerGenerator
  {
    bool IsRecyclingEnabled { get; set; }
    int ItemCount { get; }
    DependencyObject ContainerFromItem( object item );
    object ItemFromContainer( DependencyObject container );
    GeneratorPosition GeneratorPositionFromIndex( int itemIndex );
    IDisposable StartAt( GeneratorPosition position, GeneratorDirection direction, bool allowStartAtRealizedItem );
    DependencyObject GenerateNext( out bool isNewlyRealized );
    void Remove( GeneratorPosition position, int count );
    int GetRealizedIndexForContainer( DependencyObject container );
  }

  public class CustomGeneratorChangedEventArgs : EventArgs
  {
  }

  public abstract class SpannedCellSelector
  {
    // Whether two neighbouring fragments make one spanned cell, and what that cell shows.
    public virtual bool CanMerge( SpannedCellFragment x, SpannedCellFragment y )
    {
      return ( x != null ) && ( y != null ) && object.Equals( x.Content, y.Content );
    }

    public virtual object SelectContent( IEnumerable<SpannedCellFragment> fragments )
    {
      var first = fragments.FirstOrDefault();
      return ( first != null ) ? first.Content : null;
    }
  }

  public class DataGridSelectionChangingEventArgs : CancelEventArgs
  {
  }

  public class DataGridSelectionChangedEventArgs : EventArgs
  {
    public IList<SelectionInfo> SelectionInfos { get; } = new List<SelectionInfo>();

  }

  // What a cell's editor binds to: the column and the binding of the edited content.
  public class CellEditorContext : DependencyObject
  {
    public static readonly DependencyProperty ParentColumnProperty = DependencyProperty.Register( "ParentColumn", typeof( ColumnBase ), typeof( CellEditorContext ) );

    public ColumnBase ParentColumn
    {
      get { return ( ColumnBase )GetValue( ParentColumnProperty ); }
      set { SetValue( ParentColumnProperty, value ); }
    }

    public BindingBase ContentBinding { get; set; }
  }

  internal class RequestSpannedCellClipEventArgs : EventArgs
  {
    internal RequestSpannedCellClipEventArgs( SpannedCell spannedCell, System.Windows.Media.Visual reference, Rect area )
    {
      this.SpannedCell = spannedCell;
      this.Reference = reference;
      this.Area = area;
      this.Clip = area;
    }

    internal SpannedCell SpannedCell { get; private set; }
    internal System.Windows.Media.Visual Reference { get; private set; }
    internal Rect Area { get; set; }
    internal Rect Clip { get; set; }

    internal Rect GetArea( System.Windows.Media.Visual reference )
    {
      if( reference == null || this.Reference == null || reference == this.Reference )
        return this.Area;

      return this.Reference.TransformToVisual( reference ).TransformBounds( this.Area );
    }
  }

  public abstract class ColumnCommand
  {
  }

  // The formats of a group header's text, for one item and for several.
  public class GroupHeaderFormat
  {
    public string SingleItemFormat { get; set; } = "{0} ({1} item)";
    public string MultipleItemsFormat { get; set; } = "{0} ({1} items)";
  }

  internal static class CollectionViewGroupExtensions
  {
    internal static int GetItemCount( this CollectionViewGroup group ) { return group.ItemCount; }
    internal static IEnumerable<object> GetItems( this CollectionViewGroup group ) { return group.Items; }

    internal static IEnumerator Concat( this IEnumerator first, IEnumerator second )
    {
      while( first.MoveNext() )
        yield return first.Current;

      if( second != null )
        while( second.MoveNext() )
          yield return second.Current;
    }
  }

  public class ColumnManagerRowConfiguration
  {
    public bool AllowColumnReorder { get; set; } = true;
  }

  public class DataGridItemsHost : Panel, ICustomVirtualizingPanel
  {
    // The children as a list of elements (the panel's own collection underneath).
    internal new IList<UIElement> Children
    {
      get
      {
        return m_children ?? ( m_children = new UIElementList( this.InternalChildren ) );
      }
    }

    void ICustomVirtualizingPanel.BringIntoView( int index )
    {
      this.BringIntoViewCore( index );
    }

    private IList<UIElement> m_children;

    private sealed class UIElementList : Collection<UIElement>
    {
      internal UIElementList( UIElementCollection children )
      {
        m_children = children;
        foreach( UIElement child in children )
          this.Items.Add( child );
      }

      protected override void InsertItem( int index, UIElement item ) { m_children.Insert( index, item ); base.InsertItem( index, item ); }
      protected override void RemoveItem( int index ) { m_children.RemoveAt( index ); base.RemoveItem( index ); }
      protected override void SetItem( int index, UIElement item ) { m_children.RemoveAt( index ); m_children.Insert( index, item ); base.SetItem( index, item ); }
      protected override void ClearItems() { m_children.Clear(); base.ClearItems(); }

      private readonly UIElementCollection m_children;
    }

    internal DataGridContext CachedRootDataGridContext { get { return ( this.ParentDataGridControl != null ) ? this.ParentDataGridControl.DataGridContext : null; } }
    internal bool DelayBringIntoView { get; set; }

    internal bool CanRecycleContainer( DependencyObject container )
    {
      var cell = container as Cell;
      return ( cell == null ) || cell.CanBeRecycled;
    }

    internal void InvalidateDescendantAutomationPeers()
    {
      var peer = System.Windows.Automation.Peers.UIElementAutomationPeer.FromElement( this );
      if( peer != null )
        peer.InvalidatePeer();
    }

    // The child of itemsHost that holds element.
    internal static UIElement GetItemsHostContainerFromElement( DataGridItemsHost itemsHost, DependencyObject element )
    {
      while( element != null )
      {
        var parent = System.Windows.Media.VisualTreeHelper.GetParent( element );
        if( parent == itemsHost )
          return element as UIElement;

        element = parent;
      }

      return null;
    }

    internal ICustomItemContainerGenerator CustomItemContainerGenerator { get; set; }
    internal DataGridControl ParentDataGridControl { get; set; }

    protected virtual void BringIntoViewCore( int index ) { }
    protected virtual void OnContainersRemoved( IList<DependencyObject> removedContainers ) { }
    protected virtual void OnItemsAdded() { }
    protected virtual void OnItemsRemoved( IList<DependencyObject> containers ) { }
    protected virtual void OnItemsReset() { }
    protected virtual void OnRecyclingCandidatesCleaned( IList<DependencyObject> recyclingCandidates ) { }
  }

  public partial class DataGridVirtualizingPanel : Panel
  {
  }

  public class PropertyDescription
  {
  }
}

namespace Xceed.Wpf.DataGrid
{
  // Scrolls a scroll viewer while the mouse drags near its edges (within AutoScrollThreshold of them).
  internal sealed class AutoScrollManager
  {
    internal AutoScrollManager( System.Windows.Controls.ScrollViewer scrollViewer )
    {
      this.ScrollViewer = scrollViewer;
    }

    internal System.Windows.Controls.ScrollViewer ScrollViewer { get; private set; }
    internal int AutoScrollThreshold { get; set; }
    internal bool IsStarted { get; private set; }

    internal void Start() { this.IsStarted = true; }
    internal void Stop() { this.IsStarted = false; }

    internal void HandleMove( Func<System.Windows.IInputElement, System.Windows.Point> getPosition )
    {
      if( !this.IsStarted )
        return;

      var p = getPosition( this.ScrollViewer );
      var size = this.ScrollViewer.RenderSize;
      int t = this.AutoScrollThreshold;

      if( p.Y < t ) this.ScrollViewer.LineUp();
      else if( p.Y > size.Height - t ) this.ScrollViewer.LineDown();

      if( p.X < t ) this.ScrollViewer.LineLeft();
      else if( p.X > size.Width - t ) this.ScrollViewer.LineRight();
    }
  }
}

namespace Xceed.Wpf.DataGrid
{
  public partial class DefaultDetailConfiguration : DependencyObject
  {
  }

  public partial class GroupConfiguration : DependencyObject
  {
  }

  public abstract class GroupConfigurationSelector
  {
  }

  // Selection ranges of a context: items by index.
  public struct SelectionRangeWithItems
  {
    /// <summary>
    /// Here a range holds one index and one item, unlike the library, where a range spans a start
    /// and an end index with the items between them.
    /// </summary>
    public SelectionRangeWithItems( int itemIndex, object item )
    {
      this.Index = itemIndex;
      this.Item = item;
    }

    public int Index { get; private set; }
    public object Item { get; private set; }

    public object GetItem( DataGridContext dataGridContext, int offset )
    {
      return ( offset == 0 ) ? this.Item : dataGridContext.Items.GetItemAt( this.Index + offset );
    }
  }

  internal sealed class SelectedItemsStore
  {
    internal int ItemsCount { get { return m_ranges.Count; } }

    internal SelectionRangeWithItems this[ int index ] { get { return m_ranges[ index ]; } }

    internal bool Contains( int itemIndex )
    {
      return m_ranges.Any( range => range.Index == itemIndex );
    }

    internal void Add( SelectionRangeWithItems range )
    {
      if( !this.Contains( range.Index ) )
        m_ranges.Add( range );
    }

    internal void Remove( SelectionRangeWithItems range )
    {
      m_ranges.RemoveAll( r => r.Index == range.Index );
    }

    internal void Clear()
    {
      m_ranges.Clear();
    }

    private readonly List<SelectionRangeWithItems> m_ranges = new List<SelectionRangeWithItems>();
  }

  // Changes the selection of a context's items, between Begin and End.
  internal sealed class SelectionManager
  {
    internal void Begin() { m_depth++; }
    internal void End( bool allowCancelingOfSelection, bool allowSynchronizeSelectionWithCurrent ) { m_depth--; }
    internal void End() { m_depth--; }

    internal void SelectJustThisItem( DataGridContext dataGridContext, int itemIndex, object item )
    {
      dataGridContext.SelectedItemsStore.Clear();
      this.SelectItems( dataGridContext, new SelectionRangeWithItems( itemIndex, item ) );
    }

    internal void SelectItems( DataGridContext dataGridContext, SelectionRangeWithItems range )
    {
      dataGridContext.SelectedItemsStore.Add( range );
      if( !dataGridContext.SelectedItems.Contains( range.Item ) )
        dataGridContext.SelectedItems.Add( range.Item );
    }

    internal void UnselectItems( DataGridContext dataGridContext, SelectionRangeWithItems range )
    {
      dataGridContext.SelectedItemsStore.Remove( range );
      dataGridContext.SelectedItems.Remove( range.Item );
    }

    private int m_depth;
  }

  public class SelectionInfo
  {
    public IList<object> AddedItems { get; } = new List<object>();
    public IList<object> RemovedItems { get; } = new List<object>();
  }

  internal sealed class ColumnStretchingManager
  {
    internal bool IsColumnStretchingDisabled { get; private set; }
    internal void DisableColumnStretching() { this.IsColumnStretchingDisabled = true; }
    internal bool ColumnStretchingCalculated { get; set; }
  }
}
