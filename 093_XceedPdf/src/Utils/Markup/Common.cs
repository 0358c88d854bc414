/*
 * Defines the nodes and attributes that a markup reader builds, and the small scanners it feeds
 * one character at a time. AttributeCollection is an array-backed list that Add, Insert and Remove
 * reshuffle in place. Its by-name lookup only sees the state captured by the last UpdateHash call.
 * The Element subclasses fix their Type in their constructors. NameScanner and NumberScanner
 * report through flags inherited from Scanner, and NumberScanner's running value lasts until
 * Reset.
 */
using System;
using System.Collections;

namespace Xceed.Pdf.Utils.Markup
{
  internal class Attribute
  {
    private string _name;
    private string _value;

    internal Attribute() : this( null, null ) { }
    internal Attribute( string name ) : this( name, null ) { }
    internal Attribute( string name, string value )
    {
      _name  = name;
      _value = value; 
    }

    internal string Name
    {
      get { return _name; }
      set { _name = value; }
    }

    internal string Value
    {
      get { return _value; }
      set { _value = value; }
    }
  }

  /// <summary>
  /// Only the first Size slots of Buffer hold items, and the default starting capacity is 10.
  /// </summary>
  internal class AttributeCollection
  {
    private Attribute[]  _buffer;
    private int      _size;
    private int      _capacity;
    private int      _growCapacity;
    /// <summary>
    /// Stays null until UpdateHash runs, and Add, Insert and Remove do not keep it in step with the
    /// list.
    /// </summary>
    private Hashtable _hash;

    internal AttributeCollection() : this( 10 ) { }
    internal AttributeCollection( int capacity )
    {
      _capacity     = capacity;
      _growCapacity = 0;
      _buffer       = new Attribute[capacity];
      _size         = 0;
      _hash         = null;
    }

    internal Attribute[] Buffer { get { return _buffer; } }
    internal int Size { get { return _size; } }
    internal int GrowCapacity { get { return _growCapacity; } set { _growCapacity = value; } }

    /// <summary>
    /// Bounded only by the array, not by Size, so an index between Size and capacity does not
    /// throw.
    /// </summary>
    internal Attribute this[int index] { get { return _buffer[index]; } set { _buffer[index] = value; } }

    private void Grow()
    {
      // Doubling adds at least 1, so capacity 0 grows to 1, then 2, 4 and so on, while capacity 10
      // becomes 20.
      if ( _growCapacity == 0 )
        _capacity += Math.Max( _capacity, 1 );
      else
        _capacity += _growCapacity;

      Attribute[] newBuffer = new Attribute[_capacity];
      
      for ( int i=0; i<_size; i++ )
        newBuffer[i] = _buffer[i];

      _buffer = newBuffer;
    }

    /// <summary>
    /// Walks down from the last item so each item is copied before its slot is reused, moving it up
    /// by shift and nulling the old slot. The caller must already have room for _size+shift.
    /// Example: size 3, index 1, shift 2 moves slot 2 to 4 and slot 1 to 3, leaving 1 and 2 null
    /// and making size 5.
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
    /// Copies items from index onward down to index-shift and sets _size to index-shift plus the
    /// number copied. Example: size 6, index 3, shift 2 copies slots 3, 4 and 5 to 1, 2 and 3,
    /// giving size 4. If index is past the end, nothing moves and the list is cut to index-shift,
    /// with a negative result clamped to 0.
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

    internal int Add( Attribute value )
    {
      if ( _size >= _capacity ) Grow();

      _buffer[_size] = value;
      _size++;

      return _size-1;
    }

    internal void Add( Attribute[] buffer )
    {
      Add( buffer, 0, buffer.Length );
    }

    internal void Add( Attribute[] buffer, int size )
    {
      Add( buffer, 0, size );
    }

    internal void Add( Attribute[] buffer, int offset, int size )
    {
      int end     = offset;
      int docksEnd = buffer.Length;

      // The end is clamped to the source length, so a length of 5, offset 2 and size 10 copies 3
      // items.
      if ( docksEnd > offset+size ) docksEnd = offset+size;

      while ( _size+(docksEnd-end) > _capacity ) Grow();

      for ( ; end<docksEnd; end++ )
      {
        _buffer[_size] = buffer[end];
        _size++;
      }
    }

    internal void Insert( Attribute value, int index )
    {
      // Any index at or past Size appends, so the item lands at Size rather than at the given
      // index.
      if ( index >= _size )
      {
        Add( value );
        return;
      }

      if ( _size >= _capacity ) Grow();

      ShiftRight( index, 1 );
      _buffer[index] = value;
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
      if ( index >= _size )
      {
        Add( buffer, offset, size );
        return;
      }

      int end      = offset;
      int docksEnd = buffer.Length;

      if ( docksEnd > offset+size ) docksEnd = offset+size;

      while ( _size+(docksEnd-end) > _capacity ) Grow();

      // The gap equals the count actually taken from the source, and the loop below fills it left
      // to right.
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
      // If index+count runs past Size, the list is simply cut to index.
      ShiftLeft( index+count, count );
    }

