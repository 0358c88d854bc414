using System.ComponentModel.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Xceed.DockingWindows
{
	#region Public Enumerations (3)

	/// <summary>
	/// Indicates which part of another ToolWindow the ToolWindow was docked to, or
	/// that the ToolWindow has been docked to the containing form.
	/// </summary>
	/// <seealso cref="ToolWindow.DockingState"/>
	/// <seealso cref="ToolWindow.DockPosition"/>
	public enum DockPosition
	{
		/// <summary>
		/// Left through Bottom name a side of the target; Group is the only value that is not a
		/// side. Values number from 0 in declaration order, so reordering changes any cast or
		/// stored value.
		/// </summary>
		Left,
		Top,
		Right,
		Bottom,
		Group
	} 

	/// <summary>
	/// Indicates which container within a Docking Window Layout Manager should be
	/// the target of a ToolWindow.DockTo( DockTargetHost ) call.
	/// </summary>
	public enum DockTargetHost
	{
		/// <summary>
		/// Used only by the DockTo(DockTargetHost, DockPosition) overload; the other overload names
		/// a ToolWindow as its target.
		/// </summary>
		DockHost,
		ClientHost
	} 

	/// <summary>
	/// Indicates whether the ToolWindow is floating, docked, or pinned, with the auto-hide feature
	/// enabled.
	/// </summary>
	/// <seealso cref="ToolWindow.DockingState"/>
	public enum ToolWindowState
	{
		/// <summary>
		/// The window is floating, above the Docking Window Manager container.
		/// </summary>
		Floating,

		/// <summary>
		/// The window is docked to a target, and placed within the Docking Window Manager container.
		/// </summary>
		Docked,

		/// <summary>
		/// The window is placed in the AutoHide state, and is swapped in when the user
		/// hovers over the point where it is anchored (using a ToolWindowCollection.ToolWindowTabStrip
		/// object, normally).
		/// </summary>
		AutoHide,

		/// <summary>
		/// ToolWindow is MDI, meaning that it is rendered as a ToolWindowTab
		/// inside of a DocumentTabbedMdiToolWindow object.
		/// </summary>
		Mdi
	}

	#endregion Public Enumerations
}
