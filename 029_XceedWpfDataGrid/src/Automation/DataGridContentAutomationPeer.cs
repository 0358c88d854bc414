/*
 * Base automation peer for grid content that has no real UI element of its own; it hands the base
 * class a placeholder ContentElement. Every sealed Core query first runs EnsureInitialized and
 * then delegates to a virtual Override member with a fixed default. A
 * DataGridAutomationPropertyManager stores values such as the AutomationId, so changes raise UIA
 * property-changed events on a later Background pass rather than right away. Subclasses request
 * children-cache and peer refreshes through the Schedule methods, which are batched the same way.
 * The class also exposes INotifyPropertyChanged and a weak-event hook that subclasses can
 * override.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;

namespace Xceed.Wpf.DataGrid.Automation
{
    public abstract class DataGridContentAutomationPeer : ContentElementAutomationPeer, INotifyPropertyChanged, IWeakEventListener
    {
        protected DataGridContentAutomationPeer()
            : base( new FakeElement() )
        {
            // The manager is bound to this peer, and the peer's Dispatcher decides which UI thread
            // runs the deferred passes.
            m_propertyManager = new DataGridAutomationPropertyManager( this );
        }

        protected sealed override bool IsHwndHost
        {
            get
            {
                // Every sealed member below follows this pattern, so Initialize has run before the
                // first answer to any query.
                this.EnsureInitialized();
                return this.IsHwndHostOverride;
            }
        }
        protected virtual bool IsHwndHostOverride
        {
            get
            {
                return base.IsHwndHost;
            }
        }

        public sealed override object GetPattern( PatternInterface patternInterface )
        {
            this.EnsureInitialized();
            return this.GetPatternOverride( patternInterface );
        }
        protected virtual object GetPatternOverride( PatternInterface patternInterface )
        {
            return null;
        }

        protected sealed override string GetAcceleratorKeyCore()
        {
            this.EnsureInitialized();
            return this.GetAcceleratorKeyOverride();
        }
        protected virtual string GetAcceleratorKeyOverride()
        {
            return string.Empty;
        }

        protected sealed override string GetAccessKeyCore()
        {
            this.EnsureInitialized();
            return this.GetAccessKeyOverride();
        }
        protected virtual string GetAccessKeyOverride()
        {
            return string.Empty;
        }

        protected sealed override AutomationControlType GetAutomationControlTypeCore()
        {
            this.EnsureInitialized();
            return this.GetAutomationControlTypeOverride();
        }
        protected virtual AutomationControlType GetAutomationControlTypeOverride()
        {
            return AutomationControlType.Custom;
        }

        protected sealed override string GetAutomationIdCore()
        {
            this.EnsureInitialized();
            // Unlike the other queries, this one returns the cached value rather than calling
            // GetAutomationIdOverride. Passing true marks that value as reported, so no
            // AutomationId change event follows for it. The cast holds because the property is
            // registered as string.
            return ( string )this.GetValue( DataGridContentAutomationPeer.AutomationIdProperty, true );
        }
        /// <summary>
        /// Only RefreshAutomationId calls this; its result reaches clients through the cached
        /// property.
        /// </summary>
        protected virtual string GetAutomationIdOverride()
        {
            return string.Empty;
        }

        protected sealed override Rect GetBoundingRectangleCore()
        {
            this.EnsureInitialized();
            return this.GetBoundingRectangleOverride();
        }
        protected virtual Rect GetBoundingRectangleOverride()
        {
            return Rect.Empty;
        }

        protected sealed override List<AutomationPeer> GetChildrenCore()
        {
            this.EnsureInitialized();
            return this.GetChildrenOverride();
        }
        protected virtual List<AutomationPeer> GetChildrenOverride()
        {
            return null;
        }

        protected sealed override string GetClassNameCore()
        {
            this.EnsureInitialized();
            return this.GetClassNameOverride();
        }
        protected virtual string GetClassNameOverride()
        {
            return string.Empty;
        }

        protected sealed override Point GetClickablePointCore()
        {
            this.EnsureInitialized();
            return this.GetClickablePointOverride();
        }
        protected virtual Point GetClickablePointOverride()
        {
            return new Point( double.NaN, double.NaN );
        }

        protected sealed override string GetHelpTextCore()
        {
            this.EnsureInitialized();
            return this.GetHelpTextOverride();
        }
        protected virtual string GetHelpTextOverride()
        {
            return string.Empty;
        }

        protected sealed override HostedWindowWrapper GetHostRawElementProviderCore()
        {
            this.EnsureInitialized();
            return this.GetHostRawElementProviderOverride();
        }
        protected virtual HostedWindowWrapper GetHostRawElementProviderOverride()
        {
            // By default, falls back to the base ContentElementAutomationPeer behavior.
            return base.GetHostRawElementProviderCore();
        }

        protected sealed override string GetItemStatusCore()
        {
            this.EnsureInitialized();
            return this.GetItemStatusOverride();
        }
        protected virtual string GetItemStatusOverride()
        {
            return string.Empty;
        }

        protected sealed override string GetItemTypeCore()
        {
            this.EnsureInitialized();
            return this.GetItemTypeOverride();
        }
        protected virtual string GetItemTypeOverride()
        {
            return string.Empty;
        }

        protected sealed override AutomationPeer GetLabeledByCore()
        {
            this.EnsureInitialized();
            return this.GetLabeledByOverride();
        }
        protected virtual AutomationPeer GetLabeledByOverride()
        {
            return null;
        }

        protected sealed override string GetLocalizedControlTypeCore()
        {
            this.EnsureInitialized();
            return this.GetLocalizedControlTypeOverride();
        }
        protected virtual string GetLocalizedControlTypeOverride()
        {
            return base.GetLocalizedControlTypeCore();
        }

        protected sealed override string GetNameCore()
        {
            this.EnsureInitialized();
            return this.GetNameOverride();
        }
        protected virtual string GetNameOverride()
        {
            return string.Empty;
        }

        protected sealed override AutomationOrientation GetOrientationCore()
        {
            this.EnsureInitialized();
            return this.GetOrientationOverride();
        }
        protected virtual AutomationOrientation GetOrientationOverride()
        {
            return AutomationOrientation.None;
        }

        protected sealed override bool HasKeyboardFocusCore()
        {
            this.EnsureInitialized();
            return this.HasKeyboardFocusOverride();
        }
        protected virtual bool HasKeyboardFocusOverride()
        {
            return false;
        }

        protected sealed override bool IsContentElementCore()
        {
            this.EnsureInitialized();
            return this.IsContentElementOverride();
        }
        protected virtual bool IsContentElementOverride()
        {
            return true;
        }

        protected sealed override bool IsControlElementCore()
        {
            this.EnsureInitialized();
            return this.IsControlElementOverride();
        }
        protected virtual bool IsControlElementOverride()
        {
            return false;
        }

        protected sealed override bool IsEnabledCore()
        {
            this.EnsureInitialized();
            return this.IsEnabledOverride();
        }
        protected virtual bool IsEnabledOverride()
        {
            return true;
        }

        protected sealed override bool IsKeyboardFocusableCore()
        {
            this.EnsureInitialized();
            return this.IsKeyboardFocusableOverride();
        }
        protected virtual bool IsKeyboardFocusableOverride()
        {
            return false;
        }

        protected sealed override bool IsOffscreenCore()
        {
            this.EnsureInitialized();
            return this.IsOffscreenOverride();
        }
        protected virtual bool IsOffscreenOverride()
        {
            // Unless a subclass overrides it, the peer reports itself as offscreen.
            return true;
        }

        protected sealed override bool IsPasswordCore()
        {
            this.EnsureInitialized();
            return this.IsPasswordOverride();
        }
        protected virtual bool IsPasswordOverride()
        {
            return false;
        }

        protected sealed override bool IsRequiredForFormCore()
        {
            this.EnsureInitialized();
            return this.IsRequiredForFormOverride();
        }
        protected virtual bool IsRequiredForFormOverride()
        {
            return false;
        }

        protected sealed override void SetFocusCore()
        {
            this.EnsureInitialized();
            this.SetFocusOverride();
        }
        protected virtual void SetFocusOverride()
        {
        }

        /// <summary>
        /// The base implementation seeds the AutomationId. An override that does not call it leaves
        /// the id at its empty default until RefreshAutomationId is called.
        /// </summary>
        protected virtual void Initialize()
        {
            this.RefreshAutomationId();
        }
        protected void EnsureInitialized()
        {
            // The flag is set before Initialize runs, so a Core query made from inside Initialize
            // does not start it again. If Initialize throws, it is not retried.
            if( !m_isInitialized )
            {
                m_isInitialized = true;
                this.Initialize();
            }
        }

        protected void RefreshAutomationId()
        {
            // A null from the override is stored as empty. Strings compare by reference here, so a
            // new instance with unchanged text still counts as a change and queues an AutomationId
            // event.
            this.SetValue( DataGridContentAutomationPeer.AutomationIdProperty, this.GetAutomationIdOverride() ?? string.Empty );
        }

        internal object GetValue( DataGridAutomationProperty property )
        {
            return this.GetValue( property, false );
        }
        /// <summary>
        /// With true, the current value is marked as already reported, so its pending automation
        /// event is dropped.
        /// </summary>
        internal object GetValue( DataGridAutomationProperty property, bool overrideOldValue )
        {
            return m_propertyManager.GetValue( property, overrideOldValue );
        }
        internal void SetValue( DataGridAutomationProperty property, object value )
        {
            m_propertyManager.SetValue( property, value );
        }

        /// <summary>
        /// Only raises a flag and queues a Background pass, in which the manager calls
        /// AutomationPeerExtensions.RefreshChildrenCache. Repeated calls before that pass collapse
        /// into one refresh.
        /// </summary>
        internal void ScheduleRefreshChildrenCache()
        {
            m_propertyManager.InvalidateChildrenCache();
        }
        /// <summary>
        /// Same batching as above, ending in AutomationPeerExtensions.RefreshPeer on the next pass.
        /// </summary>
        internal void ScheduleRefreshPeer()
        {
            m_propertyManager.InvalidatePeer();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged( string propertyName )
        {
            this.PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
        }

        /// <summary>
        /// The default reports every weak event as not handled; subclasses that subscribe override
        /// this.
        /// </summary>
        protected virtual bool OnReceiveWeakEvent( Type managerType, object sender, EventArgs e )
        {
            return false;
        }
        bool IWeakEventListener.ReceiveWeakEvent( Type managerType, object sender, EventArgs e )
        {
            return this.OnReceiveWeakEvent( managerType, sender, e );
        }

        /// <summary>
        /// Registered with an empty default, and it lists the UIA AutomationIdProperty, so each
        /// applied change raises a property-changed event for that id. It has no callbacks.
        /// </summary>
        private static readonly DataGridAutomationProperty AutomationIdProperty = DataGridAutomationPropertyManager.Register<string>( string.Empty, new DataGridAutomationPropertyMetadata( new DataGridAutomationPropertyMetadataOptions( AutomationElementIdentifiers.AutomationIdProperty ) ) );

        private readonly DataGridAutomationPropertyManager m_propertyManager;
        /// <summary>
        /// Set once by EnsureInitialized and never reset.
        /// </summary>
        private bool m_isInitialized;

        private sealed class FakeElement : ContentElement
        {
            protected override AutomationPeer OnCreateAutomationPeer()
            {
                return null;
            }
        }
    }
}
