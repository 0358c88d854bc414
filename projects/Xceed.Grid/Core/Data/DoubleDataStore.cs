using System;

namespace Xceed.Utils.Data
{
  /// <summary>
  /// Column of double values with a parallel array of null flags, one entry per row (as ByteDataStore).
  /// </summary>
  internal class DoubleDataStore : DataStore
  {
    public DoubleDataStore( int initialCapacity )
    {
      this.SetCapacity( initialCapacity );
    }

    public override object GetData( int index )
    {
      if( m_valuesIsNull[ index ] == DoubleDataStore.ValueNull )
        return null;

      return m_values[ index ];
    }

    public override void SetData( int index, object data )
    {
      if( ( data == null ) || ( data == System.DBNull.Value ) )
      {
        m_valuesIsNull[ index ] = DoubleDataStore.ValueNull;
        m_values[ index ] = default( double );
      }
      else if( data is double )
      {
        m_valuesIsNull[ index ] = DoubleDataStore.ValueNotNull;
        m_values[ index ] = ( double )data;
      }
      else
      {
        // Reached for any other boxed type, float and int included, because only a boxed double
        // passes the type check; nothing is converted.
        throw new ArgumentException( "The data must be of " + typeof( double ).ToString() + " type or null (Nothing in Visual Basic).", "data" );
      }
    }

    /// <summary>
    /// Nulls sort before every value.
    /// </summary>
    public override int Compare( int xDataRowIndex, int yDataRowIndex )
    {
      bool xNull = ( m_valuesIsNull[ xDataRowIndex ] == DoubleDataStore.ValueNull );
      bool yNull = ( m_valuesIsNull[ yDataRowIndex ] == DoubleDataStore.ValueNull );

      if( xNull )
        return ( yNull ) ? 0 : -1;

      if( yNull )
        return 1;

      // Double.CompareTo puts NaN below every number and equal to another NaN, so NaN rows sort
      // after nulls and before all other values.
      return m_values[ xDataRowIndex ].CompareTo( m_values[ yDataRowIndex ] );
    }

    public override void SetCapacity( int capacity )
    {
      double[] newValues = new double[ capacity ];
      byte[] newValuesIsNull = new byte[ capacity ];

      if( m_values != null )
      {
        // Shrinking drops trailing rows; growing keeps them all.
        int copySize = Math.Min( capacity, m_values.Length );
        Array.Copy( m_values, 0, newValues, 0, copySize );
        Array.Copy( m_valuesIsNull, 0, newValuesIsNull, 0, copySize );
      }

      m_values = newValues;
      m_valuesIsNull = newValuesIsNull;
    }

    /// <summary>
    /// ValueNull must stay 0: rows added by SetCapacity come from a zero-filled byte array and so
    /// read as null until set.
    /// </summary>
    private const byte ValueNull = 0;
    private const byte ValueNotNull = 1;

    private double[] m_values;
    private byte[] m_valuesIsNull;
  }
}
