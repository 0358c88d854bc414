/*
 * A mouse hook closes its owner's drop-down when a mouse button goes down outside it. For each
 * hooked message it finds the form behind the window that got the mouse event. On any left, right
 * or middle press, in client or non-client area, it sets DroppedDown to false, unless the press
 * hit the drop-down control, one of its children, or a form whose owner chain reaches the
 * drop-down's form or a ResizableFloatingWindow. The message is passed on to base.Hook in every
 * case.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xceed.Utils.Win32;

namespace Xceed.Editors.Win32
{
	internal class MouseHook : Win32Hook
	{
		public MouseHook( Control owner ) : base( owner )
		{
			HookID=HookType.Mouse;
		}

		protected override bool Hook(int code, IntPtr wparam, IntPtr lparam)
		{
			MOUSEHOOKSTRUCT mhs = (MOUSEHOOKSTRUCT)Marshal.PtrToStructure( lparam, typeof(MOUSEHOOKSTRUCT) );
			Control ctrl = Control.FromHandle( mhs.hwnd );
			
			// The target form is the window's own control if that is a Form, else the form of its
			// parent window, else the form containing the control.
			Form target = ctrl as Form;
			if( target == null )
				target = Control.FromHandle( GetParent( mhs.hwnd ) ) as Form;
			if( target == null && ctrl != null )
				target = ctrl.FindForm();

			if ( Owner != null && Owner.IsDisposed == false )
			{
				ISupportDropDown dropDownTarget = Owner as ISupportDropDown;
				Control dropDownControl = dropDownTarget as Control;

				switch( ( int )wparam )
				{
					case Messages.WM_LBUTTONDOWN:
					case Messages.WM_RBUTTONDOWN:
					case Messages.WM_MBUTTONDOWN:
					case Messages.WM_NCLBUTTONDOWN:
					case Messages.WM_NCRBUTTONDOWN:
					case Messages.WM_NCMBUTTONDOWN:
						if( dropDownTarget != null )
						{
							if( ctrl != null )
							{
								if( dropDownControl != ctrl && dropDownControl.Contains( ctrl ) == false )
								{
									Form dropdownForm = dropDownControl.FindForm();
									// A press on the drop-down's own form, or with no form found,
									// closes it; a press in a floating window, or in a form owned
									// directly or indirectly by one or by the drop-down's form,
									// leaves it open.
									if( target == null || dropdownForm == target || IsChildDropDown( dropDownControl.FindForm(), target ) == false )
									{
										dropDownTarget.DroppedDown = false;
									}
								}
							}
							else
							{
								// For a window with no .NET control, the same rule applies to the
								// form found through the parent window.
								Form dropdownForm = dropDownControl.FindForm();
								if( target == null || dropdownForm == target || IsChildDropDown( dropDownControl.FindForm(), target ) == false )
								{
									dropDownTarget.DroppedDown = false;
								}
							}
						}
						break;
				}
			}

			return base.Hook (code, wparam, lparam);
		}

		/// <summary>
		/// Walks child's Owner chain upward. Example: a dialog owned by a ResizableFloatingWindow
		/// returns true on the second step, while a chain that ends at a null Owner returns false.
		/// </summary>
		private static bool IsChildDropDown( Form owner, Form child )
		{
			if( child == null )
				return false;

			if( child == owner || child is ResizableFloatingWindow )
				return true;

			return IsChildDropDown( owner, child.Owner );
		}

		/// <summary>
		/// Under Mono it returns the parent control's handle, or IntPtr.Zero when the window has no
		/// control or no parent.
		/// </summary>
		static IntPtr GetParent( IntPtr hWnd )
		{
			if( !User32.IsUnix )
				return GetParentNative( hWnd );

			Control control = Control.FromHandle( hWnd );
			return ( ( control == null ) || ( control.Parent == null ) ) ? IntPtr.Zero : control.Parent.Handle;
		}

		[ DllImport( "user32.dll", EntryPoint="GetParent", CharSet=CharSet.Auto ) ]
		static extern IntPtr GetParentNative(IntPtr hWnd);

		/// <summary>
		/// Sequential layout read from the hook's lParam by Marshal.PtrToStructure; only hwnd is
		/// used.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
		internal struct MOUSEHOOKSTRUCT
		{
			public POINT pt;
			public IntPtr hwnd;
			public uint wHitTestCode;
			public ulong dwExtraInfo;
		}

		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
		internal struct POINT
		{
			public int x;
			public int y;
		}									 
	}
}
