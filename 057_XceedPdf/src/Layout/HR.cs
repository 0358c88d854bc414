/*
 * Horizontal rule block that paints only its background and borders inside its own box, clipped to
 * it. It has no content and no Measure of its own, so its size is whatever Width and Height it is
 * given.
 */
namespace Xceed.Pdf.Layout
{
  using System.Drawing;

  using Xceed.Pdf.Utils;

  public class HR : Block
  {
    #region Constructors and destructor

    // cannot be inherited
    internal HR() : base()
    {
    }

    #endregion Constructors and destructor

    #region Methods overridden from Block

    /// <summary>
    /// The graphics state and the clip are saved first and restored last.
    /// </summary>
    public override void Draw( Graphics graphics )
    {
      GraphicsState savedState = graphics.State;
      PointF viewPosition = this.ClientToView(0, 0);
      float viewLeft = viewPosition.X;
      float viewTop = viewPosition.Y;

      graphics.SaveClip(viewLeft, viewTop, _width, _height);
      Block.DrawBackground(graphics, viewLeft, viewTop, _width, _height, _backColor);
      Block.DrawBorders( graphics, viewLeft, viewTop, _width, _height, _borders );
      graphics.RestoreClip();
      graphics.State = savedState;
    }

    #endregion Methods overridden from Block
  }
}
