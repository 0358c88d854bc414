/*
 * Builds and maintains the design-time editor copy of a persisted grid. LoadIDEGrid schedules a
 * single pass on the next application idle, which rebuilds the IDE grid from the persisted one:
 * margins, header, group and footer rows, the data row template and its styles, columns and sort
 * order, then detail grids recursively. m_templateEditorDictionary maps each editor to its
 * persisted template, so the master grid and each parent detail grid must be loaded before their
 * children can find their parent editor. The other members do related work: they resolve drag-drop
 * targets, destroy a column's cell components, test whether a component belongs to the persisted
 * grid tree, stretch a placeholder column on resize, and attach or detach event handlers.
 */
using System;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;


using Xceed.Grid.Collections;
using Xceed.UI;


namespace Xceed.Grid.Design
{
  internal partial class GridControlEditor : ThemedControl
  {
    /// <summary>
    /// Resolves a drop over the data row template into a slot among the parent group's headers or
    /// footers. A drop above it becomes "after the last header row", or "before the first data row"
    /// if the group has no headers. A drop below it becomes "before the first footer row", or
    /// "after the last data row" if there are no footers. The caller's rowList, targetRow and
    /// before are overwritten in place.
    /// </summary>
    private void GetDragTargetOverDataRow( DataRow target, ref RowList rowList, ref Row targetRow, ref bool before, ref int decreasedIndent )
    {
      GroupBase parentGroup = target.ParentGroup;
      DetailGrid parentGrid = target.ParentGrid;

      // Here before means the pointer is above the data row. It is flipped to false when header
      // rows exist, because the new row then goes after the last header.
      if( before )
      {
        rowList = parentGroup.HeaderRows;

        if( rowList.Count > 0 )
        {
          before = false;
          targetRow = rowList[ rowList.Count - 1 ];
        }
        else
        {
          targetRow = parentGrid.DataRows[ 0 ];
        }
      }
      else
      {
        rowList = parentGroup.FooterRows;

        if( rowList.Count > 0 )
        {
          before = true;
          targetRow = rowList[ 0 ];
        }
        else
        {
          targetRow = parentGrid.DataRows[ parentGrid.DataRows.Count - 1 ];
        }
      }
    }

    /// <summary>
    /// Resolves a drop over a group margin into a row list, a target row and a before/after flag.
    /// When the group's own header or footer rows exist, it picks the row under the pointer.
    /// Otherwise it walks down through each first child group to find the nearest non-empty header
    /// or footer list, and falls back to the grid's first or last data row.
    /// </summary>
    private void GetDragTargetOverGroupMargin( Point dragPoint, GroupMargin target, ref RowList rowList, ref Row targetRow, ref bool before, ref int decreasedIndent )
    {
      if( before )
      {
        rowList = target.ParentGroup.HeaderRows;

        if( rowList.Count > 0 )
        {
          before = false;
          targetRow = rowList[ rowList.Count - 1 ];

          // Each header row whose vertical span contains the pointer replaces the default target,
          // so where rows share a boundary pixel the later row wins. Example: for a row 20 pixels
          // high, a local Y of 7 is under 10 and sets before to true, while a Y of 15 leaves it
          // false.
          foreach( Row row in rowList )
          {
            Point dragPointInRow = row.PointToClient( dragPoint );

            if( ( dragPointInRow.Y >= 0 ) && ( dragPointInRow.Y <= row.ClientRectangle.Bottom ) )
            {
              targetRow = row;

              if( dragPointInRow.Y < row.ClientRectangle.Height / 2 )
                before = true;
            }
          }
        }
        else
        {
          Group downTarget = ( target.ParentGroup as Group );
          RowList downRowList = rowList;

          // Descends only through Groups[0] at each level. Example: the group has no headers, its
          // first child has none, and the grandchild has two, so the target becomes the
          // grandchild's first header and before stays true. rowList keeps referring to the
          // original, empty header list.
          while( ( downTarget != null ) && ( downRowList.Count == 0 ) )
          {
            if( downTarget.Groups.Count > 0 )
            {
              downTarget = downTarget.Groups[ 0 ];
              downRowList = downTarget.HeaderRows;
            }
            else
              downTarget = null;
          }

          if( downRowList.Count > 0 )
          {
            targetRow = downRowList[ 0 ];
          }
          else
          {
            targetRow = target.ParentGrid.DataRows[ 0 ];
          }
        }
      }
      else
      {
        rowList = target.ParentGroup.FooterRows;

        if( rowList.Count > 0 )
        {
          before = true;
          targetRow = rowList[ 0 ];

          // This mirrors the header case. The footer under the pointer becomes the target, and a
          // pointer in its lower half switches the drop to after that row.
          foreach( Row row in rowList )
          {
            Point dragPointInRow = row.PointToClient( dragPoint );

            if( ( dragPointInRow.Y >= 0 ) && ( dragPointInRow.Y <= row.ClientRectangle.Bottom ) )
            {
              targetRow = row;

              if( dragPointInRow.Y >= row.ClientRectangle.Height / 2 )
                before = false;
            }
          }
        }
        else
        {
          Group upTarget = ( target.ParentGroup as Group );
          RowList upRowList = rowList;

          // The same descent as for headers, but over footer lists. The last footer row found
          // becomes the target, so the drop lands just before it only when before is still true
          // from the caller.
          while( ( upTarget != null ) && ( upRowList.Count == 0 ) )
          {
            if( upTarget.Groups.Count > 0 )
            {
              upTarget = upTarget.Groups[ 0 ];
              upRowList = upTarget.FooterRows;
            }
            else
              upTarget = null;
          }

          if( upRowList.Count > 0 )
          {
            targetRow = upRowList[ upRowList.Count - 1 ];
          }
          else
          {
            targetRow = target.ParentGrid.DataRows[ target.ParentGrid.DataRows.Count - 1 ];
          }
        }
      }
    }

