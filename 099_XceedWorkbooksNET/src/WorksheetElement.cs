/*
 * Base for objects owned by a worksheet: takes the workbook from that worksheet and passes
 * modification checks to it, skipping the check when there is no worksheet.
 */
namespace Xceed.Workbooks.NET
{
  public abstract class WorksheetElement : WorkbookElement
  {
    internal WorksheetElement( Worksheet worksheet )
      : base( worksheet?.Workbook )
    {
      this.Worksheet = worksheet;
    }

    internal Worksheet Worksheet
    {
      get;
      private set;
    }

    internal void ValidateCanModify( string propertyName = null )
    {
      if( this.Worksheet == null )
        return;

      this.Worksheet.ValidateCanModify( this, propertyName );
    }
  }
}
