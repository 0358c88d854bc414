/*
 * Defines eleven theme choices, implicitly numbered from zero in declaration order.
 */
namespace Xceed.Wpf.Themes.Samples.ThemeExplorer
{
  public enum ThemesEnum
  {
    Office2007_Silver,
    Office2007_Blue,
    Office2007_Black,
    Media,
    Glass,
    LiveExplorer,
    Windows7,
    Windows10,
    MetroLight,
    MetroDark,
    System
  }
}
