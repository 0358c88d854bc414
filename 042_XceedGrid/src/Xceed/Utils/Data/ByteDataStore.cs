/*
 * Keeps a column of byte values in a growable array, with a parallel byte array that flags which
 * slots are null. SetData writes both arrays together, and GetData checks the flag first. Compare
 * puts null before every value. SetCapacity resizes both arrays in step, so the value and flag at
 * one index always describe the same slot.
 */
using System;

namespace Xceed.Utils.Data
{
    internal class ByteDataStore : DataStore
    {

        #region CONSTRUCTORS

        public ByteDataStore( int initialCapacity )
        {
            this.SetCapacity( initialCapacity );
        }

        #endregion

        #region DataStore Members

        public override object GetData( int index )
        {
            // A flag equal to ValueNull (0) means null; new arrays are zero-filled, so a slot that
            // was never written reads back as null.
            if( m_valuesIsNull[ index ] == ByteDataStore.ValueNull )
                return null;

            return m_values[ index ];
        }

        public override void SetData( int index, object data )
        {
            // DBNull is stored the same way as null, and the value is zeroed, so a null slot
            // always holds 0; Compare depends on that.
            if( ( data == null ) || ( data == System.DBNull.Value ) )
            {
                m_valuesIsNull[ index ] = ByteDataStore.ValueNull;
                m_values[ index ] = (byte)0;
            }
            else if( data is byte )
            {
                m_valuesIsNull[ index ] = ByteDataStore.ValueNotNull;
                m_values[ index ] = (byte)data;
            }
            else
            {
                throw new ArgumentException( "The data must be of " + typeof( byte ).ToString() + " type or null (Nothing in Visual Basic).", "data" );
            }
        }

        public override int Compare( int xDataRowIndex, int yDataRowIndex )
        {
            byte xValue = m_values[ xDataRowIndex ];
            byte yValue = m_values[ yDataRowIndex ];

            // Null slots always hold 0, so the flags only matter when both values are 0: null vs 0
            // gives -1, 0 vs null gives 1, and null vs 5 falls through and gives -1 because 0 < 5.
            if( ( xValue == (byte)0 ) && ( yValue == (byte)0 ) )
            {
                if( m_valuesIsNull[ xDataRowIndex ] == ByteDataStore.ValueNull )
                {
                    if( m_valuesIsNull[ yDataRowIndex ] == ByteDataStore.ValueNull )
                        return 0;
                    else
                        return -1;
                }
                else if( m_valuesIsNull[ yDataRowIndex ] == ByteDataStore.ValueNull )
                {
                    return 1;
                }
            }

            if( xValue > yValue )
                return 1;

            if( xValue < yValue )
                return -1;

            return 0;
        }

        #endregion

        /// <summary>
        /// Shrinking drops slots past the new capacity and growing keeps every old slot; going from
        /// 4 to 6 copies 4 slots and leaves slots 4 and 5 null.
        /// </summary>
        public override void SetCapacity( int capacity )
        {
            byte[] newValues = new byte[ capacity ];
            byte[] newValuesIsNull = new byte[ capacity ];

            if( m_values != null )
            {
                int copySize = Math.Min( capacity, m_values.Length );
                Array.Copy( m_values, 0, newValues, 0, copySize );
                Array.Copy( m_valuesIsNull, 0, newValuesIsNull, 0, copySize );
            }

            m_values = newValues;
            m_valuesIsNull = newValuesIsNull;
        }

        #region PRIVATE STATIC FIELDS

        private const byte ValueNull = 0;
        private const byte ValueNotNull = 1;

        #endregion

        #region PRIVATE FIELDS

        private byte[] m_values;
        private byte[] m_valuesIsNull;

        #endregion
    }
}
