/*
 * Supplies the drop-down for a summary cell property naming a statistic field: the FieldName of
 * every column in the cell's parent grid, sorted. The list is exclusive, so only those names can
 * be picked.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace Xceed.Grid.Design
{
  internal class StatFieldNameConverter : TypeConverter
  {
    public override bool GetStandardValuesSupported( ITypeDescriptorContext context )
    {
      return true;
    }

    public override bool GetStandardValuesExclusive( ITypeDescriptorContext context )
    {
      return true;
    }

    public override StandardValuesCollection GetStandardValues( ITypeDescriptorContext context )
    {
      if( context != null )
        return new StandardValuesCollection( this.GetColumnNames( context ) );

      // Without a context there is no instance to read columns from, so no list is offered.
      return null;
    }

    private string[] GetColumnNames( ITypeDescriptorContext context )
    {
      ArrayList arrayList = new ArrayList();

      if( context != null )
      {
        SummaryCell summaryCell = context.Instance as SummaryCell;

        // Anything other than a summary cell with a parent grid yields an empty list.
        if( ( summaryCell != null ) && ( summaryCell.ParentGrid != null ) )
        {
          foreach( Column column in summaryCell.ParentGrid.Columns )
            arrayList.Add( column.FieldName );

          // The sort is an ordinal-insensitive default ArrayList sort of the strings, so the
          // drop-down is alphabetical and not in column order.
          arrayList.Sort();
        }
      }

      return ( string[] )arrayList.ToArray( typeof( string ) );
    }
  }
}
