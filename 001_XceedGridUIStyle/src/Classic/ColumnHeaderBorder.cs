/*
 * Paints the classic column header in five looks, one nested class each, all derived from an
 * abstract base that supplies system control colours and falls back to the idle look. Each look
 * has static PaintStatic overloads that fill the rectangle with the back colour, optionally draw a
 * background image inside a 2-pixel inset, and in most looks then call a static PaintBorders that
 * draws a bevel. The instance Paint overrides simply forward to these statics. The bevel uses a
 * shadow and a highlight derived from the back colour with its alpha kept, and the looks differ
 * only in which edges they draw and how far the vertical edges are shortened. Wherever a bevel is
 * drawn, it comes after the fill and the image, so it sits on top.
 */
#region Using directives

using System.Drawing;
using Xceed.Utils.Drawing;

#endregion Using directives

namespace Xceed.UI.Classic
{
  /// <summary>
  /// Abstract base whose Paint overrides delegate to ColumnHeaderBorderIdle, so a nested look that
  /// overrides nothing, such as ColumnHeaderBorderOver, paints exactly like the idle header.
  /// </summary>
  internal abstract class ColumnHeaderBorder : WindowsClassicPaintable
  {
    /// <summary>
    /// Protected, so only derived looks such as the nested classes can be instantiated.
    /// </summary>
    protected ColumnHeaderBorder ()
    {
    }

    #region DefaultBackColor PROPERTY

    /// <summary>
    /// Defaults are the system control background and text colours; ColumnHeaderBorderDown replaces
    /// both.
    /// </summary>
    public override Color DefaultBackColor
    {
      get
      {
        return System.Drawing.SystemColors.Control;
      }
    }

    #endregion

    #region DefaultForeColor PROPERTY

    public override Color DefaultForeColor
    {
      get
      {
        return System.Drawing.SystemColors.ControlText;
      }
    }

    #endregion

    /// <summary>
    /// Fallback for every look that does not override it: fills the rectangle and draws the idle
    /// bevel.
    /// </summary>
    public override void Paint (
      Graphics graphics,
      Rectangle rectangle,
      Color foreColor,
      Color backColor,
      double opacity )
    {
      ColumnHeaderBorderIdle.PaintStatic(
        graphics,
        rectangle,
        foreColor,
        backColor,
        opacity );
    }

    /// <summary>
    /// Image form of the fallback; forwards to the idle painter's image overload.
    /// </summary>
    public override void Paint (
      Graphics graphics,
      Rectangle rectangle,
      Color foreColor,
      Color backColor,
      Image backGroundImage,
      ContentAlignment backGroundImageAlignment,
      ImageStyle backGroundImageStyle, bool enabled,
      double opacity )
    {
      ColumnHeaderBorderIdle.PaintStatic(
        graphics,
        rectangle,
        foreColor,
        backColor,
        backGroundImage,
        backGroundImageAlignment,
        backGroundImageStyle,
        opacity );
    }

    #region ColumnHeaderBorderIdle NESTED CLASS

