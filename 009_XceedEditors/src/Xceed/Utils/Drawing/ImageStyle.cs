/*
 * Image fill styles: Stretch, Tile or Align, numbered from zero.
 */
namespace Xceed.Utils.Drawing
{
  internal enum ImageStyle
  {
    Stretch,
    Tile,
    Align
  }
}
