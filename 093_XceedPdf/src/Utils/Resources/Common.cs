/*
 * Holds per-document records for fonts and images and a plain font state. FontLink ties a Font to
 * the name, size and style it was created from, and Equals compares those three. ImageLink pairs a
 * source string with an Image. FontLinkCollection and ImageLinkCollection are array-backed lists
 * with the same Add, Insert, Remove and Grow logic, where only the first Size slots of Buffer
 * count. ImageLinkCollection also offers a source lookup that matches the list only as of its last
 * UpdateHash call.
 */
using System;
using Xceed.Drawing;

namespace Xceed.Pdf.Utils.Resources
{
  using Font = Xceed.Drawing.Font;

  internal class FontLink
  {
    private string    _name;
    private float     _size;
    private FontStyle _style;
    private Font      _font;

    internal FontLink() : this( null, 0, new FontStyle(), null ) { }
    internal FontLink( string name, float size, FontStyle style, Font font )
    {
      _name  = name;
      _size  = size;
      _style = style;
      _font  = font;
    }

    internal string Name
    {
      get { return _name; } 
      set { _name = value; }
    }

    internal float Size
    {
      get { return _size; }
      set { _size = value; }
    }

    internal FontStyle Style
    {
      get { return _style; }
      set { _style = value; }
    }

    internal Font Font
    {
      get { return _font; }
      set { _font = value; }
    }

    internal bool Equals( string name, float size, FontStyle style )
    {
      // Size is compared exactly as a float and the name case-sensitively, so "Body" and "body"
      // are different links.
      if ( (_size == size) && (_style == style) && (_name.Equals( name ))) return true;

      return false;
    }
  }

  /// <summary>
  /// Buffer is the live array, and Grow replaces it, so a reference taken earlier misses later
  /// additions. The default capacity is 10.
  /// </summary>
  internal class FontLinkCollection
  {
    private FontLink[]  _buffer;
    private int         _size;
    private int         _capacity;
    private int         _growCapacity;

    internal FontLinkCollection() : this( 10 ) { }
    internal FontLinkCollection( int capacity )
    {
      _capacity     = capacity;
      _growCapacity = 0;
      _buffer       = new FontLink[capacity];
      _size         = 0;
    }

    internal FontLink[] Buffer { get { return _buffer; } }
    internal int Size { get { return _size; } }
    internal int GrowCapacity { get { return _growCapacity; } set { _growCapacity = value; } }

    /// <summary>
    /// Bounded by the array, not Size, so slots between Size and capacity can be read or written
    /// without an exception.
    /// </summary>
    internal FontLink this[int index] { get { return _buffer[index]; } set { _buffer[index] = value; } }

    /// <summary>
    /// Capacity doubles when GrowCapacity is 0, otherwise grows by that fixed step.
    /// </summary>
    private void Grow()
    {
      if ( _growCapacity == 0 )
        _capacity += Math.Max( _capacity, 1 );
      else
        _capacity += _growCapacity;

      FontLink[] newBuffer = new FontLink[_capacity];
      
      for ( int i=0; i<_size; i++ )
        newBuffer[i] = _buffer[i];

      _buffer = newBuffer;
    }

    /// <summary>
    /// Copies from the last item downward so nothing is overwritten before it moves, shifting each
    /// by shift and nulling the old slot. Room for _size+shift must already exist. With size 4,
    /// index 2, shift 1, slot 3 goes to 4, slot 2 goes to 3 and is left null, and size becomes 5.
    /// </summary>
    private void ShiftRight( int index, int shift )
    {
      int i=0;

      while ( _size-i > index )
      {
        i++;
        _buffer[_size+shift-i] = _buffer[_size-i];
        _buffer[_size-i]       = null;
      }

      _size += shift;
    }

    /// <summary>
    /// Pulls items from index onward down by shift and sets _size to index-shift plus the items
    /// moved. With size 5 and Remove(1), slots 2, 3 and 4 land on 1, 2 and 3, so the new size is
    /// 1+3 = 4.
    /// </summary>
    private void ShiftLeft( int index, int shift )
    {
      int destIndex   = index-shift;
      int sourceIndex = index;
      int i           = destIndex;
      int size        = 0;

      for ( ;i<_size; i++ )
      {
        if ( (destIndex >= 0) && (destIndex < _size) && (sourceIndex >= 0) && (sourceIndex < _size) )
        {
          _buffer[destIndex] = _buffer[sourceIndex];
          size++;
        }

        destIndex++;
        sourceIndex++;
      }

      _size = index-shift+size;

      if ( _size < 0 ) _size = 0;
    }

