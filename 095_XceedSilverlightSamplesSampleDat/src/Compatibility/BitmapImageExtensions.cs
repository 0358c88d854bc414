using System.IO;
using System.Windows.Media.Imaging;

namespace Xceed.Silverlight.Compatibility
{
  /// <summary>
  /// The Silverlight BitmapImage.SetSource( Stream ) in its WPF form.
  /// </summary>
  internal static class BitmapImageExtensions
  {
    /// <summary>
    /// Decodes the whole stream at once, as Silverlight does, so the caller may rewind or reuse
    /// the stream afterwards.
    /// </summary>
    public static void SetSource( this BitmapImage image, Stream streamSource )
    {
      image.BeginInit();
      image.CacheOption = BitmapCacheOption.OnLoad;
      image.StreamSource = streamSource;
      image.EndInit();
    }
  }
}
