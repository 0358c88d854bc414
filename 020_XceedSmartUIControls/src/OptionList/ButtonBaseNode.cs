/*
 * Serves as the abstract base for option-list nodes drawn with a button column at their left.
 * CheckBoxWidth is reserved both when painting and when measuring, so the node text starts after
 * the box. Space or Enter triggers a keyboard click once the base handler has had the key. The
 * accessible default action reads Collapse or Expand from Expanded, which
 * ButtonBaseNodeAccessibleObject toggles.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Xceed.SmartUI.Controls.OptionList
{
	[
	Description( "Represents any button type SmartItem and exposes properties and methods that allow their manipulations." )
	]
	public abstract class ButtonBaseNode : Node
	{
		#region Constructors

		protected ButtonBaseNode()
			: base()
		{
		}

		protected ButtonBaseNode( string text )
			: base( text )
		{
		}

		protected ButtonBaseNode( int imageIndex )
			: base( imageIndex )
		{
		}

		protected ButtonBaseNode( string text, int imageIndex )
			: base( text, imageIndex )
		{
		}

		#endregion

		#region Protected Overrides

		protected override string DefaultAccessibleDefaultActionDescription
		{
			get
			{
				if( this.Expanded )
					return "Collapse"; //Collapse toggle button
				else
					return "Expand"; //Expand toggle button

			}
		}

		#endregion Protected Overrides

		#region Logical Child Accessibility
		[EditorBrowsable( EditorBrowsableState.Never )]
		protected override SmartItemAccessibleObject CreateAccessibilityInstance()
		{
			return new ButtonBaseNodeAccessibleObject( this );
		}

		#endregion

		#region Keyboard Handling

		protected override void OnKeyDown( KeyEventArgs e )
		{
			base.OnKeyDown( e );

			// If the base or a handler already consumed the key, no click is raised for it.
			if( e.Handled )
				return;

			switch( e.KeyData )
			{
				case Keys.Space:
					this.DoClick( ClickSource.Keyboard );
					break;

				case Keys.Enter:
					this.DoClick( ClickSource.Keyboard );
					break;
			}
		}// OnKeyDown

		#endregion Keyboard Handling

		#region Paint Methods

		internal int CheckBoxWidth
		{
			get
			{
				// The column is at least 15 pixels wide; a 16-wide image widens it to 20.
				return Math.Max( 15, this.ImageSize.Width + 4 );
			}
		}

		protected override void PaintForeground( SmartItemPaintEventArgs e )
		{
			// The node content is drawn after the button column, and CalculateSize adds the same
			// width, so measured and painted widths match.
			this.PaintNode( e.SmartPaint, new Rectangle( this.CheckBoxWidth, 0, e.Bounds.Width - this.CheckBoxWidth, e.Bounds.Height ) );
		}
		#endregion Paint Methods

		#region Size Methods

		protected override Size CalculateSize( Graphics graphics, Font font, StringFormat format )
		{
			Size result = base.CalculateSize( graphics, font, format );
			result.Width += this.CheckBoxWidth;

			return result;
		}
		#endregion Size Methods
	}// ButtonBaseNode
}
