namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// Defines the vertical alignment options available for a cell.
  /// </summary>
  public enum VerticalAlignment
  {
    /// <summary>
    /// Explicit numeric values; Bottom is zero and so is the default.
    /// </summary>
    Bottom = 0,
    Center = 1,
    Top = 2,
    Justify = 3,
    Distributed = 4
  }
}
