/*
 * Stores System.Drawing Color values in a growable array in which only the first Size slots are
 * items. Because Color is a struct, vacated and cleared slots are set to Color.Transparent rather
 * than null. Add, Insert and Remove work through Grow, ShiftRight and ShiftLeft on the shared
 * _buffer, _size and _capacity. An out-of-range read from the indexer returns slot 0 instead of
 * throwing.
 */
using System;
using System.Drawing;


namespace Xceed.Pdf.Utils.Resources
{
    internal class ColorCollection
    {
        private Color[] _buffer;

        private int _size;
        private int _capacity;
        /// <summary>
        /// 0 means doubling on each growth; otherwise this fixed amount is added.
        /// </summary>
        private int _growCapacity;


        internal ColorCollection()
            : this(10)
        {
        }

        internal ColorCollection(int capacity)
        {
            _capacity = capacity;
            _growCapacity = 0;

            _buffer = new Color[capacity];
            _size = 0;
        }


        #region Properties

        /// <summary>
        /// The live array, whose length is the capacity; it is replaced on growth.
        /// </summary>
        internal Color[] Buffer
        {
            get
            {
                return (_buffer);
            }
        }

        internal int Size
        {
            get
            {
                return (_size);
            }
        }

        internal int GrowCapacity
        {
            get
            {
                return (_growCapacity);
            }

            set
            {
                _growCapacity = value;
            }
        }

        /// <summary>
        /// Outside 0 to Size - 1 the getter returns slot 0. In a collection that has never held an
        /// item, that is the default Color value; after Clear it is Color.Transparent. The setter
        /// ignores Size.
        /// </summary>
        internal Color this[int index]
        {
            get
            {
                if (index >= 0 && index < _size)
                {
                    return (_buffer[index]);
                }

                return (_buffer[0]);
            }

            set
            {
                _buffer[index] = value;
            }
        }

        // Private Methods

        private void Grow()
        {
            // Doubling, e.g. 10 to 20, happens when no step is set, and Math.Max moves 0 to 1;
            // otherwise the step is added. The first _size colors are copied.
            if (_growCapacity == 0)
            {
                _capacity += Math.Max(_capacity, 1);
            }
            else
            {
                _capacity += _growCapacity;
            }

            Color[] buffer = new Color[_capacity];

            for (int i = 0; i < _size; i++)
            {
                buffer[i] = _buffer[i];
            }

            _buffer = buffer;
        }

        /// <summary>
        /// Moves each color from the end down to index up by shift and fills the slot it left with
        /// Color.Transparent. E.g. with size 3, index 1 and shift 1, colors 2 and 1 go to 3 and 2,
        /// and size becomes 4. Space for _size + shift must already exist.
        /// </summary>
        private void ShiftRight(int index, int shift)
        {
            int i = 0;

            while (_size - i > index)
            {
                i++;

                _buffer[_size + shift - i] = _buffer[_size - i];
                _buffer[_size - i] = Color.Transparent;
            }

            _size += shift;
        }

        /// <summary>
        /// Copies colors from index down to index - shift while both positions are below _size,
        /// then sets size to index - shift plus the number copied. E.g. Remove(1) on three colors
        /// copies color 2 to slot 1, so size becomes 1 + 1 = 2. The slot past the end still holds
        /// its old color.
        /// </summary>
        private void ShiftLeft(int index, int shift)
        {
            int di = index - shift;
            int si = index;

            int i = di;
            int adjustSize = 0;

            while (i < _size)
            {
                if (di >= 0 && di < _size && si >= 0 && si < _size)
                {
                    _buffer[di] = _buffer[si];

                    adjustSize++;
                }
                di++;
                si++;

                i++;
            }

            // When the range reaches past the end, size falls to the range start, e.g. Remove(1,
            // 9) on three colors gives 1; a negative result is clamped to 0.
            _size = index - shift + adjustSize;

            if (_size < 0)
            {
                _size = 0;
            }
        }
        #endregion

        #region Add(...)

        /// <summary>
        /// The returned index is where the color was stored.
        /// </summary>
        internal int Add(Color value)
        {
            if (_size >= _capacity)
            {
                Grow();
            }

            _buffer[_size] = value;
            _size++;

            return (_size - 1);
        }

        internal void Add(Color[] buffer)
        {
            Add(buffer, 0, buffer.Length);
        }

        internal void Add(Color[] buffer, int size)
        {
            Add(buffer, 0, size);
        }

        /// <summary>
        /// Only the part of the range inside buffer is copied; capacity grows in a loop until it
        /// fits.
        /// </summary>
        internal void Add(Color[] buffer, int offset, int size)
        {
            int start = offset;
            int end = buffer.Length;

            if (end > offset + size)
            {
                end = offset + size;
            }

            while (_size + end - start > _capacity)
            {
                Grow();
            }

            for (; start < end; start++)
            {
                _buffer[_size] = buffer[start];
                _size++;
            }
        }
        #endregion

        #region Insert(...)

        /// <summary>
        /// If index is not below Size, the color is appended at the end.
        /// </summary>
        internal void Insert(Color value, int index)
        {
            if (index >= _size)
            {
                Add(value);
                return;
            }

            if (_size >= _capacity)
            {
                Grow();
            }

            ShiftRight(index, 1);

            _buffer[index] = value;
        }

        internal void Insert(Color[] buffer, int index)
        {
            Insert(buffer, 0, buffer.Length, index);
        }

        internal void Insert(Color[] buffer, int size, int index)
        {
            Insert(buffer, 0, size, index);
        }

        /// <summary>
        /// Grows, shifts the tail by the range length, and writes the colors starting at index.
        /// </summary>
        internal void Insert(Color[] buffer, int offset, int size, int index)
        {
            if (index >= _size)
            {
                Add(buffer, offset, size);
                return;
            }

            int start = offset;
            int end = buffer.Length;

            if (end > offset + size)
            {
                end = offset + size;
            }

            while (_size + end - start > _capacity)
            {
                Grow();
            }

            ShiftRight(index, end - start);

            for (; start < end; start++)
            {
                _buffer[index] = buffer[start];
                index++;
            }
        }
        #endregion

        #region Remove(...)
        /// <summary>
        /// Slides the following colors down one slot.
        /// </summary>
        internal void Remove(int index)
        {
            ShiftLeft(index + 1, 1);
        }

        /// <summary>
        /// Slides the colors after the range down by count.
        /// </summary>
        internal void Remove(int index, int count)
        {
            ShiftLeft(index + count, count);
        }

        /// <summary>
        /// Resets each used slot to Color.Transparent, since a struct slot cannot be null, then
        /// sets Size to 0.
        /// </summary>
        internal void Clear()
        {
            for (int i = 0; i < _size; i++)
            {
                _buffer[i] = Color.Transparent;
            }

            _size = 0;
        }
        #endregion
    }
}
