/*
 * Keeps LocalFont references in an array that grows on demand, with Size counting the slots in
 * use. Add and Insert make room through Grow before ShiftRight opens a gap, and Remove closes gaps
 * through ShiftLeft, so items stay packed from index 0.
 */
using Xceed.Pdf.Utils.Misc.Assert;

namespace Xceed.Pdf.Utils
{
	internal class LocalFontCollection
	{
		internal LocalFontCollection(): this( 10 )
		{
		}

		internal LocalFontCollection( int capacity )
		{
			_capacity = capacity;
			_growCapacity = 0;
			_buffer = new LocalFont[ capacity ];
			_size = 0;
		}

		/// <summary>
		/// Exposes the backing array itself; it can be longer than Size, and only the first Size
		/// slots are items.
		/// </summary>
		internal LocalFont[] Buffer
		{
			get
			{
				return _buffer;
			}
		}

		internal int Size
		{
			get
			{
				return _size;
			}
		}

		internal int GrowCapacity
		{
			get
			{
				return _growCapacity;
			}
			set
			{
				_growCapacity = value;
			}
		}

		internal LocalFont this[ int index ]
		{
			get
			{
				return _buffer[ index ];
			}

			set
			{
				_buffer[ index ] = value;
			}
		}

		/// <summary>
		/// With GrowCapacity 0 the capacity doubles (10 becomes 20); otherwise it grows by that
		/// fixed step.
		/// </summary>
		private void Grow()
		{
			// Max with 1 lets a zero capacity grow to 1 instead of staying 0.
			if ( _growCapacity == 0 )
				_capacity = _capacity + System.Math.Max( _capacity, 1 );
			else
				_capacity = _capacity + _growCapacity;

			LocalFont [] tmp = new LocalFont [ _capacity ];

			for ( int count = 0; count < _size; ++count )
				tmp[ count ] = _buffer [ count ];

			_buffer = tmp;
		}

		/// <summary>
		/// Moves items from index onward up by shift, starting at the end so no item is
		/// overwritten, and nulls the slots they leave; the caller must already have room. With
		/// Size 3, index 1 and shift 2, slot 2 goes to 4, slot 1 goes to 3, and Size becomes 5.
		/// </summary>
		private void ShiftRight( int index, int shift )
		{
			int	count = 0;

			while ( ( _size - count ) > index )
			{
				++count;
				_buffer[ _size + shift - count ] = _buffer[ _size - count ];
				_buffer[ _size - count ] = default( LocalFont );
			}

			_size += shift;
		}

		/// <summary>
		/// Copies items from index onward down by shift and sets Size to what remains. Remove(1) on
		/// four items calls ShiftLeft(2, 1): slots 2 and 3 move to 1 and 2, count is 2, and Size
		/// becomes 2 - 1 + 2 = 3.
		/// </summary>
		private void ShiftLeft( int index, int shift )
		{
			int	dest = index - shift;
			int	src = index;
			int	limit = dest;
			int	count = 0;

			while( limit < _size )
			{
				if ( ( dest >= 0 ) && ( dest < _size ) &&
					 ( src >= 0 ) && ( src < _size ) )
				{
					_buffer[ dest ] = _buffer[ src ];
					++count;
				}

				++dest;
				++src;
				++limit;
			}

			_size = index - shift + count;

			if ( _size < 0 )
				_size = 0;
		}

		internal int Add( LocalFont value )
		{
			if ( _size >= _capacity )
				Grow();

			_buffer[ _size ] = value;
			++_size;

			return _size - 1;
		}

		internal void Add( LocalFont [] buffer )
		{
			Add( buffer, 0, buffer.Length );
		}

		internal void Add( LocalFont [] buffer, int size )
		{
			Add( buffer, 0, size );
		}

		internal void Add( LocalFont [] buffer, int offset, int size )
		{
			int limit = offset;
			int dest = buffer.Length;

			// The range end is clipped to the source array, so offset 2 with size 10 on a
			// five-item array copies three items.
			if ( dest > ( offset + size ) )
				dest = offset + size;

			while( ( _size + ( dest - limit ) ) > _capacity )
				Grow();

			while ( limit < dest )
			{
				_buffer[ _size ] = buffer[ limit ];

				++_size;
				++limit;
			}
		}

		internal void Insert( LocalFont value, int index )
		{
			// An index at or past the end appends.
			if ( index >= _size )
			{
				Add( value );
				return;
			}

			if ( _size >= _capacity )
				Grow();

			ShiftRight( index, 1 );
			_buffer[ index ] = value;
		}

		internal void Insert( LocalFont [] buffer, int index )
		{
			Insert( buffer, 0, buffer.Length, index );
		}

		internal void Insert( LocalFont [] buffer, int size, int index )
		{
			Insert( buffer, 0, size, index );
		}
		
		internal void Insert( LocalFont [] buffer, int offset, int size, int index )
		{
			if ( index >= _size )
			{
				Add( buffer, offset, size );
				return;
			}

			int limit = offset;
			int dest = buffer.Length;

			if ( dest > ( offset + size ) )
				dest = offset + size;

			while( ( _size + ( dest - limit ) ) > _capacity )
				Grow();

			ShiftRight( index, dest - limit );

			while ( limit < dest )
			{
				_buffer[ index ] = buffer[ limit ];

				++index;
				++limit;
			}
		}

		internal void Remove( int index )
		{
			ShiftLeft( index + 1, 1 );
		}

		internal void Remove( int index, int count )
		{
			ShiftLeft( index + count, count );
		}

		internal void Clear()
		{
			// References are nulled so the collection no longer holds the old fonts; capacity
			// stays.
			for ( int count = 0; count < _size; ++count )
				_buffer[ count ] = null;

			_size = 0;
		}

		private LocalFont [] _buffer;
		private int	_size;
		private int	_capacity;
		private int _growCapacity;
	} 
}
