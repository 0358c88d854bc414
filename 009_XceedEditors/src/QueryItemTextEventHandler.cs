namespace Xceed.Editors
{
  /// <summary>
  /// Represents the method that will handle the QueryItemText event.
  /// </summary>
  /// <param name="sender">The object that raises the event.</param>
  /// <param name="e">A QueryItemTextEventArgs containing the event data.</param>
	public delegate void QueryItemTextEventHandler(object sender, QueryItemTextEventArgs e);
}
