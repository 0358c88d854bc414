/*
 * Base class for items that belong to one worksheet; it passes that worksheet's workbook to the
 * base and keeps the worksheet.
 */
using System.IO.Packaging;

namespace Xceed.Workbooks.NET
{
  public abstract class WorksheetElement : WorkbookElement
  {
    internal WorksheetElement( Worksheet worksheet )
      : base( worksheet.Workbook )
    {
      this.Worksheet = worksheet;
    }

    /// <summary>
    /// The setter is private, so the owning worksheet is fixed once the constructor sets it.
    /// </summary>
    internal Worksheet Worksheet { get; private set; }
  }
}
