using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Xceed.Utils.Collections
{
  // One-to-one map, looked up from either side (VirtualPageManager's group ↔ virtual list mapping).
  public class BiMap<TKey, TValue>
  {
    public int Count
    {
      get
      {
        return m_values.Count;
      }
    }

    public void Add( TKey key, TValue value )
    {
      // Both sides are checked before either dictionary changes, so a rejected pair leaves the two
      // mirrored; a null key or value throws from Dictionary.
      if( m_values.ContainsKey( key ) )
        throw new ArgumentException( "The key is already mapped.", "key" );

      if( m_keys.ContainsKey( value ) )
        throw new ArgumentException( "The value is already mapped.", "value" );

      m_values.Add( key, value );
      m_keys.Add( value, key );
    }

    public bool TryGetValue( TKey key, out TValue value )
    {
      return m_values.TryGetValue( key, out value );
    }

    public bool TryGetKey( TValue value, out TKey key )
    {
      return m_keys.TryGetValue( value, out key );
    }

    public bool RemoveKey( TKey key )
    {
      TValue value;
      if( !m_values.TryGetValue( key, out value ) )
        return false;

      // Both directions go together so the two dictionaries stay mirrored.
      m_values.Remove( key );
      m_keys.Remove( value );
      return true;
    }

    private readonly Dictionary<TKey, TValue> m_values = new Dictionary<TKey, TValue>();
    private readonly Dictionary<TValue, TKey> m_keys = new Dictionary<TValue, TKey>();
  }

  // Dictionary holding its keys weakly: an entry goes once its key is collected (peers cached per item, per
  // dispatcher). Keys compare by reference.
  public class WeakDictionary<TKey, TValue> where TKey : class
  {
    public int Count
    {
      get
      {
        // Purged first so that collected keys are not counted.
        this.Purge();
        return m_entries.Count;
      }
    }

    public void Add( TKey key, TValue value )
    {
      if( key == null )
        throw new ArgumentNullException( "key" );

      this.Purge();

      if( this.ContainsKey( key ) )
        throw new ArgumentException( "An entry with the same key already exists.", "key" );

      // Only the key is held weakly; the value is held strongly until Purge or Remove.
      m_entries.Add( new WeakKey( key ), value );
    }

    public bool ContainsKey( TKey key )
    {
      TValue value;
      return this.TryGetValue( key, out value );
    }

    public bool TryGetValue( TKey key, out TValue value )
    {
      if( key == null )
      {
        value = default( TValue );
        return false;
      }

      // A fresh WeakKey finds the stored one because both hash by identity and compare their live
      // targets by reference.
      return m_entries.TryGetValue( new WeakKey( key ), out value );
    }

    public bool Remove( TKey key )
    {
      return ( key != null ) && m_entries.Remove( new WeakKey( key ) );
    }

    private void Purge()
    {
      foreach( var dead in m_entries.Keys.Where( k => !k.IsAlive ).ToList() )
        m_entries.Remove( dead );
    }

    private sealed class WeakKey : IEquatable<WeakKey>
    {
      internal WeakKey( TKey key )
      {
        m_reference = new WeakReference( key );
        // The identity hash is kept, so the entry stays in its bucket after the key is collected
        // and Purge can still remove it.
        m_hashCode = System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode( key );
      }

      internal bool IsAlive
      {
        get
        {
          return m_reference.IsAlive;
        }
      }

      public bool Equals( WeakKey other )
      {
        if( object.ReferenceEquals( this, other ) )
          return true;

        var target = m_reference.Target;
        // A collected target equals no other key, so a dead entry is reachable only through its
        // own WeakKey, as in Purge.
        return ( other != null ) && ( target != null ) && object.ReferenceEquals( target, other.m_reference.Target );
      }

      public override bool Equals( object obj )
      {
        return this.Equals( obj as WeakKey );
      }

      public override int GetHashCode()
      {
        return m_hashCode;
      }

      private readonly WeakReference m_reference;
      private readonly int m_hashCode;
    }

    private readonly Dictionary<WeakKey, TValue> m_entries = new Dictionary<WeakKey, TValue>();
  }

  // Observable list of distinct values (a column's distinct values): adding a value already present does nothing.
  public class ObservableHashList : ObservableCollection<object>
  {
    // Orders the values (natural order unless a comparer is given).
    public void Sort( IComparer comparer = null )
    {
      // Comparer.Default throws when two values cannot be compared.
      comparer = comparer ?? Comparer.Default;
      var sorted = this.ToList();
      sorted.Sort( ( x, y ) => comparer.Compare( x, y ) );

      // Positions before i are final, so each step places one value: c,a,b takes Move(1,0) then
      // Move(2,1) to become a,b,c.
      for( int i = 0; i < sorted.Count; i++ )
      {
        int oldIndex = this.IndexOf( sorted[ i ] );
        if( oldIndex != i )
          this.Move( oldIndex, i );
      }
    }

    protected override void InsertItem( int index, object item )
    {
      // null is kept in the set as s_null; a value already present is dropped without any change
      // notification.
      if( m_items.Contains( item ?? s_null ) )
        return;

      m_items.Add( item ?? s_null );
      base.InsertItem( index, item );
    }

    protected override void RemoveItem( int index )
    {
      m_items.Remove( this[ index ] ?? s_null );
      base.RemoveItem( index );
    }

    protected override void SetItem( int index, object item )
    {
      m_items.Remove( this[ index ] ?? s_null );
      m_items.Add( item ?? s_null );
      base.SetItem( index, item );
    }

    protected override void ClearItems()
    {
      m_items.Clear();
      base.ClearItems();
    }

    // Changes made inside are announced once, as a reset, at the end.
    public IDisposable DeferINotifyCollectionChanged()
    {
      m_deferCount++;
      return new Xceed.Utils.Wpf.ActionDisposable( () =>
      {
        if( --m_deferCount == 0 && m_changedWhileDeferred )
        {
          m_changedWhileDeferred = false;
          base.OnCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Reset ) );
        }
      } );
    }

    protected override void OnCollectionChanged( NotifyCollectionChangedEventArgs e )
    {
      if( m_deferCount > 0 )
      {
        // Only collection changes are held; Count and indexer property changes still go out one by
        // one.
        m_changedWhileDeferred = true;
        return;
      }

      base.OnCollectionChanged( e );
    }

    private int m_deferCount;
    private bool m_changedWhileDeferred;

    /// <summary>
    /// Hides the base Contains with a set lookup; a call through a base-typed reference does the
    /// base linear search.
    /// </summary>
    public new bool Contains( object item )
    {
      return m_items.Contains( item ?? s_null );
    }

    private static readonly object s_null = new object();
    private readonly HashSet<object> m_items = new HashSet<object>();
  }
}

namespace Xceed.Wpf.DataGrid
{
  // Linked list with a hash of its nodes (values are unique): the columns of a row or merged header by visible
  // position. The grid stand-in fills it with AddLast; nothing else in the folders adds to or reads it.
  public class HashedLinkedList<T> : IEnumerable<T>
  {
    public LinkedListNode<T> AddLast( T value )
    {
      // Checked before the list changes, so a duplicate leaves both the list and the hash
      // unchanged.
      if( m_nodes.ContainsKey( value ) )
        throw new ArgumentException( "The value is already in the list.", "value" );

      var node = m_list.AddLast( value );
      m_nodes.Add( value, node );
      return node;
    }

    public IEnumerator<T> GetEnumerator()
    {
      return m_list.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }

    private readonly LinkedList<T> m_list = new LinkedList<T>();
    private readonly Dictionary<T, LinkedListNode<T>> m_nodes = new Dictionary<T, LinkedListNode<T>>();
  }
}
