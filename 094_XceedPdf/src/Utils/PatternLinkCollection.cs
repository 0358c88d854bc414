/*
 * Keeps PatternLink entries in a growable array where Size counts the slots in use. The array
 * grows whenever an add or insert would pass the current capacity. Adds append at Size, inserts
 * open a gap with ShiftRight, and removals close it with ShiftLeft, so the entries in use stay
 * packed at the front.
 */
namespace Xceed.Pdf.Utils
{

    internal class PatternLinkCollection
    {
        private PatternLink[] _buffer;
        private int _size;
        private int _capacity;
        private int _growCapacity;

        internal PatternLinkCollection()
            : this(10)
        {
        }

        internal PatternLinkCollection(int capacity)
        {
            _capacity = capacity;
            _growCapacity = 0;
            _buffer = new PatternLink[capacity];
            _size = 0;
        }

        /// <summary>
        /// Returns the internal array itself; its length is the capacity, and only the first Size
        /// entries are in use.
        /// </summary>
        internal PatternLink[] Buffer {
            get {
                return _buffer;
            }
        }

        internal int Size {
            get {
                return _size;
            }
        }

        /// <summary>
        /// Zero makes each growth double the capacity; a positive value adds that many slots
        /// instead.
        /// </summary>
        internal int GrowCapacity {
            get {
                return _growCapacity;
            }
            set {
                _growCapacity = value;
            }
        }

        internal PatternLink this[int index]
        {
            get {
                return _buffer[index];
            }
            set {
                _buffer[index] = value;
            }
        }

        /// <summary>
        /// With GrowCapacity 0 the capacity doubles, for example 10 to 20.
        /// </summary>
        private void Grow()
        {
            if (_growCapacity == 0) {
                // Max with 1 lets a collection created with capacity 0 grow: 0 becomes 1, then 2,
                // 4 and so on.
                _capacity += System.Math.Max(_capacity, 1);
            } else {
                _capacity += _growCapacity;
            }
            PatternLink[] newbuffer = new PatternLink[_capacity];
            for (int count = 0; count < _size; count++) {
                newbuffer[count] = _buffer[count];
            }
            _buffer = newbuffer;
        }

        /// <summary>
        /// Moves the entries from index to Size-1 right by shift, working from the end so that no
        /// entry is overwritten before it is copied, and nulls each slot it vacates. With Size 3,
        /// index 1 and shift 1, slot 2 moves to 3, then slot 1 to 2, and Size becomes 4. The caller
        /// must already have room for Size plus shift entries.
        /// </summary>
        private void ShiftRight(int index, int shift)
        {
            int count = 0;
            while (_size - count > index) {
                count += 1;
                _buffer[_size + shift - count] = _buffer[_size - count];
                _buffer[_size - count] = null;
            }
            _size += shift;
        }

        /// <summary>
        /// Moves each entry at position p to p minus shift, for p from index up to Size-1, and
        /// skips any pair that falls outside 0..Size-1. Size then becomes index minus shift plus
        /// the number moved, so Remove(1) on five entries moves slots 2, 3 and 4 to 1, 2 and 3 and
        /// leaves Size 4.
        /// </summary>
        private void ShiftLeft(int index, int shift)
        {
            int src = index - shift;
            int dst = index;
            int count = src;
            int res = 0;
            while (count < _size) {
                if (src >= 0 && src < _size && dst >= 0 && dst < _size) {
                    _buffer[src] = _buffer[dst];
                    res += 1;
                }
                src += 1;
                dst += 1;
                count += 1;
            }
            _size = (index - shift) + res;
            if (_size < 0) {
                _size = 0;
            }
        }

        internal int Add(PatternLink value)
        {
            if (_size >= _capacity) {
                Grow();
            }
            _buffer[_size] = value;
            _size += 1;
            return _size - 1;
        }

        internal void Add(PatternLink[] buffer)
        {
            Add(buffer, 0, buffer.Length);
        }

        internal void Add(PatternLink[] buffer, int size)
        {
            Add(buffer, 0, size);
        }

        internal void Add(PatternLink[] buffer, int offset, int size)
        {
            int count = offset;
            int max = buffer.Length;
            if (max > offset + size) {
                max = offset + size;
            }
            // Grows as many times as needed for all clamped entries to fit, since one growth with
            // a small GrowCapacity may not be enough.
            while (_size + max - count > _capacity) {
                Grow();
            }
            while (count < max) {
                _buffer[_size] = buffer[count];
                _size += 1;
                count += 1;
            }
        }

        internal void Insert(PatternLink value, int index)
        {
            // An index at or past the end appends in place of shifting.
            if (index >= _size) {
                Add(value);
                return;
            }
            if (_size >= _capacity) {
                Grow();
            }
            ShiftRight(index, 1);
            _buffer[index] = value;
        }

        internal void Insert(PatternLink[] buffer, int index)
        {
            Insert(buffer, 0, buffer.Length, index);
        }

        internal void Insert(PatternLink[] buffer, int size, int index)
        {
            Insert(buffer, 0, size, index);
        }

        internal void Insert(PatternLink[] buffer, int offset, int size, int index)
        {
            if (index >= _size) {
                Add(buffer, offset, size);
                return;
            }
            int count = offset;
            int max = buffer.Length;
            if (max > offset + size) {
                max = offset + size;
            }
            while (_size + max - count > _capacity) {
                Grow();
            }
            // Opens a gap as wide as the clamped entry count, then fills it in order starting at
            // index.
            ShiftRight(index, max - count);
            while (count < max) {
                _buffer[index] = buffer[count];
                index += 1;
                count += 1;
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
        /// Nulls the used slots so they no longer hold references, but keeps the array and its
        /// capacity.
        /// </summary>
        internal void Clear()
        {
            int count = 0;
            while (count < _size) {
                _buffer[count] = null;
                count += 1;
            }
            _size = 0;
        }
    } //Class
}     //Namespace
