/*
 * Enumerates the directions a gradient can run: horizontal, vertical or either diagonal.
 */
using System.Drawing.Design;

namespace Xceed.Utils.Drawing
{
  internal enum GradientStyle
  {
    Horizontal,
    Vertical,
    DiagonalUp,
    DiagonalDown
  }
}
