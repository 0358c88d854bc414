/*
 * Holds bytes as a stack in an array that grows, by doubling or by GrowCapacity, whenever a Push
 * finds it full. Pop and Peek return 0 on an empty stack, which cannot be told apart from a stored
 * 0. Clear only resets the count and leaves the buffer and its capacity as they were.
 */
using System;


namespace Xceed.Pdf.Utils.Collections
{
    internal class ByteStack
    {
        private byte[] _buffer;
        private int _size;
        private int _capacity;
        private int _growCapacity;

        internal ByteStack()
            : this(10)
        {
        }

        internal ByteStack(int capacity)
        {
            _capacity = capacity;
            _growCapacity = 0;
            _buffer = new byte[capacity];
            _size = 0;
        }

        internal byte[] Buffer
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
        /// Indexes the raw buffer from the bottom (0) upward. Bounds come from the array length,
        /// not from Size, so slots above the top can be read.
        /// </summary>
        internal byte this[int index]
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

        /// <summary>
        /// With GrowCapacity 0 the capacity doubles, for example 10, 20, 40; otherwise it grows by
        /// the fixed step.
        /// </summary>
        private void Grow()
        {
            // Math.Max lets a zero capacity grow to 1 rather than stay at 0.
            if (_growCapacity == 0)
                _capacity += Math.Max(_capacity, 1);  	// doubles the capacity
            else
                _capacity += _growCapacity;

            byte[] buffer = new byte[_capacity];
            for (int index = 0; index < _size; index++)
                buffer[index] = _buffer[index];

            _buffer = buffer;
        }

        internal int Push(byte value)
        {
            if (_size >= _capacity)
                Grow();

            _buffer[_size] = value;
            _size++;
            // Returns the slot the value was stored in, which equals Size - 1 afterwards.
            return _size - 1;
        }

        internal byte Pop()
        {
            if (_size > 0)
            {
                _size--;
                return _buffer[_size];
            }

            return (byte)0;
        }

        internal byte Peek()
        {
            if (_size > 0)
                return _buffer[_size - 1];

            return (byte)0;
        }

        internal void Clear()
        {
            _size = 0;
        }
    }
}
