/*
 * Base peer for grid rows that follows the column manager of the current data grid context and
 * calls `OnVisibleColumnsChanged` when the manager is replaced or reports a layout change.
 */
using System;
using System.Windows.Automation.Peers;

namespace Xceed.Wpf.DataGrid.Automation
{
	public abstract class RowBaseAutomationPeer : ContextualDataGridElementAutomationPeer
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="RowBaseAutomationPeer"/> class.
		/// </summary>
		protected RowBaseAutomationPeer( System.Windows.FrameworkElement owner )
			: base( owner )
		{
		}

		#endregion

		#region AutomationPeer Overrides

		protected override void OnDataGridContextChanged( DataGridContext oldValue, DataGridContext newValue )
		{
			base.OnDataGridContextChanged( oldValue, newValue );

			var oldValueManager = oldValue?.ColumnManager;
			var newValueManager = newValue?.ColumnManager;

			// Work is done only when the manager really changes: the listener moves from old to
			// new, then subclasses recompute their column-based values.
			if ( oldValueManager != newValueManager )
			{
				if ( oldValueManager != null )
				{
					ColumnsLayoutChangedEventManager.RemoveListener( oldValueManager, this );
				}

				if ( newValueManager != null )
				{
					ColumnsLayoutChangedEventManager.AddListener( newValueManager, this );
				}

				OnVisibleColumnsChanged();
			}
		}

		/// <summary>
		/// Hook for subclasses; it does nothing here.
		/// </summary>
		protected virtual void OnVisibleColumnsChanged()
		{
		}

		#endregion

		#region WeakEventListenerBase Overrides

		protected override bool OnReceiveWeakEvent( Type managerType, object sender, EventArgs e )
		{
			bool didHandle = base.OnReceiveWeakEvent( managerType, sender, e );

			if( typeof( ColumnsLayoutChangedEventManager ) == managerType )
			{
				var context = this.DataGridContext;

				// Only layout changes from the current context's manager count; events from a
				// manager the row has left are ignored.
				if( context != null && context.ColumnManager == sender )
				{
					OnVisibleColumnsChanged();
				}
			}
			else
			{
				return didHandle;
			}

			// Every ColumnsLayoutChangedEventManager event is reported as handled; other event
			// types return the base result.
			return true;
		}

		#endregion
	}
}
