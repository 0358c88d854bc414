/*
 * Internal choice between the two axes, Row (0) and Column (1).
 */
namespace Xceed.Workbooks.NET
{
  internal enum RelativePosition
  {
    Row,
    Column
  }
}
