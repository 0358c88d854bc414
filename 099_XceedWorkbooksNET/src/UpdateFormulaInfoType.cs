/*
 * Internal kinds of row or column insertion or deletion; None (0) is the default.
 */
namespace Xceed.Workbooks.NET
{
  internal enum UpdateFormulaInfoType
  {
    None,
    RowDeleted,
    ColumnDeleted,
    RowInserted,
    ColumnInserted
  }
}
