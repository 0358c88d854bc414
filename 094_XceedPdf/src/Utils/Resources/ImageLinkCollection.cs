/*
 ############################################################# Image Link Collection ###################################################
*/
using System;
using System.Collections;

namespace Xceed.Pdf.Utils.Resources
{
	/// <summary>
	/// Growable array of ImageLink values kept in insertion order, plus a lookup by Source that
	/// holds only what was present at the last UpdateHash call.
	/// </summary>
	internal class ImageLinkCollection
  {
    #region Constructors

    /// <summary>
    /// Starts with room for 10 entries.
    /// </summary>
    internal ImageLinkCollection() : this( 10 )
    {
    }

    internal ImageLinkCollection( int capacity )
    {
      _capacity = capacity;
      _growCapacity = 0;
      _buffer = new ImageLink[ capacity ];
      _size = 0;
      // HashItem returns null until UpdateHash builds the table.
      _hash = null;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Returns the backing array itself, sized to the capacity, of which only the first Size slots
    /// belong to the collection. Grow replaces it, so a reference held across growth goes stale.
    /// </summary>
    internal ImageLink[] Buffer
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
    /// Zero makes Grow double the capacity; a nonzero value is added on each growth.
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
    /// Index is checked against the array length, not Size.
    /// </summary>
    internal ImageLink this[ int index ]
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
        // Doubling: 10 becomes 20, and the Max lifts a capacity of 0 to 1.
        _capacity += Math.Max( _capacity, 1 );
      }
      else
      {
        _capacity += _growCapacity;
      }

      ImageLink[] tempBuffer = new ImageLink[ _capacity ];

      for( int index = 0; index < _size; index++ )
      {
        tempBuffer[ index ] = _buffer[ index ];
      }

      _buffer = tempBuffer;
    }

    /// <summary>
    /// Shifts entries index..Size-1 up by shift from the end down, nulling vacated slots. The
    /// caller ensures capacity. Example: Size 4, index 2, shift 1 moves 3 to 4 and 2 to 3, giving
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
    /// Copies later entries down by shift, ignoring out-of-range pairs, and sets Size to
    /// index-shift plus the copies made, never below 0. Example: Size 3 with ShiftLeft(1,1) copies
    /// 1 to 0 and 2 to 1, giving Size 2.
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
    /// Returns the position of the added entry.
    /// </summary>
    internal int Add( ImageLink value )
    {
      if( _size >= _capacity )
      {
        Grow();
      }

      _buffer[ _size ] = value;
      _size++;

      return _size - 1;
    }

    internal void Add( ImageLink[] buffer )
    {
      Add( buffer, 0, buffer.Length );
    }

    internal void Add( ImageLink[] buffer, int size )
    {
      Add( buffer, 0, size );
    }

    /// <summary>
    /// The range is clipped to the end of the source array: length 4, offset 1, size 9 copies 3
    /// entries.
    /// </summary>
    internal void Add( ImageLink[] buffer, int offset, int size )
    {
      int a = offset;
      int b = buffer.Length;
      if( offset + size < buffer.Length )
      {
        b = offset + size;
      }

      // guarantees we have enough space
      while( _size + b - a > _capacity )
        Grow();

      for( ; a < b; a++ )
      {
        _buffer[ _size ] = buffer[ a ];
        _size++;
      }
    }

    /// <summary>
    /// Indexes at or past Size append. Otherwise the array grows when full because ShiftRight
    /// writes one past the end.
    /// </summary>
    internal void Insert( ImageLink value, int index )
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

    internal void Insert( ImageLink[] buffer, int index )
    {
      Insert( buffer, 0, buffer.Length, index );
    }

    internal void Insert( ImageLink[] buffer, int size, int index )
    {
      Insert( buffer, 0, size, index );
    }

    internal void Insert( ImageLink[] buffer, int offset, int size, int index )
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

      // guarantees we have enough space
      while( _size + b - a > _capacity )
        Grow();

      // Opens b-a empty slots at index that the loop fills in source order.
      ShiftRight( index, b - a );

      for( ; a < b; a++ )
      {
        _buffer[ index ] = buffer[ a ];
        index++;
      }
    }

    /// <summary>
    /// Pulls later entries down one slot over the entry at index.
    /// </summary>
    internal void Remove( int index )
    {
      ShiftLeft( index + 1, 1 );
    }

		/// <summary>
		/// A count reaching past the end removes only up to Size.
		/// </summary>
		internal void Remove( int index, int count )
		{
			ShiftLeft( index + count, count );
		}

    /// <summary>
    /// Nulls the used slots. Capacity and the lookup table are left as they are.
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
    /// Keyed by Source exactly as stored, so case matters. Entries with a null Source are skipped,
    /// a later duplicate replaces an earlier one, and a null slot below Size throws.
    /// </summary>
    internal void UpdateHash()
    {
      _hash = new System.Collections.Hashtable( 25 );

      for( int i = 0; i < _size; i++ )
      {
        ImageLink ImageLink = _buffer[ i ];
        if( ImageLink.Source != null )
        {
          if( !_hash.ContainsKey( ImageLink.Source ) )
          {
            _hash.Add( ImageLink.Source, ImageLink );
          }
          else
          {
            _hash[ ImageLink.Source ] = ImageLink;
          }
        }
      }
    }

    /// <summary>
    /// No case folding here, unlike the markup attribute lookup. Returns null before UpdateHash or
    /// on no match; once the table exists, a null source makes the Hashtable indexer throw.
    /// </summary>
    internal ImageLink HashItem( string source )
    {
      if( _hash != null )
      {
        return (ImageLink)_hash[ source ];
      }

      return null;
    }

    #endregion

    #region Private Fields

    private ImageLink[] _buffer;
    private int _size;
    private int _capacity;
    private int _growCapacity;
    private System.Collections.Hashtable _hash;

    #endregion
  }
}
