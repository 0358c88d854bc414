/*
 * Lists fill patterns by declared order with no explicit values, from None and Solid through the
 * gray densities to the stripes and crosshatches.
 */
namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// Represents the fill styles for shaded areas.
  /// </summary>
  public enum FillPattern
  {
    /// <summary>
    /// None is 0, so an unset FillPattern means no fill.
    /// </summary>
    None,
    Solid,
    Gray75,
    Gray50,
    Gray25,
    Gray12,
    Gray6,
    HorizontalStripe,
    VerticalStripe,
    ReverseDiagonalStripe,
    DiagonalStripe,
    DiagonalCrosshatch,
    ThickDiagonalCrosshatch,
    ThinHorizontalStripe,
    ThinVerticalStripe,
    ThinReverseDiagonalStripe,
    ThinDiagonalStripe,
    ThinHorizontalCrosshatch,
    ThinDiagonalCrosshatch,
  }
}
