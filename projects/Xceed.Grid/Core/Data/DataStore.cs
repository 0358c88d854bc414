using System;
using System.Collections;
using System.ComponentModel;

namespace Xceed.Utils.Data
{
  internal delegate void DataChangedEventHandler( object sender, DataChangedEventArgs e );

  /// <summary>
  /// The values of one field, one entry per row. Typed stores keep the values in arrays with null
  /// flags; bound stores read and write the data source itself.
  /// </summary>
  internal abstract class DataStore
  {
    protected DataStore()
    {
    }

    public abstract object GetData( int index );

    public abstract void SetData( int index, object data );

    /// <summary>
    /// Compares the values of two rows; nulls sort first.
    /// </summary>
    public abstract int Compare( int xDataRowIndex, int yDataRowIndex );

    public abstract void SetCapacity( int capacity );

    /// <summary>
    /// Compares two values of any type: nulls (and DBNull) first, then IComparable, else the text.
    /// </summary>
    internal static int CompareObjects( object x, object y )
    {
      bool xNull = ( x == null ) || ( x == DBNull.Value );
      bool yNull = ( y == null ) || ( y == DBNull.Value );

      if( xNull )
        return ( yNull ) ? 0 : -1;

      if( yNull )
        return 1;

      IComparable comparable = x as IComparable;

      if( ( comparable != null ) && ( x.GetType() == y.GetType() ) )
        return comparable.CompareTo( y );

      return Comparer.Default.Compare( x.ToString(), y.ToString() );
    }
  }

  /// <summary>
  /// Reads and writes a property of the items of a bound list.
  /// </summary>
  internal class PropertyBoundStore : DataStore
  {
    public PropertyBoundStore( PropertyDescriptor propertyDescriptor, IList dataList )
    {
      if( propertyDescriptor == null )
        throw new ArgumentNullException( "propertyDescriptor" );

      if( dataList == null )
        throw new ArgumentNullException( "dataList" );

      m_propertyDescriptor = propertyDescriptor;
      m_dataList = dataList;
    }

    public override object GetData( int index )
    {
      object value = m_propertyDescriptor.GetValue( m_dataList[ index ] );

      if( value == DBNull.Value )
        return null;

      return value;
    }

    public override void SetData( int index, object data )
    {
      if( data == null )
        data = DBNull.Value;

      m_propertyDescriptor.SetValue( m_dataList[ index ], data );
    }

    public override int Compare( int xDataRowIndex, int yDataRowIndex )
    {
      return DataStore.CompareObjects( this.GetData( xDataRowIndex ), this.GetData( yDataRowIndex ) );
    }

    public override void SetCapacity( int capacity )
    {
      // The data source holds the values.
    }

    private PropertyDescriptor m_propertyDescriptor;
    private IList m_dataList;
  }

  /// <summary>
  /// Reads and writes one column (the index) of a jagged array: each row is an inner array.
  /// </summary>
  internal class JaggedArrayBoundStore : DataStore
  {
    public JaggedArrayBoundStore( int index, Array dataArray )
    {
      if( dataArray == null )
        throw new ArgumentNullException( "dataArray" );

      m_index = index;
      m_dataArray = dataArray;
    }

    public override object GetData( int index )
    {
      return ( ( Array )m_dataArray.GetValue( index ) ).GetValue( m_index );
    }

    public override void SetData( int index, object data )
    {
      ( ( Array )m_dataArray.GetValue( index ) ).SetValue( data, m_index );
    }

    public override int Compare( int xDataRowIndex, int yDataRowIndex )
    {
      return DataStore.CompareObjects( this.GetData( xDataRowIndex ), this.GetData( yDataRowIndex ) );
    }

    public override void SetCapacity( int capacity )
    {
    }

    private int m_index;
    private Array m_dataArray;
  }

  /// <summary>
  /// Reads and writes the items of an array of a system type (int[], string[]...): one field.
  /// </summary>
  internal class SystemTypeArrayBoundStore : DataStore
  {
    public SystemTypeArrayBoundStore( Array dataArray )
    {
      if( dataArray == null )
        throw new ArgumentNullException( "dataArray" );

      m_dataArray = dataArray;
    }

    public override object GetData( int index )
    {
      return m_dataArray.GetValue( index );
    }

    public override void SetData( int index, object data )
    {
      m_dataArray.SetValue( data, index );
    }

    public override int Compare( int xDataRowIndex, int yDataRowIndex )
    {
      return DataStore.CompareObjects( this.GetData( xDataRowIndex ), this.GetData( yDataRowIndex ) );
    }

    public override void SetCapacity( int capacity )
    {
    }

    private Array m_dataArray;
  }

  /// <summary>
  /// Values of any type; nulls first, then IComparable order.
  /// </summary>
  internal class ObjectDataStore : DataStore
  {
    public ObjectDataStore( int initialCapacity )
    {
      this.SetCapacity( initialCapacity );
    }

    public override object GetData( int index )
    {
      return m_values[ index ];
    }

    public override void SetData( int index, object data )
    {
      m_values[ index ] = ( data == DBNull.Value ) ? null : data;
    }

    public override int Compare( int xDataRowIndex, int yDataRowIndex )
    {
      return DataStore.CompareObjects( m_values[ xDataRowIndex ], m_values[ yDataRowIndex ] );
    }

    public override void SetCapacity( int capacity )
    {
      object[] newValues = new object[ capacity ];

      if( m_values != null )
        Array.Copy( m_values, 0, newValues, 0, Math.Min( capacity, m_values.Length ) );

      m_values = newValues;
    }

    private object[] m_values;
  }
}
