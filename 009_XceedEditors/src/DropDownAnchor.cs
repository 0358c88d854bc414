/*
 * Two drop-down anchor sides: Right (0) and Left (1).
 */
namespace Xceed.Editors
{
  public enum DropDownAnchor
  {
    Right,
    Left
  };
}
