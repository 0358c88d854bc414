/*
 * Keeps bytes in a doubly linked list with a head and a tail, plus a cursor (_item and _index)
 * that records the last node reached. Positional access goes through InternalItem, which walks
 * from the cursor, the head or the tail, whichever is nearest, and leaves the cursor on the node
 * it finds, so runs of nearby indices stay cheap. First, Last, Next and Previous move the same
 * cursor explicitly, and Current reads it. Insert, Remove and Clear reset the cursor, because
 * shifted positions would leave _index stale. Reads that find no node return 0, and writes to such
 * a position are dropped.
 */
using System;

namespace Xceed.Pdf.Utils.Collections
{
    internal class ByteList
    {
        private int _size;
        private ByteList.DataItem _head;
        private ByteList.DataItem _tail;
        /// <summary>
        /// Cursor node. It is null when no position is remembered or after the cursor has walked
        /// off either end.
        /// </summary>
        private ByteList.DataItem _item;
        /// <summary>
        /// Position of _item. It is only meaningful while _item is not null.
        /// </summary>
        private int _index;


        internal ByteList()
        {
            _size = 0;
            _head = null;
            _tail = null;
            _item = null;
            _index = 0;
        }

        /// <summary>
        /// Returns the node at index, or null when the walk cannot reach it.
        /// </summary>
        private ByteList.DataItem InternalItem(int index)
        {
            int deltaH = 0;
            int delta = _size;
            int deltaIndex = 0;
            DataItem dataItem = null;
            int jumpSize = 5;
            bool found = false;
            bool forward = true;
            // The cursor is tried first and used outright when it lies within jumpSize (5) steps.
            // Example: with the cursor at 50, index 52 walks two steps forward.
            if (_item != null)
            {
                int signedDelta = index - _index;
                deltaH = Math.Abs(signedDelta);
                delta = deltaH;
                deltaIndex = _index;
                dataItem = _item;
                if (signedDelta < 0)
                    forward = false;

                // test if the distance is small
                if (delta < jumpSize)
                    found = true;
            }

            // The head replaces the candidate only when it is strictly nearer. With no cursor,
            // delta starts at _size, so any index below _size picks the head at this step.
            if (found == false)
            {
                // find head distance
                deltaH = Math.Abs(index);
                if (delta > deltaH)
                {
                    delta = deltaH;
                    deltaIndex = 0;
                    dataItem = _head;
                    forward = true;

                    // test if the distance is small
                    if (delta < jumpSize)
                        found = true;
                }
            }

            // The tail likewise replaces the candidate only when strictly nearer. Example: size
            // 100, cursor at 50, index 90: the cursor is 40 away, the head 90 and the tail 9, so
            // the walk goes back 9 steps from the tail.
            if (found == false)
            {
                // find tail distance
                deltaH = Math.Abs(index - (_size - 1));
                if (delta > deltaH)
                {
                    delta = deltaH;
                    deltaIndex = _size - 1;
                    dataItem = _tail;
                    forward = false;
                }
            }

            int i = -1;
            if (forward == true)
            {
                // move forward
                for (i = deltaIndex; (i < index) && (i < _size); i++)
                {
                    if (dataItem != null)
                        dataItem = dataItem.Next;
                    else
                        return null;
                }
            }
            else
            {
                // move backward
                for (i = deltaIndex; (i > index) && (i >= 0); i--)
                {
                    if (dataItem != null)
                        dataItem = dataItem.Prev;
                    else
                        return null;
                }
            }

            // i equals index only when the walk reached the target. Otherwise a bound stopped it,
            // and null is returned with the cursor unchanged.
            if (i == index)
            {
                _item = dataItem;
                _index = index;
                return dataItem;
            }

            return null;
        }

        internal int Size
        {
            get
            {
                return _size;
            }
        }

        /// <summary>
        /// An unreachable index reads as 0 and ignores writes, so an out-of-range access is not
        /// reported.
        /// </summary>
        internal byte this[int index]
        {
            get
            {
                DataItem dataItem = InternalItem(index);
                if (dataItem != null)
                    return dataItem.Value;

                return (byte)0;
            }

            set
            {
                DataItem dataItem = InternalItem(index);
                if (dataItem != null)
                    dataItem.Value = value;
            }
        }

