using System;

namespace Xceed.Pdf.Utils.Collections
{
    ///<summary>
    /// StringCatalog implements a special dictionary object
    /// that associates a name (String) to a value (String).
    ///</summary>
    internal class StringCatalog
    {
        ///<summary>
        /// DataItem is the object used to associate key and values together.
        ///</summary>
        internal class DataItem
        {
            private string _key;
            private string _value;
        

            internal DataItem()
                :
                this(null, null)
            {
            }
            internal DataItem(string key, string value)
            {
                _key = key;
                _value = value;
            }
        

            internal string Key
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
        }


        /// <summary>
        /// Entries are DataItem objects in an Array. Lookups by key use a binary search, so they
        /// need the entries sorted by key. Insert keeps that order; Add does not.
        /// </summary>
        Array _buffer;
        bool _keepUnique;


        ///<summary>
        /// Constructor using all defaults values. Default capacity is very small.
        ///</summary>
        internal StringCatalog()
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
        internal StringCatalog(int capacity)
        {
            _buffer = new Array(capacity);
            // Duplicates are allowed by default, and Insert places a repeated key next to its
            // existing matches.
            _keepUnique = false;
        }


        ///<summary>
        /// The Buffer property gives you access to the underlying
        /// Array structure.
        ///</summary>
        internal Xceed.Pdf.Utils.Collections.Array Buffer
        {
            get
            {
                return _buffer;
            }
        }

        ///<summary>
        /// Size property gives you the number of DataItem in the
        /// StringCatalog.
        ///</summary>
        internal int Size
        {
            get
            {
                return _buffer.Size;
            }
        }


        ///<summary>
        /// The KeepUnique property specifies is a StringCatalog allows
        /// duplicate entries or not. If set to True, Insert will overwrite an
        /// existing key.
        ///</summary>
        internal bool KeepUnique
        {
            get
            {
                return _keepUnique;
            }
            set
            {
                _keepUnique = value;
            }
        }


        ///<summary>
        /// Key function retrieves the Key found in the DataItem at
        /// the specified index of the buffer.
        ///</summary>
        ///<param name="index">
        /// Index at which the DataItem will be looked for.
        ///</param>
        internal string Key(int index)
        {
            // The index is a raw buffer position; no range check is done here.
            return ((DataItem)_buffer[index]).Key;
        }

        ///<summary>
        /// Value function retrieves the Value found in the DataItem at
        /// the specified index of the buffer.
        ///</summary>
        ///<param name="index">
        /// Index at which the DataItem will be looked for.
        ///</param>
        internal string Value(int index)
        {
            return ((DataItem)_buffer[index]).Value;
        }

        ///<summary>
        /// Value function retrieves the Value associated with the Key
        /// matching the key provided in parameter.
        ///</summary>
        ///<param name="key">
        /// Key that will be looked for in the buffer.
        ///</param>
        internal string Value(string key)
        {
            // The result depends on sorted order; after an out-of-order Add, an existing key can
            // be missed.
            int index = FindIndex(key);

            if (index >= 0)
            {
                return ((DataItem)_buffer[index]).Value;
            }
            else
            {
                return null;
            }
        }


        ///<summary>
        /// Add function adds a new DataItem into the StringCatalog. The Add function
        /// always append the new DataItem to the end of the structure.
        ///</summary>
        ///<param name="key">
        /// Key of the DataItem to add.
        ///</param>
        ///<param name="value">
        /// Value of the DataItem to add.
        ///</param>
        internal int Add(string key, string value)
        {
            DataItem entry = new DataItem(key, value);
            // Appends without regard to order, which can break the sorting that FindIndex and
            // SeekIndex rely on.
            _buffer.Add(entry);

            return _buffer.Size - 1;
        }

