/*
 * Internal typed list of legend items that adds nothing to ListBase.
 */
namespace Xceed.Wpf.Toolkit.Chart
{
  #region internal class LegendItemsList<T> : ListBase<T> where T : LegendItemBase
  internal class LegendItemsList<T> : ListBase<T>
    where T : LegendItemBase
  {
  }
  #endregion
}
