/*
 * Presents the rows of a WinComboBox dropdown grid as a list of ComboBoxItem objects. An item
 * holds either a free array of values or a grid DataRow. Adding an array-backed item creates a
 * row, copies the values into its cells and attaches that row to the item. While the combo box
 * reports InBatchInitialization, ComboBoxItemList sends reads and writes to a cached list instead
 * of the grid, and InitializationEnded replays the cached items into the grid. A version counter,
 * bumped by RemoveAt, Clear and the IList Add and Remove, lets the enumerator detect changes made
 * through the list.
 */
using System;
using System.Collections;
using System.ComponentModel;
using Xceed.Grid;

namespace Xceed.Editors 
{
  /// <summary>
  /// Holds the values of one dropdown row. When a DataRow is set, it takes precedence over the
  /// array in ValueCount and in both indexers.
  /// </summary>
  [TypeConverter("Xceed.Editors.Design.ComboBoxItemConverter,Xceed.Editors.Design")]
  public sealed class ComboBoxItem
  {
    /// <summary>
    /// A null array leaves the item without values: ValueCount is -1, Values is null, and
    /// ComboBoxItemList.Add rejects the item. A non-null array is stored by reference.
    /// </summary>
    public ComboBoxItem( object[] values )
    {
      if( values == null )
      {
        return;
      }

      m_values = values;
    }

    /// <summary>
    /// Creates a row-backed wrapper with no value array, as the list's indexer, CopyTo and
    /// enumerator do.
    /// </summary>
    internal ComboBoxItem( DataRow dataRow )
    {
      m_dataRow = dataRow;
    }

