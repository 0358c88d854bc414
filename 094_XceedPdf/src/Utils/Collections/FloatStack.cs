using System;

namespace Xceed.Pdf.Utils.Collections {
	/// <summary>
	/// This class implements a simple dynamic stack of floats.
	/// </summary>
	internal class FloatStack {
		/// <summary>
		/// Only slots below _size are meaningful. Popped slots keep their old values.
		/// </summary>
		private float[] _buffer;
		private int _size;
		private int _capacity;
		private int _growCapacity;

		/// <summary>
		/// Creates an empty stack of floats with a default capacity of 10.
		/// </summary>
		internal FloatStack() : this( 10 ) {
		}

		/// <summary>
		/// Creates an empty stack of floats with a specific capacity.
		/// </summary>
		/// <param name="capacity">The stack capacity.</param>
		internal FloatStack( int capacity ) {
			_capacity = capacity;
			_growCapacity = 0;
			_buffer = new float[capacity];
			_size = 0;
		}

		/// <summary>
		/// Returns the buffer allocated as the data container. Direct access to
		/// the data container can be faster than using the indexer.
		/// </summary>
		/// <returns>The data container.</returns>
		internal float[] Buffer {
			// Grow replaces this array, so a reference taken before Push may be stale afterwards.
			get{ return _buffer; }
		}

		/// <summary>
		/// Returns the number elements containted in the stack.
		/// </summary>
		/// <returns>Number of elements.</returns>
		internal int Size {
			get{ return _size; }
		}

		/// <summary>
		/// Gets or sets the growth rate of the stack (i.e. the number
		/// of elements by which the stack is grown when the stack is full.
		/// If the value is 0, then the stack is incremented by a factor
		/// of 2 each time it is full. The default grow capacity is 0.
		/// </summary>
		internal int GrowCapacity {
			get{ return _growCapacity; }
			set{ _growCapacity = value; }
		}

		/// <summary>
		/// Gets or sets an element at a specific position. 
		/// This is the fastest way to access the elements.<br>
		/// Pop and Push should also be fast.
		/// </summary>
		/// <param name="index">The index of the element.</param>
		/// <returns>The element at the specified position.</returns>
		internal float this[int index] {
			// No check against Size. Indexes between Size and capacity return leftover or default
			// values.
			get{ return _buffer[index]; }
			set{ _buffer[index] = value; }
		}

		/// <summary>
		/// A GrowCapacity of 0 doubles the capacity, for example 10 becomes 20. A GrowCapacity of 5
		/// turns 10 into 15.
		/// </summary>
		private void Grow() {
			if ( _growCapacity == 0 ) {
				_capacity = Math.Max( _capacity * 2, 1 );
			} else {
				_capacity = _capacity + _growCapacity;
			}
			//create a new buffer
			float[] new_buffer = new float[_capacity];
			//copy
			for ( int i = 0; i < _size; i++ ) {
				new_buffer[i] = _buffer[i];
			}
			//replace old buffer now
			_buffer = new_buffer;
		}

		/// <summary>
		/// Pushes an element at the top of the stack.
		/// </summary>
		/// <param name="value">The element to push.</param>
		/// <returns>The position of the pushed element.</returns>
		internal int Push( float value ) {
			if ( _size >= _capacity ) {
				this.Grow();
			}
			_buffer[_size] = value;
			_size++;
			return _size - 1;
		}

		/// <summary>
		/// Pops an element from the stack.
		/// </summary>
		/// <returns>The popped element.</returns>
		internal float Pop() {
			// Popping an empty stack returns 0 and leaves the size at 0.
			if ( _size > 0 ) {
				_size--;
				return _buffer[_size];
			}
			return 0.0f;
		}

		/// <summary>
		/// Peeks an element from the stack without popping it.
		/// </summary>
		/// <returns>The element at the top of the stack.</returns>
		internal float Peek() {
			if ( _size > 0 ) {
				return _buffer[_size - 1];
			}
			return 0.0f;
		}

		/// <summary>
		/// Removes all elements from the stack.
		/// </summary>
		internal void Clear() {
			// Keeps the buffer and capacity. Old values stay in the slots.
			_size = 0;
		}
	}
}
