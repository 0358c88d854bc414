/*
 * Typed list of ticks that adds nothing to ListBase.
 */
namespace Xceed.Wpf.Toolkit.Chart
{
  #region public class TicksList<T> : ListBase<T> where T : Tick
  public class TicksList<T> : ListBase<T>
    where T : Tick
  {
  }
  #endregion
}
