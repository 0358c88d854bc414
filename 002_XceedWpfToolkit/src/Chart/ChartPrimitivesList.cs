/*
 * Typed list of chart primitives that adds nothing to ListBase.
 */
namespace Xceed.Wpf.Toolkit.Chart
{
  #region public class ChartPrimitivesList<T> : ListBase<T> where T : ChartPrimitive
  public class ChartPrimitivesList<T> : ListBase<T>
    where T : ChartPrimitive
  {
  }
  #endregion
}
