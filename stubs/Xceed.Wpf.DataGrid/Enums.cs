// Stand-in: the grid core's enums that 029 reads (modes, placements, directions), values from their callers.
namespace Xceed.Wpf.DataGrid
{
  public enum AutoFilterMode { None, And, Or }
  public enum FilterCriteriaMode { None, And, Or }
  [System.Flags]
  public enum AdvancedFilterMode { None = 0, WithAutoFilter = 1, Always = 3 }
  public enum ClearFilterButtonVisibility { Visible, Collapsed, Auto }
  public enum CellLabelPlacement { None, Left, Right, Top, Bottom }
  public enum CellSpanningDirection { None, Row, Column, Both }
  public enum ColumnDraggableStatus { Draggable, FirstUndraggable, LastUndraggable }
  public enum ColumnStretchMode { None, All, First, Last }
  public enum ColumnWidthUnitType { Pixel, Star }
  public enum RowType { Other, ColumnManagerRow, MergedColumnManagerRow, FilterRow, GroupByRow, HierarchicalGroupByRow, GroupHeaderRow, InsertionRow, StatRow }
  public enum SpannedCellConflictResolutionMode { RowFirst, ColumnFirst }
  public enum MergedColumnEditorDataItemType { Column, MergedColumn, NoColumn, NoMergedColumn, OrphanGroup, InsertionRoot, InsertionLeaf }
  public enum PropertyRouteSegmentType { Self, Property, Indexer, Other }
  public enum SortDirection { None, Ascending, Descending }
  public enum NavigationBehavior { None, RowOnly, RowOrCell, CellOnly }
  [System.Flags]
  public enum AutoScrollCurrentItemSourceTriggers { None = 0, FocusChanged = 1, CurrentChanged = 2, ItemsSourceChanged = 4 }
}

namespace Xceed.Wpf.DataGrid.Print
{
  public enum PagePrintOrder { Vertical, Horizontal }
}

namespace Xceed.Wpf.DataGrid.Views
{
  public enum ViewPropertyMode { None, ViewOnly, Routed, RoutedNoFallback }
}
