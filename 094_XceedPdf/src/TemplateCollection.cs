/*
 * A growable array of Template items that keeps its elements in positions 0 to Size-1 of a backing
 * array that can be longer. Add appends and calls Grow when the array is full. Insert opens a gap
 * with ShiftRight and then fills it. Remove closes a gap with ShiftLeft. Size and capacity are the
 * state that every method shares.
 */
using System;

namespace Xceed.Pdf
{
  public class TemplateCollection
  {
    Template[] _buffer;
    int _size;
    int _capacity;
    /// <summary>
    /// When this is 0, Grow doubles the capacity. Otherwise Grow adds this fixed amount.
    /// </summary>
    int _growCapacity;

    internal TemplateCollection() : this( 10 )
    {
    }

    internal TemplateCollection( int capacity )
    {
      _capacity = capacity;
      _growCapacity = 0;
      _buffer = new Template[capacity];
      _size = 0;
    }

    /// <summary>
    /// Returns the backing array itself, whose length can be greater than Size.
    /// </summary>
    internal Template [] Buffer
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

    internal Template this[ int index ]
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
    /// Math.Max makes a capacity of 0 grow to 1 instead of staying 0. For example, 10 becomes 20
    /// when GrowCapacity is 0.
    /// </summary>
    void Grow()
    {
      if( _growCapacity == 0 )
        _capacity = _capacity + Math.Max( _capacity, 1 );
      else
        _capacity = _capacity + _growCapacity;

      Template[] tempBuffer = new Template[_capacity];

      for( int i = 0 ; i < _size ; ++i )
        tempBuffer[i] = _buffer[i];

      _buffer = tempBuffer;
    }

    /// <summary>
    /// Copies from the end backwards so no element is overwritten before it has moved, and nulls
    /// each source slot. For example, with Size 4, index 1 and shift 1, it moves 3 to 4, 2 to 3 and
    /// 1 to 2, leaving Size 5.
    /// </summary>
    void ShiftRight( int index, int shift )
    {
      int src = 0;

      while( _size - src > index )
      {         
        src++;
        _buffer[_size + shift - src] = _buffer[_size - src];
        _buffer[_size - src] = null;
      }

      _size += (shift);
    }

    /// <summary>
    /// Moves elements from src down to dest, counting only copies where both positions lie inside
    /// the current Size.
    /// </summary>
    void ShiftLeft( int index, int shift )
    {
      int dest = (index - shift);
      int src = index;
      int start = dest;
      int length = 0;

      for( ; start < _size ; ++start )
      {
        if( (dest >= 0) && (dest < _size) && (src >= 0) && (src < _size) )
        {
          _buffer[dest] = _buffer[src];
          length++;
        }

        dest++;
        src++;
      }

      // For example, with Size 5 and Remove(1, 2), the call becomes ShiftLeft(3, 2). It copies 3
      // to 1 and 4 to 2, so length is 2 and Size becomes 1 + 2 = 3.
      _size = index - shift + length;
      if( _size < 0 ) 
        _size = 0;
    }

    internal int Add( Template value )
    {
      if( _size >= _capacity )
        Grow();

      _buffer[_size] = value;
      _size++;

      return _size - 1;
    }

    internal void Add( Template [] buffer )
    {
      Add( buffer, 0, buffer.Length );
    }

    internal void Add( Template[] buffer, int size )
    {
      Add( buffer, 0, size );
    }

    internal void Add( Template[] buffer, int offset, int size )
    {
      int buffOffset = offset;
      int buffSize = buffer.Length;

      // Limits the end position to the source array's length, so copying stops at the array's end.
      if( buffSize > (offset + size) )
        buffSize = offset + size;

      //resize
      while( ( _size - offset + buffSize ) > _capacity )
        Grow();

      //add
      for( ; buffOffset < buffSize ; ++buffOffset )
      {
        _buffer[_size] = buffer[buffOffset];
        _size++;
      }
    }

    internal void Insert( Template value, int index )
    {
      if( index >= _size )
      {
        Add( value );
        return;
      }
      
      if( _size >= _capacity )
        Grow();

      // Can only run after the capacity check above, because it writes one slot past the current
      // Size.
      ShiftRight( index, 1 );

      _buffer[index] = value;
    }

    internal void Insert( Template [] buffer, int index )
    {
      Insert( buffer, 0, buffer.Length, index );
    }

    internal void Insert( Template[] buffer, int size, int index )
    {
      Insert( buffer, 0, size, index );
    }

    internal void Insert( Template[] buffer, int offset, int size, int index )
    {
      if( index >= _size )
      {
        Add( buffer, offset, size );
        return;
      }

      int buffOffset = offset;
      int buffSize = buffer.Length;

      if( buffSize > (offset + size) )
        buffSize = offset + size;

      //resize
      while( ( _size + buffSize - offset ) > _capacity )
        Grow();

      //shift to the right of _buffer
      ShiftRight( index, buffSize - offset );
      
      //add
      for( ; buffOffset < buffSize ; ++buffOffset )
      {
        // The gap opened by the shift holds buffSize - offset slots, one for each source item.
        _buffer[index] = buffer[buffOffset];
        index++;
      }
    }

    internal void Remove( int index )
    {
      ShiftLeft( index + 1, 1 );
    }

    internal void Remove( int index, int count )
    {
      // Passes the first position after the removed range, so ShiftLeft pulls everything after it
      // back by count.
      ShiftLeft( index + count, count );
    }

    internal void Clear()
    {
      for( int i = 0 ; i < _size ; ++i )
        _buffer[i] = null;

      _size = 0;
    }
  }
}
