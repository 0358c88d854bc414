/*
 * A single-color brush whose constructor hands the color unchanged to the Brush base constructor.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Xceed.Drawing
{
  public class SolidBrush : Brush
  {
    public SolidBrush( Color color )
      : base( color )
    {
    }

  }
}
