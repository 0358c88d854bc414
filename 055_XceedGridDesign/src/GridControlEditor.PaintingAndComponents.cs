/*
 * Keeps a designer-side editor grid in step with the persisted grid whose elements are components
 * in the designer container. Editor elements are paired with persisted ones through
 * m_templateEditorDictionary and m_builtEditorDictionary, and those pairings drive the rest of the
 * code. A drag-and-drop row move updates both the editor row list and the persisted row list
 * inside designer transactions that notify the component change service. Painting reads the drop
 * state (m_dropRowForDropLine, m_dropBefore) and m_highlightedElement to overlay a drop marker,
 * hatched selection and translucent hover highlights. Column and cell synchronization registers
 * persisted elements in the container, with m_addingFromVerb raised around each add, and mirrors
 * each one with a fresh editor element.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Xceed.Editors;
using Xceed.Editors.Design;
using Xceed.Utils.Collections;
using Control = System.Windows.Forms.Control;

namespace Xceed.Grid.Design
{
	internal partial class GridControlEditor : Xceed.UI.ThemedControl
	{
		/// <summary>
		/// Attaches or detaches one fixed set of handlers on a row and on its row selector; a
		/// double-click on the selector goes to the same handler as the row. Both branches must
		/// list the same events so that detaching removes what attaching added. A null row throws
		/// ArgumentNullException.
		/// </summary>
		private void SubscribeToRowEvents( Row row, bool subscribe )
		{
			if( row == null )
				throw new ArgumentNullException( "row" );

		   if( subscribe )
		   {
			  row.HeightChanged += this.rowEditor_HeightChanged;
			  row.MouseDown += this.GridElement_MouseDown;
			  row.MouseUp += this.GridElement_MouseUp;
			  row.MouseMove += this.GridElement_MouseMove;
			  row.MouseEnter += this.GridElement_MouseEnter;
			  row.MouseLeave += this.GridElement_MouseLeave;
			  row.DoubleClick += this.GridElement_DoubleClick;
			  row.RowSelector.DoubleClick += this.GridElement_DoubleClick;
		   }
		   else
		   {
			  // Removing with a newly built delegate still matches the method-group delegate added
			  // above, because delegate equality compares target and method; removing a handler
			  // that was never added is a no-op.
			  row.HeightChanged -= new System.EventHandler( this.rowEditor_HeightChanged );
			  row.MouseDown -= new MouseEventHandler( this.GridElement_MouseDown );
			  row.MouseUp -= new MouseEventHandler( this.GridElement_MouseUp );
			  row.MouseMove -= new MouseEventHandler( this.GridElement_MouseMove );
			  row.MouseEnter -= new EventHandler( this.GridElement_MouseEnter );
			  row.MouseLeave -= new EventHandler( this.GridElement_MouseLeave );
			  row.DoubleClick -= new EventHandler( this.GridElement_DoubleClick );
			  row.RowSelector.DoubleClick -= new EventHandler( this.GridElement_DoubleClick );
		   }
		}

		/// <summary>
		/// Moves the dragged row next to m_dropRowForDropLine within m_dropRowList, changing both
		/// the editor row and its persisted counterpart. It runs in two designer transactions,
		/// first removing the row from its source lists and then inserting it into the destination
		/// lists. The drop state and the change service must be set, or it throws.
		/// </summary>
		private void MoveRow()
		{
			if( m_dropRowForDropLine == null )
				throw new Exception( "Internal error in the grid designer. (47)" );

			if( m_dropRowList == null )
				throw new Exception( "Internal error in the grid designer. (48)" );

			if( this.ComponentChangeService == null )
				throw new Exception( "Internal error in the grid designer. (49)" );

		   // The selection is cleared before anything is checked, so a cancelled move still leaves
		   // nothing selected; a completed move selects the moved row inside the insert
		   // transaction.
		   this.UnSelectAllComponents();

		   // The drop source is looked up in m_builtEditorDictionary to get the editor row being
		   // moved; a missing entry or a non-row value throws.
		   Row sourceRowEditor = m_builtEditorDictionary[ this.CurrentDropSource ] as Row;
		   if( sourceRowEditor == null )
			  throw new Exception( "Internal error in the grid designer. (50)" );

			ArrayList toRemove = new ArrayList();

			// make sure the destination contains all the columns used by the source row's cells
			// if not, ask the user if he wishes to remove the orphan cells or cancel
			if( sourceRowEditor is CellRow )
			{
				Xceed.Grid.Collections.ColumnList destinationColumns = m_dropRowForDropLine.ParentGrid.Columns;

				foreach( Cell cell in ( sourceRowEditor as CellRow ).Cells )
				{
					// Collects cells whose FieldName has no column in the destination grid, but
					// only those registered as components. Example: source cells A, B, C and
					// destination columns A, C give toRemove = [B] if B is a component.
					if( destinationColumns.IndexOf( cell.FieldName ) < 0 )
					{
						if( GridElementComponentExist( cell ) )
							toRemove.Add( cell );
					}
				}

				// Builds the text for the prompt: cells "Name" and "Age" give "Name, Age.". With
				// nothing to remove the string stays empty and no prompt is shown.
				string missingFieldsList = string.Empty;
				for( int i = 0; i < toRemove.Count; i++ )
				{
					missingFieldsList += ( ( Cell ) toRemove[ i ] ).FieldName;
					if( i != toRemove.Count - 1 )
						missingFieldsList += ", ";
					else
						missingFieldsList += ".";
				}

				// The question is asked only when at least one orphan cell exists. Answering No
				// returns before any cell is destroyed or any list is changed.
				if( ( toRemove.Count > 0 )
					&& ( UIService.ShowMessage(
						"The source row contains cells that will be removed since the target grid does not contain the following columns:"
						 + Environment.NewLine
						 + missingFieldsList
						 + Environment.NewLine
						 + "Do you still wish to move it?",
						 "Question", MessageBoxButtons.YesNo ) == DialogResult.No ) )
				{
					return;
				}

				// perform the removal of all the cells that has to be removed
				foreach( Cell cellToRemove in toRemove )
				{
					// note that the Cells list does not exist on the SummaryRows
					// but the code bellow will not be called in such case.
					this.DestroyComponent( cellToRemove );
				}
			}

		   // Both descriptors are filled through ref arguments by the lookups below and name the
		   // collection property reported to the change service; the move only proceeds when both
		   // are non-null.
		   PropertyDescriptor sourceParentPropDesc = null;

		   PropertyDescriptor destinationParentPropDesc = null;

		   Row persistedDestinationRow = this.CurrentDropSource as Row;
		   // The persisted source row is the template counterpart of the editor row, while the
		   // persisted destination row is the drop source itself.
		   Row persistedSourceRow = GetTemplateEditorOf( sourceRowEditor ) as Row;

		   Xceed.Grid.Collections.RowList persistedSourceRowList = this.GetParentRowList( persistedSourceRow );
		   Xceed.Grid.Collections.RowList builtSourceRowList = this.GetParentRowList( sourceRowEditor, ref sourceParentPropDesc );

		   object destinationComponent = null;

		   // The drop row list is mapped to its editor list. GetDesignedRowList then maps that
		   // list to the persisted list and returns the component and descriptor that the insert
		   // transaction reports as changed.
		   Xceed.Grid.Collections.RowList builtDestinationRowList = this.GetEditorRowList( m_dropRowList );
		   Xceed.Grid.Collections.RowList persistedDestinationRowList = GetDesignedRowList(
			  builtDestinationRowList,
													 ref destinationParentPropDesc,
													 ref destinationComponent );

		   // The component reported as changing on the source side is the editor row's parent
		   // group, unless there is none or the persisted row's parent group is the master grid;
		   // in that case the grid control is reported.
		   object sourceComponent = ( ( sourceRowEditor.ParentGroup != null ) && ( !IsMasterGrid( persistedSourceRow.ParentGroup ) ) ) ?
		   ( object )sourceRowEditor.ParentGroup :
		   ( object )sourceRowEditor.GridControl;

		   // If any lookup failed, no row is moved. Orphan cells destroyed above are not restored.
		   if( ( persistedSourceRow != null )
			&& ( persistedSourceRowList != null )
			&& ( persistedDestinationRowList != null )
			&& ( builtDestinationRowList != null )
			&& ( persistedDestinationRow != null )
			&& ( builtSourceRowList != null )
			&& ( destinationParentPropDesc != null )
			&& ( sourceParentPropDesc != null ) )
		   {
			  // REMOVING THE SOURCE ROW
			  using( DesignerTransaction transaction =
				 this.DesignerHost.CreateTransaction( "Remove " + sourceRowEditor.Site.Name ) )
			  {
				 // OnComponentChanging before and OnComponentChanged after the list edits let the
				 // designer record the change for undo and serialization. On any exception the
				 // transaction is cancelled and the exception rethrown.
				 try
				 {
					this.ComponentChangeService.OnComponentChanging(
					   sourceComponent, sourceParentPropDesc );

				   // remember if we are about to remove a column
				   // since moving a row from one grid to another
				   // will result in the need to remove all the
				   // cells of the source row.
				   bool removingColumn = ( sourceRowEditor.ParentGrid.Columns.Count == 0 );

					// The editor list and the persisted list are edited together so that the two
					// lists keep the same order; the insert below relies on this.
					builtSourceRowList.Remove( sourceRowEditor );
					persistedSourceRowList.Remove( persistedSourceRow );

				   // When the source grid has no columns, every cell of both rows is cleared.
				   // EndInit is called in finally, in reverse order of BeginInit, so neither row
				   // is left in initialization mode if Clear throws.
				   if( ( removingColumn )
					  && ( sourceRowEditor is CellRow )
					  && ( persistedSourceRow is CellRow ) )
				   {
						( ( ISupportInitialize )sourceRowEditor ).BeginInit();
						( ( ISupportInitialize )persistedSourceRow ).BeginInit();

						try
						{
							// remove the cells to have the grid working properly
							// the uncoupling is done below
							( ( CellRow )sourceRowEditor ).Cells.Clear();
							( ( CellRow )persistedSourceRow ).Cells.Clear();
						}
						finally
						{
							( ( ISupportInitialize )persistedSourceRow ).EndInit();
							( ( ISupportInitialize )sourceRowEditor ).EndInit();
						}
				   }

					this.ComponentChangeService.OnComponentChanged(
					   sourceComponent, sourceParentPropDesc, null, null );

					transaction.Commit();
				 }
				 catch( Exception )
				 {
					transaction.Cancel();
					throw;
				 }
			  }

			  // INSERT THE SOURCE ROW
			  using( DesignerTransaction transaction =
					   DesignerHost.CreateTransaction( "Insert " + sourceRowEditor.Site.Name ) )
			  {
				 try
				 {
					// The persisted destination row (the drop source) is detached from its current
					// grid first, if it still has one.
					if( persistedDestinationRow.ParentGrid != null )
						persistedDestinationRow.Remove();

					// The index comes from the drop list and is then adjusted. A spacer row in the
					// footer gives the last slot of the persisted list, so a count of 5 gives 4
					// and a count of 0 gives 0; a spacer row elsewhere gives 0. A drop after a
					// non-empty-section row at 3 gives 4, and a drop before it stays 3. A DataRow
					// not caught by the earlier branches gives 0.
					int index = m_dropRowList.IndexOf( m_dropRowForDropLine );

					if( m_dropRowForDropLine is SpacerRow )
					{
					   if( m_dropRowForDropLine.Location == RowLocation.Footer )
						  index = Math.Max( 0, persistedDestinationRowList.Count - 1 );
						else
							index = 0;
					}
				   else if( ( m_dropBefore == false )
					   && ( ( m_dropRowForDropLine is EmptySectionRow ) == false ) )
				   {
					   index++;
				   }
				   else if( m_dropRowForDropLine is DataRow )
				   {
					   index = 0;
				   }

					this.ComponentChangeService.OnComponentChanging(
					   destinationComponent, destinationParentPropDesc );

					// do the actual data switching
					persistedDestinationRowList.Insert( index, persistedSourceRow );
					// The same index is used for the persisted list and the editor list, which is
					// correct only while both lists have the same order.
					builtDestinationRowList.Insert( index, sourceRowEditor );

					this.ComponentChangeService.OnComponentChanged(
					   destinationComponent, destinationParentPropDesc, null, null );

					// execute the changes
					SelectComponent( sourceRowEditor, true );
					// The moved row is selected before the commit, so the selection change belongs
					// to the same transaction.
					transaction.Commit();
				 }
				 catch( Exception )
				 {
					transaction.Cancel();
					throw;
				 }
			  }
		   }
		}

		/// <summary>
		/// Draws the insertion marker for the current drag, and draws nothing without a drag source
		/// or a target row. The marker's y is the target's top edge when dropping before it and its
		/// bottom edge otherwise. The marker starts m_decreasedIndent pixels left of the row and
		/// has a small triangle at each end.
		/// </summary>
		private void PaintDropLine( Graphics graphics )
		{
			if( m_dragSource == null )
				return;

			if( m_dropRowForDropLine == null )
				return;

			int dropLineYPosition = 0;

			if( m_dropBefore == true )
				dropLineYPosition = m_dropRowForDropLine.Bounds.Top;
			else
				dropLineYPosition = m_dropRowForDropLine.Bounds.Bottom;

			// Right - 1 keeps the marker on the row's last pixel column. Example: Right 300 gives
			// 299, but a display rectangle ending at 250 clips it to 250.
			int right = m_dropRowForDropLine.Bounds.Right - 1;

			if( right > this.IDEGridControl.DisplayRectangle.Right )
			{
				right = this.IDEGridControl.DisplayRectangle.Right;
			}

			// An empty section row gets a translucent fill and the marker moves to its vertical
			// center. Example: Y = 100 and Height = 20 give y = 110. The horizontal line is drawn
			// only for other rows.
			if( m_dropRowForDropLine is EmptySectionRow )
			{
				using( Brush hilightBrush =
					new SolidBrush( Color.FromArgb( HighlightedAlphaFactor, SystemColors.HotTrack ) ) )
				{
					graphics.FillRectangle( hilightBrush, m_dropRowForDropLine.Bounds );
				}

				dropLineYPosition = m_dropRowForDropLine.Bounds.Y + ( m_dropRowForDropLine.Height / 2 );
			}
			else
			{
				using( Pen pen = new Pen( this.DropLineColor, 2 ) )
				{
					graphics.DrawLine( pen, m_dropRowForDropLine.Bounds.X - m_decreasedIndent, dropLineYPosition,
					   right, dropLineYPosition );
				}
			}

			// add little triangles in the corner
			using( Brush triangleBrush = new SolidBrush( this.DropLineColor ) )
			{
				// The points (x, y-4), (x, y+4) and (x+4, y) form an 8-pixel-tall arrowhead
				// pointing right at the left end; the second polygon mirrors it at the right end,
				// pointing left.
				graphics.FillPolygon( triangleBrush, new Point[]
				{
					new Point( m_dropRowForDropLine.Bounds.X - m_decreasedIndent, dropLineYPosition - 4 ),
					new Point( m_dropRowForDropLine.Bounds.X - m_decreasedIndent, dropLineYPosition + 4 ),
					new Point( m_dropRowForDropLine.Bounds.X - m_decreasedIndent + 4, dropLineYPosition )
				} );

				graphics.FillPolygon( triangleBrush,
					new Point[] { new Point( right, dropLineYPosition - 4 ),
							new Point( right, dropLineYPosition + 4),
							new Point( right - 4, dropLineYPosition )} );
			}
		}

		/// <summary>
		/// Paints a hatched selection overlay for every selected component, then a translucent
		/// hover highlight for m_highlightedElement unless that element is selected or no longer
		/// displayed. With no selection service it throws. Selected components are resolved to
		/// editors, first through the built dictionary and then through the template dictionary.
		/// </summary>
		private void PaintSelectedElements( Graphics graphics )
		{
			if( this.SelectionService == null )
				throw new Exception( "Internal error in the grid designer. (51)" );

			// This flag turns false when a selected editor is the highlighted element or a group
			// whose side margin is highlighted, so the highlight is not painted over the
			// selection.
			bool paintHighlightedElement = true;

			// go through the selected components and paint them in the same
			// way a highlighted control is painted.
			ICollection selectedComponents = this.SelectionService.GetSelectedComponents();
			foreach( IComponent selectedComponent in selectedComponents )
			{
				object editor = this.GetBuiltEditorOf( selectedComponent );
				if( editor == null )
					editor = this.GetTemplateEditorOf( selectedComponent );

				if( editor != null )
				{
					// make sure the selected element has a grid control
					GridElement gridElement = editor as GridElement;
					// An element with no GridControl is not displayed, so the highlight reference
					// is dropped; with m_highlightedElement null, the final block paints nothing.
					if( ( gridElement != null )
						&& ( gridElement.GridControl == null ) )
					{
						// the highlighted element is not displayed, remove the reference to it.
						m_highlightedElement = null;
					}
					else if( editor == m_highlightedElement )
					{
						// since it is selected, we don't want to paint
						// over it the highligh effect.
						m_highlightedElement = null;
						paintHighlightedElement = false;
					}
					else if( ( editor is Group )
							&& ( ( ( Group )editor ).SideMargin == m_highlightedElement ) )
					{
						m_highlightedElement = null;
						paintHighlightedElement = false;
					}

					// handle the special cases for some elements when data row template styles are used
					if( ( editor is DataCell ) && ( ( DataCell )editor ).ParentGrid.DataRowTemplateStyles.Count > 0 )
					{
						// When data row template styles exist, a selected data cell is marked on
						// the same-field cell of every data row of its parent grid, not only on
						// the template.
						foreach( CellRow row in ( ( DataCell )editor ).ParentGrid.DataRows )
						{
							this.PaintSelectedElement( graphics, row.Cells[ ( ( Cell )editor ).FieldName ] );
						}
					}
					else if( ( selectedComponent is DataRow )
						&& ( ( ( DataRow )selectedComponent ).ParentGrid.DataRowTemplateStyles.Count > 0 ) )
					{
						// A selected persisted DataRow with template styles marks every data row,
						// either of the master editor grid or of the built editor of its detail
						// grid.
						DetailGrid parentGrid = ( ( DataRow )selectedComponent ).ParentGrid;

						if( IsMasterGrid( parentGrid ) == true )
						{
							// only select other rows of the master grid
							foreach( Row row in this.IDEGridControl.DataRows )
							{
								this.PaintSelectedElement( graphics, row );
							}
						}
						else
						{
							foreach( Row row in ( GetBuiltEditorOf( parentGrid ) as DetailGrid ).DataRows )
							{
								this.PaintSelectedElement( graphics, row );
							}
						}
					}
					else if( editor is DesignGroupByRow )
					{
						GroupByRow groupByRow = ( DesignGroupByRow )editor;

						this.PaintSelectedElement( graphics, groupByRow );
					}
					else if( editor is VisualGridElement )
					{
						this.PaintSelectedElement( graphics, ( VisualGridElement )editor );
					}
					else if( editor is DetailGrid )
					{
						// A detail grid is marked in three parts: its top margin, its bottom
						// margin, and the band between them along the side margin.
						DetailGrid detailGrid = ( DetailGrid )editor;

						this.PaintSelectedElement( graphics, detailGrid.TopMargin );
						this.PaintSelectedElement( graphics, detailGrid.BottomMargin );

						Rectangle clientRectangle = this.CalculateDetailGridSelectionRectangle( detailGrid );
						this.PaintSelectedElementRectangle( graphics, detailGrid.SideMargin.BackColor,
							clientRectangle );
					}
					else if( editor is GroupEditor )
					{
						PaintSelectedElement( graphics, ( ( GroupEditor )editor ).SideMargin );
					}
					else if( selectedComponent is Column )
					{
						// A selected Column is a persisted component, so its built grid and built
						// column are looked up first; if either is missing, nothing is painted.
						// The last argument is false here and true for the hover case.
						Column col = selectedComponent as Column;
						Column ideColumn = null;
						DetailGrid ideGrid = null;

						this.GetBuiltElementsOfPersistedColumn( ref ideGrid, ref ideColumn, col );

						if( ( ideColumn != null ) && ( ideGrid != null ) )
							this.PaintSelectedColumn( graphics, ideGrid, ideColumn, false );
					}
				}
			}

			// finally, paint the hightlighed control if it is not selected
			if( ( paintHighlightedElement == true )
				&& ( m_highlightedElement != null ) )
			{
				// A highlighted column is an editor column. Its persisted owner is found by
				// FieldName in the master grid or in the detail template, then resolved back to a
				// built grid and column; the ref call overwrites ideColumn.
				if( m_highlightedElement is Column )
				{
					Column ideColumn = ( Column )( object )m_highlightedElement;
					Column ownerColumn = null;

					if( IsMasterGrid( ideColumn.ParentGrid ) )
					{
						ownerColumn = this.PersistedGridControl.Columns[ ideColumn.FieldName ];
					}
					else
					{
						ownerColumn = ( ideColumn.ParentGrid as DetailGridEditor ).PersistedDetailGridTemplate.Columns[ ideColumn.FieldName ];
					}

					DetailGrid persistedGridControl = null;
					this.GetBuiltElementsOfPersistedColumn( ref persistedGridControl, ref ideColumn, ownerColumn );

					this.PaintSelectedColumn( graphics, persistedGridControl, ideColumn, true );
				}
				else if( ( m_highlightedElement is DataCell )
					&& ( ( ( Cell )( object )m_highlightedElement ).ParentGrid.DataRowTemplateStyles.Count > 0 ) )
				{
					// Same fan-out as for selection: with template styles, the same-field cell in
					// every data row of the grid is highlighted.
					Cell cell = ( Cell )( object )m_highlightedElement;
					string fieldName = cell.FieldName;

					foreach( CellRow row in cell.ParentGrid.DataRows )
					{
						this.PaintHighlightedElement( graphics, row.Cells[ fieldName ] );
					}
				}
				else if( ( m_highlightedElement is DataRow )
					&& ( ( ( DataRow )( object )m_highlightedElement ).ParentGrid.DataRowTemplateStyles.Count > 0 ) )
				{
					foreach( Row row in ( ( DataRow )( object )m_highlightedElement ).ParentGrid.DataRows )
					{
						this.PaintHighlightedElement( graphics, row );
					}
				}
				else if( m_highlightedElement is DesignGroupByRow )
				{
					GroupByRow groupByRow = ( DesignGroupByRow )( object )m_highlightedElement;

					this.PaintHighlightedElement( graphics, groupByRow );
				}
				else if( m_highlightedElement is DataRow )
				{
					// A highlighted DataRow is painted only while the component paired with it in
					// m_builtEditorDictionary still exists in the container. Rows with template
					// styles were handled above.
					if( GridElementComponentExist( ( IComponent )m_builtEditorDictionary[ m_highlightedElement as DataRow ] ) )
					{
						this.PaintHighlightedElement( graphics, ( VisualGridElement )( object )m_highlightedElement );
					}
				}
				else if( m_highlightedElement is VisualGridElement )
				{
					this.PaintHighlightedElement( graphics, ( VisualGridElement )( object )m_highlightedElement );
				}
				else if( ( m_highlightedElement is DetailGrid )
					&& ( GridElementComponentExist( m_highlightedElement ) ) )
				{
					// A highlighted detail grid is painted through its built editor, and only if
					// that editor exists.
					DetailGrid detailGrid = ( DetailGrid )GetBuiltEditorOf( m_highlightedElement );

					if( detailGrid != null )
					{
						this.PaintHighlightedElement( graphics, detailGrid.TopMargin );
						this.PaintHighlightedElement( graphics, detailGrid.BottomMargin );

						Rectangle clientRectangle = this.CalculateDetailGridSelectionRectangle( detailGrid );
						this.PaintHighlightedElementRectangle( graphics, detailGrid.SideMargin.BackColor, clientRectangle );
					}
				}
			}
		}

		/// <summary>
		/// Takes the side margin's rectangle in grid coordinates and grows it by its borders. It
		/// then moves it down past the top margin and shortens it by both margins' heights and
		/// borders. Example: client y 50, height 200, all borders 1, top margin height 20, bottom
		/// margin height 10 give y = 50 - 1 + 20 + 1 + 1 = 71 and height = 200 + 2 - 30 - 4 = 168.
		/// </summary>
		private Rectangle CalculateDetailGridSelectionRectangle( DetailGrid element )
		{
			VisualGridElement sideMargin = element.SideMargin;
			VisualGridElement topMargin = element.TopMargin;
			VisualGridElement bottomMargin = element.BottomMargin;

			Rectangle rectangle = sideMargin.ClientRectangleToGrid( sideMargin.ClientRectangle );
			rectangle.Offset( -sideMargin.Borders.Left,
						  -sideMargin.Borders.Top + topMargin.ClientRectangle.Height +
							topMargin.Borders.Top + topMargin.Borders.Bottom );
			rectangle.Width += ( sideMargin.Borders.Left + sideMargin.Borders.Right );
			rectangle.Height += ( sideMargin.Borders.Bottom + sideMargin.Borders.Top -
								topMargin.ClientRectangle.Height - bottomMargin.ClientRectangle.Height -
								topMargin.Borders.Top - topMargin.Borders.Bottom -
								bottomMargin.Borders.Top - bottomMargin.Borders.Bottom );

			return rectangle;
		}

		private void PaintSelectedElementRectangle( Graphics graphics, Color elementBackColor, Rectangle rectangle )
		{
			// The hatch uses SelectedAlphaFactor for the foreground and a fixed alpha of 50 for
			// the background. Both take their color from GetHighlightColor of the element's back
			// color.
			Color hilightColor = this.GetHighlightColor( elementBackColor );

			using( Brush selectedBrush =
					   new HatchBrush( HatchStyle.LightDownwardDiagonal,
									   System.Drawing.Color.FromArgb( Xceed.Grid.Design.GridControlEditor.SelectedAlphaFactor, hilightColor ),
									   System.Drawing.Color.FromArgb( 50, hilightColor ) ) )
			{
				graphics.FillRectangle( selectedBrush, rectangle );
			}
		}

		private void PaintSelectedElement( Graphics graphics, VisualGridElement element )
		{
			// The rectangle is grown outward by the borders so the overlay covers them. Example:
			// client (10, 10, 100, 20) with 1-pixel borders gives (9, 9, 102, 22).
			Rectangle rectangle = element.ClientRectangleToGrid( element.ClientRectangle );
			rectangle.Offset( -element.Borders.Left, -element.Borders.Top );
			rectangle.Width += ( element.Borders.Left + element.Borders.Right );
			rectangle.Height += ( element.Borders.Top + element.Borders.Bottom );

			this.PaintSelectedElementRectangle( graphics, element.BackColor, rectangle );
		}

		private void PaintHighlightedElementRectangle( Graphics graphics, Color elementBackColor, Rectangle rectangle )
		{
			// A solid fill at HighlightedAlphaFactor alpha, lighter than the hatched selection,
			// for hover feedback.
			Color hilightColor = this.GetHighlightColor( elementBackColor );

			using( Brush hilightBrush =
					new SolidBrush( Color.FromArgb( Xceed.Grid.Design.GridControlEditor.HighlightedAlphaFactor, hilightColor ) ) )
			{
				graphics.FillRectangle( hilightBrush, rectangle );
			}
		}

		private void PaintHighlightedElement( Graphics graphics, VisualGridElement element )
		{
			// Same border-inclusive rectangle as for selection, filled with the translucent hover
			// brush.
			Rectangle rectangle = element.ClientRectangleToGrid( element.ClientRectangle );
			rectangle.Offset( -element.Borders.Left, -element.Borders.Top );
			rectangle.Width += ( element.Borders.Left + element.Borders.Right );
			rectangle.Height += ( element.Borders.Top + element.Borders.Bottom );

			this.PaintHighlightedElementRectangle( graphics, element.BackColor, rectangle );
		}

		/// <summary>
		/// Pairs the cell for persistedCol's field in a persisted row with the same-field cell in
		/// the row's editor. A persisted data row with no mapped editor falls back to the master or
		/// detail DataRowTemplate editor. If either cell is missing, nothing changes. Null
		/// arguments throw ArgumentNullException.
		/// </summary>
		private void UpdateCellComponent( Column persistedCol, CellRow persistedRow, bool createCellComponent )
		{
			if( persistedCol == null )
				throw new ArgumentNullException( "persistedCol" );

			if( persistedRow == null )
				throw new ArgumentNullException( "persistedRow" );

			CellRow rowTemplate = GetTemplateEditorOf( persistedRow ) as CellRow;

			if( ( rowTemplate == null ) && ( persistedRow is DataRow ) )
			{
				if( IsMasterGrid( persistedRow.ParentGrid ) )
					rowTemplate = this.IDEGridControl.DataRowTemplate;
				else
					rowTemplate = ( GetTemplateEditorOf( persistedRow.ParentGrid ) as DetailGrid ).DataRowTemplate;
			}

			if( rowTemplate != null )
			{
				Cell editorCell = rowTemplate.Cells[ persistedCol.FieldName ];
				Cell persistedCell = persistedRow.Cells[ persistedCol.FieldName ];

				if( ( editorCell != null ) && ( persistedCell != null ) )
				{
					// Name the persistedCell.
					if( ( createCellComponent == true )
						&& ( this.GridElementComponentExist( persistedCell ) == false ) )
					{
						// The counter goes up before the container add and down in finally, so it
						// returns to its earlier value even if Add throws.
						this.m_addingFromVerb++;
						try
						{
							// Change notifications name the cell's parent row and its Cells
							// property, around registering the cell under a name built from the
							// row and the column.
							PropertyDescriptor propertyDescriptor =
								TypeDescriptor.GetProperties( typeof( CellRow ) )[ "Cells" ];

							this.ComponentChangeService.OnComponentChanging( persistedCell.ParentRow,
								propertyDescriptor );
							DesignerHost.Container.Add( persistedCell, CreateCellComponentName( persistedRow, persistedCol ) );
							this.ComponentChangeService.OnComponentChanged( persistedCell.ParentRow,
								propertyDescriptor, null, null );
						}
						finally
						{
							this.m_addingFromVerb--;
						}
					}

					if( ( persistedCell != null ) && ( GetTemplateEditorOf( persistedCell ) == null ) )
					{
						// The editor cell is mapped only when the persisted cell has no editor
						// yet; an existing key is overwritten instead of being added twice.
						if( m_templateEditorDictionary.Contains( editorCell ) == true )
						{
							m_templateEditorDictionary[ editorCell ] = persistedCell;
						}
						else
						{
							this.AddToTemplateEditorDictionary( editorCell, persistedCell );
						}
					}

					this.SubscribeToCellEvents( editorCell, true );
					// The persisted cell's properties are copied onto the editor cell after it is
					// subscribed, and this happens on every call, not only when a component was
					// created.
					CopyComponentProperties( persistedCell, editorCell );

					if( persistedCell is SummaryCell )
					{
						editorCell.Visible = true;
					}

					if( persistedRow is DataRow )
					{
						// For data rows, the editor cell's NullText becomes the column's DataType
						// converted to text by DataTypeConverter.
						TypeConverter typeConvert = new DataTypeConverter();
						editorCell.NullText = ( typeConvert.ConvertTo( persistedCol.DataType, typeof( string ) ) ) as string;
					}
				}
			}
		}

		/// <summary>
		/// Does nothing without a designer host. If the persisted DataRowTemplate is a component,
		/// the editor template gets the normal look and is mapped to it. Otherwise it gets the
		/// deleted look and cell creation is turned off before the row's cells are updated.
		/// </summary>
		private void UpdateDataRowComponent( bool createCellComponents )
		{
			if( this.DesignerHost == null )
				return;

			if( this.GridElementComponentExist( this.PersistedGridControl.DataRowTemplate ) )
			{
				this.SetDeletedDataRowTemplateAppearance( false );

				if( GetTemplateEditorOf( this.PersistedGridControl.DataRowTemplate ) == null )
				{
					if( m_templateEditorDictionary.Contains( this.IDEGridControl.DataRowTemplate ) == true )
					{
						m_templateEditorDictionary[ this.IDEGridControl.DataRowTemplate ] =
						this.PersistedGridControl.DataRowTemplate;
					}
					else
					{
						this.AddToTemplateEditorDictionary( this.IDEGridControl.DataRowTemplate,
						this.PersistedGridControl.DataRowTemplate );
					}
				}
			}
			else
			{
				this.SetDeletedDataRowTemplateAppearance( true );

				// since the data row template component has been removed, we don't
				// want to create the cell components.
				createCellComponents = false;
			}

			this.UpdateRowCells( this.PersistedGridControl.DataRowTemplate, createCellComponents );
		}

		private void UpdateDataRowComponent( DetailGrid newPersistedDetailGrid, DetailGrid newIDEDetailGrid,
							bool createCellComponents )
		{
			// Convenience overload that always applies the deleted appearance when the template
			// component is missing.
			this.UpdateDataRowComponent( newPersistedDetailGrid, newIDEDetailGrid,
				createCellComponents, true );
		}

		/// <summary>
		/// Detail-grid form of the data row update. With setDeletedAppearence false and a missing
		/// template component, the editor's appearance is left unchanged, but cell creation is
		/// still turned off.
		/// </summary>
		private void UpdateDataRowComponent( DetailGrid newPersistedDetailGrid, DetailGrid newIDEDetailGrid,
								 bool createCellComponents, bool setDeletedAppearence )
		{
			if( this.DesignerHost == null )
				return;

			if( this.GridElementComponentExist( newPersistedDetailGrid.DataRowTemplate ) )
			{
				this.SetDeletedDataRowTemplateAppearance( newIDEDetailGrid, false );

				if( GetTemplateEditorOf( newPersistedDetailGrid.DataRowTemplate ) == null )
				{
					if( m_templateEditorDictionary.Contains( newIDEDetailGrid.DataRowTemplate ) == true )
					{
						m_templateEditorDictionary[ newIDEDetailGrid.DataRowTemplate ] =
						newPersistedDetailGrid.DataRowTemplate;
					}
					else
					{
						this.AddToTemplateEditorDictionary( newIDEDetailGrid.DataRowTemplate,
						newPersistedDetailGrid.DataRowTemplate );
					}
				}
			}
			else
			{
				if( setDeletedAppearence == true )
				{
					this.SetDeletedDataRowTemplateAppearance( newIDEDetailGrid, true );
				}

				// since the data row template component has been removed, we don't
				// want to create the cell components.
				createCellComponents = false;
			}

			this.UpdateRowCells( newPersistedDetailGrid, newIDEDetailGrid,
								newPersistedDetailGrid.DataRowTemplate, createCellComponents );
		}

		/// <summary>
		/// Rebuilds a detail template's editor columns from its persisted columns. A backward pass
		/// destroys unlinked DataBoundColumns and collects columns that are already components. The
		/// editor columns are then cleared; new persisted columns are registered and mirrored, and
		/// the collected ones are mirrored again. Does nothing without a designer host.
		/// </summary>
		private void UpdateColumnComponents( DetailGrid persistedDetailGridTemplate,
						 DetailGrid ideDetailGridTemplate, bool createPersistedElements )
		{
			if( this.DesignerHost == null )
				return;

			var detailColumns = new ArrayList();

			// store the current detail columns
			for( int i = persistedDetailGridTemplate.Columns.Count - 1; i >= 0; i-- )
			{
				Column persistedCol = persistedDetailGridTemplate.Columns[ i ]; ;

				// Only add a column to the list if it is an unlinked DataBoundColumn or any other type of column.
				if( persistedCol is DataBoundColumn )
				{
					// A linked bound column is kept only if it is already a component; an unlinked
					// one is destroyed and removed. Going backward keeps the indexes valid during
					// removal, and Insert(0) restores the order: [A, B, C] is collected as [A, B,
					// C].
					if( ( ( DataBoundColumn )persistedCol ).Linked == true )
					{
						if( this.GridElementComponentExist( persistedCol ) == true )
							detailColumns.Insert( 0, persistedCol );
					}
					else
					{
						DestroyComponent( persistedCol );
						persistedDetailGridTemplate.Columns.Remove( persistedCol );
					}
				}
				else if( this.GridElementComponentExist( persistedCol ) == true )
				{
					detailColumns.Insert( 0, persistedCol );
				}
			}

			// The grid and the template are put into initialization mode together. The finally
			// block ends them in reverse order and calls UpdateDetailGrids before the grid's
			// EndInit.
			this.IDEGridControl.BeginInit();
			ideDetailGridTemplate.BeginInit();

			try
			{
				ideDetailGridTemplate.Columns.Clear();

				// Add the new detailColumns.

				foreach( Column persistedCol in persistedDetailGridTemplate.Columns )
				{
					// Columns that are already components are skipped here and handled in the loop
					// below.
					if( detailColumns.Contains( persistedCol ) == true )
					{
						// Do not add column that already exists.
					}
					else
					{
						// Create detail columns that do not already exist.
						if( ( ( persistedCol is DataBoundColumn ) == false ) ||
						  ( ( persistedCol is DataBoundColumn ) && ( ( ( DataBoundColumn )persistedCol ).Linked == true ) ) )
						{
							// The persisted column is named from "col" plus its field, so "Price"
							// gives the base "colPrice". It is added while m_addingFromVerb is
							// raised, then mirrored by a new editor column with no cell viewer.
							string persistedComponentName = this.CreateComponentName( "col" + persistedCol.FieldName, false );

							try
							{
								this.m_addingFromVerb++;
								// Name the persisted Column.
								DesignerHost.Container.Add( persistedCol, persistedComponentName );
							}
							finally
							{
								this.m_addingFromVerb--;
							}

							Column editorColumn = new Column( persistedCol.FieldName, persistedCol.DataType );
							editorColumn.CellViewer = null;

							ideDetailGridTemplate.Columns.Add( editorColumn );

							this.SubscribeToColumnEvents( editorColumn, true );
							CopyComponentProperties( persistedCol, editorColumn );

							// Add to dictionary
							this.AddToTemplateEditorDictionary( editorColumn, persistedCol );

							this.CreateColumnCells( persistedDetailGridTemplate, ideDetailGridTemplate, persistedCol );
						}
					}
				}

				// Now add the existing detailColumns for their property updates.
				foreach( Column persistedCol in detailColumns )
				{
					// For a column that is already a component: with no editor mapped, a new
					// editor is built and its cells are updated. Otherwise the existing editor,
					// which Clear removed, is added back and subscribed again, its properties are
					// refreshed and its cells are created.
					Column editorColumn = GetTemplateEditorOf( persistedCol ) as Column;

					if( editorColumn == null )
					{
						editorColumn = new Column( persistedCol.FieldName, persistedCol.DataType );
						editorColumn.CellViewer = null;
						ideDetailGridTemplate.Columns.Add( editorColumn );

						this.SubscribeToColumnEvents( editorColumn, true );
						CopyComponentProperties( persistedCol, editorColumn );

						// Add to dictionary
						this.AddToTemplateEditorDictionary( editorColumn, persistedCol );

						this.UpdateColumnCells( persistedDetailGridTemplate, ideDetailGridTemplate, persistedCol );
					}
					else
					{
						if( ideDetailGridTemplate.Columns.Contains( editorColumn ) == false )
						{
							ideDetailGridTemplate.Columns.Add( editorColumn );

							this.SubscribeToColumnEvents( editorColumn, true );
						}

						CopyComponentProperties( persistedCol, editorColumn );
						this.CreateColumnCells( persistedDetailGridTemplate, ideDetailGridTemplate, persistedCol );
					}
				}

				// Reset/Recreate the empty detail column.
				this.CreateEmptyDetailColumn( ideDetailGridTemplate, false );
			}
			finally
			{
				detailColumns.Clear();
				ideDetailGridTemplate.EndInit();
				this.IDEGridControl.UpdateDetailGrids();
				this.IDEGridControl.EndInit();
			}
		}

		/// <summary>
		/// Master-grid form of the column rebuild, with the same passes run on the persisted grid
		/// control and the editor grid. createPersistedElements reaches UpdateColumnCells only for
		/// collected columns that have no editor.
		/// </summary>
		private void UpdateColumnComponents( bool createPersistedElements )
		{
			if( this.DesignerHost == null )
				return;

			var columns = new ArrayList();

			// store the current columns
			for( int i = this.PersistedGridControl.Columns.Count - 1; i >= 0; i-- )
			{
				Column persistedCol = this.PersistedGridControl.Columns[ i ];

				// Only add a column to the list if it is an unlinked DataBoundColumn or any other type of column.
				if( persistedCol is DataBoundColumn )
				{
					if( ( ( DataBoundColumn )persistedCol ).Linked == true )
					{
						if( this.GridElementComponentExist( persistedCol ) == true )
							columns.Insert( 0, persistedCol );
					}
					else
					{
						DestroyComponent( persistedCol );
						this.PersistedGridControl.Columns.Remove( persistedCol );
					}
				}
				else if( this.GridElementComponentExist( persistedCol ) == true )
				{
					columns.Insert( 0, persistedCol );
				}
			}

			this.IDEGridControl.BeginInit();

			try
			{
				this.IDEGridControl.Columns.Clear();

				// Add the new columns.
				foreach( Column persistedCol in this.PersistedGridControl.Columns )
				{
					if( columns.Contains( persistedCol ) == true )
					{
						// Do not add column that already exists.
					}
					else
					{
						// Create columns that do not already exist.
						if( ( !( persistedCol is DataBoundColumn ) ) ||
						  ( persistedCol is DataBoundColumn && ( ( DataBoundColumn )persistedCol ).Linked == true ) )
						{
							string name = this.CreateComponentName( "col" + persistedCol.FieldName, false );

							try
							{
								this.m_addingFromVerb++;
								// Name the persisted Column.
								DesignerHost.Container.Add( persistedCol, name );
							}
							finally
							{
								this.m_addingFromVerb--;
							}

							Column col = new Column( persistedCol.FieldName, persistedCol.DataType );
							col.CellViewer = null;

							this.IDEGridControl.Columns.Add( col );

							this.SubscribeToColumnEvents( col, true );
							CopyComponentProperties( persistedCol, col );

							// Add to dictionary
							this.AddToTemplateEditorDictionary( col, persistedCol );

							this.CreateColumnCells( persistedCol );
						}
					}
				}

				// Now add the existing columns for their property updates.
				foreach( Column persistedCol in columns )
				{
					Column editorColumn = GetTemplateEditorOf( persistedCol ) as Column;

					if( editorColumn == null )
					{
						editorColumn = new Column( persistedCol.FieldName, persistedCol.DataType );
						editorColumn.CellViewer = null;
						this.IDEGridControl.Columns.Add( editorColumn );

						this.SubscribeToColumnEvents( editorColumn, true );
						CopyComponentProperties( persistedCol, editorColumn );

						// Add to dictionary
						this.AddToTemplateEditorDictionary( editorColumn, persistedCol );

						this.UpdateColumnCells( persistedCol, createPersistedElements );
					}
					else
					{
						if( this.IDEGridControl.Columns.Contains( editorColumn ) == false )
						{
							this.IDEGridControl.Columns.Add( editorColumn );

							this.SubscribeToColumnEvents( editorColumn, true );
						}

						CopyComponentProperties( persistedCol, editorColumn );
						this.CreateColumnCells( persistedCol );
					}
				}

				// Reset/Recreate the empty column.
				this.CreateEmptyColumn( false );
			}
			finally
			{
				this.IDEGridControl.EndInit();
				columns.Clear();
			}
		}

		/// <summary>
		/// A master grid is routed to the single-argument overload. Otherwise cells for the column
		/// are created in header rows, in each group template's header and footer rows, in the data
		/// row template and in footer rows, always with component creation on.
		/// </summary>
		private void CreateColumnCells( DetailGrid persistedDetailGridTemplate, DetailGrid ideDetailGridTemplate, Column persistedColumn )
		{
			// Check if We are dealing with the Master Grid.
			// If this is the case we need to process for the persisted Control.
			if( IsMasterGrid( persistedDetailGridTemplate ) == true )
			{
				// reroute to the other method to create column cells for the master grid...
				this.CreateColumnCells( persistedColumn );
			}
			else
			{
				this.CreateRowListColumnCells( persistedDetailGridTemplate,
									   ideDetailGridTemplate,
									   persistedColumn,
									   persistedDetailGridTemplate.HeaderRows );

				foreach( Group group in persistedDetailGridTemplate.GroupTemplates )
				{
					this.CreateRowListColumnCells( persistedDetailGridTemplate,
											   ideDetailGridTemplate,
											   persistedColumn,
											   group.HeaderRows );

					this.CreateRowListColumnCells( persistedDetailGridTemplate,
											   ideDetailGridTemplate,
											   persistedColumn,
											   group.FooterRows );
				}

				this.UpdateCellComponent( persistedColumn, persistedDetailGridTemplate.DataRowTemplate, true );

				this.CreateRowListColumnCells( persistedDetailGridTemplate,
										   ideDetailGridTemplate,
										   persistedColumn,
										   persistedDetailGridTemplate.FooterRows );
			}
		}

		/// <summary>
		/// Creates the column's cells in the master grid's fixed header, header, group header and
		/// footer, data row template, fixed footer and footer lists, in that order.
		/// </summary>
		private void CreateColumnCells( Column persistedColumn )
		{
			this.CreateRowListColumnCells( persistedColumn, PersistedGridControl.FixedHeaderRows );
			this.CreateRowListColumnCells( persistedColumn, PersistedGridControl.HeaderRows );

			foreach( Group group in PersistedGridControl.GroupTemplates )
			{
				this.CreateRowListColumnCells( persistedColumn, group.HeaderRows );
				this.CreateRowListColumnCells( persistedColumn, group.FooterRows );
			}

			this.UpdateCellComponent( persistedColumn, PersistedGridControl.DataRowTemplate, true );

			this.CreateRowListColumnCells( persistedColumn, PersistedGridControl.FixedFooterRows );
			this.CreateRowListColumnCells( persistedColumn, PersistedGridControl.FooterRows );
		}

		private void CreateRowListColumnCells( DetailGrid persistedDetailGrid, DetailGrid ideDetailGrid, Column persistedColumn, Xceed.Grid.Collections.RowList persistedRowList )
		{
			// Walks the list from last to first and handles only CellRow entries, because other
			// rows have no cells to pair.
			for( int i = persistedRowList.Count - 1; i >= 0; i-- )
			{
				CellRow row = persistedRowList[ i ] as CellRow;

				if( row != null )
				{
					this.UpdateCellComponent( persistedColumn, row, true );
				}
			}
		}
	}
}
