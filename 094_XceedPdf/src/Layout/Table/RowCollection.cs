/*
 * Keeps rows in a growable array where slots 0 to _size - 1 are in use. Add and Insert grow the
 * buffer before writing. Insert and Remove move rows with ShiftRight and ShiftLeft, which update
 * _size themselves. The raw array is exposed through Buffer, so readers must stop at Size or skip
 * nulls.
 */
using System;

namespace Xceed.Pdf.Layout.Table
{
    public class RowCollection
    {
        private Row[] _buffer;
        private int _size;
        private int _capacity;
        /// <summary>
        /// When this is 0, Grow doubles the capacity; otherwise capacity grows by this fixed step.
        /// </summary>
        private int _growCapacity;

        public RowCollection()
            : this( 10 )
        {
        }

        public RowCollection( int capacity )
        {
            _capacity = capacity;
            _growCapacity = 0;
            _buffer = new Row[ capacity ];
            _size = 0;
        }

        /// <summary>
        /// Returns the backing array, whose length is the capacity. Slots past Size may hold null
        /// or leftover rows.
        /// </summary>
        public Row[] Buffer
        {
            get
            {
                return ( _buffer );
            }
        }

        public int Size
        {
            get
            {
                return ( _size );
            }
        }

        internal int GrowCapacity
        {
            get
            {
                return ( _growCapacity );
            }
            set
            {
                _growCapacity = value;
            }
        }

        /// <summary>
        /// The index is checked only against the array length, not against Size.
        /// </summary>
        public Row this[ int index ]
        {
            get
            {
                return ( _buffer[ index ] );
            }
            set
            {
                _buffer[ index ] = value;
            }
        }

        private void Grow()
        {
            if( _growCapacity == 0 )
            {
                // Max(_capacity, 1) lets a zero capacity grow to 1. For example, 10 becomes 20,
                // while with _growCapacity = 5 it becomes 15 instead.
                _capacity += Math.Max( _capacity, 1 );
            }
            else
            {
                _capacity += _growCapacity;
            }

            Row[] newBuffer = new Row[ _capacity ];
            for( int i = 0; i < _size; i++ )
            {
                newBuffer[ i ] = _buffer[ i ];
            }

            _buffer = newBuffer;
        }

        /// <summary>
        /// Moves rows from index onward up by shift, walking from the end so no row is overwritten
        /// before it is copied. Vacated slots are set to null. The caller must grow first so that
        /// _size + shift fits. For example, with size 3, ShiftRight(1, 2) moves slot 2 to 4 and
        /// slot 1 to 3, clears slots 1 and 2, and sets size to 5.
        /// </summary>
        private void ShiftRight( int index, int shift )
        {
            int j = 0;
            while( ( _size - j ) > index )
            {
                ++j;
                _buffer[ _size + shift - j ] = _buffer[ _size - j ];
                _buffer[ _size - j ] = null;
            }
            _size += shift;
        }

        /// <summary>
        /// Copies rows from index onward down to index - shift, counting only copies whose source
        /// and target lie below the old size. The new size is index - shift plus that count. For
        /// example, size 5 and Remove(3, 5) call ShiftLeft(8, 5); nothing is moved and the size
        /// becomes 3.
        /// </summary>
        private void ShiftLeft( int index, int shift )
        {
            int j = index - shift;
            int k = index;
            int i = j;
            int cellsMoved = 0;
            for( ; i < _size; ++i )
            {
                if( ( j >= 0 ) && ( j < _size ) && ( k >= 0 ) && ( k < _size ) )
                {
                    _buffer[ j ] = _buffer[ k ];
                    ++cellsMoved;
                }
                ++j;
                ++k;
            }
            _size = index - shift + cellsMoved;

            if( _size < 0 )
            {
                _size = 0;
            }
        }

        /// <summary>
        /// Returns the index the row was stored at, which is the old size.
        /// </summary>
        public int Add( Row value )
        {
            if( _size >= _capacity )
            {
                this.Grow();
            }
            _buffer[ _size ] = value;
            ++_size;

            return ( _size - 1 );
        }

        public void Add( Row[] buffer )
        {
            this.Add( buffer, 0, buffer.Length );
        }

        public void Add( Row[] buffer, int size )
        {
            this.Add( buffer, 0, size );
        }

        public void Add( Row[] buffer, int offset, int size )
        {
            int i = offset;
            // k becomes the smaller of buffer.Length and offset + size, so a size past the end is
            // clipped.
            int k = buffer.Length;
            while( k > ( offset + size ) )
            {
                k = offset + size;
            }

            // Grows repeatedly until the k - i incoming rows fit after the current size.
            while( ( ( _size + k ) - i ) > _capacity )
            {
                this.Grow();
            }

            for( ; i < k; ++i )
            {
                _buffer[ _size ] = buffer[ i ];
                ++_size;
            }
        }

        public void Insert( Row value, int index )
        {
            // Any index at or beyond Size appends instead of shifting.
            if( index >= _size )
            {
                this.Add( value );
            }
            else
            {
                if( _size >= _capacity )
                {
                    this.Grow();
                }
                this.ShiftRight( index, 1 );
                _buffer[ index ] = value;
            }
        }

        public void Insert( Row[] buffer, int index )
        {
            this.Insert( buffer, 0, buffer.Length, index );
        }

        public void Insert( Row[] buffer, int size, int index )
        {
            this.Insert( buffer, 0, size, index );
        }

        public void Insert( Row[] buffer, int offset, int size, int index )
        {
            if( index >= _size )
            {
                this.Add( buffer, offset, size );
            }
            else
            {
                int i = offset;
                int k = buffer.Length;
                while( k > ( offset + size ) )
                {
                    k = offset + size;
                }

                while( ( ( _size + k ) - i ) > _capacity )
                {
                    this.Grow();
                }

                // Rows are shifted by k - i, the count of the copied range.
                this.ShiftRight( index, k - i );
                for( ; i < k; ++i )
                {
                    _buffer[ index ] = buffer[ i ];
                    ++index;
                }
            }
        }

        /// <summary>
        /// For example, with size 5, Remove(1) calls ShiftLeft(2, 1), which copies slots 2, 3 and 4
        /// down by one and leaves the size at 4.
        /// </summary>
        public void Remove( int index )
        {
            this.ShiftLeft( index + 1, 1 );
        }

        public void Remove( int index, int count )
        {
            this.ShiftLeft( index + count, count );
        }

        /// <summary>
        /// Clears only the used slots. The capacity and the array are kept.
        /// </summary>
        public void Clear()
        {
            for( int i = 0; i < _size; i++ )
            {
                _buffer[ i ] = null;
            }
            _size = 0;
        }
    }
}
