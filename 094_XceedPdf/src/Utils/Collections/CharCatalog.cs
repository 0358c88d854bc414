/*
 * Maps string keys to char values, kept in ascending order of string.CompareTo, which follows the
 * current culture's rules. Insert finds each key's place with SeekIndex and either adds the pair
 * there or, with KeepUnique set, overwrites an equal key. Add appends without checking order, so
 * Value, Contains and Remove by key, which all use the binary search in FindIndex, only answer
 * correctly while entries stay sorted. Missing keys read as (char)0, and a null key fails in
 * CompareTo once the catalog is not empty.
 */
using System;

namespace Xceed.Pdf.Utils.Collections
{
    internal class CharCatalog
    {
        private Array _buffer;
        /// <summary>
        /// When true, Insert replaces the entry with an equal key rather than placing a duplicate
        /// beside it.
        /// </summary>
        private bool _keepUnique;


        internal CharCatalog()
            : this(10)
        {
        }

        internal CharCatalog(int capacity)
        {
            _buffer = new Array(capacity);
            _keepUnique = false;
        }

        internal Array Buffer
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
                return _buffer.Size;
            }
        }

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

        internal string Key(int index)
        {
            DataItem data = (DataItem)_buffer[index];
            return data.Key;
        }

        internal char Value(int index)
        {
            DataItem data = (DataItem)_buffer[index];
            return data.Value;
        }

        /// <summary>
        /// A missing key returns (char)0, which cannot be told apart from a stored (char)0;
        /// Contains separates the two.
        /// </summary>
        internal char Value(string key)
        {
            int index = FindIndex(key);
            if (index >= 0)
            {
                DataItem data = (DataItem)_buffer[index];
                return data.Value;
            }

            return (char)0;
        }

        internal int Add(string key, char value)
        {
            DataItem data = new DataItem(key, value);
            _buffer.Add(data);
            // Returns the position appended at; the key's order is not checked.
            return _buffer.Size - 1;
        }

        /// <summary>
        /// Returns the position the pair was stored at; an empty catalog stores at 0. With
        /// KeepUnique off, a duplicate lands ahead of the equal entry the search met.
        /// </summary>
        internal int Insert(string key, char value)
        {
            DataItem data = new DataItem(key, value);
            bool matchFound = false;
            int index = SeekIndex(key, ref matchFound);
            if (index >= 0)
            {
                if (_keepUnique == true)
                {
                    if (matchFound == true)
                        _buffer[index] = data;
                    else
                        _buffer.Insert(data, index);
                }
                else
                {
                    _buffer.Insert(data, index);
                }
            }

            return index;
        }

        /// <summary>
        /// The removed DataItem's key and value are left as they are.
        /// </summary>
        internal void Remove(int index)
        {
            _buffer.Remove(index);
        }

        internal void Remove(string key)
        {
            int index = FindIndex(key);
            if (index >= 0)
                _buffer.Remove(index);
        }

        internal void Clear()
        {
            _buffer.Clear();
        }

        internal bool Contains(string key)
        {
            int index = FindIndex(key);
            if (index >= 0)
                return true;

            return false;
        }

        /// <summary>
        /// Binary search for an equal key that returns its index or -1. With duplicate keys, any of
        /// the equal entries may be the one found.
        /// </summary>
        private int FindIndex(string key)
        {
            int index = -1;
            int size = _buffer.Size;
            if (size > 0)
            {
                int first = 0;
                int last = size - 1;
                bool done = false;
                while (done == false)
                {
                    index = (first + last) / 2;
                    DataItem data = (DataItem)_buffer[index];

                    // CompareTo may return any negative or positive number, so the sign is reduced
                    // to -1 or 1 to match the switch cases.
                    int comparision = key.CompareTo(data.Key);
                    if (comparision < 0)
                        comparision = -1;

                    if (comparision > 0)
                        comparision = 1;

                    switch (comparision)
                    {
                        case -1:  // smaller
                            {
                                last = index - 1;
                                break;
                            }

                        case 0:  // equal
                            {
                                done = true;
                                break;
                            }

                        case 1:  // larger
                            {
                                first = index + 1;
                                break;
                            }

                        case 2:  // incompatible
                            {
                                done = true;
                                index = -1;
                                break;
                            }

                    }

                    // The range has emptied without a match.
                    if (last < first)
                    {
                        done = true;
                        index = -1;
                    }
                }
            }

            return index;
        }

        /// <summary>
        /// Returns the index at which key belongs and sets matchFound when the key there is equal;
        /// an empty catalog gives 0. Example with keys "b" and "d" and key "c": the middle is 0 and
        /// "c" is larger, so first becomes 1 and index 1; the middle is then 1 and "c" is smaller,
        /// and since last equals it, last drops to 0 and 1 is returned, between the two keys.
        /// </summary>
        private int SeekIndex(string key, ref bool matchFound)
        {
            int index = -1;
            matchFound = false;
            int size = _buffer.Size;
            if (size > 0)
            {
                int first = 0;
                int last = size - 1;
                bool done = false;
                while (done == false)
                {
                    index = (first + last) / 2;
                    DataItem data = (DataItem)_buffer[index];

                    int comparision = key.CompareTo(data.Key);
                    if (comparision < 0)
                        comparision = -1;

                    if (comparision > 0)
                        comparision = 1;

                    switch (comparision)
                    {
                        case -1:  // smaller
                            {
                                // A middle that sorts above the key stays in range once, then is
                                // stepped past, so the range always shrinks.
                                if (last != index)
                                    last = index;
                                else
                                    last = index - 1;

                                break;
                            }

                        case 0:  // equal
                            {
                                done = true;
                                matchFound = true;
                                break;
                            }

                        case 1:  // larger
                            {
                                if (first != index)
                                    first = index;
                                else
                                    first = index + 1;

                                // Leaves index one past a key that sorts below, which is the
                                // insertion point if the range empties now.
                                index += 1;
                                break;
                            }

                        case 2:  // incompatible
                            {
                                done = true;
                                index = -1;
                                break;
                            }

                    }

                    if (last < first)
                    {
                        done = true;
                        if (index < 0)
                            index = 0;
                    }
                }
            }
            else
                index = 0;

            return index;
        }

        internal class DataItem
        {
            private string _key;
            private char _value;


            /// <summary>
            /// The default item has a null key.
            /// </summary>
            internal DataItem()
                : this(null, (char)0)
            {
            }

            internal DataItem(string key, char value)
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

            internal char Value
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
    }
}
