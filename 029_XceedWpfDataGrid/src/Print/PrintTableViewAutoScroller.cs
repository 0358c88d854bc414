/*
 * Decides whether auto-scrolling may move right in a print table view, refusing it when the fixed
 * columns already fill more than the viewport. Each constructor stores either a virtualizing panel
 * or a print items host, and the three private helpers read whichever one was supplied to find the
 * grid context, the scroll info and the laid-out containers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid.Print
{
  internal class PrintTableViewAutoScroller : AutoScroller
  {
    private readonly DataGridVirtualizingPanel m_itemsPanel;
    private readonly PrintTableViewItemsHost m_itemsHost;

    /// <summary>
    /// Only one of the two fields is set per instance; the helpers check the items host first.
    /// </summary>
    internal PrintTableViewAutoScroller( ScrollViewer scrollViewer, DataGridVirtualizingPanel printVirtualizingStackPanel ) : base( scrollViewer )
    {
      m_itemsPanel = printVirtualizingStackPanel;
    }

    internal PrintTableViewAutoScroller( ScrollViewer scrollViewer, PrintTableViewItemsHost itemsHost ) : base( scrollViewer )
    {
      m_itemsHost = itemsHost;
    }

    public override bool CanScrollRight()
    {
      var dataGridControl = this.GetDataGridContext()?.DataGridControl;
      var printTableView = dataGridControl?.GetView() as PrintTableView;

      if( printTableView == null )
        return false;

      // With no fixed columns, nothing can cover the viewport, so the base rule decides alone.
      if( printTableView.FixedColumnCount == 0 )
        return base.CanScrollRight();

      var scrollInfo = this.GetScrollInfo();
      if( scrollInfo == null )
        return false;

      double viewportWidth = scrollInfo.ViewportWidth;

      foreach( var container in this.GetLayoutedContainers() )
      {
        var row = Row.FromContainer( container );
        if( row != null )
        {
          // Only the first container that yields a row is checked. For example, fixed width 500
          // against viewport 400 returns false. A non-FixedCellPanel gives null, which compares
          // false and falls through.
          if( ( row.CellsHostPanel as FixedCellPanel )?.GetFixedWidth() > viewportWidth )
            return false;

          break;
        }
      }

      return base.CanScrollRight();
    }

    private DataGridContext GetDataGridContext()
    {
      if( m_itemsHost != null )
        return DataGridControl.GetDataGridContext( m_itemsHost );
      if( m_itemsPanel != null )
        return DataGridControl.GetDataGridContext( m_itemsPanel );
      return null;
    }

    private IScrollInfo GetScrollInfo()
    {
      if( m_itemsHost != null )
        return m_itemsHost;
      // A panel that does not implement IScrollInfo yields null here, which makes CanScrollRight
      // return false.
      if( m_itemsPanel != null )
        return m_itemsPanel as IScrollInfo;
      return null;
    }

    private IEnumerable<UIElement> GetLayoutedContainers()
    {
      if( m_itemsHost != null )
        return m_itemsHost.GetLayoutedContainers();
      if( m_itemsPanel != null )
        return m_itemsPanel.Children.Cast<UIElement>();
      return Enumerable.Empty<UIElement>();
    }
  }
}
