/*
 * Growable array of blocks with an explicit live count, used as a group's child list. Add appends,
 * Insert opens a gap by shifting later items right, and Remove closes one by copying later items
 * left; every path grows the backing array first when it would overflow. Only the first Size slots
 * hold live items, while Buffer exposes the whole backing array, whose length is the capacity.
 */
namespace Xceed.Pdf.Layout
{
  using System;
  
  using Xceed.Pdf.Layout;

  public class BlockCollection
  {
    #region Constructors and destructor

    internal BlockCollection() : this( 10 )
    {
    }

    /// <summary>
    /// The backing array is allocated at the given capacity; even with capacity 0 the first Add
    /// works, because Grow raises 0 to 1.
    /// </summary>
    internal BlockCollection( int capacity )
    {
      _capacity = capacity;
      _growCapacity = 0;
      _buffer = new Block[capacity];
      _size = 0;
    }

    #endregion Constructors and destructor

    #region Public properties

    public Block[] Buffer
    {
      get
      {
        return _buffer;
      }
    }

    public int Size
    {
      get
      {
        return _size;
      }
    }

    /// <summary>
    /// A change takes effect on the next grow; the current backing array is not resized.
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

    internal Block this[ int index ]
    {
      get { return _buffer[index]; }
      set { _buffer[index] = value; }
    }

    #endregion Public properties

    #region Private methods

    /// <summary>
    /// A GrowCapacity of 0 doubles the capacity; otherwise capacity grows by that fixed step.
    /// </summary>
    private void Grow()
    {
      // Example: capacity 10 grows to 20 when doubling, or to 15 with GrowCapacity 5; Math.Max
      // keeps a capacity of 0 from staying 0.
      if( _growCapacity == 0 )
        _capacity += Math.Max( _capacity, 1 );
      else
        _capacity += _growCapacity;

      Block[] destinationBuffer = new Block[_capacity];

      for( int i = 0; i < _size; i++ )
        destinationBuffer[i] = _buffer[i];

      _buffer = destinationBuffer;
    }

    /// <summary>
    /// Moves the items from index to the end up by shift places, starting with the last item so
    /// nothing is overwritten before it is read, and nulls each vacated slot. The caller must
    /// already have room for Size + shift items. Example: Size 3, index 1, shift 2 moves item 2 to
    /// slot 4 and item 1 to slot 3, and Size becomes 5.
    /// </summary>
    private void ShiftRight( int index, int shift )
    {
      int i = 0;

      while( _size - i > index )
      {
        i++;
        _buffer[_size + shift - i] = _buffer[_size - i];
        _buffer[_size - i] = null;
      }

      _size += shift;
    }

    /// <summary>
    /// Copies the items from index onward down by shift places and sets Size from the number
    /// copied. Example: Size 5, index 2, shift 1 copies items 2 to 4 into slots 1 to 3, and Size
    /// becomes 2 - 1 + 3 = 4.
    /// </summary>
    private void ShiftLeft( int index, int shift )
    {
      int sourceIndex = index - shift;
      int destIndex = index;
      int i = sourceIndex;
      int shiftedItems = 0;

      while( i < _size )
      {
        if( sourceIndex >= 0 && sourceIndex < _size && destIndex >= 0 && destIndex < _size )
        {
          _buffer[sourceIndex] = _buffer[destIndex];
          shiftedItems++;
        }

        sourceIndex++;
        destIndex++;
        i++;
      }

      _size = index - shift + shiftedItems;

      if( _size < 0 )
        _size = 0;
    }

    #endregion Private methods

    #region Methods

    /// <summary>
    /// Returns the index the value was stored at, which is the old Size. One Grow is enough,
    /// because each grow adds at least one slot.
    /// </summary>
    internal int Add( Block value )
    {

      if( _size >= _capacity )
        this.Grow();

      _buffer[_size] = value;
      _size++;

      return _size - 1;
    }

    internal void Add( Block[] buffer )
    {
      this.Add( buffer, 0, buffer.Length );
    }

    internal void Add( Block[] buffer, int size )
    {
      this.Add( buffer, 0, size );
    }

    /// <summary>
    /// Copies buffer[offset] up to but not including min(buffer.Length, offset + size), so a size
    /// that runs past the source array is cut short rather than failing. It grows as often as
    /// needed before copying. Example: a 5-item array with offset 3 and size 10 appends items 3 and
    /// 4.
    /// </summary>
    internal void Add( Block[] buffer, int offset, int size )
    {
      int sourceIndex = offset;
      int end = buffer.Length;

      if( end > offset + size )
        end = offset + size;

      while( _size + end - sourceIndex > _capacity )
        this.Grow();

      while( sourceIndex < end )
      {
        _buffer[_size] = buffer[sourceIndex];
        _size++;
        sourceIndex++;
      }
    }

    /// <summary>
    /// An index at or past Size appends instead, so the value lands at Size rather than at index.
    /// </summary>
    internal void Insert( Block value, int index )
    {
      if( index >= _size )
      {
        Add( value );
      }
      else
      {
        if( _size >= _capacity )
          Grow();

        ShiftRight( index, 1 );

        _buffer[index] = value;
      }
    }

    internal void Insert( Block[] buffer, int index )
    {
      this.Insert( buffer, 0, buffer.Length, index );
    }

    internal void Insert( Block[] buffer, int size, int index )
    {
      this.Insert( buffer, 0, size, index );
    }

    /// <summary>
    /// Clamps the source range like Add, grows until every new item fits, opens a gap of that
    /// length at index and fills it in source order. An index at or past Size falls back to Add.
    /// </summary>
    internal void Insert( Block[] buffer, int offset, int size, int index )
    {
      if( index >= _size )
      {
        this.Add( buffer, offset, size );
      }
      else
      {
        int sourceIndex = offset;
        int end = buffer.Length;

        if( end > offset + size )
          end = offset + size;

        while( _size + end - sourceIndex > _capacity )
          Grow();

        if( end > sourceIndex )
          ShiftRight( index, end - sourceIndex );

        while( sourceIndex < end )
        {
          _buffer[index] = buffer[sourceIndex];
          index++;
          sourceIndex++;
        }
      }
    }

    /// <summary>
    /// Copies the items after index down one place, so Size drops by one.
    /// </summary>
    public void Remove( int index )
    {
      ShiftLeft( index + 1, 1 );
    }

    /// <summary>
    /// Example: Size 6, Remove(1, 2) copies items 3 to 5 into slots 1 to 3, and Size becomes 4.
    /// </summary>
    public void Remove( int index, int count )
    {
      ShiftLeft( index + count, count );
    }

    /// <summary>
    /// Nulls the live slots so the collection no longer refers to the removed blocks; the capacity
    /// is kept.
    /// </summary>
    internal void Clear()
    {
      for( int i = 0; i < _size; i++ )
        _buffer[i] = null;

      _size = 0;
    }

    #endregion Methods

    #region Members

    private Block[] _buffer;
    private int _size;
    private int _capacity;
    private int _growCapacity;

    #endregion Members
  }
}
