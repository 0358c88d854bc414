using System;

namespace Xceed.Pdf.Layout.List
{
	/// <summary>
	/// Growable array list of list items; Size counts the used slots and Buffer exposes the full
	/// backing array.
	/// </summary>
	internal class ItemCollection
	{
		// declaring few private class members
		private Item[] _buffer;
		private int _size;
		private int _capacity;
		private int _growCapacity;

		// the default constructor
		internal ItemCollection ()
			: this (10)
		{
		}

		// the constructor with the specified capacity
		internal ItemCollection (int capacity)
		{
			_capacity = capacity;
			_growCapacity = 0;
			_buffer = new Item[capacity];
			_size = 0;
		}

		// get the interbal buffer
		internal Item[] Buffer
		{
			get
			{
				return _buffer;
			}
		}

		// get the size of collection
		internal int Size
		{
			get
			{
				return _size;
			}
		}

		// get or set the grow capacity of _buffer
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

		// define the default indexer
		internal Item this[int index]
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

		// private method for grow buffer
		private void Grow ()
		{
			// With a grow step of 0 the capacity doubles, for example from 10 to 20; otherwise it
			// increases by the step.
			if (_growCapacity == 0)
			{
				_capacity += Math.Max(_capacity, 1);
			}
			else
			{
				_capacity += _growCapacity;
			}
			Item[] temp = new Item[_capacity];
			for (int i = 0; i < _size; ++i)
			{
				temp[i] = _buffer[i];
			}
			_buffer = temp;
		}

		// private method for moving items to the right
		private void ShiftRight (int index, int shift)
		{
			int idx = 0;
			// Moves the items from the end down to index, leaving a gap of shift slots that the
			// caller must fill; Size already counts the gap.
			while (_size - idx > index)
			{
				++idx;
				_buffer[_size + shift - idx] = _buffer[_size - idx];
				_buffer[_size - idx] = null;
			}
			_size += shift;
		}

		// private method for moving items to the left
		private void ShiftLeft (int index, int shift)
		{
			// Copies each item at index or later back by shift slots and truncates Size; for
			// example, removing index 2 from 5 items leaves Size at 4.
			int srcIdx = index - shift;
			int dstIdx = index;
			int idx = srcIdx;
			int count = 0;
			while (idx < _size)
			{
				if (srcIdx >= 0 && srcIdx < _size && dstIdx >= 0 && dstIdx < _size)
				{
					_buffer[srcIdx] = _buffer[dstIdx];
					++count;
				}
				++srcIdx;
				++dstIdx;
				++idx;
			}
			_size = index - shift + count;
			if (_size < 0)
			{
				_size = 0;
			}
		}

		// add a single item to collection
		internal int Add (Item value)
		{
			// Returns the index of the new item.
			if (_size >= _capacity)
			{
				Grow ();
			}
			_buffer[_size] = value;
			++_size;
			return _size - 1;
		}

		// add multiple items from a common buffer
		internal void Add (Item[] buffer)
		{
			Add (buffer, 0, buffer.Length);
		}

		// add multiple items from a common buffer
		internal void Add (Item[] buffer, int size)
		{
			Add (buffer, 0, size);
		}

		// add multiple items from a common buffer
		internal void Add (Item[] buffer, int offset, int size)
		{
			// Copies buffer[offset] up to the smaller of offset+size and the array end, growing as
			// often as needed first.
			int idx = offset;
			int iTo = buffer.Length;
			if (iTo > offset + size)
			{
				iTo = offset + size;
			}
			while (_size + iTo - idx > _capacity)
			{
				Grow ();
			}
			for (; idx < iTo; ++idx)
			{
				_buffer[_size] = buffer[idx];
				++_size;
			}
		}

		// insert a single item into collection
		internal void Insert (Item value, int index)
		{
			// An index at or beyond Size appends instead of inserting.
			if (index >= _size)
			{
				Add (value);
			}
			else
			{
				if (_size >= _capacity)
				{
					Grow ();
				}
				ShiftRight (index, 1);
				_buffer[index] = value;
			}
		}

		// insert multiple items from a common buffer
		internal void Insert (Item[] buffer, int index)
		{
			Insert (buffer, 0, buffer.Length, index);
		}

		// insert multiple items from a common buffer
		internal void Insert (Item[] buffer, int size, int index)
		{
			Insert (buffer, 0, size, index);
		}

		// insert multiple items from a common buffer
		internal void Insert (Item[] buffer, int offset, int size, int index)
		{
			if (index >= _size)
			{
				Add (buffer, offset, size);
			}
			else
			{
				int idx = offset;
				int iTo = buffer.Length;
				if (iTo > offset + size)
				{
					iTo = offset + size;
				}
				while (_size + iTo - idx > _capacity)
				{
					Grow ();
				}
				ShiftRight (index, iTo - idx);
				for (; idx < iTo; ++idx)
				{
					_buffer[index] = buffer[idx];
					++index;
				}
			}
		}

		// remove a single item from collection
		internal void Remove (int index)
		{
			ShiftLeft (index + 1, 1);
		}

		// remove multiple items from collection
		internal void Remove (int index, int count)
		{
			ShiftLeft (index + count, count);
		}

		// clear all items from collection
		internal void Clear ()
		{
			// Clears the used slots so the collection holds no stale references; capacity is kept.
			for (int idx = 0; idx < _size; ++idx)
			{
				_buffer[idx] = null;
			}
			_size = 0;
		}
	}
}