    internal int Add( FontLink value )
    {
      // Grow always adds at least one slot, so one check suffices.
      if ( _size >= _capacity ) Grow();

      _buffer[_size] = value;
      _size++;

      return _size-1;
    }

    internal void Add( FontLink[] buffer )
    {
      Add( buffer, 0, buffer.Length );
    }

    internal void Add( FontLink[] buffer, int size )
    {
      Add( buffer, 0, size );
    }

    internal void Add( FontLink[] buffer, int offset, int size )
    {
      int end     = offset;
      int docksEnd = buffer.Length;

      // The copy stops at the source end, so a length of 4, offset 1 and size 9 copies three
      // links.
      if ( docksEnd > offset+size ) docksEnd = offset+size;

      while ( _size+(docksEnd-end) > _capacity ) Grow();

      for ( ; end<docksEnd; end++ )
      {
        _buffer[_size] = buffer[end];
        _size++;
      }
    }

    internal void Insert( FontLink value, int index )
    {
      // An index at or past Size appends rather than leaving a gap.
      if ( index >= _size )
      {
        Add( value );
        return;
      }

      // Room is made first because ShiftRight writes one slot past the current end.
      if ( _size >= _capacity ) Grow();

      ShiftRight( index, 1 );
      _buffer[index] = value;
    }

    internal void Insert( FontLink[] buffer, int index )
    {
      Insert( buffer, 0, buffer.Length, index );
    }

    internal void Insert( FontLink[] buffer, int size, int index )
    {
      Insert( buffer, 0, size, index );
    }

    /// <summary>
    /// ShiftRight is given the count of items copied from the source, not the source end position.
    /// With offset 0 the two are the same.
    /// </summary>
    internal void Insert( FontLink[] buffer, int offset, int size, int index )
    {
      if ( index >= _size )
      {
        Add( buffer, offset, size );
        return;
      }

      int end      = offset;
      int docksEnd = buffer.Length;

      if ( docksEnd > offset+size ) docksEnd = offset+size;

      while ( _size+(docksEnd-end) > _capacity ) Grow();

      ShiftRight( index, docksEnd-end );

      for ( ; end<docksEnd; end++ )
      {
        _buffer[index] = buffer[end];
        index++;
      }
    }

    internal void Remove( int index )
    {
      ShiftLeft( index+1, 1 );
    }

    internal void Remove( int index, int count )
    {
      // If index+count passes Size, nothing moves and the list is cut to index.
      ShiftLeft( index+count, count );
    }

    internal void Clear()
    {
      // Nulls the used slots so the array no longer references the links, and keeps the current
      // capacity.
      for ( int i=0; i<_size; i++ )
        _buffer[i] = null;

      _size = 0;
    }
  }

  /// <summary>
  /// The default state has no name, size 0 and a transparent color.
  /// </summary>
  internal class FontState
  {
    private string _name;
    private float  _size;
    private Color  _color;

    internal FontState() : this( null, 0, Color.Transparent ) { }
    internal FontState( string name, float size, Color color )
    {
      _name  = name;
      _size  = size;
      _color = color;
    }

    internal string Name
    {
      get { return _name; }
      set { _name = value; }
    }

    internal float Size
    {
      get { return _size; }
      set { _size = value; }
    }

    internal Color Color
    {
      get { return _color; }
      set { _color = value; }
    }
  }

  internal class ImageLink
  {
    protected string _source;
    protected Image  _image;

    internal ImageLink()
    {
      // Starts empty, not null, so Equals on a new link compares against an empty string.
      _source = "";
      _image  = null;
    }

    internal string Source
    {
      get { return _source; }
      set { _source = value; }
    }

    internal Image Image
    {
      get { return _image; }
      set { _image = value; }
    }

    internal bool Equals( string source )
    {
      // A null source never matches; otherwise the comparison is case-sensitive and ordinal.
      if ( (_source != null) && (_source.Equals( source )) ) return true;

      return false;
    }
  }

  /// <summary>
  /// Same array list as FontLinkCollection, plus a lookup by Source.
  /// </summary>
  internal class ImageLinkCollection
  {
    private ImageLink[]             _buffer;
    private int                     _size;
    private int                     _capacity;
    private int                     _growCapacity;
    /// <summary>
    /// Stays null until UpdateHash runs, and Add, Insert and Remove do not update it.
    /// </summary>
    private System.Collections.Hashtable _hash;

