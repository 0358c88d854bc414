/*
 * Internal tab strip options: where content sits, how tabs fit, and which kind of strip.
 */
namespace Xceed.DockingWindows.TabStrip
{
	#region Internal Enumerations (3)

	internal enum ContentPosition
	{
		Top, 
		Bottom
	} 

	internal enum FitMode
	{
		Clip,
		Shrink,
		Scroll
	} 

	internal enum TabStripKind
	{	
		TabbedMdi,
		DockedWindowGroup,
		AutoHideAnchor
	}

	#endregion Internal Enumerations
}
