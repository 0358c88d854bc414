/*
 * Internal painting contract. The Paint overloads range from a bare rectangle to explicit colors,
 * background image and placement, enabled state and opacity, and the default colors are exposed
 * alongside them.
 */
using System.Drawing;

namespace Xceed.UI
{
  internal interface IPaintable
  {
    Color DefaultBackColor { get; }

    Color DefaultForeColor { get; }

    void Paint( Graphics graphics, Rectangle rectangle );

    void Paint( Graphics graphics, Rectangle rectangle, double opacity );

    void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, double opacity );

    void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, Image backGroundImage, ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, bool enabled, double opacity );
  }
}
