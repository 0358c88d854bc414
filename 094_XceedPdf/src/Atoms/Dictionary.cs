/*
 * Writes a PDF dictionary: key-value entries between double angle brackets, where each entry
 * writes its Name key, a space and its value atom. EntryCollection stores the entries in order in
 * a growable array, with Add and Insert overloads that can also build an Entry from a key and a
 * value. WrapBound controls where line feeds go between entries.
 */
using System;

using Xceed.Pdf.Utils;

namespace Xceed.Pdf.Atoms
{
  public class Dictionary : Atom
  {
    internal Dictionary()
    {
      _content = new EntryCollection();
      _wrapBound = 0;
    }

    #region Internal Properties

    internal EntryCollection Content
    {
      get
      {
        return _content;
      }
    }

    internal int WrapBound
    {
      get
      {
        return _wrapBound;
      }
      set
      {
        _wrapBound = value;
      }
    }

    #endregion

    #region Internal Methods

    /// <summary>
    /// Unlike the array writer, a line feed follows every WrapBound-th entry, the last one
    /// included. WrapBound 1 writes "&lt;&lt;\nk1 v1\nk2 v2\n&gt;&gt;", and WrapBound 2 with three
    /// entries writes "&lt;&lt; e1 e2\ne3 &gt;&gt;". With WrapBound 0, entries are separated by
    /// single spaces.
    /// </summary>
    internal override void Write( IOutputStream stream )
    {
      if( _wrapBound == 1 )
      {
        stream.Write( "<<" );
        stream.Write( StreamHelper.LF );
      }
      else
        stream.Write( "<< " );

      for( int i = 0, count = _content.Size; i < count; ++i )
      {
        _content[i].Write( stream );

        // -- Wrap formatting
        if( _wrapBound > 0 )
        {
          if( ( i + 1 ) % _wrapBound == 0 )
            stream.Write( StreamHelper.LF );
          else
          {
            if( i < count - 1 )
              stream.Write( " " );
          }
        }
        else
        {
          if( i < count - 1 )
            stream.Write( " " );
        }
      }

      if( _wrapBound == 1 )
        stream.Write( ">>" );
      else
        stream.Write( " >>" );
    }

    #endregion

    #region Internal Classes

    internal class Entry : Atom
    {
      internal Entry() : this( null, null )
      {
      }

      /// <summary>
      /// Takes over the other entry's key and value references, so both entries point at the same
      /// Name and Atom objects.
      /// </summary>
      internal Entry( Dictionary.Entry entry ) : this( entry.Key, entry.Value )
      {
      }

      internal Entry( Name key, Atom value )
      {
        _key = key;
        _value = value;
      }

      #region Internal Properties

      internal Name Key
      {
        get
        {
          return _key;
        }
        set
        {
          _key = value;
        }
      }

      internal Atom Value
      {
        get
        {
          return _value;
        }
        set
        {
          _value = value;
        }
      }

      #endregion

      #region Internal Methods

      /// <summary>
      /// An entry missing its key or its value writes nothing, yet the dictionary writer still
      /// emits the separator around it.
      /// </summary>
      internal override void Write( IOutputStream stream )
      {
        if( ( _key != null ) && ( _value != null ) )
        {
          _key.Write( stream );
          stream.Write( " " );
          _value.Write( stream );
        }
      }

      #endregion

      #region Private Members

      private Name _key;
      private Atom _value;

      #endregion
    }

    /// <summary>
    /// Stores entries in order. Size counts the used front slots of the backing array, and Grow
    /// replaces that array with a larger one when an Add or Insert would overflow it.
    /// </summary>
    internal class EntryCollection
    {
      internal EntryCollection() : this( 10 )
      {
      }

      internal EntryCollection( int capacity )
      {
        _capacity = capacity;
        _growCapacity = 0;
        _buffer = new Entry[capacity];
        _size = 0;
      }

      #region Internal Properties

      internal Entry[] Buffer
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

      #endregion

      #region Internal Indexers

      internal Entry this[int index]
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

      #endregion

      #region Internal Methods

      internal int Add( Entry value )
      {
        if( _size >= _capacity )
          Grow();

        _buffer[_size] = value;
        ++_size;

        return _size - 1;
      }

      /// <summary>
      /// Wraps key and value in a new Entry and returns the index it was stored at, which is the
      /// old Size.
      /// </summary>
      internal int Add( Name key, Atom value )
      {
        Entry entry = new Entry( key, value );

        return this.Add( entry );
      }

      internal void Add( Entry[] buffer )
      {
        this.Add( buffer, 0, buffer.Length );
      }

      internal void Add( Entry[] buffer, int size )
      {
        this.Add( buffer, 0, size );
      }

