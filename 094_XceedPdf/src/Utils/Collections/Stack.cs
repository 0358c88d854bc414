/*
 * Keeps objects in a growable array used as a last-in, first-out stack. Push writes at _size,
 * growing the buffer first when it is full, and Pop and Peek read the slot just below _size.
 * Buffer and the indexer expose the raw array, so writes through them do not change the size
 * count.
 */
using System;
using System.Collections;

namespace Xceed.Pdf.Utils.Collections
{
    ///<summary>
    /// Stack implements a stack structure that uses an array to store elements.
    ///</summary>
    public class Stack
    {
        object[] _buffer;
        int _size;
        int _capacity;
        /// <summary>
        /// Zero means the buffer doubles on each growth; any other value is added to the capacity
        /// instead.
        /// </summary>
        int _growCapacity;
 

        ///<summary>
        /// Constructor using all defaults values. Default capacity is very small.
        ///</summary>
        internal Stack()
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
        internal Stack(int capacity)
        {
            _capacity = capacity;
            _growCapacity = 0;
            _buffer = new object[capacity];
            _size = 0;
        }
    
        
        internal object[] Buffer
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
    

        internal object this[int index]
        {
            get
            {
                return _buffer[index];
            }
            set
            {
                _buffer[index] = value;
            }
        }


        /// <summary>
        /// With GrowCapacity at zero a capacity of 10 becomes 20, and a capacity of 0 becomes 1
        /// because of the Math.Max; only the first _size slots are copied into the new array.
        /// </summary>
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

            object[] newBuffer = new object[_capacity];

            for (int i = 0; i < _size; i++)
            {
                newBuffer[i] = _buffer[i];
            }

            _buffer = newBuffer;
        }


        internal int Push(object value)
        {
            // Growing before the write keeps _buffer[_size] in bounds; the returned index is the
            // slot just filled.
            if (_size >= _capacity)
            {
                Grow();
            }

            _buffer[_size] = value;
            _size++;

            return _size - 1;
        }


        internal object Pop()
        {
            if (_size > 0)
            {
                _size--;
                return _buffer[_size];
            }
            
            // An empty stack yields null here, as Peek does, so a null result alone cannot tell an
            // empty stack from a pushed null.
            return null;
        }


        internal object Peek()
        {
            if (_size > 0)
            {
                return _buffer[_size - 1];
            }

            return null;
        }


        internal void Clear()
        {
            // Setting each used slot to null drops the buffer's references to those objects, while
            // the array keeps its capacity for reuse.
            for (int i = 0; i < _size; i++)
            {
                _buffer[i] = null;
            }

            _size = 0;
        }
    }
}
