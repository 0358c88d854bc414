/*
 * Drop-down direction choices: Automatic, Up or Down, numbered from zero.
 */
namespace Xceed.Editors
{
  public enum DropDownDirection
  {
    Automatic,
    Up,
    Down
  };
}