    public int ValueCount
    {
      get
      {
        if( DataRow != null )
        {
          return DataRow.Cells.Count;
        }

        if( m_values != null )
        {
          return m_values.Length;
        }

        // -1 means the item has neither a row nor an array.
        return -1;
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object this[ int index ]
    {
      get
      {
        if( DataRow != null )
        {
          return DataRow.Cells[ index ].Value;
        }

        if( m_values != null )
        {
          return m_values[ index ];
        }

        // Reached only when the item has neither a row nor an array.
        throw new IndexOutOfRangeException( "Index must be greater than 0 and less than or equal to Columns.Count." );
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object this[ string columnName ]
    {
      // Names can only be resolved through a row; array-backed items have no column names and
      // return null.
      get
      {
        if ( this.DataRow != null )
        {
          Cell cell = this.DataRow.Cells[ columnName ];

          if( cell != null )
          {
            return cell.Value;
          }

          return null;   
        }

        return null;
      }
    }

    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public object[] Values
    {
      get
      {
        // Returns a copy of the array, so changing the returned array leaves the item unchanged.
        // The array is checked before the row, unlike in ValueCount and the indexers. An added
        // item therefore keeps returning its original values rather than the row's current cells.
        // An empty array with no row gives null.
        if( ( m_values != null ) && ( m_values.Length > 0 ) )
        {
          object[] values = new object[ m_values.Length ];

          for( int i = 0; i < m_values.Length; i++ )
          {
            values[ i ] = m_values[ i ];
          }

          return values;
        }

        if( this.DataRow != null )
        {
          object[] values = new object[ this.DataRow.Cells.Count ];

          for( int i = 0; i < this.DataRow.Cells.Count; i++ )
          {
            values[ i ] = this.DataRow.Cells[ i ].Value;
          }

          return values;
        }

        return null;
      }
    }

    /// <summary>
    /// Items are equal when they share a non-null row or the same array reference. Failing that,
    /// arrays of equal length are compared element by element.
    /// </summary>
    public override bool Equals( object obj )
    {
      ComboBoxItem item = obj as ComboBoxItem;

      if( item != null )
      {
        if( ( item.DataRow != null ) && ( item.DataRow == this.DataRow ) )
        {
          return true;
        }

        if( item.m_values == m_values ) 
        {
          // When both arrays are null, the items are equal only if their rows are equal too; after
          // the first check, that means both rows are null.
          return ( m_values != null ) || ( item.DataRow == this.DataRow );
        }

        // Reached when one item is attached to a row and the other is not. A null array on either
        // side returns false.
        if( ( m_values == null ) || ( item.m_values == null ) )
        {
          return false;
        }

        int m_valuesLength = m_values.Length;

        if( m_valuesLength == item.m_values.Length )
        {
          bool result = true;

          // Compares each pair with the object == operator, which is reference equality, and stops
          // at the first mismatch. Arrays of different lengths fall through to false.
          for( int i = 0; i < m_valuesLength && result != false; i++ )
          {
            result &= ( m_values[ i ] == item.m_values[ i ] );
          }

          return result;
        }
      }

      return false;
    }

    /// <summary>
    /// A row-backed item hashes as its row. Otherwise the hash is the XOR of the element hashes,
    /// which ignores order: {a, b} and {b, a} hash alike.
    /// </summary>
    public override int GetHashCode() 
    {
      if( DataRow != null )
      {
        return DataRow.GetHashCode();
      }

      int count = m_values.Length;

      int hashcode = 0;
      for ( int i = 0; i < count; i++ )
        hashcode ^= m_values[ i ].GetHashCode();

      return hashcode;
    }

    /// <summary>
    /// Builds an array one shorter without the value at index, shifting later values left: {a, b,
    /// c} with index 1 becomes {a, c}. Only the array changes; any row is left as it is.
    /// </summary>
    internal void RemoveColumn( int index )
    {
      object[] vals = new object[ m_values.Length - 1 ];

      for( int i = 0; i < m_values.Length; i++ )
      {
        if( i != index )
        {
          if( i > index )
          {
            vals[ i - 1 ] = m_values[ i ];
          }
          else
          {
            vals[ i ] = m_values[ i ];
          }
        }
      }

      m_values = vals;
    }

    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    internal DataRow DataRow
    {
      get
      {
        return m_dataRow;
      }
      set
      {
        m_dataRow = value;
      }
    }

    /// <summary>
    /// Returns the first position where element.Equals matches, or -1 for a null array or no match.
    /// </summary>
    internal static int IndexOf( object element, object[] values )
    {
      if ( values == null ) 
      {
        return -1;
      }

      int length = values.Length;

      for ( int i = 0; i < length; i++ )
      {
        if ( element.Equals( values[ i ] ) ) 
        {
          return i;
        }
      }

      return -1;
    }

    private object[] m_values;
    private DataRow m_dataRow;
  }

  public sealed class ComboBoxItemList : IList
  {
    internal ComboBoxItemList( WinComboBox winComboBox )
    {
      m_comboBox = winComboBox;
    }

    /// <summary>
    /// Created on first use, so reading this outside batch mode allocates an empty cache.
    /// </summary>
    internal CachedItemList BatchInitialisationItemList
    {
      get
      {
        if ( m_batchInitialisationItemList == null )
        {
          m_batchInitialisationItemList = new CachedItemList();
        }

        return m_batchInitialisationItemList;
      }
    }

    internal void InitializationBegun()
    {
      // Starts each batch with an empty cache and drops anything left from before.
      m_batchInitialisationItemList = new CachedItemList();
    }

    /// <summary>
    /// Each cached item goes through IList.Add, which writes grid rows only when
    /// InBatchInitialization is false; otherwise the items go back into the cache. The cache is
    /// dropped afterwards.
    /// </summary>
    internal void InitializationEnded()
    {
      foreach ( object item in BatchInitialisationItemList )
      {
        ( ( IList )this ).Add( item );
      }

      m_batchInitialisationItemList = null;
    }

    public int ColumnCount
    {
      get
      {
        // During batch mode the count comes from the ColumnInfo list, since ColumnInfoList creates
        // no grid columns then.
        if( m_comboBox.InBatchInitialization )
        {
          return m_comboBox.Columns.Count;
        }

        return m_comboBox.DropDownControl.Columns.Count;
      }
    }

    public void RemoveAt( int index )
    {
      // Bumps the version in both modes, so any open enumerator throws on its next MoveNext.
      ++m_version;

      if ( m_comboBox.InBatchInitialization )
      {
        ( ( IList )BatchInitialisationItemList ).RemoveAt( index );
      }
      else
      {
        m_comboBox.DropDownControl.DataRows.RemoveAt( index );
      }
    }

    /// <summary>
    /// Only batch mode can insert. Otherwise the call forwards to IList.Insert, which always throws
    /// NotSupportedException.
    /// </summary>
    public void Insert( int index, ComboBoxItem item )
    {
      if ( m_comboBox.InBatchInitialization )
      {
        ( ( IList )BatchInitialisationItemList ).Insert( index, item );
      }
      else
      {
        ( ( IList )this ).Insert( index, item );
      }
    }

    void IList.Insert( int index, object value )
    {
      throw new NotSupportedException( "Items cannot be inserted into a ComboBoxItemList." );
    }

    public void Remove( ComboBoxItem item )
    {
      if ( m_comboBox.InBatchInitialization )
      {
        ( ( IList )BatchInitialisationItemList ).Remove( item );
      }
      else
      {
        ( ( IList )this ).Remove( item );
      }
    }

    /// <summary>
    /// Outside batch mode the item must wrap a row that belongs to a grid. That row is removed and
    /// the item detached, so the item can be added again. Items read through the indexer or
    /// enumerator wrap rows and can be removed this way.
    /// </summary>
    void IList.Remove( object value )
    {
      ++m_version;

      ComboBoxItem item = value as ComboBoxItem;

      if( item != null )
      {
        if ( m_comboBox.InBatchInitialization )
        {
          ( ( IList )BatchInitialisationItemList ).Remove( item );
        }
        else
        {
          if( ( item.DataRow != null ) && ( item.DataRow.ParentGrid != null ) )
          {
            ( ( IList )m_comboBox.DropDownControl.DataRows ).Remove( item.DataRow );
            item.DataRow = null;
          }
          else
          {
            throw new ArgumentException( "Could not find the ComboboxItem to remove.", "value" );
          }
        }
      }
      else
      {
        throw new ArgumentException( "The item to remove is not a ComboboxItem.", "value" );
      }
    }

    /// <summary>
    /// Outside batch mode membership is decided by the item's row, not its values; the object[]
    /// overload matches by values.
    /// </summary>
    public bool Contains( ComboBoxItem item )
    {
      if ( m_comboBox.InBatchInitialization )
      {
        return ( ( IList )BatchInitialisationItemList ).Contains( item );
      }

      return ( ( IList )this ).Contains( item );
    }

    /// <summary>
    /// True when an item holds the same values, in the same order.
    /// </summary>
    public bool Contains( object[] values )
    {
      // Each item is read through the indexer, and its value count must equal values.Length. The
      // values are then compared with the static object.Equals, which handles nulls; {1, "a"}
      // matches an item whose two values are 1 and "a".
      for( int index = 0; index < this.Count; index++ )
      {
        ComboBoxItem item = this[ index ];

        if( item.ValueCount != values.Length )
          continue;

        int i = 0;

        while( ( i < values.Length ) && object.Equals( item[ i ], values[ i ] ) )
          i++;

        if( i == values.Length )
          return true;
      }

      return false;
    }

    bool IList.Contains( object value )
    {
      ComboBoxItem item = value as ComboBoxItem;

      if( item != null )
      {
        if ( m_comboBox.InBatchInitialization )
        {
          return ( ( IList )BatchInitialisationItemList ).Contains( item );
        }

        return ( ( IList )m_comboBox.DropDownControl.DataRows ).Contains( item.DataRow );
      }

      return false;
    }

    public void Clear()
    {
      ++m_version;

      if ( m_comboBox.InBatchInitialization )
      {
        ( ( IList )BatchInitialisationItemList ).Clear();
      }
      else
      {
        m_comboBox.DropDownControl.DataRows.Clear();
      }
    }

    public int IndexOf( ComboBoxItem item )
    {
      // Outside batch mode this returns the position of the item's row among the grid rows.
      if ( m_comboBox.InBatchInitialization )
      {
        return ( ( IList )BatchInitialisationItemList ).IndexOf( item );
      }

      return ( ( IList )this ).IndexOf( item );
    }

    int IList.IndexOf( object value )
    {
      ComboBoxItem item = value as ComboBoxItem;

      if( item != null )
      {
        if ( m_comboBox.InBatchInitialization )
        {
          return ( ( IList )BatchInitialisationItemList ).IndexOf( item );
        }

        return m_comboBox.DropDownControl.DataRows.IndexOf( item.DataRow );
      }

      return -1;
    }

    public int Add( ComboBoxItem item )
    {
      // Values is null for an item built from a null or empty array with no row, so such items are
      // rejected. In batch mode the item is cached without any column check; otherwise
      // CreateColumns prepares or checks the grid columns first.
      if( item.Values == null )
      {
        throw new InvalidOperationException( "An attempt was made to add an item that does not contain values. An item must contain at least one value." );
      }

      if ( m_comboBox.InBatchInitialization )
      {
        return ( ( IList )BatchInitialisationItemList ).Add( item );
      }

      CreateColumns( item.Values );

      return ( ( IList )this ).Add( item );
    }

    /// <summary>
    /// Wraps the arguments in one item, so Add(1, "a") adds a two-value item.
    /// </summary>
    public void Add( params object[] values )
    {
      this.Add( new ComboBoxItem( values ) );
    }

    /// <summary>
    /// When the grid has no columns and there is no ColumnInfo, it adds one object-typed column per
    /// value: three values give Column1 to Column3. It then initializes the grid from the
    /// ColumnInfo list if the grid still has none, and requires the ColumnInfo count to equal the
    /// value count. When grid columns already exist, their count must equal the value count.
    /// </summary>
    private void CreateColumns( object[] values )
    {
      if( m_comboBox.DropDownControl.Columns.Count == 0 )
      {
        if( m_comboBox.InBatchInitialization )
        {
          throw new InvalidOperationException( "Values cannot be added while the combobox is being edited and no columns have been added." );
        }

        int valuesLength = values.Length;

        if( valuesLength == 0 )
        {
          throw new ArgumentException( "At least one value must be specified.", "values" );
        }

        // Create the column corresponding to the object
        if( m_comboBox.Columns.Count == 0 )
        {
          for( int i = 0; i < valuesLength; i++ )
          {
            m_comboBox.Columns.Add( new ColumnInfo( "Column" + ( i + 1 ), typeof( object ) ) );
          }
        }

        if( m_comboBox.DropDownControl.Columns.Count == 0 )
        {
          m_comboBox.InitializeColumns();
        }

        if( m_comboBox.Columns.Count != values.Length )
        {
          throw new ArgumentException( "The number of values being added must match the existing column count." );
        }
      }
      else
      {
        if( m_comboBox.DropDownControl.Columns.Count != values.Length )
        {
          throw new ArgumentException( "The number of values being added must match the existing column count." );
        }
      }
    }

    public void AddRange( ICollection valuesCollection )
    {
      // Each element must be an object[]; foreach casts it, so any other element throws
      // InvalidCastException and leaves the earlier rows added.
      foreach( object[] values in valuesCollection )
      {
        this.Add( values );
      }
    }

    int IList.Add( object value ) 
    {
      // Checks run in this order: a DataSource during batch mode, a null value, a wrong type, then
      // an item that already holds a row. The version is bumped only after all of them pass.
      if( ( m_comboBox.DropDownControl.DataSource != null ) && ( m_comboBox.InBatchInitialization ) )
      {
        throw new InvalidOperationException( "Cannot add items when the combobox is being initialized and a DataSource is set." );
      }

      ComboBoxItem item = value as ComboBoxItem;
      DataRow dataRow = null;

      if( value == null )
      {
        throw new ArgumentNullException( "value" );
      }

      if( item == null )
      {
        throw new InvalidOperationException( "Cannot add value of type " + value.GetType().ToString() + ". Only ComboBoxItems can be added to the list." );
      }

      if( item.DataRow != null )
      {
        throw new InvalidOperationException( "The ComboBoxItem already exists in a dropdown.");
      }

      ++m_version;

      if ( m_comboBox.InBatchInitialization )
      {
        return ( ( IList )BatchInitialisationItemList ).Add( item );
      }

      // On an unbound grid that has no rows yet, a column count different from the item's value
      // count triggers InitializeColumns. Once rows exist, the grid columns stay as they are.
      if ( ( m_comboBox.DropDownControl.DataSource == null ) && 
        ( m_comboBox.DropDownControl.Columns.Count != item.ValueCount ) && 
        ( m_comboBox.DropDownControl.DataRows.Count == 0 ) )
      {
        m_comboBox.InitializeColumns();
      }

      dataRow = m_comboBox.DropDownControl.DataRows.AddNew();

      // Fills cells by position, as many as the new row has, from item[j]. This reads the item's
      // array because its DataRow is not set yet.
      for( int j = 0; j < dataRow.Cells.Count; j++ )
      {
        dataRow.Cells[ j ].Value = item[ j ];
      }

      // Commits the row, then attaches it to the item and returns the row's index.
      dataRow.EndEdit();

      if( dataRow != null )
      {
        item.DataRow = dataRow;
        return dataRow.Index;
      }

      return -1;
    }

    public ComboBoxItem this[ int index ]
    {
      get
      {
        // Outside batch mode each call yields a new wrapper, so two reads of one index give
        // different objects that are Equal through their shared row. The setter forwards to the
        // IList setter, which always throws.
        if ( m_comboBox.InBatchInitialization )
        {
          return ( ( IList )BatchInitialisationItemList )[ index ] as ComboBoxItem;
        }

        return (( IList )this)[ index ] as ComboBoxItem;
      }
      set
      {
        (( IList )this)[ index ] = value;
      }
    }

    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    object IList.this[ int index ]
    {
      get
      {
        if ( m_comboBox.InBatchInitialization )
        {
          return ( ( IList )BatchInitialisationItemList )[ index ];
        }
        else
        {
          return new ComboBoxItem( m_comboBox.DropDownControl.DataRows[ index ] );
        }
      }
      set
      {
        throw new NotSupportedException( "The set indexer is not supported by a ComboBoxItemList instances." );
      }
    }

    bool IList.IsFixedSize
    {
      get
      {
        return false;
      }
    }

    bool IList.IsReadOnly
    {
      get
      {
        return false;
      }
    }

    public IEnumerator GetEnumerator()
    {
      return new Enumerator( this );
    }

    // Return true if the collection is synchronized.
    public bool IsSynchronized    
    {
      get 
      {
        return false; 
      }
    }
         
    public int Count
    {
      get
      {
        // Counts whichever store is active: the cache in batch mode, the grid rows otherwise.
        if ( m_comboBox.InBatchInitialization )
        {
          return ( ( ICollection )BatchInitialisationItemList ).Count;
        }

        return m_comboBox.DropDownControl.DataRows.Count;
      }
    }

    public void CopyTo( Array array, int index )
    {
      if ( m_comboBox.InBatchInitialization )
      {
        IList intializationItemList = BatchInitialisationItemList;

        // Copies items from the start of the list into the array beginning at index, up to the
        // smaller of the room left in the array and the count.
        int maxIndex = Math.Min( array.Length - index, intializationItemList.Count );

        for ( int i = 0; i < maxIndex; i++ )
        {
          array.SetValue( intializationItemList[ i ], index + i );
        }
      }
      else
      {
        // Uses the same bounds as the batch branch, wrapping each row in a new ComboBoxItem.
        int maxIndex = Math.Min( array.Length - index, m_comboBox.DropDownControl.DataRows.Count );

        for ( int i = 0; i < maxIndex; i++ )
        {
          array.SetValue
		   (new ComboBoxItem( m_comboBox.DropDownControl.DataRows[ i ] ), index + i );
        }
      }
    }

    // Returns an object that can be used to synchronize access to the collection.
    public Object SyncRoot
    {
      get 
      { 
        if ( m_comboBox.InBatchInitialization )
        {
          return ( ( ICollection )BatchInitialisationItemList ).SyncRoot;
        }
        else
        {
          return m_comboBox.DropDownControl.DataRows.SyncRoot; 
        }
      }
    }

    internal void RemoveColumn( int index )
    {
      // Removes one value position from every cached item; grid rows are not touched.
      foreach( ComboBoxItem item in m_batchInitialisationItemList )
      {
        item.RemoveColumn( index );
      }
    }

    // Our Enumerator class.
    private class Enumerator : IEnumerator
    {
      /// <summary>
      /// Snapshot of the list's version taken at creation and compared on every MoveNext.
      /// </summary>
      private int m_version;
      private ComboBoxItemList m_list;
      private int m_currentIndex;

      internal Enumerator ( ComboBoxItemList list )
      {
        m_list = list;
        m_currentIndex = -1;
        m_version = list.m_version;
      }

      public object Current 
      {
        get
        {
          ComboBoxItem item = (( IList )m_list)[ m_currentIndex ] as ComboBoxItem;
          // Rewraps the DataRow when there is one. In batch mode cached items have no row, so they
          // are returned as they are.
          return ( item.DataRow != null ) ? new ComboBoxItem( item.DataRow ) : item;
        }
      }

      public bool MoveNext()
      {  
        if( m_version != m_list.m_version )
        {
          throw new InvalidOperationException( "Collection was modified; enumeration operation may not execute." );
        }

        ++m_currentIndex;

        // Count is read live on each call. Past the end, the index stays at Count, so later calls
        // keep returning false.
        if( m_currentIndex < m_list.Count )
        {
          return true;
        }
        else
        {
          m_currentIndex = m_list.Count;
          return false;
        }
      }

      public void Reset()
      {
        // Resets the position only; the version snapshot is kept, so a change made before Reset
        // still makes MoveNext throw.
        m_currentIndex = -1;
      }
    }

    /// <summary>
    /// Adds no members of its own; it only holds the cached items during batch mode.
    /// </summary>
    internal class CachedItemList : Xceed.Utils.Collections.ListBase
    {
      public CachedItemList()
      {
      }
    }

    [NonSerialized]
    private WinComboBox m_comboBox;
    [NonSerialized]
    private int m_version;
    [NonSerialized]
    private CachedItemList m_batchInitialisationItemList;
  }
}
