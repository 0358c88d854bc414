/*
 * Exposes one data item as a UI Automation data item that exists apart from any realized row,
 * built by `CreatePeerForItem` on a placeholder element. It caches the item's row index, resolved
 * lazily by searching the context's items, and a change in that index refreshes the automation id
 * and selection state. When the data grid context changes, the peer picks up its detail
 * configurations, listens for changes to them, and offers ExpandCollapse only while at least one
 * configuration exists. The selection, scroll, grid and expand/collapse calls all go through the
 * item and the current `DataGridContext`. Geometry, focus and naming members return fixed values
 * because the peer has no visual of its own.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using Xceed.Utils;

namespace Xceed.Wpf.DataGrid.Automation
{
	internal sealed class DataRowItemAutomationPeer : RowBaseAutomationPeer, IDataRowAutomationPeer, ISelectionItemProvider, IVirtualizedItemProvider, IScrollItemProvider, IGridItemProvider, ITableItemProvider, IExpandCollapseProvider
	{
		#region Static Fields

		/// <summary>
		/// -1 means the index has not been resolved yet; its change callback refreshes the
		/// automation id and the selection state.
		/// </summary>
		private static readonly DataGridAutomationProperty RowIndexProperty = DataGridAutomationPropertyManager.Register<int>( -1, new DataGridAutomationPropertyMetadata( new DataGridAutomationPropertyMetadataOptions( true, false, GridItemPatternIdentifiers.RowProperty ), OnRowIndexChanged ) );
		/// <summary>
		/// Holds the number of visible columns, updated in `OnVisibleColumnsChanged`.
		/// </summary>
		private static readonly DataGridAutomationProperty ColumnSpanProperty = DataGridAutomationPropertyManager.Register<int>( 0, new DataGridAutomationPropertyMetadata( new DataGridAutomationPropertyMetadataOptions( GridItemPatternIdentifiers.ColumnSpanProperty ) ) );
		private static readonly DataGridAutomationProperty IsSelectedProperty = DataGridAutomationPropertyManager.Register<bool>( new DataGridAutomationPropertyMetadata( new DataGridAutomationPropertyMetadataOptions( SelectionItemPatternIdentifiers.IsSelectedProperty ) ) );
		private static readonly DataGridAutomationProperty IsExpandCollapsePatternAvailableProperty = DataGridAutomationPropertyManager.Register<bool>( new DataGridAutomationPropertyMetadata( new DataGridAutomationPropertyMetadataOptions( AutomationElementIdentifiers.IsExpandCollapsePatternAvailableProperty ) ) );
		/// <summary>
		/// Its change callback moves the collection-changed listener to the new collection and
		/// recomputes whether ExpandCollapse is offered.
		/// </summary>
		private static readonly DataGridAutomationProperty DetailConfigurationsProperty = DataGridAutomationPropertyManager.Register<DetailConfigurationCollection>( new DataGridAutomationPropertyMetadata( new DataGridAutomationPropertyMetadataOptions( false, true ), OnDetailConfigurationsChanged ) );

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="DataRowItemAutomationPeer"/> class.
		/// </summary>
		private DataRowItemAutomationPeer( object item, FrameworkElement container )
			: base( container )
		{
			// The item is the peer's identity; the container is only the placeholder passed by
			// `CreatePeerForItem`.
			this.Item = item;
		}

		#endregion

		#region ItemIndex Property

		/// <summary>
		/// Reading makes sure the peer is initialized and tries to resolve the index, so callers
		/// get a real index whenever the item can be found; writing stores the value directly
		/// without a search.
		/// </summary>
		internal int ItemIndex
		{
			get
			{
				this.EnsureInitialized();
				this.RefreshRowIndex();

				return this.RowIndex;
			}
			set
			{
				this.RowIndex = value;
			}
		}

		private int RowIndex
		{
			get
			{
				return ( int )this.GetValue( RowIndexProperty );
			}
			set
			{
				this.SetValue( RowIndexProperty, value );
			}
		}

		/// <summary>
		/// Both the automation id and the selection state depend on the row index, so they are
		/// recomputed on every change.
		/// </summary>
		private static void OnRowIndexChanged( AutomationPeer sender, DataGridAutomationPropertyChangedEventArgs e )
		{
			var peer = sender as DataRowItemAutomationPeer;

			if( peer == null )
				return;

			peer.RefreshAutomationId();
			peer.RefreshIsSelected();
		}

		#endregion

		#region ColumnSpan Property

		private int ColumnSpan
		{
			get
			{
				return ( int )this.GetValue( ColumnSpanProperty );
			}
			set
			{
				this.SetValue( ColumnSpanProperty, value );
			}
		}

		#endregion

		#region IsSelected Property

		private bool IsSelected
		{
			get
			{
				return ( bool )this.GetValue( IsSelectedProperty );
			}
			set
			{
				this.SetValue( IsSelectedProperty, value );
			}
		}

		#endregion

		#region IsExpandCollapsePatternAvailable Property

		private bool IsExpandCollapsePatternAvailable
		{
			get
			{
				return ( bool )this.GetValue( IsExpandCollapsePatternAvailableProperty );
			}
			set
			{
				this.SetValue( IsExpandCollapsePatternAvailableProperty, value );
			}
		}

		#endregion

		#region DetailConfigurations Property

		private DetailConfigurationCollection DetailConfigurations
		{
			get
			{
				return ( DetailConfigurationCollection )GetValue( DetailConfigurationsProperty ) ?? null;
			}
			set
			{
				SetValue( DetailConfigurationsProperty, value );
			}
		}

		/// <summary>
		/// The listener is removed from the old collection before the new one is added, so only the
		/// current context's configurations can trigger updates.
		/// </summary>
		private static void OnDetailConfigurationsChanged( AutomationPeer sender, DataGridAutomationPropertyChangedEventArgs e )
		{
			var peer = sender as DataRowItemAutomationPeer;

			if( peer == null )
				return;

			var oldValue = ( DetailConfigurationCollection )e.OldValue;
			var newValue = ( DetailConfigurationCollection )e.NewValue;

			if ( oldValue != null )
			{
				CollectionChangedEventManager.RemoveListener( oldValue, peer );
			}

			if ( newValue != null )
			{
				CollectionChangedEventManager.AddListener( newValue, peer );
			}

			peer.RefreshIsExpandCollapsePatternAvailable();
		}

		#endregion

		#region Item Property

		public object Item
		{
			get;
			private set;
		}

		#endregion

		#region IDATarowAutomationPeer Members

		int IDataRowAutomationPeer.ItemIndex
		{
			get
			{
				return this.ItemIndex;
			}
			set
			{
				this.ItemIndex = value;
			}
		}

		bool IDataRowAutomationPeer.IsSelected
		{
			get
			{
				this.EnsureInitialized();
				return this.IsSelected;
			}
			set
			{
				this.IsSelected = value;
			}
		}

		#endregion

		#region AutomationPeer Overrides

		/// <summary>
		/// Unlike the other peers, unknown patterns return null rather than the base result;
		/// ExpandCollapse is offered only while detail configurations exist.
		/// </summary>
		protected override object GetPatternOverride( PatternInterface patternInterface )
		{
			switch( patternInterface )
			{
				case PatternInterface.SelectionItem:
				case PatternInterface.VirtualizedItem:
				case PatternInterface.ScrollItem:
				case PatternInterface.GridItem:
				case PatternInterface.TableItem:
					return this;
				case PatternInterface.ExpandCollapse:
					if ( IsExpandCollapsePatternAvailable )
					{
						return this;
					}
					break;
			}

			return null;
		}

		protected override AutomationControlType GetAutomationControlTypeOverride()
		{
			return AutomationControlType.DataItem;
		}

		protected override string GetAcceleratorKeyOverride()
		{
			return string.Empty;
		}

		protected override string GetAccessKeyOverride()
		{
			return string.Empty;
		}

		protected override Rect GetBoundingRectangleOverride()
		{
			// The peer has no realized visual, so it reports no bounds, a NaN clickable point and,
			// below, that it is always offscreen.
			return Rect.Empty;
		}

		protected override List<AutomationPeer> GetChildrenOverride()
		{
			return null;
		}

		protected override Point GetClickablePointOverride()
		{
			return new Point( double.NaN, double.NaN );
		}

		protected override string GetHelpTextOverride()
		{
			return string.Empty;
		}

		protected override string GetItemStatusOverride()
		{
			// Status is the resolved row index as an invariant string, for example "12".
			return ( this.ItemIndex.ToString( CultureInfo.InvariantCulture ) );
		}

		protected override string GetItemTypeOverride()
		{
			return string.Empty;
		}

		protected override AutomationPeer GetLabeledByOverride()
		{
			return null;
		}

		protected override string GetNameOverride()
		{
			return string.Empty;
		}

		protected override bool HasKeyboardFocusOverride()
		{
			return false;
		}

		protected override bool IsEnabledOverride()
		{
			return true;
		}

		protected override bool IsKeyboardFocusableOverride()
		{
			// Row are part of data grid virtualization. This is the reason why they are not ALWAYS keyboard focusable. 
			return false;
		}

		protected sealed override bool IsOffscreenOverride()
		{
			return true;
		}

		protected override bool IsPasswordOverride()
		{
			return false;
		}

		protected override bool IsRequiredForFormOverride()
		{
			return false;
		}

		protected override void SetFocusOverride()
		{
			// We don't handle that
		}

		protected override string GetAutomationIdOverride()
		{
			// For an item at index 4 this yields "Row_4"; an unresolved index yields "Row_-1".
			return ( "Row_" + this.ItemIndex.ToString( CultureInfo.InvariantCulture ) );
		}

		#endregion

		#region RowBaseAutomationPeer Overrides

		protected override void Initialize()
		{
			base.Initialize();
			// Tries to resolve the index as soon as the base initialization has run.
			this.RefreshRowIndex();
		}

		protected override void OnNotifyDataGridContextPeerChanged( DataGridContextAutomationPeer oldValue, DataGridContextAutomationPeer newValue )
		{
			base.OnNotifyDataGridContextPeerChanged( oldValue, newValue );

			var oldProvider = this.ProviderFromPeer( oldValue );
			var newProvider = this.ProviderFromPeer( newValue );

			// The containing grid and the selection container are both the context peer's
			// provider, so both change notifications are raised together.
			this.RaisePropertyChangedEvent( GridItemPatternIdentifiers.ContainingGridProperty, oldProvider, newProvider );
			this.RaisePropertyChangedEvent( SelectionItemPatternIdentifiers.SelectionContainerProperty, oldProvider, newProvider );
		}

		protected override void OnDataGridContextChanged( DataGridContext oldValue, DataGridContext newValue )
		{
			base.OnDataGridContextChanged( oldValue, newValue );

			// Setting this through the property runs its change callback, which rewires listeners;
			// a null context clears the configurations.
			this.DetailConfigurations = newValue?.DetailConfigurations;
			this.RefreshIsSelected();
		}

		protected override bool OnReceiveWeakEvent( Type managerType, object sender, EventArgs e )
		{
			var didHandle = base.OnReceiveWeakEvent( managerType, sender, e );

			if( typeof( CollectionChangedEventManager ) == managerType )
			{
				var context = this.DataGridContext;

				// Only changes to the current context's detail configurations count; a stale
				// collection is ignored.
				if( context != null && context.DetailConfigurations == sender )
				{
					this.RefreshIsExpandCollapsePatternAvailable();
					this.ScheduleRefreshChildrenCache();
				}
			}
			else
			{
				return didHandle;
			}

			// Every CollectionChangedEventManager event is reported as handled, even when it is
			// ignored; other event types return the base result.
			return true;
		}

		protected override void OnVisibleColumnsChanged()
		{
			var dataGridContext = this.DataGridContext;
			// With 5 visible columns the item spans 5; without a context the span is 0.
			this.ColumnSpan = ( dataGridContext != null ) ? dataGridContext.VisibleColumns.Count : 0;

			base.OnVisibleColumnsChanged();
		}

		#endregion

		[SuppressMessage( "Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Parameter is already validated inside the DataRowItemAutomationPeer constructor" )]
		internal static DataRowItemAutomationPeer CreatePeerForItem( object item )
		{
			// A null item is rejected here, before any peer is built.
			if( item == null )
				throw new ArgumentNullException( nameof( item ) );

			return new DataRowItemAutomationPeer( item, new FakeContainer() );
		}

		private void RefreshRowIndex()
		{
			// Once a non-negative index is stored it is kept and no new search is done; only an
			// unresolved index of -1 or less leads to a search.
			if( RowIndex >= 0 )
				return;

			var item = this.Item;
			var dataGridContext = this.DataGridContext;

			if( ( item != null ) && ( dataGridContext != null ) )
			{
				// Searches the context's items for the item; if it is not found, IndexOf gives -1
				// and the index stays unresolved for the next attempt.
				this.RowIndex = new CollectionViewWrapper( dataGridContext.Items ).IndexOf( item );
			}
		}

		private void RefreshIsSelected()
		{
			// Reads `ItemIndex`, which may first try to resolve the row index.
			this.IsSelected = AutomationPeerExtensions.IsSelected( this, this.ItemIndex );
		}

		private void RefreshIsExpandCollapsePatternAvailable()
		{
			var configurations = this.DetailConfigurations;
			// ExpandCollapse is offered only when the collection exists and is non-empty, for
			// example 0 configurations turns it off.
			this.IsExpandCollapsePatternAvailable = ( configurations != null ) && ( configurations.Count > 0 );
		}

		#region ISelectionItemProvider Members

		bool ISelectionItemProvider.IsSelected
		{
			get
			{
				this.EnsureInitialized();
				return ( bool )this.GetValue( IsSelectedProperty, true );
			}
		}

		IRawElementProviderSimple ISelectionItemProvider.SelectionContainer
		{
			get
			{
				return this.ProviderFromPeer( this.DataGridContextPeer );
			}
		}

		void ISelectionItemProvider.AddToSelection()
		{
			this.EnsureInitialized();

			this.AddItemToSelection( this.Item, this.ItemIndex );
		}

		void ISelectionItemProvider.RemoveFromSelection()
		{
			this.EnsureInitialized();

			this.RemoveItemFromSelection( this.Item, this.ItemIndex );
		}

		void ISelectionItemProvider.Select()
		{
			this.EnsureInitialized();

			this.SelectJustThisItem( this.Item, this.ItemIndex );
		}

		#endregion

		#region IVirtualizedItemProvider Members

		void IVirtualizedItemProvider.Realize()
		{
			( ( IScrollItemProvider )this ).ScrollIntoView();
		}

		#endregion

		#region IScrollItemProvider Members

		void IScrollItemProvider.ScrollIntoView()
		{
			this.EnsureInitialized();

			this.BringIntoView( this.Item );
		}

		#endregion

		#region IGridItemProvider Members

		/// <summary>
		/// The item always starts at column 0 and spans the visible columns.
		/// </summary>
		int IGridItemProvider.Column
		{
			get
			{
				return 0;
			}
		}

		int IGridItemProvider.ColumnSpan
		{
			get
			{
				this.EnsureInitialized();

				return ( int )this.GetValue( ColumnSpanProperty, true ); ;
			}
		}

		IRawElementProviderSimple IGridItemProvider.ContainingGrid
		{
			get
			{
				// DataGridControl has no peer for its internal virtualizingpanel.
				// Providing ITableProvider would fail because its the role of the
				// virtualizing panel to provide this interface when physical scrolling
				// is used.
				// Use DataGridContextAutomationPeer: it has been assigned.

				var dataGridContext = this.DataGridContextPeer;

				AutomationPeer peer = dataGridContext;

				// When the context peer has an events source, that peer is reported as the
				// containing grid instead of the context peer itself.
				if( ( dataGridContext != null ) && ( dataGridContext.EventsSource != null ) )
				{
					peer = dataGridContext.EventsSource;
				}

				return this.ProviderFromPeer( peer );
			}
		}

		int IGridItemProvider.Row
		{
			get
			{
				this.EnsureInitialized();

				// Tries to resolve the index before reading it.
				this.RefreshRowIndex();
				return ( int )this.GetValue( RowIndexProperty, true );
			}
		}

		int IGridItemProvider.RowSpan
		{
			get
			{
				// DataGridControl does not provide any span.
				// See last section from SpanOverview at http://msdn.microsoft.com/en-us/library/ms750579.aspx
				// This means that a DataGrid item is a single element in width and height.
				return 1;
			}
		}

		#endregion

		#region ITableItem Members

		IRawElementProviderSimple[] ITableItemProvider.GetColumnHeaderItems()
		{
			// Column header reference not needed by DataGridControl.
			// OverView at http://msdn.microsoft.com/en-us/library/ms750579.aspx
			return new IRawElementProviderSimple[ 0 ];
		}

		IRawElementProviderSimple[] ITableItemProvider.GetRowHeaderItems()
		{
			// Row header content not needed by DataGridControl.
			// OverView at http://msdn.microsoft.com/en-us/library/ms750579.aspx
			return new IRawElementProviderSimple[ 0 ];
		}

		#endregion

		#region IExpandCollapseProvider Members

		void IExpandCollapseProvider.Collapse()
		{
			var item = Item;
			var dataGridContext = DataGridContext;

			// Without an item or a context there is nothing to collapse, so the call does nothing;
			// `Expand` follows the same rule.
			if ( item == null || dataGridContext == null )
			{
				return;
			}

			dataGridContext.CollapseDetails( item );
		}

		void IExpandCollapseProvider.Expand()
		{
			var item = Item;
			var dataGridContext = DataGridContext;

			if ( item == null || dataGridContext == null )
			{
				return;
			}

			dataGridContext.ExpandDetails( item );
		}

		ExpandCollapseState IExpandCollapseProvider.ExpandCollapseState
		{
			get
			{
				var item = Item;
				var dataGridContext = DataGridContext;

				// Without an item or a context the state is reported as Collapsed rather than as a
				// leaf.
				if ( item == null || dataGridContext == null )
				{
					return ExpandCollapseState.Collapsed;
				}

				return dataGridContext.AreDetailsExpanded( item ) ? ExpandCollapseState.Expanded : ExpandCollapseState.Collapsed;
			}
		}

		#endregion

		/// <summary>
		/// Create a fake owner class. Used only to make some demands from the base class happy.
		/// Subclasses never use the Owner property.
		/// </summary>
		private sealed class FakeContainer : FrameworkElement
		{
			protected override AutomationPeer OnCreateAutomationPeer()
			{
				return null;
			}
		}
	}
}
