/*
 * Hooks the owner window of a resizable floating window so it can watch the owner's non-client
 * activation messages. When the owner is told to deactivate, a visible, active floating window
 * that does not take focus makes the message get swallowed. A floating window that neither takes
 * focus nor is active makes the drop-down close instead. Every other message goes to the base
 * handler.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xceed.Editors.Win32;

namespace Xceed.Editors
{
  internal class NativeOwnerFloatingWindow : Xceed.Editors.Win32.NativeWindow
  {
    private ISupportDropDown m_supportDropDown = null;
    private ResizableFloatingWindow m_floatingWindow = null;

    /// <summary>
    /// The floating window must already have an owner, or an InvalidOperationException is thrown.
    /// </summary>
    public NativeOwnerFloatingWindow( ResizableFloatingWindow floatingWindow, ISupportDropDown dropDown )
    {
      if( floatingWindow.Owner == null )
      {
        throw new InvalidOperationException( "The floating window that is being monitored must have an owner." );
      }

      m_floatingWindow = floatingWindow;
      m_supportDropDown = dropDown;

      // Both fields are set before the handle is taken over, so WndProc never runs with them null.
      this.AssignHandle( floatingWindow.Owner.Handle );
    }

    protected override void WndProc( ref System.Windows.Forms.Message m )
    {
      switch( m.Msg )
      {
        case ( int )WindowMessages.WM_NCACTIVATE:
          // A zero wParam in WM_NCACTIVATE asks the window to show itself as inactive.
          if( m.WParam.Equals( IntPtr.Zero ) == true )
          {
            if( m_floatingWindow.Visible && m_floatingWindow.IsActive && m_floatingWindow.AllowFocus == false )
            {
              // Discard the message from being sent to the parent
              m.Result = IntPtr.Zero;

              // In this case, we need to stop handling the activation because the user activated another window
              if( m_floatingWindow.IsChangingPosition == true )
              {
                m_floatingWindow.IsChangingPosition = false;
                m_floatingWindow.IsActive = false;
              }                              

              // Returning here skips base.WndProc, so the owner's default deactivation handling
              // never runs.
              return;
            }
            else if( (m_floatingWindow.AllowFocus == false) && (m_floatingWindow.IsActive == false) )
            {
              // Close the drop down
              m_supportDropDown.DroppedDown = false;
            }
          }

          break;
        default:
          break;
      }

      base.WndProc( ref m );
    }
  }
}
