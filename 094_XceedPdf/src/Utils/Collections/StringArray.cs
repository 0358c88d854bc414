using System;

namespace Xceed.Pdf.Utils.Collections
{
    ///<summary>
    /// StringArray implements a collection using an array. It is better
    /// than using the ArrayList class because it uses less memory, it can perform
    /// other operation such as insertion (while preserving the index order) in
    /// the middle of the collection.
    ///</summary>

    internal class StringArray
    {
        /// <summary>
        /// Array-backed string list. Slots 0.._size-1 are live and in order; null entries are
        /// allowed.
        /// </summary>
        string[] _buffer;
        int _size;
        int _capacity;
        int _growCapacity;
    

        ///<summary>
        /// Constructor using all defaults values. Default capacity is very small.
        ///</summary>
        internal StringArray()
            :
            this(10)
        {
        }

        ///<summary>
        /// Constructor with a custom capacity.
        ///</summary>
        ///<param name="capacity">
        /// Capacity of the array (capacity can grow as needed, it is not an upper limit).
        ///</param>
        internal StringArray(int capacity)
        {
            _capacity = capacity;
            _growCapacity = 0;
            // A zero capacity grows to one on the first doubling growth.
            _buffer = new string[capacity];
            _size = 0;
        }
    

        ///<summary>
        /// Buffer read-only property will give you access to the buffer used to store
        /// the data. Be careful, manipulating the content of the buffer can easily
        /// mess up the array state! It does not guarantee integrity of the array.
        ///</summary>
        internal string[] Buffer
        {
            get
            {
                return _buffer;
            }
        }

        ///<summary>
        /// Size read-only property will give you access to the number of
        /// elements in the array. You must treat e this number as the number
        /// of valid element if the buffer.
        ///</summary>
        internal int Size
        {
            get
            {
                return _size;
            }
        }

        ///<summary>
        /// GrowCapacity read-write property will allow you to setup a custom grow
        /// capacity for the array. The array is not limited in term of capacity.
        /// Recommanded value is between 5 and 10.
        ///</summary>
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
    

        ///<summary>
        /// Indexer lets you read and write values directly into the internal
        /// buffer. Be carefull with direct manipulations, they can mess up
        /// the array state.
        ///</summary>
        internal string this[int index]
        {
            get
            {
                // Raw buffer access with no Size check.
                return _buffer[index];
            }
            set
            {
                _buffer[index] = value;
            }
        }


        ///<summary>
        /// Grow private member function grow the internal buffer capacity as needed.
        /// It is called only by the Add and Insert functions.
        ///</summary>
        private void Grow()
        {
            // Growth rule: 0 doubles the capacity, for example 10 to 20; otherwise GrowCapacity is
            // added, for example 10 plus 5 gives 15.
            if (_growCapacity == 0)
            {
                _capacity += Math.Max(_capacity, 1);
            }
            else
            {
                _capacity += _growCapacity;
            }

            string[] newBuffer = new string[_capacity];

            for (int i = 0; i < _size; i++)
            {
                newBuffer[i] = _buffer[i];
            }

            _buffer = newBuffer;
        }


        ///<summary>
        /// ShiftRight private member function is used by the insert function
        /// to move data toward the right out of the way (to make room for new
        /// elements at a wanted location. This function does not manage the
        /// internal buffer size, it only takes care of the data shift.
        ///</summary>
        ///<param name="index">
        /// This in the index of the elements we want to make room for. All
        /// elements from the index to the end of the array will be shifted toward
        /// the end.
        ///</param>
        ///<param name="shift">
        /// This is the number of elements to make room for.
        ///</param>
        private void ShiftRight(int index, int shift)
        {
            int shiftIndex = 0;
            // Copies from the end backwards so that no entry is overwritten before it moves. The
            // vacated slots are nulled, and the caller must already have room for shift more
            // slots. Example: with size 3, index 0 and shift 2, the moves are 2→4, 1→3 and 0→2,
            // and the size becomes 5.
            while (_size - shiftIndex > index)
            {
                shiftIndex++;
                // We are shifting from the end to "size - 1" toward the end (from inclusive to inclusive)
                _buffer[_size + shift - shiftIndex] = _buffer[_size - shiftIndex];
                _buffer[_size - shiftIndex] = null;
            }

            _size += shift;
        }

