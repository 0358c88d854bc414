/*
 * Watches client and non-client mouse-move and mouse-leave messages to keep the layout manager's
 * visible auto-hide window in step with the pointer. For each message it walks up the parent chain
 * from the target handle to find an enclosing AutoHideWindow. A move over one makes it the current
 * visible window. A leave from the current one hides it unless focus is inside it.
 */
using System;

using Xceed.Utils.Win32;

using System.Windows.Forms;

namespace Xceed.DockingWindows
{
  internal class AutoHideMessageFilter : IMessageFilter
  {
    private const int WM_NCMOUSEMOVE = 0x00A0;
    private const int WM_MOUSEMOVE = 0x0200;
    private const int WM_NCMOUSELEAVE = 0x02A2;
    private const int WM_MOUSELEAVE = 0x02A3;

    public AutoHideMessageFilter( DockLayoutManager dockLayoutManager )
    {
      if( dockLayoutManager == null )
        throw new ArgumentNullException( "dockLayoutManager" );

      m_dockLayoutManager = dockLayoutManager;
    }

    bool IMessageFilter.PreFilterMessage( ref Message m )
    {
      IntPtr hWnd;
      AutoHideWindow visibleAutoHideWindow;

      switch( m.Msg )
      {
        case WM_NCMOUSEMOVE:
        case WM_MOUSEMOVE:
          hWnd = m.HWnd;

          visibleAutoHideWindow = null;

          // Climbing through the parents makes a move over a child control count for the
          // AutoHideWindow that contains it. The loop ends once GetParent returns a zero handle.
          while( hWnd != IntPtr.Zero )
          {
            visibleAutoHideWindow = Control.FromHandle( hWnd ) as AutoHideWindow;

            if( visibleAutoHideWindow != null )
              break;

            hWnd = User32.GetParent( hWnd );
          }

          if( visibleAutoHideWindow != null )
            m_dockLayoutManager.SetCurrentVisibleAutoHideWindow( visibleAutoHideWindow, false );

          break;

        case WM_NCMOUSELEAVE:
        case WM_MOUSELEAVE:
          hWnd = m.HWnd;

          visibleAutoHideWindow = null;

          while( hWnd != IntPtr.Zero )
          {
            visibleAutoHideWindow = Control.FromHandle( hWnd ) as AutoHideWindow;

            if( visibleAutoHideWindow != null )
              break;

            hWnd = User32.GetParent( hWnd );
          }


          // While the window contains focus, leaving it with the mouse does not hide it.
          if( visibleAutoHideWindow != null
            && visibleAutoHideWindow == m_dockLayoutManager.CurrentVisibleAutoHideWindow
            && !visibleAutoHideWindow.ContainsFocus )
          {
            m_dockLayoutManager.SetCurrentVisibleAutoHideWindow( null, true );
          }

          break;
      }

      // Returning false passes every message on to its window, so the filter only observes.
      return false;
    }


    // Private Fields
    private DockLayoutManager m_dockLayoutManager;
  }
}
