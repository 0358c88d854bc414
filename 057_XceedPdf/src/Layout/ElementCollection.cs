/*
 * Growable array of elements with a separate live count, holding Element references with the same
 * growth and shifting scheme as BlockCollection, but with every member internal. Add appends,
 * Insert shifts later items right to open a gap, and Remove copies later items left over the
 * removed range; any path that would overflow grows the backing array first. Only indexes below
 * Size hold live items.
 */
namespace Xceed.Pdf.Layout
{
  using System;

  public class ElementCollection
  {
    #region Constructors and destructor

    internal ElementCollection()
      : this( 10 )
    {
    }

    /// <summary>
    /// Capacity 0 is allowed: Grow lifts it to 1 on the first Add.
    /// </summary>
    internal ElementCollection( int capacity )
    {
      _capacity = capacity;
      _growCapacity = 0;
      _buffer = new Element[capacity];
      _size = 0;
    }

    #endregion Constructors and destructor

    #region Internal properties

    internal Element[] Buffer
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

    /// <summary>
    /// 0 makes each grow double the capacity; a positive value is added instead.
    /// </summary>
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

    internal Element this[int index]
    {
      get { return _buffer[index]; }
      set { _buffer[index] = value; }
    }

    #endregion Internal properties

    #region Private methods

    /// <summary>
    /// Allocates the larger array and copies only the live items. Example: capacity 8 becomes 16 by
    /// doubling, or 11 with GrowCapacity 3.
    /// </summary>
    private void Grow()
    {
      if (_growCapacity == 0)
        _capacity += Math.Max(_capacity, 1);
      else
        _capacity += _growCapacity;

      Element[] destinationBuffer = new Element[_capacity];

      for (int i = 0; i < _size; i++)
        destinationBuffer[i] = _buffer[i];

      _buffer = destinationBuffer;
    }

    /// <summary>
    /// Walks from the last live item back to index, copying each item shift places higher and
    /// nulling its old slot, so no item is read after being overwritten. Capacity for Size + shift
    /// must exist beforehand. Example: Size 4, index 2, shift 1 moves items 3 and 2 to slots 4 and
    /// 3, and Size becomes 5.
    /// </summary>
    private void ShiftRight(int index, int shift)
    {
      int i = 0;

      while (_size - i > index)
      {
        i++;
        _buffer[_size + shift - i] = _buffer[_size - i];
        _buffer[_size - i] = null;
      }

      _size += shift;
    }

    /// <summary>
    /// Moves the items from index onward down by shift places and recomputes Size from the number
    /// moved. Example: Size 4, index 3, shift 2 moves item 3 into slot 1, and Size becomes 3 - 2 +
    /// 1 = 2.
    /// </summary>
    private void ShiftLeft(int index, int shift)
    {
      int sourceIndex = index - shift;
      int destIndex = index;
      int i = sourceIndex;
      int shiftedItems = 0;

      while (i < _size)
      {
        if (sourceIndex >= 0 && sourceIndex < _size && destIndex >= 0 && destIndex < _size)
        {
          _buffer[sourceIndex] = _buffer[destIndex];
          shiftedItems++;
        }

        sourceIndex++;
        destIndex++;
        i++;
      }

      _size = index - shift + shiftedItems;

      if (_size < 0)
        _size = 0;
    }

    #endregion Private methods

    #region Methods

    /// <summary>
    /// Returns the slot index, which equals the Size before the call.
    /// </summary>
    internal int Add(Element value)
    {

      if (_size >= _capacity)
        this.Grow();

      _buffer[_size] = value;
      _size++;

      return _size - 1;
    }

    internal void Add(Element[] buffer)
    {
      this.Add(buffer, 0, buffer.Length);
    }

    internal void Add(Element[] buffer, int size)
    {
      this.Add(buffer, 0, size);
    }

    /// <summary>
    /// The source range ends at whichever comes first, buffer.Length or offset + size, and the loop
    /// grows until the whole range fits.
    /// </summary>
    internal void Add(Element[] buffer, int offset, int size)
    {
      int sourceIndex = offset;
      int end = buffer.Length;

      if (end > offset + size)
        end = offset + size;

      while (_size + end - sourceIndex > _capacity)
        this.Grow();

      while (sourceIndex < end)
      {
        _buffer[_size] = buffer[sourceIndex];
        _size++;
        sourceIndex++;
      }
    }

    /// <summary>
    /// An index at or beyond Size appends instead of inserting.
    /// </summary>
    internal void Insert(Element value, int index)
    {
      if (index >= _size)
      {
        Add(value);
      }
      else
      {
        if (_size >= _capacity)
          Grow();

        ShiftRight(index, 1);

        _buffer[index] = value;
      }
    }

    internal void Insert(Element[] buffer, int index)
    {
      this.Insert(buffer, 0, buffer.Length, index);
    }

    internal void Insert(Element[] buffer, int size, int index)
    {
      this.Insert(buffer, 0, size, index);
    }

    /// <summary>
    /// Opens a gap at index as long as the clamped source range, then fills it in source order; an
    /// index at or past Size appends through Add.
    /// </summary>
    internal void Insert(Element[] buffer, int offset, int size, int index)
    {
      if (index >= _size)
      {
        this.Add(buffer, offset, size);
      }
      else
      {
        int sourceIndex = offset;
        int end = buffer.Length;

        if (end > offset + size)
          end = offset + size;

        while (_size + end - sourceIndex > _capacity)
          Grow();

        if (end > sourceIndex)
          ShiftRight(index, end - sourceIndex);

        while (sourceIndex < end)
        {
          _buffer[index] = buffer[sourceIndex];
          index++;
          sourceIndex++;
        }
      }
    }

    /// <summary>
    /// Copies the items after index down by one, so Size drops by one.
    /// </summary>
    internal void Remove(int index)
    {
      ShiftLeft(index + 1, 1);
    }

    internal void Remove(int index, int count)
    {
      ShiftLeft(index + count, count);
    }

    /// <summary>
    /// Nulls only the live slots and keeps the backing array at its current capacity.
    /// </summary>
    internal void Clear()
    {
      for (int i = 0; i < _size; i++)
        _buffer[i] = null;

      _size = 0;
    }

    #endregion Methods

    #region Members

    private Element[] _buffer;
    private int _size;
    private int _capacity;
    private int _growCapacity;

    #endregion Members
  }
}
