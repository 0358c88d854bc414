/*
 * Exposes a group header to UI Automation as a Pane with the ExpandCollapse pattern tied to its
 * group's `IsExpanded` flag. The constructor listens for the owner's `Group` property and attaches
 * the current group. `AttachGroup` keeps the weak property-change listener on exactly one group,
 * tracked in `m_group`, and moves it when the owner's group changes. `OnReceiveWeakEvent` routes
 * owner events and group events to separate handlers, which refresh the automation id, the peer
 * and the cached expansion state.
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
	public class GroupHeaderControlAutomationPeer : DataGridElementAutomationPeer, IExpandCollapseProvider
	{
		#region Static Read-Only Fields

		/// <summary>
		/// Starts as Collapsed and is recomputed from the group by `RefreshExpansionState`.
		/// </summary>
		private static readonly DataGridAutomationProperty ExpansionStateProperty = DataGridAutomationPropertyManager.Register<ExpandCollapseState>( ExpandCollapseState.Collapsed, new DataGridAutomationPropertyMetadata( new DataGridAutomationPropertyMetadataOptions( ExpandCollapsePatternIdentifiers.ExpandCollapseStateProperty ) ) );

		#endregion

		#region Constructors

		[SuppressMessage( "Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Argument is validated in the base constructor." )]
		public GroupHeaderControlAutomationPeer( GroupHeaderControl owner )
			: base( owner )
		{
			// Listens only for the owner's `Group` property, so that a new group can be attached.
			PropertyChangedEventManager.AddListener( owner, this, nameof( GroupHeaderControl.Group ) );
			AttachGroup( owner.Group );
		}

		#endregion

		#region Private Properties

		/// <summary>
		/// The group this peer is currently subscribed to; it can differ from the owner's group
		/// until `AttachGroup` runs again.
		/// </summary>
		private Group m_group;

		private Group Group
		{
			get
			{
				return ( ( GroupHeaderControl )Owner ).Group;
			}
		}

		#endregion

		#region ExpansionState Property

		private ExpandCollapseState ExpansionState
		{
			get
			{
				return ( ExpandCollapseState )GetValue( ExpansionStateProperty );
			}
			set
			{
				SetValue( ExpansionStateProperty, value );
			}
		}

		#endregion

		#region DataGridElementAutomationPeer Overrides

		protected override object GetPatternOverride( PatternInterface patternInterface )
		{
			if( patternInterface == PatternInterface.ExpandCollapse )
			{
				return this;
			}

			// Only ExpandCollapse is offered; every other pattern returns null instead of the base
			// result.
			return null;
		}

		protected override AutomationControlType GetAutomationControlTypeOverride()
		{
			return ( AutomationControlType.Pane );
		}

		protected override string GetClassNameOverride()
		{
			return ( Owner.GetType().Name );
		}

		protected override string GetNameOverride()
		{
			string name = AutomationProperties.GetName( Owner );
			if( !string.IsNullOrEmpty( name ) )
				return ( name );

			var group = Group;

			if( ( group != null ) && ( group.Value != null ) )
			{
				// An explicit automation name on the owner takes priority; otherwise the group's
				// value is formatted with the invariant culture.
				return ( string.Format( CultureInfo.InvariantCulture, "{0}", group.Value ) );
			}

			return ( string.Empty );
		}

		protected override bool IsControlElementOverride()
		{
			return true;
		}

		protected override string GetAutomationIdOverride()
		{
			var group = Group;

			if( ( group != null ) && ( group.Value != null ) )
			{
				// For level 1, GroupBy "Country" and value "Canada" this yields
				// "GroupHeaderControl_1:Country_Canada"; a missing group or value gives an empty
				// id.
				return ( string.Format( CultureInfo.InvariantCulture, "GroupHeaderControl_{0}:{1}_{2}", group.Level, group.GroupBy, group.Value ) );
			}

			return ( string.Empty );
		}

		protected override void SetFocusOverride()
		{
			Owner.Focus();
		}

		#endregion

		#region RefreshableAutomationPeer Overrides

		protected override void Initialize()
		{
			base.Initialize();

			RefreshExpansionState();
		}

		protected override bool OnReceiveWeakEvent( Type managerType, object sender, EventArgs e )
		{
			bool didHandle = base.OnReceiveWeakEvent( managerType, sender, e );

			if( typeof( PropertyChangedEventManager ) == managerType )
			{
				if( sender == Owner )
				{
					// The owner is checked first; group events are matched against the owner's
					// current group.
					OnOwnerPropertyChanged( sender, ( PropertyChangedEventArgs )e );
				}
				else if( sender == Group )
				{
					OnGroupPropertyChanged( sender, ( PropertyChangedEventArgs )e );
				}
			}
			else
				return didHandle;

			// Every PropertyChangedEventManager event is reported as handled, even when it comes
			// from neither the owner nor the group; other event types return the base result.
			return true;
		}

		#endregion

		#region GetGroupExpansionState Method

		/// <summary>
		/// Maps no group to LeafNode, so a header with no group reports that it cannot expand.
		/// </summary>
		private static ExpandCollapseState GetGroupExpansionState( Group group )
		{
			if( group == null )
				return ExpandCollapseState.LeafNode;

			if( group.IsExpanded )
				return ExpandCollapseState.Expanded;

			return ExpandCollapseState.Collapsed;
		}

		#endregion

		#region NotifyPropertyChangedManager Related Event Handlers

		private void OnOwnerPropertyChanged( object sender, PropertyChangedEventArgs e )
		{
			var owner = ( GroupHeaderControl )sender;
			var property = e.PropertyName;

			if( string.IsNullOrEmpty( property ) || ( property == nameof( GroupHeaderControl.Group ) ) )
			{
				// The new group is attached before refreshing, so the refreshed values and later
				// events come from it.
				AttachGroup( owner.Group );
				RefreshAutomationId();
				RefreshExpansionState();
				this.RefreshPeer();
			}
		}

		private void OnGroupPropertyChanged( object sender, PropertyChangedEventArgs e )
		{
			var property = e.PropertyName;

			// The automation id includes GroupBy, so a change to it needs a new id; an empty
			// property name refreshes everything.
			if( string.IsNullOrEmpty( property ) || ( property == nameof( Group.GroupBy ) ) )
			{
				RefreshAutomationId();
				this.RefreshPeer();
			}

			if( string.IsNullOrEmpty( property ) || ( property == nameof( Group.IsExpanded ) ) )
			{
				RefreshExpansionState();
			}
		}

		#endregion

		private void RefreshExpansionState()
		{
			ExpansionState = GetGroupExpansionState( Group );
		}

		private void AttachGroup( Group group )
		{
			// Re-attaching the same group is a no-op, which avoids adding a second listener.
			if( m_group == group )
				return;

			if( m_group != null )
			{
				PropertyChangedEventManager.RemoveListener( m_group, this, string.Empty );
			}

			m_group = group;

			if( m_group != null )
			{
				PropertyChangedEventManager.AddListener( m_group, this, string.Empty );
			}
		}

		#region IExpandCollapseProvider Members

		ExpandCollapseState IExpandCollapseProvider.ExpandCollapseState
		{
			get
			{
				EnsureInitialized();
				return ( ExpandCollapseState )GetValue( ExpansionStateProperty, true );
			}
		}

		void IExpandCollapseProvider.Collapse()
		{
			var group = Group;

			if ( group != null )
			{
				// Only the flag is set; the reported state updates when the group reports an
				// IsExpanded change.
				group.IsExpanded = false;
			}
		}

		void IExpandCollapseProvider.Expand()
		{
			var group = Group;

			if ( group != null )
			{
				group.IsExpanded = true;
			}
		}

		#endregion
	}
}
