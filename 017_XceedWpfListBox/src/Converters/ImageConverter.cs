/*
 * Turns a bound value into an image for WPF bindings. Null and ImageSource values pass through
 * unchanged, a byte array is decoded into a BitmapImage, and any other value gives null.
 * Converting back always gives null.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Xceed.Wpf.ListBox.Converters
{
  public class ImageConverter : IValueConverter
  {
    #region IValueConverter Members

    public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
    {
      // If the binding target cannot take an ImageSource, UnsetValue makes the binding fall back
      // to its default.
      if( !targetType.IsAssignableFrom( typeof( ImageSource ) ) )
        return DependencyProperty.UnsetValue;

      if( ( value == null ) || ( value is ImageSource ) )
        return value;

      BitmapImage imageSource = null;

      byte[] bytes = value as byte[];
      if( bytes != null )
      {
        Stream sourceStream = new MemoryStream( bytes );

        imageSource = new BitmapImage();
        imageSource.BeginInit();
        // OnLoad reads the whole stream into memory during EndInit.
        imageSource.CacheOption = BitmapCacheOption.OnLoad;
        imageSource.StreamSource = sourceStream;
        imageSource.EndInit();
      }

      return imageSource;
    }

    public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
    {
      return null;
    }

    #endregion
  }
}
