/*
 * Stores Directory entries in a growable array list with append, insert, remove and lookup by tag.
 * Live entries sit in slots 0 to Size - 1 of _buffer, and _capacity tracks the buffer length.
 * Every add or insert first calls Grow until the new entries fit, and then uses ShiftRight to open
 * a gap when inserting. Buffer returns the backing array itself, unused slots included, and the
 * indexer checks only against the array length, not against Size.
 */
namespace Xceed.Pdf.Utils.TrueType
{
  internal class DirectoryCollection
  {
    #region Private Fields

    private Directory[] _buffer;
    private int _size;
    private int _capacity;
    private int _growCapacity;

    #endregion

    #region Constructors (2)

    /// <summary>
    /// The default starting capacity is 10 slots.
    /// </summary>
    internal DirectoryCollection() : this( 10 )
    {
    }

    internal DirectoryCollection( int capacity )
    {
      // A starting capacity of zero still works, because Grow turns 0 into 1 and then doubles: 1,
      // 2, 4.
      _capacity = capacity;
      _growCapacity = 0;

      _buffer = new Directory[ capacity ];
      _size = 0;
    }

    #endregion

    #region Public Properties (4)

    internal Directory[] Buffer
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

    internal Directory this[ int index ]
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

    #region Methods (16)

    private void Grow()
    {
      // A grow step of zero doubles the capacity; any other value adds that many slots.
      if( _growCapacity == 0 )
      {
        _capacity += System.Math.Max( _capacity, 1 );
      }
      else
      {
        _capacity += _growCapacity;
      }

      Directory[] buffer = new Directory[ _capacity ];

      for( int i = 0; i < _size; i++ )
        buffer[ i ] = _buffer[ i ];

      _buffer = buffer;
    }

    /// <summary>
    /// Moves entries from index through the end up by shift, starting at the last one so nothing is
    /// overwritten, and nulls each vacated slot. The caller must have grown the buffer first. For
    /// example, size 5, index 2, shift 1 moves slot 4 to 5, 3 to 4 and 2 to 3, then sets size to 6.
    /// </summary>
    private void ShiftRight( int index, int shift )
    {
      int i = 0;
      while( (_size - i) > index )
      {
        i++;
        _buffer[ _size + shift - i ] = _buffer[ _size - i ];
        _buffer[ _size - i ] = null;
      }

      _size += shift;
    }

    /// <summary>
    /// Copies entries from index onward down by shift, over the slots [index - shift, index). Only
    /// copies whose source and target both fall inside the current size are counted in d. For
    /// example, Remove(1) on size 4 calls ShiftLeft(2, 1): slot 2 goes to 1 and slot 3 goes to 2,
    /// so d = 2 and size = 2 - 1 + 2 = 3.
    /// </summary>
    private void ShiftLeft( int index, int shift )
    {
      int i = index - shift;
      int j = index;
      int t = i;
      int d = 0;

      for( ; t < _size; t++ )
      {
        if( (i >= 0) && (i < _size) && (j >= 0) && (j < _size) )
        {
          _buffer[ i ] = _buffer[ j ];
          d++;
        }
        i++;
        j++;
      }

      _size = index - shift + d;

      // Removing from a negative position can make the computed size negative, so it is clamped at
      // zero.
      if( _size < 0 )
        _size = 0;
    }

    /// <summary>
    /// Returns the index where the new entry was stored.
    /// </summary>
    internal int Add( Directory value )
    {
      if( _size >= _capacity )
      {
        Grow();
      }

      _buffer[ _size ] = value;
      _size++;

      return _size - 1;
    }

    internal void Add( Directory[] buffer )
    {
      Add( buffer, 0, buffer.Length );
    }

    internal void Add( Directory[] buffer, int size )
    {
      Add( buffer, 0, size );
    }

    /// <summary>
    /// Copies buffer[offset] up to, but not including, the smaller of buffer.Length and offset +
    /// size. For example, length 5, offset 1 and size 10 give s = 5, so 4 entries are copied.
    /// </summary>
    internal void Add( Directory[] buffer, int offset, int size )
    {
      int i = offset;
      int s = buffer.Length;

      if( s > (offset + size) )
        s = offset + size;

      // This is a loop because a single fixed-step Grow may still leave too little room.
      while( (_size + (s - i)) > _capacity )
      {
        Grow();
      }

      for( ; i < s; i++ )
      {
        _buffer[ _size ] = buffer[ i ];
        _size++;
      }
    }

    internal void Insert( Directory value, int index )
    {
      // An index at or past the end turns the insert into an append.
      if( index >= _size )
      {
        Add( value );
        return;
      }

      // The buffer must grow before shifting, since ShiftRight writes into the slot at the current
      // size.
      if( _size >= _capacity )
      {
        Grow();
      }

      ShiftRight( index, 1 );
      _buffer[ index ] = value;
    }

    internal void Insert( Directory[] buffer, int index )
    {
      Insert( buffer, 0, buffer.Length, index );
    }

    internal void Insert( Directory[] buffer, int size, int index )
    {
      Insert( buffer, 0, size, index );
    }

    internal void Insert( Directory[] buffer, int offset, int size, int index )
    {
      if( index >= _size )
      {
        Add( buffer, offset, size );
        return;
      }

      int i = offset;
      int s = buffer.Length;

      if( s > (offset + size) )
        s = offset + size;

      while( (_size + (s - i)) > _capacity )
      {
        Grow();
      }

      // Opens s - i slots at index, which the loop below then fills in order.
      ShiftRight( index, s - i );

      for( ; i < s; i++ )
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
    /// Shifting the entries after the removed range down by count closes the gap.
    /// </summary>
    internal void Remove( int index, int count )
    {
      ShiftLeft( index + count, count );
    }

    internal void Clear()
    {
      for( int i = 0; i < _size; i++ )
        _buffer[ i] = null;

      _size = 0;
    }

    /// <summary>
    /// Does a linear search that returns the first entry whose Tag matches, or -1 if none does.
    /// Every slot below Size must hold a Directory, because its Tag is read.
    /// </summary>
    internal int IndexOf( byte[] tag )
    {
      for( int i = 0; i < _size; i++ )
      {
        if( Utils.Equal( _buffer[ i ].Tag, tag ) == true )
          return i;
      }

      return -1;
    }

    #endregion
  }
}