    /// <summary>
    /// Idle look: full-width top and bottom edges, with both vertical edges shortened at each end.
    /// </summary>
    internal class ColumnHeaderBorderIdle : ColumnHeaderBorder
    {
      /// <summary>
      /// Draws a raised bevel: light top and left edges, dark bottom and right edges. The corner
      /// points address the last pixel row and column inside the rectangle, hence the -1 on width
      /// and height.
      /// </summary>
      public static void PaintBorders (
        Graphics graphics,
        Rectangle rectangle,
        Color foreColor,
        Color backColor,
        double opacity )
      {
        // ControlPaint.Dark gives a darker shade of backColor, and FromArgb restores the back
        // colour's alpha, so a translucent background gets an equally translucent shadow.
        Color shadow
          = System.Drawing.Color.FromArgb(
            backColor.A,
            System.Windows.Forms.ControlPaint.Dark( backColor ) );

        // ControlPaint.LightLight gives a much lighter shade for the highlight, with the same
        // alpha handling.
        Color highlight
          = System.Drawing.Color.FromArgb(
            backColor.A,
            System.Windows.Forms.ControlPaint.LightLight( backColor ) );

        // For a rectangle at (10,5) sized 80x20, the four corners are bottomLeft (10,24), topLeft
        // (10,5), topRight (89,5) and bottomRight (89,24).
        Point bottomLeft
          = new Point(
            rectangle.X,
            rectangle.Y + rectangle.Height - 1 );

        Point topLeft
          = new Point(
            rectangle.X,
            rectangle.Y );

        Point topRight
          = new Point(
            rectangle.X + rectangle.Width - 1,
            rectangle.Y );

        Point bottomRight
          = new Point(
            rectangle.X + rectangle.Width - 1,
            rectangle.Y + rectangle.Height - 1 );

        // The horizontal edges use the unadjusted corners, so they span the full width: shadow
        // along the bottom, highlight along the top.
        DrawTool.DrawSolidColorLines(
          graphics,
          bottomLeft,
          bottomRight,
          shadow,
          opacity );

        DrawTool.DrawSolidColorLines(
          graphics,
          topLeft,
          topRight,
          highlight,
          opacity );

        // Shortens the left edge so it starts 2 rows below the top and ends 3 rows above the
        // bottom; in the example it runs from (10,7) to (10,21). The points are changed in place,
        // so these adjustments must come after the horizontal edges are drawn.
        bottomLeft.Y -= 3;
        topLeft.Y += 2;

        DrawTool.DrawSolidColorLines(
          graphics,
          topLeft,
          bottomLeft,
          highlight,
          opacity );

        // The right edge gets the same inset and runs from (89,21) up to (89,7) in the example.
        bottomRight.Y -= 3;
        topRight.Y += 2;

        DrawTool.DrawSolidColorLines(
          graphics,
          bottomRight,
          topRight,
          shadow,
          opacity );
      }

      //---> FIN paintBorders

      //---> PaintStatic

      public static void PaintStatic (
        Graphics graphics,
        Rectangle rectangle,
        Color foreColor,
        Color backColor,
        double opacity )
      {
        // Fills first so the bevel drawn afterwards is not painted over.
        DrawTool.DrawSolidColor(
          graphics,
          rectangle,
          backColor,
          opacity );

        PaintBorders(
          graphics,
          rectangle,
          foreColor,
          backColor,
          opacity );
      }

      /// <summary>
      /// Draws the fill, then the image, then the bevel. The image is kept 2 pixels inside each
      /// side, so the bevel lines do not cover it.
      /// </summary>
      public static void PaintStatic (
        Graphics graphics,
        Rectangle rectangle,
        Color foreColor,
        Color backColor,
        Image backGroundImage,
        ContentAlignment backGroundImageAlignment,
        ImageStyle backGroundImageStyle,
        double opacity )
      {
        DrawTool.DrawSolidColor(
          graphics,
          rectangle,
          backColor,
          opacity );

        Rectangle innerContentRectangle = rectangle;
        // Inflate(-2,-2) moves each side in by 2 pixels: a rectangle at (10,5) sized 80x20 becomes
        // (12,7) sized 76x16.
        innerContentRectangle.Inflate( -2, -2 );

        DrawTool.DrawImage(
          graphics,
          innerContentRectangle,
          backGroundImage,
          backGroundImageAlignment,
          ( Xceed.Utils.Drawing.ImageStyle )backGroundImageStyle,
          true,
          opacity );

        PaintBorders(
          graphics,
          rectangle,
          foreColor,
          backColor,
          opacity );
      }

      //FIN PaintStatic
    }

    #endregion ColumnHeaderBorderIdle NESTED CLASS

    #region ColumnHeaderBorderDown NESTED CLASS

    /// <summary>
    /// Pressed look: a flat fill, plus the image in the image form, with no bevel at all, which
    /// sets it apart from the raised looks.
    /// </summary>
    internal class ColumnHeaderBorderDown : ColumnHeaderBorder
    {
      #region DefaultForeColor PROPERTY