        ///<summary>
        /// Insert function adds a new DataItem into the StringCatalog at the
        /// potition determined by the key. The Insert function will guarantee
        /// the integrity of the catalog and maintain it always sorted based on
        /// the value of the key.
        ///</summary>
        ///<param name="key">
        /// Key of the DataItem to add.
        ///</param>
        ///<param name="value">
        /// Value of the DataItem to add.
        ///</param>
        internal int Insert(string key, string value)
        {
            DataItem entry = new DataItem(key, value);

            bool matchFound = false;
            // SeekIndex returns either the matching slot or the slot where the key belongs in
            // order; matchFound says which.
            int index = SeekIndex(key, ref matchFound);
            if (index >= 0)
            {
                if (_keepUnique)
                {
                    if (matchFound)
                    {
                        // With KeepUnique set, an existing key is replaced in place, so the size
                        // and the order stay the same.
                        _buffer[index] = entry;
                    }
                    else
                    {
                        _buffer.Insert(entry, index);
                    }
                }
                else
                {
                    _buffer.Insert(entry, index);
                }
            }

            // Returns where the entry went, whether it was replaced or inserted.
            return index;
        }


        ///<summary>
        /// Remove function removes a DataItem from the StringCatalog. The removal
        /// is always preformed based on the index provided in parameter.
        ///</summary>
        ///<param name="index">
        /// Index of the DataItem to remove.
        ///</param>
        internal void Remove(int index)
        {
            // The index is a raw position, so a caller must not use indexes obtained before an
            // Insert shifted them.
            _buffer.Remove(index);
        }

        ///<summary>
        /// Remove function removes a DataItem from the StringCatalog based on the
        /// key present in the DataItem.
        ///</summary>
        ///<param name="key">
        /// Key of the DataItem to remove.
        ///</param>
        internal void Remove(string key)
        {
            int index = FindIndex(key);

            if (index >= 0)
            {
                _buffer.Remove(index);
            }
        }


        ///<summary>
        /// Clear function clears the content of the dictionary.
        ///</summary>
        internal void Clear()
        {
            _buffer.Clear();
        }


        ///<summary>
        /// Contains allows you to know if a given DataItem exists
        /// in the dictionary.
        ///</summary>
        internal bool Contains(string key)
        {
            if (FindIndex(key) >= 0)
            {
                return true;
            }

            return false;
        }


        ///<summary>
        /// FindIndex function retrieves the index in the catalog of
        /// the DataItem that matches the key provided in parameter.
        /// This function will do a fast binary search assuming the
        /// catalog is sorted in alpha-numerical order.
        ///</summary>
        ///<param name="key">
        /// Key to look for inside the StringCatalog.
        ///</param>
        private int FindIndex(string key)
        {
            // Plain binary search over 0..Size-1 using String.CompareTo, the same ordering Insert
            // used. Returns -1 when absent or empty. With duplicate keys, any one of the matches
            // may be returned.
            int foundIndex = -1;

            int catalogStart = 0;
            int catalogEnd = _buffer.Size;

            if (catalogEnd > 0)
            {
                catalogStart = 0;
                catalogEnd = catalogEnd - 1;

                bool foundCompleted = false;
                while (!foundCompleted)
                {
                    foundIndex = (catalogStart + catalogEnd) / 2;
                
                    DataItem entry = (DataItem)_buffer[foundIndex];

                    int compare = key.CompareTo(entry.Key);

                    // This code seems useless but it is a little overkill to make
                    // sure that CompareTo returns acceptable values.
                    if (compare < 0)
                    {
                        // Results are folded to -1, 0 or 1 so that the switch below can match
                        // them; CompareTo only promises the sign.
                        compare = -1;
                    }
                    if (compare > 0)
                    {
                        compare = 1;
                    }

                    // A value of 2 never comes out of the folding above, so that case never runs.
                    switch (compare)
                    {
                        // The element we seek is lesser than the element found
                        // at the index specified by the binary search. This means the
                        // value is somewhere between the start index and the last index.
                        // Set the end index to the half value of the index.
                        case -1:
                            catalogEnd = foundIndex - 1;
                            break;

                        // Element found, complete the search.
                        case 0:
                            foundCompleted = true;
                            break;
                    
                        // The element we seek is greater than the element found
                        // at the index specified by the binary search. This means the
                        // value is somewhere between the last index and the end index.
                        // Set the start index to the half value of the index.
                        case 1:
                            catalogStart = foundIndex + 1;
                            break;

                        // No match was found.
                        case 2:
                            foundCompleted = true;
                            foundIndex = -1;
                            break;
                    }

                    // When the range is empty the key is absent, and the result is -1.
                    if (catalogEnd < catalogStart)
                    {
                        foundCompleted = true;
                        foundIndex = -1;
                    }
                }
            }

            return foundIndex;
        }


