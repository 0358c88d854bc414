/*
 * Three anchor behaviors numbered 0 to 2; MoveAndNoResize is the default.
 */
namespace Xceed.Workbooks.NET
{
  public enum TwoCellAnchorBehavior
  {
    MoveAndNoResize = 0,
    MoveAndResize = 1,
    NoMoveAndNoResize = 2,
  }
}
