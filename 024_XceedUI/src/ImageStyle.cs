/*
 * Ways to place a background image: stretched, tiled or aligned.
 */
namespace Xceed.UI
{
  public enum ImageStyle
  {
    Stretch = 0,
    Tile = 1,
    Align = 2,
  }
}
