/*
 * Formula box placements: Bottom (0) or Top (1).
 */
namespace Xceed.Editors
{
  public enum FormulaBoxPositions
  {
    Bottom,
    Top
  };
}
