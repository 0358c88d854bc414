/*
 * Owns a list of disposable items: disposing it disposes each item in list order, then clears and
 * drops the list. List returns null afterwards, and a second Dispose does nothing.
 */
using System;
using System.Collections.Generic;

namespace Xceed.Utils.Threading
{
  internal class DisposableListContainer<T> : IDisposable where T : IDisposable
  {
    private List<T> m_list;

    public DisposableListContainer()
    {
      m_list = new List<T>();
    }

    #region IDisposable Members

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
      if (m_list != null)
      {
        if (disposing)
        {
          foreach (T item in m_list)
          {
            item.Dispose();
          }
          m_list.Clear();
        }
        m_list = null;
      }
    }

    #endregion

    #region public properties

    public IList<T> List
    {
      get { return m_list; }
    }

    #endregion
  }
}
