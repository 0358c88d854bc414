using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.Utils.Collections
{
  // Region store: items kept with the region (1D range or 2D rectangle) they cover; GetEntriesWithin gives the
  // entries whose region meets an area, Overlaps tells whether one does. Entries are held sorted by their region's
  // start so that a query stops at the first entry starting past the area.
  public abstract class RSTree<TArea, T> : IEnumerable<RSTree<TArea, T>.Entry>
  {
    public int Count
    {
      get
      {
        return m_entries.Count;
      }
    }

    public void Add( TArea region, T item )
    {
      if( this.IsEmptyArea( region ) )
        throw new ArgumentException( "The region cannot be empty.", "region" );

      var entry = new Entry( region, item );
      // Inserted after entries with an equal start, so equal starts keep the order in which they
      // were added.
      int index = this.FindInsertionIndex( this.GetStart( region ) );
      m_entries.Insert( index, entry );
    }

    public bool Remove( TArea region, T item )
    {
      for( int i = 0; i < m_entries.Count; i++ )
      {
        var entry = m_entries[ i ];
        // Removes only the first match; the same region and item may be added more than once.
        if( object.Equals( entry.Region, region ) && EqualityComparer<T>.Default.Equals( entry.Item, item ) )
        {
          m_entries.RemoveAt( i );
          return true;
        }
      }

      return false;
    }

    public bool Remove( Entry entry )
    {
      return this.Remove( entry.Region, entry.Item );
    }

    public void Clear()
    {
      m_entries.Clear();
    }

    public IEnumerable<Entry> GetEntriesWithin( TArea area )
    {
      if( this.IsEmptyArea( area ) )
        yield break;

      long end = this.GetEnd( area );

      // A snapshot is walked, so entries may be added or removed while the caller reads the
      // results.
      foreach( var entry in m_entries.ToList() )
      {
        // Entries are sorted by start, so none past this one can reach the area: with area 5..7,
        // an entry starting at 8 ends the walk.
        if( this.GetStart( entry.Region ) > end )
          yield break;

        if( this.Intersects( entry.Region, area ) )
          yield return entry;
      }
    }

    public bool Overlaps( TArea area )
    {
      return this.GetEntriesWithin( area ).Any();
    }

    public IEnumerator<Entry> GetEnumerator()
    {
      return m_entries.ToList().GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }

    protected abstract bool IsEmptyArea( TArea area );

    // The order key of an area's first cell and last cell (the sort and the early stop use them).
    protected abstract long GetStart( TArea area );
    protected abstract long GetEnd( TArea area );

    protected abstract bool Intersects( TArea x, TArea y );

    private int FindInsertionIndex( long start )
    {
      int low = 0;
      int high = m_entries.Count;

      while( low < high )
      {
        // Upper-bound search for the first index whose start exceeds start: starts 2,5,5,9 with
        // start 5 give 3.
        int middle = ( low + high ) / 2;
        if( this.GetStart( m_entries[ middle ].Region ) <= start )
          low = middle + 1;
        else
          high = middle;
      }

      return low;
    }

    public struct Entry
    {
      public Entry( TArea region, T item )
      {
        this.Region = region;
        this.Item = item;
      }

      public TArea Region { get; private set; }
      public T Item { get; private set; }
    }

    private readonly List<Entry> m_entries = new List<Entry>();
  }

  public class RSTree1D<T> : RSTree<RSTree1D<T>.Area, T>
  {
    protected override bool IsEmptyArea( Area area )
    {
      return area.IsEmpty;
    }

    protected override long GetStart( Area area )
    {
      return area.Index;
    }

    protected override long GetEnd( Area area )
    {
      // Computed in long so that an Index near int.MaxValue cannot overflow; (3,4) covers 3..6,
      // and an empty area gives Index - 1.
      return ( long )area.Index + area.Length - 1;
    }

    protected override bool Intersects( Area x, Area y )
    {
      // Ends are inclusive: (0,3) covers 0..2, so it meets (2,2) but not (3,1).
      return ( x.Index <= this.GetEnd( y ) ) && ( y.Index <= this.GetEnd( x ) );
    }

    // Index and Length of a range of positions.
    public struct Area : IEquatable<Area>
    {
      /// <summary>
      /// The default value has length zero and so is empty.
      /// </summary>
      public static readonly Area Empty = new Area();

      public Area( int index, int length )
      {
        if( length < 0 )
          throw new ArgumentOutOfRangeException( "length" );

        this.Index = index;
        this.Length = length;
      }

      public int Index { get; private set; }
      public int Length { get; private set; }

      public bool IsEmpty
      {
        get
        {
          return this.Length == 0;
        }
      }

      public bool Equals( Area other )
      {
        return ( this.Index == other.Index ) && ( this.Length == other.Length );
      }

      public override bool Equals( object obj )
      {
        return ( obj is Area ) && this.Equals( ( Area )obj );
      }

      public override int GetHashCode()
      {
        return this.Index ^ ( this.Length << 16 );
      }
    }
  }

  public class RSTree2D<T> : RSTree<RSTree2D<T>.Area, T>
  {
    protected override bool IsEmptyArea( Area area )
    {
      return area.IsEmpty;
    }

    // Rows first: an area starts at its top row.
    protected override long GetStart( Area area )
    {
      return area.Top;
    }

    protected override long GetEnd( Area area )
    {
      return area.Bottom;
    }

    protected override bool Intersects( Area x, Area y )
    {
      // Only rows take part in the sort and the early stop; columns are checked here alone.
      return ( x.Top <= y.Bottom ) && ( y.Top <= x.Bottom ) && ( x.Left <= y.Right ) && ( y.Left <= x.Right );
    }

    // Rows Top..Bottom and columns Left..Right (inclusive).
    public struct Area : IEquatable<Area>
    {
      public static readonly Area Empty = new Area();

      public Area( int top, int height, int left, int width )
      {
        if( height < 0 )
          throw new ArgumentOutOfRangeException( "height" );

        if( width < 0 )
          throw new ArgumentOutOfRangeException( "width" );

        this.Top = top;
        this.Height = height;
        this.Left = left;
        this.Width = width;
      }

      public int Top { get; private set; }
      public int Height { get; private set; }
      public int Left { get; private set; }
      public int Width { get; private set; }

      public int Bottom
      {
        get
        {
          // Inclusive: Top 2 and Height 3 give 4; int arithmetic, and Height 0 gives Top - 1.
          return this.Top + this.Height - 1;
        }
      }

      public int Right
      {
        get
        {
          return this.Left + this.Width - 1;
        }
      }

      public bool IsEmpty
      {
        get
        {
          return ( this.Height == 0 ) || ( this.Width == 0 );
        }
      }

      public bool Equals( Area other )
      {
        return ( this.Top == other.Top ) && ( this.Height == other.Height ) && ( this.Left == other.Left ) && ( this.Width == other.Width );
      }

      public override bool Equals( object obj )
      {
        return ( obj is Area ) && this.Equals( ( Area )obj );
      }

      public override int GetHashCode()
      {
        return this.Top ^ ( this.Left << 8 ) ^ ( this.Height << 16 ) ^ ( this.Width << 24 );
      }
    }
  }
}
