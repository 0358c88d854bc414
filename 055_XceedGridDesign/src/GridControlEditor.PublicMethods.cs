/*
 * Carries out the grid designer's editing operations: it measures the height the edited grid
 * needs, inserts data row styles and rows, moves and removes group templates, removes and restores
 * cell and data row template components, drives selection, and builds tooltips and context menus.
 * Most edits touch two parallel trees. One is the persisted grid (PersistedGridControl and its
 * detail grids, whose components live in the designer host's container). The other is the IDE grid
 * drawn in the editor, whose matching objects are found by position or through GetTemplateEditorOf
 * and GetBuiltEditorOf. Changes run inside DesignerHost transactions, wrap property edits in
 * ComponentChangeService Changing/Changed notifications, and mostly end with Build to refresh the
 * editor. The m_addingFromVerb counter is raised around component creation and lowered again in a
 * finally block.
 */
namespace Xceed.Grid.Design
{
	#region Usings

	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Windows.Forms;
	using Xceed.Grid.Collections;
	using Xceed.UI;
	using Xceed.Utils.Collections;
	using Xceed.Utils.Data;

	#endregion

	#region GridControlEditor

	internal partial class GridControlEditor : ThemedControl
	{
		#region Methods

		/// <summary>
		/// Measures the IDE grid, not the persisted one, by adding every row's height plus one
		/// pixel, section by section, and descending recursively into group templates. For example,
		/// two fixed header rows of 20 and one data row of 18 give 21 + 21 + 19 = 61, before the
		/// scroll bar height and the final 4 are added.
		/// </summary>
		public int GetRequiredMinHeight()
		{
			int requiredHeight = 0;

			if( this.IDEGridControl == null )
				throw new Exception( "Internal error in the grid designer. (17)" );

			foreach( Row row in this.IDEGridControl.FixedHeaderRows )
			{
				requiredHeight += row.Height + 1;
			}

			foreach( Row row in this.IDEGridControl.HeaderRows )
			{
				requiredHeight += row.Height + 1;
			}

			foreach( Row row in this.IDEGridControl.FooterRows )
			{
				requiredHeight += row.Height + 1;
			}

			foreach( Row row in this.IDEGridControl.FixedFooterRows )
			{
				requiredHeight += row.Height + 1;
			}

			// Group header and footer rows, including those of nested groups, are counted through
			// the recursive helper and not through the flat row lists above.
			foreach( Group group in this.IDEGridControl.Groups )
			{
				requiredHeight += this.GetRequiredGroupMinHeight( group );
			}

			foreach( Row row in this.IDEGridControl.DataRows )
			{
				requiredHeight += row.Height + 1;
			}

			// Leaves room for a horizontal scroll bar plus a fixed 4-pixel margin, so the result
			// is never below that amount even for a grid with no rows.
			requiredHeight += SystemInformation.HorizontalScrollBarHeight;
			requiredHeight += 4;

			return requiredHeight;
		}

		/// <summary>
		/// Sums the group's own header and footer rows at height plus one each, then recurses into
		/// child groups. A group with no rows and no children contributes 0.
		/// </summary>
		private int GetRequiredGroupMinHeight( Group group )
		{
			int requiredHeight = 0;

			foreach( Row row in group.HeaderRows )
			{
				requiredHeight += row.Height + 1;
			}

			foreach( Row row in group.FooterRows )
			{
				requiredHeight += row.Height + 1;
			}

			foreach( Group childGroup in group.Groups )
			{
				requiredHeight += this.GetRequiredGroupMinHeight( childGroup );
			}

			return requiredHeight;
		}

		/// <summary>
		/// Scans every component in the designer host's container and compares by reference. The
		/// result is true only when this exact object is still registered as a designer component.
		/// The cost is linear in the number of components in the container.
		/// </summary>
		public bool GridElementComponentExist( IComponent persistedElement )
		{
			bool elementExist = false;
			
			foreach( IComponent component in this.DesignerHost.Container.Components )
			{
				if( component == persistedElement )
				{
					elementExist = true;
					break;
				}
			}

			return elementExist;
		}

