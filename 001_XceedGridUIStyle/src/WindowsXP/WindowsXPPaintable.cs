/*
 * Base for the skin-drawn WindowsXP elements: a subclass stores one Skin, and both Paint overrides
 * hand it the full rectangle and the opacity. The fore and back colors passed in do not affect the
 * skin; the defaults are the system control colors.
 */
using System.Drawing;
using System.Windows.Forms;
using Xceed.Utils.Drawing;
using Xceed.UI.Skins;

namespace Xceed.UI.WindowsXP
{
  internal abstract class WindowsXPPaintable : ThemeElement
  {
    public override Color DefaultBackColor
    {
      get
      {
        return SystemColors.Control;
      }
    }

    public override Color DefaultForeColor
    {
      get
      {
        return SystemColors.ControlText;
      }
    }

    /// <summary>
    /// Must be set before painting, because PaintStatic calls Paint on it and a null skin throws
    /// NullReferenceException.
    /// </summary>
    public virtual Xceed.UI.Skins.Skin Skin
    {
      get
      {
        return m_skin;
      }
      set
      {
        m_skin = value;
      }
    }

    public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, double opacity )
    {
      WindowsXPPaintable.PaintStatic( graphics, rectangle, this.Skin, opacity );
    }

    public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, Image backGroundImage, ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, bool enabled, double opacity )
    {
      WindowsXPPaintable.PaintStatic( graphics, rectangle, foreColor, backColor, backGroundImage, backGroundImageAlignment, backGroundImageStyle, this.Skin, opacity );
    }

    public static void PaintStatic( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, Image backGroundImage, ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, Xceed.UI.Skins.Skin skin, double opacity )
    {
      // The background image goes into the rectangle shrunk by 2 pixels on each side, so (0, 0,
      // 100, 20) becomes (2, 2, 96, 16). The skin is painted first, so the image lands on top of
      // it.
      Rectangle contentRectangle = rectangle;
      contentRectangle.Inflate( -2, -2 );

      skin.Paint( graphics, rectangle, opacity );

      // The cast maps the UI ImageStyle value onto the drawing library's ImageStyle enum by
      // numeric value.
      DrawTool.DrawImage( graphics, contentRectangle, backGroundImage, backGroundImageAlignment, ( Xceed.Utils.Drawing.ImageStyle )backGroundImageStyle, true, opacity );
    }

    public static void PaintStatic( Graphics graphics, Rectangle rectangle, Xceed.UI.Skins.Skin skin, double opacity )
    {
      skin.Paint( graphics, rectangle, opacity );
    }

    private Xceed.UI.Skins.Skin m_skin;
  }
}
