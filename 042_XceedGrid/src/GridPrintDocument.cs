using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;
using System.ComponentModel;

namespace Xceed.Grid
{
	[ToolboxItem( false )]
	public class GridPrintDocument : PrintDocument
	{
		private GridControl m_gridControl;
		private int m_currentPageNumber;
		// Keep track of the current Top row to resume printing when starting the next page
		private Row m_currentPrintingRow;
		// Keep track of the first scrolling column painted for each grid on the current page
		private Hashtable m_currentPrintingFirstColumnPaintIndex = new Hashtable();

		public GridPrintDocument( GridControl grid )
		{
			if( grid == null )
				throw new ArgumentNullException( "grid" );

			this.m_gridControl = grid;
		}

		public GridControl Grid
		{
			get
			{
				return this.m_gridControl;
			}
		}

		public int CurrentPageNumber
		{
			get
			{
				return m_currentPageNumber;
			}
		}

		public event QueryPrintPageEventHandler QueryPrintPage;
		protected virtual void OnQueryPrintPage( QueryPrintPageEventArgs e )
		{
			if( QueryPrintPage != null )
			{
				QueryPrintPage( this, e );
			}
		}

		protected override void OnPrintPage( System.Drawing.Printing.PrintPageEventArgs e )
		{
			// This starts true so the loop runs at least once; afterwards it only ever becomes
			// false.
			e.HasMorePages = true;

			PrintManager printManager = this.m_gridControl.PrintManager;

			// Rectangle that represents the bounds of the page
			Rectangle pageRectangle = e.MarginBounds;

			// Preserve the Graphics object's initial state
			GraphicsContainer containerState = e.Graphics.BeginContainer();
			try
			{
				// The printer's hundredths of an inch given as 0.72 point: the same page, on which Mono's
				// print surface (libgdiplus) draws text where and as large as it measures it.
				if( ( e.Graphics.PageUnit == GraphicsUnit.Display ) && ( this.PrintController != null ) && !this.PrintController.IsPreview )
				{
					e.Graphics.PageUnit = GraphicsUnit.Point;
					e.Graphics.ScaleTransform( 0.72f, 0.72f );
				}

				// Clip to the page 
				e.Graphics.SetClip( pageRectangle, CombineMode.Intersect );

				bool isCurrentPageSelected = false;      

				// Rectangle that represents the area of the grid's body which can fit in a page 
				Rectangle firstPageRectangle = Rectangle.Empty;

				// Keep track of the first printing Row in order to resume 
				// the printing of the next page at that row
				Row firstPrintingRow = null;

				// Advance through the pages until one is selected for printing
				while( !isCurrentPageSelected &&
							 e.Cancel == false &&
							 e.HasMorePages &&
							 ( ( this.PrinterSettings.PrintRange == PrintRange.SomePages &&
										m_currentPageNumber < this.PrinterSettings.ToPage ) ||
									( this.PrinterSettings.PrintRange == PrintRange.AllPages ||
										this.PrinterSettings.PrintRange == PrintRange.Selection ) ) )
				{
					// Page numbers are 1-based: OnBeginPrint resets the counter to 0 and it is
					// incremented before any layout, so the first page is number 1.
					m_currentPageNumber++;
					// Keep track of the first printing Row in order to resume 
					// the printing of the next page at that row
					firstPrintingRow = m_currentPrintingRow;

					Hashtable lastColumnPaintIndex;
					printManager.CalculateRectangleForOnePage( e.Graphics,
																										 pageRectangle,
																										 m_currentPrintingFirstColumnPaintIndex,
																										 ref m_currentPrintingRow,
																										 out lastColumnPaintIndex,
																										 out firstPageRectangle );

					// Whether to render is decided only after the layout for this page is
					// computed, so pages outside FromPage..ToPage still advance the row and column
					// position. Skipped pages are therefore laid out but never drawn.
					isCurrentPageSelected =
						( this.PrinterSettings.PrintRange == PrintRange.AllPages ||
							this.PrinterSettings.PrintRange == PrintRange.Selection ||
						( this.PrinterSettings.PrintRange == PrintRange.SomePages &&
							m_currentPageNumber >= this.PrinterSettings.FromPage &&
							m_currentPageNumber <= this.PrinterSettings.ToPage ) );

					QueryPrintPageEventArgs ee =
						new QueryPrintPageEventArgs( e, m_currentPageNumber, isCurrentPageSelected );

					// Listeners may override the range decision either way; a page they deselect
					// is consumed and the loop moves on to the next one.
					this.OnQueryPrintPage( ee );
					isCurrentPageSelected = ee.IsPageSelected;

					// This must run after the layout call, because it may rewind
					// m_currentPrintingRow to firstPrintingRow so the same rows print again with
					// the next set of scrolling columns.
					this.MoveToNextPage( lastColumnPaintIndex,
															 firstPrintingRow );

					// Printing stops once the layout has no row left to resume from, or once a
					// SomePages range is passed.
					e.HasMorePages = e.HasMorePages &&
													 m_currentPrintingRow != null &&
													 ( this.PrinterSettings.PrintRange == PrintRange.AllPages ||
														 this.PrinterSettings.PrintRange == PrintRange.Selection ||
													 ( this.PrinterSettings.PrintRange == PrintRange.SomePages &&
														 m_currentPageNumber <= this.PrinterSettings.ToPage ) );
				}

				// m_currentPageNumber is incremented before this test.
				if( this.PrinterSettings.PrintRange == PrintRange.SomePages &&
					this.m_currentPageNumber == this.PrinterSettings.ToPage )
				{
					e.HasMorePages = false;
				}

				// Print the current page rectangle
				if( isCurrentPageSelected && e.Cancel == false )
				{
					this.PrintPageRectangle( e.Graphics,
																	 pageRectangle,
																	 firstPageRectangle,
																	 firstPrintingRow );
				}
			}
			finally
			{
				// Restore the Graphics object's initial state
				e.Graphics.EndContainer( containerState );
			}

			base.OnPrintPage( e );
		}

