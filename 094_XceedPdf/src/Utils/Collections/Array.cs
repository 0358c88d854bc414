/*
 * Keeps an ordered, growable list of object references in a backing array. _size counts the slots
 * in use and _capacity is the array length. Every path that adds items first calls Grow until the
 * new count fits. Positional inserts and removals go through ShiftRight and ShiftLeft to open or
 * close gaps. Sort reorders items in place with the assigned Comparator, so that must be set
 * before sorting non-null items.
 */
namespace Xceed.Pdf.Utils.Collections
{
  public class Array
  {
    /// <summary>
    /// Only the first _size slots hold items; the rest are spare capacity.
    /// </summary>
    private System.Object[] _buffer;
    private IComparator _comparator;
    private System.Int32 _size;
    private System.Int32 _capacity;
    /// <summary>
    /// Step added by Grow; zero means the capacity doubles instead.
    /// </summary>
    private System.Int32 _growCapacity;

    internal Array() :
      this(10)
    {
    }

    internal Array( int capacity)
    {
      _comparator = null;
      _capacity = capacity;
      _growCapacity = 0;
      _buffer = new System.Object[capacity];
      _size = 0;
    }

    /// <summary>
    /// Returns the backing array field itself, so its Length is the capacity and only the first
    /// Size entries are items.
    /// </summary>
    internal System.Object[] Buffer
    {
      get
      {
        return _buffer;
      }
    }

    internal System.Int32 Size
    {
      get
      {
        return _size;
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

    internal System.Int32 GrowCapacity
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

    /// <summary>
    /// Indexes the backing array directly, so an index between Size and the capacity is accepted
    /// and reaches a spare slot.
    /// </summary>
    internal System.Object this[ int index ]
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
    /// With GrowCapacity 0, a capacity of 10 becomes 20 and a capacity of 0 becomes 1; with
    /// GrowCapacity 4, 10 becomes 14. Only the first _size items are copied to the new array.
    /// </summary>
    private void Grow()
    {
      if (_growCapacity == 0)
      {
        _capacity += System.Math.Max(_capacity, 1);
      }
      else
      {
        _capacity += _growCapacity;
      }
      System.Object[] array = new System.Object[_capacity];
      for (System.Int32 i = 0; i < _size; i++)
      {
        array[i] = _buffer[i];
      }
      _buffer = array;
    }

    /// <summary>
    /// Walks from the last item down to index so no item is overwritten before it moves. For
    /// example, size 3, index 1 and shift 2 move slot 2 to 4, then 1 to 3, leaving size 5. The
    /// caller must already have capacity for _size + shift.
    /// </summary>
    private void ShiftRight( int index, int shift)
    {
      System.Int32 bufferIndex = 0;
      while (_size - bufferIndex > index)
      {
        bufferIndex++;
        _buffer[_size + shift - bufferIndex] = _buffer[_size - bufferIndex];
        _buffer[_size - bufferIndex] = null;
      }
      _size += shift;
    }

    /// <summary>
    /// Copies items from index onward down by shift, counting only copies whose source and
    /// destination both lie inside the list. Remove(1) on four items calls it with index 2 and
    /// shift 1: slots 2 and 3 move to 1 and 2, count is 2, and the size becomes 2 - 1 + 2 = 3.
    /// </summary>
    private void ShiftLeft( int index, int shift)
    {
      System.Int32 newIndex = index - shift;
      System.Int32 oldIndex = index;
      System.Int32 bufferIndex = newIndex;
      System.Int32 count = 0;
      while (bufferIndex < _size)
      {
        if (newIndex >= 0 && newIndex < _size && oldIndex >= 0 && oldIndex < _size)
        {
          _buffer[newIndex] = _buffer[oldIndex];
          count++;
        }
        newIndex++;
        oldIndex++;
        bufferIndex++;
      }
      _size = index - shift + count;
      // Clamps when the removed range reaches below zero.
      if (_size < 0)
      {
        _size = 0;
      }
    }

    internal System.Int32 Add( object value)
    {
      if (_size >= _capacity)
      {
        Grow();
      }
      _buffer[_size] = value;
      _size++;
      return _size - 1;
    }

    internal void Add( object[] buffer)
    {
      Add(buffer, 0, buffer.Length);
    }

    internal void Add( object[] buffer, int size)
    {
      Add(buffer, 0, size);
    }

    /// <summary>
    /// The copied range ends at offset + size or at the end of buffer, whichever comes first. So
    /// buffer length 5, offset 1 and size 10 copy four items.
    /// </summary>
    internal void Add( object[] buffer, int offset, int size)
    {
      System.Int32 index = offset;
      System.Int32 bufferLen = buffer.Length;
      if (bufferLen > offset + size)
      {
        bufferLen = offset + size;
      }
      // Grows repeatedly because one Grow may not make room for a large block.
      while (_size + bufferLen - index > _capacity)
      {
        Grow();
      }
      while (index < bufferLen)
      {
        _buffer[_size] = buffer[index];
        _size++;
        index++;
      }
    }

    internal void Insert( object value, int index)
    {
      // An index at or past the end appends, so the item lands at Size, not at index.
      if (index >= _size)
      {
        Add(value);
      }
      else
      {
        if (_size >= _capacity)
        {
          Grow();
        }
        ShiftRight(index, 1);
        _buffer[index] = value;
      }
    }

    internal void Insert(object[] buffer, int index)
    {
      Insert(buffer, 0, buffer.Length, index);
    }

    internal void Insert( object[] buffer, int size, int index)
    {
      Insert(buffer, 0, size, index);
    }

    internal void Insert( object[] buffer, int offset, int size, int index)
    {
      if (index >= _size)
      {
        Add(buffer, offset, size);
      }
      else
      {
        System.Int32 i = offset;
        System.Int32 bufferLen = buffer.Length;
        if (bufferLen > offset + size)
        {
          bufferLen = offset + size;
        }
        while (_size + bufferLen - i > _capacity)
        {
          Grow();
        }
        // Opens a gap exactly as wide as the number of items to copy, then fills it from index
        // upward.
        ShiftRight(index, bufferLen - i);
        while (i < bufferLen)
        {
          _buffer[index] = buffer[i];
          index++;
          i++;
        }
      }
    }

    internal void Remove(int index)
    {
      // Removing one item shifts everything after it left by one.
      ShiftLeft(index + 1, 1);
    }

    internal void Remove( int index, int count)
    {
      // Items from index + count onward move down to index, and the size drops by count.
      ShiftLeft(index + count, count);
    }

    internal void Clear()
    {
      // References are released so the cleared items are no longer held by the buffer.
      for (System.Int32 i = 0; i < _size; i++)
      {
        _buffer[i] = null;
      }
      _size = 0;
    }

    /// <summary>
    /// Bubble sort that repeats full passes until one makes no swap. Nulls count as largest and
    /// drift to the end. Comparator.Compare is called only for non-null pairs, and a pair swaps
    /// only when it returns exactly 1.
    /// </summary>
    internal void Sort()
    {
      if (_size >= 2)
      {
        System.Boolean isSorted = false;
        while (!isSorted)
        {
          isSorted = true;
          System.Int32 i = 0;
          System.Int32 length = _size - 1;
          while (i < length)
          {
            System.Object value = _buffer[i];
            System.Object nextValue = _buffer[i + 1];
            if (value != null &&
                ( nextValue == null || _comparator.Compare( value, nextValue ) == 1 ))
            {
              _buffer[i] = nextValue;
              _buffer[i + 1] = value;
              isSorted = false;
            }
            i++;
          }
        }
      }
    }
  }
}
