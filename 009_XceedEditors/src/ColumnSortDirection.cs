/*
 * Names a column's sort state; None, being zero, is the default.
 */
namespace Xceed.Editors
{
    public enum ColumnSortDirection
    {
      None,
      Ascending,
      Descending
    }
}