      /// <summary>
      /// Defaults are white on black instead of the system colours of the base.
      /// </summary>
      public override Color DefaultForeColor
      {
        get
        {
          return Color.White;
        }
      }

      #endregion

      #region DefaultBackColor PROPERTY

      public override Color DefaultBackColor
      {
        get
        {
          return Color.Black;
        }
      }

      #endregion

      public override void Paint (
        Graphics graphics,
        Rectangle rectangle,
        Color foreColor,
        Color backColor,
        double opacity )
      {
        ColumnHeaderBorderDown.PaintStatic(
          graphics,
          rectangle,
          foreColor,
          backColor,
          opacity );
      }

      /// <summary>
      /// Forwards to this class's own image overload rather than to the idle one inherited from the
      /// base.
      /// </summary>
      public override void Paint (
        Graphics graphics,
        Rectangle rectangle,
        Color foreColor,
        Color backColor,
        System.Drawing.Image backGroundImage,
        System.Drawing.ContentAlignment backGroundImageAlignment,
        ImageStyle backGroundImageStyle, bool enabled,
        double opacity )
      {
        PaintStatic(
          graphics,
          rectangle,
          foreColor,
          backColor,
          backGroundImage,
          backGroundImageAlignment,
          backGroundImageStyle,
          opacity );
      }

      //---> PaintStatic

      public static void PaintStatic (
        Graphics graphics,
        Rectangle rectangle,
        Color foreColor,
        Color backColor,
        double opacity )
      {
        // Plain fill only; with no PaintBorders call, the pressed header shows no bevel.
        DrawTool.DrawSolidColor(
          graphics,
          rectangle,
          backColor );
      }

      public static void PaintStatic (
        Graphics graphics,
        Rectangle rectangle,
        Color foreColor,
        Color backColor,
        Image backGroundImage,
        ContentAlignment backGroundImageAlignment,
        ImageStyle backGroundImageStyle,
        double opacity )
      {
        DrawTool.DrawSolidColor(
          graphics,
          rectangle,
          backColor,
          opacity );

        // Uses the same 2-pixel inset as the raised looks, so an image stays in the same place
        // when the header switches between pressed and not pressed.
        Rectangle innerContentRectangle = rectangle;
        innerContentRectangle.Inflate( -2, -2 );

        DrawTool.DrawImage(
          graphics,
          innerContentRectangle,
          backGroundImage,
          backGroundImageAlignment,
          ( Xceed.Utils.Drawing.ImageStyle )backGroundImageStyle,
          true,
          opacity );
      }

      //FIN PaintStatic
    }

    #endregion ColumnHeaderBorderDown NESTED CLASS

    #region ColumnHeaderBorderOver NESTED CLASS

    /// <summary>
    /// Adds nothing, so hover paints through the base Paint overrides exactly like
    /// ColumnHeaderBorderIdle.
    /// </summary>
    internal class ColumnHeaderBorderOver : ColumnHeaderBorder
    {
    }

    #endregion ColumnHeaderBorderOver NESTED CLASS

    #region ColumnHeaderBorderFirst NESTED CLASS

    /// <summary>
    /// Look without a left edge: it draws only the top, the bottom and the shortened right edge.
    /// </summary>
    internal class ColumnHeaderBorderFirst : ColumnHeaderBorder
    {
      /// <summary>
      /// Both Paint forms are overridden, so the base's idle fallback is never used for this look.
      /// </summary>
      public override void Paint (
        Graphics graphics,
        Rectangle rectangle,
        Color foreColor,
        Color backColor,
        double opacity )
      {
        ColumnHeaderBorderFirst.PaintStatic(
          graphics,
          rectangle,
          foreColor,
          backColor,
          opacity );
      }

