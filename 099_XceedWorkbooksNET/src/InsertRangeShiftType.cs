namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// Direction in which existing cells move when a range is inserted.
  /// </summary>
  public enum InsertRangeShiftType
  {
    /// <summary>
    /// The range of cells will be inserted and the other cells on the row will be shifted to the
    /// right.
    /// </summary>
    ShiftCellsRight,
    /// <summary>
    /// The range of cells will be inserted and the other cells on the column will be shifted
    /// down.
    /// </summary>
    ShiftCellsDown
  }
}
