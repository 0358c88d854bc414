/*
 * Maps non-negative int keys to byte values using a number of buckets fixed at construction. The
 * table never grows, so chains get longer as entries are added. Each bucket slot is created on its
 * first Add and then kept: its head DataItem stays in the array, Key -1 marks an empty bucket, and
 * further entries hang off the head through Next. Add, Remove and Clear all keep that head object
 * in place, while Value, Contains, Keys and Values skip any bucket whose head key is negative. A
 * missing key reads as 0, so only Contains tells it apart from a stored 0.
 */
using System;

namespace Xceed.Pdf.Utils.Collections
{
    internal class ByteHash
    {
        private ByteHash.DataItem[] _buffer;
        private int _size;
        private int _capacity;


        internal ByteHash()
            : this(10)
        {
        }

        internal ByteHash(int capacity)
        {
            _capacity = capacity;
            _buffer = new ByteHash.DataItem[capacity];
            _size = 0;
        }

        /// <summary>
        /// Exposes the live bucket array rather than a list of entries: it holds null slots for
        /// unused buckets and head items with Key -1 for emptied ones.
        /// </summary>
        internal ByteHash.DataItem[] Buffer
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

        internal byte Value(int key)
        {
            // find hash
            int hashKey = key % _capacity;
            // Example: with capacity 10, key 23 lands in bucket 3. A negative key gives a negative
            // remainder, which is not a valid array index, so keys must be non-negative.
            ByteHash.DataItem data = _buffer[hashKey];
            if (data == null)
                return (byte)0;

            // A head key of -1 means Remove or Clear emptied this bucket, so there is no chain to
            // search.
            if (data.Key >= 0)
            {
                // search for the key
                while (data != null)
                {
                    if (key == data.Key)
                        return data.Value;

                    data = data.Next;
                }
            }

            return (byte)0;
        }

        internal void Add(int key, byte value)
        {
            // find hash
            int hashKey = key % _capacity;
            ByteHash.DataItem data = _buffer[hashKey];

            // intialize hash
            if (data == null)
            {
                data = new ByteHash.DataItem();
                _buffer[hashKey] = data;
            }
            // itemA trails data through the chain, so when the key is absent it ends on the last
            // node, where the new entry is linked.
            ByteHash.DataItem itemA = null;

            if (data.Key >= 0)
            {
                bool foundKey = false;

                // search for key
                while ((foundKey == false) && (data != null))
                {
                    if (key == data.Key)
                        foundKey = true;
                    else
                    {
                        itemA = data;
                        data = data.Next;
                    }
                }

                if (foundKey == true)
                {
                    // An existing key has its value overwritten and _size is left unchanged, so
                    // duplicates never appear.
                    data.Value = value;
                    return;
                }

                ByteHash.DataItem newItem = new ByteHash.DataItem(key, value);
                itemA.Next = newItem;
                // _size counts stored entries, not buckets.
                _size++;
                return;
            }

            // The head is either new or an emptied head being reused, so the entry goes into it
            // directly instead of into a new node.
            data.Key = key;
            data.Value = value;
            _size++;
        }

        internal void Remove(int key)
        {
            // find hash
            int hashKey = key % _capacity;
            ByteHash.DataItem data = _buffer[hashKey];
            if (data == null)
                return;

            ByteHash.DataItem itemA = null;
            if (data.Key >= 0)
            {
                bool foundKey = false;
                ByteHash.DataItem item = data;

                // search for key
                while ((foundKey == false) && (item != null))
                {
                    if (key == item.Key)
                        foundKey = true;
                    else
                    {
                        itemA = item;
                        item = item.Next;
                    }
                }

                if (foundKey == true)
                {
                    // A node past the head is unlinked through its predecessor.
                    if (item != data)
                        itemA.Next = item.Next;
                    else
                    {
                        // The head object has to stay in _buffer, so the second node's contents
                        // are copied into it and that node drops out. With no second node, the
                        // head is reset to the empty marker.
                        item = data.Next;
                        if (item != null)
                        {
                            data.Key = item.Key;
                            data.Value = item.Value;
                            data.Next = item.Next;
                        }
                        else
                        {
                            data.Key = -1;
                            data.Value = (byte)0;
                            data.Next = null;
                        }
                    }

                    _size--;
                }
            }

            return;
        }

        internal void Clear()
        {
            // Only the heads are reset. Their chains are cut loose, and the head objects stay in
            // place for Add to reuse.
            for (int index = 0; index < _capacity; index++)
            {
                ByteHash.DataItem data = _buffer[index];
                if (data != null)
                {
                    data.Key = -1;
                    data.Value = (byte)0;
                    data.Next = null;
                }
            }

            _size = 0;
        }

        internal bool Contains(int key)
        {
            // find hash
            int hashKey = key % _capacity;
            ByteHash.DataItem data = _buffer[hashKey];
            if (data == null)
                return false;

            if (data.Key >= 0)
            {
                // search for the key
                while (data != null)
                {
                    if (key == data.Key)
                        return true;

                    data = data.Next;
                }
            }

            return false;
        }

        internal IntArray Keys()
        {
            IntArray keys = new IntArray(_size + 10);
            // Keys come out bucket by bucket, each chain in link order. Values walks the same way,
            // so position i in both results belongs to the same entry as long as the table does
            // not change between the two calls.
            for (int index = 0; index < _capacity; index++)
            {
                ByteHash.DataItem data = _buffer[index];

                if ((data != null) && (data.Key >= 0))
                {
                    keys.Add(data.Key);
                    data = data.Next;
                    while (data != null)
                    {
                        keys.Add(data.Key);
                        data = data.Next;
                    }
                }
            }

            return keys;
        }

        internal ByteArray Values()
        {
            ByteArray values = new ByteArray(_size + 10);
            for (int index = 0; index < _capacity; index++)
            {
                ByteHash.DataItem data = _buffer[index];

                if ((data != null) && (data.Key >= 0))
                {
                    values.Add(data.Value);
                    data = data.Next;
                    while (data != null)
                    {
                        values.Add(data.Value);
                        data = data.Next;
                    }
                }
            }

            return values;
        }


        internal class DataItem
        {
            private int _key;
            private byte _value;
            private DataItem _next;


            /// <summary>
            /// Key -1 is the empty-bucket marker that the table methods test with Key &gt;= 0.
            /// </summary>
            internal DataItem()
                : this(-1, (byte)0)
            {
            }

            internal DataItem(int key, byte value)
            {
                _key = key;
                _value = value;
                _next = null;
            }

            internal int Key
            {
                get
                {
                    return _key;
                }
                set
                {
                    _key = value;
                }
            }

            internal byte Value
            {
                get
                {
                    return _value;
                }
                set
                {
                    _value = value;
                }
            }

            internal DataItem Next
            {
                get
                {
                    return _next;
                }
                set
                {
                    _next = value;
                }
            }

        }		// DataItem 

    }
}
