/*
 * Three sources of a current-date change: Keyboard, Mouse or Code.
 */
namespace Xceed.Editors
{
  public enum CurrentDateChangedSource
  {
    Keyboard,
    Mouse,
    Code
  };
}
