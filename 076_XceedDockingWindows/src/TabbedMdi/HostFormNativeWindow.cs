using System;
using System.Windows.Forms;

namespace Xceed.DockingWindows.TabbedMdi
{
  /// <summary>
  /// Swallows WM_ENTERSIZEMOVE for the host form while listening, so the default handling never
  /// sees it.
  /// </summary>
  internal class HostFormNativeWindow : NativeWindow
  {
    private bool m_bIsListening;

    public HostFormNativeWindow( Form form )
    {
      if( form == null )
        throw new ArgumentNullException( "form" );
      
      m_bIsListening = true;
      // Needs the form's handle; reading Handle creates it if it does not exist. Under Mono a
      // handle its control owns cannot be subclassed a second time (the form would lose messages).
      if( !Xceed.Utils.Win32.User32.IsUnix )
        this.AssignHandle( form.Handle );
    }

    public void StopListening()
    {
      m_bIsListening = false;
    }

    protected override void WndProc(ref Message m)
    {
      if( m_bIsListening )
      {
        if( m.Msg == 0x213 ) // WM_ENTERSIZEMOVE 
          return;
      }

      base.WndProc (ref m);
    }
  }
}