        internal byte First()
        {
            if (_head == null)
                return (byte)0;

            _item = _head;
            _index = 0;
            return _head.Value;
        }

        internal byte Last()
        {
            if (_tail == null)
                return (byte)0;

            _item = _tail;
            _index = _size - 1;
            return _tail.Value;
        }

        internal byte Current()
        {
            if (_item != null)
                return _item.Value;

            return (byte)0;
        }

        /// <summary>
        /// Past the last node the cursor becomes null, and later calls return 0 without moving.
        /// _index is still advanced on that one step. Previous behaves the same at the front, and
        /// First or Last restarts the walk.
        /// </summary>
        internal byte Next()
        {
            if (_item != null)
            {
                _item = _item.Next;
                _index++;
            }

            if (_item != null)
                return _item.Value;

            return (byte)0;
        }

        internal byte Previous()
        {
            if (_item != null)
            {
                _item = _item.Prev;
                _index--;
            }

            if (_item != null)
                return _item.Value;

            return (byte)0;
        }

        /// <summary>
        /// Linear scan from the head. Neither Contains nor IndexOf touches the cursor.
        /// </summary>
        internal bool Contains(byte value)
        {
            DataItem dataItem = _head;
            while (dataItem != null)
            {
                if (value == dataItem.Value)
                    return true;

                dataItem = dataItem.Next;
            }

            return false;
        }

        /// <summary>
        /// Returns the position of the first match, or -1 when there is none.
        /// </summary>
        internal int IndexOf(byte value)
        {
            int index = 0;
            DataItem dataItem = _head;
            while (dataItem != null)
            {
                if (value == dataItem.Value)
                    return index;

                dataItem = dataItem.Next;
                index++;
            }

            return -1;
        }

        /// <summary>
        /// Appending shifts no positions, so unlike Insert this leaves the cursor as it was.
        /// Returns the new last index.
        /// </summary>
        internal int Add(byte value)
        {
            DataItem newItem = new DataItem(value);
            if (_size == 0)
            {
                _head = newItem;
                _tail = newItem;
            }
            else
            {
                _tail.Next = newItem;
                newItem.Prev = _tail;
                _tail = newItem;
            }

            _size++;
            return _size - 1;
        }

        /// <summary>
        /// The new node goes before the node now at index. When no node is found there, as for
        /// index equal to Size or an empty list, the value is appended instead.
        /// </summary>
        internal void Insert(byte value, int index)
        {
            DataItem dataItem = InternalItem(index);
            if (dataItem != null)
            {
                DataItem prevItem = dataItem.Prev;
                DataItem newItem = new DataItem(value);

                newItem.Prev = prevItem;
                newItem.Next = dataItem;

                if (prevItem != null)
                    prevItem.Next = newItem;
                dataItem.Prev = newItem;

                // Only index 0 can change the head. The tail never changes here because the new
                // node always has a successor.
                if (index == 0)
                    _head = newItem;
                _size++;

                _item = null;
                _index = 0;
                return;
            }

            Add(value);
        }

        /// <summary>
        /// Indexes that find no node are ignored. On an empty list RemoveLast passes -1, which
        /// likewise removes nothing.
        /// </summary>
        internal void Remove(int index)
        {
            DataItem dataItem = InternalItem(index);
            if (dataItem != null)
            {
                DataItem prevItem = dataItem.Prev;
                DataItem nextItem = dataItem.Next;

                if (prevItem != null)
                    prevItem.Next = nextItem;
                if (nextItem != null)
                    nextItem.Prev = prevItem;

                if (index == 0)
                    _head = nextItem;
                if (index == _size - 1)
                    _tail = prevItem;

                _size--;
                _item = null;
                _index = 0;

                if (_size == 0)
                {
                    _head = null;
                    _tail = null;
                }
            }
        }

        internal void RemoveFist()
        {
            Remove(0);
        }

        internal void RemoveLast()
        {
            Remove(_size - 1);
        }

        internal void Clear()
        {
            _head = null;
            _tail = null;
            _size = 0;
            _item = null;
            _index = 0;
        }


        private class DataItem
        {
            private byte _value;
            private DataItem _next;
            private DataItem _prev;


            internal DataItem()
                : this((byte)0)
            {
            }

            internal DataItem(byte value)
            {
                _value = value;
                _next = null;
                _prev = null;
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

        }		// DataItem 
    }
}
