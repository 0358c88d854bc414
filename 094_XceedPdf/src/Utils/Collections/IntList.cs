using System;
using System.Collections;

namespace Xceed.Pdf.Utils.Collections
{

    ///<summary>
    ///IntList implements a container that uses a little less memory
    ///than an arraylist. It also adds features not found in the regular
    ///ArrayList, such as the capability to remove element in the middle
    ///of the list, a "current element" integer that can be managed like
    ///a pointer and that is pointing to the most recently accessed element
    ///in the list.
    ///</summary>
    internal class IntList
    {
        /// <summary>
        /// The list keeps a count plus head and tail links; the count must match the number of
        /// linked nodes, because lookups by index compare against it.
        /// </summary>
        private int _size;
        private DataItem _head;
        private DataItem _tail;

        /// <summary>
        /// This is a cursor: the last node reached, and its index in _index. It lets nearby index
        /// lookups walk from here instead of from an end. A null _item means the cursor is not set
        /// and _index carries no meaning.
        /// </summary>
        private DataItem _item;
        private int _index;


        ///<summary>
        /// Constructor using all default values (very small capacity)
        ///</summary>
        /// 
        internal IntList()
        {
            _size = 0;
            _head = null;
            _tail = null;

            _item = null;
            _index = 0;
        }

        ///<summary>
        /// DataItem class used in IntList, it is a structure that contains
        /// the Value of the integer of the element and pointers to the next and to
        /// the previous element of the list.
        ///</summary>
        private class DataItem
        {
            private int _value;
            private DataItem _next;
            private DataItem _prev;


            internal DataItem()
                :
                 this(0)
            {
            }
            internal DataItem(int value)
            {
                _value = value;
                _next = null;
                _prev = null;
            }

            internal int Value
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

            internal DataItem Prev
            {
                get
                {
                    return _prev;
                }

                set
                {
                    _prev = value;
                }
            }
        }


        ///<summary>
        /// This namebased private method is used by various other functions
        /// of the class. It takes in parameter the index of the element
        /// as it would be counted if the list was a normal vector and no a doubly
        /// linked list. It then returns the DataItem found at the specified index.
        ///</summary>	
        ///<param name="index">
        /// The index of the item we want to get the DataItem from.
        ///</param>