    /// <summary>
    /// The null check makes repeated calls before the idle event fires do nothing, so one pending
    /// load runs at most.
    /// </summary>
    private void LoadIDEGrid()
    {
      if( m_delayedLoadIDEGridHandler == null )
      {
        // 
        // Delay this process just in case nested MasterGrid and DetailGrids controls have to be loaded as well.
        // This ensures that we load from the outside in.
        // 
        m_delayedLoadIDEGridHandler = new EventHandler( this.m_delayedLoadIDEGrid_Idle );
        System.Windows.Forms.Application.Idle += m_delayedLoadIDEGridHandler;
      }
    }

    /// <summary>
    /// Only the top-level detail templates are visited here; the single-template overload recurses
    /// into nested ones.
    /// </summary>
    private void LoadIDEDetailGrids()
    {
      foreach( DetailGrid detailGridTemplate in this.PersistedGridControl.DetailGridTemplates )
      {
        this.LoadIDEDetailGrids( detailGridTemplate );
      }
    }

    /// <summary>
    /// Builds one DetailGridEditor from a persisted template. It attaches the editor to the master
    /// IDE grid or to the parent's editor, which is found through the template dictionary, so the
    /// parent must already be registered. It then copies margins, rows, groups, the data row
    /// template, styles, columns and sort order, and finally recurses into child templates.
    /// </summary>
    private void LoadIDEDetailGrids( DetailGrid persistedDetailGridTemplate )
    {
      DetailGridEditor newDetailGridController = new DetailGridEditor( persistedDetailGridTemplate );
      newDetailGridController.CollapsedChanged += new EventHandler( this.builtDetailGrid_CollapsedChanged );

      if( this.IsMasterGrid( persistedDetailGridTemplate.ParentGrid ) )
      {
        this.IDEGridControl.DetailGridTemplates.Add( newDetailGridController );
      }
      else
      {
        DetailGridEditor gridControlEditor = (DetailGridEditor)this.GetTemplateEditorOf( persistedDetailGridTemplate.ParentGrid );
        gridControlEditor.DetailGridTemplates.Add( newDetailGridController );
      }

      // Registration happens before the children are loaded at the end, which lets their
      // GetTemplateEditorOf lookups find this editor.
      this.AddToTemplateEditorDictionary( newDetailGridController, persistedDetailGridTemplate );

      // The design data row is created with the persisted template's exact runtime type, and a
      // DesignRowSelector is passed to its constructor. Activator.CreateInstance throws
      // MissingMethodException if that type has no matching constructor.
      newDetailGridController.DataRowTemplate = (DataRow)Activator.CreateInstance( persistedDetailGridTemplate.DataRowTemplate.GetType(), new object[] { new DesignRowSelector() } );

      this.CopyComponentProperties( persistedDetailGridTemplate, newDetailGridController );
      this.CopyComponentProperties( persistedDetailGridTemplate.SideMargin, newDetailGridController.SideMargin );
      this.CopyComponentProperties( persistedDetailGridTemplate.BottomMargin, newDetailGridController.BottomMargin );
      this.CopyComponentProperties( persistedDetailGridTemplate.TopMargin, newDetailGridController.TopMargin );

      this.LoadRows( persistedDetailGridTemplate.HeaderRows, newDetailGridController.HeaderRows );

      GroupEditor lastGroup = null;

      foreach( Group groupTemplate in persistedDetailGridTemplate.GroupTemplates )
      {
        // Each group editor is created relative to the previous one so the chain mirrors the
        // persisted order. If AddGroupEditor returns null, that group's rows are skipped and the
        // next group gets null as its predecessor.
        lastGroup = this.AddGroupEditor( lastGroup, groupTemplate );

        if( lastGroup != null )
        {
          this.LoadRows( groupTemplate.HeaderRows, lastGroup.HeaderRows );
          this.LoadRows( groupTemplate.FooterRows, lastGroup.FooterRows );
        }
      }

      this.CopyComponentProperties( persistedDetailGridTemplate.DataRowTemplate, newDetailGridController.DataRowTemplate );

      // These are set after CopyComponentProperties so copied persisted values cannot re-enable
      // current or selected state on the design template.
      newDetailGridController.DataRowTemplate.CanBeCurrent = false;
      newDetailGridController.DataRowTemplate.CanBeSelected = false;
      this.SubscribeToRowEvents( newDetailGridController.DataRowTemplate, true );

      foreach( VisualGridElementStyle dataRowTemplateStyle in persistedDetailGridTemplate.DataRowTemplateStyles )
      {
        this.AddDataRowStyleEditor( newDetailGridController, -1, dataRowTemplateStyle );
      }

      this.LoadRows( persistedDetailGridTemplate.FooterRows, newDetailGridController.FooterRows );

      this.UpdateColumnComponents( persistedDetailGridTemplate, newDetailGridController, false );

      this.CreateEmptyDetailColumn( newDetailGridController, false );

      this.UpdateDataRowComponent( persistedDetailGridTemplate, newDetailGridController, false );

      // Sorting is rebuilt by FieldName against the editor's own columns. Persisted sort columns
      // with no matching editor column are dropped, and any direction other than Ascending is
      // passed as false.
      newDetailGridController.SortedColumns.Clear();

      foreach( Column column in persistedDetailGridTemplate.SortedColumns )
      {
        Column localizedColumn = newDetailGridController.Columns[ column.FieldName ];

        if( localizedColumn != null )
        {
          newDetailGridController.SortedColumns.Add( localizedColumn, ( column.SortDirection == SortDirection.Ascending ) );
        }
      }

      // Recursion runs after this editor is registered and populated, so nested templates can
      // resolve it as their parent.
      foreach( DetailGrid childDetailGridTemplate in persistedDetailGridTemplate.DetailGridTemplates )
      {
        this.LoadIDEDetailGrids( childDetailGridTemplate );
      }
    }

