using System;
using System.Windows.Forms;
using Xceed.Editors.Win32;

namespace Xceed.Editors
{
	 class NativeOwnerFloatingWindow : Xceed.Editors.Win32.NativeWindow
	{
		ISupportDropDown m_supportDropDown;
		ResizableFloatingWindow m_floatingWindow;

		/// <summary>
		/// Subclasses the owner's handle so that the owner's activation and visibility messages can
		/// close the dropdown.
		/// </summary>
		public NativeOwnerFloatingWindow( ResizableFloatingWindow floatingWindow, ISupportDropDown dropDown )
		{
			if( floatingWindow.OwnerHandle == IntPtr.Zero )
				throw new InvalidOperationException( "The floating window that is being monitored must have an owner." );

			m_floatingWindow = floatingWindow;
			m_supportDropDown = dropDown;
 			this.AssignHandle( floatingWindow.OwnerHandle ); 
		}

		protected override void WndProc( ref Message m )
		{
			switch( m.Msg )
			{
				case NativeMethods.WM_NCACTIVATE: // 0x86
					// A WParam of zero means the owner's non-client area is becoming inactive.
					if( m.WParam == IntPtr.Zero )
					{
						if( m_floatingWindow.Visible == true && m_floatingWindow.IsActive && m_floatingWindow.AllowFocus == false )
						{
							// Returning before base.WndProc keeps the owner drawn as active while
							// a non-focusable dropdown holds activation.
							m.Result = IntPtr.Zero;

							// When the floating window is changing position, the order of activation
							// changes, and the parent window activates, then the child window.
							// After the "parent window activation, the child window goes inactive, and become
							// misaligned with the combobox. We need to do remove the focus if this happen.
							if( m_floatingWindow.IsChangingPosition == true )
							{
								m_floatingWindow.IsChangingPosition = false;
								m_floatingWindow.IsActive = false;
							}

							return;
						}

						// This is usefull when the mouse click is outside the floating window, but the
						// window is part of the window activation chain (same window)
						if( m_floatingWindow.AllowFocus == false && m_floatingWindow.IsActive == false  )
							m_supportDropDown.DroppedDown = false;
					}
					break;

				case 0x18: // WM_SHOWWINDOW
				case 0x1C: // WM_ACTIVATEAPP
			
					// When the owner window gets hidden or the application is deactivated, the dropdown
					// of the combobox is closed. We also need to test against null, because in some cases
					// where the owner do not use active windows, the close dropdown would throw a exception
					// when accessing to the iSupportDropDown.
					if( m.WParam == IntPtr.Zero && m_supportDropDown != null )
					{
						m_supportDropDown.CloseDropDown( );
					}
					break;
			}

			base.WndProc( ref m );
		}
	}
}
