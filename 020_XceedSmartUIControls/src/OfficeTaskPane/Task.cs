/*
 * Provides a link-style item for the task pane, drawn as an image followed by text, with a hand
 * cursor and themed link color. It underlines its text while the mouse is over it. Each mouse
 * transition invalidates the item so the hover look repaints. The same image width, with a
 * 16-pixel fallback and a 6-pixel gap, sets both where PaintForeground draws the text and the
 * width CalculateSize reports, so painting and measuring agree.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Security.Permissions;
using System.Windows.Forms;
using Xceed.SmartUI;

namespace Xceed.SmartUI.Controls.OfficeTaskPane
{
	[
	Description( "Represents a SmartItem designed to be used as a task for the SmartOfficeTaskPane SmartControl." )
	]
	public class Task : SmartItem
	{
		#region Constructors

		public Task()
		{
		}

		public Task( string text )
			: base( text )
		{
		}

		public Task( int imageIndex )
			: base( imageIndex )
		{
		}

		public Task( string text, int imageIndex )
			: base( text, imageIndex )
		{
		}

		#endregion Constructors

		#region CanBeSelected Property

		public override bool CanBeSelected
		{
			get
			{
				// Make the task selectable only in design mode.
				return this.SmartDesignMode;
			}
		}

		#endregion CanBeSelected Property

		#region Logical Child Accessibility

		[EditorBrowsable( EditorBrowsableState.Never )]
		protected override SmartItemAccessibleObject CreateAccessibilityInstance()
		{
			return new TaskAccessibleObject( this );
		}

		#endregion

		#region Color Properties

		protected override Color DefaultForeColor
		{
			get
			{
				// The theme lookup needs a host control; a task not yet placed in one gets
				// Color.Empty.
				SmartControl smartControl = this.ParentSmartControl;

				if( smartControl == null )
					return Color.Empty;

				return SmartPaint.GetColorFromTheme( UIStyle.ThemeColor.LinkText, smartControl );
			}
		}

		#endregion Color Properties

		#region HitTest

		public override SmartItemSection HitTest( Point point )
		{
			// Outside design mode, a task without an image treats points in the empty image column
			// as Client rather than Item. With a 16-wide ImageSize, any X below 18 returns Client.
			if( !this.DesignMode && !this.HasImage )
			{
				if( point.X < this.ImageSize.Width + 2 )
				{
					return SmartItemSection.Client;
				}
			}

			return SmartItemSection.Item;
		}

		#endregion HitTest

		#region SubItem Mouse Handling

		protected override void OnMouseEnter( EventArgs e )
		{
			// Invalidate before the base handler so the underline state is redrawn when hover
			// begins or ends, or when the task is pressed or released.
			base.Invalidate();
			base.OnMouseEnter( e );
		}

		protected override void OnMouseLeave( EventArgs e )
		{
			base.Invalidate();
			base.OnMouseLeave( e );
		}

		protected override void OnMouseDown( MouseEventArgs e )
		{
			base.Invalidate();
			base.OnMouseDown( e );
		}

		protected override void OnMouseUp( MouseEventArgs e )
		{
			base.Invalidate();
			base.OnMouseUp( e );
		}

		#endregion SubItem Mouse Handling

		#region Cursor Methods

		protected override Cursor DefaultCursor
		{
			get { return Cursors.Hand; }
		}

		#endregion Cursor Methods

		#region Paint Methods

		protected override void PaintForeground( SmartItemPaintEventArgs e )
		{
			// The underlined font is created per paint and released in the finally block, with the
			// original font put back, so SmartPaint never keeps a disposed font.
			Font overFont = null;
			Font standardFont = e.SmartPaint.Font;

			try
			{
				if( this.HasMouseOver )
				{
					overFont = new Font( e.SmartPaint.Font, e.SmartPaint.Font.Style | FontStyle.Underline );
					e.SmartPaint.Font = overFont;
				}

				e.SmartPaint.DrawImage( new Rectangle( 3, 2, this.ImageSize.Width, this.ImageSize.Height ) );

				int imageWidth = this.ImageSize.Width;
				if( imageWidth == 0 )
					imageWidth = 16; // If there is no image, use its default size.

				// With a 16-pixel image column, text starts at X = 22 and gets Bounds.Width - 22
				// pixels.
				e.SmartPaint.DrawString( this.Text, new Rectangle( imageWidth + 6, 1, e.Bounds.Width - imageWidth - 6, e.Bounds.Height - 2 ) );
			}
			finally
			{
				if( overFont != null )
				{
					e.SmartPaint.Font = standardFont;
					overFont.Dispose();
				}
			}
		}// PaintForeground

		#endregion Paint Methods

		#region Size Methods

		protected override Size CalculateSize( Graphics graphics, Font font, StringFormat format )
		{
			Size result = new Size();

			int imageWidth = this.ImageSize.Width;
			if( imageWidth == 0 )
				imageWidth = 16; // If there is no image, use its default size.

			// Example: text measuring 50.2 pixels with no image gives 51 + 16 + 6 = 73.
			result.Width = (int)Math.Ceiling( graphics.MeasureString( this.Text, font, 0, format ).Width ) + imageWidth + 6;
			result.Height = (int)Math.Ceiling( font.GetHeight( graphics ) ) + 3;

			// A 16-high image against a font height of 13.6 gives max(20, 14 + 3) = 20.
			if( this.HasImage )
				result.Height = Math.Max( this.ImageSize.Height + 4, result.Height );

			return result;
		}

		#endregion Size Methods
	}// Task
}
