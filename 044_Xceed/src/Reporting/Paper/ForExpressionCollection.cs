using System;
using System.Collections;

namespace Xceed.Reporting.Paper
{
  /// <summary>
  /// A CollectionBase list restricted to ForExpression. Add, Insert and Remove silently ignore
  /// null.
  /// </summary>
  internal class ForExpressionCollection : CollectionBase
  {

    // Summary:
    //   Initializes a new instance of the ForExpressionCollection class.
    public ForExpressionCollection()
    {
    }

    // Summary:
    //   Initializes a new instance of the ForExpressionCollection class.
    //
    // Parameters:
    //   items:
    //     A collection of ForExpression objects with which to
    //     initialize the collection.
    public ForExpressionCollection( ICollection items )
    {
      this.AddRange( items );
    }

    // Summary:
    //   Initializes a new instance of the ForExpressionCollection class.
    //
    // Parameters:
    //   items:
    //     An array of ForExpression objects with which to initialize
    //     the collection.
    public ForExpressionCollection( params ForExpression[] items )
    {
      this.AddRange( items );
    }

    // Summary:
    //   Adds an item to the collection.
    //
    // Parameters:
    //   item:
    //     The ForExpression to add.
    //
    // Returns:
    //   The position into which the new element was inserted.
    public Int32 Add( ForExpression item )
    {
      // Returns -1, not an index, when the item is null.
      int position = -1;
      if( item != null )
        position = List.Add( item );
      return position;
    }

    // Summary:
    //   Adds the elements of a collection to the end of the ForExpressionCollection.
    //
    // Parameters:
    //   items:
    //     An System.Collections.ICollection containing the ForExpression objects
    //     to add to the collection.
    public void AddRange( ICollection items )
    {
      if( items != null )
      {
        IList list = this.List;
        // Unlike Add, AddRange does not filter nulls, and a non-ForExpression element throws an
        // InvalidCastException.
        foreach( ForExpression forExpression in items )
          list.Add( forExpression );
      }
    }

    public void Remove( ForExpression item )
    {
      if( item != null )
        List.Remove( item );
    }


    public void Insert( Int32 index, ForExpression item )
    {
      if( item != null )
        List.Insert( index, item );
    }

    public ForExpression this[ Int32 index ]
    {
      get
      {
        return ( ForExpression )List[ index ];
      }
      set
      {
        // The setter does no null check, unlike Add and Insert.
        List[ index ] = value;
      }
    }

    public Int32 IndexOf( ForExpression item )
    {
      return List.IndexOf( item );
    }

    public Boolean IsEmpty
    {
      get
      {
        return this.Count <= 0;
      }
    }


  }
}
