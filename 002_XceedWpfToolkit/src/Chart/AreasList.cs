/*
 * Typed list of chart areas that adds nothing to ListBase.
 */
namespace Xceed.Wpf.Toolkit.Chart
{
  #region public class AreasList<T> : ListBase<T> where T : Area
  public class AreasList<T> : ListBase<T>
    where T : Area
  {
  }
  #endregion
}
