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
    /// <summary>
    /// No theme of this assembly draws this look: controls set to it use the System theme.
    /// </summary>
    Optimax = 4,
    /// <summary>
    /// What a control answers when neither it nor a parent sets a style: the System theme.
    /// </summary>
    Default = 5,
    /// <summary>
    /// No theme of this assembly draws this look: controls set to it use the System theme.
    /// </summary>
    Office2003 = 6,
  }
}
