/*
 * Builds one shared grid style sheet in the static constructor and offers helpers that apply it to
 * a GridControl, a DetailGrid, or the dropdown grid of a WinComboBox. As a panel, it paints its
 * own background and an anti-aliased rounded border inside a 2-pixel padding, and it clips a
 * fill-docked GridControl child to a region with its corner pixels removed so that the border
 * shows through. That region is set when the grid is added and rebuilt on every resize, after a
 * layout pass, so it matches the grid's new size.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Xceed.Editors;

namespace Xceed.Grid.Samples
{
	/// <summary>
	/// Provides a container that draws rounded borders for the contained GridControl.
	/// </summary>
	public class XceedGridContainer : WinPanel
	{
		/// <summary>
		/// The style sheet is built once per process. Several elements copy values from others: the
		/// fixed header matches the fixed footer, the group-by cells match the column manager row,
		/// and the group manager row matches the group margin.
		/// </summary>
		static XceedGridContainer()
		{
			StyleSheet styleSheet = new StyleSheet();

			styleSheet.Grid.BorderStyle = System.Windows.Forms.BorderStyle.None;

			styleSheet.Grid.BackColor = Color.White;
			styleSheet.Grid.ForeColor = Color.Black;
			styleSheet.Grid.Font = new Font( "Verdana", 8.25F );

			styleSheet.Grid.SelectionBackColor = Color.FromArgb( 87, 104, 169 );
			styleSheet.Grid.SelectionForeColor = Color.White;
			styleSheet.Grid.InactiveSelectionBackColor = Color.FromArgb( 176, 183, 214 );
			styleSheet.Grid.InactiveSelectionForeColor = Color.Black;
			styleSheet.Grid.GridLineColor = Color.LightGray;

			styleSheet.FixedFooter.ForeColor = Color.FromArgb( 23, 40, 111 );
			styleSheet.FixedFooter.BackColor = Color.FromArgb( 246, 246, 251 );
			// new Font(existing, style) creates a bold variant of the 8.25-point Verdana grid
			// font.
			styleSheet.FixedFooter.Font = new Font( styleSheet.Grid.Font, FontStyle.Bold );

			styleSheet.FixedHeader.ForeColor = styleSheet.FixedFooter.ForeColor;
			styleSheet.FixedHeader.BackColor = styleSheet.FixedFooter.BackColor;
			styleSheet.FixedHeader.Font = styleSheet.FixedFooter.Font;

			styleSheet.GridFooter.BackColor = Color.FromArgb( 246, 246, 251 );

			styleSheet.GridHeader.BackColor = styleSheet.GridFooter.BackColor;

			styleSheet.ColumnManagerRow.BackColor = Color.FromArgb( 232, 233, 239 );
			styleSheet.ColumnManagerRow.ForeColor = Color.FromArgb( 136, 53, 1 );
			styleSheet.ColumnManagerRow.Font = new Font( styleSheet.Grid.Font, FontStyle.Bold );

			styleSheet.RowSelectorPane.BackColor = styleSheet.ColumnManagerRow.BackColor;

			styleSheet.GroupByRow.BackColor = Color.FromArgb( 197, 197, 201 );
			styleSheet.GroupByRow.CellBackColor = styleSheet.ColumnManagerRow.BackColor; 
			styleSheet.GroupByRow.CellForeColor = styleSheet.ColumnManagerRow.ForeColor; 
			styleSheet.GroupByRow.CellFont = styleSheet.ColumnManagerRow.Font; 

			styleSheet.GroupMargin.BackColor = Color.FromArgb( 236, 236, 241 );

			styleSheet.GroupManagerRow.BackColor = styleSheet.GroupMargin.BackColor; 

			// Each style is added before it is indexed, so DataRows[0] and DataRows[1] exist; the
			// second style sets only its ForeColor.
			styleSheet.DataRows.Add( new VisualGridElementStyle() );
			styleSheet.DataRows[ 0 ].ForeColor = Color.FromArgb( 23, 40, 111 );
			styleSheet.DataRows[ 0 ].BackColor = Color.FromArgb( 254, 235, 200 );

			styleSheet.DataRows.Add( new VisualGridElementStyle() );
			styleSheet.DataRows[ 1 ].ForeColor = Color.FromArgb( 29, 50, 139 );

			GridStyleSheet = styleSheet;
		} // static XceedGridContainer()

		#region Public Static Methods

		/// <summary>
		/// A null argument throws ArgumentNullException; otherwise the shared GridStyleSheet is
		/// applied.
		/// </summary>
		public static void SetGridStyle( GridControl gridControl )
		{
			if( gridControl == null )
				throw new ArgumentNullException( "gridControl" );

			gridControl.ApplyStyleSheet( GridStyleSheet );
		} // SetGridStyle()
		public static void SetGridStyle( DetailGrid detailGrid )
		{
			if( detailGrid == null )
				throw new ArgumentNullException( "detailGrid" );

			detailGrid.ApplyStyleSheet( GridStyleSheet );
		} // SetGridStyle()

		/// <summary>
		/// The dropdown grid's BorderStyle is saved before styling and restored afterwards, because
		/// the style sheet sets BorderStyle to None.
		/// </summary>
		public static void SetWinComboBoxStyle( WinComboBox winComboBox )
		{
			if( winComboBox == null )
				throw new ArgumentNullException( "winComboBox" );

			GridControl gridControl = winComboBox.DropDownControl;
			BorderStyle borderStyle = gridControl.BorderStyle;

			SetGridStyle( gridControl );
			// Copying the active selection colors into the inactive ones makes the selection look
			// the same when the dropdown grid has no focus.
			gridControl.InactiveSelectionBackColor = gridControl.SelectionBackColor;
			gridControl.InactiveSelectionForeColor = gridControl.SelectionForeColor;
			gridControl.BorderStyle = borderStyle;
		} // SetWinComboBoxStyle()

		#endregion Public Static Methods

		#region Constructors

		public XceedGridContainer()
		{
			// With these styles the control does all of its painting in OnPaint, double-buffered,
			// without a separate background erase; the 2-pixel padding keeps docked children off
			// the border.
			this.SetStyle( ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true );
			this.DockPadding.All = 2;
		} // XceedGridContainer()

		#endregion Constructors

		#region Public Properties

		/// <summary>
		/// This override only hides BackColor from the designer and from serialization; getting and
		/// setting behave as in the base class.
		/// </summary>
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

		/// <summary>
		/// This re-declaration hides DockPadding from the designer and from serialization, and its
		/// getter returns the base value unchanged.
		/// </summary>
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

		#region Members

		public static readonly StyleSheet GridStyleSheet;

		#endregion Members

		#region Protected Methods

		/// <summary>
		/// A GridControl gets its clipped region as soon as it is added, before the base class
		/// raises ControlAdded.
		/// </summary>
		protected override void OnControlAdded( ControlEventArgs e )
		{
			GridControl gridControl = e.Control as GridControl;

			if( gridControl != null )
				this.SetGridRegion( gridControl );

			base.OnControlAdded( e );
		} // OnControlAdded()
		protected override void OnPaint( PaintEventArgs e )
		{
			Rectangle rect = this.ClientRectangle;

			// Let the not-rounded underlying area be painted by its GridControl, if any.
			if( this.BackColor != Color.Transparent )
			{
				using( SolidBrush brush = new SolidBrush( this.BackColor ) )
				{
					e.Graphics.FillRectangle( brush, rect );
				}
			}

			// Draw an outside rounded border.
			Size borderRadius = new Size( 9, 9 );
			// Shrinking the rectangle by one pixel keeps the right and bottom arcs inside the
			// client area. For example, a width of 744 puts the right edge of the path at 743.
			rect.Width--;
			rect.Height--;

			GraphicsPath path = new GraphicsPath();
			// The four 9x9 arcs start at 180, 270, 0 and 90 degrees and each sweeps 90 degrees,
			// tracing the top-left, top-right, bottom-right and bottom-left corners in turn.
			path.AddArc( rect.X, rect.Y, borderRadius.Width, borderRadius.Height, 180, 90 );
			path.AddArc( rect.Right - borderRadius.Width, rect.Y, borderRadius.Width, borderRadius.Height, 270, 90 );
			path.AddArc( rect.Right - borderRadius.Width, rect.Bottom - borderRadius.Height, borderRadius.Width, borderRadius.Height, 0, 90 );
			path.AddArc( rect.X, rect.Bottom - borderRadius.Height, borderRadius.Width, borderRadius.Height, 90, 90 );
			path.CloseFigure();

			rect.Width++;
			rect.Height++;

			using( Pen pen = new Pen( Color.FromArgb( 188, 188, 198 ) ) )
			{
				// Get the SmoothingMode.
				SmoothingMode oldSmoothingMode = e.Graphics.SmoothingMode;

				// The finally block restores the caller's SmoothingMode even if DrawPath throws.
				try
				{
					// Set SmoothingMode to AntiAlias.
					e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
					e.Graphics.DrawPath( pen, path );

				}
				finally
				{
					// Restore the SmoothingMode.
					e.Graphics.SmoothingMode = oldSmoothingMode;
				}
			}

			base.OnPaint( e );
		} // OnPaint()
		/// <summary>
		/// PerformLayout runs first so the docked grid already has its new size when SetGridRegion
		/// reads its ClientRectangle.
		/// </summary>
		protected override void OnResize( EventArgs e )
		{
			base.PerformLayout();
			this.SetGridRegion( null );

			base.OnResize( e );
		} // OnResize()

		#region Private Methods

		/// <summary>
		/// When no grid is given, the first GridControl among the child controls is used. Only a
		/// grid docked with Fill gets a region; in every other case the method returns without
		/// changing anything.
		/// </summary>
		private void SetGridRegion( GridControl gridControl )
		{
			// If no GridControl is provided, get the one in this container's collection of controls.
			if( gridControl == null )
			{
				foreach( Control control in this.Controls )
				{
					gridControl = control as GridControl;

					if( gridControl != null )
						break;
				}
			}

			if( gridControl == null || gridControl.Dock != DockStyle.Fill )
				return;

			// Create a rounded border region for the GridControl.
			Rectangle rect = gridControl.ClientRectangle;
			Region oldRegion = gridControl.Region;
			Region newRegion = new Region( rect );

			// Three pixels are cut at each corner, for example (0,0), (1,0) and (0,1) at the top
			// left, so 12 pixels in total follow the rounded border.
			newRegion.Exclude( new Rectangle( rect.X, rect.Y, 2, 1 ) );
			newRegion.Exclude( new Rectangle( rect.X, rect.Y + 1, 1, 1 ) );
			newRegion.Exclude( new Rectangle( rect.X, rect.Bottom - 1, 2, 1 ) );
			newRegion.Exclude( new Rectangle( rect.X, rect.Bottom - 2, 1, 1 ) );
			newRegion.Exclude( new Rectangle( rect.Right - 2, rect.Y, 2, 1 ) );
			newRegion.Exclude( new Rectangle( rect.Right - 1, rect.Y + 1, 1, 1 ) );
			newRegion.Exclude( new Rectangle( rect.Right - 2, rect.Bottom - 1, 2, 1 ) );
			newRegion.Exclude( new Rectangle( rect.Right - 1, rect.Bottom - 2, 1, 1 ) );

			// The old region is disposed only after the new one has been assigned.
			gridControl.Region = newRegion;

			// Deallocate GDI+ resources.
			if( oldRegion != null )
				oldRegion.Dispose();
		} // SetGridRegion()

		#endregion Private Methods

		#endregion Protected Methods
	}
} // namespace Xceed.Grid.Samples
