using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid.Themes.Metro
{
  /// <summary>
  /// The grid theme of a Metro dictionary: a view given it merges the dictionary into its grid.
  /// </summary>
  public class MetroTheme : Theme
  {
    public MetroTheme( MetroThemeResourceDictionaryBase resourceDictionary )
      : base( resourceDictionary )
    {
    }
  }
}
