using System;

namespace Xceed.Pdf.Utils.Collections
{
    ///<summary>
    /// IntStack implements a stack structure that uses an array to store elements.
    ///</summary>

    internal class IntStack
    {
        /// <summary>
        /// Array-backed stack. Entries 0.._size-1 are live and the top is at _size-1. Slots at or
        /// above _size hold stale values.
        /// </summary>
        int[] _buffer;
        int _size;
        int _capacity;
        int _growCapacity;
 

        ///<summary>
        /// Constructor using all defaults values. Default capacity is very small.
        ///</summary>
        internal IntStack()
            :
            this(10)
        {
        }

        ///<summary>
        /// Constructor with a custom capacity.
        ///</summary>
        ///<param name="capacity">
        /// Capacity of the stack (capacity can grow as needed, it is not an upper limit).
        ///</param>
        internal IntStack(int capacity)
        {
            _capacity = capacity;
            _growCapacity = 0;
            _buffer = new int[capacity];
            _size = 0;
        }
    

        ///<summary>
        /// Buffer read-only property will give you access to the buffer used to store
        /// the data. Be careful, manipulating the content of the buffer can easily
        /// mess up the stack state! It does not guarantee integrity of the stack.
        ///</summary>
        internal int[] Buffer
        {
            get
            {
                // This returns the live array. It is replaced on every Grow, so a reference held
                // across a Push may point to an old copy.
                return _buffer;
            }
        }

        ///<summary>
        /// Size read-only property will give you access to the number of
        /// elements in the stack. You must treat e this number as the number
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
        /// capacity for the stack. The stack is not limited in term of capacity.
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
                // 0 means double on growth; any other value is added. Example: 10 becomes 20 with
                // 0, or 15 with 5.
                _growCapacity = value;
            }
        }
    

        ///<summary>
        /// Indexer lets you read and write values directly into the internal
        /// buffer. Be carefull with direct manipulations, they can mess up
        /// the stack state.
        ///</summary>
        internal int this[int index]
        {
            get
            {
                // This reads the raw buffer without checking against Size, so it can return stale
                // slots.
                return _buffer[index];
            }
            set
            {
                _buffer[index] = value;
            }
        }


        ///<summary>
        /// Grow private member function grow the internal buffer capacity as needed.
        /// It is called only by the Push function.
        ///</summary>
        private void Grow()
        {
            if (_growCapacity == 0)
            {
                _capacity += Math.Max(_capacity, 1);
            }
            else
            {
                _capacity += _growCapacity;
            }

            int[] newBuffer = new int[_capacity];

            // Only the live entries are copied; stale slots above _size are not carried over.
            for (int i = 0; i < _size; i++)
            {
                newBuffer[i] = _buffer[i];
            }

            _buffer = newBuffer;
        }


        ///<summary>
        /// Push member function adds an element on top of the stack.
        ///</summary>
        ///<param name="value">
        /// This is the value that will be added to the stack.
        ///</param>
        ///<returns>
        /// Return the index at which the element has been added into the stack.
        ///</returns>
        internal int Push(int value)
        {
            // Growth happens only when the buffer is full, and it adds room for at least one more
            // push.
            if (_size >= _capacity)
            {
                Grow();
            }

            _buffer[_size] = value;
            _size++;

            return _size - 1;
        }


        ///<summary>
        /// Pop member function retrieves the element that is on top of the stack.
        ///</summary>
        ///<returns>
        /// The element at the top of the stack.
        ///</returns>
        internal int Pop()
        {
            if (_size > 0)
            {
                _size--;
                return _buffer[_size];
            }
            
            // Popping an empty stack returns 0 instead of throwing, so callers cannot tell that
            // apart from a stored 0.
            return 0;
        }


        ///<summary>
        /// Peek member function retrieves the element that is on top of the stack
        /// without removing that element from the stack.
        ///</summary>
        ///<returns>
        /// The element at the top of the stack.
        ///</returns>
        internal int Peek()
        {
            if (_size > 0)
            {
                return _buffer[_size - 1];
            }

            return 0;
        }


        ///<summary>
        /// Clear member function allows you to clear the content of the stack.
        ///</summary>
        internal void Clear()
        {
            // Old values stay in the buffer; only the count is reset.
            _size = 0;
        }
    }
}
