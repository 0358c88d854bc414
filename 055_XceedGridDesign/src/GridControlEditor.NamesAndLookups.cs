/*
 * Keeps a designer-side copy of a grid (the IDE grid and the editors built from it) in step with
 * the persisted grid component, and maps elements and row lists between the two. The column and
 * collapse handlers copy width, visible index, sort direction, fixed state and collapsed state
 * onto the persisted objects through TypeDescriptor property descriptors, and each one does
 * nothing while m_suppressComponentModification is set. The reverse lookups scan
 * m_builtEditorDictionary and m_templateEditorDictionary, whose keys are editor objects and whose
 * values are persisted ones. The row-list lookups walk grid, group-template and detail-grid levels
 * in a fixed order and also hand back the owner and the PropertyDescriptor of the matched
 * collection. Helpers build column and identifier names, pick a contrasting highlight color, label
 * row sections and work out where a dragged row would drop.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Text;
using Xceed.Utils.Collections;
using Xceed.Editors;
using Xceed.Editors.Design;
using Xceed.Grid.Editors;
using Xceed.Grid.Collections;

namespace Xceed.Grid.Design
{
  internal partial class GridControlEditor : Xceed.UI.ThemedControl
  {
    /// <summary>
    /// Splits a run of trailing ASCII digits off the given name and uses it as a counter, then
    /// raises the counter until no persisted column has the name. For example, "Column3" gives root
    /// "Column" and counter 3, and if "Column3" is taken it tries "Column4", "Column5" and so on. A
    /// name with no trailing digits, such as "Name", starts the counter at 1, so the next try is
    /// "Name2". An all-digit name never meets a non-digit, so the root stays empty and the tries
    /// are "2", "3" and so on.
    /// </summary>
    private string CreateColumnName( string columnComponentName )
    {
      if( columnComponentName == null )
        throw new ArgumentNullException( "columnComponentName" );

      // The counter stays at 1 when the name has no trailing digits, so the first generated
      // candidate ends in 2.
      int uniqueNumberSuffix = 1;

      string columnComponentNameRoot = "";
      // Scans from the end toward the start and stops at the last non-digit character.
      for( int i = columnComponentName.Length - 1; i >= 0; --i )
      {
        if( "0123456789".IndexOf( columnComponentName.Substring( i, 1 ) ) == -1 )
        {
          if( i + 1 < columnComponentName.Length )
          {
            // A trailing digit run too large for an Int32 makes Convert.ToInt32 throw an
            // OverflowException.
            uniqueNumberSuffix = Convert.ToInt32( columnComponentName.Substring( i + 1 ),
              System.Globalization.CultureInfo.InvariantCulture );
          }

          columnComponentNameRoot = columnComponentName.Substring( 0, i + 1 );
          break;
        }
      }

      // The unchanged name is tried first, so a name that is already free comes back as it is.
      string finalColumnComponentName = columnComponentName;

      // The loop ends once the name lookup on the persisted columns yields null.
      while( PersistedGridControl.Columns[ finalColumnComponentName ] != null )
      {
        uniqueNumberSuffix++;
        finalColumnComponentName = columnComponentNameRoot + uniqueNumberSuffix.ToString(
          System.Globalization.CultureInfo.InvariantCulture );
      }

      return finalColumnComponentName;
    }

    /// <summary>
    /// Gives a detail grid with no columns a placeholder column so that its column manager row
    /// still has a cell to show. The first cell of each header and footer row then belongs to the
    /// placeholder, because it is the only column, and those cells get the cell-event
    /// subscriptions. When the grid has columns, the method does nothing.
    /// </summary>
    private void CreateEmptyDetailColumn( DetailGrid ideDetailGrid, bool buildIDEGrid )
    {
      if( ideDetailGrid.Columns.Count == 0 )
      {
        EmptyColumn column = new EmptyColumn( "NoColumns", typeof( string ) );
        column.Title = "Column manager row (no columns)";
        // Equal minimum and maximum widths pin the placeholder at 190 pixels.
        column.MinWidth = 190;
        column.MaxWidth = 190;
        column.CanBeGrouped = false;
        column.CanBeSorted = false;
        ideDetailGrid.Columns.Add( column );


        // The fixed header and footer rows exist only on the IDE grid, so their cells are hooked
        // only when this detail grid is the master.
        if( IsMasterGrid( ideDetailGrid ) )
        {
          foreach( Row row in IDEGridControl.FixedHeaderRows )
          {
            if( row is CellRow )
              this.SubscribeToCellEvents( ( (CellRow)row ).Cells[ 0 ], true );
          }

          foreach( Row row in IDEGridControl.FixedFooterRows )
          {
            if( row is CellRow )
              this.SubscribeToCellEvents( ( (CellRow)row ).Cells[ 0 ], true );
          }
        }

        foreach( Row row in ideDetailGrid.HeaderRows )
        {
          if( row is CellRow )
            this.SubscribeToCellEvents( ( (CellRow)row ).Cells[ 0 ], true );
        }

        foreach( Row row in ideDetailGrid.FooterRows )
        {
          if( row is CellRow )
            this.SubscribeToCellEvents( ( (CellRow)row ).Cells[ 0 ], true );
        }

        // Rebuilds only on request, so a caller adding several placeholders can rebuild once
        // afterward.
        if( buildIDEGrid )
          this.Build( true );
      }
    }

    /// <summary>
    /// Master-grid version of the placeholder column. It also hooks the data row template's first
    /// cell and leaves the placeholder's width free. It runs only when the IDE grid has no columns.
    /// </summary>
    private void CreateEmptyColumn( bool buildIDEGrid )
    {
      if( this.IDEGridControl.Columns.Count == 0 )
      {
        Column column = new EmptyColumn( "NoColumns", typeof( string ) );
        column.Title = "Column manager row (no columns)";
        column.CanBeGrouped = false;
        column.CanBeSorted = false;
        this.IDEGridControl.Columns.Add( column );

        // The data row template is cast to CellRow without a check, so it must be a CellRow here.
        this.SubscribeToCellEvents( ( (CellRow)this.IDEGridControl.DataRowTemplate ).Cells[ 0 ], true );

        foreach( Row row in IDEGridControl.FixedHeaderRows )
        {
          if( row is CellRow )
            this.SubscribeToCellEvents( ( (CellRow)row ).Cells[ 0 ], true );
        }

        foreach( Row row in this.IDEGridControl.HeaderRows )
        {
          if( row is CellRow )
            this.SubscribeToCellEvents( ( (CellRow)row ).Cells[ 0 ], true );
        }

        foreach( Row row in this.IDEGridControl.FooterRows )
        {
          if( row is CellRow )
            this.SubscribeToCellEvents( ( (CellRow)row ).Cells[ 0 ], true );
        }

        foreach( Row row in IDEGridControl.FixedFooterRows )
        {
          if( row is CellRow )
            this.SubscribeToCellEvents( ( (CellRow)row ).Cells[ 0 ], true );
        }

        if( buildIDEGrid )
          this.Build( true );
      }
    }

    /// <summary>
    /// Builds an identifier-like string by keeping ASCII letters and underscores and keeping digits
    /// only once something has been kept. Every other character is dropped, including spaces,
    /// punctuation and non-ASCII letters. For example, "2nd Total$" becomes "ndTotal". The result
    /// can be empty, as with "123", and a null argument fails at ToCharArray.
    /// </summary>
    private string MakeValidName( string nameToValidate )
    {
      string validName = "";

      //use a string builder to make the rest go fast
      StringBuilder stringBuilder = new StringBuilder();

      //get a char array of the name
      char[] charArray = nameToValidate.ToCharArray();

      foreach( char c in charArray )
      {
        if(
          ( c >= 'A' && c <= 'Z' )
          || ( c >= 'a' && c <= 'z' )
          || ( c == '_' ) )
        {
          //we can append letter and underscores just fine            
          stringBuilder.Append( c );
        }
        else if (
          ( c >= '0' && c <= '9' )
          && ( stringBuilder.Length > 0 ) )
        {
          //we can append digits only if they are NOT the first char
          stringBuilder.Append( c );
        }
      }

      validName = stringBuilder.ToString();
      return validName;
    }

    /// <summary>
    /// Copies the IDE column's new width onto the persisted column that has the same FieldName, in
    /// either the master grid or the detail template behind the column's DetailGridEditor. Setting
    /// the value through the PropertyDescriptor, rather than the property itself, lets the design
    /// environment see the change when the component is sited. The type check skips a "Width"
    /// property of any type other than Int32.
    /// </summary>
    private void IDECol_WidthChanged( object sender, System.EventArgs e )
    {
      // While the flag is raised, changes the editor makes to its own copy are not written back
      // into the persisted grid.
      if( this.m_suppressComponentModification )
        return;

      Column IDECol = sender as Column;

      if( IDECol == null )
        throw new Exception( "Internal error in the grid designer. (35)" );

      Column persistedCol = null;

      // A column outside the master grid is assumed to belong to a DetailGridEditor, and the cast
      // throws if it does not.
      if( IsMasterGrid( IDECol.ParentGrid ) )
        persistedCol = this.PersistedGridControl.Columns[ IDECol.FieldName ];
      else
        persistedCol = ( (DetailGridEditor)IDECol.ParentGrid ).PersistedDetailGridTemplate.Columns[ IDECol.FieldName ];

      if( persistedCol != null )
      {
        PropertyDescriptor wDescriptor = TypeDescriptor.GetProperties( persistedCol )[ "Width" ];

        if( wDescriptor != null
          && wDescriptor.PropertyType == typeof( System.Int32 ) )
        {
          wDescriptor.SetValue( persistedCol, IDECol.Width );
        }
      }
    }

    /// <summary>
    /// Finds the persisted detail grid paired with the built editor detail grid in
    /// m_builtEditorDictionary and copies its Collapsed value there. It does nothing when no
    /// pairing yields a value.
    /// </summary>
    private void builtDetailGrid_CollapsedChanged( object sender, System.EventArgs e )
    {
      if( this.m_suppressComponentModification )
        return;

      DetailGrid editorDetailGrid = sender as DetailGrid;

      if( editorDetailGrid == null )
        throw new Exception( "Internal error in the grid designer. (36)" );

      DetailGrid persistedDetailGrid = (DetailGrid)this.m_builtEditorDictionary[ editorDetailGrid ];

      if( persistedDetailGrid != null )
      {
        PropertyDescriptor cDescriptor = TypeDescriptor.GetProperties( persistedDetailGrid )[ "Collapsed" ];

        if( cDescriptor != null
          && cDescriptor.PropertyType == typeof( bool ) )
        {
          cDescriptor.SetValue( persistedDetailGrid, editorDetailGrid.Collapsed );
        }
      }
    }

    /// <summary>
    /// Same write-back as the detail grid handler, applied to a built group and the persisted group
    /// it maps to in m_builtEditorDictionary.
    /// </summary>
    private void builtGroup_CollapsedChanged( object sender, System.EventArgs e )
    {
      if( this.m_suppressComponentModification )
        return;

      Group editorGroup = sender as Group;

      if( editorGroup == null )
        throw new Exception( "Internal error in the grid designer. (36)" );

      Group persistedGroup = (Group)this.m_builtEditorDictionary[ editorGroup ];

      if( persistedGroup != null )
      {
        PropertyDescriptor cDescriptor = TypeDescriptor.GetProperties( persistedGroup )[ "Collapsed" ];

        if( cDescriptor != null
          && cDescriptor.PropertyType == typeof( bool ) )
        {
          cDescriptor.SetValue( persistedGroup, editorGroup.Collapsed );
        }
      }
    }

    /// <summary>
    /// Copies the IDE column's sort direction onto the persisted column. For the master grid, the
    /// persisted owner is reached through the persisted grid's RowSelectorPane.ParentGrid. The
    /// persisted column is picked by the IDE column's Index, so both grids must hold their columns
    /// in the same order. The width and visible-index handlers match by FieldName instead.
    /// </summary>
    private void IDECol_SortDirectionChanged( object sender, System.EventArgs e )
    {
      if( this.m_suppressComponentModification )
        return;

      Column IDECol = sender as Column;

      if( IDECol == null )
        throw new Exception( "Internal error in the grid designer. (37)" );

      DetailGrid IDEParentDetailGridTemplate = null;

      if( IsMasterGrid( IDECol.ParentGrid ) )
        IDEParentDetailGridTemplate = this.PersistedGridControl.RowSelectorPane.ParentGrid;
      else
        IDEParentDetailGridTemplate = ( (DetailGridEditor)IDECol.ParentGrid ).PersistedDetailGridTemplate;

      if( IDEParentDetailGridTemplate != null )
      {
        Column persistedCol = IDEParentDetailGridTemplate.Columns[ IDECol.Index ];

        if( persistedCol != null )
        {
          PropertyDescriptor sdDescriptor = TypeDescriptor.GetProperties( persistedCol )[ "SortDirection" ];

          if( sdDescriptor != null
            && sdDescriptor.PropertyType == typeof( SortDirection ) )
          {
            sdDescriptor.SetValue( persistedCol, IDECol.SortDirection );
          }
        }
      }
    }

    /// <summary>
    /// Same positional lookup as the sort-direction handler, copying the Fixed flag onto the
    /// persisted column at the IDE column's Index.
    /// </summary>
    private void IDECol_FixedChanged( object sender, System.EventArgs e )
    {
      if( this.m_suppressComponentModification )
        return;

      Column IDECol = sender as Column;

      if( IDECol == null )
        throw new Exception( "Internal error in the grid designer. (37)" );

      DetailGrid IDEParentDetailGridTemplate = null;

      if( IsMasterGrid( IDECol.ParentGrid ) )
        IDEParentDetailGridTemplate = this.PersistedGridControl.RowSelectorPane.ParentGrid;
      else
        IDEParentDetailGridTemplate = ( (DetailGridEditor)IDECol.ParentGrid ).PersistedDetailGridTemplate;

      if( IDEParentDetailGridTemplate != null )
      {
        Column persistedCol = IDEParentDetailGridTemplate.Columns[ IDECol.Index ];

        if( persistedCol != null )
        {
          PropertyDescriptor fDescriptor = TypeDescriptor.GetProperties( persistedCol )[ "Fixed" ];

          if( fDescriptor != null
            && fDescriptor.PropertyType == typeof( bool ) )
          {
            fDescriptor.SetValue( persistedCol, IDECol.Fixed );
          }
        }
      }
    }

    /// <summary>
    /// Copies VisibleIndex onto the persisted column found by FieldName, following the same
    /// master-or-detail lookup as the width handler.
    /// </summary>
    private void IDECol_VisibleIndexChanged( object sender, System.EventArgs e )
    {
      if( this.m_suppressComponentModification )
        return;

      Column IDECol = sender as Column;

      if( IDECol == null )
        throw new Exception( "Internal error in the grid designer. (38)" );

      Column persistedCol = null;

      if( IsMasterGrid( IDECol.ParentGrid ) )
        persistedCol = this.PersistedGridControl.Columns[ IDECol.FieldName ];
      else
        persistedCol = ( (DetailGridEditor)IDECol.ParentGrid ).PersistedDetailGridTemplate.Columns[ IDECol.FieldName ];

      if( persistedCol != null )
      {
        PropertyDescriptor wDescriptor = TypeDescriptor.GetProperties( persistedCol )[ "VisibleIndex" ];

        if( wDescriptor != null
          && wDescriptor.PropertyType == typeof( System.Int32 ) )
        {
          wDescriptor.SetValue( persistedCol, IDECol.VisibleIndex );
        }
      }
    }

    /// <summary>
    /// Reverse lookup in m_builtEditorDictionary that returns the editor key whose value is the
    /// given persisted element, or null when there is none. The scan is linear over the keys. A key
    /// that is not a GridElement also yields null.
    /// </summary>
    private System.ComponentModel.IComponent GetBuiltEditorOf( System.ComponentModel.IComponent persistedElement )
    {
      if( persistedElement == null )
        return null;

      GridElement editorElement = null;

      // Row selectors are not stored in the dictionary, so the scan searches for the selector's
      // row and returns the matching editor row's RowSelector.
      if( persistedElement is RowSelector )
      {
        Row persistedRow = ( (RowSelector)persistedElement ).Row;

        if( this.m_builtEditorDictionary.ContainsValue( persistedRow ) )
        {
          foreach( object editorRow in this.m_builtEditorDictionary.Keys )
          {
            if( persistedRow == this.m_builtEditorDictionary[ editorRow ] )
            {
              editorElement = ( (Row)editorRow ).RowSelector;
              break;
            }
          }
        }
      }
      else
      {
        if( this.m_builtEditorDictionary.ContainsValue( persistedElement ) )
        {
          foreach( object editorElementOrRow in this.m_builtEditorDictionary.Keys )
          {
            if( persistedElement == this.m_builtEditorDictionary[ editorElementOrRow ] )
            {
              editorElement = editorElementOrRow as GridElement;
              break;
            }
          }
        }
      }

      return editorElement;
    }

    /// <summary>
    /// Finds the persisted row list that matches an editor row list inside a detail grid template,
    /// searching recursively. The search order is the grid's header rows, its footer rows, each
    /// group template's header and footer rows by equal index, and then each nested detail
    /// template. On a match it sets propDescriptor to the owning property and
    /// persistedRowListParent to the owner. On a null return the ref values hold leftovers from the
    /// last attempt and carry no meaning.
    /// </summary>
    private RowList GetDesignedRowList( DetailGrid ideParentDetailGridTemplate, RowList editorListTemplate,
      ref PropertyDescriptor propDescriptor, ref object persistedRowListParent )
    {
      if( editorListTemplate == null )
        throw new ArgumentNullException( "editorList" );

      if( this.PersistedGridControl == null )
        throw new Exception( "Internal error in the grid designer. (39)" );

      // The master grid has its own lists, such as the fixed rows, so the search is handed to the
      // overload that knows them.
      if( IsMasterGrid( ideParentDetailGridTemplate ) )
        return GetDesignedRowList( editorListTemplate, ref propDescriptor, ref persistedRowListParent );

      RowList ideListTemplate;
      DetailGrid persistedParentDetailGrid = this.GetComponentOfEditor( ideParentDetailGridTemplate ) as DetailGrid;
      persistedRowListParent = persistedParentDetailGrid;

      if( ideParentDetailGridTemplate.HeaderRows == editorListTemplate )
      {
        propDescriptor = TypeDescriptor.GetProperties( persistedParentDetailGrid )[ "HeaderRows" ];
        return persistedParentDetailGrid.HeaderRows;
      }

      if( ideParentDetailGridTemplate.FooterRows == editorListTemplate )
      {
        propDescriptor = TypeDescriptor.GetProperties( persistedParentDetailGrid )[ "FooterRows" ];
        return persistedParentDetailGrid.FooterRows;
      }

      // Persisted and IDE group templates are paired by position, so the owner is updated before
      // each pair is compared.
      for( int i = 0; i < ideParentDetailGridTemplate.GroupTemplates.Count; i++ )
      {
        persistedRowListParent = persistedParentDetailGrid.GroupTemplates[ i ];

        ideListTemplate = ideParentDetailGridTemplate.GroupTemplates[ i ].HeaderRows;

        if( ideListTemplate == editorListTemplate )
        {
          propDescriptor = TypeDescriptor.GetProperties( persistedParentDetailGrid.GroupTemplates[ i ] )[ "HeaderRows" ];
          return persistedParentDetailGrid.GroupTemplates[ i ].HeaderRows;
        }

        ideListTemplate = ideParentDetailGridTemplate.GroupTemplates[ i ].FooterRows;

        if( ideListTemplate == editorListTemplate )
        {
          propDescriptor = TypeDescriptor.GetProperties( persistedParentDetailGrid.GroupTemplates[ i ] )[ "FooterRows" ];
          return persistedParentDetailGrid.GroupTemplates[ i ].FooterRows;
        }
      }

      ideListTemplate = null;

      // The recursion stops at the first nested template that yields a list.
      for( int i = 0; ( ( ideListTemplate == null )
        && ( i < ideParentDetailGridTemplate.DetailGridTemplates.Count ) ); i++ )
      {
        ideListTemplate = GetDesignedRowList( ideParentDetailGridTemplate.DetailGridTemplates[ i ],
          editorListTemplate, ref propDescriptor, ref persistedRowListParent );
      }

      return ideListTemplate;
    }

    /// <summary>
    /// Master-grid search. It tries the fixed header, header, footer and fixed footer rows of the
    /// IDE grid, then each group template's header and footer rows, then recurses into every detail
    /// grid template. It fills the same ref outputs as the detail overload.
    /// </summary>
    private RowList GetDesignedRowList( RowList editorListTemplate, ref PropertyDescriptor propDescriptor,
      ref object persistedRowListParent )
    {
      if( editorListTemplate == null )
        throw new ArgumentNullException( "editorList" );

      if( this.PersistedGridControl == null )
        throw new Exception( "Internal error in the grid designer. (39)" );

      GridControl persistedGridControl = this.PersistedGridControl;
      persistedRowListParent = persistedGridControl;

      if( this.IDEGridControl.FixedHeaderRows == editorListTemplate )
      {
        propDescriptor = TypeDescriptor.GetProperties( persistedGridControl )[ "FixedHeaderRows" ];
        return persistedGridControl.FixedHeaderRows;
      }

      if( this.IDEGridControl.HeaderRows == editorListTemplate )
      {
        propDescriptor = TypeDescriptor.GetProperties( persistedGridControl )[ "HeaderRows" ];
        return persistedGridControl.HeaderRows;
      }

      if( this.IDEGridControl.FooterRows == editorListTemplate )
      {
        propDescriptor = TypeDescriptor.GetProperties( persistedGridControl )[ "FooterRows" ];
        return persistedGridControl.FooterRows;
      }

      if( this.IDEGridControl.FixedFooterRows == editorListTemplate )
      {
        propDescriptor = TypeDescriptor.GetProperties( persistedGridControl )[ "FixedFooterRows" ];
        return persistedGridControl.FixedFooterRows;
      }

      RowList ideListTemplate;

      for( int i = 0; i < this.IDEGridControl.GroupTemplates.Count; i++ )
      {
        persistedRowListParent = persistedGridControl.GroupTemplates[ i ];

        ideListTemplate = this.IDEGridControl.GroupTemplates[ i ].HeaderRows;

        if( ideListTemplate == editorListTemplate )
        {
          propDescriptor = TypeDescriptor.GetProperties( persistedGridControl.GroupTemplates[ i ] )[ "HeaderRows" ];
          return persistedGridControl.GroupTemplates[ i ].HeaderRows;
        }

        ideListTemplate = this.IDEGridControl.GroupTemplates[ i ].FooterRows;

        if( ideListTemplate == editorListTemplate )
        {
          propDescriptor = TypeDescriptor.GetProperties( persistedGridControl.GroupTemplates[ i ] )[ "FooterRows" ];
          return persistedGridControl.GroupTemplates[ i ].FooterRows;
        }
      }

      ideListTemplate = null;

      // Each recursive call sets its own owner, so the stale group-template owner is cleared
      // before the detail templates are searched.
      persistedRowListParent = null;

      for( int i = 0; ( ( ideListTemplate == null )
        && ( i < this.IDEGridControl.DetailGridTemplates.Count ) ); i++ )
      {
        ideListTemplate = GetDesignedRowList( this.IDEGridControl.DetailGridTemplates[ i ],
          editorListTemplate, ref propDescriptor, ref persistedRowListParent );
      }

      return ideListTemplate;
    }

    /// <summary>
    /// Maps a row list of a built detail grid back to the matching list on its IDE detail grid
    /// template. Group lists are found by walking only the first child group at each level and
    /// using the group's Level to index GroupTemplates. For example, the footer of a level-1 group
    /// resolves to GroupTemplates[1].FooterRows. The search then goes down only into the detail
    /// grids of the grid's last data row.
    /// </summary>
    private RowList GetEditorRowList( DetailGrid builtParentGrid, RowList builtList )
    {
      if( builtList == null )
        throw new ArgumentNullException( "builtList" );

      if( IsMasterGrid( builtParentGrid ) )
        return GetEditorRowList( builtList );

      if( builtList == builtParentGrid.HeaderRows )//look for header rows
        return GetGlobalIDEDetailGridTemplate( builtParentGrid ).HeaderRows;

      if( builtList == builtParentGrid.FooterRows )//look for footer rows
        return GetGlobalIDEDetailGridTemplate( builtParentGrid ).FooterRows;

      Group group = null;

      if( builtParentGrid.Groups.Count > 0 )
        group = builtParentGrid.Groups[ 0 ];

      while( group != null )
      {
        if( group.HeaderRows == builtList )//look for header rows
          return GetGlobalIDEDetailGridTemplate( builtParentGrid ).GroupTemplates[ group.Level ].HeaderRows;

        if( group.FooterRows == builtList )//look for footer rows
          return GetGlobalIDEDetailGridTemplate( builtParentGrid ).GroupTemplates[ group.Level ].FooterRows;

        if( group.Groups.Count > 0 )
          group = group.Groups[ 0 ];
        else
          group = null;
      }

      RowList rowList = null;

      for( int i = builtParentGrid.DataRows.Count - 1, j = 0; ( ( rowList == null )
        && ( j < builtParentGrid.DataRows[ i ].DetailGrids.Count ) ); j++ )
      {
        rowList = GetEditorRowList( builtParentGrid.DataRows[ i ].DetailGrids[ j ], builtList );
      }

      return rowList;
    }

    /// <summary>
    /// Master version of the same mapping. The IDE grid's own four section lists are already
    /// template lists, so they are returned unchanged. Group lists and the last data row's detail
    /// grids are searched as in the detail overload.
    /// </summary>
    private RowList GetEditorRowList( RowList builtList )
    {
      if( builtList == null )
        throw new ArgumentNullException( "builtList" );

      if( builtList == this.IDEGridControl.FixedHeaderRows
        || builtList == this.IDEGridControl.HeaderRows
        || builtList == this.IDEGridControl.FooterRows
        || builtList == this.IDEGridControl.FixedFooterRows )
      {
        return builtList;
      }

      Group group = null;

      if( this.IDEGridControl.Groups.Count > 0 )
        group = this.IDEGridControl.Groups[ 0 ];

      while( group != null )
      {
        if( group.HeaderRows == builtList )//look for header rows
          return this.IDEGridControl.GroupTemplates[ group.Level ].HeaderRows;

        if( group.FooterRows == builtList )//look for footer rows
          return this.IDEGridControl.GroupTemplates[ group.Level ].FooterRows;

        if( group.Groups.Count > 0 )
          group = group.Groups[ 0 ];
        else
          group = null;
      }

      RowList rowList = null;

      for( int i = this.IDEGridControl.DataRows.Count - 1, j = 0; ( ( rowList == null )
        && ( j < this.IDEGridControl.DataRows[ i ].DetailGrids.Count ) ); j++ )
      {
        rowList = GetEditorRowList( this.IDEGridControl.DataRows[ i ].DetailGrids[ j ], builtList );
      }

      return rowList;
    }

    /// <summary>
    /// Depth-first search of the DetailGridEditor tree for the editor whose
    /// PersistedDetailGridTemplate is the given persisted grid. The current node is checked first.
    /// Then, for each child, that child's own children are searched recursively before the child
    /// itself is compared. A null target matches only when the starting editor's template is null,
    /// and otherwise the result is null.
    /// </summary>
    private DetailGridEditor GetDetailGridEditor( DetailGrid persistedDetailGridToScanFor, DetailGridEditor ideDetailGridToScan )
    {
      DetailGridEditor returnValue = null;

      if( persistedDetailGridToScanFor == ideDetailGridToScan.PersistedDetailGridTemplate )
        return ideDetailGridToScan;

      if( persistedDetailGridToScanFor != null )
      {
        foreach( DetailGridEditor detailEditor in ideDetailGridToScan.DetailGridTemplates )
        {
          foreach( DetailGridEditor detailEditor2 in detailEditor.DetailGridTemplates )
          {
            returnValue = GetDetailGridEditor( persistedDetailGridToScanFor, detailEditor2 );

            if( returnValue != null )
              return returnValue;
          }

          if( persistedDetailGridToScanFor == detailEditor.PersistedDetailGridTemplate )
          {
            returnValue = detailEditor;
            break;
          }
        }
      }

      return returnValue;
    }

    /// <summary>
    /// Picks black for light colors and white for dark ones, giving a contrasting highlight.
    /// </summary>
    private Color GetHighlightColor( System.Drawing.Color colorToHighlight )
    {
      if( IsLightColor( colorToHighlight ) )
        return Color.Black;
      else
        return Color.White;
    }

    /// <summary>
    /// A color counts as light when its HSL lightness is above 0.5, or when its saturation is above
    /// 0.5 and its lightness is above 0.4. Red (255,0,0) has lightness 0.5 and saturation 1, so it
    /// is light through the second test. Gray (96,96,96) has lightness about 0.38 and saturation 0,
    /// so it is dark.
    /// </summary>
    private bool IsLightColor( Color color )
    {
      return ( ( color.GetBrightness() > 0.5 )
        || ( ( color.GetSaturation() > 0.5 ) && ( color.GetBrightness() > 0.4 ) ) );
    }

    /// <summary>
    /// Same reverse lookup as GetBuiltEditorOf, run over m_templateEditorDictionary, except that
    /// any IComponent key is returned rather than only a GridElement.
    /// </summary>
    private System.ComponentModel.IComponent GetTemplateEditorOf( System.ComponentModel.IComponent persistedElement )
    {
      if( persistedElement == null )
        return null;

      System.ComponentModel.IComponent editorElement = null;

      if( persistedElement is RowSelector )
      {
        Row persistedRow = ( (RowSelector)persistedElement ).Row;

        if( this.m_templateEditorDictionary.ContainsValue( persistedRow ) )
        {
          foreach( object editorRow in this.m_templateEditorDictionary.Keys )
          {
            if( persistedRow == this.m_templateEditorDictionary[ editorRow ] )
            {
              editorElement = ( (Row)editorRow ).RowSelector;
              break;
            }
          }
        }
      }
      else
      {
        if( this.m_templateEditorDictionary.ContainsValue( persistedElement ) )
        {
          foreach( object editorElementOrRow in this.m_templateEditorDictionary.Keys )
          {
            if( persistedElement == this.m_templateEditorDictionary[ editorElementOrRow ] )
            {
              editorElement = editorElementOrRow as System.ComponentModel.IComponent;
              break;
            }
          }
        }
      }

      return editorElement;
    }

    /// <summary>
    /// Finds the CellRow that owns the given cell collection by reference. It checks the data row
    /// template first, then the fixed header, header, footer and fixed footer rows, then the header
    /// and footer rows of each group template. Detail grid templates are not searched, so their
    /// rows yield null.
    /// </summary>
    private CellRow GetParentRow( GridControl parentGrid, Xceed.Grid.Collections.CellList cellList )
    {
      if( parentGrid == null )
        throw new ArgumentNullException( "parentGrid" );

      if( cellList == null )
        return null;

      if( parentGrid.DataRowTemplate.Cells == cellList )
        return parentGrid.DataRowTemplate;
      
      // The ?? chain stops at the first list that contains the owner.
      CellRow parentRow = GetParentRow( parentGrid.FixedHeaderRows, cellList ) ??
        GetParentRow( parentGrid.HeaderRows, cellList ) ??
        GetParentRow( parentGrid.FooterRows, cellList ) ??
        GetParentRow( parentGrid.FixedFooterRows, cellList );

      if( parentRow == null )
      {
        foreach( Group group in parentGrid.GroupTemplates )
        {
          parentRow = 
            GetParentRow( group.HeaderRows, cellList ) ??
            GetParentRow( group.FooterRows, cellList );

          if( parentRow != null )
            break;
        }
      }

      return parentRow;
    }

    /// <summary>
    /// Linear scan for the CellRow whose Cells collection is the same instance as cellList. Rows
    /// that are not CellRows are skipped.
    /// </summary>
    private CellRow GetParentRow( RowList rowList, Xceed.Grid.Collections.CellList cellList )
    {
      if( rowList == null )
        throw new ArgumentNullException( "parentGrid" );

      if( cellList == null )
        return null;

      foreach( Row row in rowList )
      {
        if( row is CellRow && ( (CellRow)row ).Cells == cellList )
          return (CellRow)row;
      }

      return null;
    }

    /// <summary>
    /// Returns the section list that holds a row and the descriptor of the property that exposes
    /// that list. A row of the master grid maps by Location onto one of the grid's four section
    /// lists. Any other row maps onto its parent group's HeaderRows or FooterRows, with the inner
    /// top and bottom locations folded in. Other locations, such as data rows, return null and
    /// leave propDescriptor null.
    /// </summary>
    private RowList GetParentRowList( Row row, ref PropertyDescriptor propDescriptor )
    {
      propDescriptor = null;
      GroupBase parentGroup = row.ParentGroup;
      GridControl gridControl = row.GridControl;

      if( IsMasterGrid( parentGroup ) )
      {
        if( gridControl == null )
          return null;

        switch( row.Location )
        {
          case RowLocation.FixedFooterRows:
            propDescriptor = TypeDescriptor.GetProperties( gridControl )[ "FixedFooterRows" ];
            return gridControl.FixedFooterRows;

          case RowLocation.FixedHeaderRows:
            propDescriptor = TypeDescriptor.GetProperties( gridControl )[ "FixedHeaderRows" ];
            return gridControl.FixedHeaderRows;

          case RowLocation.FooterRows:
            propDescriptor = TypeDescriptor.GetProperties( gridControl )[ "FooterRows" ];
            return gridControl.FooterRows;

          case RowLocation.HeaderRows:
            propDescriptor = TypeDescriptor.GetProperties( gridControl )[ "HeaderRows" ];
            return gridControl.HeaderRows;

          default:
            break;
        }
      }
      else
      {
        switch( row.Location )
        {
          case RowLocation.FooterRows:
          case RowLocation.InnerBottomFooterRows:
            propDescriptor = TypeDescriptor.GetProperties( parentGroup )[ "FooterRows" ];
            return parentGroup.FooterRows;

          case RowLocation.HeaderRows:
          case RowLocation.InnerTopHeaderRows:
            propDescriptor = TypeDescriptor.GetProperties( parentGroup )[ "HeaderRows" ];
            return parentGroup.HeaderRows;

          default:
            break;
        }
      }

      return null;
    }

    /// <summary>
    /// Convenience overload for callers that do not need the descriptor.
    /// </summary>
    private RowList GetParentRowList( Row row )
    {
      PropertyDescriptor propDescriptor = null;
      return GetParentRowList( row, ref propDescriptor );
    }

    /// <summary>
    /// Builds a label such as "Grid Fixed Header Section" or "Group Footer Section". When the
    /// parent is neither a DetailGrid nor a Group, the prefix is empty, and the label starts with a
    /// space.
    /// </summary>
    private string GetRowDescription( Row row )
    {
      string returnValue = string.Empty;
      DetailGrid parentDetailGrid = row.ParentGroup as DetailGrid;
      Group parentGroup = row.ParentGroup as Group;

      if( parentDetailGrid != null )
        returnValue = "Grid";
      else if( parentGroup != null )
        returnValue = "Group";

      switch( row.Location )
      {
        case RowLocation.FixedFooterRows:
          returnValue += " Fixed Footer";
          break;
        case RowLocation.FixedHeaderRows:
          returnValue += " Fixed Header";
          break;
        case RowLocation.HeaderRows:
        case RowLocation.InnerTopHeaderRows:
          returnValue += " Header";
          break;
        case RowLocation.FooterRows:
        case RowLocation.InnerBottomFooterRows:
          returnValue += " Footer";
          break;
        // A data row has no section of its own, so the side chosen by the last drag evaluation,
        // m_dropBefore, decides between Header and Footer.
        case RowLocation.DataRow:
        case RowLocation.NoLocation:
          if( this.m_dropBefore )
            returnValue += " Header";
          else
            returnValue += " Footer";
          break;
        default:
          returnValue += " " + row.Location.ToString();
          break;
      }

      return returnValue + " Section";
    }

    /// <summary>
    /// Resolves a screen drag point into a target list, a target row, a before-or-after side and an
    /// indent shift, and returns false when no useful drop exists there. The ref outputs can be
    /// changed even when it returns false. Selectors and cells are first turned into their rows,
    /// and the drag's own drop source is rejected.
    /// </summary>
    private bool GetDragTargetRow( Point dragPoint, ref RowList rowList, ref Row targetRow,
      ref bool before, ref int decreasedIndent )
    {
      //target must be a row (or part of it) or a spacerrow or spacervisual
      VisualGridElement dropElement = this.IDEGridControl.GetVisualGridElementAtPoint( this.IDEGridControl.PointToClient( dragPoint ) );

      //from the row selector, fetch the row
      if( dropElement is RowSelector )
        dropElement = ( (RowSelector)dropElement ).Row;

      //from a cell, fetch the row
      if( dropElement is Cell )
        dropElement = ( (Cell)dropElement ).ParentRow;


      //row no found
      if( ( dropElement == null ) || ( dropElement == this.CurrentDropSource ) )
        return false;


      //evaluate the drop section
      //SpacerRow heights is set a 0 if not visible. Their "PointToClient" is not implemented.

      if( dropElement is SpacerRow )
      {
        // A spacer row in the inner bottom footer position counts as a drop before it. The
        // negative side-margin width moves the drop line outward.
        Row spacerRow = dropElement as SpacerRow;
        before = ( spacerRow.Location == RowLocation.InnerBottomFooterRows );
        decreasedIndent = -spacerRow.ParentGrid.SideMargin.Width;
      }
      else if( dropElement is EmptySectionRow )
      {
        // An empty section row always takes the drop before it.
        before = true;
      }
      else
        before = dropElement.PointToClient( dragPoint ).Y < ( dropElement.ClientRectangle.Height / 2 );


      //no infinite cycle
      if( ( dropElement == this.m_dropRowForDropLine ) && ( before == this.m_dropBefore ) )
      {
        // Reuses the cached drop-line target when the element and side have not changed.
        rowList = this.m_dropRowList;
        targetRow = this.m_dropRowForDropLine;
      }

      //set row list and target row
      else if( dropElement is GroupMargin )
      {
        //check to see if the drag target is over the group margin
        GetDragTargetOverGroupMargin( dragPoint, (GroupMargin)dropElement, ref rowList, ref targetRow, ref before,
          ref decreasedIndent );
      }
      else if( dropElement is DataRow )
      {
        // if the target is over a data row
        // and there are more than one, 
        // do not allow because you would
        // have to insert the row at a specific
        // location which is facalt
        if( ( ( (GridElement)dropElement ).ParentGrid.DataRows.Count > 1 )
          && ( ( before && dropElement != ( (GridElement)dropElement ).ParentGrid.DataRows[ 0 ] )
          || ( !before && dropElement != ( (GridElement)dropElement ).ParentGrid.DataRows[ ( (GridElement)dropElement ).ParentGrid.DataRows.Count - 1 ] ) ) )
        {
          // With more than one data row, a drop is allowed only before the first or after the
          // last. With three rows, a drop before the middle row returns false.
          return false;
        }

        GetDragTargetOverDataRow( dropElement as DataRow, ref rowList, ref targetRow, ref before, ref decreasedIndent );
      }
      else if( ( dropElement is Row ) && !( dropElement is DataRow ) )
      {
        targetRow = (Row)dropElement;
        // Any other row is its own target, dropped into the section list that holds it.
        rowList = GetParentRowList( targetRow );
      }
      else
        return false;

      // Within the same list, a move that would leave the source where it is returns false. For a
      // source at index 2, the rejected moves are targeting index 2 itself, dropping before index
      // 3, and dropping after index 1.
      if( this.GetParentRowList( (Xceed.Grid.Row)m_dragSource ) == rowList )
      {
        if( rowList.IndexOf( (Xceed.Grid.Row)m_dragSource ) == rowList.IndexOf( targetRow ) )
          return false;

        if( before )
        {
          if( rowList.IndexOf( (Xceed.Grid.Row)m_dragSource ) == rowList.IndexOf( targetRow ) - 1 )
            return false;
        }
        else
        {
          if( rowList.IndexOf( (Xceed.Grid.Row)m_dragSource ) == rowList.IndexOf( targetRow ) + 1 )
            return false;
        }
      }

      return true;
    }
  }
}
