/*
 * Exposes a read-only, list-shaped view whose reads are forwarded to an IVirtualListSource,
 * passing the list itself so one source can answer for several lists. Count, ItemCount, the
 * indexer, IndexOf, Contains and enumeration keep no data of their own and ask the source on each
 * call, so two reads in a row can see different contents. GetItemAt differs from the indexer in
 * that it also returns a lock from the source, paired with the item in a private Entry. Change
 * events fire only through NotifyCollectionChanged and NotifyPropertyChanged, and the mutating
 * list members throw NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Xceed.Wpf.DataGrid
{
    internal sealed class VirtualList : IVirtualList
    {
        /// <summary>
        /// Every member forwards to the source, so a null source fails here rather than on the
        /// first read.
        /// </summary>
        internal VirtualList( IVirtualListSource source )
        {
            if( source == null )
            {
                throw new ArgumentNullException( "source" );
            }

            m_source = source;
        }

        /// <summary>
        /// Property names for the PropertyChangedEventArgs passed to NotifyPropertyChanged;
        /// "Item[]" is the name WPF bindings watch for indexer changes.
        /// </summary>
        internal const string CountPropertyName = "Count";
        internal const string IndexerPropertyName = "Item[]";
        internal const string ItemCountPropertyName = "ItemCount";

        private readonly IVirtualListSource m_source;

        public int Count
        {
            get
            {
                // Asked of the source on every read; nothing is cached, so a loop bounded by Count
                // may see it change.
                return m_source.GetCount( this );
            }
        }

        public int ItemCount
        {
            get
            {
                // Comes from GetLeafCount rather than GetCount, so it is a separate figure from
                // Count.
                return m_source.GetLeafCount( this );
            }
        }

        public object this[ int index ]
        {
            get
            {
                // Unlike GetItemAt, this read returns no lock with the item.
                return m_source.GetItemAt( this, index );
            }
            set
            {
                // Writes through the indexer are rejected, matching the read-only IList members
                // below.
                throw new NotSupportedException();
            }
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        private void OnCollectionChanged( NotifyCollectionChangedEventArgs e )
        {
            // Copying the delegate first stops a handler that unsubscribes on another thread,
            // between the null check and the call, from causing a NullReferenceException.
            var @event = this.CollectionChanged;
            if( @event != null )
            {
                @event( this, e );
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged( PropertyChangedEventArgs e )
        {
            var @event = this.PropertyChanged;
            if( @event != null )
            {
                @event( this, e );
            }
        }

        public int IndexOf( object item )
        {
            return m_source.GetIndexOf( this, item );
        }

        public bool Contains( object item )
        {
            return m_source.Contains( this, item );
        }

        public IVirtualListItem GetItemAt( int index )
        {
            IDisposable itemLock;

            // The source hands back a lock for the item through the out parameter, and it is kept
            // with the item rather than released here.
            var item = m_source.GetItemAt( this, index, out itemLock );

            // Entry only stores the pair and has no Dispose of its own, so releasing the lock is
            // left to whoever receives it.
            return new Entry( item, itemLock );
        }

        /// <summary>
        /// The only path that raises CollectionChanged; the list never detects changes itself, so
        /// whoever alters the source's data must call this.
        /// </summary>
        public void NotifyCollectionChanged( NotifyCollectionChangedEventArgs e )
        {
            this.OnCollectionChanged( e );
        }

        public void NotifyPropertyChanged( PropertyChangedEventArgs e )
        {
            this.OnPropertyChanged( e );
        }

        void IList<object>.Insert( int index, object item )
        {
            throw new NotSupportedException();
        }

        void IList<object>.RemoveAt( int index )
        {
            throw new NotSupportedException();
        }

        bool IList.IsReadOnly
        {
            get
            {
                return true;
            }
        }

        bool IList.IsFixedSize
        {
            get
            {
                return false;
            }
        }

        int IList.Add( object value )
        {
            throw new NotSupportedException();
        }

        void IList.Clear()
        {
            throw new NotSupportedException();
        }

        void IList.Insert( int index, object value )
        {
            throw new NotSupportedException();
        }

        void IList.Remove( object value )
        {
            throw new NotSupportedException();
        }

        void IList.RemoveAt( int index )
        {
            throw new NotSupportedException();
        }

        bool ICollection<object>.IsReadOnly
        {
            get
            {
                // Delegates to the non-generic IsReadOnly so both interfaces give the same answer.
                return ( ( IList )this ).IsReadOnly;
            }
        }

        void ICollection<object>.Add( object item )
        {
            throw new NotSupportedException();
        }

        void ICollection<object>.Clear()
        {
            throw new NotSupportedException();
        }

        bool ICollection<object>.Remove( object item )
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Forwards to the non-generic CopyTo, which holds all the argument checks.
        /// </summary>
        void ICollection<object>.CopyTo( object[] array, int index )
        {
            ( ( ICollection )this ).CopyTo( array, index );
        }

        bool ICollection.IsSynchronized
        {
            get
            {
                return false;
            }
        }

        object ICollection.SyncRoot
        {
            get
            {
                // Locking on SyncRoot locks the source object itself, which is shared by every
                // VirtualList built on that source.
                return m_source;
            }
        }

        void ICollection.CopyTo( Array array, int index )
        {
            // NOTE: This operation cannot be atomic because that would require the source to remain locked while
            // copying the items locked who may not be the same between repeated iterations which would be very
            // expensive and not typically expected either. In other words, the copy operation is only synchronized
            // on a best effort basis.

            if( array == null )
            {
                throw new ArgumentNullException( "array" );
            }

            if( index < 0 )
            {
                throw new ArgumentOutOfRangeException( "index" );
            }

            // Only one-dimensional arrays can be filled, since SetValue is called with a single
            // index.
            if( array.Rank != 1 )
            {
                throw new ArgumentException();
            }

            // A start index at or past the end copies nothing and does not throw, e.g. index 5
            // into a 5-slot array.
            if( index >= array.Length )
            {
                return;
            }

            // If the source yields more items than fit, copying stops once the array is full, e.g.
            // 10 items into a 4-slot array from index 1 copies three; if it yields fewer, the
            // remaining slots are left unchanged.
            foreach( var item in this )
            {
                array.SetValue( item, index );

                index++;

                if( index >= array.Length )
                {
                    break;
                }
            }
        }

        IEnumerator<object> IEnumerable<object>.GetEnumerator()
        {
            // Each enumeration asks the source for a new sequence for this list.
            return m_source.GetItems( this ).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ( ( IEnumerable<object> )this ).GetEnumerator();
        }

        /// <summary>
        /// Immutable pair of an item and the lock obtained with it from the source.
        /// </summary>
        private sealed class Entry : IVirtualListItem
        {
            internal Entry( object item, IDisposable itemLock )
            {
                this.Item = item;
                this.Lock = itemLock;
            }

            public object Item { get; }
            public IDisposable Lock { get; }
        }
    }
}
