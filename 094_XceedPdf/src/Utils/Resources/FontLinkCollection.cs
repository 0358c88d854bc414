/*
 ############################################################# Font Link Collection ####################################################
*/
using System;

namespace Xceed.Pdf.Utils.Resources
{
	/// <summary>
	/// Growable array of FontLink values kept in insertion order, with explicit insert, remove and
	/// clear operations.
	/// </summary>
	internal class FontLinkCollection
  {
    #region Constructors

    /// <summary>
    /// Starts with room for 10 entries.
    /// </summary>
    internal FontLinkCollection() : this( 10 )
    {
    }

    internal FontLinkCollection( int capacity )
    {
      _capacity = capacity;
      _growCapacity = 0;
      _buffer = new FontLink[ capacity ];
      _size = 0;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Exposes the backing array itself, sized to the capacity, of which only the first Size slots
    /// count. Grow replaces the array, so an older reference goes stale.
    /// </summary>
    internal FontLink[] Buffer
    {
      get
      { return _buffer; }
    }

    internal int Size
    {
      get
      { return _size; }
    }

    /// <summary>
    /// Zero means double on growth; any other value is the fixed number of slots added.
    /// </summary>
    internal int GrowCapacity
    {
      get
      { return _growCapacity; }
      set
      { _growCapacity = value; }
    }

    #endregion

    #region Indexers

    /// <summary>
    /// Only the array bounds are checked, not Size.
    /// </summary>
    internal FontLink this[ int index ]
    {
      get
      { return _buffer[index]; }
      set
      { _buffer[index] = value; }
    }

    #endregion

    #region Private Methods

    private void Grow()
    {
      if( _growCapacity == 0 )
      {
        // Doubles the capacity, for example 10 to 20. The Max turns a capacity of 0 into 1.
        _capacity += Math.Max( _capacity, 1 );
      }
      else
      {
        _capacity += _growCapacity;
      }

      FontLink[] tempBuffer = new FontLink[ _capacity ];

      for( int index = 0; index < _size; index++ )
      {
        tempBuffer[ index ] = _buffer[ index ];
      }

      _buffer = tempBuffer;
    }

    /// <summary>
    /// Moves entries from index up by shift, last first, nulling each old slot. Example: Size 2,
    /// index 0, shift 1 moves slot 1 to 2 and slot 0 to 1, giving Size 3.
    /// </summary>
    private void ShiftRight( int index, int shift )
    {
      int count = 0;

      while( _size - count > index )
      {
        ++count;
        _buffer[ _size + shift - count ] = _buffer[ _size - count ];
        _buffer[ _size - count ] = null;
      }

      _size += shift;
    }

    /// <summary>
    /// Copies entries down by shift, skipping out-of-range pairs, and sets Size to index-shift plus
    /// the number copied, clamped at 0. Example: Size 4 with ShiftLeft(2,1) copies 2 to 1 and 3 to
    /// 2, giving Size 3.
    /// </summary>
    private void ShiftLeft( int index, int shift )
    {
      int f = index - shift;
      int t = index;
      int i = f;
      int c = 0;
      for( ; i < _size; i++ )
      {
        if( f >= 0 && f < _size && t >= 0 && t < _size )
        {
          _buffer[ f ] = _buffer[ t ];
          c++;
        }
        f++;
        t++;
      }
      _size = index - shift + c;
      if( _size < 0 )
        _size = 0;
    }
    #endregion

    #region Collection Management

    /// <summary>
    /// Returns the slot index of the new entry.
    /// </summary>
    internal int Add( FontLink value )
    {
      if( _size >= _capacity )
      {
        Grow();
      }

      _buffer[ _size ] = value;
      _size++;

      return _size - 1;
    }

    internal void Add( FontLink[] buffer )
    {
      Add( buffer, 0, buffer.Length );
    }

    internal void Add( FontLink[] buffer, int size )
    {
      Add( buffer, 0, size );
    }

    /// <summary>
    /// Copies from offset up to offset+size or the end of the source array, whichever is smaller.
    /// </summary>
    internal void Add( FontLink[] buffer, int offset, int size )
    {
      int a = offset;
      int b = buffer.Length;
      if( offset + size < buffer.Length )
      {
        b = offset + size;
      }

      // guarantees we have enough space;
      while( _size + b - a > _capacity )
        Grow();

      for( ; a < b; a++ )
      {
        _buffer[ _size ] = buffer[ a ];
        _size++;
      }
    }

    /// <summary>
    /// Appends when index is at or past Size. Growing first matters because ShiftRight writes at
    /// Size.
    /// </summary>
    internal void Insert( FontLink value, int index )
    {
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

    internal void Insert( FontLink[] buffer, int index )
    {
      Insert( buffer, 0, buffer.Length, index );
    }

    internal void Insert( FontLink[] buffer, int size, int index )
    {
      Insert( buffer, 0, size, index );
    }

    internal void Insert( FontLink[] buffer, int offset, int size, int index )
    {
      if( index >= _size )
      {
        Add( buffer, offset, size );
        return;
      }

      int a = offset;
      int b = buffer.Length;
      if( offset + size < buffer.Length )
      {
        b = offset + size;
      }

      while( _size + b - a > _capacity )
        Grow();

      // Makes a gap of b-a slots at index for the loop to fill.
      ShiftRight( index, b - a );

      for( ; a < b; a++ )
      {
        _buffer[ index ] = buffer[ a ];
        index++;
      }
    }

    /// <summary>
    /// Overwrites the entry at index by pulling later entries down one slot.
    /// </summary>
    internal void Remove( int index )
    {
      ShiftLeft( index + 1, 1 );
    }

		/// <summary>
		/// Ranges past the end are cut off at Size.
		/// </summary>
		internal void Remove( int index, int count )
		{
			ShiftLeft( index + count, count );
		}

    /// <summary>
    /// Keeps the capacity and nulls only the used slots.
    /// </summary>
    internal void Clear()
    {
      for( int i = 0; i < _size; i++ )
      {
        _buffer[ i ] = null;
      }

      _size = 0;
    }

    #endregion

    #region Private Fields

    private FontLink[] _buffer;
    private int _size;
    private int _capacity;
    private int _growCapacity;

    #endregion
  }
}
