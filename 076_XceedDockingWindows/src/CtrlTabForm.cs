/*
 * Implements a Ctrl+Tab switcher popup: a borderless, topmost form with two CtrlTabList columns,
 * one for docking windows and one for MDI windows, shared as a single lazily created instance. The
 * form registers itself as an application message filter, so it sees key messages before any
 * control does. A Ctrl+Tab key-down while the form is hidden makes Layout ask subscribers to
 * refill both lists and to position the form, and then the form is shown with a default selection.
 * Further Tab presses cycle the focused list, and Left/Right jump between lists. Releasing Ctrl or
 * clicking an item hides the form and raises MdiSelect or DockingSelect for each list that holds a
 * selection.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Xceed.DockingWindows
{
	internal class CtrlTabForm : Form, IMessageFilter
	{
		#region Constructor
		/// <summary>
		/// Private, so only Instanse can create it. Because the message filter is registered here,
		/// the form observes key messages pumped on this thread from the first access until Dispose
		/// removes the filter.
		/// </summary>
		private CtrlTabForm()
		{
			// ResizeRedraw repaints the whole client area on every resize, so the border drawn in
			// OnPaint follows the new size; double buffering avoids flicker.
			SetStyle( 
				ControlStyles.UserPaint | 
				ControlStyles.ResizeRedraw | 
				ControlStyles.AllPaintingInWmPaint | 
				ControlStyles.OptimizedDoubleBuffer, true );

			m_dockingList = new CtrlTabList();
			m_mdiList = new CtrlTabList();
			m_dockingLabel = new Label();
			m_mdiLabel = new Label();
			
			m_dockingLabel.Text = "Docking Window";
			m_dockingLabel.Font = new Font( Control.DefaultFont, FontStyle.Bold );
			
			m_mdiLabel.Text = "MDI Window";
			m_mdiLabel.Font = new Font( Control.DefaultFont, FontStyle.Bold );

			Controls.Add( m_dockingList );
			Controls.Add( m_mdiList );
			Controls.Add( m_dockingLabel );
			Controls.Add( m_mdiLabel );

			m_mdiList.LeftRightKeyDown += new EventHandler(this.OnMdiListLeftRightKeyDown); 
			m_dockingList.LeftRightKeyDown += new EventHandler(this.OnDockingListLeftRightKeyDown); 
			
			m_mdiList.ItemClick += new EventHandler(this.OnMdiListItemClick); 
			// Both lists send clicks to the same handler, so clicking an item in either list ends
			// the selection in the same way.
			m_dockingList.ItemClick += new EventHandler(this.OnMdiListItemClick); 

			// A manual start position leaves placement to NeedLocation subscribers, which Layout
			// raises last.
			StartPosition = FormStartPosition.Manual;
			ShowInTaskbar = false;
			FormBorderStyle = FormBorderStyle.None;
			TopMost = true;
			
			Application.AddMessageFilter( this );
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				// The filter is removed first so a disposed form no longer receives key messages;
				// removing a newly created delegate works because delegates compare equal by
				// target and method.
				Application.RemoveMessageFilter( this );

				m_mdiList.LeftRightKeyDown -= new EventHandler(this.OnMdiListLeftRightKeyDown); 
				m_dockingList.LeftRightKeyDown -= new EventHandler(this.OnDockingListLeftRightKeyDown); 
			
				m_mdiList.ItemClick -= new EventHandler(this.OnMdiListItemClick); 
				m_dockingList.ItemClick -= new EventHandler(this.OnMdiListItemClick); 
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Fields
		/// <summary>
		/// Horizontal margin before and after each column; c_iTopBottomIndent is the margin above
		/// the labels and below the lists.
		/// </summary>
		private const int c_iLeftRightIndent = 8;
		private const int c_iTopBottomIndent = 12;
		
		private static readonly Color c_borderColor = Color.FromArgb(49, 106, 197);
		/// <summary>
		/// The single shared form; it is created on first read of Instanse and is never reset here.
		/// </summary>
		private static CtrlTabForm m_instanse = null;

		/// <summary>
		/// While true, losing activation leaves the form visible; see OnDeactivate.
		/// </summary>
		private bool m_bIsDeactivateSuspended = false;
		/// <summary>
		/// Set when a Ctrl key-down passes the filter and cleared on Ctrl key-up; a Ctrl release
		/// closes the form only when this flag is set.
		/// </summary>
		private bool m_ctrlPressed = false;

		private CtrlTabList m_dockingList;
		private CtrlTabList m_mdiList;
		private Label m_dockingLabel;
		private Label m_mdiLabel;
		#endregion

		#region Properties
		public static CtrlTabForm Instanse
		{
			get 
			{
				if(m_instanse == null)
				{
					m_instanse = new CtrlTabForm();
				}

				return m_instanse;
			}
		}

		public CtrlTabList DockingList 
		{
			get 
			{
				return m_dockingList;
			}
		}

		public CtrlTabList MdiList 
		{
			get 
			{
				return m_mdiList;
			}
		}

		/// <summary>
		/// Defaults to true, so without any setup the filter is active and only the docking column
		/// is laid out.
		/// </summary>
		private bool m_bShowDockingList = true;

		public bool ShowDockingList 
		{
			get 
			{
				return m_bShowDockingList;
			}
			set 
			{
				m_bShowDockingList = value;
			}
		}

		private bool m_bShowMdiList = false;

		public bool ShowMdiList 
		{
			get 
			{
				return m_bShowMdiList;
			}
			set 
			{
				m_bShowMdiList = value;
			}
		}
		#endregion

		#region Events
		public event EventHandler NeedLocation;
		/// <summary>
		/// Layout clears each list before raising its fill event, so handlers always add to an
		/// empty list.
		/// </summary>
		public event EventHandler NeedFillDockingList;
		public event EventHandler NeedFillMdiList;

		public event EventHandler MdiSelect;
		public event EventHandler DockingSelect;
		#endregion

		#region Behavior methods
		/// <summary>
		/// Keeps the form open while activation moves elsewhere, until ResumeDeactivation is
		/// called.
		/// </summary>
		public void SuspendDeactivation()
		{
			m_bIsDeactivateSuspended = true;
		}

		public void ResumeDeactivation()
		{
			m_bIsDeactivateSuspended = false;
		}

		protected virtual void OnNeedLocation()
		{
			if(NeedLocation != null)
			{
				NeedLocation(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Prefers the MDI list when it is shown and non-empty, otherwise the docking list if it is
		/// shown; if neither applies, nothing gets focus or a selection.
		/// </summary>
		private void SetListFocus()
		{
			if(ShowMdiList && m_mdiList.Items.Count > 0)
			{
				m_mdiList.Focus();
				SetSelectDefaultItem(m_mdiList);
			}
			else if(ShowDockingList)
			{
				m_dockingList.Focus();
				SetSelectDefaultItem(m_dockingList);
			}
		}

		/// <summary>
		/// With two or more items, index 1 is chosen so the first Ctrl+Tab lands on the entry after
		/// the first; a single item selects itself, and an empty list clears the selection.
		/// </summary>
		private void SetSelectDefaultItem(CtrlTabList list)
		{
			if(list.Items.Count > 0)
			{
				if(list.Items.Count > 1)
				{
					list.SelectedItem = list.Items[1];
				}
				else
				{
					list.SelectedItem = list.Items[0];
				}
			}
			else
			{
				list.SelectedItem = null;
			}
		}
		#endregion

		#region Layout methods
		/// <summary>
		/// Order matters: the lists must be filled before LayoutChildren measures them, and
		/// NeedLocation runs last so handlers see the final Width and Height.
		/// </summary>
		public void Layout()
		{
			FillDockingList();
			FillMdiList();

			LayoutChildren();

			OnNeedLocation();
		}

		/// <summary>
		/// Places the enabled columns left to right, each a bold label at the top margin with its
		/// list directly below, and hides disabled columns. Each list requests GetMeasureHeight but
		/// is capped at half the primary screen's working-area height. For example, 30 items
		/// request 690 pixels; a 1040-pixel working area caps that at 520, and the list's own
		/// SetBoundsCore then rounds it down to 506.
		/// </summary>
		private void LayoutChildren()
		{
			int right = c_iLeftRightIndent;
			int bottom = 0;
			int mostRight = 0;

			Rectangle workingArea = Screen.PrimaryScreen.WorkingArea;
			int halfHeight = workingArea.Height/2;

			if(ShowDockingList)
			{
				m_dockingLabel.Location = new Point(right, c_iTopBottomIndent);

				int ControlHeight = m_dockingList.GetMeasureHeight();

				m_dockingList.Bounds = new Rectangle( right, m_dockingLabel.Bottom, CtrlTabList.c_defaultItemSize.Width, Math.Min(ControlHeight, halfHeight) );
				m_dockingLabel.Width = m_dockingList.Bounds.Width;

				right += m_dockingList.Right + c_iLeftRightIndent;

				if(bottom < m_dockingList.Bottom + c_iTopBottomIndent)
				{
					bottom = m_dockingList.Bottom + c_iTopBottomIndent;
				}

				mostRight = m_dockingList.Right + c_iLeftRightIndent;

				m_dockingList.Visible = true;
				m_dockingLabel.Visible= true;
			}
			else
			{
				m_dockingList.Visible = false;
				m_dockingLabel.Visible = false;
			}

			if(ShowMdiList)
			{
				m_mdiLabel.Location = new Point(right, c_iTopBottomIndent);

				int ControlHeight = m_mdiList.GetMeasureHeight();

				m_mdiList.Bounds = new Rectangle( right, m_mdiLabel.Bottom, CtrlTabList.c_defaultItemSize.Width, Math.Min(ControlHeight, halfHeight) );
				m_mdiLabel.Width = m_mdiList.Bounds.Width;

				right += m_mdiList.Right + c_iLeftRightIndent;

				if(bottom < m_mdiList.Bottom + c_iTopBottomIndent)
				{
					bottom = m_mdiList.Bottom + c_iTopBottomIndent;
				}

				mostRight = m_mdiList.Right + c_iLeftRightIndent;
				
				m_mdiList.Visible = true;
				m_mdiLabel.Visible= true;
			}
			else
			{
				m_mdiList.Visible = false;
				m_mdiLabel.Visible = false;
			}

			// Height is the lowest list bottom plus the bottom margin, and width is the right edge
			// of the last shown list plus the side margin; with both columns hidden, both stay
			// zero.
			Height = bottom;
			Width = mostRight;
		}
		#endregion

		#region Events
		protected virtual void OnDockingSelect()
		{
			if(DockingSelect != null)
			{
				DockingSelect( this,EventArgs.Empty );
			}
		}

		protected virtual void OnMdiSelect()
		{
			if(MdiSelect != null)
			{
				MdiSelect( this,EventArgs.Empty );
			}
		}

		protected virtual void OnNeedFillDockingList()
		{
			if(NeedFillDockingList != null)
			{
				NeedFillDockingList( this,EventArgs.Empty );
			}
		}

		protected virtual void OnNeedFillMdiList()
		{
			if(NeedFillMdiList != null)
			{
				NeedFillMdiList( this,EventArgs.Empty );
			}
		}

		private void FillDockingList()
		{
			m_dockingList.Items.Clear();
			OnNeedFillDockingList();
		}

		private void FillMdiList()
		{
			m_mdiList.Items.Clear();
			OnNeedFillMdiList();
		}

		private void OnMdiListItemClick(object sender, EventArgs e)
		{
			EndSelect();
		}

		/// <summary>
		/// Hides the form first, then raises MdiSelect and DockingSelect for each list that still
		/// has a selection; switching columns with Left/Right clears the selection of the list
		/// being left.
		/// </summary>
		private void EndSelect()
		{
			Hide();
			
			if(m_mdiList.SelectedItem != null)
			{
				OnMdiSelect();
			}
			if(m_dockingList.SelectedItem != null)
			{
				OnDockingSelect();
			}
		}

		/// <summary>
		/// Moves the selection to the same visible row of the MDI list. For example, docking item 5
		/// with top index 3 is row 2; with an MDI top index of 0 it becomes MDI item 2, clamped
		/// into the MDI list's range. Nothing happens when the MDI list is empty or not shown.
		/// </summary>
		private void OnDockingListLeftRightKeyDown(object sender, EventArgs e)
		{
			if(m_mdiList.Items.Count == 0)
				return;
				
			if(ShowMdiList)
			{
				int startLineIndex = m_dockingList.Items.IndexOf( m_dockingList.SelectedItem ) - m_dockingList.TopItemIndex;
				startLineIndex += m_mdiList.TopItemIndex;

				if(startLineIndex < 0)
				{
					startLineIndex = 0;
				} 
				else if(startLineIndex >= m_mdiList.Items.Count)
				{
					startLineIndex = m_mdiList.Items.Count - 1;
				}

				m_dockingList.SelectedItem = null;
				m_mdiList.SelectedItem = m_mdiList.Items[startLineIndex];
				m_mdiList.Focus();
			}
		}

		/// <summary>
		/// Mirror of the docking handler: moves to the same row of the docking list with the same
		/// clamping, and does nothing when that list is empty or not shown.
		/// </summary>
		private void OnMdiListLeftRightKeyDown(object sender, EventArgs e)
		{
			if(m_dockingList.Items.Count == 0)
				return;

			if(ShowDockingList)
			{
				int startLineIndex = m_mdiList.Items.IndexOf( m_mdiList.SelectedItem ) - m_mdiList.TopItemIndex;
				startLineIndex += m_dockingList.TopItemIndex;

				if(startLineIndex < 0)
				{
					startLineIndex = 0;
				} 
				else if(startLineIndex >= m_dockingList.Items.Count)
				{
					startLineIndex = m_dockingList.Items.Count - 1;
				}

				m_mdiList.SelectedItem = null;
				m_dockingList.SelectedItem = m_dockingList.Items[startLineIndex];
				m_dockingList.Focus();
			}
		}
		#endregion

		#region Override
		/// <summary>
		/// Any loss of activation hides the form unless SuspendDeactivation is in effect.
		/// </summary>
		protected override void OnDeactivate(EventArgs e)
		{
			if(!m_bIsDeactivateSuspended)
			{
				Hide();
			}
			
			base.OnDeactivate (e);
		}

		protected override CreateParams CreateParams
		{
			get 
			{
				CreateParams cp = base.CreateParams;
				// Clears every extended window style the base class would set.
				cp.ExStyle = 0;

				return cp;
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// Width and height are reduced by one so the right and bottom border lines fall inside
			// the client area.
			e.Graphics.DrawRectangle( new Pen( c_borderColor ), ClientRectangle.X, ClientRectangle.Y, ClientRectangle.Width - 1, ClientRectangle.Height - 1 );
			base.OnPaint (e);
		}
		#endregion

		#region IMessageFilter Members
		/// <summary>
		/// Key messages are inspected only while at least one list is enabled; the two message
		/// pairs go to the key-down and key-up handlers, whose return value decides whether the
		/// message is swallowed.
		/// </summary>
		public bool PreFilterMessage(ref System.Windows.Forms.Message m)
		{
			if( ShowDockingList || ShowMdiList )
			{
				if((m.Msg == 0x0100) || (m.Msg == 0x0104))
				{
					return PreFilterKeyDown( ref m ); 
				}
				else if((m.Msg == 0x0101) || (m.Msg == 0x0105))
				{
					return PreFilterKeyUp( ref m ); 
				}
			}
			return false;
		}

		/// <summary>
		/// wParam 9 is the Tab virtual-key code. When the form is hidden, it is laid out and shown
		/// only if some list has items, and that key-down is swallowed; with both lists empty it
		/// stays hidden and the message passes on. When visible, Tab cycles the focused list
		/// (backwards with Shift) and the message is not swallowed.
		/// </summary>
		protected virtual bool PreFilterKeyDown(ref Message m)
		{
			if((m.WParam.ToInt64() == 9) && ((Control.ModifierKeys & Keys.Control) == Keys.Control))
			{
				if(!Visible)
				{
					Layout();
					
					if(m_mdiList.Items.Count > 0 || m_dockingList.Items.Count > 0)
					{
						Show();
						SetListFocus();
						return true;
					}
				}
				else
				{
					if(m_mdiList.Focused)
					{
						if(((Control.ModifierKeys & Keys.Shift) != 0) || ((Control.ModifierKeys & Keys.ShiftKey) != 0))
						{
							m_mdiList.PreviusSelect();
						}
						else
						{
							m_mdiList.NextSelect();
						}
					}
					else if(m_dockingList.Focused)
					{
						if(((Control.ModifierKeys & Keys.Shift) != 0) || ((Control.ModifierKeys & Keys.ShiftKey) != 0))
						{
							m_dockingList.PreviusSelect();
						}
						else
						{
							m_dockingList.NextSelect();
						}
					}
				}
			}

			// Recording the Ctrl press here is what allows PreFilterKeyUp to close the form when
			// Ctrl is released.
			if( IsControlKeyMessage( ref m ) )
			{
				m_ctrlPressed = true;
			}

			return false;
		}

		/// <summary>
		/// The lParam bit the Ctrl key's scan code sets on Windows. Under Mono lParam carries the X
		/// key code instead: there the key itself (VK_CONTROL) is tested.
		/// </summary>
		private static bool IsControlKeyMessage( ref Message m )
		{
			if( Xceed.Utils.Win32.User32.IsUnix )
				return ( m.WParam.ToInt64() == 17 );

			return ( m.LParam.ToInt64() & 0x00100000 ) != 0x00000000;
		}

		/// <summary>
		/// Swallows every Tab key-up. A Ctrl key-up, as decided by IsControlKeyMessage and the
		/// wParam test, ends the selection and is swallowed only when the form is visible and a
		/// Ctrl key-down was seen. Every such release clears the flag, so a later release without a
		/// new press cannot close the form.
		/// </summary>
		protected virtual bool PreFilterKeyUp(ref Message m)
		{
			bool retVal = false;

			if(m.WParam.ToInt64() == 9)
			{
				retVal = true; 
			}
			else
			{
				if( IsControlKeyMessage( ref m ) )
				{
					if(m.WParam.ToInt64() == 17 || m.WParam.ToInt64() == 0x00020000)
					{
						if(Visible && m_ctrlPressed)
						{
							EndSelect();
							retVal = true; 
						}
						m_ctrlPressed = false;
					}
				}
			}

			return retVal;
		}
		#endregion
	}
}