		/// <summary>
		/// Adds a new VisualGridElementStyle component to a detail grid's DataRowTemplateStyles and
		/// mirrors it in the matching IDE detail grid. An index of -1 appends, and any other index
		/// inserts before the style currently at that position.
		/// </summary>
		private void InsertDataRowStyle( DetailGrid targetPersistedDetailGrid, int insertionIndex )
		{
			if( this.DesignerHost == null )
				throw new Exception( "Internal error in the grid designer. (44)" );
			if( this.PersistedGridControl == null )
				throw new Exception( "Internal error in the grid designer. (45)" );

			// Count itself is accepted, so inserting at the end by index is allowed as well as by
			// -1.
			if( insertionIndex < -1 || insertionIndex > targetPersistedDetailGrid.DataRowTemplateStyles.Count )
				throw new ArgumentOutOfRangeException( "insertionIndex", insertionIndex, "must be between -1 and DataRowTemplateStyles.Count." );

			// The master grid keeps its styles on PersistedGridControl, so the call is routed to
			// the overload that edits the top-level grid and its IDE counterpart.
			if( this.IsMasterGrid( targetPersistedDetailGrid ) )
			{
				this.InsertDataRowStyle( insertionIndex );
				return;
			}

			VisualGridElementStyle newStyle = null;
			DetailGrid ideDetailGrid = this.GetTemplateEditorOf( targetPersistedDetailGrid ) as DetailGrid;

			// When the list is empty, two styles are created so that alternation starts with two
			// entries. The first one takes over the template's current look, and the second is a
			// fresh style. With index -1, both are appended in order. With index 0, the second is
			// inserted ahead of the first, so the copied style ends up second.
			int createdStyles = 1;
			if( targetPersistedDetailGrid.DataRowTemplateStyles.Count == 0 )
				createdStyles = 2;

			for( int i = 0; i < createdStyles; i++ )
			{
				// Each style gets its own transaction, so each one is a separate undo unit.
				using( DesignerTransaction t = this.DesignerHost.CreateTransaction( "Add data row style" ) )
				{
					try
					{
						// The counter is lowered in finally so it returns to its previous value
						// even when CreateComponent throws. When reached through the public
						// overloads, it is already 1 and rises to 2 here.
						m_addingFromVerb++;
						newStyle = (VisualGridElementStyle)this.DesignerHost.CreateComponent( typeof( VisualGridElementStyle ), this.CreateComponentName( "dataRowStyle", true ) );
					}
					finally
					{
						m_addingFromVerb--;
					}

					// Only on the first of the two passes are the template's properties copied
					// into the new style. The template's style is then reset on both the persisted
					// and the IDE template, so the look now comes from the style list.
					if( createdStyles > 1 && i == 0 )
					{
						this.CopyComponentProperties( targetPersistedDetailGrid.DataRowTemplate, newStyle );

						targetPersistedDetailGrid.DataRowTemplate.ResetStyle();
						ideDetailGrid.DataRowTemplate.ResetStyle();
					}

					if( insertionIndex == -1 )
						targetPersistedDetailGrid.DataRowTemplateStyles.Add( newStyle );
					else
						targetPersistedDetailGrid.DataRowTemplateStyles.Insert( insertionIndex, newStyle );

					// Keeps the IDE detail grid's list of style editors aligned with the persisted
					// list, using the same index.
					this.AddDataRowStyleEditor( ideDetailGrid, insertionIndex, newStyle );

					this.SelectComponent( newStyle, true );

					t.Commit();
				}
			}

			// A single rebuild runs after all styles are added, not one per style.
			this.Build( true );
		}

		/// <summary>
		/// Does the same as the detail-grid overload, but on PersistedGridControl and
		/// IDEGridControl directly. It uses the same -1/Count index rules and the same two-style
		/// creation when the list starts empty.
		/// </summary>
		private void InsertDataRowStyle( int insertionIndex )
		{
			if( this.DesignerHost == null )
				throw new Exception( "Internal error in the grid designer. (44)" );
			if( this.PersistedGridControl == null )
				throw new Exception( "Internal error in the grid designer. (45)" );

			if( insertionIndex < -1 || insertionIndex > this.PersistedGridControl.DataRowTemplateStyles.Count )
				throw new ArgumentOutOfRangeException( "insertionIndex", insertionIndex, "must be between -1 and DataRowTemplateStyles.Count." );

			VisualGridElementStyle newStyle = null;

			int createdStyles = 1;
			if( this.PersistedGridControl.DataRowTemplateStyles.Count == 0 )
				createdStyles = 2;

			for( int i = 0; i < createdStyles; i++ )
			{
				using( DesignerTransaction t = this.DesignerHost.CreateTransaction( "Add data row style" ) )
				{
					try
					{
						m_addingFromVerb++;
						newStyle = (VisualGridElementStyle)this.DesignerHost.CreateComponent( typeof( VisualGridElementStyle ), this.CreateComponentName( "dataRowStyle", true ) );
					}
					finally
					{
						m_addingFromVerb--;
					}

					if( createdStyles > 1 && i == 0 )
					{
						this.CopyComponentProperties( this.PersistedGridControl.DataRowTemplate, newStyle );

						this.PersistedGridControl.DataRowTemplate.ResetStyle();
						// Both templates are reset so that the persisted grid and the editor view
						// show the same state once the copied style takes over.
						this.IDEGridControl.DataRowTemplate.ResetStyle();
					}

					if( insertionIndex == -1 )
						this.PersistedGridControl.DataRowTemplateStyles.Add( newStyle );
					else
						this.PersistedGridControl.DataRowTemplateStyles.Insert( insertionIndex, newStyle );

					this.AddDataRowStyleEditor( insertionIndex, newStyle );

					this.SelectComponent( newStyle, true );

					t.Commit();
				}
			}

			this.Build( true );
		}
		
		/// <summary>
		/// Inserts a new style just before the given one by using its current index. If the style
		/// is not in the list, IndexOf yields -1, which the private overload treats as an append.
		/// </summary>
		public void InsertDataRowStyle( DetailGrid targetPersistedDetailGrid, VisualGridElementStyle style )
		{
			if( this.PersistedGridControl == null )
				throw new Exception( "Internal error in the grid designer. (19)" );

			if( style == null )
				throw new ArgumentNullException( "style" );
			
			try
			{
				m_addingFromVerb++;
				// Example: with styles [S0, S1] and style = S1, the index is 1, so the new style
				// lands between S0 and S1.
				this.InsertDataRowStyle( targetPersistedDetailGrid, targetPersistedDetailGrid.DataRowTemplateStyles.IndexOf( style ) );
			}
			finally
			{
				m_addingFromVerb--;
			}
		}