      public override void Paint (
        Graphics graphics,
        Rectangle rectangle,
        Color foreColor,
        Color backColor,
        Image backGroundImage,
        ContentAlignment backGroundImageAlignment,
        ImageStyle backGroundImageStyle, bool enabled,
        double opacity )
      {
        PaintStatic(
          graphics,
          rectangle,
          foreColor,
          backColor,
          backGroundImage,
          backGroundImageAlignment,
          backGroundImageStyle,
          opacity );
      }

      /// <summary>
      /// Same corners and horizontal edges as the idle look, but no left highlight edge is drawn.
      /// </summary>
      public static void PaintBorders (
        Graphics graphics,
        Rectangle rectangle,
        Color foreColor,
        Color backColor,
        double opacity )
      {
        Color shadow
          = System.Drawing.Color.FromArgb(
            backColor.A,
            System.Windows.Forms.ControlPaint.Dark( backColor ) );

        Color highlight
          = System.Drawing.Color.FromArgb(
            backColor.A,
            System.Windows.Forms.ControlPaint.LightLight( backColor ) );

        Point bottomLeft
          = new Point(
            rectangle.X,
            rectangle.Y + rectangle.Height - 1 );

        Point topLeft
          = new Point(
            rectangle.X,
            rectangle.Y );

        Point topRight
          = new Point(
            rectangle.X + rectangle.Width - 1,
            rectangle.Y );

        Point bottomRight
          = new Point(
            rectangle.X + rectangle.Width - 1,
            rectangle.Y + rectangle.Height - 1 );

        DrawTool.DrawSolidColorLines(
          graphics,
          bottomLeft,
          bottomRight,
          shadow,
          opacity );

        DrawTool.DrawSolidColorLines(
          graphics,
          topLeft,
          topRight,
          highlight,
          opacity );

        // Only the right edge is shortened, 2 rows from the top and 3 from the bottom, exactly as
        // in the idle look.
        bottomRight.Y -= 3;
        topRight.Y += 2;

        DrawTool.DrawSolidColorLines(
          graphics,
          bottomRight,
          topRight,
          shadow,
          opacity );
      }

      //FIN paintBorders

      public static void PaintStatic (
        Graphics graphics,
        Rectangle rectangle,
        Color foreColor,
        Color backColor,
        double opacity )
      {
        // Fills the rectangle, then draws the bevel on top.
        DrawTool.DrawSolidColor(
          graphics,
          rectangle,
          backColor );

        PaintBorders(
          graphics,
          rectangle,
          foreColor,
          backColor,
          opacity );
      }

      /// <summary>
      /// Same fill, inset image and bevel sequence as the idle look, using this class's bevel.
      /// </summary>
      public static void PaintStatic (
        Graphics graphics,
        Rectangle rectangle,
        Color foreColor,
        Color backColor,
        Image backGroundImage,
        ContentAlignment backGroundImageAlignment,
        ImageStyle backGroundImageStyle,
        double opacity )
      {
        DrawTool.DrawSolidColor(
          graphics,
          rectangle,
          backColor,
          opacity );

        Rectangle innerContentRectangle = rectangle;
        innerContentRectangle.Inflate( -2, -2 );

        DrawTool.DrawImage(
          graphics,
          innerContentRectangle,
          backGroundImage,
          backGroundImageAlignment,
          ( Xceed.Utils.Drawing.ImageStyle )backGroundImageStyle,
          true,
          opacity );

        PaintBorders(
          graphics,
          rectangle,
          foreColor,
          backColor,
          opacity );
      }

      //FIN PaintStatic
    }

    #endregion ColumnHeaderBorderFirst NESTED CLASS

    #region ColumnHeaderBorderLast NESTED CLASS

    /// <summary>
    /// Last look: a left edge shortened like the idle one, but a right edge that spans almost the
    /// full height.
    /// </summary>
    internal class ColumnHeaderBorderLast : ColumnHeaderBorder
    {
      /// <summary>
      /// Both Paint forms are overridden so this look replaces the base's idle fallback.
      /// </summary>
      public override void Paint (
        Graphics graphics,
        Rectangle rectangle,
        Color foreColor,
        Color backColor,
        double opacity )
      {
        ColumnHeaderBorderLast.PaintStatic(
          graphics,
          rectangle,
          foreColor,
          backColor,
          opacity );
      }