    /// <summary>
    /// Performs the actual load once per LoadIDEGrid call, detaching itself first so later idle
    /// events do nothing. m_preventBuild and m_suppressComponentModification are held for the whole
    /// rebuild and restored in the finally block. Building is resumed explicitly with Build(false)
    /// only after the registry setting is read.
    /// </summary>
    private void m_delayedLoadIDEGrid_Idle( object sender, System.EventArgs e )
    {
      if( m_delayedLoadIDEGridHandler != null )
      {
        System.Windows.Forms.Application.Idle -= m_delayedLoadIDEGridHandler;
        m_delayedLoadIDEGridHandler = null;
      }

      if( this.PersistedGridControl == null )
      {
        return;
      }

      Cursor.Current = Cursors.WaitCursor;

      m_preventBuild++;
      m_suppressComponentModification = true;

      this.IDEGridControl.BeginInit();

      try
      {
        // The IDE grid and the template dictionary are emptied first because the load may run
        // again on an already populated editor; stale rows, detail editors or mappings would
        // otherwise remain.
        this.IDEGridControl.Clear();

        this.IDEGridControl.DetailGridTemplates.Clear();

        m_templateEditorDictionary.Clear();
        this.AddToTemplateEditorDictionary( this.IDEGridControl.RowSelectorPane, this.PersistedGridControl.RowSelectorPane );

        // The IDE data row template takes the persisted template's runtime type with a
        // DesignRowSelector, so any later copy of its properties applies to a matching type.
        this.IDEGridControl.DataRowTemplate = (DataRow)Activator.CreateInstance( this.PersistedGridControl.DataRowTemplate.GetType(), new object[] { new DesignRowSelector() } );
        this.IDEGridControl.RowSelectorPane.ResetVisible();

        this.CopyComponentProperties( this.PersistedGridControl.SideMargin, this.IDEGridControl.SideMargin );
        this.CopyComponentProperties( this.PersistedGridControl.RowSelectorPane, this.IDEGridControl.RowSelectorPane );

        // Avoid at un-desirable double-click events on the RowSelector or the GridControl.
        this.IDEGridControl.DoubleClick -= new EventHandler( this.GridElement_DoubleClick );
        this.IDEGridControl.RowSelectorPane.WidthChanged -= new EventHandler( this.RowSelectorPane_WidthChanged );
        this.IDEGridControl.RowSelectorPane.MouseEnter -= new EventHandler( this.GridElement_MouseEnter );
        this.IDEGridControl.RowSelectorPane.MouseLeave -= new EventHandler( this.GridElement_MouseLeave );

        // Removing before adding leaves exactly one subscription per handler across repeated
        // loads. Removing a delegate that is not attached does nothing, and delegates built from
        // the same instance method compare equal.
        this.IDEGridControl.DoubleClick += new EventHandler( this.GridElement_DoubleClick );
        this.IDEGridControl.RowSelectorPane.WidthChanged += new EventHandler( this.RowSelectorPane_WidthChanged );
        this.IDEGridControl.RowSelectorPane.MouseEnter += new EventHandler( this.GridElement_MouseEnter );
        this.IDEGridControl.RowSelectorPane.MouseLeave += new EventHandler( this.GridElement_MouseLeave );

        this.IDEGridControl.Title = this.PersistedGridControl.Title;
        this.CopyComponentProperties( this.PersistedGridControl, this.IDEGridControl );

        // Row lists are loaded in their visual order: fixed headers, headers, group headers and
        // footers, the data row template, footers, then fixed footers.
        this.LoadRows( this.PersistedGridControl.FixedHeaderRows, this.IDEGridControl.FixedHeaderRows );
        this.LoadRows( this.PersistedGridControl.HeaderRows, this.IDEGridControl.HeaderRows );

        GroupEditor lastGroup = null;

        foreach( Group groupTemplate in this.PersistedGridControl.GroupTemplates )
        {
          lastGroup = this.AddGroupEditor( lastGroup, groupTemplate );

          if( lastGroup != null )
          {
            this.LoadRows( groupTemplate.HeaderRows, lastGroup.HeaderRows );
            this.LoadRows( groupTemplate.FooterRows, lastGroup.FooterRows );
          }
        }

        this.CopyComponentProperties( this.PersistedGridControl.DataRowTemplate, this.IDEGridControl.DataRowTemplate );
        // The row selector of the data row is a separate component, so its properties need their
        // own copy besides the row's.
        this.CopyComponentProperties( this.PersistedGridControl.DataRowTemplate.RowSelector, this.IDEGridControl.DataRowTemplate.RowSelector );

        this.IDEGridControl.DataRowTemplate.CanBeCurrent = false;
        this.IDEGridControl.DataRowTemplate.CanBeSelected = false;
        this.SubscribeToRowEvents( this.IDEGridControl.DataRowTemplate, true );

        foreach( VisualGridElementStyle dataRowTemplateStyle in this.PersistedGridControl.DataRowTemplateStyles )
        {
          this.AddDataRowStyleEditor( -1, dataRowTemplateStyle );
        }

        this.LoadRows( this.PersistedGridControl.FooterRows, this.IDEGridControl.FooterRows );
        this.LoadRows( this.PersistedGridControl.FixedFooterRows, this.IDEGridControl.FixedFooterRows );

        this.UpdateColumnComponents( false );

        this.UpdateDataRowComponent( false );

        // Eventually update the GridControl's SortedColumns.
        this.IDEGridControl.SortedColumns.Clear();

        foreach( Column column in this.PersistedGridControl.SortedColumns )
        {
          // Column lookups go by FieldName. Sort entries whose field has no IDE column are
          // skipped, and any direction other than Ascending is added as descending.
          if( this.IDEGridControl.Columns[ column.FieldName ] != null )
            this.IDEGridControl.SortedColumns.Add( this.IDEGridControl.Columns[ column.FieldName ], ( column.SortDirection == SortDirection.Ascending ) );
        }

        // Detail grids are loaded only after the master's columns and rows exist, and
        // UpdateDetailGrids then refreshes the IDE grid's detail layout.
        this.LoadIDEDetailGrids();
        this.IDEGridControl.UpdateDetailGrids();
      }
      catch( Exception )
      {
        // The exception propagates unchanged, and the finally block still ends initialization and
        // restores the counters, so the editor is not left stuck in init mode.
        throw;
      }
      finally
      {
        // Detaches the loading-time paint handler once loading ends, whether it succeeded or
        // threw.
        this.IDEGridControl.Paint -= new PaintEventHandler( this.IDEGridControlLoading_Paint );
        this.IDEGridControl.EndInit();

        this.CleanupUnusedCellComponents();

        m_preventBuild--;
        m_suppressComponentModification = false;
        // This sits in the finally block, so the flag becomes true even when the rebuild throws.
        m_loadCompleted = true;

        Cursor.Current = Cursors.Default;
      }
      // This runs only when the load did not throw. OpenSubKey returns null for a missing key, and
      // the using statement accepts null.
      using(RegistryKey registry = Registry.CurrentUser.OpenSubKey( GridControlDesigner.RegistryDesignerPath ))
      {
        try
        {
          // We read the registry to know
          // if the empty sections are visible.
          if( registry != null )
          {
            // The value must be a string that Boolean.Parse accepts. Example: "True" sets the
            // property to true, while "1" throws FormatException, which the catch swallows,
            // leaving EmptySectionsVisible unchanged.
            object emptySections = registry.GetValue( ShowEmptySectionsRegValueName );
            if( emptySections != null )
              this.EmptySectionsVisible = Boolean.Parse( (string)emptySections );
          }
        }
        catch
        {
          // We cannot read data from the registry
        }
      }
      // Build runs last, after m_preventBuild is decremented and EmptySectionsVisible is read, so
      // the rebuilt view reflects both.
      this.Build( false );
    }

