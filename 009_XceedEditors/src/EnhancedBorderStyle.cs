/*
 * Border styles: None, FixedSingle, Fixed3D and UIStyle, numbered from zero.
 */
namespace Xceed.Editors
{
  public enum EnhancedBorderStyle
  {
    None,
    FixedSingle,
    Fixed3D,
    UIStyle
  };
}
