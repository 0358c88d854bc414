/*
 * Base that checks the license on construction and keeps the owning workbook.
 */
namespace Xceed.Workbooks.NET
{
  public abstract class WorkbookElement
  {
    public WorkbookElement( Workbook workbook )
    {
      Licenser.VerifyLicense();
      Workbook = workbook;
    }

    internal Workbook Workbook
    {
      get;
      private set;
    }
  }
}