		/// <summary>
		/// Master-grid counterpart of the overload above: it inserts before the given style in
		/// PersistedGridControl's list, or appends when that style is absent.
		/// </summary>
		public void InsertDataRowStyle( VisualGridElementStyle style )
		{
			if( this.PersistedGridControl == null )
				throw new Exception( "Internal error in the grid designer. (19)" );

			if( style == null )
				throw new ArgumentNullException( "style" );
			
			try
			{
				m_addingFromVerb++;
				this.InsertDataRowStyle( this.PersistedGridControl.DataRowTemplateStyles.IndexOf( style ) );
			}
			finally
			{
				m_addingFromVerb--;
			}
		}

		/// <summary>
		/// Creates a new row component of rowType and inserts it into the same section as the given
		/// row, directly before that row. It adds the matching row editor to the parallel IDE list
		/// and selects the new row. The return value is the IDE row editor, not the persisted row.
		/// </summary>
		public Row InsertRow( Type rowType, Row row )
		{
			if( this.DesignerHost == null )
				throw new Exception( "Internal error in the grid designer. (20)" );
			if( this.PersistedGridControl == null )
				throw new Exception( "Internal error in the grid designer. (21)" );
		
			if( row == null )
				throw new ArgumentNullException( "row" );

			int rowIndex = 0;
			RowList persistedRowList = null;
			RowList ideRowList = null;
			DetailGrid ideDetailGrid = null;
			// A row whose ParentGrid is null is handled by the master-grid branch, together with
			// rows of the master grid itself.
			DetailGrid persistedDetailGrid = row.ParentGrid;
			Group parentGroup = row.ParentGroup as Group;
			 
			if( !this.IsMasterGrid( persistedDetailGrid ) && persistedDetailGrid != null )
			{
				ideDetailGrid = (DetailGrid)this.GetTemplateEditorOf( persistedDetailGrid );

				if( parentGroup == null )
				{
					if( persistedDetailGrid.FooterRows.IndexOf( row ) >= 0 )
					{
						persistedRowList = persistedDetailGrid.FooterRows;
						ideRowList = ideDetailGrid.FooterRows;
					}
					// Checks run in sequence and a later match overwrites an earlier one, so a row
					// found in both footers and headers is treated as a header row.
					if( persistedDetailGrid.HeaderRows.IndexOf( row ) >= 0 )
					{
						persistedRowList = persistedDetailGrid.HeaderRows;
						ideRowList = ideDetailGrid.HeaderRows;
					}
				}
				else
				{
					if( parentGroup.FooterRows.IndexOf( row ) >= 0 )
					{
						persistedRowList = row.ParentGroup.FooterRows;
						// The IDE group template is located by the persisted group's index in the
						// persisted GroupTemplates, which relies on both lists holding groups in
						// the same order.
						ideRowList = ideDetailGrid.GroupTemplates[ persistedDetailGrid.GroupTemplates.IndexOf( row.ParentGroup as Group ) ].FooterRows;
					}
					if( parentGroup.HeaderRows.IndexOf( row ) >= 0 )
					{
						persistedRowList = parentGroup.HeaderRows;
						ideRowList = ideDetailGrid.GroupTemplates[ persistedDetailGrid.GroupTemplates.IndexOf( row.ParentGroup as Group ) ].HeaderRows;
					}
				}

				// A data row belongs to no section list, so a row inserted relative to the data
				// row template goes at the end of the header rows.
				if( persistedRowList == null && row is DataRow )
				{
					persistedRowList = persistedDetailGrid.HeaderRows;
					ideRowList = ideDetailGrid.HeaderRows;
					rowIndex = persistedDetailGrid.HeaderRows.Count;
				}
				else
					rowIndex = persistedRowList.IndexOf( row );
			}
			else
			{
				if( parentGroup == null )
				{
					// In the master grid, four section lists are probed. As above, the last match
					// wins, so HeaderRows takes precedence over FooterRows, FixedHeaderRows and
					// FixedFooterRows.
					if( this.PersistedGridControl.FixedFooterRows.IndexOf( row ) >= 0 )
					{
						persistedRowList = this.PersistedGridControl.FixedFooterRows;
						ideRowList = this.IDEGridControl.FixedFooterRows;
					}
					if( this.PersistedGridControl.FixedHeaderRows.IndexOf( row ) >= 0 )
					{
						persistedRowList = this.PersistedGridControl.FixedHeaderRows;
						ideRowList = this.IDEGridControl.FixedHeaderRows;
					}
					if( this.PersistedGridControl.FooterRows.IndexOf( row ) >= 0 )
					{
						persistedRowList = this.PersistedGridControl.FooterRows;
						ideRowList = this.IDEGridControl.FooterRows;
					}
					if( this.PersistedGridControl.HeaderRows.IndexOf( row ) >= 0 )
					{
						persistedRowList = this.PersistedGridControl.HeaderRows;
						ideRowList = this.IDEGridControl.HeaderRows;
					}
				}
				else
				{
					if( parentGroup.FooterRows.IndexOf( row ) >= 0 )
					{
						persistedRowList = row.ParentGroup.FooterRows;
						ideRowList = this.IDEGridControl.GroupTemplates[ this.PersistedGridControl.GroupTemplates.IndexOf( row.ParentGroup as Group ) ].FooterRows;
					}
					if( row.ParentGroup.HeaderRows.IndexOf( row ) >= 0 )
					{
						persistedRowList = parentGroup.HeaderRows;
						ideRowList = this.IDEGridControl.GroupTemplates[ this.PersistedGridControl.GroupTemplates.IndexOf( row.ParentGroup as Group ) ].HeaderRows;
					}
				}

				if( persistedRowList == null && row is DataRow )
				{
					persistedRowList = this.PersistedGridControl.HeaderRows;
					ideRowList = this.IDEGridControl.HeaderRows;
					rowIndex = this.PersistedGridControl.HeaderRows.Count;
				}
				else
					rowIndex = persistedRowList.IndexOf( row );
			}

			Row persistedRow = null;
			Row ideRowControl = null;

			using( DesignerTransaction t = this.DesignerHost.CreateTransaction( "Insert row" ) )
			{
				try
				{
					m_addingFromVerb++;
					// No name is passed, so the designer host chooses the component's name.
					persistedRow = (Row)this.DesignerHost.CreateComponent( rowType );
				}
				finally
				{
					m_addingFromVerb--;
				}

				// These checks run inside the transaction. Throwing here disposes the transaction
				// without Commit, which cancels it, but the component created just above is part
				// of that transaction.
				if( persistedRowList == null )
					throw new Exception( "Internal error in the grid designer. (22)" );
				if( ideRowList == null )
					throw new Exception( "Internal error in the grid designer. (23)" );

				// Inserting at the found row's index places the new row immediately before it, or
				// at the end of the headers in the data row case.
				persistedRowList.Insert( rowIndex, persistedRow );

				ideRowControl = this.AddRowEditor( rowIndex, ideRowList, persistedRow );

				// A null IDE detail grid means the master-grid branch was taken, so the overload
				// without a detail grid finishes the addition.
				if( ideDetailGrid == null )
					this.CompleteAddRow( persistedRow );
				else
					this.CompleteAddRow( persistedDetailGrid, ideDetailGrid, persistedRow );
			
				this.SelectComponent( persistedRow, true );

				t.Commit();
			}

			return ideRowControl;
		}

