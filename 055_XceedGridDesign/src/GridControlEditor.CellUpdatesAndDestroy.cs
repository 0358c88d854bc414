/*
 * Keeps three parallel sets of grid objects in step inside a design-time grid editor. The three
 * sets are the persisted components, their template editors and the built editors in
 * IDEGridControl, and GetTemplateEditorOf, GetBuiltEditorOf and the two editor dictionaries map
 * between them. The update methods walk a grid's rows section by section and call
 * UpdateCellComponent for each column and cell row pair. The painting methods walk the same
 * sections of the built grid to draw one column's cells as selected or highlighted. The destroy
 * methods remove a persisted component between ComponentChangeService.OnComponentChanging and
 * OnComponentChanged calls, then remove the matching editor objects and usually end with
 * Build(true).
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms.Design;
using System.Reflection;
using System.Drawing.Drawing2D;
using Xceed.Grid;
using Xceed.Grid.Design;
using Xceed.Grid.Collections;

namespace Xceed.Grid.Design
{ 
  internal partial class GridControlEditor : Xceed.UI.ThemedControl
  {
    #region Build and Destroy Methods

    #region Creation code

    #region Columns

    /// <summary>
    /// Calls UpdateCellComponent for the given column on every CellRow in the list, passing true as
    /// the creation flag; the update overloads below pass false for these rows. Rows that are not
    /// CellRow are skipped, and an empty list does nothing.
    /// </summary>
    private void CreateRowListColumnCells(
      Column persistedColumn,
      RowList persistedRowList )
    {
      // Walks from the last index down to zero, so a list of 3 rows visits indexes 2, 1, 0.
      for( int i = persistedRowList.Count - 1; i >= 0; i-- )
      {
        CellRow row = persistedRowList[ i ] as CellRow;
        if( row != null )
        {
          UpdateCellComponent( persistedColumn, row, true );
        }
      }
    }

    #endregion

    #endregion

    #region Update code

    #region Columns

    /// <summary>
    /// Detail-grid counterpart of the master overload below: header rows, then each group
    /// template's header and footer rows, then the data row template, then footer rows. Fixed
    /// header and fixed footer rows are not visited here, and every call passes false, so no cells
    /// are created.
    /// </summary>
    private void UpdateColumnCells(
      DetailGrid persistedDetailGridTemplate,
      DetailGrid ideDetailGridTemplate,
      Column persistedColumn )
    {
      // Update column cells from header rows of Grid        
      this.UpdateColumnCellsOfRowList( persistedDetailGridTemplate, ideDetailGridTemplate, persistedColumn, persistedDetailGridTemplate.HeaderRows );

      // Update column cells from group rows of persisted grid 
      foreach( Group persistedGroup in persistedDetailGridTemplate.GroupTemplates )
      {
        // Group rows go through the two-argument overload, which does the same per-row work as the
        // four-argument one.
        this.UpdateColumnCellsOfRowList( persistedColumn, persistedGroup.HeaderRows );
        this.UpdateColumnCellsOfRowList( persistedColumn, persistedGroup.FooterRows );
      }

      // Update column cells from data rows of Grid        
      this.UpdateCellComponent( persistedColumn, persistedDetailGridTemplate.DataRowTemplate, false );

      // Update column cells from footer rows of Grid        
      this.UpdateColumnCellsOfRowList( persistedDetailGridTemplate, ideDetailGridTemplate, persistedColumn, persistedDetailGridTemplate.FooterRows );
    }

    /// <summary>
    /// Master-grid walk in a fixed order: fixed headers, headers, each group template's headers and
    /// footers, the data row template, fixed footers, footers. Only the data row template receives
    /// createPersistedCells; every other row is updated with false. Requires PersistedGridControl
    /// to be set, since its row lists are read directly.
    /// </summary>
    private void UpdateColumnCells(
      Column persistedColumn,
      bool createPersistedCells )
    {
      // Update column cells from fixed header rows of Grid        
      this.UpdateColumnCellsOfRowList( persistedColumn, this.PersistedGridControl.FixedHeaderRows );

      // Update column cells from header rows of Grid        
      this.UpdateColumnCellsOfRowList( persistedColumn, this.PersistedGridControl.HeaderRows );

      // Update column cells from group rows of persisted grid 
      foreach( Group persistedGroup in this.PersistedGridControl.GroupTemplates )
      {
        this.UpdateColumnCellsOfRowList( persistedColumn, persistedGroup.HeaderRows );
        this.UpdateColumnCellsOfRowList( persistedColumn, persistedGroup.FooterRows );
      }

      // Update column cells from data rows of Grid        
      this.UpdateCellComponent( persistedColumn, this.PersistedGridControl.DataRowTemplate, createPersistedCells );

      // Update column cells from fixed footer rows of Grid        
      this.UpdateColumnCellsOfRowList( persistedColumn, this.PersistedGridControl.FixedFooterRows );

      // Update column cells from footer rows of Grid        
      this.UpdateColumnCellsOfRowList( persistedColumn, this.PersistedGridControl.FooterRows );
    }

    /// <summary>
    /// Visits each CellRow of rowList from the end and updates the column's cell with creation
    /// disabled. The two DetailGrid arguments are not read in the loop, so its result matches the
    /// two-argument overload.
    /// </summary>
    private void UpdateColumnCellsOfRowList(
      DetailGrid persistedDetailGrid,
      DetailGrid ideDetailGrid,
      Column persistedColumn,
      RowList rowList )
    {
      for( int i = rowList.Count - 1; i >= 0; i-- )
      {
        CellRow persitedRow = rowList[ i ] as CellRow;
        if( persitedRow != null )
        {
          this.UpdateCellComponent( persistedColumn, persitedRow, false );
        }
      }
    }

    /// <summary>
    /// Same loop as above for callers that have no grid pair: non-cell rows are skipped and the
    /// creation flag is always false.
    /// </summary>
    private void UpdateColumnCellsOfRowList(
      Column persistedColumn,
      RowList rowList )
    {
      for( int i = rowList.Count - 1; i >= 0; i-- )
      {
        CellRow persitedRow = rowList[ i ] as CellRow;
        if( persitedRow != null )
        {
          this.UpdateCellComponent( persistedColumn, persitedRow, false );
        }
      }
    }
    #endregion
    
    #region Cells
    
    /// <summary>
    /// Updates the full cross product of the list's cell rows and the master grid's columns. For
    /// example, 2 cell rows and 3 columns give 6 UpdateCellComponent calls. The null check runs
    /// before the list is touched, so a missing persisted grid throws even for an empty list.
    /// </summary>
    private void UpdateCellsOfRowList(
      RowList rowList )
    {
      if( this.PersistedGridControl == null )
        throw new Exception( "Internal error in the grid designer. (52)" );

      for( int i = rowList.Count - 1; i >= 0; i-- )
      {
        CellRow persitedRow = rowList[ i ] as CellRow;
        if( persitedRow != null )
        {
          foreach( Column persistedColumn in this.PersistedGridControl.Columns )
          {
            this.UpdateCellComponent( persistedColumn, persitedRow, false );
          }
        }
      }
    }
    #endregion
    
    #region Rows
    
    /// <summary>
    /// Only CellRow instances are handled; any other row returns without work. The row's ParentGrid
    /// is dereferenced, so the row must belong to a grid.
    /// </summary>
    private void UpdateRowCells(
      Row persistedRow,
      bool createCellComponents )
    {
      if( persistedRow is CellRow )
      {
        // With no columns there is nothing to pair with, so instead the first cell of the row's
        // template editor is subscribed for cell events, if that editor is a CellRow holding at
        // least one cell.
        if( persistedRow.ParentGrid.Columns.Count == 0 )
        {
          CellRow builtCellRow = this.GetTemplateEditorOf( persistedRow ) as CellRow;
          if( ( builtCellRow != null ) && ( builtCellRow.Cells.Count > 0 ) )
          {
            this.SubscribeToCellEvents( builtCellRow.Cells[ 0 ], true );

            return;
          }
        }
        else
        {
          // Columns are taken from PersistedGridControl, not from the row's own parent grid; the
          // detail overload below uses persistedRow.ParentGrid.Columns instead.
          foreach( Column persistedColumn in this.PersistedGridControl.Columns )
          {
            this.UpdateCellComponent( persistedColumn, persistedRow as CellRow, createCellComponents );
          }
        }
      }
    }

    /// <summary>
    /// Detail-grid version of UpdateRowCells with the same empty-columns branch; here each column
    /// of the row's own parent grid is paired with the row and the caller's creation flag is passed
    /// through.
    /// </summary>
    private void UpdateRowCells(
      DetailGrid persistedDetailGrid,
      DetailGrid ideDetailGrid,
      Row persistedRow,
      bool createCellComponents )
    {
      if( persistedRow is CellRow )
      {
        if( persistedRow.ParentGrid.Columns.Count == 0 )
        {
          CellRow builtCellRow = this.GetTemplateEditorOf( persistedRow ) as CellRow;
          if( ( builtCellRow != null ) && ( builtCellRow.Cells.Count > 0 ) )
          {
            this.SubscribeToCellEvents( builtCellRow.Cells[ 0 ], true );
            
            return;
          }
        }
        else
        {
          foreach( Column persistedColumn in persistedRow.ParentGrid.Columns )
          {
            this.UpdateCellComponent( persistedColumn, persistedRow as CellRow, createCellComponents );
          }
        }
      }
    }
    #endregion

    #region Rows margins and others

    /// <summary>
    /// Copies one property value from a margin row onto the matching margin of both the built and
    /// the template editor grid. Only rows whose Location is TopMargin or BottomMargin are handled;
    /// any other location, or a row with no parent grid, changes nothing.
    /// </summary>
    private void UpdateEditorRow(
      Row row,
      PropertyDescriptor property )
    {
      if( row == null )
        throw new ArgumentNullException( "row" );

      if( property == null )
        throw new ArgumentNullException( "property" );

      DetailGrid detailGrid = row.ParentGrid;
      if( detailGrid != null )
      {
        DetailGrid ideDetailGrid = this.GetBuiltEditorOf( detailGrid ) as DetailGrid;
        DetailGrid persistedDetailGrid = this.GetTemplateEditorOf( detailGrid ) as DetailGrid;

        // Both editor grids must resolve to DetailGrid; if either is missing, neither is written,
        // so the two editors never get out of step here.
        if( ( ideDetailGrid != null ) && ( persistedDetailGrid != null ) )
        {
          switch( row.Location )
          {
            case RowLocation.BottomMargin:
              // The value is read from the source row once per target, so both editors receive
              // what GetValue returns at that moment.
              property.SetValue( ideDetailGrid.BottomMargin, property.GetValue( row ) );
              property.SetValue( persistedDetailGrid.BottomMargin, property.GetValue( row ) );
              break;
            case RowLocation.TopMargin:
              property.SetValue( ideDetailGrid.TopMargin, property.GetValue( row ) );
              property.SetValue( persistedDetailGrid.TopMargin, property.GetValue( row ) );
              break;
          }
        }
      }
    }

    /// <summary>
    /// Pushes one property value from a group margin onto the corresponding side margin(s). When
    /// IsMasterGrid reports the parent group as the master grid, only IDEGridControl.SideMargin is
    /// written. Otherwise both the built and the template editor group get it, and only if both
    /// resolve. A margin with no parent group is ignored.
    /// </summary>
    private void UpdateEditorGroupMargin(
      GroupMargin margin,
      PropertyDescriptor property )
    {
      if( margin == null )
        throw new ArgumentNullException( "margin" );

      if( property == null )
        throw new ArgumentNullException( "property" );

      GroupBase group = margin.ParentGroup;
      if( group != null )
      {
        if( this.IsMasterGrid( group ) )
        {  
          property.SetValue( this.IDEGridControl.SideMargin, property.GetValue( margin ) );
        }
        else
        {
          GroupBase builtGroup = this.GetBuiltEditorOf( group ) as GroupBase;
          GroupBase persistedGroup = this.GetTemplateEditorOf( group ) as GroupBase;

          if( ( builtGroup != null ) && ( persistedGroup != null ) )
          {
            property.SetValue( builtGroup.SideMargin, property.GetValue( margin ) );
            property.SetValue( persistedGroup.SideMargin, property.GetValue( margin ) );
          }
        }
      }
    }
    #endregion

    #endregion

    #region Update utilities

    #region Elements

    /// <summary>
    /// Finds the built counterparts of a persisted column through the two ref arguments. Both stay
    /// unchanged when the column has no parent grid. builtColumn also stays unchanged when the
    /// built parent grid cannot be resolved.
    /// </summary>
    private void GetBuiltElementsOfPersistedColumn(
      ref DetailGrid builtParentGrid,
      ref Column builtColumn,
      Column persistedColumn )
    {
      if( persistedColumn.ParentGrid != null )
      {
        DetailGrid persistedParentGrid = persistedColumn.ParentGrid;

        // The master grid's built counterpart is reached through
        // IDEGridControl.RowSelectorPane.ParentGrid instead of the editor lookup used for detail
        // grids.
        if( this.IsMasterGrid( persistedParentGrid ) )
        {
          builtParentGrid = this.IDEGridControl.RowSelectorPane.ParentGrid;
        }
        else
        {
          builtParentGrid = this.GetBuiltEditorOf( persistedColumn.ParentGrid ) as DetailGrid;
        }

        if( ( persistedParentGrid != null ) && ( builtParentGrid != null ) )
        {
          // The match is by FieldName, so the persisted and built columns must carry the same
          // field name for a column to be found.
          builtColumn = builtParentGrid.Columns[ persistedColumn.FieldName ];
        }
      }
    }

    #endregion

    #region Painting selections

    /// <summary>
    /// Paints one column's cells in the built grid, choosing highlight or selection drawing through
    /// highLightOnly. Master-grid columns cover the IDE control's fixed and regular header and
    /// footer rows; detail columns cover only ideBuiltGrid's header and footer rows. Group rows and
    /// data rows are painted afterwards in both cases, so ideBuiltGrid must be non-null even for a
    /// master-grid column.
    /// </summary>
    private void PaintSelectedColumn(
      Graphics graphics,
      DetailGrid ideBuiltGrid,
      Column ideBuiltColumn,
      bool highLightOnly )
    {
      if( ideBuiltColumn != null )
      {
        if( this.IsMasterGrid( ideBuiltColumn.ParentGrid ) )
        {
          this.PaintSelectedColumnRowList( graphics, ideBuiltColumn, this.IDEGridControl.FixedHeaderRows, highLightOnly );
          this.PaintSelectedColumnRowList( graphics, ideBuiltColumn, this.IDEGridControl.FixedFooterRows, highLightOnly );
          this.PaintSelectedColumnRowList( graphics, ideBuiltColumn, this.IDEGridControl.HeaderRows, highLightOnly );
          this.PaintSelectedColumnRowList( graphics, ideBuiltColumn, this.IDEGridControl.FooterRows, highLightOnly );
        }
        else
        {
          this.PaintSelectedColumnRowList( graphics, ideBuiltColumn, ideBuiltGrid.HeaderRows, highLightOnly );
          this.PaintSelectedColumnRowList( graphics, ideBuiltColumn, ideBuiltGrid.FooterRows, highLightOnly );
        }

        Group group = null;

        // Only the first group at each level is followed. For a grid with groups [A, B] where A
        // contains [A1], the header and footer rows of A and then A1 are painted and B is skipped.
        if( ideBuiltGrid.Groups.Count > 0 )
        {
          group = ideBuiltGrid.Groups[ 0 ];
        }

        // We find the inner most group. This ensures that only the cells
        // of the lowest's level data rows be highlighted.
        while( group != null )
        {
          this.PaintSelectedColumnRowList( graphics, ideBuiltColumn, group.HeaderRows, highLightOnly );
          this.PaintSelectedColumnRowList( graphics, ideBuiltColumn, group.FooterRows, highLightOnly );

          if( group.Groups.Count > 0 )
          {
            group = group.Groups[ 0 ];
          }
          else
          {
            group = null;
          }
        }

        // All data rows of the built grid are painted last, so their cells are drawn over anything
        // painted earlier in the same area.
        foreach( DataRow dataRow in ideBuiltGrid.DataRows )
        {
          this.PaintSelectedColumnCell( graphics, ideBuiltColumn, dataRow, highLightOnly );
        }
      }
    }

    /// <summary>
    /// Paints the column's cell in each CellRow of the list from the last row to the first; other
    /// row types are skipped.
    /// </summary>
    private void PaintSelectedColumnRowList(
      Graphics graphics,
      Column column,
      RowList rowList,
      bool highlightOnly )
    {
      for( int i = rowList.Count - 1; i >= 0; i-- )
      {
        CellRow persitedRow = rowList[ i ] as CellRow;
        if( persitedRow != null )
        {
          this.PaintSelectedColumnCell( graphics, column, persitedRow, highlightOnly );
        }
      }
    }

    /// <summary>
    /// Looks the cell up by the column's FieldName; a row without a cell for that field draws
    /// nothing.
    /// </summary>
    private void PaintSelectedColumnCell(
      Graphics graphics,
      Column column,
      CellRow row,
      bool highlightOnly )
    {
      if( row.Cells[ column.FieldName ] == null )
        return;

      if( highlightOnly )
      {
        this.PaintHighlightedElement( graphics, row.Cells[ column.FieldName ] );
      }
      else
      {
        this.PaintSelectedElement( graphics, row.Cells[ column.FieldName ] );
      }
    }
    #endregion
    #endregion

    #region destroying code

    #region common elements

    /// <summary>
    /// Removes a data row style from the persisted grid and the entry at the same position from the
    /// IDE grid, then rebuilds. The position is taken before removal, so the two style lists must
    /// hold their entries in the same order. For example, a style at index 2 removes the IDE style
    /// at index 2. A style missing from the persisted list throws before anything changes.
    /// </summary>
    private void PostDestroyDataRowStyle(
  VisualGridElementStyle dataRowStyle )
    {
      // The descriptor is fetched from the GridControl type, so the notifications below describe
      // the DataRowTemplateStyles property of the control.
      PropertyDescriptor prop = TypeDescriptor.GetProperties( typeof( GridControl ) )[ "DataRowTemplateStyles" ];

      int index = this.PersistedGridControl.DataRowTemplateStyles.IndexOf( dataRowStyle );
      if( index < 0 )
        throw new Exception( "Internal error in the grid designer. (62)" );

      // The removal sits between OnComponentChanging and OnComponentChanged, so the change is
      // announced to the design environment as one property change.
      ComponentChangeService.OnComponentChanging( this.PersistedGridControl, prop );

      this.PersistedGridControl.DataRowTemplateStyles.Remove( dataRowStyle );

      ComponentChangeService.OnComponentChanged( this.PersistedGridControl, prop, null, null );

      // Removal by index rather than by reference is what requires the two lists to be parallel.
      this.IDEGridControl.DataRowTemplateStyles.RemoveAt( index );
      this.Build( true );
    }

    /// <summary>
    /// Deletes one persisted cell together with its two editor cells, then marks whatever cell of
    /// the same field name remains in the editor rows as deleted. Every row removal runs between
    /// BeginInit and EndInit, and all three removals share one pair of change notifications. The
    /// crossing-out phase runs only when both editor rows were found.
    /// </summary>
    private void PreDestroyCell(
      Cell persistedCell )
    {
      // Gets the persisted and Editor rows that contains the cell.
      CellRow persistedRow = persistedCell.ParentRow;

      // Gets the Editor and Built Cells.
      Cell persistedEditor =
        this.GetBuiltEditorOf( persistedCell ) as Cell;
      Cell templateEditor =
        this.GetTemplateEditorOf( persistedCell ) as Cell;

      // Gets the built persisted editor and build template editor rows.
      CellRow persistedEditorRow = null;
      CellRow templateEditorRow = null;

      // The descriptor is taken from persistedRow before the null test below, so the row is
      // dereferenced at this point.
      PropertyDescriptor prop = TypeDescriptor.GetProperties( persistedRow )[ "Cells" ];
      ComponentChangeService.OnComponentChanging( persistedRow, prop );
    
      // We need to disable databinding temporarily while deleting the column cells
      if( persistedRow != null )
      {
        ( (ISupportInitialize)( persistedRow ) ).BeginInit();
        // try/finally guarantees EndInit is called even if Remove throws, so the row never stays
        // in initialization mode.
        try
        {
          persistedRow.Cells.Remove( persistedCell );
        }
        finally
        {
          ( (ISupportInitialize)( persistedRow ) ).EndInit();
        }

        // The editor cells are removed only when the lookups found them and they are still
        // attached to a row; a detached editor is left as is.
        if( persistedEditor != null )
        {
          persistedEditorRow = persistedEditor.ParentRow;
          if( persistedEditorRow != null )
          {
            ( (ISupportInitialize)( persistedEditorRow ) ).BeginInit();
            try
            {
              persistedEditorRow.Cells.Remove( persistedEditor );
            }
            finally
            {
              ( (ISupportInitialize)( persistedEditorRow ) ).EndInit();
            }
          }
        }

        if( templateEditor != null )
        {
          templateEditorRow = templateEditor.ParentRow;
          if( templateEditorRow != null )
          {
            ( (ISupportInitialize)( templateEditorRow ) ).BeginInit();
            try
            {
              templateEditorRow.Cells.Remove( templateEditor );
            }
            finally
            {
              ( (ISupportInitialize)( templateEditorRow ) ).EndInit();
            }
          }
        }
      }

      // Sent after all three removals, so the single notification covers the persisted and both
      // editor rows.
      ComponentChangeService.OnComponentChanged( persistedRow, prop, null, null );

      // Remove the cells from editors dictionary.
      if( persistedEditor != null )
      {
        // Only the built editor is dropped from m_builtEditorDictionary; the template editor is
        // not touched in either dictionary here.
        m_builtEditorDictionary.Remove( persistedEditor );
      }

      // The lookups below run after the removals above, so they return whatever cell with the same
      // FieldName is still present in each editor row, or null.
      if( ( persistedEditorRow != null ) && ( templateEditorRow != null ) )
      {
        Cell persistedTemplateEditor =
          persistedEditorRow.Cells[ persistedCell.FieldName ];

        DataCell persistedTemplateDataCell =
          persistedTemplateEditor as DataCell;

        DataCell templateEditorDataCell =
          templateEditorRow.Cells[ persistedCell.FieldName ] as DataCell;

        // The data-cell branch needs the cell to be attached to both a row and a grid, because it
        // reads ParentColumn.DataType and ParentGrid.DataRowTemplateStyles.
        if( ( persistedTemplateDataCell != null ) && ( persistedTemplateDataCell.ParentRow != null ) && ( persistedTemplateDataCell.ParentGrid != null ) )
        {
          DataTypeConverter converter = new DataTypeConverter();
          // zeroValue is the string DataTypeConverter produces from the column's data type; it
          // becomes the NullText of every crossed-out cell below.
          string zeroValue = converter.ConvertTo( persistedTemplateDataCell.ParentColumn.DataType, typeof( string ) ) as string;

          if( templateEditorDataCell != null )
          {
            // Set the NullText.
            templateEditorDataCell.NullText = zeroValue;

            // Attach any appearance updating events for the cell.
            this.SubscribeToCellEvents( templateEditorDataCell, true );
          }

          // When the parent grid has data row template styles, the crossing out is applied to the
          // same-field cell of each of that grid's DataRows, and the method returns without
          // crossing out persistedTemplateDataCell itself.
          if( persistedTemplateDataCell.ParentGrid.DataRowTemplateStyles.Count > 0 )
          {
            // There are DataRowTemplateStyles, modify the cell 
            // in each of them
            foreach( DataRow dataRow in persistedTemplateDataCell.ParentGrid.DataRows )
            {
              // Indexing by FieldName assumes each data row still holds a cell for the field,
              // since the result is used without a null test.
              Cell templateEditorStyle = dataRow.Cells[ persistedCell.FieldName ];

              // Cross out the Editor Cell.
              this.SetDeletedCellAppearance( templateEditorStyle, true );
              templateEditorStyle.NullText = zeroValue;

              // Attach any appearance updating events for the cell.
              this.SubscribeToCellEvents( templateEditorStyle, true );
            }

            // We are done
            return;
          }

          // Cross out the Editor Cell.
          this.SetDeletedCellAppearance( persistedTemplateDataCell, true );

          // Without styles, the editor data cell is crossed out, given the converted NullText and
          // subscribed for appearance updates.
          persistedTemplateDataCell.NullText = zeroValue;

          // Attach any appearance updating events for the cell.
          this.SubscribeToCellEvents( persistedTemplateDataCell, true );
        }
        else if( ( persistedTemplateEditor != null ) && ( persistedTemplateEditor.ParentGrid != null ) )
        {
          // Cross out the Editor Cell.
          this.SetDeletedCellAppearance( persistedTemplateEditor, true );

          // Attach any appearance updating events for the cell.
          this.SubscribeToCellEvents( persistedTemplateEditor, true );
        }
      }
    }

    #endregion

    #region Columns

    /// <summary>
    /// Removes a persisted column and its editor column, with steps in this order: destroy the
    /// column's cells, clear any grouping on its field, remove the persisted column between change
    /// notifications, detach and forget the editor column, add an empty detail column to the built
    /// parent, and rebuild. Throws before any change when PersistedGridControl is null.
    /// </summary>
    private void PreDestroyColumn(
      Column persistedColumn,
      Column editorColumn )
    {
      bool isMasterGridColumn = false;

      if( this.PersistedGridControl == null )
        throw new Exception( "Internal error in the grid designer. (63)" );

      // Destroy all cells that are associated to this column
      this.DestroyColumnCells( persistedColumn );

      PropertyDescriptor prop = null;

      DetailGrid persistedParentGrid = persistedColumn.ParentGrid;
      DetailGrid builtParentGrid = null;

      // The master grid's counterpart comes from RowSelectorPane.ParentGrid; for detail grids the
      // template editor lookup is cast to DetailGrid, which throws if it returns another type.
      if( this.IsMasterGrid( persistedParentGrid ) )
      {
        isMasterGridColumn = true;
        builtParentGrid = this.IDEGridControl.RowSelectorPane.ParentGrid;
      }
      else
      {
        builtParentGrid = (DetailGrid)( this.GetTemplateEditorOf( persistedParentGrid ) );
      }


      foreach( Group group in persistedParentGrid.GroupTemplates )
      {
        // Every group template grouping by this field is reset. The changed notification passes
        // the old field name and the GroupBy value after ResetGroupBy as the old and new values.
        if( group.GroupBy == persistedColumn.FieldName )
        {
          prop = TypeDescriptor.GetProperties( group )[ "GroupBy" ];

          ComponentChangeService.OnComponentChanging( group, prop );
          group.ResetGroupBy();
          ComponentChangeService.OnComponentChanged( group, prop, persistedColumn.FieldName, group.GroupBy );
        }
      }

      // The notifications name PersistedGridControl for master-grid columns and the detail grid
      // otherwise, while the actual removal always goes through persistedParentGrid.Columns.
      if( isMasterGridColumn )
      {
        prop = TypeDescriptor.GetProperties( this.PersistedGridControl )[ "Columns" ];

        ComponentChangeService.OnComponentChanging( this.PersistedGridControl, prop );
      }
      else
      {
        prop = TypeDescriptor.GetProperties( persistedParentGrid )[ "Columns" ];

        ComponentChangeService.OnComponentChanging( persistedParentGrid, prop );
      }

      persistedParentGrid.Columns.Remove( persistedColumn );

      if( isMasterGridColumn )
      {
        ComponentChangeService.OnComponentChanged( this.PersistedGridControl, prop, null, null );
      }
      else
      {
        ComponentChangeService.OnComponentChanged( persistedParentGrid, prop, null, null );
      }

      // With an editor column, builtParentGrid is dereferenced, so the built parent must have been
      // resolved. Both dictionary entries are dropped and its column events are unsubscribed,
      // leaving no handler attached to the removed column.
      if( editorColumn != null )
      {
        builtParentGrid.Columns.Remove( editorColumn );

        // Remove editorColumn from editor dictionaries
        m_templateEditorDictionary.Remove( editorColumn );
        m_builtEditorDictionary.Remove( editorColumn );
        this.SubscribeToColumnEvents( editorColumn, false );
      }

      // Create of a new DetailColumn.
      this.CreateEmptyDetailColumn( builtParentGrid, false );

      this.Build( true );
    }
    #endregion

    #region Grids

    /// <summary>
    /// Tears down every persisted component of the master grid while m_preventBuild is raised, then
    /// empties both editor dictionaries. Components go in this order: detail grid templates, fixed
    /// header and header rows, group templates, footer and fixed footer rows, data row styles, the
    /// data row template, and columns last.
    /// </summary>
    private void PostDestroyGrid()
    {
      // m_preventBuild is a counter, so nested increments from other destroy paths are balanced by
      // the matching decrements.
      m_preventBuild++;

      try
      {
        // Unsubscribe to IDEGridHandler events and set to null
        if( this.IDEGridControl != null )
        {
          // Event handlers on the IDE grid are detached first, so they do not fire while its
          // source components are destroyed.
          this.SubscribeToGridEvents( this.IDEGridControl, false );
        }

        // Each collection is walked from its last index down, which keeps the lower indexes valid
        // if DestroyComponent removes the item from the collection.
        for( int i = this.PersistedGridControl.DetailGridTemplates.Count - 1; i >= 0; i-- )
        {
          this.DestroyComponent( this.PersistedGridControl.DetailGridTemplates[ i ] );
        }

        this.DestroyRowComponents( this.PersistedGridControl.FixedHeaderRows );
        this.DestroyRowComponents( this.PersistedGridControl.HeaderRows );

        for( int i = this.PersistedGridControl.GroupTemplates.Count - 1; i >= 0; i-- )
        {
          this.DestroyComponent( this.PersistedGridControl.GroupTemplates[ i ] );
        }

        this.DestroyRowComponents( this.PersistedGridControl.FooterRows );
        this.DestroyRowComponents( this.PersistedGridControl.FixedFooterRows );

        for( int i = this.PersistedGridControl.DataRowTemplateStyles.Count - 1; i >= 0; i-- )
        {
          this.DestroyComponent( this.PersistedGridControl.DataRowTemplateStyles[ i ] );
        }

        this.DestroyComponent( this.PersistedGridControl.DataRowTemplate );

        for( int i = this.PersistedGridControl.Columns.Count - 1; i >= 0; i-- )
        {
          this.DestroyComponent( this.PersistedGridControl.Columns[ i ] );
        }

        m_templateEditorDictionary.Remove( this.IDEGridControl.RowSelectorPane );
      }
      finally
      {
        // Decremented in finally, so the counter returns to its earlier value even when a destroy
        // throws.
        m_preventBuild--;
      }

      // Clean built editor dictionary
      m_builtEditorDictionary.Clear();
      m_templateEditorDictionary.Clear();
    }

    #endregion

    #region Rows

    /// <summary>
    /// Removes a data row style from the grid that contains it and, when an editor style is given,
    /// from the matching editor grid, followed by a rebuild. Nothing happens when no containing
    /// grid is found. Without an editor only the persisted list changes and Build is not called.
    /// </summary>
    private void PreDestroyDataRowStyle(
  VisualGridElementStyle persistedStyle,
  VisualGridElementStyle editor )
    {
      DetailGrid persistedParentGrid = this.GetContainingDetailGridOf( persistedStyle );
      bool parentIsMasterGrid = this.IsMasterGrid( persistedParentGrid );

      if( persistedParentGrid != null )
      {
        PropertyDescriptor prop = null;

        // Master-grid styles are reported against PersistedGridControl, detail-grid styles against
        // their own grid; in both cases the remove sits between the two notifications.
        if( parentIsMasterGrid )
        {
          prop = TypeDescriptor.GetProperties( this.PersistedGridControl )[ "DataRowTemplateStyles" ];
          ComponentChangeService.OnComponentChanging( this.PersistedGridControl, prop );
          this.PersistedGridControl.DataRowTemplateStyles.Remove( persistedStyle );
          ComponentChangeService.OnComponentChanged( this.PersistedGridControl, prop, null, null );
        }
        else
        {
          prop = TypeDescriptor.GetProperties( persistedParentGrid )[ "DataRowTemplateStyles" ];
          ComponentChangeService.OnComponentChanging( persistedParentGrid, prop );
          persistedParentGrid.DataRowTemplateStyles.Remove( persistedStyle );
          ComponentChangeService.OnComponentChanged( persistedParentGrid, prop, null, null );
        }

        if( editor != null )
        {
          // A detail grid's editor style lives in that grid's template editor, while a master-grid
          // editor style lives in IDEGridControl.
          if( !parentIsMasterGrid )
          {
            ( this.GetTemplateEditorOf( persistedParentGrid ) as DetailGrid ).DataRowTemplateStyles.Remove( editor );
          }
          else
          {
            this.IDEGridControl.DataRowTemplateStyles.Remove( editor );
          }

          this.Build( true );
        }
      }
    }

    /// <summary>
    /// Destroys a detail grid and everything under it while m_preventBuild is raised, then
    /// refreshes the IDE control's detail grids. The finally block lowers the counter before
    /// calling Build(true), so the rebuild runs once, after the counter drops, even if the teardown
    /// throws.
    /// </summary>
    private void PreDestroyDetailGrid(
      DetailGrid persistedDetailGrid,
      DetailGrid ideDetailGridEditor )
    {
      m_preventBuild++;

      try
      {
        this.PreDestroyDetailGridRecursive( persistedDetailGrid, ideDetailGridEditor );
        this.IDEGridControl.UpdateDetailGrids();
      }
      finally
      {
        m_preventBuild--;

        this.Build( true );
      }
    }

    /// <summary>
    /// Destroys a detail grid's subcomponents while its IDE editor is between BeginInit and
    /// EndInit, then detaches the grid from its parent on both sides. The editor is dereferenced on
    /// entry, so it must be non-null. Subcomponent order is columns, nested detail grids, group
    /// templates, data rows, the data row template, header rows, then footer rows, each collection
    /// from its last index down.
    /// </summary>
    private void PreDestroyDetailGridRecursive(
      DetailGrid persistedDetailGrid,
      DetailGrid ideDetailGridEditor )
    {
      ideDetailGridEditor.BeginInit();

      // Destroy all subcomponents.
      for( int i = persistedDetailGrid.Columns.Count - 1; i >= 0; i-- )
      {
        this.DestroyComponent( persistedDetailGrid.Columns[ i ] );
      }

      for( int i = persistedDetailGrid.DetailGridTemplates.Count - 1; i >= 0; i-- )
      {
        this.DestroyComponent( persistedDetailGrid.DetailGridTemplates[ i ] );
      }

      for( int i = persistedDetailGrid.GroupTemplates.Count - 1; i >= 0; i-- )
      {
        this.DestroyComponent( persistedDetailGrid.GroupTemplates[ i ] );
      }

      for( int i = persistedDetailGrid.DataRows.Count - 1; i >= 0; i-- )
      {
        this.DestroyComponent( persistedDetailGrid.DataRows[ i ] );
      }

      this.DestroyComponent( persistedDetailGrid.DataRowTemplate );

      for( int i = persistedDetailGrid.HeaderRows.Count - 1; i >= 0; i-- )
      {
        this.DestroyComponent( persistedDetailGrid.HeaderRows[ i ] );
      }

      for( int i = persistedDetailGrid.FooterRows.Count - 1; i >= 0; i-- )
      {
        this.DestroyComponent( persistedDetailGrid.FooterRows[ i ] );
      }

      ideDetailGridEditor.EndInit();

      // Remove the detail grid from its parent
      DetailGrid persistedParentGrid = persistedDetailGrid.ParentGrid;
      // Both parent grids are read before removal, because after removal ParentGrid can no longer
      // be used to reach them.
      DetailGrid ideParentGrid = ideDetailGridEditor.ParentGrid;

      bool parentIsMasterGrid = this.IsMasterGrid( persistedParentGrid );

      PropertyDescriptor prop = null;

      // The notification owner is PersistedGridControl for a top-level detail grid, otherwise the
      // persisted parent detail grid; the removal itself always goes through persistedParentGrid.
      if( parentIsMasterGrid )
      {
        prop = TypeDescriptor.GetProperties( this.PersistedGridControl )[ "DetailGridTemplates" ];
        ComponentChangeService.OnComponentChanging( this.PersistedGridControl, prop );
      }
      else
      {
        prop = TypeDescriptor.GetProperties( persistedParentGrid )[ "DetailGridTemplates" ];
        ComponentChangeService.OnComponentChanging( persistedParentGrid, prop );
      }

      persistedParentGrid.DetailGridTemplates.Remove( persistedDetailGrid );

      if( parentIsMasterGrid )
      {
        ComponentChangeService.OnComponentChanged( this.PersistedGridControl, prop, null, null );
      }
      else
      {
        ComponentChangeService.OnComponentChanged( persistedParentGrid, prop, null, null );
      }

      // Remove the detail grid from its parent
      if( ideDetailGridEditor != null )
      {
        ideParentGrid.DetailGridTemplates.Remove( ideDetailGridEditor );
      }
    }

    /// <summary>
    /// Destroys a group's header and footer rows, last to first, then removes the group from its
    /// parent grid between change notifications and detaches its editor. The rows go first so they
    /// are destroyed while the group is still attached to its grid.
    /// </summary>
    private void PreDestroyGroup(
      Group persistedGroup,
      Group groupEditor )
    {
      // Destroy all subcomponents
      for( int index = persistedGroup.HeaderRows.Count - 1; index >= 0; index-- )
      {
        this.DestroyComponent( persistedGroup.HeaderRows[ index ] );
      }

      for( int index = persistedGroup.FooterRows.Count - 1; index >= 0; index-- )
      {
        this.DestroyComponent( persistedGroup.FooterRows[ index ] );
      }

      PropertyDescriptor prop = null;

      // A group of the master grid is reported against PersistedGridControl; any other group
      // against its own parent grid.
      bool isMasterGroup = this.IsMasterGrid( persistedGroup.ParentGrid );

      if( isMasterGroup )
      {
        prop = TypeDescriptor.GetProperties( this.PersistedGridControl )[ "GroupTemplates" ];
        ComponentChangeService.OnComponentChanging( this.PersistedGridControl, prop );
      }
      else
      {
        prop = TypeDescriptor.GetProperties( persistedGroup.ParentGrid )[ "GroupTemplates" ];

        ComponentChangeService.OnComponentChanging( persistedGroup.ParentGrid, prop );
      }

      DetailGrid parentGrid = persistedGroup.ParentGrid;

      parentGrid.GroupTemplates.Remove( persistedGroup );

      if( isMasterGroup )
      {
        ComponentChangeService.OnComponentChanged( this.PersistedGridControl, prop, null, null );
      }
      else
      {
        ComponentChangeService.OnComponentChanged( parentGrid, prop, null, null );
      }

      // The editor group is removed from its own parent grid's templates, so a given editor must
      // still have a parent grid.
      if( groupEditor != null )
      {
        groupEditor.ParentGrid.GroupTemplates.Remove( groupEditor );
      }

      // We need to rebuild to force OverrideIDE removal
      this.Build( true );
    }

    /// <summary>
    /// Resets a grid's persisted data row template to a fresh instance of the same type and copies
    /// the template editor's settings onto it, then marks the editor template as deleted.
    /// m_inRowDeletion is true for the whole operation and is cleared in finally, after
    /// Build(true), so the rebuild still sees the flag set.
    /// </summary>
    private void PostDestroyDataRow(
      DataRow persistedRow )
    {
      m_inRowDeletion = true;

      try
      {
        DetailGrid persistedParentGrid = persistedRow.ParentGrid;
        // The editor lookup is cast to DetailGridEditor; a null result stays null, while an object
        // of another type throws.
        DetailGrid templateEditorParentGrid =
          (DetailGridEditor)( this.GetTemplateEditorOf( persistedRow.ParentGrid ) );

        // A master or parentless row falls back to the RowSelectorPane parent grids of both
        // controls, so the master data row template is the one reset.
        if( this.IsMasterGrid( persistedRow.ParentGrid ) || ( persistedRow.ParentGrid == null ) )
        {
          templateEditorParentGrid = this.IDEGridControl.RowSelectorPane.ParentGrid;
          persistedParentGrid = this.PersistedGridControl.RowSelectorPane.ParentGrid;
        }

        // Copy back the build editor grid data row template properties to the
        // persisted grid data row template.
        if( this.IsMasterGrid( persistedParentGrid ) )
        {
          PropertyDescriptor prop = TypeDescriptor.GetProperties( this.PersistedGridControl )[ "DataRowTemplate" ];
          ComponentChangeService.OnComponentChanging( this.PersistedGridControl, prop );

          // Re-create it in the same state as DetailGridEditor
          this.PersistedGridControl.DataRowTemplate =
            (DataRow)Activator.CreateInstance( this.PersistedGridControl.DataRowTemplate.GetType() );

          // Copy all properties from template
          this.CopyComponentProperties( this.PersistedGridControl.DataRowTemplate, templateEditorParentGrid.DataRowTemplate );
          // The row selector settings are copied separately from the row's own settings, between
          // the same pair of notifications.
          this.CopyComponentProperties( this.PersistedGridControl.DataRowTemplate.RowSelector, templateEditorParentGrid.DataRowTemplate.RowSelector );
          ComponentChangeService.OnComponentChanged( this.PersistedGridControl, prop, null, null );
        }
        else
        {
          PropertyDescriptor prop = TypeDescriptor.GetProperties( persistedParentGrid )[ "DataRowTemplate" ];
          ComponentChangeService.OnComponentChanging( persistedParentGrid, prop );

          // Re-create it in the same state as DetailGridEditor
          persistedParentGrid.DataRowTemplate =
            (DataRow)Activator.CreateInstance( persistedParentGrid.DataRowTemplate.GetType() );

          // Copy all properties from template
          this.CopyComponentProperties( persistedParentGrid.DataRowTemplate, templateEditorParentGrid.DataRowTemplate );
          this.CopyComponentProperties( persistedParentGrid.DataRowTemplate.RowSelector, templateEditorParentGrid.DataRowTemplate.RowSelector );
          ComponentChangeService.OnComponentChanged( persistedParentGrid, prop, null, null );
        }

        // After the Persisted component have been destroyed, update the appearance
        // of all the DataRowTemplates from visible grids that use them.
        this.SetDeletedDataRowTemplateAppearance( templateEditorParentGrid, true );
      }
      finally
      {
        // Build runs in finally, so the editor is rebuilt even if copying fails.
        this.Build( true );

        m_inRowDeletion = false;
      }
    }

    /// <summary>
    /// Removes a persisted row, its cells and its editor rows. The editor rows stay between
    /// BeginInit and EndInit throughout, and the parent row list's empty sections are updated at
    /// the end. DataRow instances lose only their cells and event subscriptions; they are never
    /// removed from a row list here.
    /// </summary>
    private void PreDestroyRow(
      Row persistedRow,
      Row editorRow )
    {
      bool isMasterRow = this.IsMasterGrid( persistedRow.ParentGrid );

      // Get the editor for the persisted row parent grid.
      CellRow persistedParentGridTemplateRow = editorRow as CellRow;

      if( persistedParentGridTemplateRow != null )
      {
        ( (ISupportInitialize)( persistedParentGridTemplateRow ) ).BeginInit();
      }

      Row testBuiltEditorRow = this.GetBuiltEditorOf( persistedRow ) as Row;
      CellRow builtEditorRow = testBuiltEditorRow as CellRow;

      // BeginInit is skipped when the built editor is the same object as editorRow, so that object
      // is initialized once; the matching check before EndInit keeps the calls paired.
      if( ( builtEditorRow != null ) && ( builtEditorRow != persistedParentGridTemplateRow ) )
      {
        ( (ISupportInitialize)( builtEditorRow ) ).BeginInit();
      }

      // Cells are destroyed only for cell rows that hold at least one cell, last to first.
      // m_inRowDeletion marks this span and is reset in finally.
      if( ( persistedRow is CellRow ) && ( ( (CellRow)persistedRow ).Cells.Count > 0 ) )
      {
        try
        {
          m_inRowDeletion = true;

          CellRow persistedCellRow = ( (CellRow)persistedRow );

          ( (ISupportInitialize)( persistedCellRow ) ).BeginInit();
          try
          {
            for( int index = persistedCellRow.Cells.Count - 1; index >= 0; index-- )
            {
              this.DestroyComponent( persistedCellRow.Cells[ index ] );
            }
          }
          finally
          {
            ( (ISupportInitialize)( persistedCellRow ) ).EndInit();
          }
        }
        finally
        {
          m_inRowDeletion = false;
        }
      }

      if( !( persistedRow is DataRow ) )
      {
        PropertyDescriptor prop = null;

        // GetParentRowList fills prop with the descriptor of the list that holds the row; the
        // notifications below use it.
        this.GetParentRowList( persistedRow, ref prop );

        // A row inside a non-master group is reported against that group; rows of the master grid
        // or of a master group are reported against the row's GridControl.
        object owner = ( ( persistedRow.ParentGroup != null ) && ( !this.IsMasterGrid( persistedRow.ParentGroup ) ) ? (object)persistedRow.ParentGroup : (object)persistedRow.GridControl );

        ComponentChangeService.OnComponentChanging( owner, prop );

        persistedRow.Remove();

        ComponentChangeService.OnComponentChanged( owner, prop, null, null );
      }


      RowList builtEditorParentRowList = null;

      if( editorRow != null )
      {
        // Editor row events are always unsubscribed; the editor row itself is detached only when
        // it is not a DataRow.
        this.SubscribeToRowEvents( editorRow, false );
        if( !( editorRow is DataRow ) )
        {
          builtEditorParentRowList = this.GetParentRowList( editorRow );
          editorRow.Remove();
        }
      }

      if( testBuiltEditorRow != null )
      {
        // The built editor is detached only if it is not a DataRow and is still attached to both a
        // grid and a control. Its dictionary entry is removed in either case.
        if( !( testBuiltEditorRow is DataRow ) && ( testBuiltEditorRow.ParentGrid != null ) && ( testBuiltEditorRow.GridControl != null ) )
        {
          // When both editor and built rows are detached, this later assignment wins, so the built
          // row's parent list is the one updated at the end.
          builtEditorParentRowList = this.GetParentRowList( testBuiltEditorRow );
          testBuiltEditorRow.Remove();
        }
        m_builtEditorDictionary.Remove( testBuiltEditorRow );
      }

      // EndInit calls mirror the BeginInit calls above, using the same distinct-object check for
      // the built editor row.
      if( persistedParentGridTemplateRow != null )
      {
        ( (ISupportInitialize)( persistedParentGridTemplateRow ) ).EndInit();
      }

      if( ( builtEditorRow != null ) && ( builtEditorRow != persistedParentGridTemplateRow ) )
      {
        ( (ISupportInitialize)( builtEditorRow ) ).EndInit();
      }

      // Update the highlight border and draw border of deleted rows.
      if( builtEditorParentRowList != null )
      {
        // Only runs when an editor row was actually detached, so data row deletions skip this
        // update.
        this.UpdateEmptySections( builtEditorParentRowList );
      }
    }
    #endregion
    #endregion      

    #endregion
  }
}