    /// <summary>
    /// Each source row gets an editor in destination, in the source list's order, with -1 passed as
    /// the index for every row.
    /// </summary>
    private void LoadRows( RowList source, RowList destination )
    {
      foreach( Row row in source )
      {
        this.AddRowEditor( -1, destination, row );
      }
    }

    /// <summary>
    /// Destroys the designer components of every cell belonging to a persisted column in its owning
    /// grid. This covers header, group and footer rows, fixed rows for the master grid only, and
    /// the column's cell in the data row template. Every CellRow must keep its cells aligned with
    /// the column Index.
    /// </summary>
    private void DestroyColumnCells( Column persistedColumn )
    {
      DetailGrid persistedDetailGrid;

      // For a master column the grid is taken from the row selector pane's parent grid, which is
      // the grid object that owns the master's header, group and footer lists.
      if( this.IsMasterGrid( persistedColumn.ParentGrid ) )
      {
        persistedDetailGrid = this.PersistedGridControl.RowSelectorPane.ParentGrid;
      }
      else
      {
        persistedDetailGrid = persistedColumn.ParentGrid;
      }

      if( this.IsMasterGrid( persistedDetailGrid ) )
      {
        this.DestroyRowListColumnCells( persistedColumn, this.PersistedGridControl.FixedHeaderRows );
        this.DestroyRowListColumnCells( persistedColumn, this.PersistedGridControl.FixedFooterRows );
      }
      this.DestroyRowListColumnCells( persistedColumn, persistedDetailGrid.HeaderRows );

      foreach( Group group in persistedDetailGrid.GroupTemplates )
      {
        this.DestroyRowListColumnCells( persistedColumn, group.HeaderRows );
        this.DestroyRowListColumnCells( persistedColumn, group.FooterRows );
      }

      this.DestroyRowListColumnCells( persistedColumn, persistedDetailGrid.FooterRows );

      // Destoy the column's header (also takes care of the filter edit).
      this.DestroyComponent( ( (CellRow)persistedDetailGrid.DataRowTemplate ).Cells[ persistedColumn.Index ] );
    }

