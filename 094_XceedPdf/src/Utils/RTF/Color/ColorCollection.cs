/*
 * A growable list of Color references kept packed at the front of a backing array, with Size
 * counting the live slots. Any write that would overflow the array grows it first. Inserts and
 * removals move the tail through the two private shift helpers. The indexer checks only the
 * array's length, not Size.
 */
using System;

namespace Xceed.Pdf.Utils.RTF.Color
{
	internal class ColorCollection
	{
		internal ColorCollection() : this( 10 )
		{
		}

		
		internal ColorCollection( int capacity )
		{
			_capacity = capacity;
			_growCapacity = 0;
			_buffer = new Color[capacity];
			_size = 0;
		}

		/// <summary>
		/// Exposes the live array, which may be longer than Size; Grow replaces it, so a reference
		/// held across an Add or Insert can go stale.
		/// </summary>
		internal Color[] Buffer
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

		/// <summary>
		/// Zero makes Grow double the capacity; any other value is added on each growth.
		/// </summary>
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

		internal Color this[ int index ]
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

		private void Grow()
		{
			// A step of 0 doubles the capacity, so 10 becomes 20, and Math.Max turns a capacity of
			// 0 into 1 so growth never stalls.
			if( _growCapacity == 0 ) _capacity += Math.Max( _capacity, 1 );
			else _capacity += _growCapacity;

			Color[] newBuffer = new Color[_capacity];
			for( int o=0; o<_size; o++ )
			{
				newBuffer[o] = _buffer[o];
			}

			_buffer = newBuffer;
		}

		/// <summary>
		/// Moves items from index to the end up by shift, starting from the back, and nulls each
		/// old slot; capacity must already fit. With size 3, index 1 and shift 2, items land in
		/// slots 3 and 4.
		/// </summary>
		private void ShiftRight( int index , int shift )
		{
			int written = 0;
			while( _size-written > index )
			{
				written++;
				_buffer[_size+shift-written] = _buffer[_size-written];
				_buffer[_size-written] = null;
			}

			_size += shift;
		}

		/// <summary>
		/// Copies items from index down to index-shift, then sets Size to the first landing slot
		/// plus the number of items copied. Remove(1) on four items copies two and leaves a size of
		/// 3; a range running past the end just truncates.
		/// </summary>
		private void ShiftLeft( int index , int shift )
		{
			int dest = index-shift;
			int source = index;

			int size = 0;
			for( int o=dest; o<_size; o++ )
			{
				if( dest < 0 || dest >= _size ) {}
				else
				{
					if( source < 0 || source >= _size ) {}
					else
					{
						_buffer[dest] = _buffer[source];
						size++;
					}
				}

				dest++;
				source++;
			}

			_size = index - shift + size;
			if( _size < 0 ) _size = 0;
		}

		internal int Add( Color value )
		{
			if( _size >= _capacity ) Grow();
			_buffer[_size] = value;
			_size++;
			return _size-1;
		}

		internal void Add( Color[] buffer )
		{
			Add( buffer , 0 , buffer.Length );
		}

		internal void Add( Color[] buffer , int size )
		{
			Add( buffer , 0 , size );
		}

		internal void Add( Color[] buffer , int offset , int size )
		{
			int index = offset;
			int length = buffer.Length;
			// The end is min(Length, offset+size), so length 5, offset 1 and size 10 copy four
			// items.
			if( length > offset + size ) length = offset + size;

			while( _size + length - index > _capacity ) Grow();
			for( ; index<length; index++ )
			{
				_buffer[_size] = buffer[index];
				_size++;
			}
		}

		internal void Insert( Color value , int index )
		{
			// Any index at or past Size appends instead.
			if( index >= _size )
			{
				Add( value );
				return;
			}

			if( _size >= _capacity ) Grow();
			ShiftRight( index , 1 );
			_buffer[index] = value;
		}

		internal void Insert( Color[] buffer , int index )
		{
			Insert( buffer , 0 , buffer.Length , index );
		}

		internal void Insert( Color[] buffer , int size , int index )
		{
			Insert( buffer , 0 , size , index );
		}

		internal void Insert( Color[] buffer , int offset , int size , int index )
		{
			if( index >= _size )
			{
				Add( buffer , offset , size );
				return;
			}

			int sourceIndex = offset; 
			int length      = buffer.Length;
			if( length > offset + size ) length = offset + size;

			while( _size + length - sourceIndex > _capacity ) Grow();

			ShiftRight( index , length - sourceIndex );
			for( ; sourceIndex<length; sourceIndex++ )
			{
				_buffer[index] = buffer[sourceIndex];
				index++;
			}
		}

		internal void Remove( int index )
		{
			ShiftLeft( index+1 , 1 );
		}

		internal void Remove( int index , int count )
		{
			ShiftLeft( index+count , count );
		}

		internal void Clear()
		{
			for( int o=0 ; o<_size ; o++ ) _buffer[o] = null;
			_size = 0;
		}

		private Color[] _buffer;
		private int    _size;
		private int    _capacity;
		private int    _growCapacity;
	}
}
