using System;

namespace Xceed.Pdf.Utils.Collections
{
    ///<summary>
    /// StringHash implements a special dictionary object
    /// that associates a name (Id) to a value (String).
    ///</summary>
    internal class StringHash
    {
        /// <summary>
        /// A chain node. The first node of each bucket lives in the array and is never removed; Key
        /// -1 marks it as empty. Further nodes hang off Next.
        /// </summary>
        internal class DataItem
        {
            private int _key;
            private string _value;
            private DataItem _next;


            internal DataItem()
                :
                this(-1, null)
            {
            }

            internal DataItem(int key, string value)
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

            internal string Value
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
        }


        /// <summary>
        /// Open hash table: a key goes to bucket key % capacity. Capacity is fixed, so chains grow
        /// instead of the table. Example: with capacity 10, keys 3 and 13 share bucket 3.
        /// </summary>
        DataItem[] _buffer;
        int _size;
        int _capacity;
    

        ///<summary>
        /// Constructor using all defaults values. Default capacity is very small.
        ///</summary>
        internal StringHash()
            :
            this(10)
        {
        }

        ///<summary>
        /// Constructor with a custom capacity.
        ///</summary>
        ///<param name="capacity">
        /// Capacity of the dictionary (capacity can grow as needed, it is not an upper limit).
        ///</param>
        internal StringHash(int capacity)
        {
            _capacity = capacity;
            _buffer = new DataItem[capacity];
            _size = 0;
        }
    

        internal DataItem[] Buffer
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


        internal string Value(int key)
        {
            // Keys must be zero or greater: a negative key gives a negative remainder, which is
            // not a valid bucket, and -1 is the empty marker.
            int index = key % _capacity;

            DataItem entry = _buffer[index];
            if (entry == null)
            {
                return null;
            }
            else if (entry.Key >= 0) // -1 is the free slot flag
            {
                while (entry != null)
                {
                    if (key == entry.Key)
                    {
                        return entry.Value;
                    }

                    entry = entry.Next;
                }
            }

            return null;
        }


        internal void Add(int key, string value)
        {
            int index = key % _capacity;

            DataItem root = _buffer[index];
            if (root == null)
            {
                // The root node is created the first time its bucket is used and is kept
                // afterwards. It starts with Key -1, meaning empty.
                root = new DataItem();
                _buffer[index] = root;
            }

            DataItem previousEntry = null;

            // We have the root, see if the slot is free , -1 is the free slot flag
            if (root.Key >= 0)
            {
                // We have an unempty slot, see if we have a match
                bool entryFound = false;
                // Walks the chain, so previousEntry ends as the last node when there is no match.
                // The new node is appended there.
                while (!entryFound && root != null)
                {
                    if (key == root.Key)
                    {
                        entryFound = true;
                    }
                    else
                    {
                        previousEntry = root;
                        root = root.Next;
                    }
                }

                // Match found, update its Value
                if (entryFound)
                {
                    // An existing key is updated in place, so the size does not change.
                    root.Value = value;
                }
                // Match not found, add a new entry
                else
                {
                    DataItem entry = new DataItem(key, value);
                    previousEntry.Next = entry;
                    _size++;
                }
            }
            // Nothing to do with the root, just set the data and move on
            else
            {
                root.Key = key;
                root.Value = value;
                _size++;
            }
        }


        internal void Remove(int key)
        {
            int index = key % _capacity;

            DataItem root = _buffer[index];
            if (root == null)
            {
                return;
            }

            DataItem previousEntry = null;

            // We found the root, the slot is not free, -1 is the free slot flag
            if (root.Key >= 0)
            {
                DataItem entry = root;

                // Start looking for the right entry
                bool entryFound = false;
                while (!entryFound && entry != null)
                {
                    if (key == entry.Key)
                    {
                        entryFound = true;
                    }
                    else
                    {
                        previousEntry = entry;
                        entry = entry.Next;
                    }
                }

                // Remove the entry if it was found
                if (entryFound)
                {
                    // This is not the first entry, its easy to remove it from the chain
                    if (entry != root)
                    {
                        // A non-root node is simply unlinked.
                        previousEntry.Next = entry.Next;
                    }
                    // This is the first entry, we have to juggle to remove it from the chain
                    else
                    {
                        // The root must stay in the array, so the second node's key, value and
                        // link are copied into it. That node is then dropped. With no second node,
                        // the root is marked empty again.
                        entry = root.Next;
                        if (entry != null)
                        {
                            root.Key = entry.Key;
                            root.Value = entry.Value;

                            root.Next = entry.Next;
                        }
                        else
                        {
                            root.Key = -1;
                            root.Value = null;
                            root.Next = null;
                        }
                    }

                    _size--;
                }
            }
        }


        internal void Clear()
        {
            // Roots are emptied in place instead of released, so their buckets can be reused.
            // Chained nodes are dropped through Next.
            for (int index = 0; index < _capacity; index++)
            {
                DataItem entry = _buffer[index];
                if (entry != null)
                {
                    entry.Key = -1;
                    entry.Value = null;
                    entry.Next = null;
                }
            }

            _size = 0;
        }


        internal bool Contains(int key)
        {
            int index = key % _capacity;

            DataItem entry = _buffer[index];
            if (entry == null)
            {
                return false;
            }
            else if (entry.Key >= 0) // -1 is the free slot flag
            {
                while (entry != null)
                {
                    if (key == entry.Key)
                    {
                        return true;
                    }

                    entry = entry.Next;
                }
            }

            return false;
        }


        /// <summary>
        /// Keys come out in bucket order and then chain order, not in insertion or numeric order.
        /// The extra 10 slots give room before any growth.
        /// </summary>
        internal IntArray Keys()
        {
            IntArray keys = new IntArray(_size + 10);
            
            for (int index = 0; index < _capacity; index++)
            {
                DataItem entry = _buffer[index];
                if (entry != null && entry.Key >= 0)
                {
                    keys.Add(entry.Key);

                    entry = entry.Next;
                    while (entry != null)
                    {
                        keys.Add(entry.Key);

                        entry = entry.Next;
                    }
                }
            }

            return keys;
        }

        /// <summary>
        /// Values come out in the same order as Keys(), so the two results line up index by index.
        /// </summary>
        internal StringArray Values()
        {
            StringArray values = new StringArray(_size + 10);
            
            for (int index = 0; index < _capacity; index++)
            {
                DataItem entry = _buffer[index];
                if (entry != null && entry.Key >= 0)
                {
                    values.Add(entry.Value);

                    entry = entry.Next;
                    while (entry != null)
                    {
                        values.Add(entry.Value);

                        entry = entry.Next;
                    }
                }
            }

            return values;
        }
    }
}
