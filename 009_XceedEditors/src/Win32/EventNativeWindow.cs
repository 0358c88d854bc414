/*
 * Subclasses an existing window handle and raises two optional parameterless callbacks: one when
 * the window is deactivated and one after its position, size or z-order changes. Messages still
 * pass on to default handling afterward.
 */
using System;
using System.Windows.Forms;

namespace Xceed.Editors.Win32
{
  internal class EventNativeWindow : NativeWindow
  {
    public EventNativeWindow(
      IntPtr handle,
      EventNativeWindowMessageCallback deactivateCallback,
      EventNativeWindowMessageCallback locationChangedCallback )
    {
      // Attaching to the existing handle routes that window's messages through the WndProc
      // override below.
      this.AssignHandle( handle );

      m_deactivateCallback = deactivateCallback;
      m_locationChangedCallback = locationChangedCallback;
    }

    protected override void WndProc( ref Message m )
    {
      switch( m.Msg )
      {
        case ( int )WindowsMessage.ACTIVATE:
          // A zero WParam on WM_ACTIVATE means the window is becoming inactive.
          if( ( m.WParam.ToInt32() == 0 ) && ( m_deactivateCallback != null ) )
          {
            m_deactivateCallback();
          }
          break;

        case ( int )WindowsMessage.WINDOWPOSCHANGED:
          if( m_locationChangedCallback != null )
          {
            m_locationChangedCallback();
          }
          break;
      }

      // Runs for every message, callbacks or not, so the window keeps its normal behavior.
      base.WndProc( ref m );
    }

    public delegate void EventNativeWindowMessageCallback();

    private EventNativeWindowMessageCallback m_deactivateCallback;
    private EventNativeWindowMessageCallback m_locationChangedCallback;
  }
}
