/*
 * Keeps one column of DateTime values by row index, in a value array paired with a null-flag byte
 * array; FieldDescriptor creates it for unbound DateTime fields. SetCapacity sizes both arrays
 * together, SetData and GetData keep them in step, and Compare orders rows with nulls first.
 */
using System;

namespace Xceed.Utils.Data
{
  internal class DateTimeDataStore : DataStore
  {
    /// <summary>
    /// A new byte array starts at 0, so fresh or newly grown slots read as null.
    /// </summary>
    private const byte ValueNull = 0;
    private const byte ValueNotNull = 1;

    private DateTime[] m_values;
    private byte[] m_valuesIsNull;

    public DateTimeDataStore( int initialCapacity )
    {
      this.SetCapacity( initialCapacity );
    }

    public override object GetData( int index )
    {
      if( m_valuesIsNull[ index ] == ValueNull )
        return null;

      return ( object )m_values[ index ];
    }

    public override void SetData( int index, object data )
    {
      // Null and DBNull both clear the flag and reset the value to MinValue, which Compare depends
      // on.
      if( data == null || data == ( object )DBNull.Value )
      {
        m_valuesIsNull[ index ] = ValueNull;

        m_values[ index ] = DateTime.MinValue;
        return;
      }

      if( data is System.DateTime )
      {
        m_valuesIsNull[ index ] = ValueNotNull;
        m_values[ index ] = ( DateTime )data;
        return;
      }

      throw new ArgumentException( "The data must be of " + typeof( DateTime ).ToString() + " type or null (Nothing in Visual Basic).", "data" );
    }

    public override int Compare( int xDataRowIndex, int yDataRowIndex )
    {
      // Optimize the case that the two dates are null.
      DateTime x = m_values[ xDataRowIndex ];
      DateTime y = m_values[ yDataRowIndex ];

      // A null slot always holds MinValue, so the flags are checked only when both values equal
      // it; e.g. null vs a real MinValue returns -1.
      if( ( x == DateTime.MinValue ) && ( y == DateTime.MinValue ) )
      {
        if( m_valuesIsNull[ xDataRowIndex ] == ValueNull )
        {
          if( m_valuesIsNull[ yDataRowIndex ] == ValueNull )
            return 0;

          return -1;
        }

        if( m_valuesIsNull[ yDataRowIndex ] == ValueNull )
          return 1;
      }

      return DateTime.Compare( x, y );
    }

    public override void SetCapacity( int capacity )
    {
      DateTime[] values = new DateTime[ capacity ];
      byte[] valuesIsNull = new byte[ capacity ];
      if( m_values != null )
      {
        int toCopy = Math.Min( capacity, m_values.Length );
        System.Array.Copy( m_values, 0, values, 0, toCopy );
        System.Array.Copy( m_valuesIsNull, 0, valuesIsNull, 0, toCopy );
      }

      m_values = values;
      m_valuesIsNull = valuesIsNull;
    }
  }
}
