using System;
using System.Collections;

namespace Xceed.DockingWindows.TabStrip
{
  /// <summary>
  /// The ordered tabs of a TabStrip. Every change lays the strip out again; removing the selected
  /// tab selects its neighbour.
  /// </summary>
  internal class TabCollection : ICollection
  {
    public TabCollection( TabStrip tabStrip )
    {
      if( tabStrip == null )
        throw new ArgumentNullException( "tabStrip" );

      m_tabStrip = tabStrip;
    }

    public int Count
    {
      get
      {
        return m_tabs.Count;
      }
    }

    public Tab this[ int index ]
    {
      get
      {
        return ( Tab )m_tabs[ index ];
      }
    }

    public int Add( Tab tab )
    {
      this.Insert( m_tabs.Count, tab );
      // Insert appends at the end, so the new tab's index is Count - 1.
      return m_tabs.Count - 1;
    }

    public void Insert( int index, Tab tab )
    {
      if( tab == null )
        throw new ArgumentNullException( "tab" );

      // A tab is tied to its strip when constructed and cannot be added to another strip.
      if( tab.TabStrip != m_tabStrip )
        throw new ArgumentException( "The tab belongs to another TabStrip.", "tab" );

      // The same tab cannot appear twice.
      if( m_tabs.Contains( tab ) )
        throw new ArgumentException( "The tab is already part of this TabStrip.", "tab" );

      m_tabs.Insert( index, tab );
      // The collapsed state is set before the layout is invalidated.
      m_tabStrip.SetTabCollapsedState( tab );
      m_tabStrip.InvalidateLayout();
    }

    public void Remove( Tab tab )
    {
      int index = m_tabs.IndexOf( tab );

      // Removing a tab that is absent, or null, does nothing.
      if( index < 0 )
        return;

      m_tabs.RemoveAt( index );

      if( m_tabStrip.SelectedTab == tab )
        m_tabStrip.SelectedTab = ( m_tabs.Count == 0 ) ? null : this[ Math.Min( index, m_tabs.Count - 1 ) ];

      m_tabStrip.InvalidateLayout();
    }

    public bool Contains( Tab tab )
    {
      return m_tabs.Contains( tab );
    }

    public int IndexOf( Tab tab )
    {
      return m_tabs.IndexOf( tab );
    }

    /// <summary>
    /// Moves a tab of this collection to newIndex (clamped to the collection).
    /// </summary>
    public void SetChildIndex( Tab tab, int newIndex )
    {
      int index = m_tabs.IndexOf( tab );

      if( index < 0 )
        throw new ArgumentException( "The tab is not part of this TabStrip.", "tab" );

      // Clamped to the valid range. 10 in a 4-tab collection becomes 3, and -1 becomes 0.
      newIndex = Math.Max( 0, Math.Min( newIndex, m_tabs.Count - 1 ) );

      if( index == newIndex )
        return;

      // The tab is removed first, so newIndex refers to positions in the shortened list.
      m_tabs.RemoveAt( index );
      m_tabs.Insert( newIndex, tab );
      m_tabStrip.InvalidateLayout();
    }

    public void CopyTo( Tab[] array, int index )
    {
      m_tabs.CopyTo( array, index );
    }

    void ICollection.CopyTo( Array array, int index )
    {
      m_tabs.CopyTo( array, index );
    }

    bool ICollection.IsSynchronized
    {
      get
      {
        return false;
      }
    }

    object ICollection.SyncRoot
    {
      get
      {
        // SyncRoot is the inner list.
        return m_tabs;
      }
    }

    public IEnumerator GetEnumerator()
    {
      return m_tabs.GetEnumerator();
    }

    private TabStrip m_tabStrip;
    private ArrayList m_tabs = new ArrayList();
  }
}
