/*
 * Watches the window messages of MDI child forms so that each form's tab image is refreshed when
 * the form's icon is set. MdiFormNativeWindowManager keeps one FormNativeWindow per form in a
 * hashtable. It creates that entry on the first StartListening call and afterwards only switches
 * its listening flag. It re-attaches the subclass when the form's handle is created again. When
 * the form is disposed, it unhooks the form's events and drops the entry.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace Xceed.DockingWindows.TabbedMdi
{
  internal class FormNativeWindow : NativeWindow
  {
    private bool m_bIsListening;
    private TabbedMdiManager m_manager;
    private Form m_form;

    public FormNativeWindow( Form form, TabbedMdiManager manager )
    {
      if( form == null )
      {
        throw new ArgumentNullException( "form can't be NULL" );
      }

      if( manager == null )
      {
        throw new ArgumentNullException( "manager" );
      }

      m_form = form;

      m_manager = manager;

      m_bIsListening = true;

      // If there is no handle yet, the handle is attached later through ChangeHandle when
      // HandleCreated fires.
      // Under Mono a handle its control owns cannot be subclassed a second time.
      if( form.IsHandleCreated && !Xceed.Utils.Win32.User32.IsUnix )
      {
        this.AssignHandle( form.Handle );
      }
    }

    public void ChangeHandle()
    {
      // The old handle is released first because AssignHandle fails while a handle is still held.
      this.ReleaseHandle();          

      if( !Xceed.Utils.Win32.User32.IsUnix )
        this.AssignHandle( m_form.Handle );
    }

    public void StopListening()
    {
      m_bIsListening = false;
    }

    public void StartListening()
    {
      m_bIsListening = true;
    }

    protected override void WndProc(ref Message m)
    {
      // When listening is off, messages pass straight through with no tab refresh.
      if( m_bIsListening )
      {
        if( m.Msg == 0x80 ) // WM_SETICON
        {
            // The lookup can return null for a form that has no tab, and then nothing is
            // refreshed.
            MdiChildTab tab = m_manager.GetTabAtForm( m_form );
            if( tab != null )
            {
              tab.RefreshFormImage();
            }
        }
      }

      base.WndProc (ref m);
    }
  }

  internal class MdiFormNativeWindowManager
  {
    private TabbedMdiManager m_manager;
    private Hashtable m_htNativeWindows = new Hashtable();

    public MdiFormNativeWindowManager( TabbedMdiManager manager )
    {
      if( manager == null )
      {
        throw new ArgumentNullException( "manager" );
      }

      m_manager = manager;
    }

    public void StartListening( Form form )
    {
      if( form == null )
      {
        throw new ArgumentNullException( "form" );
      }

      if( m_htNativeWindows.ContainsKey( form ) )
      {
        ( (FormNativeWindow)this.m_htNativeWindows[ form ] ).StartListening();
      }
      else
      {
        // Handlers are hooked only when the entry is first created, so repeated StartListening
        // calls do not add duplicate handlers.
        m_htNativeWindows.Add( form, new FormNativeWindow( form, m_manager ) );
        form.Disposed += new EventHandler( this.OnFormDisposed );
        form.HandleCreated += new EventHandler( this.OnFormHandleCreated );
      }
    }

    private void OnFormDisposed(object sender, EventArgs e)
    {
      Form form = (Form)sender;
      form.Disposed -= new EventHandler( this.OnFormDisposed );
      form.HandleCreated -= new EventHandler( this.OnFormHandleCreated );

      // StopListening runs while the form is still in the table, because removing it first would
      // make that call throw.
      this.StopListening( form );
      m_htNativeWindows.Remove( form );
    }

    private void OnFormHandleCreated(object sender, EventArgs e)
    {
      Form form = (Form)sender;
      ( (FormNativeWindow)this.m_htNativeWindows[ form ] ).ChangeHandle();
    }

    public void StopListening( Form form )
    {
      if( m_htNativeWindows.ContainsKey( form ) )
      {
        ( (FormNativeWindow)this.m_htNativeWindows[ form ] ).StopListening();
      }
      else
      {
        // Stopping a form that is not in the table throws instead of doing nothing.
        throw new ArgumentException( "form can't be found" );
      }
    }
  }
}