		protected override void OnBeginPrint( PrintEventArgs e )
		{
			// Clearing state here lets the same document be printed or previewed more than once
			// from the first paintable row.
			this.m_currentPrintingFirstColumnPaintIndex.Clear();
			this.m_currentPageNumber = 0;

			int levelFromTop = 0;
			this.m_currentPrintingRow = this.m_gridControl.RootGrid.GetFirstRow( RowState.Paintable,
																																					 ref levelFromTop );

			base.OnBeginPrint( e );
		}

		// Move the printing position of all grids which are currently 
		// printing to their next page
		private void MoveToNextPage( Hashtable lastColumnPaintIndex,
																Row oldFirstPrintingRow )
		{
			bool printNextPage = false;

			Hashtable newColumnIndexes = new Hashtable();

			foreach( DictionaryEntry item in lastColumnPaintIndex )
			{
				int lastPaintIndex = ( int )item.Value;
				DetailGrid grid = ( DetailGrid )item.Key;

				// Check if there are some non printed visible children columns for this Grid
				if( lastPaintIndex < grid.Columns.PaintableScrollingColumnCount )
				{
					lastPaintIndex++;

					// For example, with 10 paintable scrolling columns and a page that ended at
					// index 6, the next page starts at 7 and another pass over the same rows is
					// needed. A page that ended at index 9 moves to 10, which is past the last
					// column, so no further pass is needed for that grid.
					if( lastPaintIndex < grid.Columns.PaintableScrollingColumnCount )
					{
						printNextPage = true;
					}
				}

				newColumnIndexes.Add( grid, lastPaintIndex );
			}

			if( printNextPage )
			{
				// Any grid with columns left forces every grid to reuse its advanced starting
				// index on the next page.
				this.m_currentPrintingFirstColumnPaintIndex = newColumnIndexes;
				this.m_currentPrintingRow = oldFirstPrintingRow;
			}
			else
			{
				// No more need to use the print columns paint index cache, because
				// this was at the end of the printed page.
				this.m_currentPrintingFirstColumnPaintIndex.Clear();
			}
		}

		private void PrintPageRectangle( Graphics graphics,
																		 Rectangle pageRectangle,
																		 Rectangle bodyRectangle,
																		 Row firstPrintingRow )
		{
			PrintManager printManager = this.m_gridControl.PrintManager;

			// Paint the background
			printManager.PrintGridBackground( graphics, pageRectangle );

			printManager.PrintRowSelectorPane( graphics );

			printManager.PrintGroupMargins( graphics );

			// Paint the visible fixed children columns headers rows
			printManager.PrintVisibleFixedHeadersRows( graphics );

			// Paint the visible non-fixed children columns cell rows
			printManager.PrintVisibleBodyRows( graphics );

			// Paint the visible fixed children columns footers rows
			printManager.PrintVisibleFixedFootersRows( graphics );

			// Paint the fixed columns splitters
			printManager.PrintFixedColumnSplitters( graphics );

			// Paint the tree lines
			printManager.PrintDetailGridTreeLines( graphics, bodyRectangle, firstPrintingRow );
		}
	}
}
