using System;
using Xceed.Pdf;

namespace Xceed.Pdf
{
	// Font collection.
	public class FontCollection
	{
		// Members.
		private Font[] _buffer;

		private int _size;

		private int _capacity;

		private int _growCapacity;

		// Default constructor. Creates a new empty collection.
		internal FontCollection()
			: this(10)
		{
		}
		
		// Constructs object with specified data and capacity.
		internal FontCollection(int capacity)
		{
			_capacity = capacity;
			_growCapacity = 0;
			_buffer = new Font[capacity];
			_size = 0;
		}

		////////////////// INTERNAL USE /////////////////
		// Properties.
		// Buffer property.
		internal Font[] Buffer
		{
			// get property.
			get
			{
				return _buffer;
			}
		}

		// Size property.
		internal int Size
		{
			// get property.
			get
			{
				return _size;
			}
		}

		// GrowCapcity property.
		internal int GrowCapacity
		{
			// Getter method.
			get
			{
				return _growCapacity;
			}

			// Setter method.
			set
			{
				_growCapacity = value;
			}
		}

		// Index operator.
		internal Font this[int index]
		{
			get
			{
				return _buffer[index];
			}

			set
			{
				_buffer[index] = value;
			}
		}

		// Methods.
		////////////////// INTERNAL USE /////////////////
		// Internal using. Grows the source array.
		private void Grow()
		{
			// Grows a source buffer.
			if (_growCapacity == 0)
			{
				// Two fold growing.
				_capacity += Math.Max(_capacity, 1);
			}
			else
			{
				// Grows with specified amount of growing.
				_capacity += _growCapacity;
			}

			// Allocates a new buffer.
			Font[] buffer = new Font[_capacity];
			for (int i = 0; i < _size; i++)
			{
				buffer[i] = _buffer[i];
			}
			_buffer = buffer;            
		}

		// Shifts from bottom source array to right side and nulling from the bottom.
		// Must be balanced with size increasing.
		private void ShiftRight(int index, int shift)
		{
			// Shifts.
			int i = 0;
			// The loop copies from the top down, so elements overlapping the target are moved
			// before they are overwritten. The caller must ensure _size + shift fits in the
			// capacity.
			while (_size - i > index)
			{
				i++;
				_buffer[_size + shift - i] = _buffer[_size - i];
				// Nulls the source object.
				_buffer[_size - i] = null;
			}
			_size += shift;
		}

		// Shifts the elements from specified index to left side and decreases the size.
		private void ShiftLeft(int index, int shift)
		{
			// Counters.
			int targetIndex = index - shift;
			int sourceIndex = index;
			// Indexes must be copied in +1 steps - because i and targetIndex are both positive.
			// The index - shit could be negative if a data must be moved left.
			int size = 0;
			// Shifts.
			for (int i = targetIndex; i < _size; i++)
			{
				if (targetIndex >= 0 && targetIndex < _size
					&& sourceIndex >= 0 && sourceIndex < _size)
				{
					_buffer[targetIndex] = _buffer[sourceIndex];
					// Incrementing of new size counter.
					size++;
				}
				// Proceed to next.
				targetIndex++;
				sourceIndex++;
			}
			// Sets changed size.
			_size = index - shift + size;
			// Validation of operation.
			if (_size < 0)
			{
				_size = 0;
			}
		}

		// Adds a single value to the end of a buffer.
		internal int Add(Font value)
		{
			// Validate a capacity.
			if (_size >= _capacity)
			{
				Grow();
			}

			// Copy the value.
			_buffer[_size] = value;
			// Grow the size.
			_size++;
			// Return index of added element.
			return _size - 1;
		}

		// Adds an array to the end of collection.
		internal void Add(Font[] buffer)
		{
			Add(buffer, 0, buffer.Length);
		}

		// Adds an array to the end of collection.
		internal void Add(Font[] buffer, int size)
		{
			Add(buffer, 0, size);
		}

		// Adds an array to the end of collection.
		internal void Add(Font[] buffer, int offset, int size)
		{
			// Counters.
			int i = offset;
			// Copies from offset up to offset+size, capped at the array end. An offset past the
			// end adds nothing.
			int j = buffer.Length;
			// New length.
			if (j > offset + size)
			{
				j = offset + size;
			}
			// Validate a capacity.
			while (_size + j - i > _capacity)
			{
				Grow();
			}
			// Copy the values.
			for (; i < j; i++)
			{
				_buffer[_size] = buffer[i];
				_size++;
			}
		}

		// Inserts a single value to specified position.
		internal void Insert(Font value, int index)
		{
			// Add as a normal case.
			if (index >= _size)
			{
				// An index at or past the end appends, so it never leaves a gap of nulls.
				Add(value);
				return;
			}
			// Validate a capacity.
			if (_size >= _capacity)
			{
				Grow();
			}
			// Shifts to right and grow the size.
			ShiftRight(index, 1);
			// Copy the value.
			_buffer[index] = value;
		}

		// Inserts an array to specified position.
		internal void Insert(Font[] buffer, int index)
		{
			Insert(buffer, 0, buffer.Length, index);
		}

		// Inserts an array to specified position.
		internal void Insert(Font[] buffer, int size, int index)
		{
			Insert(buffer, 0, size, index);
		}

		// Inserts an array to specified position.
		internal void Insert(Font[] buffer, int offset, int size, int index)
		{
			// Add as a normal case.
			if (index >= _size)
			{
				Add(buffer, offset, size);
				return;
			}
			// Counters.
			int i = offset;
			int j = buffer.Length;
			// New length.
			if (j > offset + size)
			{
				j = offset + size;
			}
			// Validate a capacity.
			for (; _size + j - i > _capacity; )
			{
				Grow();
			}
			// Shifts to right by the number of inserted values and grow the size.
			ShiftRight(index, j - i);
			// Copy the values.
			for (; i < j; i++)
			{
				_buffer[index] = buffer[i];
				index++;
			}
		}

		// Removes a single element at specified position.
		internal void Remove(int index)
		{
			// Removing past the end leaves the size unchanged.
			ShiftLeft(index + 1, 1);
		}

		// Removes a specified count of elements at specified position.
		internal void Remove(int index, int count)
		{
			ShiftLeft(index + count, count);
		}

		// Clears the collection. This means that all elements are null and size is 0.
		// The buffer and capacity hasn't changed.
		internal void Clear()
		{
			// Nulls the elements.
			for (int i = 0; i < _size; i++)
			{
				_buffer[i] = null;
			}
			// Resets size of collection.
			_size = 0;
		}
	}
}
