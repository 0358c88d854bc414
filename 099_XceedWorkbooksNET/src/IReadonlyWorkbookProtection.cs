/*
 * Read-only view of two workbook protection flags: structure and windows.
 */
namespace Xceed.Workbooks.NET
{
  public interface IReadonlyWorkbookProtection
  {
    bool ProtectStructure { get; }
    bool ProtectWindows { get; }
  }
}
