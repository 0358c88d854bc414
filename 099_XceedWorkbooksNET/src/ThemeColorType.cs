namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// The colors of a theme; each value is the index the file's theme="n" attribute holds
  /// (lt1, dk1, lt2, dk2, accent1-6, hlink, folHlink).
  /// </summary>
  public enum ThemeColorType
  {
    Background1 = 0,
    Text1 = 1,
    Background2 = 2,
    Text2 = 3,
    Accent1 = 4,
    Accent2 = 5,
    Accent3 = 6,
    Accent4 = 7,
    Accent5 = 8,
    Accent6 = 9,
    Hyperlink = 10,
    FollowedHyperlink = 11
  }
}
