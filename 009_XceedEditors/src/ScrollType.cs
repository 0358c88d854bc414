/*
 * Six scroll requests: First, Last, and large or small increments and decrements.
 */
namespace Xceed.Editors
{
  public enum ScrollType
  {
    First,
    Last,
    LargeIncrement,
    LargeDecrement,
    SmallIncrement,
    SmallDecrement
  };
}
