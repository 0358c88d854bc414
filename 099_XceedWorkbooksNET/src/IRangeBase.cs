/*
 * Contract for a range over elements of type T, bounded by settable starting and ending elements,
 * exposing a count, a list of its elements, content replacement by single value or by sequences,
 * and clearing.
 */
using System.Collections.Generic;

namespace Xceed.Workbooks.NET
{
  public interface IRangeBase<T>
  {
    #region Count Property

    int Count
    {
      get;
    }

    #endregion Count Property

    #region Elements Property

    List<T> Elements
    {
      get;
    }

    #endregion Elements Property

    #region EndingElement Property

    T EndingElement
    {
      get;
      set;
    }

    #endregion EndingElement Property

    #region StartingElement Property

    T StartingElement
    {
      get;
      set;
    }

    #endregion StartingElement Property

    #region Methods
    int ReplaceContent( object searchValue, object newValue );

    int ReplaceContents<TSearch, TNew>( IEnumerable<TSearch> searchValues, IEnumerable<TNew> newValues );

    /// <summary>
    /// ClearOptions values are distinct bits with All as their union, so callers can combine them,
    /// such as Contents | Styles.
    /// </summary>
    void Clear( ClearOptions clearOptions );
    #endregion Methods
  }
}
