using System;
using System.Collections;
using System.Windows.Forms;

namespace Xceed.Grid
{
  internal partial class EditorMessageFilter
  {
    /// <summary>
    /// The grids a mouse message for a window goes to: the grids that hold the window (an editor
    /// inside a grid, nested grids), innermost first; null when there is none. A grid given as
    /// exclude is left out.
    /// </summary>
    internal static GridControl[] GetGridControlToForwardMouse( IntPtr hWnd, GridControl exclude )
    {
      if( hWnd == IntPtr.Zero )
        return null;

      Control control = Control.FromChildHandle( hWnd );
      ArrayList grids = new ArrayList();
      // A click on a grid's own scroll bar only scrolls: it is not forwarded to that grid.
      GridControl scrolled = ( control is Xceed.Grid.Controls.WinScrollBar ) ? control.Parent as GridControl : null;

      for( ; control != null; control = control.Parent )
      {
        GridControl grid = control as GridControl;

        // The grid's own window gets its mouse messages directly; only those of its child
        // windows (editors) are forwarded.
        if( ( grid != null ) && ( grid != exclude ) && ( grid != scrolled ) && ( grid.Handle != hWnd ) )
          grids.Add( grid );
      }

      if( grids.Count == 0 )
        return null;

      return ( GridControl[] )grids.ToArray( typeof( GridControl ) );
    }
  }
}
