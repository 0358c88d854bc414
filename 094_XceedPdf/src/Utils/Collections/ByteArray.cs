/*
 * Keeps a growable list of bytes in a backing array, with the same growth, shifting, append,
 * insert and remove rules as the object Array in this namespace. Adds grow the buffer first,
 * positional inserts open a gap with ShiftRight, and removals close it with ShiftLeft. Sort orders
 * the bytes ascending by numeric value, with no comparator.
 */
namespace Xceed.Pdf.Utils.Collections
{
  public class ByteArray
  {
    /// <summary>
    /// Only the first _size bytes are items; later bytes are spare capacity or left over from
    /// earlier contents.
    /// </summary>
    private System.Byte[] _buffer;
    private System.Int32 _size;
    private System.Int32 _capacity;
    private System.Int32 _growCapacity;

    internal ByteArray() :
      this(10)
    {
    }

    internal ByteArray( int capacity)
    {
      _capacity = capacity;
      _growCapacity = 0;
      _buffer = new System.Byte[capacity];
      _size = 0;
    }

    /// <summary>
    /// Returns the backing array field itself; callers must read only the first Size bytes.
    /// </summary>
    internal System.Byte[] Buffer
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

    internal System.Byte this[ int index ]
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
    /// Doubles when GrowCapacity is 0 (0 becomes 1, 10 becomes 20) and otherwise adds GrowCapacity.
    /// The first _size bytes are copied across.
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
      System.Byte[] array = new System.Byte[_capacity];
      for (System.Int32 i = 0; i < _size; i++)
      {
        array[i] = _buffer[i];
      }
      _buffer = array;
    }

    /// <summary>
    /// Moves bytes from the end backward so each is read before being overwritten, zeroing vacated
    /// slots. With size 4, index 2 and shift 1, slot 3 moves to 4 and slot 2 to 3. Capacity for
    /// _size + shift must already exist.
    /// </summary>
    private void ShiftRight(int index, int shift)
    {
      System.Int32 bufferIndex = 0;
      while (_size - bufferIndex > index)
      {
        bufferIndex++;
        _buffer[_size + shift - bufferIndex] = _buffer[_size - bufferIndex];
        _buffer[_size - bufferIndex] = 0;
      }
      _size += shift;
    }

    /// <summary>
    /// Slides bytes from index down to index - shift. The new size is the start of the moved block
    /// plus the number of bytes actually copied, so removing slot 0 of three bytes gives 0 + 2 = 2.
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
      if (_size < 0)
      {
        _size = 0;
      }
    }

    internal System.Int32 Add( byte value)
    {
      if (_size >= _capacity)
      {
        Grow();
      }
      _buffer[_size] = value;
      _size++;
      return this._size - 1;
    }

    internal void Add( byte[] buffer)
    {
      Add(buffer, 0, buffer.Length);
    }

    internal void Add( byte[] buffer, int size)
    {
      Add(buffer, 0, size);
    }

    /// <summary>
    /// Copies from buffer[offset] up to, but not including, min(offset + size, buffer.Length),
    /// after growing as many times as needed.
    /// </summary>
    internal void Add (byte[] buffer, int offset, int size)
    {
      System.Int32 index = offset;
      System.Int32 bufferLen = buffer.Length;
      if (bufferLen > offset + size)
      {
        bufferLen = offset + size;
      }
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

    internal void Insert( byte value, int index)
    {
      // Indexes at or past Size append, so the byte goes to the end.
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

    internal void Insert(byte[] buffer, int index)
    {
      Insert(buffer, 0, buffer.Length, index);
    }

    internal void Insert( byte[] buffer, int size, int index)
    {
      Insert(buffer, 0, size, index);
    }

    internal void Insert( byte[] buffer, int offset, int size, int index)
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
        // Opens a gap as wide as the block, then copies the block into it starting at index.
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
      ShiftLeft(index + 1, 1);
    }

    internal void Remove( int index, int count)
    {
      // Everything from index + count moves down to index.
      ShiftLeft(index + count, count);
    }

    internal void Clear()
    {
      // Only resets the count; the old bytes stay in the buffer until overwritten.
      _size = 0;
    }

    /// <summary>
    /// Bubble sort by byte value that repeats passes until one makes no swap; fewer than two bytes
    /// are left as they are.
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
            System.Byte value = _buffer[i];
            System.Byte nextValue = _buffer[i + 1];
            if (value > nextValue)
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
