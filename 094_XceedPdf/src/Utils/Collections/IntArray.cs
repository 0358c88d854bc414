using System;

namespace Xceed.Pdf.Utils.Collections {
	/// <summary>
	/// This class implements a dynamic array of numbers.
	/// </summary>
	internal class IntArray {
		/// <summary>
		/// Only slots below _size are meaningful. Clear and Remove leave old values in the slots
		/// above.
		/// </summary>
		private int[] _buffer;
		private int _size;
		private int _capacity;
		private int _growCapacity;

		/// <summary>
		/// Creates an empty array of numbers with a default capacity of 10.
		/// </summary>
		internal IntArray() : this( 10 ) {
		}

		/// <summary>
		/// Creates an empty array of numbers with a specific capacity.
		/// </summary>
		/// <param name="capacity">The array capacity.</param>
		internal IntArray( int capacity ) {
			_capacity = capacity;
			_growCapacity = 0;
			_buffer = new int[capacity];
			_size = 0;
		}

		/// <summary>
		/// Returns the buffer allocated as the data container. Direct access to
		/// the data container can be faster than using the indexer.
		/// </summary>
		/// <returns>The data container.</returns>
		internal int[] Buffer {
			// Grow replaces this array, so a reference taken before adding or inserting may be
			// stale afterwards.
			get{ return _buffer; }
		}

		/// <summary>
		/// Returns the number elements containted in the array.
		/// </summary>
		/// <returns>Number of elements.</returns>
		internal int Size {
			get{ return _size; }
		}

		/// <summary>
		/// Gets or sets the growth rate of the array (i.e. the number
		/// of elements by which the array is grown when the array is
		/// full. If the value is 0, then the array is incremented by a factor
		/// of 2 each time it is full. The default grow capacity is 0.
		/// </summary>
		internal int GrowCapacity {
			get{ return _growCapacity; }
			set{ _growCapacity = value; }
		}
		/// <summary>
		/// Gets or sets an element at a specific position. This is the fastest
		/// way to access the data.
		/// </summary>
		/// <param name="index">The index of the element.</param>
		/// <returns>The element at the specified position.</returns>
		internal int this[int index] {
			// No check against Size. Indexes between Size and capacity return leftover values.
			get{ return _buffer[index]; }
			set{ _buffer[index] = value; }
		}

		private void Grow() {
			if ( _growCapacity == 0 ) {
				_capacity = Math.Max( _capacity * 2, 1 );
			} else {
				_capacity = _capacity + _growCapacity;
			}
			//create a new buffer
			int[] new_buffer = new int[_capacity];
			//copy
			for ( int i = 0; i < _size; i++ ) {
				new_buffer[i] = _buffer[i];
			}
			//replace old buffer now
			_buffer = new_buffer;
		}

		/// <summary>
		/// Same scheme as the node collection, but vacated slots are zeroed. The caller must ensure
		/// capacity is at least _size + shift.
		/// </summary>
		private void ShiftRight( int index, int shift ) {
			int i = 0;
			while ( _size - i > index ) {
				i++;
				_buffer[_size + shift - i] = _buffer[_size - i];
				_buffer[_size - i] = 0;
			}
			_size += shift;
		}
		/// <summary>
		/// Example: size 6 and Remove(1, 2) calls ShiftLeft(3, 2), copying slots 3..5 to 1..3, so
		/// size = 1 + 3 = 4.
		/// </summary>
		private void ShiftLeft( int index, int shift ) {
			int j = index - shift;
			int k = index;
			int i = j;
			int count = 0;
			while ( i < _size ) {
				if ( j >= 0 && j < _size ){
					if ( k >= 0 && k < _size ) {
						_buffer[j] = _buffer[k];
						count++;
					}
				}
				j++;
				k++;
				i++;
			}
			_size = index - shift + count;
			if ( _size < 0 ) {
				_size = 0;
			}
		}

		/// <summary>
		/// Adds an element at the end of the array.
		/// </summary>
		/// <param name="value">The element to add.</param>
		/// <returns>The index of inserted element.</returns>
		internal int Add( int value ) {
			if ( _size >= _capacity ) {
				this.Grow();
			}
			_buffer[_size] = value;
			_size++;
			return _size - 1;
		}

		/// <summary>
		/// Adds all elements an array of numbers at the end of the dynamic array.
		/// </summary>
		/// <param name="buffer">The static array to be added.</param>
		internal void Add( int[] buffer ) {
			this.Add( buffer, 0, buffer.Length );
		}

		/// <summary>
		/// Adds some elements of a static array of floats at the end of the dynamic array.
		/// </summary>
		/// <param name="buffer">The static array to be added.</param>
		/// <param name="size">The number of elements to add.</param>
		internal void Add( int[] buffer, int size ) {
			this.Add( buffer, 0, size );
		}

