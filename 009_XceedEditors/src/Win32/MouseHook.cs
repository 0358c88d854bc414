/*
 * Closes the owner's drop-down when a mouse button is pressed outside it, through a Win32 mouse
 * hook. The callback reads the MOUSEHOOKSTRUCT from lparam, resolves the control and form under
 * the pointer, and, if the owner implements ISupportDropDown, sets DroppedDown to false. The
 * drop-down stays open only when the click hits the owner or a control it contains, or a different
 * form whose Owner chain reaches the owner's form or a ResizableFloatingWindow. Every message then
 * goes on to the base Hook.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xceed.Utils.Markup;

namespace Xceed.Editors.Win32
{
  internal class MouseHook : Win32Hook
  {
    [ DllImport( "user32.dll",
      CallingConvention = CallingConvention.StdCall,
      CharSet = CharSet.Auto )]
    private static extern IntPtr GetParent( IntPtr hWnd );

    #region Constructors

    public MouseHook( Control owner )
      : base( owner )
    {
      this.HookID = Win32Hook.HookType.Mouse;
    }

    #endregion

    protected override bool Hook( int code, IntPtr wparam, IntPtr lparam )
    {
      // For a mouse hook, lparam points to a MOUSEHOOKSTRUCT naming the window under the pointer.
      MouseHook.MOUSEHOOKSTRUCT hookStruct = ( MouseHook.MOUSEHOOKSTRUCT
        ) Marshal.PtrToStructure( lparam, typeof( MouseHook.MOUSEHOOKSTRUCT ) );

      Control mouseOn = Control.FromHandle( hookStruct.hwnd );
      Form mouseOnForm = mouseOn as Form;

      // When the window under the pointer is not itself a Form, its native parent is tried, then
      // the managed FindForm chain.
      if( mouseOnForm == null )
      {
        mouseOnForm = Control.FromHandle( MouseHook.GetParent( hookStruct.hwnd ) ) as Form;
      }

      if( mouseOnForm == null && mouseOn != null )
      {
        mouseOnForm = mouseOn.FindForm();
      }

      // With a missing or disposed owner the drop-down logic is skipped, but the message still
      // reaches the base hook.
      if( this.Owner != null && !this.Owner.IsDisposed )
      {
        ISupportDropDown droppableControl = this.Owner as ISupportDropDown;
        Control ownerControl = droppableControl as Control;

        // wparam carries the mouse message id; only client and non-client button-down messages are
        // acted on.
        switch( ( int )wparam )
        {
          case ( int )NativeMethods.WindowMessages.WM_LBUTTONDOWN:
          case ( int )NativeMethods.WindowMessages.WM_RBUTTONDOWN:
          case ( int )NativeMethods.WindowMessages.WM_MBUTTONDOWN:
          case ( int )NativeMethods.WindowMessages.WM_NCLBUTTONDOWN:
          case ( int )NativeMethods.WindowMessages.WM_NCMBUTTONDOWN:
          case ( int )NativeMethods.WindowMessages.WM_NCRBUTTONDOWN:
            {
              if( droppableControl != null )
              {
                if( mouseOn != null )
                {
                  // A click on the owner itself or any control it contains leaves the drop-down
                  // open.
                  if( ownerControl != mouseOn && !ownerControl.Contains( mouseOn ) )
                  {
                    Form ownerForm = ownerControl.FindForm();

                    // Closes when no form was found, when the click is elsewhere on the owner's
                    // own form, or when the clicked form's Owner chain reaches neither that form
                    // nor a ResizableFloatingWindow.
                    if( mouseOnForm == null || ownerForm == mouseOnForm || !IsChildDropDown( ownerControl.FindForm(), mouseOnForm ) )
                    {
                      droppableControl.DroppedDown = false;
                    }
                  }
                }
                else
                {
                  // No managed control lies under the pointer, so the containment test is skipped;
                  // if no form was found either, the drop-down closes.
                  Form ownerForm = ownerControl.FindForm();

                  if( mouseOnForm == null || ownerForm == mouseOnForm || !IsChildDropDown( ownerControl.FindForm(), mouseOnForm ) )
                  {
                    droppableControl.DroppedDown = false;
                  }
                }
              }

              break;
            }
        }
      }

      return base.Hook( code, wparam, lparam );
    }

    internal struct POINT
    {
      public int x;
      public int y;
    }

    internal struct MOUSEHOOKSTRUCT
    {
      public POINT pt;
      public IntPtr hwnd;
      public uint wHitTestCode;
      public ulong dwExtraInfo;
    }

    /// <summary>
    /// Walks the Owner chain from child: true on reaching owner or any ResizableFloatingWindow,
    /// false once the chain ends at null; a ResizableFloatingWindow returns true at the first step.
    /// </summary>
    private static bool IsChildDropDown( Form owner, Form child )
    {
      if( child == null )
        return false;

      if( ( child == owner ) || ( child is ResizableFloatingWindow ) )
        return true;

      return MouseHook.IsChildDropDown( owner, child.Owner );
    }
  }
}
