/*
 * A panel that fills its whole client area with its BackColor in a single paint pass and keeps 8
 * pixels of bottom padding, so docked children stop short of its lower edge. BackColor and
 * DockPadding are re-declared only to hide them from the designer and from serialization.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Xceed.Editors;

namespace Xceed.Grid.Samples
{
	/// <summary>
	/// Provides a container that can display options, using the background color average.
	/// </summary>
	public class XceedOptionsContainer : WinPanel
	{
		public XceedOptionsContainer()
		{
			// With Opaque and AllPaintingInWmPaint set, no separate background erase happens, so
			// OnPaint has to fill the background itself.
			this.SetStyle( ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true );
			this.DockPadding.Bottom = 8;
		} // XceedOptionsContainer()

		#region Public Properties

		[ DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
		  Browsable( false ) ]
		public override Color BackColor
		{
			get
			{
				return base.BackColor;
			}
			set
			{
				base.BackColor = value;
			}
		} // BackColor { get; set; }

		[ DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
		  Browsable( false ) ]
		public new ScrollableControl.DockPaddingEdges DockPadding
		{
			get
			{
				return base.DockPadding;
			}
		} // DockPadding

		#endregion Public Properties

		#region Protected Methods

		/// <summary>
		/// The fill covers the whole ClientRectangle before base.OnPaint runs, so any Paint
		/// handlers draw on top of it.
		/// </summary>
		protected override void OnPaint( PaintEventArgs e )
		{
			Rectangle rect = this.ClientRectangle;

			using( SolidBrush brush = new SolidBrush( this.BackColor ) )
			{
				e.Graphics.FillRectangle( brush, rect );
			}

			base.OnPaint( e );
		} // OnPaint()

		#endregion Protected Methods
	}
} // namespace Xceed.Grid.Samples
