/*
 * Abstract contract for tracking spanned cells: fragments and hosts register with it, spanned
 * cells and their configurations are invalidated separately, and Dispose releases the manager.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;

namespace Xceed.Wpf.DataGrid.Views
{
  internal abstract class SpannedCellManager
  {
    internal abstract void RegisterFragment( ISpannedCellFragment fragment );
    internal abstract void RegisterHost( ISpannedCellHost host );
    internal abstract void InvalidateSpannedCells();
    internal abstract void InvalidateSpannedCellConfigurations();
    internal abstract void Dispose();
  }
}
