/*
 * Picks the column virtualization manager for a printed tree-grid view. It returns a detail
 * manager for a context nested under a parent context and a master manager for the root context.
 */
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.DataGrid.ValidationRules;
using System.Windows.Automation.Peers;

namespace Xceed.Wpf.DataGrid.Views
{
  public class PrintTreeGridView : PrintTableView
  {
    internal override ColumnVirtualizationManager CreateColumnVirtualizationManager( DataGridContext dataGridContext )
    {
      if( dataGridContext.ParentDataGridContext != null )
        return new TreeGridViewDetailColumnVirtualizationManager( dataGridContext );

      return new TreeGridViewMasterColumnVirtualizationManager( dataGridContext );
    }
  }
}
