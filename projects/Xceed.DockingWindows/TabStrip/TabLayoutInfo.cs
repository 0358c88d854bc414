using System;
using System.Collections;
using System.Drawing;

namespace Xceed.DockingWindows.TabStrip
{
  /// <summary>
  /// Where the strip's last layout put a tab (unscrolled strip coordinates).
  /// </summary>
  internal class TabLayoutInfo
  {
    public TabLayoutInfo( Tab tab, Rectangle bounds )
    {
      if( tab == null )
        throw new ArgumentNullException( "tab" );

      m_tab = tab;
      // A snapshot taken at layout time. It does not follow later changes to the tab.
      m_bounds = bounds;
    }

    public Tab Tab
    {
      get
      {
        return m_tab;
      }
    }

    public Rectangle Bounds
    {
      get
      {
        return m_bounds;
      }
    }

    private Tab m_tab;
    private Rectangle m_bounds;
  }

  /// <summary>
  /// The layout entries of a strip, in tab order.
  /// </summary>
  internal class TabLayoutInfoCollection : IEnumerable
  {
    public TabLayoutInfoCollection( TabStrip tabStrip )
    {
      if( tabStrip == null )
        throw new ArgumentNullException( "tabStrip" );

      m_tabStrip = tabStrip;
    }

    public void Add( TabLayoutInfo layoutInfo )
    {
      // No duplicate check. A lookup returns the first entry for a tab.
      m_infos.Add( layoutInfo );
    }

    public void Clear()
    {
      m_infos.Clear();
    }

    public TabLayoutInfo GetTabLayoutInfoFromTab( Tab tab )
    {
      foreach( TabLayoutInfo layoutInfo in m_infos )
      {
        if( layoutInfo.Tab == tab )
          return layoutInfo;
      }

      // Null when the last layout left the tab out.
      return null;
    }

    public IEnumerator GetEnumerator()
    {
      return m_infos.GetEnumerator();
    }

    private TabStrip m_tabStrip;
    private ArrayList m_infos = new ArrayList();
  }
}
