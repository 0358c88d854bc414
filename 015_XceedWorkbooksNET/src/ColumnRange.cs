/*
 * Represents an inclusive span of worksheet columns given by start and end ids, counting and
 * auto-fitting them column by column and giving the base linear range the lookup and ordering it
 * needs.
 */
namespace Xceed.Workbooks.NET
{
  public class ColumnRange : LinearRange<Column>
  {
    internal ColumnRange( Worksheet worksheet, int startColumnId, int endColumnId )
     : base( worksheet, startColumnId, endColumnId )
    {
    }

    public override int Count
    {
      get
      {
        // Both ends are included, so a range from column 2 to column 5 counts 4.
        return ( this.EndingElement.Id - this.StartingElement.Id ) + 1;
      }
    }

    public void AutoFit( double minimumWidth = 0, double maximumWidth = 255, int startRowId = 0 /* First Row */, int endRowId = 1048575 )
    {
      for( int columnIndex = StartingElement.Id; columnIndex <= EndingElement.Id; columnIndex++ )
      {
        Column column = Worksheet.Columns[ columnIndex ];
        // Columns whose CanAutoFit is false keep their width; the others fit over rows startRowId
        // to endRowId, which by default cover ids 0 to 1048575.
        if( column.CanAutoFit() )
          column.AutoFit( minimumWidth, maximumWidth, startRowId, endRowId );
      }
    }

    //NOT PART OF PUBLIC API

    #region LinearRange abstract members

    protected internal override Column GetWorksheetElement( string address )
    {
      return Worksheet.Columns[ address ];
    }

    protected internal override Column GetWorksheetElement( int id )
    {
      return Worksheet.Columns[ id ];
    }

    protected internal override int CompareWorksheetElement( Column first, Column second )
    {
      if( ( first.Id < second.Id ) )
        return -1;

      if( ( first.Id > second.Id ) )
        return 1;

      return 0;
    }

    #endregion
  }
}