        ///<summary>
        /// ShiftLeft private member function is used by the remove function
        /// to move data toward the left, overwriting elements to be deleted.
        /// This function does not manage the internal buffer size, it only
        /// takes care of the data shift.
        ///</summary>
        ///<param name="index">
        /// This in the index of the elements we want to remove. All
        /// elements from this index to the end of the array will be shifted toward
        /// the begining (and will overwrite the elements to remove).
        ///</param>
        ///<param name="shift">
        /// This is the number of elements to remove.
        ///</param>
        private void ShiftLeft(int index, int shift)
        {
            // index is the first entry after the removed run, and shift is the run length. Later
            // entries slide down by shift. Slots past the new size keep their old strings.
            int toIndex = index - shift;

            int fromIndex = index;
            int i = toIndex;
            int nbRemoved = 0;
            for ( ; i < _size; i++)
            {
                if (toIndex >= 0 && toIndex < _size &&
                    fromIndex >= 0 && fromIndex < _size)
                {
                    _buffer[toIndex] = _buffer[fromIndex];
                    nbRemoved++;
                }

                toIndex++;
                fromIndex++;
            }

            // New size = start of the removed run + entries moved. Example: on 5 items, Remove(3)
            // calls ShiftLeft(4,1); only entry 4 moves, so the size becomes 3 + 1 = 4.
            _size = index - shift + nbRemoved;

            // A negative size can only come from a run starting below 0; it is clamped to empty.
            if (_size < 0)
            {
                _size = 0;
            }
        }


        ///<summary>
        /// Add member function appends a string to the array.
        ///</summary>
        ///<param name="value">
        /// This is the string to add to the array.
        ///</param>
        ///<returns>
        /// Return the index at which the string has been added into the array.
        ///</returns>
        internal int Add(string value)
        {
            if (_size >= _capacity)
            {
                Grow();
            }

            _buffer[_size] = value;
            _size++;

            return _size - 1;
        }

        ///<summary>
        /// Add member function appends a portion of a buffer to the array.
        ///</summary>
        ///<param name="buffer">
        /// This is the buffer of strings to copy values from.
        ///</param>
        internal void Add(string[] buffer)
        {
            Add(buffer, 0, buffer.Length);
        }

        ///<summary>
        /// Add member function appends a portion of a buffer to the array.
        ///</summary>
        ///<param name="buffer">
        /// This is the buffer of strings to copy values from.
        ///</param>
        ///<param name="size">
        /// This is the number of elements to copy from the source buffer. As much
        /// elements as possible will be added (can not be more than the source buffer size).
        ///</param>
        internal void Add(string[] buffer, int size)
        {
            Add(buffer, 0, size);
        }

        ///<summary>
        /// Add member function appends a portion of a buffer to the array.
        ///</summary>
        ///<param name="buffer">
        /// This is the buffer of bytes to copy values from.
        ///</param>
        ///<param name="offset">
        /// This is the index at which the copy will start in the source buffer.
        ///</param>
        ///<param name="size">
        /// This is the number of elements to copy from the source buffer. As much
        /// elements as possible will be added (can not be more than the source buffer size).
        ///</param>
        internal void Add(string[] buffer, int offset, int size)
        {
            int bufferIndex = offset;
            // The copy stops at whichever comes first, the end of the source or offset + size.
            // Example: with a 5-element source, offset 3 and size 10, two strings are copied.
            int bufferEndIndex = buffer.Length;

            if (bufferEndIndex > offset + size)
            {
                bufferEndIndex = offset + size;
            }


            // The loop grows repeatedly, because a single growth may not fit a large batch.
            while (_size + bufferEndIndex - bufferIndex > _capacity)
            {
                Grow();
            }

            for ( ; bufferIndex < bufferEndIndex; bufferIndex++)
            {
                _buffer[_size] = buffer[bufferIndex];
                _size++;
            }
        }


        ///<summary>
        /// Insert member function inserts a string inside the array at a specified
        /// position.
        ///</summary>
        ///<param name="value">
        /// This is the string to insert in the array.
        ///</param>
        ///<param name="index">
        /// This index at which the string will be inserted in the array.
        ///</summary>
        internal void Insert(string value, int index)
        {
            // An index at or past Size appends, so Insert never leaves a gap.
            if (index >= _size)
            {
                Add(value);
                return;
            }
        
            
            // Room for one more slot must exist before ShiftRight writes past the current end.
            if (_size >= _capacity)
            {
                Grow();
            }

            ShiftRight(index, 1);
            _buffer[index] = value;
        }

