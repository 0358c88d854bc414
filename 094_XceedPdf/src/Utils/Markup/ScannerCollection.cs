/*
 * A growable array of Scanner references with append, insert and remove by index. Size counts the
 * used slots at the front of the array. Reader uses it to hold its entity scanners.
 */
using System;

namespace Xceed.Pdf.Utils.Markup
{
  internal class ScannerCollection
  {
    private Scanner[] _buffer = null;
    private int _size = 0;
    private int _capacity = 0;
    /// <summary>
    /// Extra slots added by each Grow; zero, the default, means the capacity doubles.
    /// </summary>
    private int _growCapacity = 0;


    internal ScannerCollection()
      : this( 10 )
    {
    }


    internal ScannerCollection( int capacity )
    {
      _capacity = capacity;
      _growCapacity = 0;

      _buffer = new Scanner[ capacity ];
      _size = 0;
    }


    internal Scanner[] Buffer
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


    internal Scanner this[ int index ]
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


    private void Grow()
    {
      // With no fixed step the capacity doubles, and Math.Max keeps a zero capacity from staying
      // zero: 10 becomes 20, and 0 becomes 1.
      if( _growCapacity == 0 )
        _capacity += Math.Max( _capacity, 1 );
      else
        _capacity += _growCapacity;

      Scanner[] temp = new Scanner[ _capacity ];

      for( int i = 0; i < _size; i++ )
      {
        temp[ i ] = _buffer[ i ];
      }

      _buffer = temp;
    }


    private void ShiftRight( int index, int shift )
    {
      int i = 0;
      // Walks from the last element down to index, moving each one shift slots right and nulling
      // its old slot. With size 3, index 1 and shift 1, the items at 1 and 2 move to 2 and 3, and
      // size becomes 4. The caller must have made room first.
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
      // Moves the elements from index onward down by shift slots, counting the copies; the new
      // size is index - shift + count. Removing at 1 from 5 items copies slots 2..4 to 1..3 and
      // sets size to 2 - 1 + 3 = 4.
      int target = index - shift;
      int current = index;

      int i = target;
      int count = 0;

      while( i < _size )
      {
        if( target >= 0 && target < _size
          && current >= 0 && current < _size )
        {
          _buffer[ target ] = _buffer[ current ];
          count++;
        }

        target++;
        current++;
        i++;
      }

      _size = index - shift + count;

      if( _size < 0 )
        _size = 0;
    }


    internal int Add( Scanner value )
    {
      if( _size >= _capacity )
      {
        Grow();
      }

      _buffer[ _size ] = value;
      _size++;

      return _size - 1;
    }


    internal void Add( Scanner[] buffer )
    {
      Add( buffer, 0, buffer.Length );
    }


    internal void Add( Scanner[] buffer, int size )
    {
      Add( buffer, 0, size );
    }


    internal void Add( Scanner[] buffer, int offset, int size )
    {
      int offset2 = offset;
      int length = buffer.Length;

      // Only elements up to offset + size, clipped to the source length, are copied, and Grow is
      // repeated until they fit.
      if( offset + size < length )
        length = offset + size;

      while( _size + length - offset2 > _capacity )
      {
        Grow();
      }

      while( offset2 < length )
      {
        _buffer[ _size ] = buffer[ offset2 ];
        _size++;

        offset2++;
      }
    }


    internal void Insert( Scanner value, int index )
    {
      // An index at or beyond Size appends instead.
      if( index >= _size )
      {
        Add( value );
        return;
      }

      if( _size >= _capacity )
      {
        Grow();
      }

      ShiftRight( index, 1 );

      _buffer[ index ] = value;
    }


    internal void Insert( Scanner[] buffer, int index )
    {
      Insert( buffer, 0, buffer.Length, index );
    }


    internal void Insert( Scanner[] buffer, int size, int index )
    {
      Insert( buffer, 0, size, index );
    }


    internal void Insert( Scanner[] buffer, int offset, int size, int index )
    {
      if( index >= _size )
      {
        Add( buffer, offset, size );
        return;
      }

      int offset2 = offset;
      int length = buffer.Length;

      if( offset + size < length )
        length = offset + size;

      while( _size + length - offset2 > _capacity )
      {
        Grow();
      }

      // Room for the whole block is opened at index before the elements are copied into it.
      ShiftRight( index, length - offset2 );

      while( offset2 < length )
      {
        _buffer[ index ] = buffer[ offset2 ];
        index++;

        offset2++;
      }
    }


    internal void Remove( int index )
    {
      ShiftLeft( index + 1, 1 );
    }


    internal void Remove( int index, int count )
    {
      // Removes the count elements starting at index.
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
  }
}
