/*
 ########################################################################################################################################
 ################################################################################ Attribute Collection ##################################
*/
using System;
using System.Collections;

namespace Xceed.Pdf.Utils.Markup
{
	internal class AttributeCollection
	{
    #region Constructors

    /// <summary>
    /// Starts with room for 10 entries.
    /// </summary>
    internal AttributeCollection() : this( 10 )
    {
    }

    internal AttributeCollection( int capacity )
    {
      _capacity = capacity;
      _growCapacity = 0;
      _buffer = new Attribute[ capacity ];
      _size = 0;
      // No lookup table exists until UpdateHash runs, so HashItem returns null before then.
      _hash = null;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Returns the backing array itself, whose length is the capacity. Only the first Size slots
    /// belong to the collection. Grow swaps in a new array, so a reference taken earlier stops
    /// seeing later changes.
    /// </summary>
    internal Attribute[] Buffer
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
    /// Zero makes Grow double the capacity; any other value is added as a fixed step each time.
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
    /// Bounds are checked only against the backing array, not against Size.
    /// </summary>
    internal Attribute this[ int index ]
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
        // Doubling: 10 becomes 20. The Max keeps a capacity of 0 from staying at 0, so it becomes
        // 1.
        _capacity += Math.Max( _capacity, 1 );
      }
      else
      {
        _capacity += _growCapacity;
      }

      Attribute[] tempBuffer = new Attribute[ _capacity ];

      for( int index = 0; index < _size; index++ )
      {
        tempBuffer[ index ] = _buffer[ index ];
      }

      _buffer = tempBuffer;
    }

    /// <summary>
    /// Moves entries index..Size-1 up by shift slots and nulls each vacated slot, working from the
    /// end so nothing is overwritten before it moves. The caller must make room first. Example:
    /// Size 3, index 1, shift 2 moves slot 2 to 4 and slot 1 to 3, leaving slots 1 and 2 empty and
    /// Size 5.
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
    /// Copies each entry from index onward down by shift slots, skipping pairs outside 0..Size-1,
    /// then sets Size to the kept prefix plus the copies. Example: Size 5 with ShiftLeft(3,1)
    /// copies 3 to 2 and 4 to 3, giving Size 4; ShiftLeft(7,3) copies nothing and gives Size 4.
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
    /// Returns the index where the value was stored.
    /// </summary>
    internal int Add( Attribute value )
    {
      if( _size >= _capacity )
      {
        Grow();
      }

      _buffer[ _size ] = value;
      _size++;

      return _size - 1;
    }

    internal void Add( Attribute[] buffer )
    {
      Add( buffer, 0, buffer.Length );
    }

    internal void Add( Attribute[] buffer, int size )
    {
      Add( buffer, 0, size );
    }

    /// <summary>
    /// The copied range stops at offset+size or at the end of the source array, whichever comes
    /// first. For example, length 5, offset 2 and size 10 copies 3 entries.
    /// </summary>
    internal void Add( Attribute[] buffer, int offset, int size )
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
    /// An index at or past Size appends instead. Otherwise the array grows when full, because
    /// ShiftRight writes one slot past the current end.
    /// </summary>
    internal void Insert( Attribute value, int index )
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

    internal void Insert( Attribute[] buffer, int index )
    {
      Insert( buffer, 0, buffer.Length, index );
    }

    internal void Insert( Attribute[] buffer, int size, int index )
    {
      Insert( buffer, 0, size, index );
    }

    internal void Insert( Attribute[] buffer, int offset, int size, int index )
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
      
      // Opens a gap of b-a slots at index, which the loop fills in source order.
      ShiftRight( index, b - a );

      for( ; a < b; a++ )
      {
        _buffer[ index ] = buffer[ a ];
        index++;
      }
    }

    /// <summary>
    /// Shifting from index+1 down by one overwrites the entry at index.
    /// </summary>
    internal void Remove( int index )
    {
      ShiftLeft( index + 1, 1 );
    }

		/// <summary>
		/// A range running past the end removes only up to the end.
		/// </summary>
		internal void Remove( int index, int count )
		{
			ShiftLeft( index + count, count );
		}

    /// <summary>
    /// Nulls the used slots but keeps the capacity and the lookup table.
    /// </summary>
    internal void Clear()
    {
      for( int i = 0; i < _size; i++ )
      {
        _buffer[ i ] = null;
      }

      _size = 0;
    }

    /// <summary>
    /// Keys are lower-cased Names. Null names are skipped, and a later duplicate replaces an
    /// earlier one. A null slot below Size throws here. Later edits are not seen until this runs
    /// again.
    /// </summary>
    internal void UpdateHash()
    {
      _hash = new System.Collections.Hashtable( 25 );

      for( int i = 0; i < _size; i++ )
      {
        Attribute attribute = _buffer[ i ];
        string sKey = attribute.Name;
        if( sKey != null )
        {
          sKey = sKey.ToLower();
          if( !_hash.ContainsKey( sKey ) )
          {
            _hash.Add( sKey, attribute );
          }
          else
          {
            _hash[ sKey ] = attribute;
          }
        }
      }
    }

    /// <summary>
    /// Lower-cases the name to match UpdateHash's keys. Returns null for a null name, before
    /// UpdateHash, or when nothing matches.
    /// </summary>
    internal Attribute HashItem( string name )
    {
      if( name == null )
      {
        return null;
      }

      name = name.ToLower();
      if( _hash != null )
      {
        return (Attribute)_hash[ name ];
      }

      return null;
    }

    #endregion

    #region Private Fields

    private Attribute[] _buffer;
    private int _size;
    private int _capacity;
    private int _growCapacity;
    private System.Collections.Hashtable _hash;

    #endregion
  }
}
