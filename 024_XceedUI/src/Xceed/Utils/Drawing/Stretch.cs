/*
 * Internal drawing enums for gradient direction and image placement; the placement values match
 * Xceed.UI.ImageStyle.
 */
using System.Drawing.Imaging;

namespace Xceed.Utils.Drawing
{
  internal enum GradientStyle
  {
    Horizontal = 0,
    Vertical = 1,
    DiagonalUp = 2,
    DiagonalDown = 3,
  }

  internal enum ImageStyle
  {
    Stretch = 0,
    Tile = 1,
    Align = 2,
  }
}
