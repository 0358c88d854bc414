/*
 * Keeps floats in a growable array, used as a list that can append, insert and remove single
 * values or ranges, and sort in place. All growth goes through Grow, which copies the first Size
 * values into a larger array. Inserts open a gap with ShiftRight before writing into it, and
 * removals close it with ShiftLeft. Buffer exposes the array itself, so only its first Size
 * entries are content.
 */
using System;

namespace Xceed.Pdf.Utils.Collections
{
  internal class FloatArray
  {
    #region Private fields ////////////////////////////////////////////////
    private float[] _buffer;
    private int _size;
    private int _capacity;
    private int _growCapacity;
    #endregion

    #region Constructors //////////////////////////////////////////////////
    internal FloatArray()
      : this(10)
    {
    }

    internal FloatArray(int capacity)
    {
      _capacity = capacity;
      _growCapacity = 0;
      _buffer = new float[capacity];
      _size = 0;
    }
    #endregion

    #region Internal properties ///////////////////////////////////////////
    internal float[] Buffer
    {
      get { return _buffer; }
    }

    internal int Size
    {
      get { return _size; }
    }

    internal int GrowCapacity
    {
      get { return _growCapacity; }
      set { _growCapacity = value; }
    }

    internal float this[int index]
    {
      get { return _buffer[index]; }
      set { _buffer[index] = value; }
    }
    #endregion

    #region Private methods ///////////////////////////////////////////
    /// <summary>
    /// Doubles the capacity when GrowCapacity is 0, and otherwise adds GrowCapacity. Math.Max lets
    /// a capacity of 0 grow to 1.
    /// </summary>
    private void Grow()
    {
      if (_growCapacity == 0)
        _capacity += Math.Max(_capacity, 1) ;
      else
        _capacity += _growCapacity;

      float[] newBuffer = new float[_capacity];
      for (int index = 0; index < _size; index++)
      {
        newBuffer[index] = _buffer[index];
      }
      _buffer = newBuffer;
    }

    private void ShiftRight(int index, int shift)
    {
      int bufferIndex = 0;
      while ((_size - bufferIndex) > index)
      {
        bufferIndex++;
        _buffer[(_size + shift) - bufferIndex] = _buffer[_size - bufferIndex];
        // Vacated slots are zeroed; the caller writes into them right after.
        _buffer[_size - bufferIndex] = 0;
      }
      _size += shift;
    }

    private void ShiftLeft(int index, int shift)
    {
      int newIndex = index - shift;
      int oldIndex = index;
      
      int bufferIndex = newIndex;
      int count = 0;
      for (; bufferIndex < _size; bufferIndex++)
      {
        if ((newIndex >= 0) && (newIndex < _size) && (oldIndex >= 0) && (oldIndex < _size))
        {
          _buffer[newIndex] = _buffer[oldIndex];
          count++;
        }
        newIndex++;
        oldIndex++;
      }
      // Size becomes the number of slots kept below the removed range plus the number of values
      // moved down. Example: with Size 5, Remove(1,2) calls ShiftLeft(3,2); slots 3 and 4 move to
      // 1 and 2, so Size is 1+2 = 3.
      _size = (index - shift) + count;
      if (_size < 0)
        _size = 0;
    }    
    #endregion

    #region Internal methods //////////////////////////////////////////////
    internal int Add(float value)
    {
      // grow if need be
      if (_size >= _capacity)
        Grow();

      _buffer[_size] = value;
      _size++;
      return _size -1;
    }

    internal void Add(float[] buffer)
    {
      Add(buffer, 0, buffer.Length);
    }
    
    internal void Add(float[] buffer, int size)
    {
      Add(buffer, 0, size);
    }
    
    /// <summary>
    /// Copies from buffer[offset] up to buffer[offset+size-1], stopping early at the end of buffer.
    /// Example: with a 4-value buffer, offset 1 and size 10, values 1 to 3 are copied.
    /// </summary>
    internal void Add(float[] buffer, int offset, int size)
    {
      int index = offset;
      int bufferLen = buffer.Length;
      if (bufferLen > (offset + size))
      {
        bufferLen = offset + size;
      }

      // grow if need be
      while((_size +(bufferLen - index)) > _capacity)
        Grow();

      // The loop above grew the array until Size plus the copied count fits. Example: with Size 8
      // and 5 values to add on capacity 10, the capacity grows to 20.
      for (; index < bufferLen; index++)
      {
        _buffer[_size] = buffer[index];
        _size++;
      }
    }

    internal void Insert(float value, int index)
    {
      if (index >= _size)
        Add(value);
      else
      {
        // grow if need be
        if (_size >= _capacity)
          Grow();

        ShiftRight(index, 1);

        _buffer[index] = value;
      }
    }

    internal void Insert(float[] buffer, int index)
    {
      Insert(buffer, 0, buffer.Length, index);
    }

    internal void Insert(float[] buffer, int size, int index)
    {
      Insert(buffer, 0, size, index);
    }

    /// <summary>
    /// Offset and size choose the source range, and index is the target position. An index at or
    /// past Size appends instead.
    /// </summary>
    internal void Insert(float[] buffer, int offset, int size, int index)
    {
      if (index >= _size)
        Add(buffer, offset, size);
      else
      {
        int i = offset;
        int bufferLen = buffer.Length;
        if (bufferLen > (offset + size))
        {
          bufferLen = offset + size;
        }
        
        // grow if need be
        while((_size +(bufferLen - i)) > _capacity)
          Grow();

        // Opens a gap as wide as the clipped source count, then copies the values into it.
        ShiftRight(index, bufferLen - i);

        for (; i < bufferLen; i++)
        {
          _buffer[index] = buffer[i];
          index++;
        }
      }
    }

    internal void Remove(int index)
    {
      ShiftLeft(index +1, 1);
    }

    internal void Remove(int index, int count)
    {
      ShiftLeft(index + count, count);
    }

    internal void Clear()
    {
      _size = 0;
    }

    /// <summary>
    /// Sorts in ascending order by bubble sort. Passes repeat until one makes no swap, so an array
    /// that is already sorted takes a single pass.
    /// </summary>
    internal void Sort()
    {
      // do a simple bubble sort

      //if list is empty or has one element -- it is sored
      if (_size < 2)
        return;

      bool isSorted = false;
      while (!isSorted)
      {
        isSorted = true;

        for (int index = 0, length =_size - 1; index < length; index++)
        {
          float value = _buffer[index];
          float nextValue = _buffer[index + 1];
          if (value > nextValue)
          {
            _buffer[index] = nextValue;
            _buffer[index + 1] = value;
            isSorted = false;
          }
        }
      }
    }
    #endregion
  }
}