		/// <summary>
		/// Moves the group template at index to the slot described by insertAt, where insertAt
		/// counts positions in the list before the removal. The move is applied to the persisted
		/// grid and to the IDE grid inside one transaction, and grouping is then recomputed and the
		/// editor rebuilt.
		/// </summary>
		public void MoveGroup( DetailGrid persistedParentDetailGrid, int index, int insertAt )
		{
			if( index < 0 || index >= persistedParentDetailGrid.GroupTemplates.Count )
				throw new ArgumentOutOfRangeException( "index", index, "index must be between 0 and GroupTemplates.Count - 1." );
			if( insertAt < 0 || insertAt > persistedParentDetailGrid.GroupTemplates.Count )
				throw new ArgumentOutOfRangeException( "insertAt", insertAt, "insertAt must be between 0 and GroupTemplates.Count." );
							
			DetailGrid ideDetailGrid = null;
			bool masterGrid = this.IsMasterGrid( persistedParentDetailGrid );
			
			// For the master grid, the IDE counterpart is the grid that owns the IDE grid's row
			// selector pane.
			if( masterGrid )
				ideDetailGrid = this.IDEGridControl.RowSelectorPane.ParentGrid;
			else
				ideDetailGrid = this.GetTemplateEditorOf( persistedParentDetailGrid ) as DetailGrid;

			GroupEditor movedGroupControl = (GroupEditor)ideDetailGrid.GroupTemplates[ index ];
			Group groupBeforeControl = null;
			// Dropping a group on its own position keeps the group that already follows it.
			if( insertAt == index )
				insertAt++;
			// The group currently at insertAt is kept as an anchor, and the moved group is later
			// placed right before it. For example, with [A, B, C], moving index 0 to insertAt 2
			// anchors C. After the removal, the list is [B, C], C is at 1, and the result is [B,
			// A, C].
			if( insertAt < ideDetailGrid.GroupTemplates.Count )
				groupBeforeControl = ideDetailGrid.GroupTemplates[ insertAt ];

			String groupName = String.Empty;
			IComponent component = movedGroupControl.PersistedGroup;
			if( component.Site != null )
				groupName = component.Site.Name;
      // An unsited group or an empty site name falls back to "group" for the transaction
      // description.
      if( groupName == "" )
        groupName = "group";
			
			using( DesignerTransaction t = this.DesignerHost.CreateTransaction( "Move " + groupName ) )
			{
				PropertyDescriptor propdesc = null;
				// The changing notification is raised on the owner of GroupTemplates before any
				// edit, so the designer records the property's old state. Edits of the master grid
				// are reported against PersistedGridControl itself.
				if( masterGrid )
				{
					propdesc = TypeDescriptor.GetProperties( this.PersistedGridControl )[ "GroupTemplates" ];
					this.ComponentChangeService.OnComponentChanging( this.PersistedGridControl, propdesc );
				}
				else
				{
					propdesc = TypeDescriptor.GetProperties( persistedParentDetailGrid )[ "GroupTemplates" ];
					this.ComponentChangeService.OnComponentChanging( persistedParentDetailGrid, propdesc );
				}

				//Remove persisted group from old location
				persistedParentDetailGrid.GroupTemplates.Remove( movedGroupControl.PersistedGroup );
				// The group is removed from both lists before the anchor is looked up, so the
				// anchor's index is measured after the removal.
				ideDetailGrid.GroupTemplates.Remove( movedGroupControl );

				//Insert persisted group at new location
				int newIndex = ideDetailGrid.GroupTemplates.IndexOf( groupBeforeControl );
				// With no anchor (insertAt was the list's count), IndexOf(null) finds nothing and
				// the group is appended.
				if( newIndex == -1 )
					newIndex = ideDetailGrid.GroupTemplates.Count;
				persistedParentDetailGrid.GroupTemplates.Insert( newIndex, movedGroupControl.PersistedGroup );
				ideDetailGrid.GroupTemplates.Insert( newIndex, movedGroupControl );

				// The changed notification closes the pair opened above. No old or new values are
				// passed, so only the fact that the property changed is reported.
				if( masterGrid )
					this.ComponentChangeService.OnComponentChanged( this.PersistedGridControl, propdesc, null, null );
				else
					this.ComponentChangeService.OnComponentChanged( persistedParentDetailGrid, propdesc, null, null );
				t.Commit();
			}
			
			// Regrouping and the rebuild happen after the commit, so they are not part of the undo
			// unit.
			CheckInvalidGroupBy( ideDetailGrid );
			ideDetailGrid.UpdateGrouping();
			this.UpdateGrouping( false );

			this.Build( false );
		}

