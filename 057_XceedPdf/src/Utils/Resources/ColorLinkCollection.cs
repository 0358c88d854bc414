/*
 * Stores ColorLink references in a growable array in which only the first Size slots are items,
 * and adds a name lookup built on a Hashtable. Add, Insert and Remove move items through Grow,
 * ShiftRight and ShiftLeft, which share _buffer, _size and _capacity. UpdateHash snapshots the
 * current links into the table and HashItem reads that snapshot. Links added or removed later are
 * not found or dropped by name until UpdateHash runs again.
 */
using System;
using System.Collections;


namespace Xceed.Pdf.Utils.Resources
{
    internal class ColorLinkCollection
    {
        private ColorLink[] _buffer;

        private int _size;
        private int _capacity;
        /// <summary>
        /// The growth step; a value of 0 makes each growth double the capacity.
        /// </summary>
        private int _growCapacity;

        /// <summary>
        /// Null until UpdateHash runs, which makes HashItem return null.
        /// </summary>
        private Hashtable _hash;


        internal ColorLinkCollection()
            : this(10)
        {
        }

        internal ColorLinkCollection(int capacity)
        {
            _capacity = capacity;
            _growCapacity = 0;

            _buffer = new ColorLink[capacity];
            _size = 0;

            _hash = null;
        }


        #region Properties

        /// <summary>
        /// The live array, sized to the capacity; a growth replaces it.
        /// </summary>
        internal ColorLink[] Buffer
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
        /// Unchecked direct access to any slot; Size is not changed.
        /// </summary>
        internal ColorLink this[int index]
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
            // The capacity doubles when no step is set, e.g. 10 to 20, and 0 goes to 1 through
            // Math.Max; otherwise the step is added. The used items are copied over.
            if (_growCapacity == 0)
            {
                _capacity += Math.Max(_capacity, 1);
            }
            else
            {
                _capacity += _growCapacity;
            }

            ColorLink[] buffer = new ColorLink[_capacity];

            for (int i = 0; i < _size; i++)
            {
                buffer[i] = _buffer[i];
            }

            _buffer = buffer;
        }

        /// <summary>
        /// Shifts the tail up by shift starting from the last item and nulls each emptied slot.
        /// E.g. with size 4, index 3 and shift 2, item 3 moves to 5 and size becomes 6. The caller
        /// provides the room.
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
        /// Copies links from index down by shift while source and target are both below _size, and
        /// sets size to index - shift plus the copies. E.g. Remove(0, 2) on four links copies links
        /// 2 and 3 to 0 and 1, so size becomes 0 + 2 = 2.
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

            // With nothing to copy, size becomes the start of the removed range; it is held at 0
            // or more.
            _size = index - shift + adjustSize;

            if (_size < 0)
            {
                _size = 0;
            }
        }
        #endregion

        #region Add(...)

        /// <summary>
        /// Returns the new link's index.
        /// </summary>
        internal int Add(ColorLink value)
        {
            if (_size >= _capacity)
            {
                Grow();
            }

            _buffer[_size] = value;
            _size++;

            return (_size - 1);
        }

        internal void Add(ColorLink[] buffer)
        {
            Add(buffer, 0, buffer.Length);
        }

        internal void Add(ColorLink[] buffer, int size)
        {
            Add(buffer, 0, size);
        }

        /// <summary>
        /// Copies are clipped to the end of buffer, and the array is grown in a loop before
        /// copying.
        /// </summary>
        internal void Add(ColorLink[] buffer, int offset, int size)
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
        /// When index is not below Size, the link is appended instead.
        /// </summary>
        internal void Insert(ColorLink value, int index)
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

        internal void Insert(ColorLink[] buffer, int index)
        {
            Insert(buffer, 0, buffer.Length, index);
        }

        internal void Insert(ColorLink[] buffer, int size, int index)
        {
            Insert(buffer, 0, size, index);
        }

        /// <summary>
        /// Grows, opens a gap at index, and writes the links into it in order.
        /// </summary>
        internal void Insert(ColorLink[] buffer, int offset, int size, int index)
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
        /// The links after index each move down one slot.
        /// </summary>
        internal void Remove(int index)
        {
            ShiftLeft(index + 1, 1);
        }

        /// <summary>
        /// The links after the range move down by count.
        /// </summary>
        internal void Remove(int index, int count)
        {
            ShiftLeft(index + count, count);
        }

        /// <summary>
        /// Nulls the used slots and resets Size, keeping the array.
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
        /// Rebuilds the table on each call with an initial capacity of 25. Links whose Name is null
        /// are skipped. When two links share a name, the later one wins, e.g. "red" at slots 0 and
        /// 3 maps to slot 3. Each slot below Size must be non-null, because Name is read from it.
        /// </summary>
        internal void UpdateHash()
        {
            _hash = new Hashtable(25);

            for (int i = 0; i < _size; i++)
            {
                ColorLink value = _buffer[i];

                if (value.Name != null)
                {
                    if (!_hash.ContainsKey(value.Name))
                    {
                        _hash.Add(value.Name, value);
                    }
                    else
                    {
                        _hash[value.Name] = value;
                    }
                }
            }
        }

        /// <summary>
        /// Returns null before UpdateHash has run, and also when the name is absent. A null name
        /// makes the Hashtable indexer throw ArgumentNullException.
        /// </summary>
        internal ColorLink HashItem(string name)
        {
            if (_hash != null)
            {
                return ((ColorLink)_hash[name]);
            }

            return (null);
        }
        #endregion
    }
}
