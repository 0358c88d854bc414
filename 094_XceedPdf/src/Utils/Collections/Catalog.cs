/*
 * Stores key/value pairs as KeyValue objects in an Array and finds keys by binary search through
 * an IComparator. Its Compare must return -1, 0 or 1 for ordering, or 2 for keys that cannot be
 * compared. Insert places each pair at its sorted position, while Add appends without regard to
 * order, so the key lookups (Value, Contains, Remove by key) only answer correctly while entries
 * stay sorted. Comparator must be set before any key lookup, or any Insert into a non-empty
 * catalog. Remove and Clear null out each pair's Key and Value before dropping it.
 */
using System;

namespace Xceed.Pdf.Utils.Collections
{
    internal class Catalog
    {
        private Array _buffer;
        private IComparator _comparator;
        /// <summary>
        /// When true, Insert overwrites an entry with an equal key instead of adding a duplicate
        /// beside it.
        /// </summary>
        private bool _keepUnique;


        internal Catalog()
            : this(10)
        {
        }

        internal Catalog(int capacity)
        {
            _buffer = new Array(capacity);
            _comparator = null;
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

        internal IComparator Comparator
        {
            get
            {
                return _comparator;
            }
            set
            {
                _comparator = value;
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

        internal KeyValue this[int index]
        {
            get
            {
                return (KeyValue)_buffer[index];
            }
            set
            {
                _buffer[index] = value;
            }
        }

        internal object Key(int index)
        {
            KeyValue data = (KeyValue)_buffer[index];
            return data.Key;
        }

        internal object Value(int index)
        {
            KeyValue data = (KeyValue)_buffer[index];
            return data.Value;
        }

        /// <summary>
        /// Returns null for a missing key, the same result as for a stored null value.
        /// </summary>
        internal object Value(object key)
        {
            int index = FindIndex(key);
            if (index >= 0)
            {
                KeyValue data = (KeyValue)_buffer[index];
                return data.Value;
            }

            return null;
        }

        internal int Add(object key, object value)
        {
            KeyValue data = new KeyValue(key, value);
            _buffer.Add(data);
            // Returns the position appended at; nothing checks that the key sorts after the
            // existing ones.
            return _buffer.Size - 1;
        }

        /// <summary>
        /// Returns the position the pair now occupies, or -1 when the comparator reports the key
        /// incompatible, in which case nothing is stored. With KeepUnique off, a duplicate goes at
        /// the position of the equal key the search found, ahead of that entry.
        /// </summary>
        internal int Insert(object key, object value)
        {
            KeyValue data = new KeyValue(key, value);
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

        internal void Remove(int index)
        {
            KeyValue data = (KeyValue)_buffer[index];
            // A caller still holding this KeyValue will see both of its fields null afterwards.
            data.Key = null;
            data.Value = null;
            _buffer.Remove(index);
        }

        internal void Remove(object key)
        {
            int index = FindIndex(key);
            if (index >= 0)
            {
                KeyValue data = (KeyValue)_buffer[index];
                data.Key = null;
                data.Value = null;
                _buffer.Remove(index);
            }
        }

        internal void Clear()
        {
            for (int index = 0, s = _buffer.Size; index < s; index++)
            {
                KeyValue data = (KeyValue)_buffer[index];
                data.Key = null;
                data.Value = null;
            }

            _buffer.Clear();
        }

        internal bool Contains(object key)
        {
            int index = FindIndex(key);
            if (index >= 0)
                return true;

            return false;
        }


        /// <summary>
        /// Binary search that returns the index of an equal key, or -1. With duplicate keys it
        /// returns whichever equal entry the halving meets first, and an incompatible result stops
        /// the search at -1 at once.
        /// </summary>
        private int FindIndex(object key)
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
                    KeyValue data = (KeyValue)_buffer[index];

                    switch (_comparator.Compare(key, data.Key))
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
        /// Returns the index where key belongs and sets matchFound when an equal key sits there; an
        /// empty catalog gives 0. Example with keys 10, 20, 30 and key 25: the middle (20) is below
        /// 25, so first becomes 1 and index 2; the middle is 1 again, so first becomes 2; the
        /// middle (30) is then above 25 and equals last, so last drops to 1, the range empties and
        /// 2 is returned.
        /// </summary>
        private int SeekIndex(object key, ref bool matchFound)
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
                    KeyValue data = (KeyValue)_buffer[index];

                    switch (_comparator.Compare(key, data.Key))
                    {
                        case -1:  // smaller
                            {
                                // The middle stays in range the first time, because the key may
                                // belong exactly there. Once last already equals the middle it is
                                // stepped past, so the range always shrinks and the loop ends.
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

                                // Points index just past the smaller entry, so if the range
                                // empties now, the key goes after it. Example: key 35 against 10,
                                // 20, 30 ends with index 3, which appends.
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

    }
}
