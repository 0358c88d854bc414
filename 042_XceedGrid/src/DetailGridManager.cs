/*
 * Hosts the expand/collapse glyph of one data row. It draws a 9×9 tree glyph centred in its
 * display area and, on a click inside that glyph, collapses or expands every detail grid of the
 * row together. It paints no background or borders, has no ambient parent, and does nothing when
 * asked to bring itself into view.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Xceed.Grid.Collections;
using Xceed.UI;
using System.Windows.Forms;

namespace Xceed.Grid
{
	internal class DetailGridManager : VisualGridElement
	{
		/// <summary>
		/// The row is fixed for the element's lifetime: it has no setter, and a null row throws.
		/// </summary>
		public DetailGridManager( DataRow parentRow )
		{
			if( parentRow == null )
				throw new ArgumentNullException( "parentRow" );

			m_dataRow = parentRow;
		}

		[Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public DataRow DataRow
		{
			get
			{
				return m_dataRow;
			}
		}

		[Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public Rectangle GetButtonRectangle( Rectangle bounds )
		{
			// Centres the fixed button size in the bounds using integer division, then shifts it
			// one pixel left. For bounds (0, 0, 20, 15): X = 0 + (20 − 9) / 2 − 1 = 4 and Y = 0 +
			// (15 − 9) / 2 = 3, giving (4, 3, 9, 9).
			return new Rectangle(

				// X
				bounds.X
					+ ( ( bounds.Width - _buttonSize.Width ) / 2 )
					- 1,

				// Y
				bounds.Y
					+ ( ( bounds.Height - _buttonSize.Height ) / 2 ),

				// Width
				_buttonSize.Width,

				// Height
				_buttonSize.Height );
		}

		public sealed override void BringIntoView()
		{
		}

		public override Borders Borders
		{
			get
			{
				return Borders.Empty;
			}
		}

		public override GridElement AmbientParent
		{
			get
			{
				return null;
			}
		}

		public sealed override DetailGrid ParentGrid
		{
			get
			{
				return m_dataRow.ParentGrid;
			}
		}

		protected internal override void OnClick( EventArgs e )
		{
			GridControl gridControl = this.GridControl;

			// The base click is raised in the finally block, so it still runs on every early
			// return below.
			try
			{
				if( gridControl == null )
					return;

				MouseEventArgs mouseEventArgs = e as MouseEventArgs;
				if( mouseEventArgs == null )
					return;

				// Clicks outside the glyph rectangle fall through without toggling anything.
				if( !GetButtonRectangle( DisplayRectangle ).Contains( mouseEventArgs.X, mouseEventArgs.Y ) )
					return;

				ReadOnlyDetailGridList detailGrids = m_dataRow.GetDetailGridsCore();
				int count = ( detailGrids == null ) ? 0 : detailGrids.Count;

				if( count > 0 )
				{
					// The new state is the inverse of the row's current state, and every detail
					// grid receives that same value. Grids that were in mixed states therefore end
					// up aligned.
					bool collapsed = !m_dataRow.GetDetailGridsAreCollapsed();

					for( int i = 0; i < count; i++ )
					{
						detailGrids[ i ].Collapsed = collapsed;
					}

					// Repaints so that PaintForeground draws the glyph for the new state.
					this.Invalidate();
				}
			}
			finally
			{
				base.OnClick( e );
			}
		}

		protected internal override void PaintBorders( GridPaintEventArgs e )
		{
		}

		protected internal override void PaintBackground( GridPaintEventArgs e )
		{
		}

		protected internal override void PaintForeground( GridPaintEventArgs e )
		{
			// The glyph is drawn from the same GetButtonRectangle helper that OnClick hit-tests
			// against.
			var state = m_dataRow.GetDetailGridsAreCollapsed() ? new TreeUIState( 0 ) : new TreeUIState( TreeUIState.Expanded );

			Theme.PaintTree( e.Graphics, this.GetButtonRectangle( e.DisplayRectangle ), state, 1.0 );
		}

		private static readonly Size _buttonSize = new Size( 9, 9 );
		private DataRow m_dataRow;
	}
}
