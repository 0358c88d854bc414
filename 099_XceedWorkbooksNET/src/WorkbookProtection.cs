/*
 * Workbook protection flags for structure and windows, added to the shared password data.
 */
namespace Xceed.Workbooks.NET
{
  public class WorkbookProtection : ProtectionBase, IReadonlyWorkbookProtection
  {
    public bool ProtectStructure { get; set; }
    public bool ProtectWindows { get; set; }
  }
}
