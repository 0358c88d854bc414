/*
 * Derives two background colors from the current system colors. One brightens the control color in
 * HSV space, and the other blends the window color with the menu bar color.
 */
using System;
using System.Drawing;

using Xceed.Utils.Drawing;

namespace Xceed.DockingWindows
{
  internal static class AppearanceHelper
  {
    public static Color TabStripBackground2003
    {
      get
      {
        HSVColor controlHSV = new HSVColor(SystemColors.Control);

        const double BrightnessIncrement = 0.14;

        double brightness = controlHSV.Value + BrightnessIncrement;

        // The HSV value has to stay within 0..1. For example, a control color at value 0.9 becomes
        // 1.04, which is capped to 1.
        if (brightness > 1)
        {
          brightness = 1;
        }

        controlHSV.Value = brightness;

        return controlHSV.ToColor();
      }
    }

    public static Color AutoHideFrameBackground2005
    {
      get
      {
        Color windowColor = SystemColors.Window;
        Color menuBarColor = SystemColors.MenuBar;

        double factor = 0.20;
        double invertedFactor = 1.0 - factor;

        // This is a weighted blend of 80% window and 20% menu bar. For example, window red 255 and
        // menu bar red 240 give 204 + 48 = 252.
        int red = ( int )( windowColor.R * invertedFactor + menuBarColor.R * factor );
        int green = ( int )( windowColor.G * invertedFactor + menuBarColor.G * factor );
        int blue = ( int )( windowColor.B * invertedFactor + menuBarColor.B * factor );

        return Color.FromArgb(
          Math.Min( red, 255 ),
          Math.Min( green, 255 ),
          Math.Min( blue, 255 ) );
      }
    }
  }
}
