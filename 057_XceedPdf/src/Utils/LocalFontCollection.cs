/*
 * Holds LocalFont references in a growable array whose first Size slots are the items in order.
 * Grow enlarges the array before any add or insert that would overflow it. ShiftRight makes room
 * for an insert, ShiftLeft closes the gap after a remove, and Clear empties the list without
 * shrinking the array.
 */
using System;

namespace Xceed.Pdf.Utils
{

  // ############################################################################
  // ############################################################################

  internal class LocalFontCollection
  {
    private Xceed.Pdf.Utils.LocalFont[] _buffer = null;
    private int _size = 0;
    private int _capacity = 0;
    /// <summary>
    /// 0 means Grow doubles the capacity; a positive value is added instead.
    /// </summary>
    private int _growCapacity = 0;

    internal LocalFontCollection( ) : this( 10 )
    {
    }

    internal LocalFontCollection( int capacity ) : base( )
    {
      _capacity = capacity;
      _growCapacity = 0;
      _buffer = new Xceed.Pdf.Utils.LocalFont[ capacity ];
      _size = 0;
    }

    /// <summary>
    /// The internal array itself, as long as the capacity; only the first Size entries count, and
    /// Grow swaps in a new array.
    /// </summary>
    internal Xceed.Pdf.Utils.LocalFont[] Buffer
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

    internal Xceed.Pdf.Utils.LocalFont this[ int index ]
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

    /// <summary>
    /// Capacity 10 goes to 20 with the default step or to 15 with a step of 5, and 0 goes to 1;
    /// items are copied up to Size only.
    /// </summary>
    private void Grow( )
    {
      if( _growCapacity == 0 )
      {
        _capacity += Math.Max( _capacity, 1 );
      }
      else
      {
        _capacity += _growCapacity;
      }

      Xceed.Pdf.Utils.LocalFont[] buffer = new Xceed.Pdf.Utils.LocalFont[ _capacity ];

      for( int i = 0; i < _size; i++ )
      {
        buffer[ i ] = _buffer[ i ];
      }

      _buffer = buffer;
    }

    /// <summary>
    /// Shifts the items at index and above up by shift, starting at the top so no item is
    /// overwritten before it moves, then adds shift to Size; the caller grows first. For Size 4,
    /// index 2, shift 1, slot 3 moves to 4 and slot 2 moves to 3.
    /// </summary>
    private void ShiftRight( int index, int shift )
    {
      int i = 0;

      while( ( _size - i ) > index )
      {
        i++;
        _buffer[ _size + shift - i ] = _buffer[ _size - i ];
        _buffer[ _size - i ] = null;
      }

      _size += shift;
    }

    /// <summary>
    /// Copies each item from index on to the slot shift places lower, then sets Size to index -
    /// shift plus the items copied. Remove(0, 10) on Size 3 copies nothing and leaves Size 0.
    /// </summary>
    private void ShiftLeft( int index, int shift )
    {
      int targetIndex = index - shift;
      int sourceIndex = index;

      int i = targetIndex;
      int s = 0;

      while( i < _size )
      {
        if( ( targetIndex >= 0 ) && ( targetIndex < _size ) && ( sourceIndex >= 0 ) && ( sourceIndex < _size ) )
        {
          _buffer[ targetIndex ] = _buffer[ sourceIndex ];
          s++;
        }

        targetIndex++;
        sourceIndex++;
        i++;
      }

      _size = ( index - shift ) + s;

      if( _size < 0 )
      {
        _size = 0;
      }
    }

    /// <summary>
    /// Gives back the slot used, which equals Size before the add.
    /// </summary>
    internal int Add( Xceed.Pdf.Utils.LocalFont value )
    {
      if( _size >= _capacity )
      {
        Grow( );
      }

      _buffer[ _size ] = value;
      _size++;

      return _size - 1;
    }

    internal void Add( Xceed.Pdf.Utils.LocalFont[] buffer )
    {
      Add( buffer, 0, buffer.Length );
    }

    internal void Add( Xceed.Pdf.Utils.LocalFont[] buffer, int size )
    {
      Add( buffer, 0, size );
    }

    /// <summary>
    /// Copying stops at the source length: length 2, offset 0, size 5 adds two items.
    /// </summary>
    internal void Add( Xceed.Pdf.Utils.LocalFont[] buffer, int offset, int size )
    {
      int i = offset;
      int c = buffer.Length;

      if( c > offset + size )
      {
        c = offset + size;
      }

      while( ( _size + c - i ) > _capacity )
      {
        Grow( );
      }

      while( i < c )
      {
        _buffer[ _size ] = buffer[ i ];
        _size++;
        i++;
      }
    }

    internal void Insert( Xceed.Pdf.Utils.LocalFont value, int index )
    {
      if( index >= _size )
      {
        Add( value );
      }
      else
      {
        if( _size >= _capacity )
        {
          Grow( );
        }

        ShiftRight( index, 1 );
        _buffer[ index ] = value;
      }
    }

    internal void Insert( Xceed.Pdf.Utils.LocalFont[] buffer, int index )
    {
      Insert( buffer, 0, buffer.Length, index );
    }

    internal void Insert( Xceed.Pdf.Utils.LocalFont[] buffer, int size, int index )
    {
      Insert( buffer, 0, size, index );
    }

    internal void Insert( Xceed.Pdf.Utils.LocalFont[] buffer, int offset, int size, int index )
    {
      // At or past Size the items are appended instead, landing from Size onward.
      if( index >= _size )
      {
        Add( buffer, offset, size );
      }
      else
      {
        int i = offset;
        int d = buffer.Length;

        if( d > offset + size )
        {
          d = offset + size;
        }

        while( ( _size + d - i ) > _capacity )
        {
          Grow( );
        }

        ShiftRight( index, d - i );

        while( i < d )
        {
          _buffer[ index ] = buffer[ i ];
          index++;
          i++;
        }
      }
    }

    internal void Remove( int index )
    {
      ShiftLeft( index + 1, 1 );
    }

    internal void Remove( int index, int count )
    {
      ShiftLeft( index + count, count );
    }

    internal void Clear( )
    {
      int i = 0;

      while( i < _size )
      {
        _buffer[ i ] = null;
        i++;
      }

      _size = 0;
    }
  }

  // ############################################################################
  // ############################################################################

}
