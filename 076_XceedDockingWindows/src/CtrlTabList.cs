/*
 * Provides an owner-drawn, keyboard-driven list of fixed rows, each 163 by 20 pixels with a
 * 3-pixel gap (a 23-pixel pitch), that scrolls using arrow rows drawn at the top and bottom.
 * m_topIndex marks the first shown item, and ScrollButtonsLayout derives m_visibleItemCount from
 * the height. Layout, painting and hit-testing all use that window, so items outside it are
 * neither drawn nor clickable. Changes to the selection or the collection re-run Layout, which
 * scrolls the selected item into view. Up/Down cycle the selection, while Left/Right and clicks on
 * the selected item are reported to the owner through events.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Xceed.DockingWindows
{
	internal class CtrlTabList : Control
	{
		#region Constructor
		public CtrlTabList()
		{
			SetStyle( 
				ControlStyles.UserPaint | 
				ControlStyles.Selectable | 
				ControlStyles.AllPaintingInWmPaint | 
				ControlStyles.OptimizedDoubleBuffer, true );

			m_items = new CtrlTabItemCollection();
			m_upScrollButton = new CtrlTabListScrollButton(true);
			m_downScrollButton = new CtrlTabListScrollButton(false);

			// Adding or removing items re-lays out the rows, while a change to a single item only
			// repaints.
			m_items.CollectionChange += new EventHandler(this.OnItemsCollectionChange);
			m_items.ItemChange += new EventHandler(this.OnItemChange);
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				m_items.CollectionChange -= new EventHandler(this.OnItemsCollectionChange);
				m_items.ItemChange -= new EventHandler(this.OnItemChange);
			}
			base.Dispose(disposing);
		}
		#region Fields
		private CtrlTabItemCollection m_items;
		private CtrlTabListItem m_selectedItem;
		private CtrlTabListScrollButton m_upScrollButton;
		private CtrlTabListScrollButton m_downScrollButton;

		/// <summary>
		/// The visible window runs from m_topIndex up to, but not including, m_topIndex +
		/// m_visibleItemCount.
		/// </summary>
		private int m_topIndex; 
		private int m_visibleItemCount;
		/// <summary>
		/// One-shot flag set by arrow clicks so that ScrollAfterSelect does not pull the view
		/// straight back to the selection.
		/// </summary>
		private bool m_skipScrollAfterSelect;

		private const int c_itemIndent = 3;
		private const int c_imageIndent = 3;
		/// <summary>
		/// SetBoundsCore forces this width whatever width is requested.
		/// </summary>
		private const int c_width = 163;
		private static readonly Color c_itemBorderColor = Color.FromArgb(49, 106, 197);
		private static readonly Color c_itemBackColor = Color.FromArgb(193, 210, 238);
		internal static readonly Size c_defaultItemSize = new Size(163, 20);
		#endregion

		#region Properties
		public CtrlTabListItem SelectedItem
		{
			get 
			{
				return m_selectedItem;
			}
			set
			{
				// Only an actual change re-lays out and repaints; the layout also scrolls the new
				// item into view.
				if(m_selectedItem != value)
				{
					m_selectedItem = value;
					Layout();
					Invalidate();
				}
			}
		}

		public CtrlTabItemCollection Items
		{
			get 
			{
				return m_items;
			}
		}

		public int TopItemIndex
		{
			get 
			{
				return m_topIndex;
			}
		}
		#endregion

		#region Layout
		/// <summary>
		/// Starts from the number of whole rows that fit, then gives one row to each arrow that is
		/// needed. For example, a height of 230 fits 10 rows. With top index 2 the up arrow takes
		/// one row, and 15 items minus 2 exceeds the remaining 9, so the down arrow takes another;
		/// that leaves 8 item rows and places the down arrow at y = 23 + 23 * 8 = 207.
		/// </summary>
		private void ScrollButtonsLayout()
		{
			m_visibleItemCount = Height/(c_defaultItemSize.Height + c_itemIndent);

			int height = 0;

			if(m_topIndex > 0)
			{
				m_upScrollButton.Visible = true;
				m_visibleItemCount--;

				m_upScrollButton.Bounds = new Rectangle( ClientRectangle.X, 0, c_defaultItemSize.Width, c_defaultItemSize.Height ); 
				height += m_upScrollButton.Bounds.Bottom + c_itemIndent; 
			}
			else
			{
				m_upScrollButton.Visible = false;
			}

			if(Items.Count - m_topIndex > m_visibleItemCount)
			{
				m_downScrollButton.Visible = true;
				m_visibleItemCount--;

				m_downScrollButton.Bounds = new Rectangle( ClientRectangle.X, height + (c_defaultItemSize.Height + c_itemIndent)*m_visibleItemCount, c_defaultItemSize.Width, c_defaultItemSize.Height );
			}
			else
			{
				m_downScrollButton.Visible = false;
			}

			if(m_skipScrollAfterSelect)
			{
				m_skipScrollAfterSelect = false;
				return;
			}

			ScrollAfterSelect();
		}

		/// <summary>
		/// Moves the window only as far as needed: a selection above the top becomes the top, and
		/// one below the last row becomes the last row. With 8 visible rows, top 0 and item 10
		/// selected, the top becomes 3. Each move re-runs Layout, which recomputes the arrows and
		/// can scroll again.
		/// </summary>
		private void ScrollAfterSelect()
		{
			int selectedItemIndex = Items.IndexOf( m_selectedItem ); 
			if( selectedItemIndex == -1 || m_visibleItemCount <= 0 )
			{
				return;
			}

			if( selectedItemIndex >= 0 && selectedItemIndex < m_topIndex )
			{
				m_topIndex = selectedItemIndex;
				Layout();
				Invalidate();
				return;
			}

			if( selectedItemIndex > m_topIndex + m_visibleItemCount - 1)
			{
				m_topIndex = selectedItemIndex - m_visibleItemCount + 1;
				Layout();
				Invalidate();
			}
		}

		public void Layout()
		{
			// We should do this job because If we had scroll button and we were clicking on the corresponding item 
			// after that this list did not increase in height and scroll button did not disappeared.
			ScrollButtonsLayout();

			// Items outside the window keep their old bounds; painting and hit-testing filter by
			// the same index range, so those bounds are never read.
			for(int i = 0; i < Items.Count; i++)
			{
				if( i >= m_topIndex && i < m_visibleItemCount + m_topIndex )
				{
					LayoutItem( Items[i], i - m_topIndex );
				}
			}
		}

		/// <summary>
		/// The row index is relative to the top item; rows start below the up arrow when it is
		/// shown.
		/// </summary>
		private void LayoutItem(CtrlTabListItem item, int index)
		{
			int height = 0;

			if(m_upScrollButton.Visible)
			{
				height += m_upScrollButton.Bounds.Bottom + c_itemIndent;
			}

			item.BoundsInternal = new Rectangle( ClientRectangle.X, height + (c_defaultItemSize.Height + c_itemIndent)*index, c_defaultItemSize.Width, c_defaultItemSize.Height );
		}
		#endregion

		#region Draw
		protected virtual void DrawItemBackground(Graphics g, CtrlTabListItem item)
		{
			if(SelectedItem == item)
			{
				g.FillRectangle( new SolidBrush(c_itemBackColor), item.Bounds );
			}
		}

		protected virtual void DrawItemBorder(Graphics g, CtrlTabListItem item)
		{
			if(SelectedItem == item)
			{
				g.DrawRectangle( new Pen(c_itemBorderColor), item.Bounds.X, item.Bounds.Y, item.Bounds.Width - 1, item.Bounds.Height - 1 ); 
			}
		}
		
		/// <summary>
		/// Any image is centred vertically at the left edge; the text starts after it, is centred
		/// vertically and is trimmed with an ellipsis.
		/// </summary>
		protected virtual void DrawItemForeground(Graphics g, CtrlTabListItem item)
		{
			Rectangle rect = item.Bounds;

			if(item.Image != null)
			{
				Size imageSize = item.Image.Size;
				Rectangle imageRect = new Rectangle( rect.X + c_imageIndent, rect.Y + (rect.Height - imageSize.Height)/2, imageSize.Width, imageSize.Height );
				g.DrawImage( item.Image, imageRect );
				rect.X = imageRect.Right;
			}

			StringFormat genericTypographic = StringFormat.GenericTypographic;
			genericTypographic.Trimming = StringTrimming.EllipsisCharacter;

			Size textSize = Size.Ceiling( g.MeasureString(item.Text, item.Font) );
			Rectangle textRect = new Rectangle( rect.X + c_itemIndent, rect.Y + (rect.Height - textSize.Height)/2, rect.Width - (2 * c_itemIndent) - rect.X , textSize.Height );
			g.DrawString( item.Text, item.Font, Brushes.Black, textRect, genericTypographic );
		}

		/// <summary>
		/// Fills a 9-by-5 triangle centred in the button, pointing up or down; the up arrow is
		/// enlarged by one pixel in each direction.
		/// </summary>
		protected virtual void DrawScrollButton(Graphics g, CtrlTabListScrollButton scrollButton)
		{
			if(scrollButton.Visible)
			{
				Size arrowSize = new Size(9, 5);
				Rectangle rect = scrollButton.Bounds;
				Rectangle arrowRect = new Rectangle( rect.X + rect.Width/2 - arrowSize.Width/2, rect.Y + rect.Height/2 - arrowSize.Height/2, arrowSize.Width, arrowSize.Height );

				GraphicsPath gp = new GraphicsPath();

				if(scrollButton.IsUp)
				{
					arrowRect.Width += 1;
					arrowRect.Height += 1;

					gp.AddLine( arrowRect.X + arrowRect.Width/2, arrowRect.Y, arrowRect.Right, arrowRect.Bottom );
					gp.AddLine( arrowRect.Right, arrowRect.Bottom, arrowRect.X, arrowRect.Bottom );
					gp.AddLine( arrowRect.X, arrowRect.Bottom, arrowRect.X + arrowRect.Width/2, arrowRect.Y ); 
				}
				else
				{
					gp.AddLine( arrowRect.X + arrowRect.Width/2, arrowRect.Bottom, arrowRect.Right, arrowRect.Y );
					gp.AddLine( arrowRect.Right, arrowRect.Y, arrowRect.X, arrowRect.Y );
					gp.AddLine( arrowRect.X, arrowRect.Y, arrowRect.X + arrowRect.Width/2, arrowRect.Bottom ); 
				}

				gp.CloseFigure();

				g.FillPath( Brushes.Black, gp );
			}
		}
		#endregion

		#region Behavior methods

		/// <summary>
		/// Wraps from the last item to the first; for example, with 4 items, index 3 moves to 0.
		/// Assigning through SelectedItem scrolls the new item into view.
		/// </summary>
		public void NextSelect()
		{
			if(Items.Count == 0)
				return;

			int newSelectedItemIndex = Items.IndexOf(SelectedItem);
			newSelectedItemIndex++;
			if(newSelectedItemIndex >= Items.Count)
			{
				newSelectedItemIndex = 0;
			}

			SelectedItem = Items[newSelectedItemIndex];
		}

		/// <summary>
		/// Wraps from the first item to the last.
		/// </summary>
		public void PreviusSelect()
		{
			if(Items.Count == 0)
				return;

			int newSelectedItemIndex = Items.IndexOf(SelectedItem);
			newSelectedItemIndex--;
			if(newSelectedItemIndex < 0)
			{
				newSelectedItemIndex = Items.Count - 1;
			}

			SelectedItem = Items[newSelectedItemIndex];
		}
		#endregion

		#region Events
		public event EventHandler ItemClick;
		public event EventHandler LeftRightKeyDown;

		protected virtual void OnLeftRightKeyDown()
		{
			if( LeftRightKeyDown != null)
			{
				LeftRightKeyDown( this, EventArgs.Empty ); 
			}
		}

		protected virtual void OnItemClick()
		{
			if( ItemClick != null )
			{
				ItemClick( this, EventArgs.Empty ); 
			}
		}

		private void OnItemChange(object sender, EventArgs e)
		{
			Invalidate();
		}

		private void OnItemsCollectionChange(object sender, EventArgs e)
		{
			Layout();
			Invalidate();
		}
		#endregion

		#region Some methods used by ctrlTabForm
		// Returns a minimum height for this control.
		// using a Absolutely width. Helper for ctrlTabForms.
		public int GetMeasureHeight()
		{
			// Five items give 5 * 23 = 115 pixels; arrow rows are not counted.
			return Items.Count*(c_itemIndent + c_defaultItemSize.Height);
		}

		/// <summary>
		/// Returns null for a point on an arrow, in the gap between rows, or over an item outside
		/// the visible window.
		/// </summary>
		public CtrlTabListItem GetItemAtPoint(Point point)
		{
			CtrlTabListItem item = null;
			
			for(int i = 0; i < Items.Count; i++)
			{
				CtrlTabListItem itemInCollection = Items[i];

				if( i >= m_topIndex && i < m_visibleItemCount + m_topIndex )
				{
					if( itemInCollection.Bounds.Contains( point ) )
					{
						item = itemInCollection;
						break;
					}
				}
			}

			return item;
		}		
		#endregion

		#region Overrides
		/// <summary>
		/// Mouse-down already selects the item under the pointer, so pressing and releasing on the
		/// same item raises ItemClick; releasing anywhere else does nothing.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if(SelectedItem != null)
			{
				if(GetItemAtPoint(e.Location) == SelectedItem)
				{
					OnItemClick();
				}
			}
			
			base.OnMouseUp (e);
		}

		/// <summary>
		/// Rounds the height down to whole rows (for example, 100 becomes 4 * 23 = 92) and forces
		/// the fixed width.
		/// </summary>
		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			int visibleItemCount = height/(c_defaultItemSize.Height + c_itemIndent);
			height = visibleItemCount * (c_defaultItemSize.Height + c_itemIndent);

			base.SetBoundsCore (x, y, c_width, height, specified);
			
			Layout();
			Invalidate();
		}
		
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);

			DrawScrollButton( e.Graphics, m_upScrollButton );
			DrawScrollButton( e.Graphics, m_downScrollButton );

			for(int i = 0; i < Items.Count; i++)
			{
				CtrlTabListItem item = Items[i];

				// Check for visible
				if( i >= m_topIndex && i < m_visibleItemCount + m_topIndex )
				{
					DrawItemBackground( e.Graphics, item );
					DrawItemBorder( e.Graphics, item ); 
					DrawItemForeground( e.Graphics, item );
				}
			}
		}

		/// <summary>
		/// A click on an arrow shifts the window by one item and skips the scroll-to-selection; any
		/// other click selects the item under the pointer, if there is one.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if(m_upScrollButton.Visible)
			{
				Rectangle upButtonRect = m_upScrollButton.Bounds;
				if(upButtonRect.Contains( e.Location ))
				{
					m_topIndex --;
					m_skipScrollAfterSelect = true;
					Layout();
					Invalidate();
					base.OnMouseDown (e);
					return;
				}
			}

			if(m_downScrollButton.Visible)
			{
				Rectangle downButtonRect = m_downScrollButton.Bounds;
				if(downButtonRect.Contains( e.Location ))
				{
					m_topIndex ++;
					m_skipScrollAfterSelect = true;
					Layout();
					Invalidate();
					base.OnMouseDown (e);
					return;
				}
			}

			CtrlTabListItem itemAtPoint = GetItemAtPoint( e.Location );
			if(itemAtPoint != null)
			{
				SelectedItem = itemAtPoint;
			}

			base.OnMouseDown (e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			CtrlTabListItem itemAtPoint = GetItemAtPoint( e.Location );
			if(itemAtPoint != null)
			{
				Cursor = Cursors.Hand;
			}
			else
			{
				Cursor = Cursors.Default;
			}

			base.OnMouseMove (e);
		}

		/// <summary>
		/// Control and Shift are stripped so Up, Down, Left and Right still work while Ctrl is held
		/// for Ctrl+Tab; the stripped key data is what gets passed to the base handler.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			keyData = keyData & ~Keys.Control;
			keyData = keyData & ~Keys.Shift;

			if(keyData == Keys.Up)
			{
				PreviusSelect();
			}
			else if(keyData == Keys.Down)
			{
				NextSelect();
			}
			else if(keyData == Keys.Left || keyData == Keys.Right)
			{
				OnLeftRightKeyDown();
			}

			return base.ProcessCmdKey (ref msg, keyData);
		}

		#endregion
	}
}
