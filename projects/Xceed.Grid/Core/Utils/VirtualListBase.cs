using System;
using System.Collections;

namespace Xceed.Grid.Collections
{
  /// <summary>
  /// A list whose items may be created on demand. An entry of the inner array is either the item,
  /// a WeakReference to it (the item may be collected and is then created again), or null (a
  /// placeholder: the item is created from CreateItemFromTemplate on first access).
  /// The On* hooks follow CollectionBase: a hook may cancel the change.
  /// </summary>
  public abstract class VirtualListBase : IList
  {
    protected VirtualListBase()
      : this( 0, false )
    {
    }

    /// <summary>
    /// With initCount, Count starts at initialCapacity, all placeholders. A negative capacity is
    /// clamped to 0 and adds none.
    /// </summary>
    protected VirtualListBase( int initialCapacity, bool initCount )
    {
      m_array = new ArrayList( Math.Max( initialCapacity, 0 ) );

      if( initCount )
      {
        for( int i = 0; i < initialCapacity; i++ )
          m_array.Add( null );
      }
    }

    public int Count
    {
      get { return m_array.Count; }
    }

    public virtual bool IsFixedSize
    {
      get { return false; }
    }

    public virtual bool IsReadOnly
    {
      get { return false; }
    }

    public object this[ int index ]
    {
      get { return this.ListGetItem( index ); }
    }

    /// <summary>
    /// The raw entries: items, WeakReferences and placeholders (null).
    /// </summary>
    protected internal ArrayList Array
    {
      get { return m_array; }
    }

    /// <summary>
    /// The enumerator works on a snapshot, so every placeholder item is created up front. Changes
    /// made during enumeration are not seen.
    /// </summary>
    public IEnumerator GetEnumerator()
    {
      int count = this.Count;
      object[] items = new object[ count ];

      for( int i = 0; i < count; i++ )
        items[ i ] = this.ListGetItem( i );

      return items.GetEnumerator();
    }

    #region Item creation

    /// <summary>
    /// Creates the item of a placeholder or of a collected weak entry.
    /// </summary>
    protected abstract object CreateItemFromTemplate( int index );

    protected virtual void OnItemCreatedFromTemplate( int index )
    {
    }

    protected virtual void OnPlaceHolderInserted( int index )
    {
    }

    protected virtual void OnPlaceHolderRemoved( int index )
    {
    }

    /// <summary>
    /// The item if it exists (null for a placeholder or a collected weak entry); never creates one.
    /// </summary>
    protected internal object GetRawItem( int index )
    {
      bool isWeakRef;
      return this.GetRawItem( index, out isWeakRef );
    }

    /// <summary>
    /// isWeakRef is true even when the target was collected and null is returned.
    /// </summary>
    protected internal object GetRawItem( int index, out bool isWeakRef )
    {
      object entry = m_array[ index ];
      WeakReference weak = entry as WeakReference;

      isWeakRef = ( weak != null );

      if( weak != null )
        return weak.Target;

      return entry;
    }

    /// <summary>
    /// Holds the item at index strongly from now on.
    /// </summary>
    protected internal void PromoteToStrongRef( int index )
    {
      // Does nothing for a strong entry, a placeholder or a collected target.
      WeakReference weak = m_array[ index ] as WeakReference;

      if( weak != null )
      {
        object target = weak.Target;

        if( target != null )
          m_array[ index ] = target;
      }
    }

    /// <summary>
    /// Placeholders skip OnValidate, the read-only check and the insert hooks; only
    /// OnPlaceHolderInserted runs.
    /// </summary>
    internal void InsertPlaceHolder( int index )
    {
      m_array.Insert( index, null );
      this.OnPlaceHolderInserted( index );
    }

    internal void AddPlaceHolder()
    {
      this.InsertPlaceHolder( m_array.Count );
    }

    internal void RemovePlaceHolder( int index )
    {
      m_array.RemoveAt( index );
      this.OnPlaceHolderRemoved( index );
    }

    #endregion

    #region List* helpers

    protected object ListGetItem( int index )
    {
      if( ( index < 0 ) || ( index >= m_array.Count ) )
        throw new ArgumentOutOfRangeException( "index", index, "The index must be greater than or equal to 0 and less than Count." );

      object item = this.GetRawItem( index );

      // Null means a placeholder or a collected weak entry; either way the item is created again.
      // It is then stored weakly, so it may be collected and recreated on a later access.
      if( item == null )
      {
        item = this.CreateItemFromTemplate( index );
        m_array[ index ] = new WeakReference( item );
        this.OnItemCreatedFromTemplate( index );

        // Only the cells of data rows are virtualized: those of the other rows (headers,
        // summaries, insertion row) keep their state between uses.
        Xceed.Grid.Cell cell = item as Xceed.Grid.Cell;

        // Cells of non-data rows are held strongly, so they are never recreated.
        if( ( cell != null ) && !( cell.ParentRow is Xceed.Grid.DataRow ) )
          this.PromoteToStrongRef( index );

        // The hook may have promoted it: read the entry again.
        object current = this.GetRawItem( index );

        if( current != null )
          item = current;
      }

      return item;
    }