		/// <summary>
		/// Removes the designer component of every cell in the row that still has one, leaving the
		/// cells themselves in the row. Cells without a component are skipped, then the editor is
		/// rebuilt.
		/// </summary>
		public void RemoveCellComponents( CellRow row )
		{
			for( int i = row.Cells.Count - 1; i >= 0; i-- )
			{
				if( this.GridElementComponentExist( row.Cells[ i ] ) )
					this.DestroyComponent( row.Cells[ i ] );
			}

			this.Build( true );
		}

		/// <summary>
		/// Destroys the group template's designer component at the given index. The index must name
		/// an existing group.
		/// </summary>
		public void RemoveGroup( DetailGrid persistedParentGrid, int index )
		{
			if( index < 0 || index >= persistedParentGrid.GroupTemplates.Count )
				throw new ArgumentOutOfRangeException( "index", index, "index must be between 0 and GroupTemplates.Count - 1." );

			this.DestroyComponent( persistedParentGrid.GroupTemplates[ index ] );
		}

		/// <summary>
		/// Registers again, in the designer container, each cell of the row that has no component
		/// but has a parent column, using a name built from the row and column. It then refreshes
		/// the matching IDE template cell and hooks events on the built cell. Cells without a
		/// parent column are left without a component.
		/// </summary>
		public void RestoreCellComponents( CellRow row )
		{
			try
			{
				m_addingFromVerb++;

				foreach( Cell cell in row.Cells )
				{
					if( !GridElementComponentExist( cell ) && cell.ParentColumn != null )
					{
						this.DesignerHost.Container.Add( cell, this.CreateCellComponentName( row, cell.ParentColumn ) );
						
						// The built editor and the template editor of the persisted row are looked
						// up separately. Template cells are fixed up, and event handlers go on the
						// built cells.
						CellRow ideRow = this.GetBuiltEditorOf( row ) as CellRow;
						CellRow ideTemplateRow = this.GetTemplateEditorOf( row ) as CellRow;

						if( ideRow != null )
						{
							// Needed because of an Xceed issue. When a cell component is deleted, the cell.NullText
							// will be lost (it seems to be erased by Column.NullTextProperty during 
							// the addition of the first data row). Therefore, when we recreate the component we need to
							// reapply this value.
							Cell templateCell = ideTemplateRow.Cells[ cell.FieldName ];
							templateCell.NullText = new DataTypeConverter().ConvertTo( cell.ParentColumn.DataType, typeof(  String ) ) as String;
							templateCell.ResetBackgroundImage();
							templateCell.ResetBackgroundImageAlignment();
							// end section
							
							Cell buildCell = ideRow.Cells[ cell.FieldName ];
							// Cells are matched by FieldName between the persisted row and the IDE
							// rows.
							SubscribeToCellEvents( buildCell, true );
						}
					}
				}
			}
			finally
			{
				m_addingFromVerb--;
			}

			this.Build( true );
		}

