/*
 * Keeps atoms in order in a growable array whose first Size slots are in use. Add appends, Insert
 * opens a gap with ShiftRight and fills it, and Remove closes a gap with ShiftLeft. Grow enlarges
 * the array before any Add or Insert that would pass the current capacity.
 */
namespace Xceed.Pdf.Atoms
{
  internal class AtomCollection
  {
    internal AtomCollection() : this( 10 )
    {
    }

    internal AtomCollection( int capacity )
    {
      _capacity = capacity;
      _growCapacity = 0;
      _buffer = new Atom[capacity];
      _size = 0;
    }

    #region Internal Properties

    /// <summary>
    /// Returns the backing array itself, which may be longer than Size. After a Grow this property
    /// returns a new array, so an array taken earlier does not see later changes.
    /// </summary>
    internal Atom[] Buffer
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

    #endregion Internal Properties

    #region Internal Indexers

    internal Atom this[int index]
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

    #endregion Internal Indexers

    #region Internal Methods

    internal int Add( Atom value )
    {
      if( _size >= _capacity )
        Grow();

      _buffer[_size] = value;
      ++_size;

      return _size - 1;
    }

    internal void Add( Atom[] buffer )
    {
      this.Add( buffer, 0, buffer.Length );
    }

    internal void Add( Atom[] buffer, int size )
    {
      this.Add( buffer, 0, size );
    }

    /// <summary>
    /// Copies from buffer[offset] up to the smaller of offset + size and buffer.Length. A 5-item
    /// buffer with offset 3 and size 4 adds only items 3 and 4.
    /// </summary>
    internal void Add( Atom[] buffer, int offset, int size )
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
    /// An index at or past Size appends instead. The capacity check comes first because ShiftRight
    /// moves the last item one slot further.
    /// </summary>
    internal void Insert( Atom value, int index )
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

    internal void Insert( Atom[] buffer, int index )
    {
      this.Insert( buffer, 0, buffer.Length, index );
    }

    internal void Insert( Atom[] buffer, int size, int index )
    {
      this.Insert( buffer, 0, size, index );
    }

    internal void Insert( Atom[] buffer, int offset, int size, int index )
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
    /// A range running past the end just truncates: with Size 5, Remove(3, 4) copies nothing and
    /// leaves Size 3.
    /// </summary>
    internal void Remove( int index, int count )
    {
      this.ShiftLeft( index + count, count );
    }

    internal void Clear()
    {
      for( int i = 0; i < _size; ++i )
        _buffer[i] = null as Atom;

      _size = 0;
    }

    #endregion Internal Methods

    #region Private Methods

    /// <summary>
    /// A GrowCapacity of zero doubles the capacity, using 1 when the capacity is 0; otherwise
    /// GrowCapacity is added.
    /// </summary>
    private void Grow()
    {
      if( _growCapacity == 0 )
        _capacity += System.Math.Max( _capacity, 1 );
      else
        _capacity += _growCapacity;

      Atom[] newBuffer = new Atom[_capacity];

      for( int i = 0; i < _size; ++i )
        newBuffer[i] = _buffer[i];

      _buffer = newBuffer;
    }

    /// <summary>
    /// Moves items from index upward by shift slots, last one first, nulling each old slot. With
    /// Size 4, index 1 and shift 2, items 1 to 3 land in slots 3 to 5, slots 1 and 2 are left for
    /// the caller, and Size becomes 6.
    /// </summary>
    private void ShiftRight( int index, int shift )
    {
      int i = 0;

      while( _size - i > index )
      {
        ++i;
        _buffer[_size + shift - i] = _buffer[_size - i];
        // Make sure the formerly used index HAS BEEN clean otherwise there will be some ghost objects.
        _buffer[_size - i] = null as Atom;
      }
      _size += shift;
    }

    /// <summary>
    /// Copies each item from k = index down to j = index - shift while both are below Size,
    /// counting the copies in m. Size then becomes index - shift + m, clamped at 0. Remove(1) on
    /// five items moves 2..4 to 1..3 and gives Size 4.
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

    #endregion Private Methods

    #region Private Members

    private Atom[] _buffer;
    private int _size;
    private int _capacity;
    private int _growCapacity;

    #endregion Private Members
  }
}
