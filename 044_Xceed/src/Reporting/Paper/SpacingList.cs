/*
 * Holds float spacing values in one or more repeated sequences kept by RepeatedList, which also
 * tracks the current sequence. The overrides here create sequences backed by an ArrayList and
 * store each added value as a float. Clear and RemoveAt touch only the current sequence. The
 * operators change the list they are given and return it, while Clone and the copy constructor
 * build a separate list.
 */
using Xceed;

using System;
using System.Collections;

namespace Xceed.Reporting.Paper
{
  internal class SpacingList:
    RepeatedList,
    ICloneable
  {
    public SpacingList()
    {
    }

    public SpacingList( float value )
    {
      this.AddToSequence( value );
    }

    public SpacingList( params float[] values )
    {
      foreach( float singleValue in values )
      {
        this.AddToSequence( singleValue );
      }
    }

    /// <summary>
    /// Each sequence gets a new ArrayList with the same repetition count, so edits to one list's
    /// sequences don't reach the other's.
    /// </summary>
    public SpacingList( SpacingList spacingList )
    {
      foreach( RepeatedSequence originalSequence in spacingList.Sequences )
      {
        RepeatedSequence clonedSequence =
          new RepeatedSequence(
            new ArrayList( originalSequence.List ),
            originalSequence.NumRepetitions );
        this.Add( clonedSequence );
      }

      // Restores the current sequence by position; if the source's current sequence is not in its
      // Sequences, IndexOf gives -1 and nothing is assigned.
      int i = spacingList.Sequences.IndexOf( spacingList.CurrentSequenceInternal );
      if( i >= 0 )
      {
        this.CurrentSequenceInternal = (RepeatedSequence)this.Sequences[ i ];
      }
    }

    public int Add( float value )
    {
      return this.AddToSequence( value );
    }

    public void AddRange( params float[] values )
    {
      foreach( float singleValue in values )
      {
        this.AddToSequence( singleValue );
      }
    }

    public void Insert( int index, float value )
    {
      this.InsertToSequence( index, value );
    }

    public void Clear()
    {
      this.ObtainCurrentSequence().List.Clear();
    }

    public void RemoveAt( int index )
    {
      // Negative indexes are ignored, but an index one past the end still throws from ArrayList.
      if( index >= 0 )
      {
        this.ObtainCurrentSequence().List.RemoveAt( index );
      }
    }

    public float this[ int index ]
    {
      get
      {
        return (float)( (IList)this )[ index ];
      }
    }

    public void AddNewSequence( params float[] values )
    {
      base.AddNewSequence( -1 );
      this.AddRange( values );
    }

    public void AddNewSequence( int numRepetitions, params float[] values )
    {
      base.AddNewSequence( numRepetitions );
      this.AddRange( values );
    }

    public static implicit operator SpacingList( float value )
    {
      return new SpacingList( value );
    }

    /// <summary>
    /// Mutates the given instance, so t = s + 2f also changes s.
    /// </summary>
    public static SpacingList operator +( SpacingList spacingList, float value )
    {
      spacingList.Add( value );
      return spacingList;
    }

    public static SpacingList operator *( SpacingList spacingList, int value )
    {
      spacingList.NumRepetitions = value;
      return spacingList;
    }

    public static SpacingList operator ++( SpacingList spacingList )
    {
      spacingList.AddNewSequence();
      return spacingList;
    }

    protected override RepeatedSequence CreateSequence()
    {
      return new RepeatedSequence( new ArrayList() );
    }

    protected override int AddToSequence( object value, RepeatedSequence sequence )
    {
      // Unboxing needs a boxed float; a boxed int or double throws InvalidCastException.
      float floatValue = (float)value;
      return sequence.List.Add( floatValue );
    }

    protected override void InsertToSequence( int index, object value, RepeatedSequence sequence )
    {
      float floatValue = (float)value;
      sequence.List.Insert( index, floatValue );
    }

    public object Clone()
    {
      return new SpacingList( this );
    }
  }
}
