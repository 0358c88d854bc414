/*
 * Gradient directions: Horizontal, Vertical, DiagonalUp or DiagonalDown, numbered from zero.
 */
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
