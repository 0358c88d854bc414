/*
 * Lists the kinds of row the grid designer tells apart, including manager rows.
 */
using System.Windows.Forms;

namespace Xceed.Grid.Design
{
  internal enum RowType
  {
    None,
    Text,
    Value,
    Insertion,
    Spacer,
    ColumnManager,
    GroupManager
  }
}
