/*
 * Wraps a layout shape as a unit of type Shape.
 */
namespace Xceed.Pdf.Layout.Text.Blocks
{
  internal class Shape: UnitData
  {
    internal Shape()
    {
      _type = UnitType.Shape;
    }

    internal Xceed.Pdf.Layout.Shape.Shape InternalShape { get; set; }
  }
}
