using System.Windows.Media;

namespace Xceed.Wpf.Toolkit.MaterialControls
{
  /// <summary>
  /// Implemented by the Material controls: the accent their brushes are derived from.
  /// </summary>
  public interface IMaterialBrushes
  {
    MaterialAccentEnum MaterialAccent { get; set; }
  }

  /// <summary>
  /// The accent brush of each Material palette (its 500 shade) and the foreground that reads on it.
  /// </summary>
  public static class DefaultMaterialBrushes
  {
    public const MaterialAccentEnum DefaultMaterialAccent = MaterialAccentEnum.Blue;

    // Indexed by MaterialAccentEnum.
    private static readonly uint[] AccentColors = new uint[]
    {
      0xFFF44336, 0xFFE91E63, 0xFF9C27B0, 0xFF673AB7, 0xFF3F51B5, 0xFF2196F3, 0xFF03A9F4, 0xFF00BCD4, 0xFF009688, 0xFF4CAF50,
      0xFF8BC34A, 0xFFCDDC39, 0xFFFFEB3B, 0xFFFFC107, 0xFFFF9800, 0xFFFF5722, 0xFF795548, 0xFF9E9E9E, 0xFF607D8B
    };

    private static Color GetMaterialAccentColor( MaterialAccentEnum accent )
    {
      uint argb = AccentColors[ ( int )accent ];
      return Color.FromArgb( ( byte )( argb >> 24 ), ( byte )( argb >> 16 ), ( byte )( argb >> 8 ), ( byte )argb );
    }

    public static Brush GetMaterialAccentBrush( MaterialAccentEnum accent )
    {
      SolidColorBrush brush = new SolidColorBrush( DefaultMaterialBrushes.GetMaterialAccentColor( accent ) );
      brush.Freeze();
      return brush;
    }

    /// <summary>Black on light accents, white on dark ones.</summary>
    public static Brush GetMaterialForeground( MaterialAccentEnum accent )
    {
      return DefaultMaterialBrushes.IsLight( accent ) ? Brushes.Black : Brushes.White;
    }

    /// <summary>The foreground that reads on a custom accent brush: black on a light solid colour, else white.</summary>
    public static Brush GetMaterialForeground( Brush accentBrush )
    {
      SolidColorBrush solid = accentBrush as SolidColorBrush;
      return ( solid != null && DefaultMaterialBrushes.IsLight( solid.Color.R, solid.Color.G, solid.Color.B ) ) ? Brushes.Black : Brushes.White;
    }

    internal static bool IsLight( MaterialAccentEnum accent )
    {
      uint argb = AccentColors[ ( int )accent ];
      return DefaultMaterialBrushes.IsLight( ( byte )( argb >> 16 ), ( byte )( argb >> 8 ), ( byte )argb );
    }

    /// <summary>Luma (ITU-R BT.601 weights), 0 to 255, above 160.</summary>
    internal static bool IsLight( byte r, byte g, byte b )
    {
      return 0.299 * r + 0.587 * g + 0.114 * b > 160;
    }
  }
}