		/// <summary>
		/// If the master grid's data row template is still a designer component, it is only
		/// selected. Otherwise a new component of the same runtime type, with a fresh name,
		/// replaces it through a reported property change inside one transaction.
		/// </summary>
		public void RestoreDataRowTemplateComponent( bool initialCreation )
		{
			if( this.GridElementComponentExist( this.PersistedGridControl.DataRowTemplate ) )
			{
				this.SelectComponent( this.PersistedGridControl.DataRowTemplate, true );
				return;
			}

			m_addingFromVerb++;

			try
			{
				using( DesignerTransaction t = this.DesignerHost.CreateTransaction( "Restore datarowtemplate") )
				{
					PropertyDescriptor propdesc = TypeDescriptor.GetProperties( this.PersistedGridControl )[ "DataRowTemplate" ];
					DataRow oldDataRowTemplate = this.PersistedGridControl.DataRowTemplate;
					String newGridName = this.CreateComponentName( "dataRowTemplate", true );
					// The new template takes the current template's runtime type, so a derived
					// data row type is kept.
					IComponent datarow = this.DesignerHost.CreateComponent( this.PersistedGridControl.DataRowTemplate.GetType(), newGridName );

					// Passing the old and new templates to OnComponentChanged lets the designer
					// record the replacement.
					this.ComponentChangeService.OnComponentChanging( this.PersistedGridControl, propdesc );
					this.PersistedGridControl.DataRowTemplate = (DataRow)datarow;
					this.ComponentChangeService.OnComponentChanged( this.PersistedGridControl, propdesc, oldDataRowTemplate, this.PersistedGridControl.DataRowTemplate );

					// During initial creation, selection, the editor refresh, event hookup and the
					// rebuild are skipped. Only the replacement and its notifications happen.
					if( !initialCreation )
					{
						this.SelectComponent( this.PersistedGridControl.DataRowTemplate, true );
						this.UpdateDataRowComponent( true );
						this.SubscribeToRowEvents( this.IDEGridControl.DataRowTemplate, true );
						this.Build( true );
					}
				
					t.Commit();
				}
			}
			finally
			{
				m_addingFromVerb--;
			}
		}

		/// <summary>
		/// Resolves the detail grid's IDE template editor and casts it to DetailGridEditor, so it
		/// fails if that editor is of another type.
		/// </summary>
		public void RestoreDataRowTemplateComponent( DetailGrid persistedDetailGrid, bool initialCreation )
		{
			this.RestoreDataRowTemplateComponent( persistedDetailGrid, (DetailGridEditor)this.GetTemplateEditorOf( persistedDetailGrid ), initialCreation );
		}

		/// <summary>
		/// Detail-grid form of the restore: it replaces a missing DataRowTemplate component on the
		/// given detail grid, and updates and rebuilds through the given IDE detail grid editor
		/// unless this is initial creation.
		/// </summary>
		public void RestoreDataRowTemplateComponent( DetailGrid persistedDetailGrid, DetailGridEditor ideDetailGrid, bool initialCreation )
		{
			if( this.GridElementComponentExist( persistedDetailGrid.DataRowTemplate ) )
			{
				this.SelectComponent( persistedDetailGrid.DataRowTemplate, true );
				return;
			}

			try
			{ 
				m_addingFromVerb++;

				using( DesignerTransaction t = this.DesignerHost.CreateTransaction( "Restore datarowtemplate") )
				{
					PropertyDescriptor propdesc = TypeDescriptor.GetProperties( persistedDetailGrid )[ "DataRowTemplate" ];
					DataRow oldDataRowTemplate = persistedDetailGrid.DataRowTemplate;
					String newGridName = this.CreateComponentName( "dataRowTemplate", true );
					IComponent datarow = this.DesignerHost.CreateComponent( persistedDetailGrid.DataRowTemplate.GetType(), newGridName );

					this.ComponentChangeService.OnComponentChanging( persistedDetailGrid, propdesc );
					persistedDetailGrid.DataRowTemplate = (DataRow)datarow;
					this.ComponentChangeService.OnComponentChanged( persistedDetailGrid, propdesc, oldDataRowTemplate, persistedDetailGrid.DataRowTemplate );

					if( !initialCreation )
					{
						this.SelectComponent( persistedDetailGrid.DataRowTemplate, true );
						this.UpdateDataRowComponent( persistedDetailGrid, ideDetailGrid, true );
						this.SubscribeToRowEvents( ideDetailGrid.DataRowTemplate, true );
						this.Build( true );
					}

					t.Commit();
				}
			}
			finally
			{
				m_addingFromVerb--;
			}
		}

		/// <summary>
		/// Clears the highlighted element, then, when a selection service is available, clears the
		/// designer selection by replacing it with an empty set.
		/// </summary>
		public void UnSelectAllComponents()
		{
			this.HighlightedElement = null;

			if( this.SelectionService != null )
				this.SelectionService.SetSelectedComponents( null, SelectionTypes.Replace );
		}

		/// <summary>
		/// A null argument is ignored. When replaceSelection is false, the component is added to
		/// the current selection instead of replacing it.
		/// </summary>
		public void SelectComponent( object componentToSelect, bool replaceSelection )
		{
			if( componentToSelect == null )
				return;
			
			// Any object that does not implement IComponent is rejected with an exception.
			if( !((componentToSelect as IComponent) is IComponent) )
				throw new Exception( "Internal error in the grid designer. (24)" );

			if( this.SelectionService != null )
				this.SelectionService.SetSelectedComponents ( new IComponent[] { (IComponent)componentToSelect }, replaceSelection ? SelectionTypes.Replace : SelectionTypes.Add );
		}

