using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Xceed.Wpf.Toolkit.Converters
{
  // Drives left/right chat bubble alignment AND the avatar column sizing /
  // visibility, all from a single IsUserMessage bool. The target property
  // (HorizontalAlignment, UserColumnWidth, etc.) is passed as the
  // converter parameter. bool -> varies by parameter.
  public class ChatMessageAlignmentConverter : IValueConverter
  {
    public object Convert( object value, Type targetType,
                           object parameter, CultureInfo culture )
    {
      // A null or non-bool value, such as during binding setup, yields UnsetValue so the target
      // keeps its fallback or default.
      if( value is not bool isUser )
        return DependencyProperty.UnsetValue;

      string property = parameter as string;

      // The parameter must match a case name exactly, since the switch is case-sensitive.
      switch( property )
      {
        case "HorizontalAlignment":
          return ( isUser ) ? HorizontalAlignment.Right : HorizontalAlignment.Left;

        case "UserColumnWidth":
          // Right-aligned column: reserve a fixed avatar gap on the opposite side.
          return ( isUser ) ? new GridLength( 1, GridUnitType.Star ) : new GridLength( 48 );

        // This mirrors UserColumnWidth, so one column always takes the star space and the other
        // the fixed 48-pixel avatar gap.
        case "AssistantColumnWidth":
          return ( isUser ) ? new GridLength( 48 ) : new GridLength( 1, GridUnitType.Star );

        case "UserAvatarVisibility":
          return ( isUser ) ? Visibility.Visible : Visibility.Collapsed;

        case "AssistantAvatarVisibility":
          return ( isUser ) ? Visibility.Collapsed : Visibility.Visible;
      }

      // An unknown or null parameter ends here as UnsetValue.
      return DependencyProperty.UnsetValue;
    }

    public object ConvertBack( object value, Type targetType,
                               object parameter, CultureInfo culture )
    {
      throw new NotImplementedException();
    }
  }
}
