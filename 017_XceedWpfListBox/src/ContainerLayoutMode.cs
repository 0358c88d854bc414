namespace Xceed.Wpf.ListBox
{
  /// <summary>
  /// Default is zero, so an unset mode imposes no layout constraint.
  /// </summary>
  public enum ContainerLayoutMode
  {
    /// <summary>
    /// No layout constraint are specified.
    /// </summary>
    Default = 0,

    /// <summary>
    /// Elements are display horizontally.
    /// </summary>
    Horizontal = 1,

    /// <summary>
    /// Elements are display vertically.
    /// </summary>
    Vertical = 2,

    /// <summary>
    /// Elements remain at their natural position.
    /// </summary>
    Floating = 3,
  }
}
