using Xceed.Wpf.Themes.Metro;

// The colour brushes of the grid's Metro theme (Light/Brushes.xaml, Dark/Brushes.xaml), built by the Metro
// base with the theme's colour mode.
namespace Xceed.Wpf.DataGrid.Themes.Metro.Light
{
  public partial class Brushes : MetroStylesBase
  {
    public Brushes( ColorModeEnum colorMode )
    {
    }

    public override void Initialize()
    {
      this.InitializeComponent();
    }
  }
}

namespace Xceed.Wpf.DataGrid.Themes.Metro.Dark
{
  public partial class Brushes : MetroStylesBase
  {
    public Brushes( ColorModeEnum colorMode )
    {
    }

    public override void Initialize()
    {
      this.InitializeComponent();
    }
  }
}
