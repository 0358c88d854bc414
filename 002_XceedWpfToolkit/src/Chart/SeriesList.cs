/*
 * Typed list of series that adds nothing to ListBase.
 */
namespace Xceed.Wpf.Toolkit.Chart
{
  #region public class SeriesList<T> : ListBase<T> where T : Series
  public class SeriesList<T> : ListBase<T>
    where T : Series
  {
  }
  #endregion
}
