namespace Xceed.UI
{
  /// <summary>
  /// None (0) is the default value.
  /// </summary>
  public enum GripLocation
  {
    None = 0,
    TopLeft = 1,
    TopRight = 2,
    BottomLeft = 3,
    BottomRight = 4,
    /// <summary>
    /// The bottom corner at the end of the reading direction: BottomRight left to right,
    /// BottomLeft right to left.
    /// </summary>
    Near = 5,
  }
}
