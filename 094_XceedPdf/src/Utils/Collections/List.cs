using System;

namespace Xceed.Pdf.Utils.Collections
{
    ///<summary>
    /// The List class implements a generic C#-like List that accepts
    /// object. A list is a collection (non sorted) of elements that can
    /// only be sequentially read. It offers all standard functions found
    /// in other similar type of structure and adds functions found in
    /// other object (such a direct indexer, contains, ...).
    ///</summary>
    ///<remarks>
    /// Please be aware that this class is implemented as a Doubly-Linked
    /// List (DataItem, DataItem, ..., DataItem) pairs. This
    /// gives us a very small memory foot print and a good speed. However,
    /// DirectAccess can be very slow if the element is far away from both
    /// direction (first or last element in the list).
    ///</remarks>

    internal class List
    {
        ///<summary>
        /// The DataItem class used in List, it is a structure that
        /// contains the Item object of the item and links to the next and
        /// to the previous DataItem in the list.
        ///</summary>
        private class DataItem
        {
            private object _value;
            private DataItem _next;
            private DataItem _prev;


            internal DataItem()
                :
                this(null)
            {
            }

            internal DataItem(object value)
            {
                _value = value;
                _next = null;
                _prev = null;
            }
        

            internal object Value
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


        /// <summary>
        /// Object version of the linked list. It has the same count, head, tail and cursor rules as
        /// IntList.
        /// </summary>
        int _size;
        DataItem _head;
        DataItem _tail;

        DataItem _item;
        int _index;


