/*
 * Keeps units in an array that grows on demand, with Size counting the leading slots in use. Adds
 * and inserts reserve room through Grow, inserts open a gap with ShiftRight, and removals close it
 * with ShiftLeft. Buffer exposes the backing array itself, whose length is the capacity, not the
 * unit count.
 */
namespace Xceed.Pdf.Layout.Text.Blocks
{
  internal class UnitCollection
  {
    private Unit[] _buffer;
    private int _size;
    private int _capacity;
    /// <summary>
    /// Zero means double on every grow; a positive value is the number of slots added each time.
    /// </summary>
    private int _growCapacity;

    internal UnitCollection() : this( 10 )
    {
    }

    internal UnitCollection( int capacity )
    {
      _capacity = capacity;
      _growCapacity = 0;
      _buffer = new Unit[ capacity ];
      _size = 0;
    }



    #region Internal Properties

    internal Unit[] Buffer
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

    /// <summary>
    /// Goes straight to the backing array, so the index is bounded by capacity rather than Size.
    /// </summary>
    internal Unit this[ int index ]
    {
      get
      {
        return _buffer[ index ];
      }

      set
      {
        _buffer[ index ] = value;
      }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// From the default 10 with no fixed step, capacity becomes 20, then 40. Max lifts 0 to 1 so an
    /// empty buffer can grow.
    /// </summary>
    private void Grow()
    {
      if( _growCapacity == 0 )
        _capacity += System.Math.Max( _capacity, 1 );
      else
        _capacity += _growCapacity;

      Unit[] newBuffer = new Unit[ _capacity ];
      for( int i = 0; i < _size; i++ )
      {
        newBuffer[ i ] = _buffer[ i ];
      }

      _buffer = newBuffer;
    }

    /// <summary>
    /// Shifts from the tail backward so each item moves before its slot is reused, nulling the
    /// slots left behind; room must already exist. Example: Size 3, index 1, shift 2 puts item 2 in
    /// slot 4 and item 1 in slot 3, nulls slots 1 and 2, and sets Size to 5.
    /// </summary>
    private void ShiftRight( int index, int shift )
    {
      int i = 0;
      while( _size - i > index )
      {
        i++;
        _buffer[ _size + shift - i ] = _buffer[ _size - i ];
        _buffer[ _size - i ] = null;
      }

      _size += shift;
    }

    private void ShiftLeft( int index, int shift )
    {
      int i = index - shift;
      int j = index;
      int k = i;
      int l = 0;
      for( ; k < _size; k++ )
      {
        if( i >= 0 && i < _size && j >= 0 && j < _size )
        {
          _buffer[ i ] = _buffer[ j ];
          l++;
        }

        i++;
        j++;
      }

      // Size becomes the destination start plus the items copied. Remove(3, 4) on 5 units copies
      // nothing and truncates Size to 3.
      _size = index - shift + l;
      if( _size < 0 )
        _size = 0;
    }

    #endregion

    #region Internal Methods

    internal int Add( Unit value )
    {
      if( _size >= _capacity )
        Grow();

      _buffer[ _size ] = value;
      _size++;

      return ( _size - 1 );
    }

    internal void Add( Unit[] buffer )
    {
      Add( buffer, 0, buffer.Length );
    }

    internal void Add( Unit[] buffer, int size )
    {
      Add( buffer, 0, size );
    }

    internal void Add( Unit[] buffer, int offset, int size )
    {
      int i = offset;
      int j = buffer.Length;
      if( j > offset + size )
        j = offset + size;

      while( _size + j - i > _capacity )
        Grow();

      for( ; i < j; i++ )
      {
        _buffer[ _size ] = buffer[ i ];
        _size++;
      }
    }

    internal void Insert( Unit value, int index )
    {
      if( index >= _size )
      {
        Add( value );
        return;
      }

      if( _size >= _capacity )
        Grow();

      ShiftRight( index, 1 );
      _buffer[ index ] = value;
    }

    internal void Insert( Unit[] buffer, int index )
    {
      Insert( buffer, 0, buffer.Length, index );
    }

    internal void Insert( Unit[] buffer, int size, int index )
    {
      Insert( buffer, 0, size, index );
    }

    internal void Insert( Unit[] buffer, int offset, int size, int index )
    {
      if( index >= _size )
      {
        Add( buffer, offset, size );
        return;
      }

      int i = offset;
      int j = buffer.Length;
      if( j > offset + size )
        j = offset + size;

      while( _size + j - i > _capacity )
        Grow();

      // Shifts by the clamped source range, not the requested size. Inserting 2 units at index 0
      // into 3 moves the old units to slots 2 to 4, then fills slots 0 and 1.
      ShiftRight( index, j - i );

      for( ; i < j; i++ )
      {
        _buffer[ index ] = buffer[ i ];
        index++;
      }
    }

    internal void Remove( int index )
    {
      ShiftLeft( index + 1, 1 );
    }

    /// <summary>
    /// Removes count units starting at index by moving the tail left over them.
    /// </summary>
    internal void Remove( int index, int count )
    {
      ShiftLeft( index + count, count );
    }

    internal void Clear()
    {
      for( int i = 0; i < _size; i++ )
      {
        _buffer[ i ] = null;
      }

      _size = 0;
    }

    #endregion
  }
}
