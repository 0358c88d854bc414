using System;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Xceed.Editors.Win32
{
	/// <summary>
	/// Per-thread Windows hook tied to an owner control. Subclasses set HookID to install it and
	/// override Hook to consume messages.
	/// </summary>
	internal class Win32Hook : IDisposable
	{
		private delegate IntPtr HookProc( int code, IntPtr wparam, IntPtr lparam );

		public enum HookType
		{
			Keyboard = 2,
			Mouse    = 7
		}

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		private static extern IntPtr SetWindowsHookEx( int hookID, HookProc functionHook, IntPtr instance, int threadID );
		[DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
		private static extern IntPtr CallNextHookEx( IntPtr handle, int code, IntPtr wparam, IntPtr lparam );
		[DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
		private static extern bool UnhookWindowsHookEx( IntPtr handle );
		[DllImport("kernel32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
		private static extern int GetCurrentThreadId();

		System.Runtime.InteropServices.GCHandle m_hookProcHandle;
		IntPtr m_handle = IntPtr.Zero;
		Control m_control;

		public Win32Hook( Control owner ) : base()
		{
			m_control = owner;
			m_control.Disposed += new System.EventHandler(Control_Disposed);
		}

		public void Dispose() 
		{
			Dispose( true );
			System.GC.SuppressFinalize( this );
		} 

		public void Dispose( bool disposing )
		{
			if( m_messageFilter != null )
			{
				Application.RemoveMessageFilter( m_messageFilter );
				m_messageFilter = null;
			}

			if( m_handle != IntPtr.Zero )
			{
				// Clearing the handle first makes a repeated or re-entrant Dispose do nothing.
				IntPtr handle = m_handle;
				m_handle = IntPtr.Zero;

				UnhookWindowsHookEx( handle ); 
				// The delegate is freed only after unhooking, so Windows never calls into a
				// collected delegate.
				m_hookProcHandle.Free();
			}
		}

		~Win32Hook() 
		{
			Dispose( false );
		}

		/// <summary>
		/// Return true to swallow the message; only called with code 0.
		/// </summary>
		protected virtual bool Hook( int code, IntPtr wparam, IntPtr lparam )
		{
			return false;
		}

		private IntPtr IntPtrHookProc( int code, IntPtr wparam, IntPtr lparam )
		{
			if (m_control == null)
			{
				// We should not be here, but for some reasons we are still called.
				Dispose();
				return CallNextHookEx( m_handle, code, wparam, lparam );
			}
			else
			{
				// Only code 0 is offered to Hook; any other code goes straight to the next hook.
				if (code == 0 && Hook( code, wparam, lparam ))
				{
					// 1 tells Windows that the message has been handled ... do not process any further.
					return new IntPtr( 1 );
				}
				else
				{
					// Message not handled ... pass it on to the next hook.
					return CallNextHookEx( m_handle, code, wparam, lparam );
				}
			}
		}

		protected HookType HookID
		{
			set
			{
				// Under Mono there are no Windows hooks: a message filter of the thread sees the
				// same mouse messages.
				if( Xceed.Utils.Win32.User32.IsUnix )
				{
					if( ( m_messageFilter == null ) && ( value == HookType.Mouse ) )
					{
						m_messageFilter = new MouseMessageFilter( this );
						Application.AddMessageFilter( m_messageFilter );
					}

					return;
				}

				// Setting it again while a hook is installed is ignored.
				if(m_handle == IntPtr.Zero)
				{
					HookProc hookProc = new HookProc( IntPtrHookProc );
					// The GCHandle keeps the delegate alive while native code holds a pointer to
					// it.
					m_hookProcHandle  = GCHandle.Alloc( hookProc );

					// Hooks only the calling thread, so set this from the thread that owns the
					// control.
					m_handle = SetWindowsHookEx( (int)value, hookProc, (IntPtr) 0, GetCurrentThreadId() );
				}
			}
		}

		/// <summary>
		/// Passes the mouse messages of the thread to Hook as a mouse hook would: wparam is the
		/// message, lparam points to a MOUSEHOOKSTRUCT (screen point, window handle).
		/// </summary>
		private sealed class MouseMessageFilter : IMessageFilter
		{
			public MouseMessageFilter( Win32Hook hook )
			{
				m_hook = hook;
			}

			public bool PreFilterMessage( ref Message m )
			{
				if( ( m.Msg < 0x0200 ) || ( m.Msg > 0x020D ) )
					return false;

				IntPtr mouseHookStruct = Marshal.AllocHGlobal( 32 );

				try
				{
					System.Drawing.Point point = Control.MousePosition;
					Marshal.WriteInt32( mouseHookStruct, 0, point.X );
					Marshal.WriteInt32( mouseHookStruct, 4, point.Y );
					Marshal.WriteIntPtr( mouseHookStruct, 8, m.HWnd );
					Marshal.WriteInt64( mouseHookStruct, 8 + IntPtr.Size, 0 );
					Marshal.WriteInt64( mouseHookStruct, 16 + IntPtr.Size, 0 );

					return ( m_hook.m_control != null ) && m_hook.Hook( 0, ( IntPtr )m.Msg, mouseHookStruct );
				}
				finally
				{
					Marshal.FreeHGlobal( mouseHookStruct );
				}
			}

			private Win32Hook m_hook;
		}

		private MouseMessageFilter m_messageFilter;

		protected Control Owner
		{
			get
			{
				return m_control;
			}
		}

		private void Control_Disposed(object sender, System.EventArgs e)
		{
			this.Dispose();
		}
	}
}
