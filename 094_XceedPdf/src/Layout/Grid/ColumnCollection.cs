/*
 * Stores a grid's columns in order in a growable array whose first Size slots are in use. Add
 * appends, Insert opens a gap with ShiftRight and fills it, and Remove closes a gap with
 * ShiftLeft. Grow enlarges the array before any Add or Insert that would pass the current
 * capacity.
 */
namespace Xceed.Pdf.Layout.Grid
{
  internal class ColumnCollection
  {
    internal ColumnCollection() : this( 10 )
    {
    }

    internal ColumnCollection( int capacity )
    {
      _capacity = capacity;
      _growCapacity = 0;
      _buffer = new Column[capacity];
      _size = 0;
    }

    #region Internal Properties

    /// <summary>
    /// Returns the backing array itself, which may be longer than Size. After a Grow this returns a
    /// new array, so one taken earlier misses later changes.
    /// </summary>
    internal Column[] Buffer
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

    #endregion

    #region Internal Indexers

    internal Column this[int index]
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

    #endregion

    #region Internal Methods

    /// <summary>
    /// Returns the index the column now has, which is the old Size.
    /// </summary>
    internal int Add( Column value )
    {
      if( _size >= _capacity )
        Grow();

      _buffer[_size] = value;
      ++_size;

      return _size - 1;
    }

    internal void Add( Column[] buffer )
    {
      this.Add( buffer, 0, buffer.Length );
    }

    internal void Add( Column[] buffer, int size )
    {
      this.Add( buffer, 0, size );
    }

    /// <summary>
    /// Copies from buffer[offset] up to the smaller of offset + size and buffer.Length. With a
    /// 5-item buffer, offset 3 and size 4, only items 3 and 4 are added.
    /// </summary>
    internal void Add( Column[] buffer, int offset, int size )
    {
      int count = offset;
      int toExclude = buffer.Length;

      if( toExclude > offset + size )
        toExclude = offset + size;

      while( _size + toExclude - count > _capacity )
        Grow();

      while( count < toExclude )
      {
        _buffer[_size] = buffer[count];
        ++_size;
        ++count;
      }
    }

    /// <summary>
    /// An index at or past Size appends. The capacity check comes before ShiftRight because that
    /// step moves the last column one slot further.
    /// </summary>
    internal void Insert( Column value, int index )
    {
      if( index >= _size )
      {
        this.Add( value );
        return;
      }

      if( _size >= _capacity )
        Grow();
      this.ShiftRight( index, 1 );

      _buffer[index] = value;
    }

    internal void Insert( Column[] buffer, int index )
    {
      this.Insert( buffer, 0, buffer.Length, index );
    }

    internal void Insert( Column[] buffer, int size, int index )
    {
      this.Insert( buffer, 0, size, index );
    }

    internal void Insert( Column[] buffer, int offset, int size, int index )
    {
      if( index >= _size )
      {
        this.Add( buffer, offset, size );
        return;
      }

      int count = offset;
      int toExclude = buffer.Length;

      if( toExclude > offset + size )
        toExclude = offset + size;

      while( _size + toExclude - count > _capacity )
        Grow();

      this.ShiftRight( index, toExclude - count );

      while( count < toExclude )
      {
        _buffer[index] = buffer[count];
        ++index;
        ++count;
      }
    }

    internal void Remove( int index )
    {
      this.ShiftLeft( index + 1, 1 );
    }

    /// <summary>
    /// A range running past the end truncates: with Size 5, Remove(3, 4) copies nothing and leaves
    /// Size 3.
    /// </summary>
    internal void Remove( int index, int count )
    {
      this.ShiftLeft( index + count, count );
    }

    internal void Clear()
    {
      for( int i = 0; i < _size; ++i )
        _buffer[i] = null as Column;

      _size = 0;
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// GrowCapacity of zero doubles the capacity, e.g. 10 becomes 20; otherwise it adds
    /// GrowCapacity.
    /// </summary>
    private void Grow()
    {
      if( _growCapacity == 0 )
        _capacity += System.Math.Max( _capacity, 1 );
      else
        _capacity += _growCapacity;

      Column[] newArray = new Column[_capacity];
      for( int i = 0; i < _size; ++i )
        newArray[i] = _buffer[i];

      _buffer = newArray;
    }

    /// <summary>
    /// Moves columns from index upward by shift slots, last first, nulling each old slot. With Size
    /// 4, index 1 and shift 2, columns 1 to 3 land in slots 3 to 5 and Size becomes 6.
    /// </summary>
    private void ShiftRight( int index, int shift )
    {
      int i = 0;
      while( _size - i > index )
      {
        ++i;
        _buffer[_size + shift - i] = _buffer[_size - i];
        _buffer[_size - i] = null as Column;
      }

      _size += shift;
    }

    /// <summary>
    /// Copies each column from index down to index - shift while both positions are below Size,
    /// counting the copies in m. Size then becomes index - shift + m, clamped at 0. Remove(1) on
    /// five columns moves 2..4 to 1..3 and gives Size 4.
    /// </summary>
    private void ShiftLeft( int index, int shift )
    {
      int j = index - shift;
      int k = index;

      int i = j;
      int m = 0;

      while( i < _size )
      {
        if( ( j >= 0 ) && ( j < _size ) && ( k >= 0 ) && ( k < _size ) )
        {
          _buffer[j] = _buffer[k];
          ++m;
        }

        ++j;
        ++k;
        ++i;
      }

      _size = index - shift + m;
      if( _size < 0 )
        _size = 0;
    }

    #endregion

    #region Private Members

    private Column[] _buffer;
    private int _size;
    private int _capacity;
    private int _growCapacity;

    #endregion
  }
}
