/*
 * Watches application-wide window messages while editors are in use and forwards mouse and key
 * activity to grid controls. Mouse moves record the grids returned by GetGridControlToForwardMouse
 * in a shared static array. Button down, up and double-click messages, plus leave messages, are
 * then replayed on that array in the grids' client coordinates. A reference count installs one
 * shared filter. A separate counter pauses forwarding, and a static flag carries a double-click
 * from the button-down message to the next button-up.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Xceed.Utils.Win32;

namespace Xceed.Grid
{
    internal partial class EditorMessageFilter : IMessageFilter
	{
		public EditorMessageFilter()
		{
		}

		/// <summary>
		/// Calls nest: each Suspend must be matched by one Resume, and forwarding restarts only
		/// when the counter is back to zero.
		/// </summary>
		public static void SuspendForwarding()
		{
			EditorMessageFilter.m_preventForwarding++;
		}

		public static void ResumeForwarding()
		{
			EditorMessageFilter.m_preventForwarding--;
		}

		/// <summary>
		/// Reference-counted. The first usage creates and registers the single shared filter, and
		/// later calls only increment the count.
		/// </summary>
		public static void AddUsage()
		{
			if( EditorMessageFilter.m_usageCount == 0 )
			{
				EditorMessageFilter.m_editorMessageFilter = new EditorMessageFilter();
				Application.AddMessageFilter( EditorMessageFilter.m_editorMessageFilter );
			}

			EditorMessageFilter.m_usageCount++;
		}

		/// <summary>
		/// The filter is unregistered when the count returns to zero, so each AddUsage needs
		/// exactly one matching RemoveUsage.
		/// </summary>
		public static void RemoveUsage()
		{
			EditorMessageFilter.m_usageCount--;

			if( EditorMessageFilter.m_usageCount == 0 )
			{
				Application.RemoveMessageFilter( EditorMessageFilter.m_editorMessageFilter );
			}
		}

		/// <summary>
		/// Returning true removes the message from dispatch. Only button-down and double-click
		/// messages can return true, through DoMouseDown; every other path lets the message
		/// through.
		/// </summary>
		bool IMessageFilter.PreFilterMessage( ref Message m )
		{
			// While forwarding is suspended, every message passes through untouched.
			if( EditorMessageFilter.m_preventForwarding != 0 )
				return false;

			switch( m.Msg )
			{
				case WM.KEYDOWN:
				{
					// For each grid found for the key's window whose editor has focus, the edited
					// cell is brought into view.
					GridControl[] gridControls = EditorMessageFilter.GetGridControlToForwardMouse( m.HWnd, null );

					if( gridControls != null )
					{
						for( int i = 0; i < gridControls.Length; i++ )
						{
							CellEditorManagerCore cellEditorManager = gridControls[ i ].RootGrid.CellEditorManagerCore;

							// If a column is currently being edited, bring the cell in to view
							// to have this cell repaint the actual value that will scroll into view.
							if( cellEditorManager.FocusedEditor != null )
								cellEditorManager.FocusedEditor.Cell.BringIntoView();
						}
					}
				}
				break;

				case WM.NCMOUSEMOVE:
				case WM.MOUSEMOVE:
				{
					// The grids found under the move replace the shared array. The button and
					// leave handling below reuse this array rather than searching again.
					m_lastMouseMoveForwardedGridControls = GetGridControlToForwardMouse( m.HWnd, null );

					if( m_lastMouseMoveForwardedGridControls == null )
						break;

					Point screenMousePos = EditorMessageFilter.GetMousePoint( m );

					for( int i = 0; i < m_lastMouseMoveForwardedGridControls.Length; i++ )
					{
						GridControl gridControl = m_lastMouseMoveForwardedGridControls[ i ];
						Point gridControlMousePos = gridControl.PointToClient( screenMousePos );
						// The move is replayed with the buttons currently held and zero clicks, in
						// each grid's own client coordinates.
						MouseEventArgs mouseEventArgs = new MouseEventArgs( Control.MouseButtons, 0, gridControlMousePos.X, gridControlMousePos.Y, 0 );
						gridControl.DoMouseMove( mouseEventArgs );

						// The loop stops if the shared array was set to null during the forwarded
						// call.
						if( m_lastMouseMoveForwardedGridControls == null )
							break;
					}
				}
				break;

				case WM.NCMOUSELEAVE:
				case WM.MOUSELEAVE:
				{
					if( m_lastMouseMoveForwardedGridControls == null )
						break;

					// Looks up the grids under the cursor's current screen position rather than
					// under the message's window. Grids from the last move that are no longer
					// under the cursor get a forced mouse leave.
					Control[] currentGridControls = GetGridControlToForwardMouse( User32.WindowFromPoint( User32.POINT.FromPoint( Control.MousePosition ) ), null );

					for( int i = 0; i < m_lastMouseMoveForwardedGridControls.Length; i++ )
					{
						GridControl gridControl = m_lastMouseMoveForwardedGridControls[ i ];

						if( currentGridControls == null )
						{
							gridControl.DoMouseLeave( System.EventArgs.Empty, true );
						}
						else if( Array.IndexOf( currentGridControls, gridControl ) == -1 )
						{
							gridControl.DoMouseLeave( System.EventArgs.Empty, true );
						}

						if( m_lastMouseMoveForwardedGridControls == null )
							break;
					}
				}
				break;

				case WM.NCLBUTTONDOWN:
				case WM.LBUTTONDOWN:
				{
					Point screenMousePos = EditorMessageFilter.GetMousePoint( m );
					return EditorMessageFilter.DoMouseDown( m.HWnd, MouseButtons.Left, screenMousePos, 1 );
				}

				case WM.NCRBUTTONDOWN:
				case WM.RBUTTONDOWN:
				{
					Point screenMousePos = EditorMessageFilter.GetMousePoint( m );
					return EditorMessageFilter.DoMouseDown( m.HWnd, MouseButtons.Right, screenMousePos, 1 );
				}

				case WM.NCMBUTTONDOWN:
				case WM.MBUTTONDOWN:
				{
					Point screenMousePos = EditorMessageFilter.GetMousePoint( m );
					return EditorMessageFilter.DoMouseDown( m.HWnd, MouseButtons.Middle, screenMousePos, 1 );
				}

				case WM.NCXBUTTONDOWN:
				case WM.XBUTTONDOWN:
				{
					Point screenMousePos = EditorMessageFilter.GetMousePoint( m );
					// The X button number is in the high word of WParam. For example, 0x00020000
					// >> 16 = 2 maps to XButton2, and any other value maps to MouseButtons.None.
					int buttonRef = ( ( (int)m.WParam ) >> 16 );
					MouseButtons button;

					switch( buttonRef )
					{
						case 1:
							button = MouseButtons.XButton1;
							break;

						case 2:
							button = MouseButtons.XButton2;
							break;

						default:
							button = MouseButtons.None;
							break;
					}

					return EditorMessageFilter.DoMouseDown( m.HWnd, button, screenMousePos, 1 );
				}

				case WM.NCLBUTTONUP:
				case WM.LBUTTONUP:
				{
					Point screenMousePos = EditorMessageFilter.GetMousePoint( m );
					EditorMessageFilter.DoMouseUp( m.HWnd, MouseButtons.Left, screenMousePos, 1 );
					// Button-up messages are forwarded but never swallowed.
					return false;
				}

				case WM.NCRBUTTONUP:
				case WM.RBUTTONUP:
				{
					Point screenMousePos = EditorMessageFilter.GetMousePoint( m );
					EditorMessageFilter.DoMouseUp( m.HWnd, MouseButtons.Right, screenMousePos, 1 );
					return false;
				}

				case WM.NCMBUTTONUP:
				case WM.MBUTTONUP:
				{
					Point screenMousePos = EditorMessageFilter.GetMousePoint( m );
					EditorMessageFilter.DoMouseUp( m.HWnd, MouseButtons.Middle, screenMousePos, 1 );
					return false;
				}

				case WM.NCXBUTTONUP:
				case WM.XBUTTONUP:
				{
					Point screenMousePos = EditorMessageFilter.GetMousePoint( m );
					int buttonRef = ( ( (int)m.WParam ) >> 16 );
					MouseButtons button;

					switch( buttonRef )
					{
						case 1:
							button = MouseButtons.XButton1;
							break;

						case 2:
							button = MouseButtons.XButton2;
							break;

						default:
							button = MouseButtons.None;
							break;
					}

					EditorMessageFilter.DoMouseUp( m.HWnd, button, screenMousePos, 1 );
					return false;
				}

				case WM.NCLBUTTONDBLCLK:
				case WM.LBUTTONDBLCLK:
				{
					Point screenMousePos = EditorMessageFilter.GetMousePoint( m );
					// Double-clicks are forwarded as a button-down with two clicks. That sets the
					// flag that makes the next button-up raise DoubleClick.
					return EditorMessageFilter.DoMouseDown( m.HWnd, MouseButtons.Left, screenMousePos, 2 );
				}

				case WM.NCRBUTTONDBLCLK:
				case WM.RBUTTONDBLCLK:
				{
					Point screenMousePos = EditorMessageFilter.GetMousePoint( m );
					return EditorMessageFilter.DoMouseDown( m.HWnd, MouseButtons.Right, screenMousePos, 2 );
				}

				case WM.NCMBUTTONDBLCLK:
				case WM.MBUTTONDBLCLK:
				{
					Point screenMousePos = EditorMessageFilter.GetMousePoint( m );
					return EditorMessageFilter.DoMouseDown( m.HWnd, MouseButtons.Middle, screenMousePos, 2 );
				}

				case WM.NCXBUTTONDBLCLK:
				case WM.XBUTTONDBLCLK:
				{
					Point screenMousePos = EditorMessageFilter.GetMousePoint( m );
					int buttonRef = ( ( (int)m.WParam ) >> 16 );
					MouseButtons button;

					switch( buttonRef )
					{
						case 1:
							button = MouseButtons.XButton1;
							break;

						case 2:
							button = MouseButtons.XButton2;
							break;

						default:
							button = MouseButtons.None;
							break;
					}

					return EditorMessageFilter.DoMouseDown( m.HWnd, button, screenMousePos, 2 );
				}
			}

			return false;
		}

		/// <summary>
		/// MapWindowPoints with IntPtr.Zero as the target converts from the window's client
		/// coordinates to screen coordinates.
		/// </summary>
		private static Point PointToScreen( IntPtr hWnd, int x, int y )
		{
			User32.POINT screenPoint = new User32.POINT( x, y );
			User32.MapWindowPoints( hWnd, IntPtr.Zero, ref screenPoint, 1 );
			return new Point( screenPoint.X, screenPoint.Y );
		}

		/// <summary>
		/// Replays a button press on each grid recorded by the last mouse move, skipping disposed
		/// grids. Only the first grid is checked afterwards. If its root grid has a focused editor
		/// and the press lands on an element other than the editor's cell, the method returns true
		/// and the original message is swallowed.
		/// </summary>
		private static bool DoMouseDown( IntPtr hWnd, MouseButtons button, System.Drawing.Point screenMousePos, int clicks )
		{
			bool editingTextBox = false;

			if( clicks == 2 )
				EditorMessageFilter.m_doubleClicked = true;

			if( m_lastMouseMoveForwardedGridControls != null )
			{
				for( int i = 0; i < m_lastMouseMoveForwardedGridControls.Length; i++ )
				{
					GridControl gridControl = m_lastMouseMoveForwardedGridControls[ i ];

					// We have to test first if this control hasn't been disposed.
					if( gridControl.IsDisposed || gridControl.Disposing )
						continue;

					Point gridControlMousePos = gridControl.PointToClient( screenMousePos );
					MouseEventArgs mouseEventArgs = new MouseEventArgs( button, clicks, gridControlMousePos.X, gridControlMousePos.Y, 0 );
					gridControl.DoMouseDown( mouseEventArgs );

					if( i == 0 )
					{
						MasterGrid masterGrid = gridControl.RootGrid;

						if( masterGrid != null )
						{
							CellEditorManagerCore cellEditorManager = masterGrid.CellEditorManagerCore;

							if( cellEditorManager != null )
							{
								EditorContainer focusedEditor = cellEditorManager.FocusedEditor;

								if( ( focusedEditor != null ) && ( gridControl.GetVisualGridElementAtPoint( gridControlMousePos ) != focusedEditor.Cell ) )
									editingTextBox = true;
							}
						}
					}

					if( m_lastMouseMoveForwardedGridControls == null )
						break;
				}
			}

			return editingTextBox;
		}

		/// <summary>
		/// Replays a button release. If the preceding press was a double-click, DoubleClick is
		/// raised with two clicks; otherwise Click is raised with one. MouseUp then follows with
		/// one click in both cases.
		/// </summary>
		private static void DoMouseUp( IntPtr hWnd, MouseButtons button, System.Drawing.Point screenMousePos, int clicks )
		{
			try
			{
				if( m_lastMouseMoveForwardedGridControls != null )
				{
					for( int i = 0; i < m_lastMouseMoveForwardedGridControls.Length; i++ )
					{
						GridControl gridControl = m_lastMouseMoveForwardedGridControls[ i ];

						// We have to test first if this control hasn't been disposed.
						if( gridControl.IsDisposed || gridControl.Disposing )
							continue;

						Point gridControlMousePos = gridControl.PointToClient( screenMousePos );
						MouseEventArgs mouseEventArgs;

						if( EditorMessageFilter.m_doubleClicked )
						{
							mouseEventArgs = new MouseEventArgs( button, 2, gridControlMousePos.X, gridControlMousePos.Y, 0 );
							gridControl.SetMouseClickEventArgs( mouseEventArgs );
							gridControl.DoDoubleClick( System.EventArgs.Empty );

							mouseEventArgs = new MouseEventArgs( button, 1, gridControlMousePos.X, gridControlMousePos.Y, 0 );
						}
						else
						{
							mouseEventArgs = new MouseEventArgs( button, 1, gridControlMousePos.X, gridControlMousePos.Y, 0 );
							gridControl.SetMouseClickEventArgs( mouseEventArgs );
							gridControl.DoClick( System.EventArgs.Empty );
						}

						gridControl.DoMouseUp( mouseEventArgs );

						if( m_lastMouseMoveForwardedGridControls == null )
							break;
					}
				}
			}
			finally
			{
				// The double-click flag is cleared even if a forwarded handler throws, so the next
				// click is never treated as a double-click.
				EditorMessageFilter.m_doubleClicked = false;
			}
		}

		private static Point GetMousePoint( Message message )
		{
			// Point(int) takes X from the low 16 bits and Y from the high 16 bits. For example,
			// LParam 0x00320014 gives (20, 50).
			int location = (int)( message.LParam );

			Point point = new Point( location );

			switch( message.Msg )
			{
				case WM.NCLBUTTONDOWN:
				case WM.NCLBUTTONUP:
				case WM.NCLBUTTONDBLCLK:
				case WM.NCRBUTTONDOWN:
				case WM.NCRBUTTONUP:
				case WM.NCRBUTTONDBLCLK:
				case WM.NCMBUTTONDOWN:
				case WM.NCMBUTTONUP:
				case WM.NCMBUTTONDBLCLK:
				case WM.NCXBUTTONDOWN:
				case WM.NCXBUTTONUP:
				case WM.NCXBUTTONDBLCLK:
				case WM.NCMOUSEMOVE:
				case WM.NCHITTEST:
					// The messages above already receive screen coordinates
					return point;
			}

			// Client-area messages carry client coordinates, so they are converted to screen
			// coordinates before each grid maps them to its own client space.
			return EditorMessageFilter.PointToScreen( message.HWnd, point.X, point.Y );
		}

		/// <summary>
		/// Set by every mouse move, and read by the leave, down and up handling.
		/// </summary>
		private static GridControl[] m_lastMouseMoveForwardedGridControls;
        /// <summary>
        /// Set by a two-click button-down and cleared at the end of every DoMouseUp.
        /// </summary>
        private static bool m_doubleClicked = false;
        private static int m_usageCount;
        private static int m_preventForwarding;
        private static EditorMessageFilter m_editorMessageFilter;
	}
}
