namespace Xceed.Wpf.Themes.Metro
{
  /// <summary>
  /// Colour mode of a Metro theme, handed to each style dictionary it builds.
  /// </summary>
  public enum ColorModeEnum
  {
    Light,
    Dark
  }

  /// <summary>
  /// The accent colours of MetroThemeResourceDictionaryBase's palette, in its order.
  /// </summary>
  public enum MetroAccentColor
  {
    Blue,
    Gold,
    LightGreen,
    MediumVioletRed,
    Brown,
    DarkRed,
    PaleVioletRed,
    DarkViolet,
    DarkSlateBlue,
    RoyalBlue,
    Teal,
    Green,
    Lime,
    LightSalmon,
    Red,
    DeepPink,
    Purple,
    DeepSkyBlue,
    DarkTurquoise,
    Turquoise,
    YellowGreen,
    DarkYellow,
    Pink,
    LightSeaGreen,
    Orange
  }
}
