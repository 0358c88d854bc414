/*
 * Base for paintable theme elements: subclasses draw through two abstract Paint overloads, while
 * the IPaintable overloads forward to the five-argument one with the element's default colors.
 */
using System.Drawing;
namespace Xceed.UI
{
  internal abstract class ThemeElement : IPaintable
  {
    #region Public Methods

    public abstract void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, double opacity );
    public abstract void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, Image backGroundImage, ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, bool enabled, double opacity );

    #endregion //Public Methods

    #region Public Properties

    public virtual Color DefaultBackColor
    {
      // Color.Empty unless overridden; WindowsClassicPaintable overrides both defaults with system
      // colors.
      get { return Color.Empty; }
    }

    public virtual Color DefaultForeColor
    {
      get { return Color.Empty; }
    }

    #endregion //Public Properties

    #region IPaintable Members

    public virtual void Paint( Graphics graphics, Rectangle rectangle )
    {
      // Opacity 1.0 means fully opaque; the next overload forwards the caller's opacity instead.
      this.Paint( graphics, rectangle, this.DefaultForeColor, this.DefaultBackColor, 1.0d );
    }

    public virtual void Paint( Graphics graphics, Rectangle rectangle, double opacity )
    {
      this.Paint( graphics, rectangle, this.DefaultForeColor, this.DefaultBackColor, opacity );
    }

    #endregion // IPaintable Members
  }
}