    protected void ListSetItem( int index, object value )
    {
      if( this.IsReadOnly )
        throw new NotSupportedException( "The list is read-only." );

      this.OnValidate( value );
      // Reading the old value checks the range. For a placeholder, it also creates the item so
      // OnSet gets a real oldValue.
      object oldValue = this.ListGetItem( index );
      bool cancel = false;
      this.OnSet( index, oldValue, value, ref cancel );

      if( cancel )
        return;

      m_array[ index ] = value;
      this.OnSetComplete( index, oldValue, value );
    }

    /// <summary>
    /// The index is looked up again because OnInsert may move it. The result is -1 if a hook
    /// cancelled the insert, or the first occurrence if the value was already present.
    /// </summary>
    protected int ListAdd( object value )
    {
      int index = m_array.Count;
      this.ListInsert( index, value );
      return this.ListIndexOf( value );
    }

    protected void ListInsert( int index, object value )
    {
      this.CheckChangeable();
      this.OnValidate( value );

      bool cancel = false;
      // OnInsert may change the index or cancel the insert.
      this.OnInsert( ref index, value, ref cancel );

      if( cancel )
        return;

      m_array.Insert( index, value );
      this.OnInsertComplete( index, value );
    }

    protected void ListRemove( object value )
    {
      int index = this.ListIndexOf( value );

      if( index >= 0 )
        this.ListRemoveAt( index );
    }

    protected void ListRemoveAt( int index )
    {
      this.CheckChangeable();

      // The raw entry is passed, so hooks may receive null for a placeholder or collected entry;
      // no item is created just to remove it.
      object value = this.GetRawItem( index );
      bool cancel = false;
      this.OnRemove( index, value, ref cancel );

      if( cancel )
        return;

      m_array.RemoveAt( index );
      this.OnRemoveComplete( index, value );
    }

    protected void ListClear()
    {
      this.CheckChangeable();

      bool cancel = false;
      this.OnClear( ref cancel );

      if( cancel )
        return;

      m_array.Clear();
      this.OnClearComplete();
    }

    protected bool ListContains( object value )
    {
      return ( this.ListIndexOf( value ) >= 0 );
    }

    /// <summary>
    /// Looks through the existing items only: a placeholder cannot be the value searched.
    /// </summary>
    protected int ListIndexOf( object value )
    {
      // Matching is by reference, not Equals; null never matches because null entries are
      // placeholders.
      if( value == null )
        return -1;

      int count = m_array.Count;

      for( int i = 0; i < count; i++ )
      {
        if( object.ReferenceEquals( this.GetRawItem( i ), value ) )
          return i;
      }

      return -1;
    }

    #endregion

    #region Internal changes (no hooks, no checks)

    /// <summary>
    /// These skip validation, the read-only and fixed-size checks, and all hooks. They may store
    /// nulls or WeakReferences directly.
    /// </summary>
    protected internal int InternalAdd( object value )
    {
      return m_array.Add( value );
    }

    protected internal void InternalInsert( int index, object value )
    {
      m_array.Insert( index, value );
    }

    protected internal void InternalRemoveAt( int index )
    {
      m_array.RemoveAt( index );
    }

    protected internal void ArrayRemoveAt( int index )
    {
      m_array.RemoveAt( index );
    }

    protected internal void ArrayInsert( int index, object value )
    {
      m_array.Insert( index, value );
    }

    #endregion

    #region Hooks

    /// <summary>
    /// Null is rejected because a null entry means a placeholder.
    /// </summary>
    protected virtual void OnValidate( object value )
    {
      if( value == null )
        throw new ArgumentNullException( "value" );
    }

    protected virtual void OnInsert( ref int index, object value, ref bool cancel )
    {
    }

    protected virtual void OnInsertComplete( int index, object value )
    {
    }

    protected virtual void OnRemove( int index, object value, ref bool cancel )
    {
    }

    protected virtual void OnRemoveComplete( int index, object value )
    {
    }

    protected virtual void OnSet( int index, object oldValue, object newValue, ref bool cancel )
    {
    }

    protected virtual void OnSetComplete( int index, object oldValue, object newValue )
    {
    }

    protected virtual void OnClear( ref bool cancel )
    {
    }

    protected virtual void OnClearComplete()
    {
    }

    #endregion

    /// <summary>
    /// Read-only is reported before fixed size.
    /// </summary>
    private void CheckChangeable()
    {
      if( this.IsReadOnly )
        throw new NotSupportedException( "The list is read-only." );

      if( this.IsFixedSize )
        throw new NotSupportedException( "The list has a fixed size." );
    }

    #region IList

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
      get { return this.ListGetItem( index ); }
      set { this.ListSetItem( index, value ); }
    }

    /// <summary>
    /// Every item is created, placeholders included.
    /// </summary>
    void ICollection.CopyTo( System.Array array, int index )
    {
      int count = this.Count;

      for( int i = 0; i < count; i++ )
        array.SetValue( this.ListGetItem( i ), index + i );
    }

    bool ICollection.IsSynchronized
    {
      get { return false; }
    }

    object ICollection.SyncRoot
    {
      get { return m_array.SyncRoot; }
    }

    #endregion

    private ArrayList m_array;
  }
}