      /// <summary>
      /// Copies from buffer[offset] up to the smaller of offset + size and buffer.Length, so a
      /// 5-item buffer with offset 3 and size 4 adds only items 3 and 4.
      /// </summary>
      internal void Add( Entry[] buffer, int offset, int size )
      {
        int count = offset;
        int toExclude = buffer.Length;

        if( toExclude > offset + size )
          toExclude = offset + size;

        while( _size + toExclude - count > _capacity )
          Grow();

        while( count < toExclude )
        {
          _buffer[_size] = buffer[count];
          ++_size;
          ++count;
        }
      }

      /// <summary>
      /// An index at or past Size appends. Otherwise capacity is checked first, because ShiftRight
      /// moves the last entry one slot further.
      /// </summary>
      internal void Insert( Entry value, int index )
      {
        if( index >= _size )
        {
          this.Add( value );
          return;
        }

        if( _size >= _capacity )
          Grow();
        this.ShiftRight( index, 1 );

        _buffer[index] = value;
      }

      internal void Insert( Name key, Atom value, int index )
      {
        Entry entry = new Entry( key, value );

        this.Insert( entry, index );
      }

      internal void Insert( Entry[] buffer, int index )
      {
        this.Insert( buffer, 0, buffer.Length, index );
      }

      internal void Insert( Entry[] buffer, int size, int index )
      {
        this.Insert( buffer, 0, size, index );
      }

      /// <summary>
      /// Grows until every new entry fits, opens a gap of that many slots at index, then fills the
      /// gap in order.
      /// </summary>
      internal void Insert( Entry[] buffer, int offset, int size, int index )
      {
        if( index >= _size )
        {
          this.Add( buffer, offset, size );
          return;
        }

        int count = offset;
        int toExclude = buffer.Length;

        if( toExclude > offset + size )
          toExclude = offset + size;

        while( _size + toExclude - count > _capacity )
          Grow();

        this.ShiftRight( index, toExclude - count );

        while( count < toExclude )
        {
          _buffer[index] = buffer[count];
          ++index;
          ++count;
        }
      }

      internal void Remove( int index )
      {
        this.ShiftLeft( index + 1, 1 );
      }

      /// <summary>
      /// Removing past the end truncates: with Size 5, Remove(3, 4) copies nothing and leaves Size
      /// 3.
      /// </summary>
      internal void Remove( int index, int count )
      {
        this.ShiftLeft( index + count, count );
      }

      internal void Clear()
      {
        for( int i = 0; i < _size; ++i )
          _buffer[i] = null as Entry;

        _size = 0;
      }

      #endregion Internal Methods

      #region Private Methods

      /// <summary>
      /// A GrowCapacity of zero doubles the capacity, using 1 when it is 0; otherwise GrowCapacity
      /// is added. Only the first Size slots are copied.
      /// </summary>
      private void Grow()
      {
        if( _growCapacity == 0 )
          _capacity += Math.Max( _capacity, 1 );
        else
          _capacity += _growCapacity;

        Entry[] newBuffer = new Entry[_capacity];
        for( int i = 0; i < _size; ++i )
          newBuffer[i] = _buffer[i];

        _buffer = newBuffer;
      }

      /// <summary>
      /// Moves entries from index upward by shift slots, last first, nulling each old slot. With
      /// Size 4, index 1 and shift 2, entries 1 to 3 end up in slots 3 to 5 and Size becomes 6.
      /// </summary>
      private void ShiftRight( int index, int shift )
      {
        int i = 0;

        while( _size - i > index )
        {
          ++i;
          _buffer[_size + shift - i] = _buffer[_size - i];
          // Make sure the formerly used index HAS BEEN clean otherwise there will be some ghost objects.
          _buffer[_size - i] = null as Entry;
        }
        _size += shift;
      }

      /// <summary>
      /// Copies entries from index down to index - shift while both positions are below Size,
      /// counting the copies in m, then sets Size to index - shift + m. Remove(1) on five entries
      /// moves 2..4 to 1..3 and gives Size 4.
      /// </summary>
      private void ShiftLeft( int index, int shift )
      {
        int j = index - shift;
        int k = index;

        int i = j;
        int m = 0;

        while( i < _size )
        {
          if( ( j >= 0 ) && ( j < _size ) && ( k >= 0 ) && ( k < _size ) )
          {
            _buffer[j] = _buffer[k];
            ++m;
          }

          ++j;
          ++k;
          ++i;
        }

        _size = index - shift + m;
        if( _size < 0 )
          _size = 0;
      }

      #endregion Private Methods

      #region Private Members

      private Entry[] _buffer;
      private int _size;
      private int _capacity;
      private int _growCapacity;

      #endregion Private Members
    }

    #endregion Internal Classes

    private EntryCollection _content;
    private int _wrapBound;
  }
}
