/*
 * Stores Font references in a growable array in which only the first Size slots are items, and
 * adds an optional lookup by each font's Index. Add, Insert and Remove move items with Grow,
 * ShiftRight and ShiftLeft, all of which work on _buffer, _size and _capacity. UpdateHash builds
 * the lookup from the current items and HashItem reads it. The lookup is a snapshot: changes made
 * after UpdateHash are not seen by HashItem until UpdateHash is called again.
 */
using System;

using Xceed.Pdf.Utils.Collections;


namespace Xceed.Pdf.Utils.RTF.Font
{
    internal class FontCollection
    {
        private Font[] _buffer;

        private int _size;
        private int _capacity;
        /// <summary>
        /// Zero makes each growth double the capacity; a nonzero value is added instead.
        /// </summary>
        private int _growCapacity;

        /// <summary>
        /// Stays null until UpdateHash runs; until then HashItem returns null.
        /// </summary>
        private Hash _hash;


        internal FontCollection()
            : this(10)
        {
        }

        internal FontCollection(int capacity)
        {
            _capacity = capacity;
            _growCapacity = 0;

            _buffer = new Font[capacity];
            _size = 0;

            _hash = null;
        }


        #region Properties

        /// <summary>
        /// Hands out the live array, whose length is the capacity; only the first Size entries are
        /// items, and Grow swaps in a new array.
        /// </summary>
        internal Font[] Buffer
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
        /// Works on any slot of the array without checking Size, and leaves Size unchanged.
        /// </summary>
        internal Font this[int index]
        {
            get
            {
                return (_buffer[index]);
            }

            set
            {
                _buffer[index] = value;
            }
        }

        // Private Methods
        private void Grow()
        {
            // Doubles the capacity when _growCapacity is 0, e.g. 10 to 20, and a zero capacity
            // becomes 1 through Math.Max; otherwise it adds _growCapacity. The first _size items
            // are then copied into the new array.
            if (_growCapacity == 0)
            {
                _capacity += Math.Max(_capacity, 1);
            }
            else
            {
                _capacity += _growCapacity;
            }

            Font[] buffer = new Font[_capacity];

            for (int i = 0; i < _size; i++)
            {
                buffer[i] = _buffer[i];
            }

            _buffer = buffer;
        }

        /// <summary>
        /// Walks from the last item down to index, moving each one up by shift and nulling its old
        /// slot, so no item is lost to an overlap. E.g. with size 4, index 1 and shift 2, items 3,
        /// 2 and 1 go to 5, 4 and 3, and size becomes 6. The array must already have room for _size
        /// + shift.
        /// </summary>
        private void ShiftRight(int index, int shift)
        {
            int i = 0;

            while (_size - i > index)
            {
                i++;

                _buffer[_size + shift - i] = _buffer[_size - i];
                _buffer[_size - i] = null;
            }

            _size += shift;
        }

        /// <summary>
        /// Copies each item at index and after down by shift slots, counting only the copies whose
        /// source and destination are both below _size. The new size is index - shift plus that
        /// count. E.g. ShiftLeft(3, 2) on six items copies items 3 to 5 to slots 1 to 3, so size
        /// becomes 3 - 2 + 3 = 4.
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

            // With no copies, e.g. Remove(3, 5) on five items, size becomes the start of the
            // range, 3. Negative results are clamped to 0.
            _size = index - shift + adjustSize;

            if (_size < 0)
            {
                _size = 0;
            }
        }
        #endregion

        #region Add(...)

        /// <summary>
        /// The returned value is the slot the font now occupies.
        /// </summary>
        internal int Add(Font value)
        {
            if (_size >= _capacity)
            {
                Grow();
            }

            _buffer[_size] = value;
            _size++;

            return (_size - 1);
        }

        internal void Add(Font[] buffer)
        {
            Add(buffer, 0, buffer.Length);
        }

        internal void Add(Font[] buffer, int size)
        {
            Add(buffer, 0, size);
        }

        /// <summary>
        /// The range is clipped to buffer.Length, so an offset + size that runs past the array
        /// copies only what exists. Growth is repeated until everything fits.
        /// </summary>
        internal void Add(Font[] buffer, int offset, int size)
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
        /// When index is at or past Size, the font is appended at the end instead.
        /// </summary>
        internal void Insert(Font value, int index)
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

        internal void Insert(Font[] buffer, int index)
        {
            Insert(buffer, 0, buffer.Length, index);
        }

        internal void Insert(Font[] buffer, int size, int index)
        {
            Insert(buffer, 0, size, index);
        }

        /// <summary>
        /// Grows until the clipped range fits, then shifts the tail right by the range length and
        /// writes the fonts into the gap starting at index.
        /// </summary>
        internal void Insert(Font[] buffer, int offset, int size, int index)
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
        /// Moves every later item down one slot over the removed one.
        /// </summary>
        internal void Remove(int index)
        {
            ShiftLeft(index + 1, 1);
        }

        /// <summary>
        /// Pulls the items after the range down by count slots.
        /// </summary>
        internal void Remove(int index, int count)
        {
            ShiftLeft(index + count, count);
        }

        /// <summary>
        /// Drops the references held in the used slots and resets Size, keeping the current
        /// capacity.
        /// </summary>
        internal void Clear()
        {
            for (int i = 0; i < _size; i++)
            {
                _buffer[i] = null;
            }

            _size = 0;
        }
        #endregion

        #region Hash functions
        /// <summary>
        /// Rebuilds the lookup from scratch with an initial size of 25, keyed by each item's Index.
        /// Every slot below Size must hold a font, because Index is read from each of them.
        /// </summary>
        internal void UpdateHash()
        {
            _hash = new Hash(25);

            for (int i = 0; i < _size; i++)
            {
                Font value = _buffer[i];

                _hash.Add(value.Index, value);
            }
        }

        /// <summary>
        /// Returns null if UpdateHash has never run; otherwise the result comes from Hash.Value for
        /// that key.
        /// </summary>
        internal Font HashItem(int index)
        {
            if (_hash != null)
            {
                return ((Font)_hash.Value(index));
            }

            return (null);
        }
        #endregion
    }
}
