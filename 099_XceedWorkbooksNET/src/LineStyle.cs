namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// Represents the line style of a border; None is 0, so it is the default value.
  /// </summary>
  public enum LineStyle
  {
    None,
    Thin,
    Medium,
    Dashed,
    Dotted,
    Thick,
    Double,
    Hair,
    MediumDashed,
    DashDot,
    MediumDashDot,
    DashDotDot,
    MediumDashDotDot,
    SlantDashDot
  }
}