        ///<summary>
        /// Default constructor initialize an empty list.
        ///</summary>
        internal List()
        {
            _size = 0;
            _head = null;
            _tail = null;

            _item = null;
            _index = 0;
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
            int directThreshold = 5; // if distance under threshold then no need to look any further
            bool found = false;
            bool forward = true;


            // List looks for the closest way to get to the element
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
            if (!found)
            {
                int distance = Math.Abs(index);
                // The head replaces the cursor only when strictly closer, so ties keep the cursor.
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
            if (!found)
            {
                // Example: with 20 items and no cursor, a request for 17 starts 3 steps from the
                // tail instead of 17 from the head.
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
                // The walk stops at the list end, and a request past the end then fails the i ==
                // index check.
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


            if (i == index)
            {
                // Only an exact hit moves the cursor.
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
        /// This namebased private method is used by various other functions
        /// of the class. It takes in parameter the value of the element.
        /// It then returns the DataItem found with for the specified value.
        /// If more than one DataItem exists with the same value, it returns
        /// the first occurence.
        ///</summary>	
        ///<param name="value">
        /// The value of the item we want to get the DataItem from.
        ///</param>
        private DataItem InternalItem(object value)
        {
            DataItem entry = _head;

            while (entry != null)
            {
                if (value.Equals(entry.Value))
                {
                    return entry;
                }

                entry = entry.Next;
            }

            return null;
        }


        ///<summary>
        /// Size property gives you direct access to the number of elements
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
        /// Indexer operator lets you call list[indexValue] to read or set
        /// the index element of the list. Reading an element in the list is about
        /// as fast as reading an element in an array implementation will be.
        ///</summary>
        internal object this[int index]
        {
            get
            {
                DataItem item = InternalItem(index);

                if (item != null)
                {
                    return item.Value;
                }
                else
                {
                    // A missing index reads as null, the same as a stored null.
                    return null;
                }
            }
            set
            {
                DataItem item = InternalItem(index);

                // Writing to an out-of-range index does nothing.
                if (item != null)
                {
                    item.Value = value;
                }
            }
        }


        ///<summary>
        /// First function retrieves the first element in the list.
        /// It also make that element the current element in the list.
        ///</summary>
        internal object First()
        {
            if (_head == null)
            {
                return null;
            }
            else
            {
                _item = _head;
                _index = 0;

                return _head.Value;
            }
        }

        ///<summary>
        /// Last function retrieves the last element in the list.
        /// It also make that element the current element in the list.
        ///</summary>
        internal object Last()
        {
            if (_tail == null)
            {
                return null;
            }
            else
            {
                _item = _tail;
                _index = _size - 1;

                return _tail.Value;
            }
        }


        ///<summary>
        /// Current function retrieves the Current element of the list.
        /// The current element is the last element that has been retrieved
        /// with either the First, Last, Current, Next or Previous methods.
        ///</summary>
        internal object Current()
        {
            if (_item != null)
            {
                return _item.Value;
            }
            else
            {
                return null;
            }
        }

        ///<summary>
        /// Next function retrieves the next element after the current element.
        ///</summary>
        internal object Next()
        {
            if (_item != null)
            {
                // Stepping past either end clears the cursor, and later steps return null until
                // First or Last is called.
                _item = _item.Next;
                _index++;
            }
            if (_item != null)
            {
                return _item.Value;
            }
            else
            {
                return null;
            }
        }

        ///<summary>
        /// Previous function retrieves the element right before the current element.
        ///</summary>
        internal object Previous()
        {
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
                return null;
            }
        }


        ///<summary>
        /// Contains function allows you to know if a given value exist in the list.
        ///</summary>
        internal bool Contains(object value)
        {
            DataItem entry = _head;

            while (entry != null)
            {
                // As with the value lookup, Equals is called on the argument, so a null argument
                // throws.
                if (value.Equals(entry.Value))
                {
                    return true;
                }

                entry = entry.Next;
            }

            return false;
        }

        ///<summary>
        /// IndexOf function allows you to know at which index a given object is
        /// located in a list. IndexOf will return -1 if the object is not found in
        /// the list.
        ///</summary>
        ///<param name="value">
        /// The object to search for.
        ///</param>
        internal int IndexOf(object value)
        {
            int entryIndex = 0;
            DataItem entry = _head;

            while (entry != null)
            {
                if (value.Equals(entry.Value))
                {
                    return entryIndex;
                }

                entry = entry.Next;
                entryIndex++;
            }

            return -1;
        }


        ///<summary>
        /// Add function allows you to add an element to the end of the list.
        ///</summary>
        ///<param name="value">
        /// The object to add to the list.
        ///</param>
        internal int Add(object value)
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


            // Returns the index of the new tail.
            return _size - 1;
        }
    
        ///<summary>
        /// Insert function allows you to insert an element into the list
        /// at a given position. An insert at the position 5 will move
        /// the element at position 5 and above to position 6 (and add one
        /// to their index value).
        ///</summary>
        ///<param name="value">
        /// The object to add to the list.
        ///</param>
        ///<param name="index">
        /// The index at which the object has to be inserted into the list.
        ///</param>
        internal void Insert(object value, int index)
        {
            // An index outside the list, including Size, appends instead.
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

                current.Prev = entry;

                if (index == 0)
                {
                    _head = entry;
                }

                _size++;
                // Later indexes have shifted by one, so the cursor is dropped instead of being
                // left stale.
                _item = null;
                _index = 0;
            }
            else
            {
                Add(value);
            }
        }


        ///<summary>
        /// Remove function allows you to remove an object from a list.
        /// The first occurence of the object will be remove (starting from
        /// the beginning of the list).
        ///</summary>
        ///<param name="value">
        /// The object to remove from the list.
        ///</param>
        internal void Remove(object value)
        {
            // Removes only the first match. It costs two scans: one to find the index and one to
            // reach the node.
            int index = IndexOf(value);

            if (index != -1)
            {
                Remove(index);
            }
        }


        ///<summary>
        /// Remove function allows you to remove an object from a list.
        /// The object at the index provided in parameter will be removed.
        ///</summary>
        ///<param name="index">
        /// The index of the object to remove from the list.
        ///</param>
        internal void Remove(int index)
        {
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
                // For a one-item list both head and tail change here, and the empty reset below
                // nulls them anyway.
                if (index == _size - 1)
                {
                    _tail = entryPrev;
                }

                // The payload is released so the detached node no longer refers to it.
                current.Value = null;

                _size--;
                // Later indexes have shifted down, so the cursor is reset.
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
        /// RemoveFist function allows you to remove the first element
        /// in the list.
        ///</summary>
        internal void RemoveFist()
        {
            Remove(0);
        }

        ///<summary>
        /// RemoveLast function allows you to remove the last element
        /// in the list.
        ///</summary>
        internal void RemoveLast()
        {
            Remove(_size - 1);
        }


        ///<summary>
        /// Clear function clears the content of the list.
        ///</summary>
        internal void Clear()
        {
            // Each payload is nulled before the links are dropped, so stale nodes held elsewhere
            // do not keep their objects.
            for (DataItem entry = _head; entry != null; entry = entry.Next)
            {
                entry.Value = null;
            }

            _head = null;
            _tail = null;
            _size = 0;

            _item = null;
            _index = 0;
        }
    }
}
