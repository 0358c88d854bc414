namespace Xceed.DockingWindows.TabbedMdi
{
  /// <summary>
  /// Which side of a tab group its tab strip sits on.
  /// </summary>
  public enum MdiTabStripAlignment
  {
    Top,
    Bottom
  }

  /// <summary>
  /// One handler type per event, each taking its own event-args class.
  /// </summary>
  public delegate void AddingGroupEventHandler( object sender, AddingGroupEventArgs e );

  public delegate void GroupAddedEventHandler( object sender, GroupAddedEventArgs e );

  public delegate void RemovingGroupEventHandler( object sender, RemovingGroupEventArgs e );

  public delegate void GroupRemovedEventHandler( object sender, GroupRemovedEventArgs e );

  public delegate void GroupSelectedEventHandler( object sender, GroupSelectedEventArgs e );

  public delegate void FormSelectedEventHandler( object sender, FormSelectedEventArgs e );

  public delegate void ShowingMenuEventHandler( object sender, ShowingMenuEventArgs e );
}
