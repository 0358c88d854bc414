/*
 * Typed list of level labels that adds nothing to ListBase.
 */
namespace Xceed.Wpf.Toolkit.Chart
{
  #region public class LabelsList<T> : ListBase<T> where T : LevelLabel
  public class LabelsList<T> : ListBase<T>
    where T : LevelLabel
  {
  }
  #endregion
}
