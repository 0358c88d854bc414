/*
 * Keeps per-peer values for registered automation properties and batches their change
 * notifications onto the peer's dispatcher. SetValue stores the new value right away and invokes
 * the synchronous callback, but raising automation events is deferred. The property,
 * children-cache and peer invalidations all mark the manager dirty and add it to a static set kept
 * for each dispatcher. The first manager added to that set posts one Background-priority
 * UpdatePeers call. When that call runs, each queued manager runs OnUpdate: it first applies the
 * pending values and raises the events, then runs the children-cache and peer refresh helpers.
 * Register picks the equality comparer that decides what counts as a change, based on the
 * property's type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Threading;
using Xceed.Utils.Collections;

namespace Xceed.Wpf.DataGrid.Automation
{
    internal sealed class DataGridAutomationPropertyManager
    {
        internal DataGridAutomationPropertyManager( AutomationPeer owner )
        {
            if( owner == null )
                throw new ArgumentNullException( "owner" );

            m_owner = owner;
            // Each entry is a two-slot array: slot 0 holds the value last applied by a background
            // pass, and slot 1 holds the current value. A property that was never set to something
            // other than its default has no entry at all.
            m_values = new Dictionary<DataGridAutomationProperty, object[]>();
        }

        internal object GetValue( DataGridAutomationProperty property, bool overrideOldValue )
        {
            if( property == null )
                throw new ArgumentNullException( "property" );


            // No entry means the property still holds its default, so the default is the current
            // value.
            if( !m_values.TryGetValue( property, out var values ) )
                return property.DefaultValue;

            // Copying the current value into slot 0 marks it as already reported, so the next
            // ApplyPropertyValues finds both slots equal and raises nothing. For example, if slot
            // 0 is "" and slot 1 is "Row1", GetValue(p, true) makes both "Row1".
            if( overrideOldValue )
                values[ 0 ] = values[ 1 ];

            return values[ 1 ];
        }
        internal void SetValue( DataGridAutomationProperty property, object value )
        {
            if( property == null )
                throw new ArgumentNullException( "property" );

            if( !property.IsAssignableValue( value ) )
                throw new ArgumentException( "The value type is not the same as the property type.", "value" );

            var comparer = property.Comparer;
            object oldValue;

            // If the first value set equals the default, the call returns without adding an entry.
            // Otherwise slot 0 starts at the default, so the later pass compares the new value
            // against the default.
            if( !m_values.TryGetValue( property, out var values ) )
            {
                oldValue = property.DefaultValue;

                if( comparer.Equals( oldValue, value ) )
                    return;

                values = new object[] { oldValue, null };
                m_values.Add( property, values );
            }
            else
            {
                // The comparison is against the current value, not the last applied one. Setting
                // A, then B, then A again before a pass runs invokes the callback twice, but the
                // pass then sees A equal to A and raises no event.
                oldValue = values[ 1 ];

                if( comparer.Equals( oldValue, value ) )
                    return;
            }

            values[ 1 ] = value;

            // Here the PropertyChangedCallback runs synchronously with the previous current value,
            // while automation events wait for the Background pass.
            this.InvalidateProperty( true );
            property.Metadata?.PropertyChangedCallback?.Invoke( m_owner, new DataGridAutomationPropertyChangedEventArgs( property, oldValue, value ) );
        }

        internal void InvalidateChildrenCache()
        {
            this.InvalidateChildrenCache( true );
        }
        internal void InvalidatePeer()
        {
            this.InvalidatePeer( true );
        }

        internal static DataGridAutomationProperty Register<T>()
        {
            // default(T) is null for reference types and zero or false for value types.
            return DataGridAutomationPropertyManager.Register<T>( default, null );
        }
        internal static DataGridAutomationProperty Register<T>( T defaultValue )
        {
            return DataGridAutomationPropertyManager.Register( defaultValue, null );
        }
        internal static DataGridAutomationProperty Register<T>( DataGridAutomationPropertyMetadata metadata )
        {
            return DataGridAutomationPropertyManager.Register<T>( default, metadata );
        }
        internal static DataGridAutomationProperty Register<T>( T defaultValue, DataGridAutomationPropertyMetadata metadata )
        {
            IEqualityComparer comparer;
            var type = typeof( T );

            if( type.IsValueType )
            {
                // Nullable<U> counts as a value type but boxes to either null or a U, so it gets
                // its own comparer. Reflection is needed because U is known only at run time.
                // Instance is internal, so BindingFlags.NonPublic is what finds it.
                if( type.IsGenericType && ( type.GetGenericTypeDefinition() == typeof( Nullable<> ) ) )
                    comparer = ( IEqualityComparer )typeof( NullableComparer<> ).MakeGenericType( type.GetGenericArguments()[ 0 ] ).GetProperty( "Instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic ).GetValue( null, null );
                else
                    comparer = ValueTypeComparer.Instance;
            }
            else
            {
                // Reference identity: two separate string instances with the same text count as a
                // change, while setting the same instance again does not.
                comparer = ReferenceTypeComparer.Instance;
            }

            return new DataGridAutomationProperty( defaultValue, type, comparer, metadata );
        }

        private static void UpdatePeers( ICollection<DataGridAutomationPropertyManager> queue )
        {
            // This runs on the dispatcher's own thread. The entry is removed before any manager
            // updates, so invalidations raised during OnUpdate go into a new set with its own
            // BeginInvoke instead of into the set being iterated.
            lock( ( ( ICollection )s_invalidatedPeers ).SyncRoot )
            {
                s_invalidatedPeers.Remove( Dispatcher.CurrentDispatcher );
            }

            foreach( var peer in queue )
            {
                peer.OnUpdate();
            }
        }

        /// <summary>
        /// The three Invalidate methods only raise a flag and optionally queue a pass.
        /// ApplyPropertyValues passes false because it already runs inside a pass, and OnUpdate
        /// checks those flags right after it.
        /// </summary>
        private void InvalidateProperty( bool scheduleUpdate )
        {
            m_propertyInvalidated = true;

            if( scheduleUpdate )
                this.ScheduleUpdate();
        }
        private void InvalidateChildrenCache( bool scheduleUpdate )
        {
            m_childrenCacheInvalidated = true;

            if( scheduleUpdate )
                this.ScheduleUpdate();
        }
        private void InvalidatePeer( bool scheduleUpdate )
        {
            m_peerInvalidated = true;

            if( scheduleUpdate )
                this.ScheduleUpdate();
        }

        private void ScheduleUpdate()
        {
            lock( ( ( ICollection )s_invalidatedPeers ).SyncRoot )
            {
                // Managers are grouped by their owner's dispatcher, so each UI thread drains only
                // its own peers.
                var dispatcher = m_owner.Dispatcher;

                // Only the first invalidation on a dispatcher since its last pass posts a
                // callback. Later ones just join the set, so many SetValue calls collapse into one
                // Background pass, with each manager listed once.
                if( !s_invalidatedPeers.TryGetValue( dispatcher, out var peers ) )
                {
                    peers = new HashSet<DataGridAutomationPropertyManager>();
                    s_invalidatedPeers.Add( dispatcher, peers );

                    dispatcher.BeginInvoke( new Action<ICollection<DataGridAutomationPropertyManager>>( DataGridAutomationPropertyManager.UpdatePeers ), DispatcherPriority.Background, new object[] { peers } );
                }

                if( !peers.Contains( this ) )
                    peers.Add( this );
            }
        }

        private void ApplyPropertyValues()
        {
            // Notifications are collected here and raised only after the loop over m_values
            // finishes.
            var notifications = new List<Tuple<DataGridAutomationProperty, object, object>>();

            foreach( var entry in m_values )
            {
                var property = entry.Key;
                var comparer = property.Comparer;
                var metadata = property.Metadata;
                var oldValue = entry.Value[ 0 ];
                var newValue = entry.Value[ 1 ];

                // Entries whose current value equals the last applied value have nothing pending,
                // including those settled by GetValue with overrideOldValue.
                if( comparer.Equals( oldValue, newValue ) )
                {
                    continue;
                }

                // Slot 0 is advanced even when there is no metadata, so the same change is never
                // reported twice.
                entry.Value[ 0 ] = newValue;

                if( metadata == null )
                {
                    continue;
                }

                var options = metadata.Options;

                // These flags are set without scheduling; OnUpdate checks them once this method
                // returns, in the same pass.
                if( options.InvalidatePeer )
                    this.InvalidatePeer( false );

                if( options.InvalidateChildrenCache )
                    this.InvalidateChildrenCache( false );

                notifications.Add( new Tuple<DataGridAutomationProperty, object, object>( property, oldValue, newValue ) );
            }

            // Because callbacks run after the enumeration ends, a callback that calls SetValue for
            // a new property does not add to m_values mid-loop. That change is picked up by a
            // newly scheduled pass.
            foreach( var notification in notifications )
            {
                var property = notification.Item1;
                var metadata = property.Metadata;
                // Metadata is non-null here, since only entries that have metadata were queued.
                var automationProperties = metadata.Options.AutomationProperties;

                if( automationProperties != null )
                {
                    foreach( var automationProperty in automationProperties )
                    {
                        // The old value reported is the one applied by the previous pass, not any
                        // intermediate value set in between.
                        m_owner.RaisePropertyChangedEvent( automationProperty, notification.Item2, notification.Item3 );
                    }
                }

                metadata.NotifyPropertyChangedCallback?.Invoke( m_owner, new DataGridAutomationPropertyChangedEventArgs( property, notification.Item2, notification.Item3 ) );
            }
        }
        private void OnUpdate()
        {
            // Each flag is cleared before its work runs, so an invalidation raised during that
            // work queues another pass. Values are applied first because applying can set the
            // children-cache and peer flags checked below.
            if( m_propertyInvalidated )
            {
                m_propertyInvalidated = false;
                this.ApplyPropertyValues();
            }

            if( m_childrenCacheInvalidated )
            {
                m_childrenCacheInvalidated = false;
                AutomationPeerExtensions.RefreshChildrenCache( m_owner );
            }

            if( m_peerInvalidated )
            {
                m_peerInvalidated = false;
                AutomationPeerExtensions.RefreshPeer( m_owner );
            }
        }

        /// <summary>
        /// Maps each dispatcher to the managers waiting for its next pass; every access locks the
        /// collection's SyncRoot.
        /// </summary>
        private static readonly WeakDictionary<Dispatcher, ICollection<DataGridAutomationPropertyManager>> s_invalidatedPeers = new WeakDictionary<Dispatcher, ICollection<DataGridAutomationPropertyManager>>();

        private readonly AutomationPeer m_owner;
        private readonly Dictionary<DataGridAutomationProperty, object[]> m_values;
        /// <summary>
        /// These three flags are set by the Invalidate methods and cleared by OnUpdate.
        /// </summary>
        private bool m_propertyInvalidated;
        private bool m_childrenCacheInvalidated;
        private bool m_peerInvalidated;

        /// <summary>
        /// The three comparers share one lazy singleton pattern.
        /// </summary>
        private sealed class ValueTypeComparer : IEqualityComparer
        {
            private static ValueTypeComparer s_instance;

            internal static ValueTypeComparer Instance
            {
                get
                {
                    if( ValueTypeComparer.s_instance == null )
                    {
                        // CompareExchange stores the new instance only if the field is still null.
                        // Concurrent first callers may each build an instance, but all of them
                        // return the one that was stored.
                        System.Threading.Interlocked.CompareExchange( ref ValueTypeComparer.s_instance, new ValueTypeComparer(), null );
                    }
                    return ValueTypeComparer.s_instance;
                }
            }

            int IEqualityComparer.GetHashCode( object obj )
            {
                if( obj == null )
                    return 0;

                return obj.GetHashCode();
            }
            bool IEqualityComparer.Equals( object x, object y )
            {
                return object.Equals( x, y );
            }
        }

        private sealed class ReferenceTypeComparer : IEqualityComparer
        {
            private static ReferenceTypeComparer s_instance;

            internal static ReferenceTypeComparer Instance
            {
                get
                {
                    if( ReferenceTypeComparer.s_instance == null )
                    {
                        System.Threading.Interlocked.CompareExchange( ref ReferenceTypeComparer.s_instance, new ReferenceTypeComparer(), null );
                    }
                    return ReferenceTypeComparer.s_instance;
                }
            }

            int IEqualityComparer.GetHashCode( object obj )
            {
                if( obj == null )
                    return 0;

                return obj.GetHashCode();
            }
            bool IEqualityComparer.Equals( object x, object y )
            {
                return object.ReferenceEquals( x, y );
            }
        }

        private sealed class NullableComparer<T> : IEqualityComparer
            where T : struct
        {
            private static NullableComparer<T> s_instance;

            internal static NullableComparer<T> Instance
            {
                get
                {
                    if( NullableComparer<T>.s_instance == null )
                    {
                        System.Threading.Interlocked.CompareExchange( ref NullableComparer<T>.s_instance, new NullableComparer<T>(), null );
                    }
                    return NullableComparer<T>.s_instance;
                }
            }

            int IEqualityComparer.GetHashCode( object obj )
            {
                if( obj == null )
                    return 0;

                return obj.GetHashCode();
            }
            bool IEqualityComparer.Equals( object x, object y )
            {
                // Unboxing a null object yields a Nullable<T> with no value, so two nulls are
                // equal and null differs from any value.
                return Nullable.Equals( ( Nullable<T> )x, ( Nullable<T> )y );
            }
        }
    }
}
