using System;
using System.Collections;

namespace Xceed.Utils.Collections
{
  /// <summary>
  /// Base of the typed lists (StringList, FtpItemInfoList, FtpListingParserList). Subclasses expose
  /// typed members over the protected List* methods and decide through IsFixedSize/IsReadOnly
  /// whether the list may change; OnValidate checks each value before it is stored.
  /// </summary>
  public abstract class ListBase : IList
  {
    protected ListBase()
    {
    }

    /// <summary>
    /// An empty list with room for capacity items.
    /// </summary>
    protected ListBase( int capacity )
    {
      m_items.Capacity = capacity;
    }

    /// <summary>
    /// Copies the items of the template (the items themselves are shared, not cloned).
    /// </summary>
    protected ListBase( ListBase template )
    {
      if( template == null )
        throw new ArgumentNullException( "template" );

      m_items.AddRange( template.m_items );
    }

    public int Count
    {
      get
      {
        return m_items.Count;
      }
    }

    /// <summary>
    /// A copy of the items, in order.
    /// </summary>
    public object[] Array
    {
      get
      {
        return m_items.ToArray();
      }
    }

    public virtual bool IsFixedSize
    {
      get
      {
        return false;
      }
    }

    public virtual bool IsReadOnly
    {
      get
      {
        return false;
      }
    }

    public IEnumerator GetEnumerator()
    {
      return m_items.GetEnumerator();
    }

    /// <summary>
    /// Replaces the items with those of the array, fixed-size lists included (no validation).
    /// </summary>
    protected void ArrayInit( Array items )
    {
      m_items.Clear();
      m_items.AddRange( items );
    }

    protected int ListAdd( object value )
    {
      this.CheckFixedSize();
      this.OnValidate( value );

      int index = m_items.Count;
      bool cancel = false;
      this.OnInsert( ref index, value, ref cancel );

      if( cancel )
        return -1;

      m_items.Insert( index, value );
      this.OnInsertComplete( index, value );
      return index;
    }

    protected void ListClear()
    {
      this.CheckFixedSize();
      m_items.Clear();
      this.OnClearComplete();
    }

    protected bool ListContains( object value )
    {
      return m_items.Contains( value );
    }

    protected int ListIndexOf( object value )
    {
      return m_items.IndexOf( value );
    }

    protected object ListGetItem( int index )
    {
      return m_items[ index ];
    }

    protected void ListSetItem( int index, object value )
    {
      if( this.IsReadOnly )
        throw new NotSupportedException( "The list is read-only." );

      this.OnValidate( value );
      m_items[ index ] = value;
    }

    protected void ListRemoveAt( int index )
    {
      this.CheckFixedSize();
      object value = m_items[ index ];
      m_items.RemoveAt( index );
      this.OnRemoveComplete( index, value );
    }

    protected void ListInsert( int index, object value )
    {
      this.CheckFixedSize();
      this.OnValidate( value );

      bool cancel = false;
      this.OnInsert( ref index, value, ref cancel );

      if( cancel )
        return;

      m_items.Insert( index, value );
      this.OnInsertComplete( index, value );
    }

    protected void ListRemove( object value )
    {
      this.CheckFixedSize();
      int index = m_items.IndexOf( value );

      if( index >= 0 )
      {
        m_items.RemoveAt( index );
        this.OnRemoveComplete( index, value );
      }
    }

    /// <summary>
    /// Called before an item is inserted (Add included): a subclass may move the index or cancel.
    /// The other hooks follow an insertion, a removal and a clear.
    /// </summary>
    protected virtual void OnInsert( ref int index, object value, ref bool cancel )
    {
    }

    protected virtual void OnInsertComplete( int index, object value )
    {
    }

    protected virtual void OnRemoveComplete( int index, object value )
    {
    }

    protected virtual void OnClearComplete()
    {
    }

    /// <summary>
    /// Refuses null; subclasses add their type check.
    /// </summary>
    protected virtual void OnValidate( object value )
    {
      if( value == null )
        throw new ArgumentNullException( "value" );
    }

    private void CheckFixedSize()
    {
      if( this.IsReadOnly )
        throw new NotSupportedException( "The list is read-only." );

      if( this.IsFixedSize )
        throw new NotSupportedException( "The list has a fixed size." );
    }

    #region IList Members

    int IList.Add( object value )
    {
      return this.ListAdd( value );
    }

    void IList.Clear()
    {
      this.ListClear();
    }

    bool IList.Contains( object value )
    {
      return this.ListContains( value );
    }

    int IList.IndexOf( object value )
    {
      return this.ListIndexOf( value );
    }

    void IList.Insert( int index, object value )
    {
      this.ListInsert( index, value );
    }

    void IList.Remove( object value )
    {
      this.ListRemove( value );
    }

    void IList.RemoveAt( int index )
    {
      this.ListRemoveAt( index );
    }

    object IList.this[ int index ]
    {
      get
      {
        return this.ListGetItem( index );
      }
      set
      {
        this.ListSetItem( index, value );
      }
    }

    #endregion

    #region ICollection Members

    void ICollection.CopyTo( System.Array array, int index )
    {
      m_items.CopyTo( array, index );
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
        return m_items.SyncRoot;
      }
    }

    #endregion

    private ArrayList m_items = new ArrayList();
  }
}
