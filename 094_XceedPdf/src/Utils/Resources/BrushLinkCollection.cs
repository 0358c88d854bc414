/*
 * Keeps BrushLink references in a growable array whose first Size slots are live, and appends,
 * inserts and removes in place. Any write that would overrun the array calls Grow first, and the
 * shift helpers open or close gaps so the items stay contiguous. The indexer checks only the
 * array's bounds.
 */
using System;

namespace Xceed.Pdf.Utils.Resources
{
	internal class BrushLinkCollection
	{
		internal BrushLinkCollection() : this( 10 )
		{
		}
		
		internal BrushLinkCollection( int capacity )
		{
			_capacity = capacity;
			_growCapacity = 0;
			_buffer = new BrushLink[capacity];
			_size = 0;
		}
		
		/// <summary>
		/// Returns the live array, not a copy; after a Grow it is a different array.
		/// </summary>
		internal BrushLink[] Buffer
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
		/// A value of 0 selects doubling growth; a positive value is a fixed increment.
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

		internal BrushLink this[ int index ]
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
			// Doubling from capacity 4 gives 8, and a capacity of 0 becomes 1.
			if( _growCapacity == 0 ) _capacity += Math.Max( _capacity, 1 );
			else _capacity += _growCapacity;

			BrushLink[] newBuffer = new BrushLink[_capacity];
			for( int o=0; o<_size; o++ )
			{
				newBuffer[o] = _buffer[o];
			}

			_buffer = newBuffer;
		}

		/// <summary>
		/// Copies from back to front so no item is overwritten before it moves. With size 4, index
		/// 2 and shift 1, item 3 goes to slot 4, then item 2 goes to slot 3, slot 2 is nulled and
		/// size becomes 5.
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
		/// Closes a gap of shift slots ending at index. The new Size is index-shift plus the items
		/// actually copied, clamped at 0, so Remove(2,5) on four items leaves two.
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

		internal int Add( BrushLink value )
		{
			if( _size >= _capacity ) Grow();
			_buffer[_size] = value;
			_size++;
			return _size-1;
		}

		internal void Add( BrushLink[] buffer )
		{
			Add( buffer , 0 , buffer.Length );
		}

		internal void Add( BrushLink[] buffer , int size )
		{
			Add( buffer , 0 , size );
		}

		internal void Add( BrushLink[] buffer , int offset , int size )
		{
			int index = offset;
			int length = buffer.Length;
			// The end is clamped to the source length, and the following loop grows repeatedly
			// because one step may not fit the whole range.
			if( length > offset + size ) length = offset + size;

			while( _size + length - index > _capacity ) Grow();
			for( ; index<length; index++ )
			{
				_buffer[_size] = buffer[index];
				_size++;
			}
		}

		internal void Insert( BrushLink value , int index )
		{
			if( index >= _size )
			{
				Add( value );
				return;
			}

			if( _size >= _capacity ) Grow();
			ShiftRight( index , 1 );
			_buffer[index] = value;
		}

		internal void Insert( BrushLink[] buffer , int index )
		{
			Insert( buffer , 0 , buffer.Length , index );
		}

		internal void Insert( BrushLink[] buffer , int size , int index )
		{
			Insert( buffer , 0 , size , index );
		}

		internal void Insert( BrushLink[] buffer , int offset , int size , int index )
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

		private BrushLink[] _buffer;
		private int    _size;
		private int    _capacity;
		private int    _growCapacity;
	}
}