      public override void Paint (
        Graphics graphics,
        Rectangle rectangle,
        Color foreColor,
        Color backColor,
        Image backGroundImage,
        ContentAlignment backGroundImageAlignment,
        ImageStyle backGroundImageStyle, bool enabled,
        double opacity )
      {
        PaintStatic(
          graphics,
          rectangle,
          foreColor,
          backColor,
          backGroundImage,
          backGroundImageAlignment,
          backGroundImageStyle,
          opacity );
      }

      public static void PaintBorders (
        Graphics graphics,
        Rectangle rectangle,
        Color foreColor,
        Color backColor,
        double opacity )
      {
        Color shadow
          = System.Drawing.Color.FromArgb(
            backColor.A,
            System.Windows.Forms.ControlPaint.Dark( backColor ) );

        Color highlight
          = System.Drawing.Color.FromArgb(
            backColor.A,
            System.Windows.Forms.ControlPaint.LightLight( backColor ) );

        Point bottomLeft
          = new Point(
            rectangle.X,
            rectangle.Y + rectangle.Height - 1 );

        Point topLeft
          = new Point(
            rectangle.X,
            rectangle.Y );

        Point topRight
          = new Point(
            rectangle.X + rectangle.Width - 1,
            rectangle.Y );

        Point bottomRight
          = new Point(
            rectangle.X + rectangle.Width - 1,
            rectangle.Y + rectangle.Height - 1 );

        DrawTool.DrawSolidColorLines(
          graphics,
          bottomLeft,
          bottomRight,
          shadow,
          opacity );

        DrawTool.DrawSolidColorLines(
          graphics,
          topLeft,
          topRight,
          highlight,
          opacity );

        // Left edge shortened exactly as in the idle look: from (10,7) to (10,21) in the example.
        bottomLeft.Y -= 3;
        topLeft.Y += 2;

        DrawTool.DrawSolidColorLines(
          graphics,
          topLeft,
          bottomLeft,
          highlight,
          opacity );

        // The right edge drops only the bottom row and leaves topRight unchanged, so in the
        // example it runs from (89,23) to (89,5) and meets the top edge.
        bottomRight.Y -= 1;

        DrawTool.DrawSolidColorLines(
          graphics,
          bottomRight,
          topRight,
          shadow,
          opacity );
      }

      //FIN paintBorders

      public static void PaintStatic (
        Graphics graphics,
        Rectangle rectangle,
        Color foreColor,
        Color backColor,
        double opacity )
      {
        DrawTool.DrawSolidColor(
          graphics,
          rectangle,
          backColor );

        PaintBorders(
          graphics,
          rectangle,
          foreColor,
          backColor,
          opacity );
      }

      /// <summary>
      /// Fill, then the image in the 2-pixel inset, then this look's bevel.
      /// </summary>
      public static void PaintStatic (
        Graphics graphics,
        Rectangle rectangle,
        Color foreColor,
        Color backColor,
        Image backGroundImage,
        ContentAlignment backGroundImageAlignment,
        ImageStyle backGroundImageStyle,
        double opacity )
      {
        DrawTool.DrawSolidColor(
          graphics,
          rectangle,
          backColor,
          opacity );

        Rectangle innerContentRectangle = rectangle;
        innerContentRectangle.Inflate( -2, -2 );

        DrawTool.DrawImage(
          graphics,
          innerContentRectangle,
          backGroundImage,
          backGroundImageAlignment,
          ( Xceed.Utils.Drawing.ImageStyle )backGroundImageStyle,
          true,
          opacity );

        PaintBorders(
          graphics,
          rectangle,
          foreColor,
          backColor,
          opacity );
      }

      //FIN PaintStatic
    }

    #endregion ColumnHeaderBorderLast NESTED CLASS

    #region ColumnHeaderBorderAlone NESTED CLASS