    /// <summary>
    /// Walking from the last index down keeps the remaining indices valid if destroying a component
    /// removes it from the list. Rows that are not CellRows have no cells and are skipped.
    /// </summary>
    private void DestroyRowListColumnCells( Column persistedColumn, RowList rowList )
    {
      for( int i = rowList.Count - 1; i >= 0; i-- )
      {
        CellRow cellRow = rowList[ i ] as CellRow;

        if( cellRow != null )
        {
          this.DestroyComponent( cellRow.Cells[ persistedColumn.Index ] );
        }
      }
    }

    /// <summary>
    /// This is the same backward walk as above, but it destroys whole rows rather than one column's
    /// cells.
    /// </summary>
    private void DestroyRowComponents( RowList rowList )
    {
      for( int i = rowList.Count - 1; i >= 0; i-- )
      {
        this.DestroyComponent( rowList[ i ] );
      }
    }

    /// <summary>
    /// Null is ignored, so rows without a cell at that index do nothing. Otherwise
    /// IDesignerHost.DestroyComponent removes the component from the design container.
    /// </summary>
    private void DestroyComponent( IComponent component )
    {
      if( component != null )
        this.DesignerHost.DestroyComponent( component );
    }

    private void GridControl_Resize( object sender, System.EventArgs e )
    {
      this.ResizeInGridControl();
    }

    private void GroupMargin_WidthChanged( object sender, System.EventArgs e )
    {
      this.ResizeInGridControl();
    }

    /// <summary>
    /// Adds a new String column named by the designer's name service to the given persisted grid,
    /// or to the master when the grid is null or is the master. The work runs in one designer
    /// transaction, so an exception before Commit lets disposal cancel it. The finally block always
    /// restores layout and rebuilds, and it selects the new column whenever the Column object was
    /// constructed.
    /// </summary>
    public void InsertColumn( DetailGrid persistedParentDetailGrid, Column nextPersistedColumn )
    {
      if( this.DesignerHost == null )
        throw new Exception( "Internal error in the grid designer. (41)" );

      if( this.PersistedGridControl == null )
        throw new Exception( "Internal error in the grid designer. (42)" );

      this.IDEGridControl.SuspendLayout();

      this.IDEGridControl.BeginInit();

      Column newCtrl = null;

      try
      {
        INameCreationService nameCreateService = (INameCreationService)this.DesignerHost.GetService( typeof( INameCreationService ) );

        if( nameCreateService == null )
          throw new Exception( "Internal error in the grid designer. (43)" );

        string newName = nameCreateService.CreateName( this.DesignerHost.Container, typeof( Column ) );

        using( DesignerTransaction t = this.DesignerHost.CreateTransaction( "Add " + newName ) )
        {
          newCtrl = new Column( this.CreateColumnName( newName ), typeof( System.String ) );
          try
          {
            // m_addingFromVerb is raised only around Container.Add and lowered in finally even if
            // Add throws, so handlers reacting to the add can tell this path apart.
            m_addingFromVerb++;
            this.DesignerHost.Container.Add( newCtrl, newName );
          }
          finally
          {
            m_addingFromVerb--;
          }

          DetailGrid destDetailGridEditor = null;

          // The persisted grid and its editor must be paired. For the master, both come from each
          // control's row selector pane; for a detail grid, the editor comes from the template
          // dictionary.
          if( ( persistedParentDetailGrid == null ) || this.IsMasterGrid( persistedParentDetailGrid ) )
          {
            persistedParentDetailGrid = this.PersistedGridControl.RowSelectorPane.ParentGrid;
            destDetailGridEditor = this.IDEGridControl.RowSelectorPane.ParentGrid;
          }
          else
          {
            destDetailGridEditor = (DetailGrid)this.GetTemplateEditorOf( persistedParentDetailGrid );
          }

          this.InsertColumnCore(
            persistedParentDetailGrid,
            destDetailGridEditor,
            newCtrl,
            nextPersistedColumn );

          t.Commit();
        }
      }
      finally
      {
        this.IDEGridControl.UpdateDetailGrids();

        this.IDEGridControl.EndInit();
        this.IDEGridControl.ResumeLayout();

        this.Build( false );

        if( newCtrl != null )
        {
          this.SelectComponent( newCtrl, true );
        }
      }
    }

