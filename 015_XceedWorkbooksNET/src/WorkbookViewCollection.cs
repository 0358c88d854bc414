/*
 * Keeps workbook views in a dictionary keyed by integer id and enumerates them in ascending key
 * order. The public Add uses the current count as the new key, so views added only through it get
 * keys 0, 1, 2 and so on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.Workbooks.NET
{
  public class WorkbookViewCollection : WorkbookElement, IEnumerable<WorkbookView>
  {
    private readonly Dictionary<int, WorkbookView> m_WorkbookViews = new Dictionary<int, WorkbookView>();

    internal WorkbookViewCollection( Workbook workbook )
      : base( workbook )
    { }

    public int Count
    {
      get
      {
        return m_WorkbookViews.Count;
      }
    }

    public WorkbookView this[int workbookViewId]
    {
      get
      {
        WorkbookView workbookView;
        // A missing key throws, and the message assumes that the keys run from 0 to Count - 1.
        if( m_WorkbookViews.TryGetValue( workbookViewId, out workbookView ) == false )
          throw new Exception( "This WorkbookView is not created. Last index is " + ( Count - 1 ).ToString() + ". Use Add() to create one." );
        return workbookView;
      }
    }

    public WorkbookView Add()
    {
      return Add( Count );
    }
    private WorkbookView Add( int workbookViewId )
    {
      WorkbookView workbookView;
      // An existing key returns the view already stored rather than replacing it.
      if( m_WorkbookViews.TryGetValue( workbookViewId, out workbookView ) == false )
      {
        workbookView = new WorkbookView();
        m_WorkbookViews.Add( workbookViewId, workbookView );
      }

      return workbookView;
    }

    public IEnumerator<WorkbookView> GetEnumerator()
    {
      return m_WorkbookViews.OrderBy( entry => entry.Key ).Select( entry => entry.Value ).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}
