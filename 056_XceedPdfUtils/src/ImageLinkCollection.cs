using System;

namespace Xceed.Pdf.Utils
{
  /// <summary>
  /// Growable array of image links with the same growth and shifting rules as the font link
  /// collection.
  /// </summary>
  public class ImageLinkCollection
  {
    private ImageLink[] _buffer;
    private int _size;
    private int _capacity;
    private int _growCapacity;

    public ImageLinkCollection() : this( 10 )
    {}

    public ImageLinkCollection( int capacity )
    {
      _capacity = capacity;
      _growCapacity = 0;
      _buffer = new ImageLink[ capacity ];
      _size = 0;
    }

    public ImageLink[] Buffer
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

    public ImageLink this[ int index ]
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

    /// <summary>
    /// Doubles the capacity when GrowCapacity is 0 and otherwise adds that step.
    /// </summary>
    private void Grow()
    {
      if( _growCapacity == 0 ) 
        _capacity += Math.Max( _capacity, 1 );
      else 
        _capacity += _growCapacity;

      ImageLink[] buffer = new ImageLink[ _capacity ];
      for( int i = 0; i < _size; i++ )
        buffer[ i ] = _buffer[ i ];

      _buffer = buffer;
    }

    /// <summary>
    /// Shifts the tail up by shift places; the caller must have grown the storage first.
    /// </summary>
    private void ShiftRight( int index, int shift )
    {
      int i = 0;

      while( ( _size - i ) > index )
      {
        i ++;
        _buffer[ _size + shift - i ] = _buffer[ _size - i ];
        _buffer[ _size - i ] = null;
      }

      _size += shift;
    }

    /// <summary>
    /// Moves the tail down over the removed range and recomputes Size from the entries it copied.
    /// </summary>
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


      _size = index - shift + nb;

      if( _size < 0 )
        _size = 0;
    }

    public int Add( ImageLink value )
    {
      if( _size >= _capacity )
        Grow();

      _buffer[ _size ] = value;
      _size ++;

      return( _size - 1 );
    }

    public void Add( ImageLink[] buffer )
    {
      Add( buffer, 0, buffer.Length );
    }

    public void Add( ImageLink[] buffer, int size )
    {
      Add( buffer, 0, size );
    }

    /// <summary>
    /// The range is clipped to the end of the source array, and the storage grows until every
    /// copied item fits.
    /// </summary>
    public void Add( ImageLink[] buffer, int offset, int size )
    {
      int src = offset;
      int n = buffer.Length;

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

    public void Insert( ImageLink value, int index )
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

    public void Insert( ImageLink[] buffer, int index )
    {
      Insert( buffer, 0, buffer.Length, index );
    }

    public void Insert( ImageLink[] buffer, int size, int index )
    {
      Insert( buffer, 0, size, index );
    }

    /// <summary>
    /// Inserting at or past the end becomes an append; otherwise room is opened at index first.
    /// </summary>
    public void Insert( ImageLink[] buffer, int offset, int size, int index )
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

    /// <summary>
    /// Removes count entries starting at index.
    /// </summary>
    public void Remove( int index, int count )
    {
      ShiftLeft( index + count, count );
    }

    public void Clear()
    {
      for( int i = 0; i < _size; i++ )
        _buffer[ i ] = null;

      _size = 0;
    }
  }
}
