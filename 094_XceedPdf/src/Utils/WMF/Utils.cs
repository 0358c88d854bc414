/*
 * Returns the direction from the first point to the second in degrees, counterclockwise from the
 * positive x axis. Results fall within [0, 360), except that straight down gives -90 and
 * coincident points give 0; for example, (1, -1) gives 315.
 */
using System;

namespace Xceed.Pdf.Utils.WMF {

/// <exclude/>
internal class Utils {

  internal static float Angle(float x1, float y1, float x2, float y2) {
    float x = x2 - x1;
    float y = y2 - y1;
    if (x == 0.0F && y > 0.0F)
    {
      return 90.0F;
    }
    if (x == 0.0F && y < 0.0F) {
      return -90.0F;
    }
    if (x == 0.0F) {
      return 0.0F;
    }
    double angle = Math.Atan(Math.Abs(y / x));
    if (y >= 0.0F && x < 0.0F) {
      angle = Math.PI - angle;
    }
    if (y < 0.0F && x < 0.0F) {
      angle = Math.PI + angle;
    }
    if (y < 0.0F && x > 0.0F) {
      angle = (Math.PI * 2.0D) - angle;
    }
    return (float) (angle * 180.0D / Math.PI);
  }
}
}
