/*
 * Typed list of grid lines that adds nothing to ListBase.
 */
namespace Xceed.Wpf.Toolkit.Chart
{
  #region public class GridPrimitivesList<T> : ListBase<T> where T : GridLine
  public class GridPrimitivesList<T> : ListBase<T>
    where T : GridLine
  {
  }
  #endregion
}
