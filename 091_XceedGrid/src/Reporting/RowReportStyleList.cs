/*
 * Typed list of RowReportStyle objects built on ListBase's protected List helpers, which the
 * public methods wrap one to one. Its insert hook marks a style that is already in the list as
 * cancelled.
 */
using System;
using Xceed.Grid.Reporting;

namespace Xceed.Grid.Reporting
{
  public class RowReportStyleList : Xceed.Utils.Collections.ListBase
  {

    public RowReportStyleList()
    {
    }

    // Use a protected constructor to prevent applications 
    // from initializing it with a capacity.
    protected RowReportStyleList( int initialCapacity )
      : base( initialCapacity )
    {
    }

    public bool Contains( RowReportStyle value )
    {
      return this.ListContains( value );
    }

    public int IndexOf( RowReportStyle value )
    {
      return this.ListIndexOf( value );
    }

    //Indexer Property
    public new RowReportStyle this[ int index ]
    {
      // This typed indexer has no setter.
      get
      {
        return (RowReportStyle)this.ListGetItem( index );
      }
    }

    public void RemoveAt( int index )
    {
      this.ListRemoveAt( index );
    }

    public void Insert( int index, RowReportStyle value )
    {
      this.ListInsert( index, value );
    }

    public void Remove( RowReportStyle value )
    {
      this.ListRemove( value );
    }

    public void Clear()
    {
      this.ListClear();
    }

    public int Add( RowReportStyle value )
    {
      return this.ListAdd( value );
    }

    /// <summary>
    /// A null array throws before anything is added; items then go in one by one with no rollback
    /// here.
    /// </summary>
    public void AddRange( RowReportStyle[] values )
    {
      if( values == null )
        throw new ArgumentNullException( "values" );

      for( int i = 0; i < values.Length; i++ )
      {
        this.ListAdd( values[ i ] );
      }
    }

    /// <summary>
    /// Sets cancel when the value is already listed, for example the same style passed twice to
    /// AddRange. The base hook runs only when not cancelled.
    /// </summary>
    protected override void OnInsert( ref int index, object value, ref bool cancel )
    {
      if( this.ListContains( value ) )
      {
        cancel = true;
      }

      if( !cancel )
        base.OnInsert( ref index, value, ref cancel );
    }
  }
}