    internal void Clear()
    {
      for ( int i=0; i<_size; i++ )
        _buffer[i] = null;

      _size = 0;
    }

    internal void UpdateHash()
    {
      _hash = new Hashtable( 25 );

      // Names are folded with ToLower, so lookups ignore case. A later attribute with the same
      // name replaces an earlier one, and attributes with a null name are skipped.
      for ( int i=0; i<_size; i++ )
      {
        Attribute item = _buffer[i];
        string    name = item.Name;

        if ( name != null )
        {
          name = name.ToLower();

          if ( !_hash.ContainsKey( name ) )
            _hash.Add( name, item );
          else
            _hash[name] = item;
        }
      }
    }

    internal Attribute HashItem( string name )
    {
      // Returns null for a null name, before the first UpdateHash, or when no attribute had that
      // name at the last UpdateHash.
      if ( name == null ) return null;

      name = name.ToLower();
    
      if ( _hash != null )
        return (Attribute)_hash[name];

      return null;
    }
  }

  internal class Comment : Element
  {
    private string _text;

    internal Comment() : this( null ) { }
    internal Comment( string text )
    {
      _type = ElementType.Comment;
      _text = text;
    }

    internal string Text
    {
      get { return _text; }
      set { _text = value; }
    }
  }

  internal class Content : Element
  {
    private string _text;

    internal Content() : this( null ) { }
    internal Content( string text )
    {
      _type = ElementType.Content;
      _text = text;
    }

    internal string Text
    {
      get { return _text; }
      set { _text = value; }
    }
  }

  internal class Declaration : Element
  {
    private string _content;

    internal Declaration() : this( null ) { }
    internal Declaration( string content )
    {
      _type    = ElementType.Declaration;
      _content = content;
    }

    internal string Content
    {
      get { return _content; }
      set { _content = value; }
    }
  }

  /// <summary>
  /// Base of the node types; each subclass sets _type in its constructor, and Type cannot be
  /// changed from outside.
  /// </summary>
  internal class Element
  {
    protected ElementType _type;

    internal Element()
    {
      _type = ElementType.Default;
    }

    internal ElementType Type { get { return _type; } }
  }

  internal class EndTag : Element
  {
    private string _name;

    internal EndTag() : this( null ) { }
    internal EndTag( string name )
    {
      _type = ElementType.EndTag;
      _name   = name;
    }

    internal string Name
    {
      get { return _name; }
      set { _name = value; }
    }
  }

  internal class Instruction : Element
  {
    private string _content;

    internal Instruction() : this( null ) { }
    internal Instruction( string content )
    {
      _type    = ElementType.Instruction;
      _content = content;
    }

    internal string Content
    {
      get { return _content; }
      set { _content = value; }
    }
  }

  internal class NameScanner : Scanner
  {
    private string _name;

    internal NameScanner() : this( null, ' ' ) { }
    internal NameScanner( string name, char ch ) : base()
    {
      _name = name;
      _ch   = ch;
    }

    internal string Name
    {
      get { return _name; }
      set { _name = value; }
    }

    /// <summary>
    /// Checks one character of _name per call. A match stays active, and the match that completes
    /// the name sets accepted. A mismatch clears both flags, and later calls do nothing while
    /// inactive. With name "ab", 'a' keeps it active and 'b' accepts it.
    /// </summary>
    internal override void Process( char ch )
    {
      if ( _active )
      {
        _active   = false;
        _accepted = false;

        char testch = _name[_position];
        _position++;

        if ( ch == testch )
        {
          if ( _position == _name.Length )
          {
            _accepted = true;
            return;
          }

          _active = true;
        }
      }
    }
  }

  internal class NumberScanner : Scanner
  {
    private int _value;

    internal NumberScanner() : base()
    {
      _value = 0;
    }

    /// <summary>
    /// Takes an optional '#' at position 0, then digits, then ';' at position 2 or later. "#65;"
    /// builds 65 and sets _ch to (char)65 and accepted, and "12;" is accepted too. A ';' at
    /// position 0 or 1, or any other character, ends the scan unaccepted.
    /// </summary>
    internal override void Process( char ch )
    {
      if ( _active )
      {
        _active   = false;
        _accepted = false;

        if ( (_position == 0) && (ch == '#') )
          _active = true;

        if ( Char.IsDigit( ch ) )
        {
          _value *= 10;
          _value += Xceed.Pdf.Utils.Misc.Converter.ToDigit( ch, 10 );

          _active = true;
        }

        if ( (_position > 1) && (ch == ';') )
        {
          _ch       = (char)_value;
          _accepted = true;
        }

        _position++;
      }
    }

    /// <summary>
    /// Clears _value and _ch first, since Process only ever adds to the running value.
    /// </summary>
    internal override void Reset()
    {
      _ch    = ' ';
      _value = 0;

      base.Reset();
    }
  }
}
