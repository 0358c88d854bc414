namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// The Anchor types available.
  /// </summary>
  public enum Anchor
  {
    /// <summary>
    /// TwoCellAnchor is 0, hence the default value.
    /// </summary>
    TwoCellAnchor,
    OneCellAnchor,
    AbsoluteAnchor
  }
}
