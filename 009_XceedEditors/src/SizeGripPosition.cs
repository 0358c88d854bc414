/*
 * Size grip placement: None or one of the four corners.
 */
namespace Xceed.Editors
{
  internal enum SizeGripPosition
  {
    None,
    BottomRight,
    TopRight,
    BottomLeft,
    TopLeft
  }
}
