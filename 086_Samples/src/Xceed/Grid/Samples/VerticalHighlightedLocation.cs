namespace Xceed.Grid.Samples
{
  /// <summary>
  /// The vertical region of the grid under the mouse, as HotTrackGridControl reports it.
  /// </summary>
  public enum VerticalHighlightedLocation
  {
    None,
    GroupMargin,
    RowSelectorPane,
    FixedColumns
  }
}
