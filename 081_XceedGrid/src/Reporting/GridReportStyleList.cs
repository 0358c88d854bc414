using System;
using Xceed.Utils.Collections;

namespace Xceed.Grid.Reporting
{
  /// <summary>
  /// List of grid report styles that refuses duplicates: inserting a style already present is
  /// silently cancelled, not thrown.
  /// </summary>
  public class GridReportStyleList : ListBase
  {
    public GridReportStyleList()
      : base()
    {
    }

    protected GridReportStyleList( int initialCapacity )
      : base( initialCapacity )
    {
    }

    public bool Contains( GridReportStyle value )
    {
      return this.ListContains( value );
    }

    public int IndexOf( GridReportStyle value )
    {
      return this.ListIndexOf( value );
    }

    public GridReportStyle this[ int index ]
    {
      get
      {
        return ( GridReportStyle )this.ListGetItem( index );
      }
    }

    public void RemoveAt( int index )
    {
      this.ListRemoveAt( index );
    }

    public void Insert( int index, GridReportStyle value )
    {
      this.ListInsert( index, value );
    }

    public void Remove( GridReportStyle value )
    {
      this.ListRemove( value );
    }

    public void Clear()
    {
      this.ListClear();
    }

    public int Add( GridReportStyle value )
    {
      return this.ListAdd( value );
    }

    /// <summary>
    /// A null element or a duplicate in values goes through ListAdd and so through OnInsert's
    /// duplicate check; elements before a failing one stay added.
    /// </summary>
    public void AddRange( GridReportStyle[] values )
    {
      // Validate the values argument
      if( values == null )
        throw new ArgumentNullException( "values" );

      // Add each value in the collection one by one
      foreach( GridReportStyle rs in values )
        this.ListAdd( rs );
    }

    /// <summary>
    /// Duplicate test runs before the base hook, so the base only sees inserts that were not
    /// already cancelled.
    /// </summary>
    protected override void OnInsert( ref int index, object value, ref bool cancel )
    {
      // Cancel the insert if the specified value is already in the list.
      if( this.ListContains( value ) )
        cancel = true;

      // Continue inserting if the insert has not been cancelled yet.
      if( !cancel )
        base.OnInsert( ref index, value, ref cancel );
    }
  }
}