        ///<summary>
        /// Insert member function inserts portion of a buffer inside the array.
        ///</summary>
        ///<param name="buffer">
        /// This is the buffer of strings to copy values from.
        ///</param>
        ///<param name="index">
        /// This index at which the string will be inserted in the array.
        ///</summary>
        internal void Insert(string[] buffer, int index)
        {
            Insert(buffer, 0, buffer.Length, index);
        }

        ///<summary>
        /// Insert member function inserts portion of a buffer inside the array.
        ///</summary>
        ///<param name="buffer">
        /// This is the buffer of strings to copy values from.
        ///</param>
        ///<param name="size">
        /// This is the number of elements to copy from the source buffer. As much
        /// elements as possible will be added (can not be more than the source buffer size).
        ///</param>
        ///<param name="index">
        /// This index at which the string will be inserted in the array.
        ///</summary>
        internal void Insert(string[] buffer, int size, int index)
        {
            Insert(buffer, 0, size, index);
        }

        ///<summary>
        /// Insert member function inserts portion of a buffer inside the array.
        ///</summary>
        ///<param name="buffer">
        /// This is the buffer of strings to copy values from.
        ///</param>
        ///<param name="offset">
        /// This is the index at which the copy will start in the source buffer.
        ///</param>
        ///<param name="size">
        /// This is the number of elements to copy from the source buffer. As much
        /// elements as possible will be added (can not be more than the source buffer size).
        ///</param>
        ///<param name="index">
        /// This index at which the string will be inserted in the array.
        ///</summary>
        internal void Insert(string[] buffer, int offset, int size, int index)
        {
            // Inserting at or past the end is an append of the same range.
            if (index >= _size)
            {
                Add(buffer, offset, size);
                return;
            }


            int bufferIndex = offset;
            int bufferEndIndex = buffer.Length;

            if (bufferEndIndex > offset + size)
            {
                bufferEndIndex = offset + size;
            }


            // All the room needed is made before shifting, since ShiftRight writes up to the new
            // end.
            while (_size + bufferEndIndex - bufferIndex > _capacity)
            {
                Grow();
            }


            // The gap is sized to the clamped count, so it matches exactly the strings copied
            // below.
            ShiftRight(index, bufferEndIndex - bufferIndex);
            for ( ; bufferIndex < bufferEndIndex; bufferIndex++)
            {
                _buffer[index] = buffer[bufferIndex];
                index++;
            }
        }

        
        ///<summary>
        /// Remove member function removes a string from the array.
        /// The removal is done based on the index provided in parameter.
        ///</summary>
        ///<param name="index">
        /// This is the index of the string to remove.
        ///</param>
        internal void Remove(int index)
        {
            // Passing index + 1 tells ShiftLeft where the kept entries start.
            ShiftLeft(index + 1, 1);
        }

        ///<summary>
        /// Remove member function removes some value from the array.
        /// The removal is done based on the index provided in parameter.
        ///</summary>
        ///<param name="index">
        /// This is the index of the string to start removing.
        ///</param>
        ///<param name="count">
        /// This is the number of elements to be removed. If the count
        /// is greater than the number of element when the index is reached,
        /// only the items available will be removed.
        ///</param>
        internal void Remove(int index, int count)
        {
            // Example: on 6 items, Remove(1, 2) becomes ShiftLeft(3, 2); entries 3..5 move to 1..3
            // and the size becomes 4.
            ShiftLeft(index + count, count);
        }


        ///<summary>
        /// Clear member function allows you to clear the content of the array.
        /// Obviously the buffer will remain in memory for better reuse of the
        /// object (until the StringArray instance is garbaged).
        ///</summary>
        internal void Clear()
        {
            // Only the count is reset; the old strings stay referenced in the buffer.
            _size = 0;
        }


        ///<summary>
        /// Sort member function allows you to sort the contain of the
        /// array.
        ///</summary>
        internal void Sort()
        {
            // Bubble sort: passes repeat until one makes no swap. That costs O(n²) comparisons but
            // needs no extra memory.
            if (_size < 2)
            {
                return;
            }

            bool completlySorted = false;
            while (!completlySorted)
            {
                completlySorted = true;

                for (int i = 0, ceiling = _size - 1; i < ceiling; i++)
                {
                    string elem = _buffer[i];
                    string next = _buffer[i + 1];

                    // A non-null entry swaps past a null one, so all nulls sink to the end.
                    // String.CompareTo orders by the current culture.
                    if (elem != null && (next == null || elem.CompareTo(next) > 0))
                    {
                        _buffer[i] = next;
                        _buffer[i + 1] = elem;
                        completlySorted = false;
                    }
                }
            }
        }
    }
}