        ///<summary>
        /// SeekIndex function retrieves the index in the catalog of
        /// the DataItem that matches the key provided in parameter.
        /// This function will do a fast binary search assuming the
        /// catalog is sorted in alpha-numerical order. If the key is
        /// not found, it searches for the position at which the key
        /// should be inserted to maitain the catalog sorted.
        ///</summary>
        ///<param name="key">
        /// Key to look for inside the StringCatalog.
        ///</param>
        private int SeekIndex(string key, ref bool matchFound)
        {
            // Binary search that, on a miss, yields the insertion point that keeps keys ordered.
            // Example: in [b, d], seeking c moves past b (index 1), then d narrows the range away,
            // and the result is 1. An empty catalog gives 0.
            int foundIndex = -1;
            matchFound = false;

            int catalogStart = 0;
            int catalogEnd = _buffer.Size;

            if (catalogEnd > 0)
            {
                catalogStart = 0;
                catalogEnd = catalogEnd - 1;

                bool foundCompleted = false;
                while (!foundCompleted)
                {
                    foundIndex = (catalogStart + catalogEnd) / 2;
                
                    DataItem entry = (DataItem)_buffer[foundIndex];

                    int compare = key.CompareTo(entry.Key);

                    // This code seems useless but it is a little overkill to make
                    // sure that CompareTo returns acceptable values.
                    if (compare < 0)
                    {
                        compare = -1;
                    }
                    if (compare > 0)
                    {
                        compare = 1;
                    }

                    switch (compare)
                    {
                        // The element we seek is lesser than the element found
                        // at the index specified by the binary search. This means the
                        // value is somewhere between the start index and the last index.
                        // Set the end index to the half value of the index.
                        case -1:
                            // The upper bound stays at the probe unless it already equals it, so
                            // the probe stays a candidate insertion point.
                            if (catalogEnd != foundIndex)
                            {
                                catalogEnd = foundIndex;
                            }
                            else
                            {
                                catalogEnd = foundIndex - 1;
                            }
                            break;

                        // Element found, complete the search.
                        case 0:
                            foundCompleted = true;
                            matchFound = true;
                            break;
                    
                        // The element we seek is greater than the element found
                        // at the index specified by the binary search. This means the
                        // value is somewhere between the last index and the end index.
                        // Set the start index to the half value of the index.
                        case 1:
                            // The lower bound moves up by one only when it already equals the
                            // probe. Otherwise it moves to the probe, so the search still
                            // progresses as long as the probe is the midpoint.
                            if (catalogStart != foundIndex)
                            {
                                catalogStart = foundIndex;
                            }
                            else
                            {
                                catalogStart = foundIndex + 1;
                            }
                            // After a key greater than the probe, the insertion point is just
                            // after it.
                            foundIndex += 1;
                            break;

                        // No match was found.
                        case 2:
                            foundCompleted = true;
                            foundIndex = -1;
                            break;
                    }

                    if (catalogEnd < catalogStart)
                    {
                        foundCompleted = true;
                        // The result is never negative, so Insert always has a valid position.
                        if (foundIndex < 0)
                        {
                            foundIndex = 0;
                        }
                    }
                }
            }
            else
            {
                foundIndex = 0;
            }

            return foundIndex;
        }
    }
}
