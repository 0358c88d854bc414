/*
 * Internal handler signatures for splitter-move and tool-window events, each taking a sender and
 * typed arguments.
 */
namespace Xceed.DockingWindows
{
	#region Internal Delegates (2)

	internal delegate void SplitterMovedEventHandler(object sender, SplitterMovedEventArgs e);
	
	internal delegate void ToolWindowEventHandler(object sender,ToolWindowEventArgs e);

	#endregion Internal Delegates
}
