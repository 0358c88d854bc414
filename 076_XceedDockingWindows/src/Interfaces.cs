/*
 * Internal docking contracts: a dock target tests a mouse point for a control and side to dock to;
 * a dockable item docks, floats and hears when a drag begins and ends; a host exposes its tool
 * windows and the selected one.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Xceed.DockingWindows
{
	#region Internal Interfaces (3)

	internal interface IDockTarget
	{
		#region Public Methods (1)

		/// <summary>
		/// The ref parameter lets an implementation change the caller's control, and C# requires
		/// the out position to be assigned on every return.
		/// </summary>
		bool IsDockingPoint( Point mousePosition, ref Control dockTarget, out DockPosition dockPosition );

		#endregion

		#region Public Properties (1)

		DockLayoutManager DockLayoutManager
		{
			get;
		}

		#endregion
	} 

	internal interface IDockable
	{
		#region Public Methods (5)

		void DockTo( ToolWindow targetWindow, DockPosition position );

		void DockTo( DockTargetHost targetHost, DockPosition position );

		bool CanDockTo( Control target );

		void DockDefault();

		void Float( Rectangle screenBounds );

		#endregion

		#region Public Properties (3)

		bool DragCanDock
		{
			get;
		}

		bool DragCanFloat
		{
			get;
		}

		Rectangle FloatingWindowBounds
		{
			get;
		}

		#endregion

		#region Drag Notification Methods (2)

		void DragBegan();

		void DragEnded();

		#endregion
	} 

	internal interface IToolWindowHost
	{
		#region Public Properties (2)

		ToolWindow SelectedToolWindow
		{
			get;
			set;
		}

		ToolWindowCollection ToolWindows
		{
			get;
		}

		#endregion Public Properties
	} 

	#endregion Internal Interfaces
}
