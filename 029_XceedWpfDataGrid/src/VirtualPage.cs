/*
 * Holds a fixed-size block of VirtualPageEntry slots for one page, each created up front with the
 * page and its offset. Callers pin the page through AcquireLock, which returns DeferredDisposable
 * objects backed by LockState; the count lives in m_lockCount and is read while holding the page's
 * entry array as lock object. LockState raises Unlocked from OnDeferEnding when that is called
 * with disposing true. Access and prefetch times are recorded in UTC on request, and the page's
 * global index is resolved by the owning VirtualPageManager.
 */
using System;
using Xceed.Utils.Wpf;

namespace Xceed.Wpf.DataGrid
{
    internal sealed class VirtualPage
    {
        internal VirtualPage( VirtualPageManager owner, int startIndex, int size )
        {
            if( owner == null )
            {
                throw new ArgumentNullException( "owner" );
            }

            if( startIndex < 0 )
            {
                throw new ArgumentException( "The value must be greater than or equal to zero.", "startIndex" );
            }

            // Zero is accepted and gives an empty page.
            if( size < 0 )
            {
                throw new ArgumentException( "The value must be greater than or equal to zero.", "size" );
            }

            m_owner = owner;
            m_items = new VirtualPageEntry[ size ];

            this.StartIndex = startIndex;

            // Entries are created once and never replaced, so each keeps its identity for the
            // page's lifetime.
            for( var i = 0; i < m_items.Length; i++ )
            {
                m_items[ i ] = new VirtualPageEntry( this, i );
            }
        }

        /// <summary>
        /// A plain delegate field rather than an event; OnUnlocked invokes it with a null check.
        /// </summary>
        internal System.EventHandler Unlocked;

        internal int StartIndex { get; }
        internal int Size { get { return m_items.Length; } }

        internal bool IsLocked
        {
            get
            {
                // Read under the same lock object that LockState exposes as its SyncRoot.
                lock( this.SyncRoot )
                {
                    return ( m_lockCount != 0 );
                }
            }
        }

        /// <summary>
        /// Null until the matching Update method is first called; set from DateTime.UtcNow.
        /// </summary>
        internal DateTime? LastAccessed { get; private set; }
        internal DateTime? LastPrefetched { get; private set; }

        internal VirtualPageEntry this[ int index ]
        {
            get
            {
                // No range check here; an index outside 0 to Size-1 raises the array's
                // IndexOutOfRangeException.
                return m_items[ index ];
            }
        }

        private object SyncRoot
        {
            get
            {
                // The private entry array serves as lock object, so no outside code can lock on
                // it.
                return m_items;
            }
        }

        private void OnUnlocked()
        {
            this.Unlocked?.Invoke( this, EventArgs.Empty );
        }

        internal IDisposable AcquireLock()
        {
            return new DeferredDisposable( new LockState( this ) );
        }

        internal int GetGlobalIndex()
        {
            // The global index comes from the owner manager, not from StartIndex.
            return m_owner.GetGlobalIndex( this );
        }

        internal void UpdateLastAccessed()
        {
            this.LastAccessed = DateTime.UtcNow;
        }

        internal void UpdateLastPrefetched()
        {
            this.LastPrefetched = DateTime.UtcNow;
        }

        private readonly VirtualPageManager m_owner;
        private readonly VirtualPageEntry[] m_items;

        private int m_lockCount;

        private sealed class LockState : DeferredDisposableState
        {
            internal LockState( VirtualPage target )
            {
                if( target == null )
                {
                    throw new ArgumentNullException( "target" );
                }

                m_target = target;
            }

            protected override object SyncRoot { get { return m_target.SyncRoot; } }
            /// <summary>
            /// Reports deferred while any lock on the page is outstanding.
            /// </summary>
            protected override bool IsDeferred { get { return m_target.IsLocked; } }

            protected override void Increment()
            {
                m_target.m_lockCount++;
            }

            protected override void Decrement()
            {
                m_target.m_lockCount--;
            }

            protected override void OnDeferEnding( bool disposing )
            {
                // Unlocked is raised only on the disposing path.
                if( !disposing )
                {
                    return;
                }

                m_target.OnUnlocked();
            }

            protected override void OnDeferEnded( bool disposing )
            {
            }

            private readonly VirtualPage m_target;
        }
    }
}
