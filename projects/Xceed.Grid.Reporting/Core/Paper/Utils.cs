using System;
using System.Collections;

namespace Xceed.Utils.Collections
{
  /// <summary>
  /// Stable in-place insertion sort of an IList.
  /// </summary>
  internal static class InsertionSort
  {
    public static void Sort( IList list, IComparer comparer )
    {
      int count = list.Count;
      for( int i = 1; i < count; i++ )
      {
        object item = list[ i ];
        int j = i - 1;
        while( j >= 0 && comparer.Compare( list[ j ], item ) > 0 )
        {
          list[ j + 1 ] = list[ j ];
          j--;
        }
        list[ j + 1 ] = item;
      }
    }
  }

  internal class LightHashtable : Hashtable
  {
    public LightHashtable()
      : base( 4 )
    {
    }
  }
}

namespace Xceed.Utils
{
}

namespace Xceed.Reporting.Paper
{
  using Xceed.Utils.Collections;

  /// <summary>
  /// A position saved in a list, from which a positioned enumerator resumes.
  /// </summary>
  internal interface IListPosition
  {
  }

  internal interface IPositionedEnumerator : IEnumerator
  {
    IListPosition GetCurrentPosition();
  }

  internal interface IPositionedEnumerable
  {
    IPositionedEnumerator GetEnumerator( IListPosition position );
  }

  /// <summary>
  /// A list whose enumeration may add items while it runs.
  /// </summary>
  internal interface IDynamicList
  {
    IEnumerable GetEnumerable();
  }


  /// <summary>
  /// A reference-type boolean: null means "not computed yet"; shared as a mutable flag.
  /// </summary>
  internal class BooleanObject
  {
    public BooleanObject()
    {
    }

    public BooleanObject( bool value )
    {
      this.Value = value;
    }

    public bool Value;

    public static implicit operator BooleanObject( bool value )
    {
      return new BooleanObject( value );
    }

    public static implicit operator bool( BooleanObject value )
    {
      return value != null && value.Value;
    }

    public override string ToString()
    {
      return this.Value.ToString();
    }
  }

  /// <summary>
  /// The maximum number of items on the primary axis of a group, kept as repeated sequences of ints
  /// (the same model as SpacingList); -1 means no maximum.
  /// </summary>
  internal class MaxItemsList : RepeatedList
  {
    public MaxItemsList()
    {
    }

    public MaxItemsList( bool createDefaultEmptySequence )
      : base( createDefaultEmptySequence )
    {
    }

    public int Add( int value )
    {
      return this.AddToSequence( value );
    }

    public void AddNewSequence( int numRepetitions, params int[] values )
    {
      base.AddNewSequence( numRepetitions );
      foreach( int value in values )
        this.AddToSequence( value );
    }

    protected override RepeatedSequence CreateSequence()
    {
      return new RepeatedSequence( new ArrayList() );
    }

    protected override int AddToSequence( object value, RepeatedSequence sequence )
    {
      return sequence.List.Add( (int)value );
    }

    protected override void InsertToSequence( int index, object value, RepeatedSequence sequence )
    {
      sequence.List.Insert( index, (int)value );
    }
  }
}