    /// <summary>
    /// Alone look: top edge, bottom edge and a full-height right edge, with no left edge.
    /// </summary>
    internal class ColumnHeaderBorderAlone : ColumnHeaderBorder
    {
      public override void Paint (
        Graphics graphics,
        Rectangle rectangle,
        Color foreColor,
        Color backColor,
        double opacity )
      {
        ColumnHeaderBorderAlone.PaintStatic(
          graphics,
          rectangle,
          foreColor,
          backColor,
          opacity );
      }

      public override void Paint (
        Graphics graphics,
        Rectangle rectangle,
        Color foreColor,
        Color backColor,
        System.Drawing.Image backGroundImage,
        System.Drawing.ContentAlignment backGroundImageAlignment,
        ImageStyle backGroundImageStyle, bool enabled,
        double opacity )
      {
        PaintStatic(
          graphics,
          rectangle,
          foreColor,
          backColor,
          backGroundImage,
          backGroundImageAlignment,
          backGroundImageStyle,
          opacity );
      }

      /// <summary>
      /// No point is adjusted, so the right shadow runs from corner to corner, (89,24) to (89,5) in
      /// the example, and touches the ends of both horizontal edges.
      /// </summary>
      public static void PaintBorders (
        Graphics graphics,
        Rectangle rectangle,
        Color foreColor,
        Color backColor,
        double opacity )
      {
        Color shadow
          = System.Drawing.Color.FromArgb(
            backColor.A,
            System.Windows.Forms.ControlPaint.Dark( backColor ) );

        Color highlight
          = System.Drawing.Color.FromArgb(
            backColor.A,
            System.Windows.Forms.ControlPaint.LightLight( backColor ) );

        Point bottomLeft
          = new Point(
            rectangle.X,
            rectangle.Y + rectangle.Height - 1 );

        Point topLeft
          = new Point(
            rectangle.X,
            rectangle.Y );

        Point topRight
          = new Point(
            rectangle.X + rectangle.Width - 1,
            rectangle.Y );

        Point bottomRight
          = new Point(
            rectangle.X + rectangle.Width - 1,
            rectangle.Y + rectangle.Height - 1 );

        DrawTool.DrawSolidColorLines(
          graphics,
          bottomLeft,
          bottomRight,
          shadow,
          opacity );

        DrawTool.DrawSolidColorLines(
          graphics,
          topLeft,
          topRight,
          highlight,
          opacity );

        DrawTool.DrawSolidColorLines(
          graphics,
          bottomRight,
          topRight,
          shadow,
          opacity );
      }

      //FIN paintBorders

      public static void PaintStatic (
        Graphics graphics,
        Rectangle rectangle,
        Color foreColor,
        Color backColor,
        double opacity )
      {
        DrawTool.DrawSolidColor(
          graphics,
          rectangle,
          backColor );

        PaintBorders(
          graphics,
          rectangle,
          foreColor,
          backColor,
          opacity );
      }

      /// <summary>
      /// Same fill, inset image and bevel sequence as the other raised looks, ending with this
      /// class's bevel.
      /// </summary>
      public static void PaintStatic (
        Graphics graphics,
        Rectangle rectangle,
        Color foreColor,
        Color backColor,
        Image backGroundImage,
        ContentAlignment backGroundImageAlignment,
        ImageStyle backGroundImageStyle,
        double opacity )
      {
        DrawTool.DrawSolidColor(
          graphics,
          rectangle,
          backColor,
          opacity );

        Rectangle innerContentRectangle = rectangle;
        innerContentRectangle.Inflate( -2, -2 );

        DrawTool.DrawImage(
          graphics,
          innerContentRectangle,
          backGroundImage,
          backGroundImageAlignment,
          ( Xceed.Utils.Drawing.ImageStyle )backGroundImageStyle,
          true,
          opacity );

        PaintBorders(
          graphics,
          rectangle,
          foreColor,
          backColor,
          opacity );
      }

      //FIN PaintStatic
    }

    #endregion ColumnHeaderBorderAlone NESTED CLASS
  }
}
