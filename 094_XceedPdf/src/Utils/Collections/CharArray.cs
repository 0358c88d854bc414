/*
 * Holds chars in a growable array that supports single and range appends and inserts, removal by
 * index or by range, and an in-place sort. Growth doubles the capacity, or adds GrowCapacity when
 * that is non-zero. Clear and the removals only change the count and move entries; the array is
 * never shrunk.
 */
using System;


namespace Xceed.Pdf.Utils.Collections
{
    internal class CharArray
    {
        private char[] _buffer;
        private int _size;
        private int _capacity;
        private int _growCapacity;

        internal CharArray()
            : this(10)
        {
        }

        internal CharArray(int capacity)
        {
            _capacity = capacity;
            _growCapacity = 0;
            _buffer = new char[capacity];
            _size = 0;
        }

        internal char[] Buffer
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

        /// <summary>
        /// Reads and writes the raw buffer, so indexes are bounded by capacity, not by Size.
        /// </summary>
        internal char this[int index]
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


        private void Grow()
        {
            if (_growCapacity == 0)
                _capacity += Math.Max(_capacity, 1);  	// doubles the capacity
            else
                _capacity += _growCapacity;

            char[] buffer = new char[_capacity];
            for (int index = 0; index < _size; index++)
                buffer[index] = _buffer[index];

            _buffer = buffer;
        }

        private void ShiftRight(int index, int shift)
        {
            int i = 0;
            while (_size - i > index)
            {
                i++;
                _buffer[_size + shift - i] = _buffer[_size - i];
                // Vacated slots are cleared to '\0', and the inserted values then overwrite the
                // slots in the gap.
                _buffer[_size - i] = '\0';
            }

            _size += shift;
        }

        /// <summary>
        /// Moves the entries at index and after down by shift. Example: with size 5, Remove(1, 2)
        /// calls ShiftLeft(3, 2), which moves slots 3 and 4 to 1 and 2; counter ends at 2, so size
        /// becomes 3 - 2 + 2 = 3.
        /// </summary>
        private void ShiftLeft(int index, int shift)
        {
            int index1 = index - shift;
            int index2 = index;
            int i = index1;
            int counter = 0;
            while (i < _size)
            {
                if (((index1 >= 0) && (index1 < _size)) && ((index2 >= 0) && (index2 < _size)))
                {
                    _buffer[index1] = _buffer[index2];
                    counter++;
                }

                index1++;
                index2++;
                i++;
            }

            _size = index - shift + counter;
            if (_size < 0)
                _size = 0;
        }

        internal int Add(char value)
        {
            if (_size >= _capacity)
                Grow();

            _buffer[_size] = value;
            _size++;
            return _size - 1;
        }

        internal void Add(char[] buffer)
        {
            Add(buffer, 0, buffer.Length);
        }

        internal void Add(char[] buffer, int size)
        {
            Add(buffer, 0, size);
        }

        internal void Add(char[] buffer, int offset, int size)
        {
            // s becomes the end position, clamped to the source length. Example: source length 5,
            // offset 3 and size 4 give s = 5, so only two chars are copied.
            int i = offset;
            int s = buffer.Length;
            if (s > offset + size)
                s = offset + size;

            // With a fixed step or doubling, growth repeats until the whole copy fits.
            while (_size + s - i > _capacity)
                Grow();

            while (i < s)
            {
                _buffer[_size] = buffer[i];
                _size++;
                i++;
            }
        }

        internal void Insert(char value, int index)
        {
            // An index at or beyond the end appends instead.
            if (index >= _size)
            {
                Add(value);
                return;
            }

            if (_size >= _capacity)
                Grow();

            ShiftRight(index, 1);
            _buffer[index] = value;
        }

        internal void Insert(char[] buffer, int size, int index)
        {
            Insert(buffer, 0, size, index);
        }

        internal void Insert(char[] buffer, int index)
        {
            Insert(buffer, 0, buffer.Length, index);
        }

        /// <summary>
        /// The gap ShiftRight opens is exactly the number of chars to copy, s - i, after the same
        /// clamping as in Add.
        /// </summary>
        internal void Insert(char[] buffer, int offset, int size, int index)
        {
            if (index >= _size)
            {
                Add(buffer, offset, size);
                return;
            }

            int i = offset;
            int s = buffer.Length;
            if (s > offset + size)
                s = offset + size;

            while (_size + s - i > _capacity)
                Grow();

            ShiftRight(index, s - i);

            while (i < s)
            {
                _buffer[index] = buffer[i];
                index++;
                i++;
            }
        }

        internal void Remove(int index)
        {
            ShiftLeft(index + 1, 1);
        }

        internal void Remove(int index, int count)
        {
            ShiftLeft(index + count, count);
        }

        /// <summary>
        /// Only the count is reset, so old chars stay in the buffer and can still be read through
        /// the indexer.
        /// </summary>
        internal void Clear()
        {
            _size = 0;
        }

        /// <summary>
        /// Sorts ascending by UTF-16 code unit value. Passes repeat until one makes no swap, so an
        /// already sorted array costs a single pass.
        /// </summary>
        internal void Sort()
        {
            if (_size < 2)
                return;

            bool done = false;
            while (done == false)
            {
                done = true;
                for (int index = 0, s = _size - 1; index < s; index++)
                {
                    char data1 = _buffer[index];
                    char data2 = _buffer[index + 1];
                    if (data1 > data2)
                    {
                        _buffer[index] = data2;
                        _buffer[index + 1] = data1;
                        done = false;
                    }
                }
            }
        }
    }
}
