using System;

namespace Xceed.Pdf.Utils.Text
{
  /// <summary>
  /// Growable char buffer; only the first Size chars of Buffer are content, the rest are zero.
  /// </summary>
  internal class StringBuffer
  {
    internal StringBuffer() : this( 16 )
    {
    }

    internal StringBuffer( int capacity )
    {
      // At least one char, so doubling always grows the buffer.
      _buffer = new char[ Math.Max( capacity, 1 ) ];
      _size = 0;
    }

    internal char[] Buffer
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

    internal char this[ int index ]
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

    internal void Add( char ch )
    {
      if( _size >= _buffer.Length )
      {
        // Capacity doubles when full: 16, then 32, then 64.
        char[] temp = new char[ _buffer.Length * 2 ];

        System.Array.Copy( _buffer, temp, _size );
        _buffer = temp;
      }
      _buffer[ _size++ ] = ch;
    }

    internal void Add( string text )
    {
      if( text == null )
        return;
      for( int i = 0; i < text.Length; i++ )
        Add( text[ i ] );
    }

    internal void Remove( int index )
    {
      Remove( index, 1 );
    }

    internal void Remove( int index, int count )
    {
      // An index outside the content removes nothing. A count running past the end is cut to the
      // end.
      if( index < 0 || index >= _size )
        return;
      if( index + count > _size )
        count = _size - index;
      System.Array.Copy( _buffer, index + count, _buffer, index, _size - index - count );
      _size -= count;
      // The vacated tail is zeroed, so everything past Size in Buffer stays zero.
      for( int i = _size; i < _size + count; i++ )
        _buffer[ i ] = '\0';
    }

    internal void Clear()
    {
      for( int i = 0; i < _size; i++ )
        _buffer[ i ] = '\0';
      _size = 0;
    }

    public override string ToString()
    {
      return new string( _buffer, 0, _size );
    }

    private char[] _buffer;
    private int _size;
  }
}
