/*
 * Two shift directions, left or up; ShiftCellsLeft is 0 and the default.
 */
namespace Xceed.Workbooks.NET
{
  public enum DeleteRangeShiftType
  {
    ShiftCellsLeft,
    ShiftCellsUp
  }
}
