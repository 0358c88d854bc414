using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit.Converters
{
  // Picks a stable palette color for a person's initials avatar — the same
  // name always resolves to the same color. string -> Brush.
  public class ChatInitialsBackgroundConverter : IValueConverter
  {
    // Frozen once; never reallocated per Convert call.
    private static readonly Brush[] s_palette = new[]
    {
      CreateFrozenBrush( "#1565C0" ),
      CreateFrozenBrush( "#2E7D32" ),
      CreateFrozenBrush( "#6A1B9A" ),
      CreateFrozenBrush( "#C62828" ),
      CreateFrozenBrush( "#00838F" ),
      CreateFrozenBrush( "#EF6C00" ),
      CreateFrozenBrush( "#4E342E" ),
      CreateFrozenBrush( "#37474F" )
    };

    private static Brush CreateFrozenBrush( string hex )
    {
      SolidColorBrush brush = new SolidColorBrush( (Color)ColorConverter.ConvertFromString( hex ) );
      // A frozen brush can be shared by every avatar and read from any thread, which a static
      // shared array needs.
      brush.Freeze();

      return brush;
    }

    public object Convert( object value, Type targetType,
                           object parameter, CultureInfo culture )
    {
      string name = value as string;

      // Null, non-string and blank names all get the first palette entry rather than failing.
      if( string.IsNullOrWhiteSpace( name ) )
        return s_palette[ 0 ];

      // Stable hash — same name always resolves to the same palette entry.
      int hash = 0;
      // Arithmetic wraps on overflow, so long names still give a repeatable value. For example,
      // "Ab" gives 65 * 31 + 98 = 2113, and 2113 % 8 = 1, which is the second entry.
      foreach( char c in name )
        hash = ( hash * 31 ) + c;

      int index = Math.Abs( hash ) % s_palette.Length;
      return s_palette[ index ];
    }

    public object ConvertBack( object value, Type targetType,
                               object parameter, CultureInfo culture )
    {
      throw new NotImplementedException();
    }
  }
}