		/// <summary>
		/// Adds some elements of a static array of floats at the end of the dynamic array.
		/// </summary>
		/// <param name="buffer">The static array to be added.</param>
		/// <param name="offset">The offset where to begin in the static array.</param>
		/// <param name="size">The number of elements to add.</param>
		internal void Add( int[] buffer, int offset, int size ) {
			// The range is clipped to the end of the source array. Example: length 5, offset 2,
			// size 10 copies elements 2..4. Grow repeats until all copied elements fit.
			int i = offset;
			int max = buffer.Length;
			if ( max > offset + size ) {
				max = offset + size;
			}
			while ( _size + max - i > _capacity ) {
				this.Grow();
			}
			for ( ; i < max; i++ ) {
				_buffer[_size] = buffer[i];
				_size++;
			}
		}

		/// <summary>
		/// Adds an element or inserts at a specific position.
		/// </summary>
		/// <param name="value">The element to add or insert.</param>
		/// <param name="index">The position where the element is to be added or inserted.</param>
		internal void Insert( int value, int index ) {
			// An index at or past Size appends the value instead.
			if ( index >= _size ) {
				this.Add( value );
				return;
			}
			if ( _size >= _capacity ) {
				this.Grow();
			}
			this.ShiftRight( index, 1 );
			_buffer[index] = value;
		}

		/// <summary>
		/// Inserts all elements of a static array of numbers at a specific position.
		/// </summary>
		/// <param name="buffer">The array to be inserted.</param>
		/// <param name="index">The position where the array is to be inserted.</param>
		internal void Insert( int[] buffer, int index ) {
			this.Insert( buffer, 0, buffer.Length, index );
		}

		/// <summary>
		/// Inserts some elements of a static array of numbers at a specific position.
		/// </summary>
		/// <param name="buffer">The array to be inserted.</param>
		/// <param name="size">The number of elements to insert.</param>
		/// <param name="index">The position where the array is to be inserted.</param>
		internal void Insert( int[] buffer, int size, int index ) {
			this.Insert( buffer, 0, size, index );
		}

		/// <summary>
		/// Inserts some elements of a static array of numbers at a specific position.
		/// </summary>
		/// <param name="buffer">The array to be inserted.</param>
		/// <param name="offset">The offset where to begin in the static array.</param>
		/// <param name="size">The number of elements to insert.</param>
		/// <param name="index">The position where the array is to be inserted.</param>
		internal void Insert( int[] buffer, int offset, int size, int index ) {
			if ( index >= _size ) {
				this.Add( buffer, offset, size );
				return;
			}
			int i = offset;
			int max = buffer.Length;
			if ( max > offset + size ) {
				max = offset + size;
			}
			while ( _size + max - i > _capacity ) {
				this.Grow();
			}
			// Shifts by the number of elements actually copied after clipping, not by the
			// requested size.
			this.ShiftRight( index, max - i );
			for ( ; i < max; i++ ) {
				_buffer[index] = buffer[i];
				index++;
			}
		}

		/// <summary>
		/// Removes an element at a specific position.
		/// </summary>
		/// <param name="index">The index of the element to remove.</param>
		internal void Remove( int index ) {
			//the element is located between 0 and size - 1. Beware
			//that if we removed an element at the max index, nothing
			//really need to be done, because that element is automatically
			//removed by the fact the the size is one less after the removal.
			this.ShiftLeft( index + 1, 1 );
		}

		/// <summary>
		/// Removes a number of elements starting at a specific position.
		/// </summary>
		/// <param name="index">The starting index.</param>
		/// <param name="count">The number of elements to remove.</param>
		internal void Remove( int index, int count ) {
			this.ShiftLeft( index + count, count );
		}

		/// <summary>
		/// Removes all elements from the array.
		/// </summary>
		internal void Clear() {
			// Keeps the buffer and capacity. Old values stay in the slots.
			_size = 0;
		}

		/// <summary>
		/// Sorts the array in ascending order.
		/// </summary>
		internal void Sort() {
			// Bubble sort, O(n²) in the worst case. It stops after the first pass with no swaps,
			// so an already sorted array takes a single pass.
			if ( _size < 2 ) {
				return;
			}
			bool sorted = false;
			while ( ! sorted ) {
				sorted = true;
				for ( int i = 0, max = _size - 1; i < max; i++ ) {
					int v1 = _buffer[i];
					int v2 = _buffer[i + 1];
					if ( v1 > v2 ) {
						_buffer[i] = v2;
						_buffer[i + 1] = v1;
						sorted = false;
					}
				}
			}
		}
	}
}