    /// <summary>
    /// Searches each top-level detail template in order, stopping at the first match.
    /// </summary>
    public bool IsChildDetailComponent( object comp )
    {
      bool bFound = false;
      for( int i = 0; ( i < this.PersistedGridControl.DetailGridTemplates.Count ) && ( !bFound ); i++ )
      {
        bFound = this.IsChildDetailComponent( comp, this.PersistedGridControl.DetailGridTemplates[ i ] );
      }
      return bFound;
    }
    /// <summary>
    /// Tests by reference whether comp is any part of this detail grid: margins, the grid itself,
    /// its collections, columns, rows and cells, groups, the data row template, or styles. It then
    /// recurses into nested templates. A null comp returns false, and a null grid throws.
    /// </summary>
    private bool IsChildDetailComponent( object comp, DetailGrid persistedDetailGrid )
    {
      if( persistedDetailGrid == null )
        throw new Exception( "Internal error in the grid designer. (46)" );

      if( comp == null )
        return false;
      if( comp == persistedDetailGrid.SideMargin )
        return true;
      if( comp == persistedDetailGrid.TopMargin )
        return true;
      if( comp == persistedDetailGrid.BottomMargin )
        return true;
      if( comp == persistedDetailGrid )
        return true;
      if( comp == persistedDetailGrid.Columns )
        return true;
      if( comp == persistedDetailGrid.GroupTemplates )
        return true;
      if( comp == persistedDetailGrid.SortedColumns )
        return true;
      foreach( Column c in persistedDetailGrid.Columns )
      {
        if( comp == c )
          return true;
      }

      // Fixed header rows belong to the GridControl, so they are only checked when this detail
      // grid is the master.
      if( ( this.IsMasterGrid( persistedDetailGrid ) && this.IsChildOfRowList( comp, persistedDetailGrid.GridControl.FixedHeaderRows ) )
        || this.IsChildOfRowList( comp, persistedDetailGrid.HeaderRows ) )
      {
        return true;
      }
      foreach( Group g in persistedDetailGrid.GroupTemplates )
      {
        if( comp == g )
          return true;
        if( comp == g.SideMargin )
          return true;
        if( ( this.IsChildOfRowList( comp, g.HeaderRows ) )
          || this.IsChildOfRowList( comp, g.FooterRows ) )
        {
          return true;
        }
      }

      if( ( comp == persistedDetailGrid.DataRowTemplate ) || ( comp == persistedDetailGrid.DataRowTemplate.Cells ) || ( comp == persistedDetailGrid.DataRowTemplate.RowSelector ) )
      {
        return true;
      }
      if( comp == persistedDetailGrid.DataRowTemplateStyles )
      {
        return true;
      }

      foreach( VisualGridElementStyle s in persistedDetailGrid.DataRowTemplateStyles )
      {
        if( comp == s )
        {
          return true;
        }
      }
      foreach( Cell c in persistedDetailGrid.DataRowTemplate.Cells )
      {
        if( comp == c )
        {
          return true;
        }
      }

      if( this.IsChildOfRowList( comp, persistedDetailGrid.FooterRows ) || this.IsChildOfRowList( comp, persistedDetailGrid.GridControl.FixedFooterRows ) )
      {
        return true;
      }

      // Nested detail templates are searched depth-first, stopping at the first match.
      bool bFound = false;
      for( int i = 0; ( i < persistedDetailGrid.DetailGridTemplates.Count ) && ( !bFound ); i++ )
      {
        bFound = this.IsChildDetailComponent( comp, persistedDetailGrid.DetailGridTemplates[ i ] );
      }
      return bFound;
    }

    /// <summary>
    /// Returns false for null or for any GroupBase that is not a DetailGrid, such as a Group. It
    /// returns true only for a DetailGrid with no parent grid.
    /// </summary>
    public bool IsMasterGrid( GroupBase group )
    {
      return ( group is DetailGrid && ( ( ( DetailGrid )group ).ParentGrid == null ) );
    }

    /// <summary>
    /// Unlike the GroupBase overload, this one dereferences its argument, so a null DetailGrid
    /// throws NullReferenceException.
    /// </summary>
    public bool IsMasterGrid( DetailGrid detailGrid )
    {
      return ( detailGrid.ParentGrid == null );
    }

