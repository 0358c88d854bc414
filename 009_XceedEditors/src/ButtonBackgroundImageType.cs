/*
 * Kinds of button background image, User through FromContactImages, numbered implicitly from zero,
 * so inserting a member renumbers those after it.
 */
namespace Xceed.Editors
{
  public enum ButtonBackgroundImageType
  {
    User,
    Standard,
    Combo,
    Close,
    Caption,
    Chevron,
    Help,
    SpinUp,
    SpinDown,
    SpinLeft,
    SpinRight,
    ToolBar,
    Normal,
    Gray,
    WinXP,
    StretchImage,
    Others,
    RectangleNormal,
    RectangleSunken,
    FromContactImages
  };
}
