// Stand-in: DataGridContext, the state of one level of the grid (the master or a detail): its items, columns,
// current item and column, selection, merged headers and headers/footers. Plain: values stored, no detail
// generation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid
{
  public class DataGridContext : INotifyPropertyChanged
  {
    internal SelectedItemsStore SelectedItemsStore { get; } = new SelectedItemsStore();
    internal ColumnStretchingManager ColumnStretchingManager { get; } = new ColumnStretchingManager();
    internal ColumnVirtualizationManager ColumnVirtualizationManager { get; set; }
    public ReadOnlyColumnCollection ColumnChooserColumns { get { return this.VisibleColumns; } }
    public ColumnManagerRowConfiguration ColumnManagerRowConfiguration { get; } = new ColumnManagerRowConfiguration();
    public ObservableCollection<GroupLevelDescription> GroupLevelDescriptions { get; } = new ObservableCollection<GroupLevelDescription>();
    public SpannedCellConfigurationSelector SpannedCellConfigurationSelector { get; set; }
    public SpannedCellSelector SpannedCellSelector { get; set; }
    public SpannedCellConflictResolutionMode SpannedCellConflictResolutionMode { get; set; }
    public Cell CurrentCell { get; internal set; }

    public bool AreDetailsExpanded( object item ) { return m_expandedItems.Contains( item ); }
    public void ExpandDetails( object item ) { m_expandedItems.Add( item ); }
    public void CollapseDetails( object item ) { m_expandedItems.Remove( item ); }

    /// <summary>
    /// Always null in this stub, unlike the library, which gives the detail's context for an
    /// expanded item.
    /// </summary>
    internal DataGridContext GetChildContext( object parentItem, DetailConfiguration detailConfiguration )
    {
      return null;
    }

    /// <summary>
    /// Always null in this stub, even for grouped data, where the library gives the group that
    /// holds the item.
    /// </summary>
    public Group GetGroupFromItem( object item )
    {
      return null;
    }

    // Puts column right after previousColumn (same parent), or first under parent.
    internal void MoveColumnAfter( ColumnBase column, ColumnBase previousColumn )
    {
      this.MoveColumn( column, ( previousColumn != null ) ? previousColumn.VisiblePosition + 1 : 0 );
    }

    internal void MoveColumnUnder( ColumnBase column, ColumnBase parent )
    {
      var merged = parent as MergedColumn;
      if( merged != null && !merged.ChildColumns.Contains( column ) )
        merged.ChildColumns.Add( column );
    }

    private void MoveColumn( ColumnBase column, int position )
    {
      var ordered = this.Columns.Where( c => c != column ).OrderBy( c => c.VisiblePosition ).ToList();
      ordered.Insert( Math.Min( position, ordered.Count ), column );
      for( int i = 0; i < ordered.Count; i++ )
        ordered[ i ].VisiblePosition = i;
    }

    private readonly HashSet<object> m_expandedItems = new HashSet<object>();

    internal DataGridContext( DataGridControl dataGridControl, DataGridContext parentDataGridContext, DetailConfiguration sourceDetailConfiguration, ColumnCollection columns )
    {
      this.DataGridControl = dataGridControl;
      this.ParentDataGridContext = parentDataGridContext;
      this.SourceDetailConfiguration = sourceDetailConfiguration;
      this.Columns = columns;
      this.VisibleColumns = new ReadOnlyColumnCollection( columns );
      this.ColumnManager = new ColumnHierarchyManager( columns );
    }

    public DataGridControl DataGridControl { get; private set; }
    public DataGridContext ParentDataGridContext { get; private set; }
    internal DetailConfiguration SourceDetailConfiguration { get; private set; }
    public ColumnCollection Columns { get; private set; }
    public ReadOnlyColumnCollection VisibleColumns { get; private set; }
    internal ColumnHierarchyManager ColumnManager { get; private set; }
    public MergedHeaderCollection MergedHeaders { get; } = new MergedHeaderCollection();
    public ObservableCollection<DataTemplate> Headers { get; } = new ObservableCollection<DataTemplate>();
    public ObservableCollection<DataTemplate> Footers { get; } = new ObservableCollection<DataTemplate>();
    public IList<object> SelectedItems { get; } = new ObservableCollection<object>();
    internal double CompensationOffset { get; set; }
    public DetailConfigurationCollection DetailConfigurations { get; } = new DetailConfigurationCollection();
    public object ParentItem { get; internal set; }

    public CollectionView Items
    {
      get
      {
        return this.DataGridControl.Items;
      }
    }

    public IEnumerable ItemsSourceCollection
    {
      get
      {
        return this.DataGridControl.ItemsSource;
      }
    }

    public ViewBase View
    {
      get
      {
        return this.DataGridControl.View;
      }
    }

    internal CustomItemContainerGenerator CustomItemContainerGenerator
    {
      get
      {
        return this.DataGridControl.CustomItemContainerGenerator;
      }
    }

    public object CurrentItem
    {
      get { return m_currentItem; }
      set { m_currentItem = value; this.OnPropertyChanged( "CurrentItem" ); }
    }

    public ColumnBase CurrentColumn
    {
      get { return m_currentColumn; }
      set { m_currentColumn = value; this.OnPropertyChanged( "CurrentColumn" ); }
    }

    public object GetItemFromContainer( DependencyObject container )
    {
      var row = container as Row;
      if( row != null && row.DataContext != null )
        return row.DataContext;

      return this.DataGridControl.ItemContainerGenerator.ItemFromContainer( container );
    }

    public DependencyObject GetContainerFromItem( object item )
    {
      return this.DataGridControl.ItemContainerGenerator.ContainerFromItem( item );
    }

    /// <summary>
    /// Only the item and column are stored; the focus, cancel, selection and scroll arguments are
    /// ignored here, unlike the library.
    /// </summary>
    internal void SetCurrent( object item, Row containerRow, int? sourceDataItemIndex, ColumnBase column, bool forceFocus, bool isCancelable, bool synchronizeSelectionWithCurrent, AutoScrollCurrentItemSourceTriggers trigger )
    {
      this.CurrentItem = item;
      this.CurrentColumn = column;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged( string name )
    {
      this.PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( name ) );
    }

    private object m_currentItem;
    private ColumnBase m_currentColumn;
  }
}
