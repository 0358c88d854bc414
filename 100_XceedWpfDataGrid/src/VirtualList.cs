/*
 * Presents an item source as a read-only list. It holds no items: each read is forwarded to an
 * IVirtualListSource, passing this list so the source knows which list is asking. Every mutating
 * member throws NotSupportedException. Change events fire only when outside code calls
 * NotifyCollectionChanged or NotifyPropertyChanged. GetItemAt also hands back a lock from the
 * source, wrapped together with the item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq.Expressions;
using Xceed.Utils;

namespace Xceed.Wpf.DataGrid
{
  internal sealed class VirtualList : IVirtualList, IList<object>, IList, INotifyCollectionChanged, INotifyPropertyChanged
  {
    #region Internal Static Readonly Fields

    /// <summary>
    /// The property name comes from a lambda expression rather than a literal, so it stays correct
    /// if Count is renamed.
    /// </summary>
    internal static readonly string CountPropertyName = PropertyHelper.GetPropertyName<VirtualList, int>( s => s.Count );
    /// <summary>
    /// "Item[]" is the property name WPF data binding uses for indexer changes.
    /// </summary>
    internal static readonly string IndexerPropertyName = "Item[]";
    internal static readonly string ItemCountPropertyName = PropertyHelper.GetPropertyName<VirtualList, int>( s => s.ItemCount );

    #endregion

    #region Private Fields

    /// <summary>
    /// The only state; every member queries it again, so results always reflect the source's
    /// current contents.
    /// </summary>
    private readonly IVirtualListSource m_source;

    #endregion

    #region Constructors

    internal VirtualList( IVirtualListSource source )
    {
      if( source == null )
        throw new ArgumentNullException( "source" );

      m_source = source;
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Computed by the source on every access, not cached.
    /// </summary>
    public int Count
    {
      get
      {
        return m_source.GetCount( this );
      }
    }

    /// <summary>
    /// Asks the source for its leaf count, a separate query from Count, so the two values can
    /// differ.
    /// </summary>
    public int ItemCount
    {
      get
      {
        return m_source.GetLeafCount( this );
      }
    }

    public object this[ int index ]
    {
      get
      {
        // The cast to IVirtualList selects the source overload that takes the interface.
        return m_source.GetItemAt( ( IVirtualList )this, index );
      }
      set
      {
        throw new NotSupportedException();
      }
    }

    #endregion

    #region IList<object> Members

    void IList<object>.Insert( int index, object item )
    {
      throw new NotSupportedException();
    }

    void IList<object>.RemoveAt( int index )
    {
      throw new NotSupportedException();
    }

    #endregion

    #region IList Members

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

    #endregion

    #region ICollection<object> Members

    bool ICollection<object>.IsReadOnly
    {
      get
      {
        // Delegates to the IList implementation so both interfaces report the same value.
        return( ( IList )this ).IsReadOnly;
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

    void ICollection<object>.CopyTo( object[] array, int index )
    {
      ( ( ICollection )this ).CopyTo( array, index );
    }

    #endregion

    #region ICollection Members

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
        return m_source;
      }
    }

    /// <summary>
    /// Copies items in enumeration order starting at index and stops once the array is full, so a
    /// list longer than the remaining space does not throw. For example, with a 5-slot array, index
    /// 3 and a 10-item list, only the first two items are written, into slots 3 and 4.
    /// </summary>
    void ICollection.CopyTo( Array array, int index )
    {
      if( array == null )
        throw new ArgumentNullException( "array" );

      if( index < 0 )
        throw new ArgumentOutOfRangeException( "index" );

      if( array.Rank != 1 )
        throw new ArgumentException();

      // An index at or past the end is not an error; nothing is copied.
      if( index >= array.Length )
        return;

      foreach( var val in this )
      {
        array.SetValue( val, index++ );

        if( index >= array.Length )
          break;
      }
    }

    #endregion

    #region IEnumerable<object> Members

    IEnumerator<object> IEnumerable<object>.GetEnumerator()
    {
      // Enumeration is produced entirely by the source's GetItems sequence.
      return m_source.GetItems( this ).GetEnumerator();
    }

    #endregion

    #region IEnumerable Members

    IEnumerator IEnumerable.GetEnumerator()
    {
      // The non-generic enumerator shares the generic path.
      return ( this as IEnumerable<object> ).GetEnumerator();
    }

    #endregion

    #region Events

    public event NotifyCollectionChangedEventHandler CollectionChanged;

    private void OnCollectionChanged( NotifyCollectionChangedEventArgs e )
    {
      // The null-conditional call means raising with no subscribers does nothing.
      this.CollectionChanged?.Invoke( this, e );
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged( PropertyChangedEventArgs e )
    {
      this.PropertyChanged?.Invoke( this, e );
    }

    #endregion

    #region Public Methods

    public int IndexOf( object item )
    {
      return m_source.GetIndexOf( this, item );
    }

    public bool Contains( object item )
    {
      return m_source.Contains( this, item );
    }

    /// <summary>
    /// The source returns the item and a lock through the out parameter. Entry only carries the
    /// lock and never disposes it, so releasing it is left to whoever receives the Entry.
    /// </summary>
    public IVirtualListItem GetItemAt( int index )
    {
      IDisposable itemLock;

      return new Entry( m_source.GetItemAt( ( IVirtualList )this, index, out itemLock ), itemLock );
    }

    #endregion

    #region Internal Methods

    /// <summary>
    /// These public methods are the only way events reach subscribers; the list never raises them
    /// on its own.
    /// </summary>
    public void NotifyCollectionChanged( NotifyCollectionChangedEventArgs e )
    {
      this.OnCollectionChanged( e );
    }

    public void NotifyPropertyChanged( PropertyChangedEventArgs e )
    {
      this.OnPropertyChanged( e );
    }

    #endregion

    #region Private Types
    
    /// <summary>
    /// An immutable pair of the fetched item and the lock obtained with it.
    /// </summary>
    private sealed class Entry : IVirtualListItem
    {
      #region Private Fields

      private readonly object m_item;
      private readonly IDisposable m_itemLock;

      #endregion

      #region Internal Constructors

      internal Entry( object item, IDisposable itemLock )
      {
        m_item = item;
        m_itemLock = itemLock;
      }

      #endregion
      
      #region Public Properties

      public object Item
      {
        get
        {
          return m_item;
        }
      }

      public IDisposable Lock
      {
        get
        {
          return m_itemLock;
        }
      }

      #endregion
    }

    #endregion
  }
}
