/*
 * Five picture formats; Jpeg, value 0, is the default when unset.
 */
namespace Xceed.Workbooks.NET
{
  public enum PictureFormat
  {
    Jpeg,
    Png,
    Bmp,
    Gif,
    Tiff
  }
}
