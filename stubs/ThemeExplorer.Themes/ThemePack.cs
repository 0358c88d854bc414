// Stand-in: the DataGrid ThemePack assembly ThemeExplorer (071) names, in no folder and on no registry. Plain:
// each grid theme is an empty dictionary of ThemeKey styles (the grid's Generic.xaml styles apply); the Metro
// ones hand on to the grid's Metro theme (101) with the accent brush.
using System.Windows.Media;
using Xceed.Wpf.DataGrid.Views;
using Xceed.Wpf.Themes.Metro;

namespace Xceed.Wpf.DataGrid.ThemePack
{
  public class Office2007BlackTheme : Theme { }
  public class Office2007BlueTheme : Theme { }
  public class Office2007SilverTheme : Theme { }
  public class LiveExplorerTheme : Theme { }
  public class WMP11Theme : Theme { }
  public class GlassTheme : Theme { }
  public class Windows10Theme : Theme { }

  public class MetroTheme : Xceed.Wpf.DataGrid.Themes.Metro.MetroTheme
  {
    public MetroTheme( Xceed.Wpf.DataGrid.Themes.Metro.MetroThemeResourceDictionaryBase resourceDictionary )
      : base( resourceDictionary )
    {
    }
  }

  public class MetroDarkThemeResourceDictionary : Xceed.Wpf.DataGrid.Themes.Metro.MetroThemeResourceDictionaryBase
  {
    public MetroDarkThemeResourceDictionary( Brush accentBrush )
      : base( accentBrush, ColorModeEnum.Dark )
    {
    }
  }

  public class MetroLightThemeResourceDictionary : Xceed.Wpf.DataGrid.Themes.Metro.MetroThemeResourceDictionaryBase
  {
    public MetroLightThemeResourceDictionary( Brush accentBrush )
      : base( accentBrush, ColorModeEnum.Light )
    {
    }
  }
}
