/*
 * Walks a DataPointsList by index, copying each element into Current as MoveNext advances. Once
 * the end is passed, Current goes back to default and the index is parked past the end, so later
 * MoveNext calls return false until Reset starts again at index 0. It holds no resources, so
 * Dispose does nothing.
 */
using System;

namespace Xceed.Wpf.Toolkit.Chart
{
  public class DataPointEnumerator<T> : System.Collections.Generic.IEnumerator<T>
       where T : DataPoint
  {
    #region Constructor

    public DataPointEnumerator(DataPointsList<T> list)
    {
      m_list = list;
      m_index = 0;
      m_current = default(T);
    }
    #endregion //Constructor

    #region Current
    public T Current
    {
      get
      {
        return this.m_current;
      }
    }

    //Use the strongly-typed version of Current.
    System.Object System.Collections.IEnumerator.Current
    {
      get
      {
        return this.Current;
      }
    }
    #endregion //Current

    #region Dispose
    public void Dispose()
    {
      //do nothing
    }
    #endregion //Dispose

    #region MoveNext
    public bool MoveNext()
    {
      bool moved = false;

      // Count is read on each call rather than once at construction.
      if (this.m_index < m_list.Count)
      {
        this.m_current = m_list[this.m_index];
        this.m_index++;
        moved = true;
      }
      else
      {
        this.m_index = m_list.Count + 1;
        this.m_current = default(T);
      }

      return moved;
    }
    #endregion

    #region Reset
    public void Reset()
    {
      this.m_index = 0;
      this.m_current = default(T);
    }
    #endregion //Reset

    //Holds the enumerated DataPointsList<DataPoint>.
    private DataPointsList<T> m_list;

    //Enumerate the elements by index.
    private int m_index = -1;

    //Keep the current element.
    private T m_current;
  }
}
