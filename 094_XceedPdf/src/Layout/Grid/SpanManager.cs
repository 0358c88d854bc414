/*
 * Tracks, for each grid column, the cell placed there and how many more rows that cell covers.
 * Grid.Measure sets an entry's SkipCounter to a cell's row span when it places the cell. Before
 * placing a row it calls ActiveCells to find the cells whose span ends in that row, and after each
 * row it calls Next.
 */
namespace Xceed.Pdf.Layout.Grid
{
  internal class SpanManager  
  {
    internal SpanManager( int capacity )
    {
      _buffer = new Entry[capacity];

      for( int i = 0; i < capacity; ++i )
        _buffer[i] = new Entry();
    }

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

    #endregion Internal Indexers

    #region Internal Methods

    /// <summary>
    /// Picks the entries with exactly one row left. A cell spanning several columns appears once
    /// for each of its columns.
    /// </summary>
    internal CellCollection ActiveCells()
    {
      CellCollection activeCells = new CellCollection();

      Entry entry;

      for( int i = 0, count = _buffer.Length; i < count; ++i )
      {
        entry = _buffer[i];

        if( entry.SkipCounter == 1 )
          activeCells.Add( entry.Cell );
      }

      return activeCells;
    }

    /// <summary>
    /// A cell with row span 2 drops to 1 after its first row, so the next row skips its columns and
    /// lists it as active; it then drops to 0.
    /// </summary>
    internal void Next()
    {
      Entry entry;

      for( int i = 0, count = _buffer.Length; i < count; ++i )
      {
        entry = _buffer[i];

        if( entry.SkipCounter > 0 )
          --( entry.SkipCounter );
      }
    }

    #endregion Internal Methods

    #region Inner Classes

    internal class Entry
    {
      internal Entry() : this( 0, null )
      {
      }

      internal Entry( int skipCounter, Cell cell )
      {
        _skipCounter = skipCounter;
        _cell = cell;
      }

      #region Internal Properties

      internal int SkipCounter
      {
        get
        {
          return _skipCounter;
        }
        set
        {
          _skipCounter = value;
        }
      }

      internal Cell Cell
      {
        get
        {
          return _cell;
        }
        set
        {
          _cell = value;
        }
      }

      #endregion Internal Properties

      #region Private Members

      private int _skipCounter;
      private Cell _cell;

      #endregion Private Members
    }

    #endregion Inner Classes

    #region Private Members

    private Entry[] _buffer;

    #endregion Private Members
  }
}
