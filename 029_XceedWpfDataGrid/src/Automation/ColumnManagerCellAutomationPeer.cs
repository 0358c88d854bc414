/*
 * Exposes a data grid column header cell to UI Automation as a header item that can be invoked or
 * toggled to sort and resized in width. The peer tracks the column its owner cell belongs to:
 * `Initialize` and owner property changes call `RefreshColumn`, and the column's change callback
 * moves the weak property-change listener to the new column. That same callback refreshes the
 * automation id, the cached column index and the toggle state. Later changes to the column's title
 * or sort direction reach `OnReceiveWeakEvent`, which refreshes the peer or the toggle state.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

namespace Xceed.Wpf.DataGrid.Automation
{
	public class ColumnManagerCellAutomationPeer : DataGridElementAutomationPeer, IInvokeProvider, IToggleProvider, ITransformProvider
	{
		#region Static Read-Only Fields

		/// <summary>
		/// Holds the column copied from the owner cell's `ParentColumn`; its change callback
		/// rewires listeners and recomputes every value derived from the column.
		/// </summary>
		private static readonly DataGridAutomationProperty ColumnProperty = DataGridAutomationPropertyManager.Register<ColumnBase>( new DataGridAutomationPropertyMetadata( new DataGridAutomationPropertyMetadataOptions( true, false ), OnColumnChanged ) );
		/// <summary>
		/// Defaults to -1, the value also used when no visible index can be found.
		/// </summary>
		private static readonly DataGridAutomationProperty ColumnIndexProperty = DataGridAutomationPropertyManager.Register<int>( -1, new DataGridAutomationPropertyMetadata( new DataGridAutomationPropertyMetadataOptions( true, false ) ) );
		/// <summary>
		/// Linked to the Toggle pattern's `ToggleState` identifier and starts as `Off` until the
		/// first refresh reads the column's sort direction.
		/// </summary>
		private static readonly DataGridAutomationProperty ToggleStateProperty = DataGridAutomationPropertyManager.Register<ToggleState>( ToggleState.Off, new DataGridAutomationPropertyMetadata( new DataGridAutomationPropertyMetadataOptions( TogglePatternIdentifiers.ToggleStateProperty ) ) );

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ColumnManagerCellAutomationPeer"/> class.
		/// </summary>
		public ColumnManagerCellAutomationPeer( ColumnManagerCell owner )
			: base( owner )
		{
		}

		#endregion

		#region Column Property

		protected ColumnBase Column
		{
			get
			{
				return ( ColumnBase )GetValue( ColumnProperty );
			}
			private set
			{
				SetValue( ColumnProperty, value );
			}
		}

		/// <summary>
		/// Unsubscribes from the old column before refreshing and subscribes to the new one last,
		/// so the peer never listens to two columns at once; a null on either side just skips that
		/// step.
		/// </summary>
		protected virtual void OnColumnChanged( ColumnBase oldValue, ColumnBase newValue )
		{
			if( oldValue != null )
			{
				PropertyChangedEventManager.RemoveListener( oldValue, this, string.Empty );
			}

			RefreshAutomationId();
			RefreshColumnIndex();
			RefreshToggleState();

			if( newValue != null )
			{
				PropertyChangedEventManager.AddListener( newValue, this, string.Empty );
			}
		}

		/// <summary>
		/// Property-change callback for `ColumnProperty`; it ignores senders that are not this peer
		/// type and forwards the typed old and new columns to the virtual overload.
		/// </summary>
		private static void OnColumnChanged( AutomationPeer sender, DataGridAutomationPropertyChangedEventArgs e )
		{
			var peer = sender as ColumnManagerCellAutomationPeer;

			if( peer == null )
				return;

			peer.OnColumnChanged( ( ColumnBase )e.OldValue, ( ColumnBase )e.NewValue );
		}

		#endregion

		#region ColumnIndex Property

		private int ColumnIndex
		{
			get
			{
				return ( int )GetValue( ColumnIndexProperty );
			}
			set
			{
				SetValue( ColumnIndexProperty, value );
			}
		}

		#endregion

		#region ToggleState Property

		private ToggleState ToggleState
		{
			get
			{
				return ( ToggleState )GetValue( ToggleStateProperty );
			}
			set
			{
				SetValue( ToggleStateProperty, value );
			}
		}

		#endregion

		#region DataGridElementAutomationPeer Overrides

		protected override object GetPatternOverride( PatternInterface patternInterface )
		{
			// The cell answers the Invoke, Toggle and Transform patterns itself; every other
			// pattern is left to the base peer.
			if( ( patternInterface == PatternInterface.Invoke ) || ( patternInterface == PatternInterface.Toggle ) || ( patternInterface == PatternInterface.Transform ) )
			{
				return this;
			}

			return base.GetPatternOverride( patternInterface );
		}

		protected override bool IsContentElementOverride()
		{
			return false;
		}

		protected override AutomationControlType GetAutomationControlTypeOverride()
		{
			return AutomationControlType.HeaderItem;
		}

		protected override string GetNameOverride()
		{
			var title = Column?.Title;
			// With no column or no title the name is empty; otherwise the title object is
			// formatted with the current culture.
			return title == null ? string.Empty : string.Format( CultureInfo.CurrentCulture, "{0}", title );
		}

		protected override string GetItemStatusOverride()
		{
			var itemStatus = base.GetItemStatusOverride();

			// The base status wins when it is non-empty; otherwise the status is the column index
			// as an invariant string, for example "3" for the fourth visible column or "-1" when
			// unresolved.
			return string.IsNullOrEmpty( itemStatus )
				? ( ColumnIndex.ToString( CultureInfo.InvariantCulture ) )
				: itemStatus;
		}

		protected override string GetAutomationIdOverride()
		{
			var automationId = base.GetAutomationIdOverride();

			if( !string.IsNullOrEmpty( automationId ) )
				return automationId;

			var column = Column;

			if( column != null )
			{
				// For a column whose FieldName is "Price" this yields "Cell_Price"; an explicit
				// base id takes priority.
				return ( string.Format( "Cell_{0}", column.FieldName ) );
			}

			return ( string.Empty );
		}

		#endregion

		#region DataGridElementAutomationPeer Overrides

		protected override void Initialize()
		{
			base.Initialize();

			// Sets `Column` from the owner; the `ColumnProperty` change callback then does the
			// listener and refresh work.
			RefreshColumn();
		}

		#endregion

		#region ElementAutomationPeer Overrides

		protected override void OnOwnerPropertyChanged( PropertyChangedEventArgs e )
		{
			base.OnOwnerPropertyChanged( e );

			var property = e.PropertyName;

			// An empty property name means any property may have changed, so the column is re-read
			// in that case as well.
			if( string.IsNullOrEmpty( property ) || ( property == Cell.ParentColumnProperty.Name ) )
			{
				RefreshColumn();
			}
		}

		#endregion

		#region WeakEventListenerBase Overrides

		protected override bool OnReceiveWeakEvent( Type managerType, object sender, EventArgs e )
		{
			bool didHandle = base.OnReceiveWeakEvent( managerType, sender, e );

			if( typeof( PropertyChangedEventManager ) == managerType )
			{
				// Only events from the current column are acted on; events from a column the peer
				// already left are ignored.
				if( sender == Column )
				{
					var property = ( ( PropertyChangedEventArgs )e ).PropertyName;

					if( string.IsNullOrEmpty( property ) || ( property == ColumnBase.TitleProperty.Name ) )
					{
						this.RefreshPeer();
					}

					if( string.IsNullOrEmpty( property ) || ( property == ColumnBase.SortDirectionProperty.Name ) )
					{
						// The sort direction drives the toggle state, so any sort change must be
						// reflected here.
						RefreshToggleState();
					}
				}
			}
			else
			{
				return didHandle;
			}

			// Every PropertyChangedEventManager event is reported as handled, even when its sender
			// is not the current column; other event types return the base result.
			return true;
		}

		#endregion

		/// <summary>
		/// Returns the column's position in the context's visible columns, or -1 when there is no
		/// context, no column, or the column is not visible.
		/// </summary>
		internal virtual int GetNewColumnIndex()
		{
			// This doesn't give the correct result for the MergedColumnManagerCell (see MergedColumnManagerCellAutomationPeer.GetNewColumnIndex).
			var parentDataGridControl = DataGridControl.GetDataGridContext( Owner );
			var column = Column;

			if( ( parentDataGridControl != null ) && ( column != null ) )
			{
				return parentDataGridControl.VisibleColumns.IndexOf( column );
			}

			return -1;
		}

		private void RefreshColumn()
		{
			Column = ( ( Cell )Owner ).ParentColumn;
		}

		private void RefreshColumnIndex()
		{
			ColumnIndex = GetNewColumnIndex();
		}

		private void RefreshToggleState()
		{
			var column = Column;
			// A missing column is treated as unsorted.
			SortDirection sortDirection = ( column != null ) ? column.SortDirection : SortDirection.None;

			// Any sort direction other than None counts as On, so ascending and descending both
			// report On.
			ToggleState = ( sortDirection != SortDirection.None ) ? ToggleState.On : ToggleState.Off;
		}

		#region IInvokeProvider Members

		/// <summary>
		/// Sorts through the owner cell with a true argument; `Toggle` routes here too, so both
		/// patterns share one action.
		/// </summary>
		void IInvokeProvider.Invoke()
		{
			( ( ColumnManagerCell )Owner ).DoSort( true );
		}

		#endregion

		#region IToggleProvider Members

		ToggleState IToggleProvider.ToggleState
		{
			get
			{
				return ToggleState;
			}
		}

		void IToggleProvider.Toggle()
		{
			( ( IInvokeProvider )this ).Invoke();
		}

		#endregion

		#region ITransformProvider Members

		bool ITransformProvider.CanMove
		{
			get
			{
				return false;
			}
		}

		bool ITransformProvider.CanResize
		{
			get
			{
				return true;
			}
		}

		bool ITransformProvider.CanRotate
		{
			get
			{
				return false;
			}
		}

		void ITransformProvider.Move( double x, double y )
		{
		}

		/// <summary>
		/// Only the width is forwarded to the owner's resize; the height argument is ignored, and
		/// without a column nothing happens.
		/// </summary>
		void ITransformProvider.Resize( double width, double height )
		{
			// Since the control are now always the same height, only the width
			// can be modified by clients.

			var column = Column;

			if( column == null )
				return;

			( ( ColumnManagerCell )Owner ).DoResize( width, column );
		}

		void ITransformProvider.Rotate( double degrees )
		{
		}

		#endregion
	}
}
