namespace Xceed.Tools.ResourceCenter
{
  /// <summary>
  /// Direction in which CircularPanel places each item after the previous one.
  /// </summary>
  public enum CircularLayoutDirection
  {
    Clockwise,
    CounterClockwise
  }
}
