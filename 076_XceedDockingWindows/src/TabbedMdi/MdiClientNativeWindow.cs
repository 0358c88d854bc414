/*
 * Subclasses the MDI client window so that its scroll bar styles are removed whenever its position
 * is about to change.
 */
using System;
using System.Windows.Forms;
using Xceed.Utils.Win32;

namespace Xceed.DockingWindows.TabbedMdi
{
  internal class MdiClientNativeWindow : NativeWindow
  {
    public MdiClientNativeWindow( MdiClient mdiClient )
    {
      if( mdiClient == null )
        throw new ArgumentNullException( "form" );
      
      // Under Mono a handle its control owns cannot be subclassed a second time.
      if( !User32.IsUnix )
        this.AssignHandle( mdiClient.Handle );
    }

    protected override void WndProc(ref Message m)
    {      
      if( m.Msg == 0x46 ) // WM_WINDOWPOSCHANGING
      {
        uint dwStyle = User32.GetWindowLong( this.Handle, -16 ); // GWL_STYLE
        
        // Only when a scroll bar style is set are both bits cleared and the message passed on with
        // the new style. The window is then updated through SetWindowPos. Otherwise the message is
        // handled unchanged.
        if ( ((dwStyle & 0x00100000u) != 0) || ((dwStyle & 0x00200000u) != 0) ) // WS_HSCROLL, WS_VSCROLL
        {
          dwStyle &= ~0x00100000u;
          dwStyle &= ~0x00200000u;
          User32.SetWindowLong( this.Handle, -16, dwStyle );
          base.WndProc( ref m );

          User32.SetWindowPos( this.Handle, IntPtr.Zero, 0, 0, 0, 0, 39 );
          return;
        }
      }

      base.WndProc( ref m );
    }
  }
}
