// Stand-in: the five theme assemblies ThemeExplorer (071) names, each a dictionary over StandInThemeResourceDictionary
// and its ApplicationBackgroundBrush (plain colours).
using System.Windows.Media;

namespace Xceed.Wpf.Themes.LiveExplorer
{
  public class LiveExplorerResourceDictionary : StandInThemeResourceDictionary
  {
    public LiveExplorerResourceDictionary()
      : base( LiveExplorerResources.ApplicationBackgroundBrush )
    {
    }
  }

  public static class LiveExplorerResources
  {
    public static readonly Brush ApplicationBackgroundBrush = StandInThemeResourceDictionary.CreateBrush( 0xE3, 0xEC, 0xF7 );
  }
}

namespace Xceed.Wpf.Themes.Media
{
  public class MediaResourceDictionary : StandInThemeResourceDictionary
  {
    public MediaResourceDictionary()
      : base( MediaResources.ApplicationBackgroundBrush )
    {
    }
  }

  public static class MediaResources
  {
    public static readonly Brush ApplicationBackgroundBrush = StandInThemeResourceDictionary.CreateBrush( 0x20, 0x20, 0x20 );
  }
}

namespace Xceed.Wpf.Themes.Glass
{
  public class GlassResourceDictionary : StandInThemeResourceDictionary
  {
    public GlassResourceDictionary()
      : base( GlassResources.ApplicationBackgroundBrush )
    {
    }
  }

  public static class GlassResources
  {
    public static readonly Brush ApplicationBackgroundBrush = StandInThemeResourceDictionary.CreateBrush( 0xD6, 0xE5, 0xF5 );
  }
}

namespace Xceed.Wpf.Themes.Windows7
{
  public class Windows7ResourceDictionary : StandInThemeResourceDictionary
  {
    public Windows7ResourceDictionary()
      : base( Windows7Resources.ApplicationBackgroundBrush )
    {
    }
  }

  public static class Windows7Resources
  {
    public static readonly Brush ApplicationBackgroundBrush = StandInThemeResourceDictionary.CreateBrush( 0xF0, 0xF0, 0xF0 );
  }
}

namespace Xceed.Wpf.Themes.Windows10
{
  public class Windows10ResourceDictionary : StandInThemeResourceDictionary
  {
    public Windows10ResourceDictionary()
      : base( Windows10Resources.ApplicationBackgroundBrush )
    {
    }
  }

  public static class Windows10Resources
  {
    public static readonly Brush ApplicationBackgroundBrush = StandInThemeResourceDictionary.CreateBrush( 0xFF, 0xFF, 0xFF );
  }
}
