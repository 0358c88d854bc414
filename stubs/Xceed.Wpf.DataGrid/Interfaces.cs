// Stand-in: the grid core's interfaces that 029 implements or calls (spanned cells, virtual lists, printing
// pages, logical parents, automation rows), members taken from their implementers and callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Xceed.Utils.Collections;
using Xceed.Wpf.DataGrid.Automation;
using Xceed.Wpf.DataGrid.Print;

namespace Xceed.Wpf.DataGrid
{
  internal interface IVirtualList : IList<object>, IList, System.Collections.Specialized.INotifyCollectionChanged, INotifyPropertyChanged
  {
    void NotifyCollectionChanged( System.Collections.Specialized.NotifyCollectionChangedEventArgs e );
    void NotifyPropertyChanged( PropertyChangedEventArgs e );
  }

  internal interface IVirtualListItem
  {
    object Item { get; }
  }

  internal interface IVirtualItemInfo
  {
  }

  internal interface IVirtualListSource
  {
    IEnumerable<object> GetAllLeafItems( IVirtualList source );
    IEnumerable<object> GetItems( IVirtualList source );
    IEnumerable<object> GetLeafItems( IVirtualList source );
    IVirtualItemInfo GetLeafItemInfo( IVirtualList source, object item );
    bool Contains( IVirtualList source, object item );
    bool ContainsLeaf( IVirtualList source, object item );
    int GetCount( IVirtualList source );
    int GetIndexOf( IVirtualList source, object item );
    int GetIndexOfLeaf( IVirtualList source, object item );
    int GetLeafCount( IVirtualList source );
    int GetStartIndexOf( IVirtualList source );
    object GetItemAt( IVirtualList source, int index );
    object GetItemAt( IVirtualList source, int index, out IDisposable itemLock );
    object GetLeafItemAt( IVirtualList source, int index );
    object GetLeafItemAt( IVirtualList source, int index, out IDisposable itemLock );
    void CommitAll( IVirtualList source );
    void GetDistinctValues( IVirtualList source, ObservableHashList distinctValues, DataGridItemPropertyBase itemProperty );
    void Refresh( IVirtualList source );
    void RefreshAll( IVirtualList source );
  }

  internal interface ISpannedCellHost
  {
    ISpannedCellHostChannel Channel { get; set; }
    ISpannedCell CreateCell();
    void AddCell( ISpannedCell cell );
    void DestroyCell( ISpannedCell cell );
    void RemoveCell( ISpannedCell cell );
    void ScheduleUpdate();
  }

  internal interface ISpannedCellHostChannel
  {
    void Close();
    void UpdateCells();
  }

  internal interface ISpannedCell
  {
    ICollection<SpannedCellFragment> Fragments { get; }
    ISpannedCellConfiguration Configuration { get; set; }
    UIElement Container { get; }
    object Content { get; set; }
    void InvalidateLayout();
  }

  public interface ISpannedCellConfiguration : INotifyPropertyChanged
  {
    DataTemplate ContentTemplate { get; }
    DataTemplateSelector ContentTemplateSelector { get; }
    string ContentStringFormat { get; }
    HorizontalAlignment? HorizontalContentAlignment { get; }
    VerticalAlignment? VerticalContentAlignment { get; }
  }

  internal interface ISpannedCellFragment
  {
    Cell Element { get; }
    CellSpanningDirection Direction { get; }
    ISpannedCellFragmentChannel Channel { get; set; }
  }

  internal interface ISpannedCellFragmentChannel
  {
    void InvalidateContent();
    void InvalidateDirection();
    void InvalidateLayout();
    void Close();
  }

  internal interface ILogicalParent
  {
    void AddLogicalChild( object child );
    void RemoveLogicalChild( object child );
  }

  internal interface IDeferableScrollInfoRefresh
  {
    IDisposable DeferScrollInfoRefresh( Orientation orientation );
  }

  internal interface IAutoScrollerProvider
  {
    AutoScroller CreateAutoScroller( ScrollViewer scrollViewer );
  }

  internal interface IPrintInfo
  {
    double GetPageRightOffset( double horizontalOffset, double viewportWidth );
    void UpdateElementVisibility( double horizontalOffset, double viewportWidth );
    void RestoreElementVisibility();
  }

  internal interface IPrintPageInit
  {
    void PreparePage();
    void RestorePage();
    void UpdatePage();
  }

  internal interface IMergedColumnEditorTreeNode : IBinaryTreeNode<MergedColumnEditorDataItem>
  {
    new MergedColumnEditorTree Children { get; }
    IBinaryTree<MergedColumnEditorDataItem> Tree { get; }
  }
}
