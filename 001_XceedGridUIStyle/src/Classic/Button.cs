/*
 * Draws classic push buttons with ControlPaint.DrawButton in one of three states: Normal for the
 * base class and its idle and hover subclasses, Pushed for the pressed one and Inactive for the
 * disabled one. The colors, background image, enabled flag and opacity passed in don't change the
 * drawing.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
namespace Xceed.UI.Classic
{
  internal abstract class Button : WindowsClassicPaintable
  {
    #region Public Methods
    /// <summary>
    /// Both overloads draw the same Normal button; subclasses that override neither, such as
    /// ButtonIdle and ButtonOver, inherit it, so hover looks the same as idle.
    /// </summary>
    public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, double opacity )
    {
      ControlPaint.DrawButton( graphics, rectangle, ButtonState.Normal );
    }

    public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, Image backGroundImage, ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, bool enabled, double opacity )
    {
      ControlPaint.DrawButton( graphics, rectangle, ButtonState.Normal );
    }
    #endregion //Public Methods

    #region Paintables

    internal class ButtonIdle : Button
    {
      public ButtonIdle()
      {
      }
    }

    /// <summary>
    /// Overrides both overloads, so every Paint path draws a pushed button, including the short
    /// ones inherited from ThemeElement that forward to the five-argument overload.
    /// </summary>
    internal class ButtonDown : Button
    {
      public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, double opacity )
      {
        ControlPaint.DrawButton( graphics, rectangle, ButtonState.Pushed );
      }

      public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, Image backGroundImage, ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, bool enabled, double opacity )
      {
        ControlPaint.DrawButton( graphics, rectangle, ButtonState.Pushed );
      }
    }

    /// <summary>
    /// Both overloads draw Inactive regardless of the enabled argument.
    /// </summary>
    internal class ButtonDisabled : Button
    {
      public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, double opacity )
      {
        ControlPaint.DrawButton( graphics, rectangle, ButtonState.Inactive );
      }

      public override void Paint( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, Image backGroundImage, ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, bool enabled, double opacity )
      {
        ControlPaint.DrawButton( graphics, rectangle, ButtonState.Inactive );
      }
    }

    internal class ButtonOver : Button
    {
      public ButtonOver()
      {
      }
    }
    #endregion //Paintables
  }
}