        private DataItem InternalItem(int index)
        {
            // We set the "best distance from the index" to the maximum
            // possible distance, which mean the size of the list.
            int bestDistance = _size;
            int bestStartIndex = 0;
            DataItem bestStart = null;
            // If the cursor is fewer than 5 steps away, its distance is taken without checking the
            // two ends. Example: with 20 items, the cursor at 10 and a request for 12, the walk
            // goes forward 2 steps from the cursor.
            int directThreshold = 5; // if distance under threshold then no need to look any further
            bool found = false;
            bool forward = true;


            // IntList looks for the closest way to get to the element
            // it has 3 ways to go. Either the current item pointer is the
            // fastest to go to, or the index directly from the first element,
            // or the index from the last element. Here we count which way
            // is the fastest and then we go.

            // We keep track of the distance from the index in the list
            // using int and an Abs.

            if (_item != null)
            {
                int sign = (index - _index);
                bestDistance = Math.Abs(sign);
                bestStartIndex = _index;
                bestStart = _item;


                if (sign < 0)
                {
                    forward = false;
                }
                if (bestDistance < directThreshold)
                {
                    found = true;
                }
            }
            // The head wins only on a strictly shorter distance, so on a tie the cursor is kept.
            if (!found)
            {
                int distance = Math.Abs(index);
                if (bestDistance > distance)
                {
                    bestDistance = distance;
                    bestStartIndex = 0;
                    bestStart = _head;
                    forward = true;

                    if (bestDistance < directThreshold)
                    {
                        found = true;
                    }
                }
            }
            // Example: with 20 items, the cursor at 3 and a request for 18, the cursor is 15 away,
            // the head 18 and the tail 1. The walk goes back one step from the tail.
            if (!found)
            {
                int distance = Math.Abs(index - (_size - 1));
                if (bestDistance > distance)
                {
                    bestDistance = distance;
                    bestStartIndex = _size - 1;
                    bestStart = _tail;
                    forward = false;
                }
            }


            // now that we know where to start and in which way
            // to get to the proper element, we start going that way
            int i = -1;


            if (forward)
            {
                i = bestStartIndex;
                // The bound on _size stops the walk at the list end for an index past it. In that
                // case i stops short of index, and the check below returns null.
                for ( ; i < index && i < _size; i++)
                {
                    if (bestStart != null)
                    {
                        bestStart = bestStart.Next;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            else
            {
                i = bestStartIndex;
                for ( ; i > index && i >= 0; i--)
                {
                    if (bestStart != null)
                    {
                        bestStart = bestStart.Prev;
                    }
                    else
                    {
                        return null;
                    }
                }
            }


            // Only an exact arrival updates the cursor. A failed lookup leaves the previous cursor
            // as it was.
            if (i == index)
            {
                _item = bestStart;
                _index = index;
                return bestStart;
            }
            else
            {
                return null;
            }
        }


        ///<summary>
        /// Size property will give you the number of element
        /// in the list.
        ///</summary>
        internal int Size
        {
            get
            {
                return _size;
            }
        }


        ///<summary>
        /// Indexer allows you to do  someList[indexValue] to read
        /// the Value of an element index in the list.
        ///</summary>
        internal int this[int index]
        {
            get
            {
                DataItem item;

                item = InternalItem(index);
                if (item != null)
                {
                    return item.Value;
                }
                else
                {
                    // A missing index reads as 0, so a stored 0 and an out-of-range read cannot be
                    // told apart here.
                    return 0;
                }
            }
            set
            {
                DataItem item;

                item = InternalItem(index);
                // Writing to an index outside the list does nothing.
                if (item != null)
                {
                    item.Value = value;
                }
            }
        }


        ///<summary>
        /// First function gives you the first element in the list
        /// and at the same time makes it the current element.
        ///</summary>
        internal int First()
        {
            // An empty list returns 0 and leaves the cursor untouched.
            if (_head == null)
            {
                return 0;
            }
            else
            {
                _item = _head;
                _index = 0;

                return _head.Value;
            }
        }

        ///<summary>
        /// Last function gives you the last element in the list
        /// and at the same time makes it the current element.
        ///</summary>
        internal int Last()
        {
            if (_tail == null)
            {
                return 0;
            }
            else
            {
                _item = _tail;
                _index = _size - 1;

                return _tail.Value;
            }
        }


        ///<summary>
        /// Current function gives you the current element in the
        /// list.
        ///</summary>
        internal int Current()
        {
            if (_item != null)
            {
                return _item.Value;
            }
            else
            {
                return 0;
            }
        }

        ///<summary>
        /// Next function gives you the element following the current
        /// element and at the same time makes it the current element.
        ///</summary>
        internal int Next()
        {
            // Moving past the tail sets the cursor to null, and later Next or Previous calls keep
            // returning 0 until First or Last sets it again.
            if (_item != null)
            {
                _item = _item.Next;
                _index++;
            }
            if (_item != null)
            {
                return _item.Value;
            }
            else
            {
                return 0;
            }
        }

        ///<summary>
        /// Previous function gives you the element before the current
        /// element and at the same time makes it the current element.
        ///</summary>
        internal int Previous()
        {
            // Moving before the head clears the cursor in the same way Next does at the tail.
            if (_item != null)
            {
                _item = _item.Prev;
                _index--;
            }
            if (_item != null)
            {
                return _item.Value;
            }
            else
            {
                return 0;
            }
        }


        ///<summary>
        /// Contains function allows you to know if a given value
        /// exist in the list.
        ///</summary>
        internal bool Contains(int value)
        {
            DataItem entry = _head;

            while (entry != null)
            {
                if (value == entry.Value)
                {
                    return true;
                }

                entry = entry.Next;
            }

            return false;
        }

        ///<summary>
        /// IndexOf function will look for the integer value in the list
        /// and return its index when found. If it does not existing
        /// it will return -1.
        ///</summary>
        internal int IndexOf(int value)
        {
            int entryIndex = 0;
            DataItem entry = _head;

            while (entry != null)
            {
                if (value == entry.Value)
                {
                    return entryIndex;
                }

                entry = entry.Next;
                entryIndex++;
            }

            return -1;
        }


        ///<summary>
        /// Add function adds a new element at the end of the list.
        ///</summary>
        ///<param name="value">
        /// This is the value that will be added to the list.
        ///</param>
        internal int Add(int value)
        {
            DataItem entry = new DataItem(value);

            if (_size == 0)
            {
                _head = entry;
                _tail = entry;
            }
            else
            {
                _tail.Next = entry;
                entry.Prev = _tail;
                _tail = entry;
            }

            _size++;


            // The returned index is the new size minus one, which is the position of the new tail.
            return _size - 1;
        }
    
        ///<summary>
        /// Insert function adds a new element at a given position in
        /// the list.
        ///</summary>
        ///<param name="value">
        /// This is the value that will be added to the list.
        ///</param>
        ///<param name="index">
        /// The index where the element will be added. All other element at the
        /// index or above will be shifted toward the top of the list.
        ///</param>
        internal void Insert(int value, int index)
        {
            // An index outside the list, including one equal to Size, falls through to Add, so the
            // value goes to the end.
            DataItem current = InternalItem(index);

            if (current != null)
            {
                DataItem entryPrev = current.Prev;
                DataItem entry = new DataItem(value);

                entry.Prev = entryPrev;
                entry.Next = current;

                if (entryPrev != null)
                {
                    entryPrev.Next = entry;
                }

                // The old node at this position is now the second half of the pair, so every later
                // index shifts up by one.
                current.Prev = entry;

                if (index == 0)
                {
                    _head = entry;
                }

                _size++;

                // Indexes after the insertion point have shifted, so the cursor's stored index
                // would be stale. It is cleared.
                _item = null;
                _index = 0;
            }
            else
            {
                Add(value);
            }
        }


        ///<summary>
        /// Remove function deletes an element from a specified index
        /// in the element. Remove will warrantee the integrity of the list.
        ///</summary>
        ///<param name="index">
        /// Index from where an element will be removed from the list.
        ///</param>
        internal void Remove(int index)
        {
            // An index outside the list is ignored.
            DataItem current = InternalItem(index);

            if (current != null)
            {
                DataItem entryPrev = current.Prev;
                DataItem entryNext = current.Next;

                if (entryPrev != null)
                {
                    entryPrev.Next = entryNext;
                }
                if (entryNext != null)
                {
                    entryNext.Prev = entryPrev;
                }

                if (index == 0)
                {
                    _head = entryNext;
                }
                // Both checks can be true for a one-item list. The _size == 0 reset below covers
                // that case as well.
                if (index == _size - 1)
                {
                    _tail = entryPrev;
                }

                _size--;

                // Removal shifts later indexes down, so the cursor is reset rather than adjusted.
                _item = null;
                _index = 0;

                if (_size == 0)
                {
                    _head = null;
                    _tail = null;
                }
            }
        }

        ///<summary>
        /// RemoveFirst function removes the first element in the list and
        /// warrantee the list integrity at the same time.
        ///</summary>
        internal void RemoveFist()
        {
            // On an empty list this is a no-op, because Remove ignores index 0 when nothing is
            // there.
            Remove(0);
        }

        ///<summary>
        /// RemoveLast function removes the last element in the list and
        /// warrantee the list integrity at the same time.
        ///</summary>
        internal void RemoveLast()
        {
            Remove(_size - 1);
        }


        ///<summary>
        /// Clear function frees the list from its elements.
        ///</summary>
        internal void Clear()
        {
            // The nodes are dropped by clearing the links. Count and cursor are reset together so
            // the two stay consistent.
            _head = null;
            _tail = null;
            _size = 0;

            _item = null;
            _index = 0;
        }
    }
}
