namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// Represents the line type of borders.
  /// </summary>
  public enum BorderType
  {
    /// <summary>
    /// Top is 0, so it is the default value.
    /// </summary>
    Top,
    Bottom,
    Left,
    Right,
    Horizontal,
    Vertical,
    DiagonalUp,
    DiagonalDown
  }
}
