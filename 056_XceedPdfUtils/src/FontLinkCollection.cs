/*
 * Keeps FontLink objects in a growable array, where Size counts the used slots from the front. Add
 * appends at Size and grows the array when it is full. Insert shifts the tail right to open a gap,
 * and Remove shifts it left to close one. Buffer hands out the backing array itself, whose length
 * is the capacity.
 */
using System;

namespace Xceed.Pdf.Utils
{
  public class FontLinkCollection
  {
    private FontLink[] _buffer;
    private int _size;
    private int _capacity;
    /// <summary>
    /// Zero means capacity doubles on each grow; any other value is added as a fixed step.
    /// </summary>
    private int _growCapacity;

    public FontLinkCollection() : this( 10 )
    {}

    public FontLinkCollection( int capacity )
    {
      _capacity = capacity;
      _growCapacity = 0;
      _buffer = new FontLink[ capacity ];
      _size = 0;
    }

    public FontLink[] Buffer
    {
      get
      {
        return( _buffer );
      }
    }

    public int Size
    {
      get
      {
        return( _size );
      }
    }

    public int GrowCapacity
    {
      get
      {
        return( _growCapacity );
      }
      set
      {
        _growCapacity = value;
      }
    }

    /// <summary>
    /// Bounds are checked only against the array, so indexes between Size and capacity read or
    /// write unused slots.
    /// </summary>
    public FontLink this[ int index ]
    {
      get
      {
        return( _buffer[ index ] );
      }
      set
      {
        _buffer[ index ] = value;
      }
    }

    private void Grow()
    {
      if( _growCapacity == 0 ) 
        _capacity += Math.Max( _capacity, 1 );
      else 
        _capacity += _growCapacity;

      FontLink[] buffer = new FontLink[ _capacity ];
      for( int i = 0; i < _size; i++ )
        buffer[ i ] = _buffer[ i ];

      _buffer = buffer;
    }

    private void ShiftRight( int index, int shift )
    {
      int i = 0;

      // Walks from the last element back to index, so no element is overwritten before it is
      // moved. With Size 3, index 1 and shift 2, element 2 goes to slot 4 and element 1 to slot 3.
      // The caller must grow the array first.
      while( ( _size - i ) > index )
      {
        i ++;
        _buffer[ _size + shift - i ] = _buffer[ _size - i ];
        _buffer[ _size - i ] = null;
      }

      _size += shift;
    }

    private void ShiftLeft( int index, int shift )
    {
      int dst = index - shift;
      int src = index;
      int nb = 0;

      for( int i = dst; i < _size; i++ )
      {
        if( ( dst >= 0 ) && ( dst < _size ) && ( src >= 0 ) && ( src < _size ) )
        {
          _buffer[ dst ] = _buffer[ src ];
          nb ++;
        }

        dst ++;
        src ++;
      }


      // Size becomes the start of the closed gap plus the number of elements copied. Remove(1) on
      // four items copies two and leaves 3. A range that runs past the end leaves only the items
      // before it.
      _size = index - shift + nb;

      if( _size < 0 )
        _size = 0;
    }

    public int Add( FontLink value )
    {
      if( _size >= _capacity )
        Grow();

      _buffer[ _size ] = value;
      _size ++;

      return( _size - 1 );
    }

    public void Add( FontLink[] buffer )
    {
      Add( buffer, 0, buffer.Length );
    }

    public void Add( FontLink[] buffer, int size )
    {
      Add( buffer, 0, size );
    }

    public void Add( FontLink[] buffer, int offset, int size )
    {
      int src = offset;
      int n = buffer.Length;

      // Clamps the end of the source range to the array length, so a size beyond the array copies
      // only the elements that exist.
      if( n > ( offset + size ) )
        n = offset + size;

      while( ( _size + n - src ) > _capacity )
        Grow();

      while( src < n )
      {
        _buffer[ _size ] = buffer[ src ];

        _size ++; 
        src ++; 
      }                
    }

    public void Insert( FontLink value, int index )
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

    public void Insert( FontLink[] buffer, int index )
    {
      Insert( buffer, 0, buffer.Length, index );
    }

    public void Insert( FontLink[] buffer, int size, int index )
    {
      Insert( buffer, 0, size, index );
    }

    public void Insert( FontLink[] buffer, int offset, int size, int index )
    {
      if( index >= _size )
      {
        Add( buffer, offset, size );
        return;
      }

      int src = offset;
      int n = buffer.Length;

      if( n > ( offset + size ) )
        n = offset + size;

      while( ( _size + n - src ) > _capacity )
        Grow();

      if( n > src )
        ShiftRight( index, n - src );

      while( src < n )
      {
        _buffer[ index ] = buffer[ src ];

        index ++;
        src ++;
      }            
    }

    public void Remove( int index )
    {
      ShiftLeft( index + 1, 1 );
    }

    public void Remove( int index, int count )
    {
      ShiftLeft( index + count, count );
    }

    /// <summary>
    /// Nulls the used slots so the removed links can be collected; the capacity stays the same.
    /// </summary>
    public void Clear()
    {
      for( int i = 0; i < _size; i++ )
        _buffer[ i ] = null;

      _size = 0;
    }
  }
}
