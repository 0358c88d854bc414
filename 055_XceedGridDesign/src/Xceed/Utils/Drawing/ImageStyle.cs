/*
 * Enumerates how an image is laid out: stretched, tiled or aligned.
 */
using System.Drawing.Design;
using Xceed.Utils.Drawing;

namespace Xceed.Utils.Drawing
{
  internal enum ImageStyle
  {
    Stretch,
    Tile,
    Align
  }
}
