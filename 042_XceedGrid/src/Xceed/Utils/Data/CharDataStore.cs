/*
 * Keeps a column of char values in a growable array, with a parallel byte array that flags which
 * slots are null. Writes set both arrays at once and reads check the flag before the value.
 * Comparison puts null first and then uses the numeric code of the char. Resizing copies both
 * arrays together, so the flag and the value at an index always stay paired.
 */
using System;

namespace Xceed.Utils.Data
{
    internal class CharDataStore : DataStore
    {

        #region CONSTRUCTORS

        public CharDataStore( int initialCapacity )
        {
            this.SetCapacity( initialCapacity );
        }

        #endregion

        #region DataStore Members

        public override object GetData( int index )
        {
            // Zero in the flag array means null, so a slot created by SetCapacity and never set
            // returns null.
            if( m_valuesIsNull[ index ] == CharDataStore.ValueNull )
                return null;

            return m_values[ index ];
        }

        public override void SetData( int index, object data )
        {
            // Null and DBNull both clear the flag and store '\0', so a null slot's value is always
            // char 0.
            if( ( data == null ) || ( data == System.DBNull.Value ) )
            {
                m_valuesIsNull[ index ] = CharDataStore.ValueNull;
                m_values[ index ] = (char)0;
            }
            else if( data is char )
            {
                m_valuesIsNull[ index ] = CharDataStore.ValueNotNull;
                m_values[ index ] = (char)data;
            }
            else
            {
                throw new ArgumentException( "The data must be of " + typeof( char ).ToString() + " type or null (Nothing in Visual Basic).", "data" );
            }
        }

        public override int Compare( int xDataRowIndex, int yDataRowIndex )
        {
            char xValue = m_values[ xDataRowIndex ];
            char yValue = m_values[ yDataRowIndex ];

            // The flags only decide ties between two '\0' values, since null slots hold '\0'; null
            // vs '\0' gives -1. Other pairs compare by code, so 'A' (65) sorts before 'a' (97).
            if( ( xValue == (char)0 ) && ( yValue == (char)0 ) )
            {
                if( m_valuesIsNull[ xDataRowIndex ] == CharDataStore.ValueNull )
                {
                    if( m_valuesIsNull[ yDataRowIndex ] == CharDataStore.ValueNull )
                        return 0;
                    else
                        return -1;
                }
                else if( m_valuesIsNull[ yDataRowIndex ] == CharDataStore.ValueNull )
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
        /// Copies min(capacity, old length) slots from both arrays; extra slots start null, and
        /// slots beyond a smaller capacity are discarded.
        /// </summary>
        public override void SetCapacity( int capacity )
        {
            char[] newValues = new char[ capacity ];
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

        private char[] m_values;
        private byte[] m_valuesIsNull;

        #endregion
    }
}
