/*
 * Paints the down-arrow scroll button in the Windows Classic look by calling
 * ControlPaint.DrawScrollButton with ScrollButton.Down and a ButtonState chosen per state class.
 * The base Paint overloads use ButtonState.Normal, which Idle and Over inherit. Down uses a flat
 * pushed face and Disabled an inactive one. The colour, opacity and image arguments are not passed
 * to the drawing call, so the button's look comes from the system colours.
 */
using System.Drawing;
using System.Windows.Forms;
using Xceed.Utils.Drawing;

namespace Xceed.UI.Classic
{
  internal abstract class ScrollDownButton : WindowsClassicPaintable
  {
    internal class ScrollDownButtonIdle : ScrollDownButton
    {
    }

    internal class ScrollDownButtonDown : ScrollDownButton
    {
      public override void Paint(
        Graphics graphics,
        Rectangle rectangle,
        Color foreColor,
        Color backColor,
        double opacity)
      {
        // Flat and Pushed are flags combined with |, giving a pressed button without the raised 3D
        // frame.
        ControlPaint.DrawScrollButton(
          graphics,
          rectangle,
          ScrollButton.Down,
          ButtonState.Flat | ButtonState.Pushed );
      }

      public override void Paint(
        Graphics graphics,
        Rectangle rectangle,
        Color foreColor,
        Color backColor,
        Image backGroundImage,
        ContentAlignment backGroundImageAlignment,
        ImageStyle backGroundImageStyle, bool enabled,
        double opacity )
      {
        ControlPaint.DrawScrollButton(
          graphics,
          rectangle,
          ScrollButton.Down,
          ButtonState.Flat | ButtonState.Pushed );
      }
    }

    internal class ScrollDownButtonDisabled : ScrollDownButton
    {
      public override void Paint(
        Graphics graphics,
        Rectangle rectangle,
        Color foreColor,
        Color backColor,
        double opacity)
      {
        // Inactive draws the button greyed out.
        ControlPaint.DrawScrollButton(
          graphics,
          rectangle,
          ScrollButton.Down,
          ButtonState.Inactive );
      }

      public override void Paint(
        Graphics graphics,
        Rectangle rectangle,
        Color foreColor,
        Color backColor,
        Image backGroundImage,
        ContentAlignment backGroundImageAlignment,
        ImageStyle backGroundImageStyle, bool enabled,
        double opacity )
      {
        ControlPaint.DrawScrollButton(
          graphics,
          rectangle,
          ScrollButton.Down,
          ButtonState.Inactive );
      }
    }

    internal class ScrollDownButtonOver : ScrollDownButton
    {
    }


    /// <summary>
    /// Default for subclasses without their own Paint, that is Idle and Over: a normal raised
    /// button with a down arrow.
    /// </summary>
    public override void Paint(
      Graphics graphics,
      Rectangle rectangle,
      Color foreColor,
      Color backColor,
      double opacity)
    {
      ControlPaint.DrawScrollButton(
        graphics,
        rectangle,
        ScrollButton.Down,
        ButtonState.Normal);
    }

    public override void Paint(
      Graphics graphics,
      Rectangle rectangle,
      Color foreColor,
      Color backColor,
      Image backGroundImage,
      ContentAlignment backGroundImageAlignment,
      ImageStyle backGroundImageStyle, bool enabled,
      double opacity )
    {
      ControlPaint.DrawScrollButton(
        graphics,
        rectangle,
        ScrollButton.Down,
        ButtonState.Normal );
    }
  }
}
