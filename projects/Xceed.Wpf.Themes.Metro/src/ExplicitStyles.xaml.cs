using System.Windows.Media;

namespace Xceed.Wpf.Themes.Metro
{
  /// <summary>
  /// The Metro styles, keyed (StyleUsageMode.Explicit), over the colour mode's brushes and the
  /// accent brush that MetroThemeResourceDictionaryBase puts in each dictionary.
  /// </summary>
  public partial class ExplicitStyles : MetroStylesBase
  {
    internal const string BackgroundBrushKey = "MetroBackgroundBrush";
    internal const string ForegroundBrushKey = "MetroForegroundBrush";

    public ExplicitStyles( ColorModeEnum colorMode )
    {
      this.ColorMode = colorMode;
    }

    internal ColorModeEnum ColorMode { get; private set; }

    public override void Initialize()
    {
      bool dark = ( this.ColorMode == ColorModeEnum.Dark );
      this.EnsureResource( BackgroundBrushKey, new SolidColorBrush( dark ? Color.FromRgb( 0x1E, 0x1E, 0x1E ) : Colors.White ).GetAsFrozen() );
      this.EnsureResource( ForegroundBrushKey, new SolidColorBrush( dark ? Colors.White : Color.FromRgb( 0x1E, 0x1E, 0x1E ) ).GetAsFrozen() );
      this.InitializeComponent();
    }
  }
}