    /// <summary>
    /// Does the same reference test as the detail version, but for the master grid and its fixed
    /// rows and row selector pane. It does not descend into detail templates;
    /// IsChildDetailComponent covers those.
    /// </summary>
    public bool IsChildComponent( object comp )
    {
      GridControl persistedGrid = this.PersistedGridControl;

      if( persistedGrid == null )
        throw new Exception( "Internal error in the grid designer. (46)" );

      if( comp == null )
        return false;
      if( comp == persistedGrid )
        return true;
      if( comp == persistedGrid.SideMargin )
        return true;
      if( comp == persistedGrid.RowSelectorPane.ParentGrid )
        return true;
      if( comp == persistedGrid.Columns )
        return true;
      if( comp == persistedGrid.GroupTemplates )
        return true;
      if( comp == persistedGrid.SortedColumns )
        return true;
      if( comp == persistedGrid.RowSelectorPane )
        return true;
      foreach( Column c in persistedGrid.Columns )
      {
        if( comp == c )
          return true;
      }
      if( this.IsChildOfRowList( comp, persistedGrid.FixedHeaderRows )
        || this.IsChildOfRowList( comp, persistedGrid.HeaderRows ) )
      {
        return true;
      }
      foreach( Group g in persistedGrid.GroupTemplates )
      {
        if( comp == g )
          return true;
        if( comp == g.SideMargin )
          return true;
        if( ( this.IsChildOfRowList( comp, g.HeaderRows ) )
          || this.IsChildOfRowList( comp, g.FooterRows ) )
        {
          return true;
        }
      }

      if( ( comp == persistedGrid.DataRowTemplate ) || ( comp == persistedGrid.DataRowTemplate.Cells ) || ( comp == persistedGrid.DataRowTemplate.RowSelector ) )
      {
        return true;
      }
      if( comp == persistedGrid.DataRowTemplateStyles )
      {
        return true;
      }

      foreach( VisualGridElementStyle s in persistedGrid.DataRowTemplateStyles )
      {
        if( comp == s )
        {
          return true;
        }
      }
      foreach( Cell c in persistedGrid.DataRowTemplate.Cells )
      {
        if( comp == c )
        {
          return true;
        }
      }

      if( this.IsChildOfRowList( comp, persistedGrid.FooterRows ) || this.IsChildOfRowList( comp, persistedGrid.FixedFooterRows ) )
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Matches the list itself, any row, a row's RowSelector, a cell row's cell collection or any
    /// of its cells. Every element of Cells is cast to Cell, which throws InvalidCastException for
    /// any other type.
    /// </summary>
    private bool IsChildOfRowList( object comp, RowList rowList )
    {
      if( comp == rowList )
        return true;

      foreach( Row row in rowList )
      {
        if( row == comp )
          return true;
        if( row.RowSelector == comp )
          return true;

        CellRow cr = ( row as CellRow );

        if( cr != null )
        {
          if( cr.Cells == comp )
            return true;

          foreach( object cell in cr.Cells )
          {
            if( ( Cell )cell == comp ) return true;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Matches the view's size to the persisted grid. When the persisted grid has no columns, the
    /// IDE grid's first column is stretched over the remaining display width. Min, max and width
    /// are all set to that value, so the column cannot be resized by hand.
    /// </summary>
    private void ResizeInGridControl()
    {
      // We need to set the view's width since we aren't using a control with a scrollbar.
      this.Width = this.PersistedGridControl.Width;
      this.Height = this.PersistedGridControl.Height;

      // Need to adjust the column widths since we don't have a horizontal scrollbar
      if( this.PersistedGridControl.Columns.Count == 0 )
      {
        // Example: a display width of 400 with two visible group margins of 20 each and a visible
        // row selector of 15 gives 400 - 40 - 15 = 345. A negative result leaves the column
        // untouched.
        int availableDisplayWidth = this.IDEGridControl.DisplayRectangle.Width;

        foreach( Group group in this.IDEGridControl.GroupTemplates )
        {
          if( group.SideMargin.Visible )
            availableDisplayWidth -= group.SideMargin.Width;
        }

        // Only the first detail template's side margin is subtracted, and only when that template
        // is visible; the margin's own Visible flag is not checked.
        if( ( this.IDEGridControl.DetailGridTemplates.Count > 0 )
          && ( this.IDEGridControl.DetailGridTemplates[ 0 ].Visible ) )
        {
          availableDisplayWidth -= this.IDEGridControl.DetailGridTemplates[ 0 ].SideMargin.Width;
        }

        if( this.IDEGridControl.RowSelectorPane.Visible )
          availableDisplayWidth -= this.IDEGridControl.RowSelectorPane.Width;

        if( ( availableDisplayWidth >= 0 ) && ( this.IDEGridControl.Columns.Count > 0 ) )
        {
          Column ctrl = this.IDEGridControl.Columns[ 0 ];
          ctrl.MinWidth = availableDisplayWidth;
          ctrl.MaxWidth = availableDisplayWidth;
          ctrl.Width = availableDisplayWidth;
        }
      }
    }

    /// <summary>
    /// Subscribing first unsubscribes, so calling it repeatedly for the same cell leaves exactly
    /// one handler per event. A null cell throws ArgumentNullException.
    /// </summary>
    private void SubscribeToCellEvents( Cell cell, bool subscribe )
    {
      if( cell == null )
        throw new ArgumentNullException( "cell" );

      if( subscribe )
      {
        // Make sure the events are added only once.
        this.SubscribeToCellEvents( cell, false );

        cell.MouseDown += new MouseEventHandler( this.GridElement_MouseDown );
        cell.MouseUp += new MouseEventHandler( this.GridElement_MouseUp );
        cell.MouseMove += new MouseEventHandler( this.GridElement_MouseMove );
        cell.MouseEnter += new EventHandler( this.GridElement_MouseEnter );
        cell.MouseLeave += new EventHandler( this.GridElement_MouseLeave );
        cell.DoubleClick += new EventHandler( this.GridElement_DoubleClick );
      }
      else
      {
        cell.MouseDown -= new MouseEventHandler( this.GridElement_MouseDown );
        cell.MouseUp -= new MouseEventHandler( this.GridElement_MouseUp );
        cell.MouseMove -= new MouseEventHandler( this.GridElement_MouseMove );
        cell.MouseEnter -= new EventHandler( this.GridElement_MouseEnter );
        cell.MouseLeave -= new EventHandler( this.GridElement_MouseLeave );
        cell.DoubleClick -= new EventHandler( this.GridElement_DoubleClick );
      }
    }

    /// <summary>
    /// Unlike the cell version, it does not remove existing handlers first, so each subscribe call
    /// adds another copy of every handler.
    /// </summary>
    private void SubscribeToColumnEvents( Column column, bool subscribe )
    {
      if( column == null )
        throw new ArgumentNullException( "column" );

      if( subscribe )
      {
        column.WidthChanged += new EventHandler( this.IDECol_WidthChanged );
        column.VisibleIndexChanged += new EventHandler( this.IDECol_VisibleIndexChanged );
        column.SortDirectionChanged += new EventHandler( this.IDECol_SortDirectionChanged );
        column.FixedChanged += new EventHandler( this.IDECol_FixedChanged );
      }
      else
      {
        column.WidthChanged -= new EventHandler( this.IDECol_WidthChanged );
        column.VisibleIndexChanged -= new EventHandler( this.IDECol_VisibleIndexChanged );
        column.SortDirectionChanged -= new EventHandler( this.IDECol_SortDirectionChanged );
        column.FixedChanged -= new EventHandler( this.IDECol_FixedChanged );
      }
    }

    /// <summary>
    /// Routes mouse-down from the row selector pane, the side margin and the grid body to the same
    /// IDEGridControl_MouseDown handler. The unsubscribe branch removes exactly the set that the
    /// subscribe branch adds.
    /// </summary>
    private void SubscribeToGridEvents( GridControl grid, bool subscribe )
    {
      if( grid == null )
        throw new System.ArgumentNullException( "grid" );

      if( subscribe )
      {
        // Row Selector
        grid.RowSelectorPane.MouseDown += new MouseEventHandler( this.IDEGridControl_MouseDown );

        // GridControl
        grid.SideMargin.MouseDown += new MouseEventHandler( this.IDEGridControl_MouseDown );
        grid.SideMargin.MouseUp += new MouseEventHandler( this.IDEGridControl_MouseUp );

        // The handler is attached to the data row template object current at call time. A template
        // assigned later, as the load does, has no handler unless this method is called again.
        grid.DataRowTemplate.HeightChanged += new System.EventHandler( this.rowEditor_HeightChanged );
        grid.MouseDown += new MouseEventHandler( this.IDEGridControl_MouseDown );
        grid.MouseEnter += new EventHandler( this.IDEGridControl_MouseEnter );
        grid.MouseLeave += new EventHandler( this.IDEGridControl_MouseLeave );
        grid.Paint += new PaintEventHandler( this.IDEGridControl_Paint );

        grid.SortedColumnsChanged += new EventHandler( this.IDEGridControl_SortedColumnsChanged );
        grid.GroupingUpdated += new EventHandler( this.IDEGridControl_GroupingUpdated );
      }
      else
      {
        // Row Selector
        grid.RowSelectorPane.MouseDown -= new MouseEventHandler( this.IDEGridControl_MouseDown );

        // GridControl
        grid.SideMargin.MouseDown -= new MouseEventHandler( this.IDEGridControl_MouseDown );
        grid.SideMargin.MouseUp -= new MouseEventHandler( this.IDEGridControl_MouseUp );

        grid.DataRowTemplate.HeightChanged -= new System.EventHandler( this.rowEditor_HeightChanged );
        grid.MouseDown -= new MouseEventHandler( this.IDEGridControl_MouseDown );
        grid.MouseEnter -= new EventHandler( this.IDEGridControl_MouseEnter );
        grid.MouseLeave -= new EventHandler( this.IDEGridControl_MouseLeave );
        grid.Paint -= new PaintEventHandler( this.IDEGridControl_Paint );

        grid.SortedColumnsChanged -= new EventHandler( this.IDEGridControl_SortedColumnsChanged );
        grid.GroupingUpdated -= new EventHandler( this.IDEGridControl_GroupingUpdated );
      }
    }
  }
}