    internal ImageLinkCollection() : this( 10 ) { }
    internal ImageLinkCollection( int capacity )
    {
      _capacity     = capacity;
      _growCapacity = 0;
      _buffer       = new ImageLink[capacity];
      _size         = 0;
      _hash         = null;
    }

    internal ImageLink[] Buffer { get { return _buffer; } }
    internal int Size { get { return _size; } }
    internal int GrowCapacity { get { return _growCapacity; } set { _growCapacity = value; } }

    internal ImageLink this[int index] { get { return _buffer[index]; } set { _buffer[index] = value; } }

    private void Grow()
    {
      if ( _growCapacity == 0 )
        _capacity += Math.Max( _capacity, 1 );
      else
        _capacity += _growCapacity;

      ImageLink[] newBuffer = new ImageLink[_capacity];
      
      for ( int i=0; i<_size; i++ )
        newBuffer[i] = _buffer[i];

      _buffer = newBuffer;
    }

    private void ShiftRight( int index, int shift )
    {
      int i=0;

      while ( _size-i > index )
      {
        i++;
        _buffer[_size+shift-i] = _buffer[_size-i];
        _buffer[_size-i]       = null;
      }

      _size += shift;
    }

    private void ShiftLeft( int index, int shift )
    {
      int destIndex   = index-shift;
      int sourceIndex = index;
      int i           = destIndex;
      int size        = 0;

      for ( ;i<_size; i++ )
      {
        if ( (destIndex >= 0) && (destIndex < _size) && (sourceIndex >= 0) && (sourceIndex < _size) )
        {
          _buffer[destIndex] = _buffer[sourceIndex];
          size++;
        }

        destIndex++;
        sourceIndex++;
      }

      _size = index-shift+size;

      if ( _size < 0 ) _size = 0;
    }

    internal int Add( ImageLink value )
    {
      if ( _size >= _capacity ) Grow();

      _buffer[_size] = value;
      _size++;

      return _size-1;
    }

    internal void Add( ImageLink[] buffer )
    {
      Add( buffer, 0, buffer.Length );
    }

    internal void Add( ImageLink[] buffer, int size )
    {
      Add( buffer, 0, size );
    }

    internal void Add( ImageLink[] buffer, int offset, int size )
    {
      int end     = offset;
      int docksEnd = buffer.Length;

      if ( docksEnd > offset+size ) docksEnd = offset+size;

      while ( _size+(docksEnd-end) > _capacity ) Grow();

      for ( ; end<docksEnd; end++ )
      {
        _buffer[_size] = buffer[end];
        _size++;
      }
    }

    internal void Insert( ImageLink value, int index )
    {
      if ( index >= _size )
      {
        Add( value );
        return;
      }

      if ( _size >= _capacity ) Grow();

      ShiftRight( index, 1 );
      _buffer[index] = value;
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
      if ( index >= _size )
      {
        Add( buffer, offset, size );
        return;
      }

      int end      = offset;
      int docksEnd = buffer.Length;

      if ( docksEnd > offset+size ) docksEnd = offset+size;

      while ( _size+(docksEnd-end) > _capacity ) Grow();

      ShiftRight( index, docksEnd-end );

      for ( ; end<docksEnd; end++ )
      {
        _buffer[index] = buffer[end];
        index++;
      }
    }

    internal void Remove( int index )
    {
      ShiftLeft( index+1, 1 );
    }

    internal void Remove( int index, int count )
    {
      ShiftLeft( index+count, count );
    }

    internal void Clear()
    {
      for ( int i=0; i<_size; i++ )
        _buffer[i] = null;

      _size = 0;
    }

    /// <summary>
    /// Keyed by exact Source text, without case folding. A later link with the same source replaces
    /// an earlier one, and links with a null source are skipped.
    /// </summary>
    internal void UpdateHash()
    {
      _hash = new System.Collections.Hashtable( 25 );

      for ( int i=0; i<_size; i++ )
      {
        ImageLink item = _buffer[i];

        if ( item.Source != null )
        {
          if ( !_hash.ContainsKey( item.Source ) )
            _hash.Add( item.Source, item );
          else
            _hash[item.Source] = item;
        }
      }
    }

    /// <summary>
    /// Returns null before the first UpdateHash or when the source was absent then. Once the hash
    /// exists, a null source makes the Hashtable throw ArgumentNullException.
    /// </summary>
    internal ImageLink HashItem( string source )
    {
      if ( _hash != null )
        return (ImageLink)_hash[source];

      return null;
    }
  }
}
