/*
 * Keeps one column of decimal values per row, in a value array with a parallel null-flag byte
 * array; FieldDescriptor creates it for unbound decimal fields. SetData writes both arrays,
 * GetData returns null for flagged slots, and Compare treats a null as 0 that ranks just below a
 * real 0.
 */
using System;

namespace Xceed.Utils.Data
{
  internal class DecimalDataStore : DataStore
  {
    private const byte ValueNull = 0;
    private const byte ValueNotNull = 1;

    private decimal[] m_values;
    private byte[] m_valuesIsNull;

    public DecimalDataStore( int initialCapacity )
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
      // A null slot always stores 0, so only the flag tells it apart from a real 0.
      if( data == null || data == ( object )DBNull.Value )
      {
        m_valuesIsNull[ index ] = ValueNull;

        m_values[ index ] = ( decimal )0;
        return;
      }

      if( data is System.Decimal )
      {
        m_valuesIsNull[ index ] = ValueNotNull;
        m_values[ index ] = ( decimal )data;
        return;
      }

      throw new ArgumentException( "The data must be of " + typeof( decimal ).ToString() + " type or null (Nothing in Visual Basic).", "data" );
    }

    public override int Compare( int xDataRowIndex, int yDataRowIndex )
    {
      // Optimize the case that the two values are 0 and NULL.
      decimal x = m_values[ xDataRowIndex ];
      decimal y = m_values[ yDataRowIndex ];

      // The flags matter only when both values are 0: null vs 0 gives -1 and null vs null gives 0.
      // Null vs -5 falls through and compares 0 with -5, returning 1.
      if( ( x == ( decimal )0 ) && ( y == ( decimal )0 ) )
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

      if( x > y )
        return 1;

      if( x < y )
        return -1;

      return 0;
    }

    /// <summary>
    /// Both arrays are reallocated, and entries up to the smaller length are kept. Shrinking drops
    /// trailing rows, and added slots start as null.
    /// </summary>
    public override void SetCapacity( int capacity )
    {
      decimal[] values = new decimal[ capacity ];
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
