namespace Xceed.Wpf.ListBox
{
  /// <summary>
  /// Deferred is zero, so gradual scrolling is the default.
  /// </summary>
  public enum ItemScrollingBehavior
  {
    Deferred = 0, //Gradually scroll to the proper location
    Immediate = 1, //Immediately scroll to the item
  }
}
