using Xceed.UI.Classic;

namespace Xceed.UI
{
  public enum UIStyle
  {
    /// <summary>
    /// System defers to user preferences. Values 1 and 2 match the user-preference style enums.
    /// </summary>
    System = 0,
    WindowsClassic = 1,
    WindowsXP = 2,
    ResourceAssembly = 3,
  }
}