		/// <summary>
		/// Chooses which component represents the hovered element, then sets the IDE grid's
		/// tooltip. The tooltip is a deleted-component or empty-section notice, a description
		/// picked by type name, or just the site name.
		/// </summary>
		public void SetTooltip( GridElement element, bool isBuiltElement )
		{
			IComponent tooltipObject = element;

			// Assign the tooltip to its correct corresponding component
			// because most of those components are singleton components,
			// so we need to assign them a representative component.
			bool columnsCountIsZero = ( element.ParentGrid.Columns.Count == 0 );
			// In a grid without columns, a data cell is represented by the data row template when
			// no styles exist, or else by whatever m_builtEditorDictionary maps its parent row to.
			if( element is DataCell && columnsCountIsZero )
			{
				if( element.ParentGrid.DataRowTemplateStyles.Count == 0 )
					tooltipObject = element.ParentGrid.DataRowTemplate;
				else
					tooltipObject = m_builtEditorDictionary[ ( ( Cell )element ).ParentRow ] as IComponent;
			}
			else if( element is Cell && columnsCountIsZero )
			{
				tooltipObject = (Row)m_builtEditorDictionary[ ( ( Cell )element ).ParentRow ];
			}
			else if( isBuiltElement )
			{
				// Built elements are mapped back through m_builtEditorDictionary. A missing entry
				// or a non-GridElement value gives null, which leads to the deleted-component
				// branch.
				tooltipObject = m_builtEditorDictionary[ element ] as GridElement;
			}

			// A cell or empty section row with no registered component gets an explanatory notice.
			// Any other element in that state leaves the previous tooltip text unchanged.
			if( tooltipObject == null || !GridElementComponentExist( tooltipObject ) )
			{
				if( element is Cell )
				{
					// The data-row-template notice is chosen when the data cell's mapped parent
					// row is no longer a designer component. Otherwise the cell itself is reported
					// as deleted.
					if( element is DataCell && !GridElementComponentExist( (IComponent)m_builtEditorDictionary[ ((DataCell)element).ParentRow ] ) )
					{
						m_gridToolTip.SetToolTip( this.IDEGridControl, "The data row template component has been deleted and will not be persisted." + Environment.NewLine
							+ "Use the grid's \"Restore DataRowTemplate component\" verb to restore it." + Environment.NewLine 
							+ "Clicking in a deleted DataRowTemplate component will select the grid or the data row " + Environment.NewLine
							+ "style if applicable but not the row." );
					}
					else
					{
						m_gridToolTip.SetToolTip( this.IDEGridControl, "This cell component has been deleted and will not be persisted." + Environment.NewLine 
							+ "Use the containing row's \"Restore cell components\" verb to restore it." + Environment.NewLine 
							+  "Clicking in a deleted cell component will select its containing row and not the cell." );
					}
				}
				else if( element is EmptySectionRow )
				{
					String elementDescription = this.GetRowDescription( (Row)element );
					m_gridToolTip.SetToolTip( this.IDEGridControl, elementDescription + " section." + Environment.NewLine 
							+ "Drop a row here to add it to this section." + Environment.NewLine 
							+  "You can hide/show the empty sections by using the verb in the property grid.");
				}
			}
			else
			{
				// The display name is the text after the last dot, with a trailing "Editor"
				// removed. For example, "A.B.DataRowEditor" becomes "DataRowEditor" and then
				// "DataRow", which selects the matching case below.
				String componentName = tooltipObject.ToString();
				int lastDot = componentName.LastIndexOf( "." );
				if( lastDot > 0 )
					componentName = componentName.Remove( 0, lastDot + 1 );

				// Remove the word "Editor" from the name, because the user will not understand it. It 
				// confuses him.
				if( componentName.EndsWith( "Editor" ) )
					componentName = componentName.Remove( componentName.Length - "Editor" .Length, "Editor".Length );

				// Only sited components get a description. An unsited one clears the tooltip.
				if( tooltipObject.Site != null )
				{
					String tooltip = "[" + tooltipObject.Site.Name + "]" + Environment.NewLine;
				
					switch( componentName )
					{
						case "DataCell":
							tooltip += "The " + componentName + " is used to display data retrieved from a data source." + Environment.NewLine + "You can: " + Environment.NewLine + "  • Select it to change its properties" + Environment.NewLine + Environment.NewLine + "Note that deleting a " + componentName + " will only prevent it from being persisted.";
							break;
						case "ValueCell":
							tooltip += "The " + componentName + " is used to display unbound data." + Environment.NewLine + "You can: " + Environment.NewLine + "  • Select it to change its properties" + Environment.NewLine + "  • Change its content by setting its Value property" + Environment.NewLine + Environment.NewLine + "Note that deleting a " + componentName + " will only prevent it from being persisted.";
							break;
						case "ColumnManagerCell":
							tooltip += "The " + componentName + " is used to manage the columns in the grid." + Environment.NewLine + "You can: " + Environment.NewLine + "  • Change its position in the row to change the position of its corresponding column" + Environment.NewLine + "  • Click it to change its corresponding column's sort direction" + Environment.NewLine + "  • Using the glyph, select it to change its properties" + Environment.NewLine + "  • Using the glyph, select its corresponding column to change its properties" + Environment.NewLine + "  • Resize it to change the width of its corresponding column" + Environment.NewLine + Environment.NewLine + "Note that deleting a " + componentName + " will only prevent it from being persisted.";
							break;
						case "InsertionCell":
							tooltip += "You can : " + Environment.NewLine + "  • Select it to change its properties" + Environment.NewLine + Environment.NewLine + "Note that deleting a " + componentName + " will only prevent it from being persisted.";
							break;
						case "DataRow":
							tooltip += "The " + componentName + " is used to display the data retrieved from a data source." + Environment.NewLine + "You can: " + Environment.NewLine + "  • Resize it using its RowSelector" + Environment.NewLine + "  • Select it to change its properties" + Environment.NewLine + Environment.NewLine + "Note that the DataRow is a template that will be used to create " + Environment.NewLine + "all the data rows in the grid.";
							break;
						case "ValueRow":
							tooltip += "The " + componentName + " contains a cell for each column in the grid." + Environment.NewLine + "You can: " + Environment.NewLine + "  • Resize it using its RowSelector" + Environment.NewLine + "  • Select it to change its properties" + Environment.NewLine + "  • Move it to a different location using drag and drop";
							break;
						case "TextRow":
							tooltip += "The " + componentName + " does not contain cells and only displays text." + Environment.NewLine + "You can: " + Environment.NewLine + "  • Resize it using its RowSelector" + Environment.NewLine + "  • Select it to change its properties" + Environment.NewLine + "  • Change the text displayed using the Text property" + Environment.NewLine + "  • Move it to a different location using drag and drop";
							break;
						case "ColumnManagerRow":
							tooltip += "The " + componentName + " manages the columns in the grid." + Environment.NewLine + "You can: " + Environment.NewLine + "  • Move and resize it using its RowSelector" + Environment.NewLine + "  • Select it to change its properties" + Environment.NewLine + "  • Move columns using drag and drop" + Environment.NewLine + "  • Resize and delete columns" + Environment.NewLine + "  • Change column sort directions";
							break;
						case "GroupManagerRow":
							tooltip += "The " + componentName + " manages the groups in the grid." + Environment.NewLine + "You can: " + Environment.NewLine + "  • Resize it using its RowSelector" + Environment.NewLine + "  • Select it to change its properties" + Environment.NewLine + "  • Expand or collapse the group";
							break;
						case "GroupByRow":
							tooltip += "The " + componentName + " manages the groups in the grid." + Environment.NewLine + "You can: " + Environment.NewLine + "  • Drag and drop ColumnManagerCells into it to create new groups" + Environment.NewLine + "  • Move the cells in the row to reorder existing groups" + Environment.NewLine + "  • Remove groups by drag and dropping a cell into the body of the grid" + Environment.NewLine + "  • Select it to change its properties" + Environment.NewLine + "  • Move it to a different location using drag and drop";
							break;
						case "InsertionRow":
							tooltip += "The " + componentName + " is used to insert new data rows into the grid." + Environment.NewLine + "You can: " + Environment.NewLine + "  • Resize it using its RowSelector" + Environment.NewLine + "  • Select it to change its properties" + Environment.NewLine + "  • Move it to a different location using drag and drop";
							break;
						case "VisualGridElementStyle":
							tooltip += "The DataRowTemplateStyle is used to provide data rows with alternating styles." + Environment.NewLine + "Each DataRowTemplateStyle will be applied one after the other repeatedly to " + Environment.NewLine + "each data row added to the grid." + Environment.NewLine + Environment.NewLine + "If one of the properties common to both the DataRowTemplateStyle and the " + Environment.NewLine + "DataRowTemplate, for example BackColor, is set on both, " + Environment.NewLine + "the DataRowTemplate's property will be used.";
							break;
						case "Group":
							tooltip += "The " + componentName + " groups data rows in the grid." + Environment.NewLine + "You can : " + Environment.NewLine + "  • Move it using its margin" + Environment.NewLine + "  • Select it to change its properties" + Environment.NewLine + "  • Expand or collapse it using its GroupManagerRow (when available)";
							break;
						case "RowSelectorPane":
							tooltip += "The " + componentName + " contains the RowSelectors which manage the rows in the grid." + Environment.NewLine + "You can : " + Environment.NewLine + "  • Select, move and resize each row using its corresponding RowSelector" + Environment.NewLine + "  • Select it to change its properties" + Environment.NewLine + "  • Hide it by setting its Visible property to false ";
							break;
						case "DetailGrid":
							tooltip += "The " + componentName + " is used to display detail data in a hierarchical master/detail grid." + Environment.NewLine + "You can: " + Environment.NewLine + "  • Add rows, columns or other detail grids to it" + Environment.NewLine + "  • Select it using its margin" + Environment.NewLine + "  • Select its elements to change their properties" + Environment.NewLine + "  • Expand or collapse it using its parent DataRow" + Environment.NewLine + Environment.NewLine + "Note that deleting a " + componentName + " will also delete its child elements."; 
							break;
						default:
							// For names not listed above, the whole text is replaced by the bare
							// site name, without brackets.
							tooltip = tooltipObject.Site.Name;
							break;
					}
					
					m_gridToolTip.SetToolTip( this.IDEGridControl, tooltip );
				}
				else
				{
					m_gridToolTip.SetToolTip( this.IDEGridControl, "" );
				}
			}
		}
		
		/// <summary>
		/// Sets the IDE grid's tooltip text directly, bypassing the component lookup above.
		/// </summary>
		public void SetTooltip( string tooltip )
		{
			m_gridToolTip.SetToolTip( this.IDEGridControl, tooltip );
		}

		/// <summary>
		/// Shows the menu at the current mouse position, converted from screen coordinates to the
		/// IDE grid's client coordinates.
		/// </summary>
		public void ShowContextMenu( ContextMenu menu )
		{
			menu.Show( this.IDEGridControl, this.IDEGridControl.PointToClient( Control.MousePosition ) );
		}
				
		#endregion Methods

	}

	#endregion
}
