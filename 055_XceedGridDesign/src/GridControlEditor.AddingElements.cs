/*
 * Keeps a design-time preview grid (IDEGridControl) in step with the grid being designed
 * (PersistedGridControl). Each preview element is recorded as a key in one of two dictionaries,
 * with its persisted element as the value: m_templateEditorDictionary holds templates (detail
 * grids, group templates, rows, styles), and m_builtEditorDictionary holds built preview groups
 * mapped to their persisted group templates. The Attach* methods place a newly added persisted
 * component according to the current selection. They then create its preview counterpart through
 * the matching Add* method and call Build(true). Other methods fill the preview with placeholder
 * data rows and empty-section rows, reapply style sheets, and rebind both dictionaries after the
 * group structure changes.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Xceed.Grid;
using Xceed.Grid.Collections;
using Xceed.UI;



namespace Xceed.Grid.Design

{  
   internal partial class GridControlEditor : ThemedControl
   {
      #region PROTECTED METHODS

      /// <summary>
      /// Clears m_loadCompleted and loads the preview grid right away, unless the designer host is
      /// still loading, in which case this method loads nothing.
      /// </summary>
      protected override void OnCreateControl()
      {
         base.OnCreateControl();

         m_loadCompleted = false;

         if( !m_designerHost.Loading )
            LoadIDEGrid();
      }

      #endregion PROTECTED METHODS
      #region PUBLIC METHODS

      /// <summary>
      /// Does nothing when no menu command service is available.
      /// </summary>
      public void ShowContextMenu()
      {
         if( m_menuCommandService != null )
         {
            // Cursor.Position is in screen coordinates, which is what ShowContextMenu takes.
            Point cursorPosition = Cursor.Position;
            m_menuCommandService.ShowContextMenu( MenuCommands.SelectionMenu, cursorPosition.X, cursorPosition.Y );
         }
      }

      /// <summary>
      /// Rebinds group templates depth-first, walking child detail grids from last to first before
      /// this grid. The master preview grid is paired with the persisted root grid
      /// (PersistedGridControl.RowSelectorPane.ParentGrid). Any other preview detail grid is paired
      /// with the component that GetComponentOfEditor returns for it.
      /// </summary>
      private void RedefineGroupTemplates( DetailGrid ideDetailGridTemplate )
      {
         for( int i = ideDetailGridTemplate.DetailGridTemplates.Count - 1; i >= 0; i-- )
            this.RedefineGroupTemplates( ideDetailGridTemplate.DetailGridTemplates[ i ] );

         if( this.IsMasterGrid( ideDetailGridTemplate ) )
            this.RedefineGroupTemplates( ideDetailGridTemplate, this.PersistedGridControl.RowSelectorPane.ParentGrid );
         else
            this.RedefineGroupTemplates( ideDetailGridTemplate, this.GetComponentOfEditor( ideDetailGridTemplate ) as DetailGrid );
      }

      /// <summary>
      /// For each persisted group template, drops the stale entries in both dictionaries that point
      /// to it, then rebinds by position. The preview group template at index Level is paired with
      /// it, and each of its header and footer rows is paired index by index. The preview template
      /// therefore needs at least as many header and footer rows as the persisted one, or the
      /// indexing throws.
      /// </summary>
      private void RedefineGroupTemplates( DetailGrid ideDetailGridTemplate, DetailGrid persistedDetailGridTemplate )
      {
         Group ideGroupTemplate = null;

         // Is it a GroupTemplate?
         foreach( Group persistedGroupTemplate in persistedDetailGridTemplate.GroupTemplates )
         {
            // Linear search for the entry whose value is this persisted template; its key is the
            // preview group currently bound to it.
            IDictionaryEnumerator de = m_templateEditorDictionary.GetEnumerator();

            // Find the right reference in the dictionary.
            while( de.MoveNext() )
            {
               if( de.Value == persistedGroupTemplate )
               {
                  // The dictionary is changed while this enumerator is live, so the search breaks
                  // right after the removals and never calls MoveNext on the same enumerator
                  // again.
                  ideGroupTemplate = ( Group )de.Key;

                  // Remove existing row templates bound to visual IDE GroupTemplates (we will then create new references).
                  foreach( Row ideRowHeaderTemplate in ideGroupTemplate.HeaderRows )
                     m_templateEditorDictionary.Remove( ideRowHeaderTemplate );

                  foreach( Row ideRowFooterTemplate in ideGroupTemplate.FooterRows )
                     m_templateEditorDictionary.Remove( ideRowFooterTemplate );

                  // We create fresh bounding for GroupTemplates.
                  m_templateEditorDictionary.Remove( ideGroupTemplate );

                  // We are done here.
                  break;
               }
            }

            // Is it a built group?
            de = m_builtEditorDictionary.GetEnumerator();

            // Find the right reference in the dictionary.
            while( de.MoveNext() )
            {
               // Same search in the built-group dictionary. The built group's header and footer
               // rows are removed from the template dictionary, because that is where rows are
               // registered.
               if( de.Value == persistedGroupTemplate )
               {
                  Group ideGroupBuilt = ( Group )de.Key;

                  // Remove existing row templates bound to visual IDE GroupTemplates (we will then create new references).
                  foreach( Row templateRow in ideGroupBuilt.HeaderRows )
                     m_templateEditorDictionary.Remove( templateRow );

                  foreach( Row templateRow in ideGroupBuilt.FooterRows )
                     m_templateEditorDictionary.Remove( templateRow );

                  // We create fresh bounding for GroupTemplates.
                  m_builtEditorDictionary.Remove( de.Key );

                  // We are done here.
                  break;
               }
            }

            // The persisted Level indexes the preview GroupTemplates, so the two lists must be in
            // the same order. For example, a persisted template at Level 1 pairs with preview
            // GroupTemplates[1], and its second header row pairs with that template's
            // HeaderRows[1].
            int rowTemplateIndex = 0;

            // Bind persisted templates to visual components.
            ideGroupTemplate = ideDetailGridTemplate.GroupTemplates[ persistedGroupTemplate.Level ];

            // Indexer assignment overwrites any existing entry, unlike
            // AddToTemplateEditorDictionary, which uses Add.
            foreach( Row rowHeaderTemplate in persistedGroupTemplate.HeaderRows )
            {
               // Load visual IDE template.
               m_templateEditorDictionary[ ideGroupTemplate.HeaderRows[ rowTemplateIndex ] ] = rowHeaderTemplate;
               rowTemplateIndex++;
            }

            // Restarts the parallel index for the footer rows.
            rowTemplateIndex = 0;

            foreach( Row rowFooterTemplate in persistedGroupTemplate.FooterRows )
            {
               // Load visual IDE template.
               m_templateEditorDictionary[ ideGroupTemplate.FooterRows[ rowTemplateIndex ] ] = rowFooterTemplate;
               rowTemplateIndex++;
            }

            // Load visual IDE template.
            m_templateEditorDictionary[ ideGroupTemplate ] = persistedGroupTemplate;
         }
      }

      /// <summary>
      /// Recurses only into the detail grids of the last preview data row, the one whose detail
      /// grids AddAllDataRows leaves visible. It then rebinds this grid's built groups, pairing it
      /// with a persisted grid the same way RedefineGroupTemplates does.
      /// </summary>
      private void RedefineBuiltGroups( DetailGrid ideDetailGrid )
      {
         DataRow ideDataRow = null;

         if( ideDetailGrid.DataRows.Count > 0 )
            ideDataRow = ideDetailGrid.DataRows[ ideDetailGrid.DataRows.Count - 1 ];

         if( ideDataRow != null )
         {
            // Children are handled before their parent, walking from last to first.
            for( int i = ideDataRow.DetailGrids.Count - 1; i >= 0; i-- )
               this.RedefineBuiltGroups( ideDataRow.DetailGrids[ i ] );
         }

         if( this.IsMasterGrid( ideDetailGrid ) )
            this.RedefineBuiltGroups( ideDetailGrid, this.PersistedGridControl.RowSelectorPane.ParentGrid );
         else
            this.RedefineBuiltGroups( ideDetailGrid, this.GetComponentOfEditor( ideDetailGrid ) as DetailGrid );
      }

      /// <summary>
      /// Follows only the first-child chain of built groups and pairs the group at depth n with
      /// persisted GroupTemplates[n]. For example, built group A whose Groups[0] is B, and B has no
      /// children: A maps to template 0, B to template 1, and the loop stops. The persisted grid
      /// needs at least as many templates as the chain is deep. With no built groups, nothing is
      /// written.
      /// </summary>
      private void RedefineBuiltGroups( DetailGrid ideDetailGrid, DetailGrid persistedDetailGridTemplate )
      {
         if( ideDetailGrid.Groups.Count > 0 )
         {
            Group ideGroupBuilt = ideDetailGrid.Groups[ 0 ];
            int level = 0;

            do
            {
               // We make use of the existing list of grouptemplate, because otherwise we wqoudl have to create a copy of every single
               // parameter in every built group.
               m_builtEditorDictionary[ ideGroupBuilt ] = persistedDetailGridTemplate.GroupTemplates[ level ];

               level++;

               if( ideGroupBuilt.Groups.Count > 0 )
                  ideGroupBuilt = ideGroupBuilt.Groups[ 0 ];
               else
                  ideGroupBuilt = null;
            }
            while( ideGroupBuilt != null );
         }
      }

      /// <summary>
      /// Rebuilds both dictionaries from the root preview grid, built groups first and group
      /// templates second.
      /// </summary>
      public void SynchronizeDesignGroupTemplates()
      {
         this.RedefineBuiltGroups( this.IDEGridControl.RowSelectorPane.ParentGrid );
         this.RedefineGroupTemplates( this.IDEGridControl.RowSelectorPane.ParentGrid);
      }

      #endregion PUBLIC METHODS
      #region PRIVATE METHODS

      /// <summary>
      /// IDictionary.Add throws when the key is already present, so each preview element can be
      /// registered only once through this path.
      /// </summary>
      private void AddToBuiltEditorDictionary( object key, object val )
      {
         m_builtEditorDictionary.Add( key, val );
      }

      /// <summary>
      /// Same duplicate rule as the built-group dictionary. The Add* methods avoid duplicates by
      /// returning an existing editor first.
      /// </summary>
      private void AddToTemplateEditorDictionary( object key, object val )
      {
         m_templateEditorDictionary.Add( key, val );
      }

      /// <summary>
      /// Adds Max(style count, 1) placeholder data rows to the master preview. For example, with 3
      /// styles tempCount runs 3, 2, 1. The rows added at 3 and 2 have their detail grids hidden,
      /// and the row added at 1 is the last row and keeps its detail grids. With no styles, a
      /// single row is added.
      /// </summary>
      private void AddAllDataRows()
      {
         // We do it until the System.Math.Max(DataRowTemplateStyle.Count, 1) is down to 1 (we want to add at least one master row to show it).
         for( int tempCount = System.Math.Max( this.PersistedGridControl.DataRowTemplateStyles.Count, 1 ) ; tempCount > 0; tempCount-- )
         {
            // Preview rows are made non-current and non-selectable.
            DataRow masterDataRow = this.IDEGridControl.DataRows.AddNew();
            masterDataRow.CanBeCurrent = false;
            masterDataRow.CanBeSelected = false;

            // Add dummy text to empty row so that we know it's a row. Note that this will desapear as
            // soon as a new column or data is added.
            if( this.PersistedGridControl.Columns.Count == 0 )
            {
               // Only when the persisted grid has no columns; the label tells whether styles
               // exist.
               if( this.PersistedGridControl.DataRowTemplateStyles.Count > 0 )
                  ( ( CellRow )masterDataRow ).Cells[ 0 ].Value = "Data row template style (no data)";
               else
                  ( ( CellRow )masterDataRow ).Cells[ 0 ].Value = "Data row template (no data)";
            }

            ( ( CellRow )masterDataRow ).EndEdit();

            // Hide all but one detail grids and corresponding header rows (otherwise it's too crowdy).
            if( tempCount != 1 )
            {
               foreach( DetailGrid detailGrid in masterDataRow.DetailGrids )
                  detailGrid.Visible = false;
            }

            // Registers this editor's handlers on the new row.
            this.SubscribeToRowEvents( masterDataRow, true );


         }

         // Only the last row keeps visible detail grids, so only those are filled. The foreach
         // casts each of them to DetailGridEditor and throws if one is another kind of DetailGrid.
         int detailIndex = this.IDEGridControl.DataRows.Count - 1;
         foreach( DetailGridEditor detailGridEditor in this.IDEGridControl.DataRows[ detailIndex ].DetailGrids )
            AddAllDataRows( detailGridEditor );

      }

      /// <summary>
      /// Detail-level counterpart of AddAllDataRows and recursive through the same last-row rule. A
      /// null grid is ignored. The no-column test reads the persisted template's columns, not the
      /// preview's.
      /// </summary>
      private void AddAllDataRows( DetailGridEditor topDetailGrid )
      {
         if( topDetailGrid != null )
         {
            // We do it until the System.Math.Max(DataRowTemplateStyle.Count, 1) is down to 1 (we want to add at least one row).
            for( int tempCount = System.Math.Max( topDetailGrid.DataRowTemplateStyles.Count, 1 ) ; tempCount > 0; tempCount-- )
            {
               DataRow detailDataRow = topDetailGrid.DataRows.AddNew();
               detailDataRow.CanBeCurrent = false;
               detailDataRow.CanBeSelected = false;

               // Add dummy text to empty row so that we know it's a row. Note that this will desapear as
               // soon as a new column or data is added.
               if( topDetailGrid.PersistedDetailGridTemplate.Columns.Count == 0 )
               {
                  if( topDetailGrid.DataRowTemplateStyles.Count > 0 )
                     ( ( CellRow )detailDataRow ).Cells[ 0 ].Value = "Data row template style (no data)";
                  else
                     ( ( CellRow )detailDataRow ).Cells[ 0 ].Value = "Data row template (no data)";
               }

               ( ( CellRow )detailDataRow ).EndEdit();

               // Hide all but one detail grids and corresponding header rows (otherwise it's too crowdy).
               if( tempCount != 1 )
               {
                  foreach( DetailGrid detailGrid in detailDataRow.DetailGrids )
                     detailGrid.Visible = false;
               }

               this.SubscribeToRowEvents( detailDataRow, true );


            }
            // DataRows cannot be empty here, since the loop above always adds at least one row.
            int detailIndex = topDetailGrid.DataRows.Count - 1;

            foreach( DetailGridEditor detailGridEditor in topDetailGrid.DataRows[ detailIndex ].DetailGrids )
               AddAllDataRows( detailGridEditor );
         }
      }

      /// <summary>
      /// Works children first: each detail grid template is handled before the grid control itself.
      /// For each grid, its current data row template styles are removed from the designer
      /// container, the style sheet is applied, and the styles present afterwards are added back,
      /// so the container tracks the style list that results from the sheet. A null transaction is
      /// rejected, although the transaction is otherwise only passed down.
      /// </summary>
      private void ApplyPersistedStyleSheet( DesignerTransaction trans, IContainer container, GridControl gridControl, StyleSheet styleSheet )
      {

         if( trans == null )
            throw new ArgumentNullException( "trans" );

         // WARNING: except for StyleSheet and DataRowStyles, do not add any other styling element, otherwise, it might kill some flexibility in persisted style (for example, adding persisted formatrules).
         // Attach GridControl styles and also his detail grids.
         // Recalculate the list of visual and persisted DataRowTemplateStyles.
         foreach( DetailGrid detailGrid in gridControl.DetailGridTemplates )
            this.ApplyPersistedStyleSheet( trans, container, detailGrid, styleSheet );

         // Walks from last to first while removing.
         for( int i = gridControl.DataRowTemplateStyles.Count - 1; i >= 0; i-- )
            container.Remove( gridControl.DataRowTemplateStyles[ i ] );

         gridControl.ApplyStyleSheet( styleSheet );

         // Reads the list again after ApplyStyleSheet, since applying the sheet can change which
         // styles the grid holds.
         foreach( VisualGridElementStyle ideStyle in gridControl.DataRowTemplateStyles )
            container.Add( ideStyle );
      }

      /// <summary>
      /// Detail-grid counterpart with the same order: nested detail grids first, then remove, apply
      /// and re-add this grid's styles.
      /// </summary>
      private void ApplyPersistedStyleSheet( DesignerTransaction trans, IContainer container, DetailGrid detailGrid, StyleSheet styleSheet )
      {
         if( trans == null )
            throw new ArgumentNullException( "trans" );

         // Attach DetailGridEditor styles and also his detail grids.
         // Recalculate the list of visual and persisted DataRowTemplateStyles.
         foreach( DetailGrid recursiveDetailGrid in detailGrid.DetailGridTemplates )
            this.ApplyPersistedStyleSheet( trans, container, recursiveDetailGrid, styleSheet );

         for( int i = detailGrid.DataRowTemplateStyles.Count - 1; i >= 0; i-- )
            container.Remove( detailGrid.DataRowTemplateStyles[ i ] );

         detailGrid.ApplyStyleSheet( styleSheet );

         foreach( VisualGridElementStyle ideStyle in detailGrid.DataRowTemplateStyles )
            container.Add( ideStyle );
      }

      /// <summary>
      /// Preview-only variant. It applies the sheet children first, with no container bookkeeping
      /// and no transaction.
      /// </summary>
      private void ApplyIDEStyleSheet( GridControl gridControl, StyleSheet styleSheet )
      {
         foreach( DetailGrid detailGrid in gridControl.DetailGridTemplates )
            this.ApplyIDEStyleSheet( detailGrid, styleSheet );

         gridControl.ApplyStyleSheet( styleSheet );
      }

      /// <summary>
      /// Recurses through nested detail grid templates before applying the sheet to this grid.
      /// </summary>
      private void ApplyIDEStyleSheet( DetailGrid detailGrid, StyleSheet styleSheet )
      {
         foreach( DetailGrid recursiveDetailGrid in detailGrid.DetailGridTemplates )
            this.ApplyIDEStyleSheet( recursiveDetailGrid, styleSheet );

         detailGrid.ApplyStyleSheet( styleSheet );
      }

      /// <summary>
      /// Refreshes placeholder rows in every master section in top-to-bottom order. It then visits
      /// the first-child chain of built groups, then the detail grids of the last data row
      /// recursively, and finally resizes the preview to fit.
      /// </summary>
      public void UpdateEmptySections()
      {
         UpdateEmptySections( this.IDEGridControl.FixedHeaderRows );
         UpdateEmptySections( this.IDEGridControl.HeaderRows );

         // Only Groups[0] is followed at each level, matching the chain RedefineBuiltGroups binds.
         Group rootGroup = null;
         if( this.IDEGridControl.Groups.Count > 0 )
            rootGroup = this.IDEGridControl.Groups[ 0 ];

         while( rootGroup != null )
         {
            this.UpdateEmptySections( rootGroup.HeaderRows );
            this.UpdateEmptySections( rootGroup.FooterRows );

            if( rootGroup.Groups.Count > 0 )
               rootGroup = rootGroup.Groups[ 0 ];
            else
               rootGroup = null;
         }

         this.UpdateEmptySections( this.IDEGridControl.FooterRows );
         this.UpdateEmptySections( this.IDEGridControl.FixedFooterRows );

         // Only the last row's detail grids are visible in the preview, so only they are
         // refreshed.
         if( this.IDEGridControl.DataRows.Count > 0 )
         {
            int index = this.IDEGridControl.DataRows.Count - 1;
            for( int i = this.IDEGridControl.DataRows[ index ].DetailGrids.Count - 1; i >= 0; i-- )
               this.UpdateEmptyDetailSections( this.IDEGridControl.DataRows[ index ].DetailGrids[ i ] );
         }

         this.ResizeInGridControl();
      }

      /// <summary>
      /// For the master grid, the control's fixed header and fixed footer sections are refreshed
      /// here too. Then the grid's built-group chain, its header and footer rows, and the detail
      /// grids of its last data row are refreshed recursively.
      /// </summary>
      private void UpdateEmptyDetailSections( DetailGrid ideDetailGrid )
      {
         if( this.IsMasterGrid( ideDetailGrid ) )
         {
            this.UpdateEmptySections( this.IDEGridControl.FixedHeaderRows );
            this.UpdateEmptySections( this.IDEGridControl.FixedFooterRows );
         }

         Group rootGroup = null;
         if( ideDetailGrid.Groups.Count > 0 )
            rootGroup = ideDetailGrid.Groups[ 0 ];

         while( rootGroup != null )
         {
            this.UpdateEmptySections( rootGroup.HeaderRows );
            this.UpdateEmptySections( rootGroup.FooterRows );

            if( rootGroup.Groups.Count > 0 )
               rootGroup = rootGroup.Groups[ 0 ];
            else
               rootGroup = null;
         }

         this.UpdateEmptySections( ideDetailGrid.HeaderRows );
         this.UpdateEmptySections( ideDetailGrid.FooterRows );

         if( ideDetailGrid.DataRows.Count > 0 )
         {
            int index = ideDetailGrid.DataRows.Count - 1;
            for( int i = ideDetailGrid.DataRows[ index ].DetailGrids.Count - 1; i >= 0; i-- )
               UpdateEmptyDetailSections( ideDetailGrid.DataRows[ index ].DetailGrids[ i ] );
         }
      }

      /// <summary>
      /// Three cases. If placeholders are shown and the section is empty, one EmptySectionRow is
      /// added. If placeholders are hidden, or the section holds more than one row, every
      /// placeholder is removed; for example, a placeholder plus one real row gives Count 2, so the
      /// placeholder goes and the real row stays. A section holding exactly one row while
      /// placeholders are shown is left as it is.
      /// </summary>
      private void UpdateEmptySections( RowList rowList )
      {
         if( rowList == null )
            throw new ArgumentNullException( "rowList" );

         // Manage empty header and footer sections.
         if( this.EmptySectionsVisible && rowList.Count == 0 )
         {
            EmptySectionRow emptyRow = new EmptySectionRow();
            emptyRow.MouseEnter += new EventHandler( this.GridElement_MouseEnter );
            emptyRow.MouseLeave += new EventHandler( this.GridElement_MouseLeave );

            rowList.Add( emptyRow );

            // The text is set after the row is added, so GetRowDescription sees the row already in
            // its list. It is upper-cased with the invariant culture so the label does not change
            // with the user's locale.
            emptyRow.Text = this.GetRowDescription( emptyRow ).ToUpper( CultureInfo.InvariantCulture );
         }
         else if( !this.EmptySectionsVisible || rowList.Count > 1 )
         {
            // Walks from last to first so removing a row does not shift indexes still to be
            // visited.
            for( int i = rowList.Count - 1; i >= 0; i-- )
            {
               EmptySectionRow emptyRow = rowList[ i ] as EmptySectionRow;
               if( emptyRow != null )
               {
                  // Removing a new delegate instance works because delegate removal matches by
                  // target and method.
                  emptyRow.MouseEnter -= new EventHandler( this.GridElement_MouseEnter );
                  emptyRow.MouseLeave -= new EventHandler( this.GridElement_MouseLeave );

                  emptyRow.Remove();
               }
            }
         }
      }

      /// <summary>
      /// A delayed request hooks Application.Idle only once. Any further delayed requests before
      /// the idle event are merged into the single pending update. An immediate request runs now,
      /// and it also cancels a pending idle hook, because the handler unhooks first.
      /// </summary>
      private void UpdateGrouping( bool delayed )
      {
         if( delayed )
         {
            if( m_delayedUpdateGroupingHandler == null )
            {
               m_delayedUpdateGroupingHandler = new EventHandler( this.m_delayedUpdateGrouping_Idle );
               Application.Idle += m_delayedUpdateGroupingHandler;
            }
         }
         else
            m_delayedUpdateGrouping_Idle( null, EventArgs.Empty );
      }

      /// <summary>
      /// Unhooks itself before working, so each idle subscription runs at most once. Nothing is
      /// updated when there is no persisted grid. Invalid group-by settings are checked before the
      /// preview regroups.
      /// </summary>
      private void m_delayedUpdateGrouping_Idle( object sender, EventArgs e )
      {
         if( m_delayedUpdateGroupingHandler != null )
         {
            Application.Idle -= m_delayedUpdateGroupingHandler;
            m_delayedUpdateGroupingHandler = null;
         }

         if( this.PersistedGridControl == null )
            return;

         this.CheckInvalidGroupBy();

         this.IDEGridControl.UpdateGrouping();
      }

      /// <summary>
      /// Returns the existing editor if this persisted detail grid already has one. Otherwise its
      /// parent editor is looked up; when the parent has no DetailGridEditor (the master grid), the
      /// master preview root grid is used. The new editor gets an empty detail column, is added
      /// under that parent, registered, and then has its data row component updated.
      /// </summary>
      private DetailGridEditor AddDetailGridEditor( DetailGrid newPersistedDetailGrid )
      {
         DetailGridEditor newEditorDetailGrid = this.GetTemplateEditorOf( newPersistedDetailGrid ) as DetailGridEditor;

         if( newEditorDetailGrid != null )
            return newEditorDetailGrid;

         DetailGrid parentEditorDetailGrid = this.GetTemplateEditorOf( newPersistedDetailGrid.ParentGrid ) as DetailGridEditor;

         // The DetailGrid is in the master RowSelectorPane (the DetailGrid is still a Persisted object, not recognized yet in the IDE).
         if( parentEditorDetailGrid == null )
            parentEditorDetailGrid = ( ( GridElement )this.IDEGridControl.RowSelectorPane ).ParentGrid;

         newEditorDetailGrid = new DetailGridEditor( newPersistedDetailGrid );

         this.CreateEmptyDetailColumn( newEditorDetailGrid, false );

         // Add the DetailGridEditor to the grid.
         parentEditorDetailGrid.DetailGridTemplates.Add( newEditorDetailGrid );

         this.AddToTemplateEditorDictionary( newEditorDetailGrid, newPersistedDetailGrid );
         this.UpdateDataRowComponent( newPersistedDetailGrid, newEditorDetailGrid, false, false );

         return newEditorDetailGrid;
      }

      /// <summary>
      /// Returns the existing editor if one is registered. A new GroupEditor is hooked to
      /// side-margin width and collapse changes and gets the persisted properties copied onto it
      /// and its side margin. Its insertion point depends on whether a parent group editor is
      /// given, and otherwise on whether the group's grid is the master grid.
      /// </summary>
      private GroupEditor AddGroupEditor( GroupEditor parentGroupTemplateEditor, Group persistedGroupTemplate )
      {
         GroupEditor newGroupTemplate = this.GetTemplateEditorOf( persistedGroupTemplate ) as GroupEditor;

         if( newGroupTemplate != null )
            return newGroupTemplate;

         newGroupTemplate = new GroupEditor( persistedGroupTemplate );
         int parentGroupIndex = -1;

         newGroupTemplate.SideMargin.WidthChanged += new EventHandler( this.GroupMargin_WidthChanged );
         newGroupTemplate.CollapsedChanged += new EventHandler( this.builtGroup_CollapsedChanged );

         this.CopyComponentProperties( persistedGroupTemplate, newGroupTemplate );
         this.CopyComponentProperties( persistedGroupTemplate.SideMargin, newGroupTemplate.SideMargin );

         // Inserts right after the parent level. For example, a parent at Level 1 puts the new
         // template at index 2.
         if( parentGroupTemplateEditor != null )
         {
            parentGroupIndex = parentGroupTemplateEditor.Level;

            // There is a recursive GroupTemplate above, insert just above (the lightest level). Level is zero-based, index is not!
            parentGroupTemplateEditor.ParentGrid.GroupTemplates.Insert( parentGroupIndex + 1, newGroupTemplate );
         }
         else if( this.IsMasterGrid( persistedGroupTemplate.ParentGrid ) )
            this.IDEGridControl.GroupTemplates.Insert( 0, newGroupTemplate ); // No recursive GroupTemplate above.
         else
            ( this.GetTemplateEditorOf( persistedGroupTemplate.ParentGrid ) as DetailGrid ).GroupTemplates.Insert( 0, newGroupTemplate );

         this.AddToTemplateEditorDictionary( newGroupTemplate, persistedGroupTemplate );

         return newGroupTemplate;
      }

      /// <summary>
      /// index -1 appends, and any value from -1 to Count is accepted. An existing editor for the
      /// persisted row is returned unchanged. ColumnManagerRow and GroupByRow get dedicated design
      /// rows. Any other type is created through a constructor that takes a DesignRowSelector, and
      /// Activator throws if that type has none.
      /// </summary>
      private Row AddRowEditor( int index, RowList destinationRowList, Row persistedRow )
      {
         if( destinationRowList == null )
            throw new ArgumentNullException( "destinationRowList" );

         if( index < -1 || index > destinationRowList.Count )
            throw new ArgumentOutOfRangeException( "index", index, "index must be between -1 and destinationRowList.Count." );

         Row newRow = this.GetTemplateEditorOf( persistedRow ) as Row;

         if( newRow != null )
            return newRow;

         if( persistedRow is ColumnManagerRow )
            newRow = new ColumnManagerRowEditor();
         else
         if( persistedRow is GroupByRow )
            newRow = new DesignGroupByRow();
         else
            newRow = Activator.CreateInstance( persistedRow.GetType(), new object[] { new DesignRowSelector() } ) as Row;

         // Copies the row's own properties and then its row selector's, so the new row mirrors the
         // persisted one.
         this.CopyComponentProperties( persistedRow, newRow );
         this.CopyComponentProperties( persistedRow.RowSelector, newRow.RowSelector );

         newRow.CanBeCurrent = false;
         newRow.CanBeSelected = false;

         this.SubscribeToRowEvents( newRow, true );
         this.AddToTemplateEditorDictionary( newRow, persistedRow );

         // A lone placeholder is cleared so the real row replaces it, instead of sitting beside
         // it.
         if( destinationRowList.Count == 1 && destinationRowList[ 0 ] is EmptySectionRow )
            destinationRowList.Clear();

         if( index > -1 )
            destinationRowList.Insert( index, newRow );
         else
            destinationRowList.Add( newRow );

         return newRow;

      }

      /// <summary>
      /// Adds a clone of the persisted style to the given preview detail grid, appending at -1 or
      /// inserting at the index (valid range -1 to Count). An already registered clone is returned
      /// unchanged.
      /// </summary>
      private VisualGridElementStyle AddDataRowStyleEditor( DetailGrid ideTargetDetailGrid, int insertionIndex, VisualGridElementStyle persistedStyle )
      {
         if( persistedStyle == null )
            throw new ArgumentNullException( "persistedStyle" );

         if( insertionIndex < -1 || insertionIndex > ideTargetDetailGrid.DataRowTemplateStyles.Count )
            throw new ArgumentOutOfRangeException( "insertionIndex", insertionIndex, "insertionIndex must be between -1 and DataRowTemplateStyles.Count" );

         VisualGridElementStyle newStyleEditor = this.GetTemplateEditorOf( persistedStyle ) as VisualGridElementStyle;

         if( newStyleEditor != null )
            return newStyleEditor;

         // The clone will have the designer added to all components, intentionally.
         // For example the colors on the style.
         newStyleEditor = ( VisualGridElementStyle )persistedStyle.Clone();

         if( insertionIndex == -1 )
            ideTargetDetailGrid.DataRowTemplateStyles.Add( newStyleEditor );
         else
            ideTargetDetailGrid.DataRowTemplateStyles.Insert( insertionIndex, newStyleEditor );

         this.AddToTemplateEditorDictionary( newStyleEditor, persistedStyle );

         return newStyleEditor;
      }

      /// <summary>
      /// Same as the detail-grid overload, but targets the master preview grid's
      /// DataRowTemplateStyles.
      /// </summary>
      private VisualGridElementStyle AddDataRowStyleEditor( int insertionIndex, VisualGridElementStyle persistedStyle )
      {
         if( persistedStyle == null )
            throw new ArgumentNullException( "persistedStyle" );

         if( insertionIndex < -1 || insertionIndex > this.IDEGridControl.DataRowTemplateStyles.Count )
            throw new ArgumentOutOfRangeException( "insertionIndex", insertionIndex, "insertionIndex must be between -1 and DataRowTemplateStyles.Count" );

         VisualGridElementStyle newStyleEditor = this.GetTemplateEditorOf( persistedStyle ) as VisualGridElementStyle;

         if( newStyleEditor != null )
            return newStyleEditor;

         // The clone will have the designer added to all components, intentionally.
         // For example the colors on the style.
         newStyleEditor = ( VisualGridElementStyle )persistedStyle.Clone();

         if( insertionIndex == -1 )
            this.IDEGridControl.DataRowTemplateStyles.Add( newStyleEditor );
         else
            this.IDEGridControl.DataRowTemplateStyles.Insert( insertionIndex, newStyleEditor );

         this.AddToTemplateEditorDictionary( newStyleEditor, persistedStyle );

         return newStyleEditor;
      }

      /// <summary>
      /// Attach Persisted cell to the target row, found from the current selected component.
      /// </summary>
      /// <param name="persistedCell">The persisted cell to attach.</param>
      private void AttachAddedCell( Cell persistedCell )
      {
         // The target row is the selected row, or the parent row of the selected cell. Any other
         // selection fails with error 25 before anything changes.
         GridElement ideSelectedComponent = this.SelectedComponent as GridElement;
         CellRow ideSelectedRow = null;


         if( ideSelectedComponent is Cell )
            ideSelectedRow = ( ( Cell )ideSelectedComponent ).ParentRow;
         else
            ideSelectedRow = ideSelectedComponent as CellRow;

         if( ideSelectedRow == null )
            throw new Exception( "Internal error in the grid designer. (25)" );

         // The target row's grid must already have a column with this cell's field name.
         if( ideSelectedRow.ParentGrid.Columns[ persistedCell.FieldName ] == null )
            throw new Exception( "Could not add cell " + persistedCell.FieldName + ", no matching column name exists in target grid." );

         // Force creation of a cell by Row.
         Cell ideNewCell = ideSelectedRow.Cells[ persistedCell.FieldName ];

         // Every failure from here on is wrapped as error 26, with the original exception kept as
         // the inner exception.
         try
         {
            // Is the added persisted cell already in persisted model?
            if( !ideSelectedRow.Cells.Contains( persistedCell ) )
            {
               // Attach the persisted cell to the row.
               ( ( System.ComponentModel.ISupportInitialize )ideSelectedRow ).BeginInit();
               // The finally block pairs EndInit with BeginInit even when Add throws.
               try
               {
                  ideSelectedRow.Cells.Add( persistedCell );
               }
               finally
               {
                  ( ( System.ComponentModel.ISupportInitialize )ideSelectedRow ).EndInit();
               }
            }

            // Destroy existing component (the cell in the mater grid already existed).
            if( this.GridElementComponentExist( ideNewCell ) && ideNewCell != persistedCell )
               this.DestroyComponent( ideNewCell );
         }
         catch( Exception e )
         {
            throw new Exception( "Internal error in the grid designer. (26)", e );
         }
      }

      private void AttachAddedColumn( Column persistedColumn )
      {
         // The target grid is resolved from the selection. A DetailGrid is used as is. A grid
         // element is mapped to its grid, and an element of the master grid is mapped to the
         // GridControl and its root grid. A GridControl uses its root grid. The target column
         // starts as an existing column with the same field name in that grid.
         object ideSelectedComponent = this.SelectedComponent;
         Column ideTargetColumn = null;
         DetailGrid persistedTargetDetailGrid = null;

         if( ideSelectedComponent is DetailGrid )
         {
            persistedTargetDetailGrid = ideSelectedComponent as DetailGrid;
            ideTargetColumn = persistedTargetDetailGrid.Columns[ persistedColumn.FieldName ];
         }
         // Is it a column or anything from a column?
         else if( ideSelectedComponent is GridElement )
         {
            GridElement ideSelectedGridElement = ideSelectedComponent as GridElement;

            // If the master grid is selected, transform the object link to a GridControl type.
            if( this.IsMasterGrid( ideSelectedGridElement.ParentGrid ) )
            {
               ideSelectedComponent = ideSelectedGridElement.GridControl;
               persistedTargetDetailGrid = ideSelectedGridElement.ParentGrid;
               ideTargetColumn = ideSelectedGridElement.GridControl.Columns[ persistedColumn.FieldName ];
            }
            else
            {
               ideSelectedComponent = ideSelectedGridElement.ParentGrid;
               persistedTargetDetailGrid = ideSelectedGridElement.ParentGrid;
               ideTargetColumn = persistedTargetDetailGrid.Columns[ persistedColumn.FieldName ];
            }
         }
         else if( ideSelectedComponent is GridControl )
         {
            GridControl ideGridControl = ideSelectedComponent as GridControl;

            persistedTargetDetailGrid = ideGridControl.RowSelectorPane.ParentGrid;
            ideTargetColumn = ideGridControl.Columns[ persistedColumn.FieldName ];
         }

         // Any other kind of selection, such as a style, ends here with error 27.
         if( !( ideSelectedComponent is GridControl ) && !( ideSelectedComponent is DetailGrid ) )
            throw new Exception( "Internal error in the grid designer. (27)" );


         // With no same-named column, the selected column, or the selected cell's column, becomes
         // the target column. Otherwise the target column stays null.
         if( ideTargetColumn == null )
         {
            ideSelectedComponent = this.SelectedComponent;

            // Is it a column or anything from a column?
            if( ideSelectedComponent is Cell )
               ideSelectedComponent = ( ( Cell )ideSelectedComponent ).ParentColumn;

            if( ideSelectedComponent is Column )
               ideTargetColumn = ideSelectedComponent as Column;
         }

         ( ( System.ComponentModel.ISupportInitialize )this.PersistedGridControl ).BeginInit();
         ( ( System.ComponentModel.ISupportInitialize )this.IDEGridControl ).BeginInit();

         // m_preventBuild is a counter, so nested callers balance. It is decremented in the
         // finally block before Build(true) runs.
         m_preventBuild++;

         try
         {
            DetailGrid ideDetailGrid = null;

            // Maps the persisted target grid to its preview grid: the master preview root grid, or
            // the registered editor.
            if( this.IsMasterGrid( persistedTargetDetailGrid ) )
               ideDetailGrid = ( this.IDEGridControl.RowSelectorPane ).ParentGrid;
            else
               ideDetailGrid = ( DetailGrid )this.GetTemplateEditorOf( persistedTargetDetailGrid );

            this.InsertColumnCore( persistedTargetDetailGrid, ideDetailGrid, persistedColumn, ideTargetColumn );

         }
         finally
         {
            // The finally block runs even if InsertColumnCore throws, so both grids' init blocks
            // and the build counter are always restored, and a rebuild is always attempted.
            this.PersistedGridControl.UpdateDetailGrids();
            this.IDEGridControl.UpdateDetailGrids();
            ( ( System.ComponentModel.ISupportInitialize )this.PersistedGridControl ).EndInit();
            ( ( System.ComponentModel.ISupportInitialize )this.IDEGridControl ).EndInit();

            m_preventBuild--;

            this.Build( true );
         }
      }

      private void AttachAddedDataRow( DataRow persistedDataRow )
      {
         // We cannot add DataRow, so there is a special treatment here.
         object ideSelectedComponent = this.SelectedComponent;
         // Stays null when the master grid is targeted, and the rest of the method branches on
         // that.
         DetailGrid ideDetailGrid = null;

         // Is it a Detail grid?
         if( ideSelectedComponent is DetailGrid )
            ideDetailGrid = ideSelectedComponent as DetailGrid;
         else if( ideSelectedComponent is GridElement )
         {
            // Is it the master grid?

            GridElement ideSelectedGridElement = ideSelectedComponent as GridElement;
            if( this.IsMasterGrid( ideSelectedGridElement.ParentGrid ) )
               ideSelectedComponent = ideSelectedGridElement.GridControl;
            else
            {
               ideSelectedComponent = ideSelectedGridElement.ParentGrid;
               ideDetailGrid = ideSelectedGridElement.ParentGrid;
            }
         }

         // A selection that resolves to neither a grid control nor a detail grid fails with error
         // 28.
         if( !( ideSelectedComponent is GridControl ) && !( ideSelectedComponent is DetailGrid ) )
            throw new Exception( "Internal error in the grid designer. (28)" );

         DataRow ideDataRowTemplateEditor = null;

         // Null means the master grid, whose current template is read from the persisted control.
         if( ideDetailGrid == null )
         {
            ideDataRowTemplateEditor = this.PersistedGridControl.DataRowTemplate;
         }
         else
            ideDataRowTemplateEditor = ideDetailGrid.DataRowTemplate;

         // We destroy the existing one only if that one already existed before the transaction (created after newDataRow).
         if( this.GridElementComponentExist( ideDataRowTemplateEditor ) && ideDataRowTemplateEditor != persistedDataRow )
         {
            // The previous template is destroyed only when it is a registered component other than
            // the new row. Then the new row becomes the template, and its properties and row
            // selector properties are copied.
            this.DestroyComponent( ideDataRowTemplateEditor );

            // Copy it in that case.
            if( ideDetailGrid == null )
            {
               this.PersistedGridControl.DataRowTemplate = persistedDataRow;

               this.CopyComponentProperties( persistedDataRow, this.IDEGridControl.DataRowTemplate );
               this.CopyComponentProperties( persistedDataRow.RowSelector, this.IDEGridControl.DataRowTemplate.RowSelector );
            }
            else
            {
               ideDetailGrid.DataRowTemplate = persistedDataRow;

               this.CopyComponentProperties( persistedDataRow, ideDetailGrid.DataRowTemplate );
               this.CopyComponentProperties( persistedDataRow.RowSelector, ideDetailGrid.DataRowTemplate.RowSelector );
            }
         }

         // The data row component is refreshed and the preview rebuilt only when the new row is
         // itself a registered component.
         if( this.GridElementComponentExist( persistedDataRow ) )
         {
            if( ideDetailGrid == null )
               this.UpdateDataRowComponent( true );
            else
               this.UpdateDataRowComponent( ideDetailGrid, this.GetTemplateEditorOf( ideDetailGrid ) as DetailGrid, true );

            this.Build( true );
         }
      }

      private void AttachAddedDataRowStyle( VisualGridElementStyle persistedDataRowStyle )
      {
         // We cannot add style in GridControlEditor.DataRowTemplateStyles.

         object ideSelectedComponent = this.SelectedComponent;

         // Is it a GridElement?
         if( ideSelectedComponent is GridElement )
            ideSelectedComponent = ( ( GridElement )ideSelectedComponent ).ParentGrid;

         // A selected style cannot act as a container, so this fails with a message aimed at the
         // user.
         if( ideSelectedComponent is VisualGridElementStyle )
            throw new Exception( "Cannot add a style when another style is selected, please select containing grid first." );

         if( !( ideSelectedComponent is GridControl ) && !( ideSelectedComponent is DetailGrid ) )
            throw new Exception( "Internal error in the grid designer. (29)" );

         // The master detail grid is replaced by the persisted control, so its styles go into
         // GridControl.DataRowTemplateStyles.
         if( ( ideSelectedComponent is DetailGrid ) && this.IsMasterGrid( ( DetailGrid )ideSelectedComponent ) )
            ideSelectedComponent = this.PersistedGridControl;

         // A style already in the list is skipped. If it is in both the control's and the grid's
         // list, neither branch runs, no editor is created and no rebuild happens.
         if( ( ideSelectedComponent is GridControl ) && ( !( ( GridControl )ideSelectedComponent ).DataRowTemplateStyles.Contains( persistedDataRowStyle ) ) )
         {
            ( ( GridControl )ideSelectedComponent ).DataRowTemplateStyles.Add( persistedDataRowStyle );

            // -1 appends the preview clone at the end, matching the Add on the persisted list.
            this.AddDataRowStyleEditor( -1, persistedDataRowStyle );

            this.Build( true );
            return;
         }

         if( ( ideSelectedComponent is DetailGrid ) && ( !( ( DetailGrid )ideSelectedComponent ).DataRowTemplateStyles.Contains( persistedDataRowStyle ) ) )
         {
            ( ( DetailGrid )ideSelectedComponent ).DataRowTemplateStyles.Add( persistedDataRowStyle );

            // The preview copy goes to the preview detail grid matching the selected detail grid.
            this.AddDataRowStyleEditor( this.GetTemplateEditorOf( ( DetailGrid )ideSelectedComponent ) as DetailGrid, -1, persistedDataRowStyle );

            this.Build( true );
         }
      }

      // Add GroupTemplate
      private void AttachAddedGroup( Group persistedGroup )
      {
         // The target container is resolved from the selection. A cell becomes its row. A row
         // directly in the master grid, or with no parent group, becomes the grid control, and any
         // other row becomes its group. A column becomes the grid control or its detail grid.
         object ideSelectedComponent = this.SelectedComponent;

         // Is it a column or anything from a column?
         if( ideSelectedComponent is Cell )
            ideSelectedComponent = ( ( Cell )ideSelectedComponent ).ParentRow;

         // Target a header or footer row.
         if( ideSelectedComponent is Row )
         {
            Row persistedRow = ideSelectedComponent as Row;
            GroupBase parentGroup = ( ( Row )ideSelectedComponent ).ParentGroup;

            if( parentGroup == null || this.IsMasterGrid( parentGroup ) )
               ideSelectedComponent = persistedRow.GridControl;
            else
               ideSelectedComponent = persistedRow.ParentGroup;
         }
         else
         // Target a column.
         if( ideSelectedComponent is Column )
         {
            Column persistedColumn = ideSelectedComponent as Column;

            // If the master grid is selected, transform the object link to a GridControl type.
            if( this.IsMasterGrid( persistedColumn.ParentGrid ) )
               ideSelectedComponent = persistedColumn.GridControl;
            else
               ideSelectedComponent = persistedColumn.ParentGrid;
         }

         // The group is inserted at index 0 only if it does not already belong to this grid
         // control, and then gets a top-level editor.
         if( ideSelectedComponent is GridControl )
         {
            if( ( ( GridElement )persistedGroup ).GridControl != ideSelectedComponent )
               ( ( GridControl )ideSelectedComponent ).GroupTemplates.Insert( 0, persistedGroup );

            // Create the GroupEditor, with no parent group template editor.
            this.AddGroupEditor( null, persistedGroup );

            this.Build( true );
         }
         else if( ideSelectedComponent is Group )
         {
            // A group from another grid is inserted just after the selected parent. For example, a
            // parent at index 0 puts it at index 1. Its editor is then placed under the parent's
            // editor.
            Group parentGroup = ( Group )ideSelectedComponent;

            if( persistedGroup.ParentGrid != parentGroup.ParentGrid )
            {
               int parentGroupIndex = parentGroup.ParentGrid.GroupTemplates.IndexOf( parentGroup );

               // There is a recursive GroupTemplate above, insert just above (the lightest level). Level is zero-based, index is not!.
               parentGroup.ParentGrid.GroupTemplates.Insert( parentGroupIndex + 1, persistedGroup );
            }

            this.AddGroupEditor( ( GroupEditor )this.GetTemplateEditorOf( parentGroup ), persistedGroup );

            this.Build( true );
         }
         else if( ideSelectedComponent is DetailGrid )
         {
            // The group is appended if it is absent, and its index decides its parent editor.
            // Index 0 gets a top-level editor. Otherwise the editor of the template just before it
            // is the parent. For example, index 2 uses the editor of template 1, and
            // AddGroupEditor then inserts at that editor's Level + 1.
            DetailGrid parentDetailGrid = ideSelectedComponent as DetailGrid;

            int grouptemplateIndex = parentDetailGrid.GroupTemplates.IndexOf( persistedGroup );

            // Add the current group to the GroupTemplate collection.
            if( grouptemplateIndex == -1 )
               grouptemplateIndex = parentDetailGrid.GroupTemplates.Add( persistedGroup );

            if( grouptemplateIndex == 0 )
            {
               // There is no GroupTemplate above, it's the first one. Create the visual element in regard to persisted created group...
               this.AddGroupEditor( null, persistedGroup );
            }
            else
            {
               GroupEditor recursiveGroupTemplateEditor = ( GroupEditor )this.GetTemplateEditorOf( parentDetailGrid.GroupTemplates[ grouptemplateIndex - 1 ] );

               // There is a recursive GroupTemplate above, add it...
               this.AddGroupEditor( recursiveGroupTemplateEditor, persistedGroup );
            }

            this.Build( true );
         }
         else
            throw new Exception( "Internal error in the grid designer. (30)" );
      }
      #endregion
   }
}
