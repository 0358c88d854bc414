using System;
using Xceed.Utils.Collections;

namespace Xceed.Grid.Reporting
{
  /// <summary>
  /// List of group report styles that refuses duplicates: inserting a style already present is
  /// silently cancelled.
  /// </summary>
  public class GroupReportStyleList : ListBase
  {
    public GroupReportStyleList()
      : base()
    {
    }

    protected GroupReportStyleList( int initialCapacity )
      : base( initialCapacity )
    {
    }

    public bool Contains( GroupReportStyle value )
    {
      return this.ListContains( value );
    }

    public int IndexOf( GroupReportStyle value )
    {
      return this.ListIndexOf( value );
    }

    public GroupReportStyle this[ int index ]
    {
      get
      {
        return ( GroupReportStyle )this.ListGetItem( index );
      }
    }

    public void RemoveAt( int index )
    {
      this.ListRemoveAt( index );
    }

    public void Insert( int index, GroupReportStyle value )
    {
      this.ListInsert( index, value );
    }

    public void Remove( GroupReportStyle value )
    {
      this.ListRemove( value );
    }

    public void Clear()
    {
      this.ListClear();
    }

    public int Add( GroupReportStyle value )
    {
      return this.ListAdd( value );
    }

    /// <summary>
    /// Each element is added one by one through ListAdd, so a duplicate is skipped by OnInsert
    /// while the rest are still added.
    /// </summary>
    public void AddRange( GroupReportStyle[] values )
    {
      // Validate the values argument
      if( values == null )
        throw new ArgumentNullException( "values" );

      // Add each value in the collection one by one
      foreach( GroupReportStyle rs in values )
        this.ListAdd( rs );
    }

    /// <summary>
    /// Duplicates cancel the insert without an exception; the base hook is called only if nothing
    /// cancelled it.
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
