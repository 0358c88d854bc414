using System;
using System.Collections;
using System.Collections.Generic;

namespace Xceed.Wpf.Toolkit.Chart
{
  public delegate void ListChangedEventHandler<T>( object sender, ListChangedEventArgs<T> e );

  /// <summary>A change of a ListBase: where, the items that left, the items that came, and how.</summary>
  public class ListChangedEventArgs<T> : EventArgs
  {
    public ListChangedEventArgs( int index, T[] oldItems, T[] newItems, ListActionType actionType )
    {
      this.Index = index;
      this.OldItems = oldItems;
      this.NewItems = newItems;
      this.ActionType = actionType;
    }

    public int Index { get; private set; }

    public T[] OldItems { get; private set; }

    public T[] NewItems { get; private set; }

    public ListActionType ActionType { get; private set; }
  }

  /// <summary>
  /// The list the chart keeps its areas, series, points and primitives in: every change raises
  /// ListChanged once (AddRange and Clear included).
  /// </summary>
  public class ListBase<T> : IList<T>, IList
  {
    private readonly List<T> m_items = new List<T>();

    public event ListChangedEventHandler<T> ListChanged;

    public int Count
    {
      get { return m_items.Count; }
    }

    public bool IsReadOnly
    {
      get { return false; }
    }

    public T this[ int index ]
    {
      get
      {
        return m_items[ index ];
      }
      set
      {
        T old = m_items[ index ];
        m_items[ index ] = value;
        // A Set raises one event carrying both the old and the new item.
        this.OnListChanged( new ListChangedEventArgs<T>( index, new T[] { old }, new T[] { value }, ListActionType.Set ) );
      }
    }

    public virtual void Insert( int index, T item )
    {
      m_items.Insert( index, item );
      this.OnListChanged( new ListChangedEventArgs<T>( index, null, new T[] { item }, ListActionType.Insert ) );
    }

    public virtual void Add( T item )
    {
      // The count before Add is the index the new item lands at.
      int index = m_items.Count;
      m_items.Add( item );
      this.OnListChanged( new ListChangedEventArgs<T>( index, null, new T[] { item }, ListActionType.Insert ) );
    }

    public virtual void AddRange( T[] items )
    {
      if( items == null )
        throw new ArgumentNullException( "items" );

      int index = m_items.Count;
      m_items.AddRange( items );
      // Handlers get a shallow copy, so later changes to the caller's array do not alter the
      // event.
      this.OnListChanged( new ListChangedEventArgs<T>( index, null, ( T[] )items.Clone(), ListActionType.Insert ) );
    }

    public virtual void Clear()
    {
      // The items are taken before clearing, so handlers see what left. An empty list still raises
      // the event, with an empty array.
      T[] old = m_items.ToArray();
      m_items.Clear();
      this.OnListChanged( new ListChangedEventArgs<T>( 0, old, null, ListActionType.Clear ) );
    }

    public virtual bool Remove( T item )
    {
      int index = m_items.IndexOf( item );
      // A missing item returns false and raises no event.
      if( index < 0 )
        return false;

      this.RemoveAtCore( index );
      return true;
    }

    public virtual void RemoveAt( int index )
    {
      // Out-of-range indexes are rejected here, before RemoveAtCore reads the item.
      if( index < 0 || index >= m_items.Count )
        throw new ArgumentOutOfRangeException( "index" );

      this.RemoveAtCore( index );
    }

    public bool Contains( T item )
    {
      return m_items.Contains( item );
    }

    public int IndexOf( T item )
    {
      return m_items.IndexOf( item );
    }

    public void CopyTo( T[] array, int arrayIndex )
    {
      m_items.CopyTo( array, arrayIndex );
    }

    public T[] ToArray()
    {
      return m_items.ToArray();
    }

    public IEnumerator<T> GetEnumerator()
    {
      return m_items.GetEnumerator();
    }

    protected virtual void OnListChanged( ListChangedEventArgs<T> e )
    {
      ListChangedEventHandler<T> handler = this.ListChanged;
      // A local copy keeps the null check and the call on the same handler.
      if( handler != null )
        handler( this, e );
    }

    private void RemoveAtCore( int index )
    {
      T old = m_items[ index ];
      m_items.RemoveAt( index );
      this.OnListChanged( new ListChangedEventArgs<T>( index, new T[] { old }, null, ListActionType.Remove ) );
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return m_items.GetEnumerator();
    }

    #region IList

    object IList.this[ int index ]
    {
      get { return this[ index ]; }
      // The cast throws when the value is not a T.
      set { this[ index ] = ( T )value; }
    }

    bool IList.IsFixedSize
    {
      get { return false; }
    }

    int IList.Add( object value )
    {
      this.Add( ( T )value );
      // Add appends, so the new item is at Count - 1.
      return m_items.Count - 1;
    }

    bool IList.Contains( object value )
    {
      // A value that is not a T gives false instead of a cast exception.
      return ( value is T ) && this.Contains( ( T )value );
    }

    int IList.IndexOf( object value )
    {
      return ( value is T ) ? this.IndexOf( ( T )value ) : -1;
    }

    void IList.Insert( int index, object value )
    {
      this.Insert( index, ( T )value );
    }

    void IList.Remove( object value )
    {
      // A value that is not a T is ignored.
      if( value is T )
        this.Remove( ( T )value );
    }

    void ICollection.CopyTo( Array array, int index )
    {
      ( ( ICollection )m_items ).CopyTo( array, index );
    }

    bool ICollection.IsSynchronized
    {
      get { return false; }
    }

    object ICollection.SyncRoot
    {
      get { return ( ( ICollection )m_items ).SyncRoot; }
    }

    #endregion
  }

  /// <summary>The data points of a series.</summary>
  public class DataPointsList<T> : ListBase<T>
    where T : DataPoint
  {
    /// <summary>
    /// This hides the base GetEnumerator only for a static DataPointsList type. Through ListBase or
    /// IEnumerable, the list's own enumerator is used.
    /// </summary>
    public new DataPointEnumerator<T> GetEnumerator()
    {
      return new DataPointEnumerator<T>( this );
    }
  }
}
