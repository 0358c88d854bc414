using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Grid;
using Xceed.Grid.Collections;
using Xceed.UI;
using Xceed.Utils.Windows;

namespace Xceed.Grid.Design
{
  internal partial class GridControlEditor : ThemedControl
  {
/// <exclude/>
    private void SetDeletedCellAppearance( Cell builtCell, bool deleted )
    {
      // In row deletion only data cells are marked; cells of an EmptyColumn are never marked.
      if( builtCell == null )
        throw new ArgumentNullException( "builtCell" );

      if( ( m_inRowDeletion && !( builtCell is DataCell ) ) || builtCell.ParentColumn is EmptyColumn )
        return;

      if( deleted )
      {
        ( ( VisualGridElement )builtCell ).BackgroundImage
          = m_deletedBitmap;
        ( ( VisualGridElement )builtCell ).BackgroundImageAlignment
          = System.Drawing.ContentAlignment.TopLeft;
      }
      else
      {
        // The background is reset only when it still shows the deleted bitmap, so an image the
        // user set is kept.
        if( ( ( VisualGridElement )builtCell ).BackgroundImage == m_deletedBitmap )
        {
          ( ( VisualGridElement )builtCell ).ResetBackgroundImage();
          ( ( VisualGridElement )builtCell ).ResetBackgroundImageAlignment();
        }
      }

      // The selection tab is only updated on a cell attached to a grid control.
      if( builtCell is ColumnManagerCellEditor
      && ( ( GridElement )builtCell ).GridControl != null )
      {
        ( builtCell as ColumnManagerCellEditor ).SetSelectionTab( deleted );
      }
    }

/// <exclude/>
    private void SetDeletedDataRowTemplateAppearance( DetailGrid ideDetailGrid,
      bool deleted )
    {
      if( deleted )
      {
        DataRow dataRow;
        ( ( VisualGridElement )( ( Row )ideDetailGrid.DataRowTemplate ).RowSelector ).BackgroundImage
          = m_deletedBitmap;
        ( ( VisualGridElement )( ( Row )ideDetailGrid.DataRowTemplate ).RowSelector ).BackgroundImageAlignment
          = System.Drawing.ContentAlignment.TopLeft;

        foreach( object listItem in ideDetailGrid.DataRows )
        {
          dataRow = ( DataRow )listItem;

          ( ( VisualGridElement )dataRow.RowSelector ).BackgroundImage = m_deletedBitmap;
          ( ( VisualGridElement )dataRow.RowSelector ).BackgroundImageAlignment
            = System.Drawing.ContentAlignment.TopLeft;
        }
      }
      else
      {
        // The template's selector is the marker: if it no longer shows the deleted bitmap, data
        // row selectors are left alone.
        if( ( ( VisualGridElement )( ( Row )ideDetailGrid.DataRowTemplate ).RowSelector ).BackgroundImage
        == m_deletedBitmap )
        {
          ( ( VisualGridElement )( ( Row )ideDetailGrid.DataRowTemplate ).RowSelector )
            .ResetBackgroundImage();
          ( ( VisualGridElement )( ( Row )ideDetailGrid.DataRowTemplate ).RowSelector )
            .ResetBackgroundImageAlignment();

          foreach( DataRow dataRow in ideDetailGrid.DataRows )
          {
            ( ( VisualGridElement )dataRow.RowSelector ).ResetBackgroundImage();
            ( ( VisualGridElement )dataRow.RowSelector ).ResetBackgroundImageAlignment();
          }
        }
      }
    }

/// <exclude/>
    private void SetDeletedDataRowTemplateAppearance( bool deleted )
    {
      if( deleted )
      {
        ( ( VisualGridElement )( ( Row )this.IDEGridControl.DataRowTemplate ).RowSelector ).BackgroundImage
          = m_deletedBitmap;
        ( ( VisualGridElement )( ( Row )this.IDEGridControl.DataRowTemplate ).RowSelector ).BackgroundImageAlignment
          = System.Drawing.ContentAlignment.TopLeft;

        foreach( object listItem in this.IDEGridControl.DataRows )
        {
          Row dataRow = ( Row )( DataRow )listItem;

          ( ( VisualGridElement )dataRow.RowSelector ).BackgroundImage = m_deletedBitmap;
          ( ( VisualGridElement )dataRow.RowSelector ).BackgroundImageAlignment
            = System.Drawing.ContentAlignment.TopLeft;
        }
      }
      else
      {
        if( ( ( VisualGridElement )( ( Row )this.IDEGridControl.DataRowTemplate ).RowSelector ).BackgroundImage
        == m_deletedBitmap )
        {
          ( ( VisualGridElement )( ( Row )this.IDEGridControl.DataRowTemplate ).RowSelector )
            .ResetBackgroundImage();
          ( ( VisualGridElement )( ( Row )this.IDEGridControl.DataRowTemplate ).RowSelector )
            .ResetBackgroundImageAlignment();

          foreach( object listItem in this.IDEGridControl.DataRows )
          {
            DataRow dataRow = ( DataRow )listItem;

            ( ( VisualGridElement )dataRow.RowSelector ).ResetBackgroundImage();
            ( ( VisualGridElement )dataRow.RowSelector ).ResetBackgroundImageAlignment();
          }
        }
      }
    }

/// <exclude/>
    private void PerformDrop()
    {
      // Finish the drag & drop.
      ( ( VisualGridElement )m_dragSource ).Capture = false;

      // A drop target whose row has left its grid is treated as no target and the drag is just
      // cancelled.
      if( ( m_dropRowForDropLine == null ) || ( m_dropRowForDropLine.ParentGrid == null ) )
      {
        ResetDropTarget();
      }
      else
      {
        // ResetDropTarget runs even if MoveRow throws, so mouse capture, handlers and the floating
        // window are always released.
        try
        {
          this.MoveRow();
        }
        finally
        {
          // Reset things for drag/drop.
          this.ResetDropTarget();
        }

        // Rebuild the grid so empty sections are updated as well.
        this.Build( true );
      }

      // Runs on both the cancel and the drop path.
      this.UpdateEmptySections();
    }

/// <exclude/>
    private void ResetDropTarget()
    {
      // Reset to default cursor.
      Cursor.Current = Cursors.Default;

      // Reset destination row.
      m_dropRowForDropLine = null;
      m_dropRowList = null;

      // unhook mouse events and release the mouse.
      if( m_dragSource != null )
      {
        // The handlers are removed from the same element that captured the mouse; m_dragSource
        // must still be set here.
        VisualGridElement ideDragSource = ( VisualGridElement )m_dragSource;

        if( ideDragSource.Capture )
          ideDragSource.Capture = false;

        // Unhook the handler frm the IDEGridControl.
        ideDragSource.MouseMove -= new MouseEventHandler( this.dragObject_MouseMove );
        ideDragSource.MouseUp -= new MouseEventHandler( this.dragObject_MouseUp );
        ideDragSource.MouseDown -= new MouseEventHandler( this.dragObject_MouseDown );
      }

      // Destroy the floating window of the row that is being dragged.
      if( m_floatingRow != null )
      {
        // We don't have to set the image of the FloatingWindow to null, since it's
        // implementation takes care of that already.
        m_floatingRow.Close();
        m_floatingRow = null;
      }

      if( m_dragDropToolTip != null )
      {
        m_dragDropToolTip.Close();
        m_dragDropToolTip = null;
      }

      if( m_dragBitmap != null )
      {
        // The drag bitmap is owned here and disposed at the end of every drag.
        m_dragBitmap.Dispose();
        m_dragBitmap = null;
      }

      m_dragSource = null;

      this.IDEGridControl.Invalidate();      
    }

/// <exclude/>
    private void SetDropTarget( Point dragPoint )
    {
      // Check if we're dragging a row. Currently this is the only place that supports D&D.
      if( !( m_dragSource is Row ) )
        return;

      // Get the current screen location and move the floating row.
      if( m_floatingRow != null )
      {
        m_floatingRow.SetLocation( dragPoint );
      }

      // First we need to find the 'RowList' we're dropping on.
      Row dropRow = null;
      RowList dropRowList = null;

      bool dropBefore = false;
      int decreasedIndent = 0;

      if( this.GetDragTargetRow( dragPoint, ref dropRowList, ref dropRow, ref dropBefore,
        ref decreasedIndent ) )
      {
        // Check if they're the same, if not the case we need to reset the control, since the
        // 'DropAllowed' flag depends on the selected row.
        if( ( dropRow != m_dropRowForDropLine ) || ( dropBefore != m_dropBefore )
        || ( dropRowList != m_dropRowList ) )
        {
          m_dropRowList = dropRowList;
          m_dropRowForDropLine = dropRow;
          m_dropBefore = dropBefore;
          m_decreasedIndent = decreasedIndent;
          this.IDEGridControl.Invalidate();

          // Show the correct cursor and tooltip.
          Cursor.Current = Cursors.Default;

          if( dropRow != null )
          {
            m_dragDropToolTip.SetToolTip( "Drop in " + GetRowDescription( dropRow ) );
          }
          else
          {
            m_dragDropToolTip.SetToolTip( "" );
          }
        }
      }
      else
      {
        // Only reset if needed. This will also remove the drop line.
        if( m_dropRowForDropLine != null )
        {
          m_dropRowForDropLine = null;
          this.IDEGridControl.Invalidate();
        }

        // Act as stop cursor.
        Cursor.Current = Cursors.No;
        m_dragDropToolTip.SetToolTip( "" );
      }
    }
    
    /// <summary>
    /// Displays the glyph otr select back the grid.
    /// </summary>
    internal void ShowGridSelectionGlyph()
    {
      // Grid is already selected.
      foreach( object c in this.SelectionService.GetSelectedComponents() )
      {
        // No glyph is shown while the persisted grid is in the selection.
        if( c == this.PersistedGridControl )
          return;
      }

      // Cache for better performance.
      if( m_gridSelectionGlyph == null )
      {
        // The glyph window is built once and kept for later calls.
        m_gridSelectionGlyph = new SelectionTab( this.FindForm() );
        m_gridSelectionGlyph.Images = new Bitmap[]
          {
            new Bitmap( this.GetType(), "Bitmaps.SelectGrid.bmp" )
          };
        m_gridSelectionGlyph.MouseDown += new MouseEventHandler( m_gridSelectionGlyph_MouseDown );
      }

      // Calculate location (top-left corner of the grid).
      Rectangle gridScreenRect = this.RectangleToScreen( this.ClientRectangle );

      // Centred on the control's top-left corner: a 16x16 glyph with the corner at (100,50) is
      // placed at (92,42).
      m_gridSelectionGlyph.Top = ( gridScreenRect.Top - ( m_gridSelectionGlyph.Height / 2 ) );
      m_gridSelectionGlyph.Left = ( gridScreenRect.Left - ( m_gridSelectionGlyph.Width / 2 ) );

      m_gridSelectionGlyph.ShowWindow();
    }
    
    internal void HideGridSelectionGlyph()
    {
      if( m_gridSelectionGlyph == null )
        return;

      m_gridSelectionGlyph.HideWindow( true );
    }

    private void m_gridSelectionGlyph_MouseDown( object sender, MouseEventArgs e )
    {
      this.SelectComponent( this.PersistedGridControl, false );
    }
    
    private void RowSelectorPane_WidthChanged( object sender, EventArgs e )
    {
      this.ResizeInGridControl();
    }

    private void dragObject_MouseMove( object sender, MouseEventArgs e )
    {
      // Since we listen to all control events support by the GridElement (which exposes
      // the Mousedown/Mouse up events as well, so we're sure it's supported) we need
      // to confirm if it's the right object.
      if( this.CurrentDropSource != sender )
        throw new Exception( "Internal error in the grid designer. (64)" );

      // Move the floatingRow to the right place (screen pos).
      Point screenPos = ( ( VisualGridElement )( sender ) ).PointToScreen(
        new Point( e.X, e.Y ) );

      this.SetDropTarget( screenPos );
      this.CheckForAutoScroll( screenPos );

      // Check if the mouse is still down. If this is not the case we have to cancel
      // the drag & drop operation, since we won't get a mouse up event.
      if( e.Button == MouseButtons.None )
        this.ResetDropTarget();
    }

    private void dragObject_MouseUp( object sender, MouseEventArgs e )
    {
      // Since we listen to all control events support by the GridElement (which exposes
      // the Mousedown/Mouse up events as well, so we're sure it's supported) we need
      // to confirm if it's the right object.
      if( this.CurrentDropSource != sender )
        throw new Exception( "Internal error in the grid designer. (65)" );

      this.PerformDrop();
    }

    private void dragObject_MouseDown( object sender, MouseEventArgs e )
    {
      // Since we listen to all control events support by the GridElement (which exposes
      // the Mousedown/Mouse up events as well, so we're sure it's supported) we need
      // to confirm if it's the right object.
      if( this.CurrentDropSource != sender )
        throw new Exception( "Internal error in the grid designer. (65)" );

      this.ResetDropTarget();
    }

/// <exclude/>
    private void rowEditor_HeightChanged( object sender, System.EventArgs e )
    {
      if( m_suppressComponentModification )
        return;

      // A built row with no entry falls back to the persisted DataRowTemplate when the sender is a
      // DataRow and template styles exist.
      Row row = m_builtEditorDictionary[sender] as Row;

      if( ( row == null )
      && ( this.PersistedGridControl.DataRowTemplateStyles.Count > 0 )
      && ( sender is DataRow ) && GridElementComponentExist( this.PersistedGridControl.DataRowTemplate ) )
        row = this.PersistedGridControl.DataRowTemplate;
        

      if( ( row != null ) && ( row.Height != ( ( Row )sender ).Height ) )
      {
        // Update the kind.
        PropertyDescriptor prop = TypeDescriptor.GetProperties( row )[ "Height" ];
        int height = ( ( Row )sender ).Height;

        // The height goes through the property descriptor so the designer records the change for
        // undo and serialization.
        if( ( prop != null ) && ( prop.PropertyType == typeof( int ) ) )
        {
          prop.SetValue( row, height );
        }

        if( row is DataRow )
        {
          // All preview data rows take the new height so they match the template.
          foreach( DataRow dataRow in ( ( GridElement )( DataRow )row ).ParentGrid.DataRows )
          {
            dataRow.Height = height;
          }
        }
      }
    }

/// <exclude/>
    private void GridElement_DoubleClick( object sender, System.EventArgs e )
    {
      if( this.DesignerHost == null )
        throw new Exception( "Internal error in the grid designer. (71)" );

      IComponent designComponent = m_builtEditorDictionary[ sender ] as IComponent;

      // Case when the grid is an empty section or in the grid assistant.
      if( ( designComponent == null ) && ( sender is GridControl ) )
        designComponent = this.PersistedGridControl;

      if( sender is RowSelector )
      {
        Row row = ( ( RowSelector )( sender ) ).Row;
        if( row != null )
          designComponent = m_builtEditorDictionary[ row ] as IComponent;
      }

      // Case when the grid is in the grid assistant. the parent grid is also the designgrid.
      if( ( designComponent == null )
      && ( this.PersistedGridControl.Columns.Count == 0 )
      && ( sender is Cell ) )
        designComponent = m_builtEditorDictionary[ ( ( Cell )( sender ) ).ParentRow ] as IComponent;

      if( designComponent != null )
      {
        IDesigner designer = this.DesignerHost.GetDesigner( designComponent );
        if( designer != null )
          designer.DoDefaultAction();
      }
    }

/// <exclude/>
    private void GridElement_MouseDown( object sender, MouseEventArgs e )
    {
      // Reset the flag to know if we've selected a designer component during
      // the mouse down event.
      m_componentSelectedDuringMouseDown = false;

      // Check if the group by row is in free form selection.
      if( ( sender is DesignGroupByRow )
      && ( ( DesignGroupByRow )( sender ) ).IsOverCell( e.X, e.Y ) )
        return;

      IComponent builtComponent = m_builtEditorDictionary[ sender
        as VisualGridElement ] as IComponent;

      // A cell with no component of its own selects its parent row, except column manager cells.
      if( ( sender is Cell )
      && ( !GridElementComponentExist( builtComponent ) )
      && !( sender is ColumnManagerCell ) )
        builtComponent = m_builtEditorDictionary[ ( ( Cell )( sender ) ).ParentRow ] as IComponent;

      if( builtComponent != null )
      {
        if( GridElementComponentExist( builtComponent ) )
        {
          // Default to currently selected grid.
          if( !( builtComponent is ColumnManagerCell ) )
          {
            m_componentSelectedDuringMouseDown = true;
            this.SelectComponent( builtComponent, false );
          }
        }
        else if( builtComponent is DataRow )
        {
          // A data row with no component selects its detail grid, or the persisted grid when it
          // belongs to the master grid.
          if( !this.IsMasterGrid( ((DataRow)( builtComponent )).ParentGrid ) )
          {
            // Select detail grid if clicked.
            m_componentSelectedDuringMouseDown = true;
            this.SelectComponent( ( ( DataRow )( builtComponent ) ).ParentGrid, false );
          }
          else
          {
            // Select main grid if clicked.
            m_componentSelectedDuringMouseDown = true;
            this.SelectComponent( this.PersistedGridControl, false );
          }
        }

        // Store the mouse position used for drag & drop.
        m_mouseDownPositionForDrag = new Point( e.X, e.Y );

        // Capture keeps mouse moves coming to this element so a drag can begin even outside it.
        if( sender is VisualGridElement )
          ( ( VisualGridElement )sender ).Capture = true;
      }
    }
    
    /// <exclude/>
    private void GridElement_MouseUp( object sender, MouseEventArgs e )
    {
      // Reset the flag;
      m_mouseDownPositionForDrag = Point.Empty;

      VisualGridElement gridElement = ( sender as VisualGridElement );
      if( ( gridElement != null ) && ( gridElement.ParentGrid != null ) )
        gridElement.Capture = false;

      // First, make sure we've just selected the designer component a second before. If not,
      // (for example, if the designer was already selected) we were just displaying the menu 
      // for the element already. If we don't do this, then the new context menu will be 
      // displayed on the next mouse down (not through a container lookup, but as the result of
      // the mouse down event (so no IsPopupMessage will fire).
      if( m_componentSelectedDuringMouseDown && e.Button == MouseButtons.Right )
        this.ShowContextMenu();

      // Reset the flag.
      m_componentSelectedDuringMouseDown = false;
    }
    
    /// <exclude/>
    private void GridElement_MouseMove( object sender, MouseEventArgs e )
    {
      // If a group by row move the cell selection
      if( sender is DesignGroupByRow )
      {
        DesignGroupByRow groupByRow = ( DesignGroupByRow )( sender );

        if( groupByRow.IsOverCell( e.X, e.Y ) )
        {
          this.HighlightedElement = null;
          return;
        }

        // Check if we need to highlight the group by row
        if( ( e.Button == MouseButtons.None ) )
          this.HighlightedElement = ( sender as DesignGroupByRow );
      }

      // Check for drag & drop (not when a cell is hooked since
      // we need support for free form selection on the group by row).
      if( m_mouseDownPositionForDrag != Point.Empty
      && ( this.CurrentDropSource == null ) && !( sender is ColumnManagerCell )
      && !( sender is ColumnManagerRow ) )
      {
        // A drag begins only after the mouse moves more than 3 pixels on either axis from the
        // press point.
        if( ( Math.Abs( m_mouseDownPositionForDrag.X - e.X ) > 3 )
        || ( Math.Abs( m_mouseDownPositionForDrag.Y - e.Y ) > 3 ) )
        {
          this.BeginDrag( ( VisualGridElement )sender );
        }
      }
    }
    
    /// <exclude/>
    private void GridElement_MouseEnter( object sender, System.EventArgs e )
    {
      this.ShowGridSelectionGlyph();

      this.SetTooltip( sender as VisualGridElement, true );

      if( sender is EmptySectionRow )
        return;

      GridElement gridElement = ( GridElement )sender;
      GridElement editor = m_builtEditorDictionary[ gridElement ] as GridElement;

      if( ( !GridElementComponentExist( editor ) )
      && ( gridElement is Cell )
      && !( gridElement is ColumnManagerCell ) )
      {
        // A cell with no component highlights its parent row, except a data row, which is not
        // highlighted.
        gridElement = ( ( Cell )gridElement ).ParentRow;

        if( gridElement is DataRow )
          return;
      }

      if( ( gridElement != null )
      && !( gridElement is RowSelectorPane )
      && !( gridElement is ColumnManagerCell ) )
      {
        this.HighlightedElement = gridElement;
      }
    }

    /// <exclude/>
    private void GridElement_MouseLeave( object sender, System.EventArgs e )
    {
      this.HideGridSelectionGlyph();

      this.SetTooltip( "" );
      this.HighlightedElement = null;

      // Reset drag position.
      m_mouseDownPositionForDrag = Point.Empty;
    }

    /// <exclude/>
    private void m_selectionService_SelectionChanged( object sender, System.EventArgs e )
    {
      // Highlight selected member.
      IComponent builtEditor = GetBuiltEditorOf( this.SelectedComponent as IComponent );
      if( builtEditor == null )
        builtEditor = GetTemplateEditorOf( this.SelectedComponent as IComponent );


      // A repaint is needed when there was an old highlight to clear or there is a new one to
      // draw.
      if( ( m_oldSelection != null ) || ( builtEditor != null ) )
      {
        this.IDEGridControl.Invalidate( true );
        m_oldSelection = builtEditor;
      }

      // Hide the glyph when the grid is selected.
      if( m_gridSelectionGlyph != null )
      {
        // Grid is already selected.
        foreach( object c in this.SelectionService.GetSelectedComponents() )
        {
          if( c == this.PersistedGridControl )
          {
            m_gridSelectionGlyph.HideWindow( false );
            return;
          }
        }
      }
    }

/// <exclude/>
    private void IDEGridControl_GroupingUpdated( object sender, System.EventArgs e )
    {
      // After the IDEGrid control is updated from the grouping, and since the convertion 
      // of the value to a string is locale dependant, ensure that the IDE grid control's
      // Group Title is updated.
      Xceed.Grid.Group ideGroup = null;

      // Only the first group at each level is followed, down the nested chain.
      if( this.IDEGridControl.Groups.Count > 0 )
        ideGroup = this.IDEGridControl.Groups[ 0 ];

      while( ideGroup != null )
      {
        Column ideColumn = this.IDEGridControl.Columns[ ideGroup.GroupBy ];

        if( ideColumn != null )
        {
          DataTypeConverter converter = new DataTypeConverter();

          // The title shows the column's data type as text, which depends on the locale, so it is
          // set again after each grouping update.
          ideGroup.Title = converter.ConvertTo( ideColumn.DataType, typeof( string ) ) as string;
        }

        // Get next group if one exists.
        if( ideGroup.Groups.Count > 0 )
          ideGroup = ideGroup.Groups[ 0 ];
        else
          ideGroup = null;
      }
    }

/// <exclude/>
    private void IDEGridControl_MouseDown( object sender, System.Windows.Forms.MouseEventArgs e )
    {
      if( ( this.PersistedGridControl != null ) &&
         ( this.PersistedGridControl != this.SelectedComponent ) )
      {
        this.SelectComponent( this.PersistedGridControl, false );
      }
    }

/// <exclude/>
    private void IDEGridControl_MouseUp( object sender, System.Windows.Forms.MouseEventArgs e )
    {
      if( e.Button == MouseButtons.Right )
        this.ShowContextMenu();
    }

/// <exclude/>
    private void IDEGridControl_MouseEnter( object sender, System.EventArgs e )
    {
      this.ShowGridSelectionGlyph();

      IComponent grid = this.PersistedGridControl;
      this.SetTooltip( "[" + grid.Site.Name + "]" + Environment.NewLine +
        "This section represents the body of the grid. " + Environment.NewLine +
        "You can : " + Environment.NewLine +
        "  • Bind the grid to a data source by setting the DataSource and DataMember properties." + Environment.NewLine +
        "  • Add groups, columns and various rows by selecting the appropriate verb." + Environment.NewLine +
        "  • Show/hide the empty sections by using the verb in the property grid." + Environment.NewLine +
        "  • Show/hide the Grid Assistant by using the verb in the property grid." );
    }

/// <exclude/>
    private void IDEGridControl_MouseLeave( object sender, System.EventArgs e )
    {
      this.HideGridSelectionGlyph();
      this.SetTooltip( "" );
    }

/// <exclude/>
    private void IDEGridControl_Paint( object sender, System.Windows.Forms.PaintEventArgs e )
    {
      this.PaintSelectedElements( e.Graphics );
      this.PaintDropLine( e.Graphics );
    }

/// <exclude/>
    private void IDEGridControlLoading_Paint( object sender, System.Windows.Forms.PaintEventArgs e )
    {
      using( Font font = new Font( "Verdana", 13F ) )
      {
        using( StringFormat strFormat = new StringFormat() )
        {
          strFormat.Alignment = StringAlignment.Center;
          strFormat.LineAlignment = StringAlignment.Center;

          e.Graphics.DrawString( "Loading...", font, SystemBrushes.WindowText, this.ClientRectangle,
            strFormat );
        }
      }
    }

/// <exclude/>
    private void IDEGridControl_SortedColumnsChanged( object sender, System.EventArgs e )
    {
      // Nothing is written back before loading ends, or while the preview is being updated from a
      // persisted change.
      if( ( !m_loadCompleted ) || ( m_inComponentChanged ) )
        return;

      PropertyDescriptor prop = TypeDescriptor.GetProperties( this.PersistedGridControl )[ "SortedColumns" ];

      if( prop != null )
      {
        this.ComponentChangeService.OnComponentChanging( this.PersistedGridControl, prop );

        // BeginInit/EndInit wrap the clear and rebuild; EndInit runs in finally so the grid never
        // stays in init mode.
        this.PersistedGridControl.BeginInit();

        try
        {
          this.PersistedGridControl.SortedColumns.Clear();

          foreach( Column ideColumn in this.IDEGridControl.SortedColumns )
          {
            // Sorted columns are matched by FieldName; those with no persisted column are dropped.
            Column dataColumn = this.PersistedGridControl.Columns[ ideColumn.FieldName ];

            if( dataColumn != null )
              this.PersistedGridControl.SortedColumns.Add( dataColumn, ideColumn.SortDirection == SortDirection.Ascending );
          }
        }
        finally
        {
          this.PersistedGridControl.EndInit();
        }

        this.ComponentChangeService.OnComponentChanged( this.PersistedGridControl,
          prop, null, null );
      }
    }

/// <exclude/>
    private void m_changeService_ComponentAdding( object sender,
      System.ComponentModel.Design.ComponentEventArgs e )
    {
      // Only grid elements and styles are of interest.
      if( !( e.Component is GridElement ) && !( e.Component is VisualGridElementStyle ) )
        return;

      // Test if we are in load mode.
      if( !m_loadCompleted || ( m_addingFromVerb > 0 ) )
        return;

      // First, validate that we'll allow the newly added component.
      object destinationComponent = this.SelectedComponent;

      // A component with no site is taken as an undo re-add; it is remembered so ComponentAdded
      // skips it once.
      if( e.Component.Site == null )
      {
        m_undoAddedElement = e.Component;
        return;
      }

      // An element already in a grid control is not a new paste and needs no checks.
      if( ( e.Component is GridElement ) && ( ( ( GridElement )e.Component ).GridControl != null ) )
        return;

      // - check destination allows the paste
      if( !( IsChildComponent( destinationComponent )
      || IsChildDetailComponent( destinationComponent ) ) )
      {
        // The selection may belong to another grid editor on the same form; that editor handles
        // the paste, so this one only throws when no editor owns the destination.
        foreach( GridControlEditor tgEditor in AllEditors.Editors.Values )
        {
          if( tgEditor != this )
          {
            if( tgEditor.IsChildComponent( destinationComponent )
            || tgEditor.IsChildDetailComponent( destinationComponent ) )
            {
              return;
            }
          }
        }

        throw new InvalidOperationException( "Cannot add a component of type " + e.Component.GetType().ToString()
          + ( ( destinationComponent != null )
          ? ( " to a component of type " + destinationComponent.GetType().ToString() )
          : " without any compatible component selected." ) + "." + Environment.NewLine
          + " Please select a grid element target first." );
      }

      // Normalize destination on Grid, DetailGrid, GroupRow and DataRow.
      if( destinationComponent is GridElement )
        destinationComponent = ( ( GridElement )destinationComponent ).GridControl;

      // A selected style is a valid target only when it is one of the persisted grid's
      // DataRowTemplateStyles; any other style makes this editor ignore the paste.
      if( destinationComponent is VisualGridElementStyle )
      {
        if( this.PersistedGridControl.DataRowTemplateStyles.Contains(
        ( VisualGridElementStyle )destinationComponent ) )
        {
          destinationComponent = this.PersistedGridControl;
        }
        else
        {
          return;
        }
      }

      // - check for the validity (pastability) of the destination.
      if( ( destinationComponent is GridControl )
      && ( destinationComponent != this.PersistedGridControl ) )
      {
        return;
      }

      if( !( destinationComponent is GridControl ) )
        throw new Exception( "Could not add elements to the requested target." );


      // Verify specific cases while adding.
      if( e.Component is Column )
      {
        // Validate target and set destination the parent grid (not on grid control, since
        // no column should be directly added to the grid control.
        destinationComponent = this.SelectedComponent;

        if( destinationComponent is Cell )
        {
          destinationComponent = ( ( Cell )( destinationComponent ) ).ParentGrid;
        }
        else if( destinationComponent is Row )
        {
          destinationComponent = ( ( Row )( destinationComponent ) ).ParentGrid;
        }
        else if( destinationComponent is Group )
        {
          destinationComponent = ( ( Group )( destinationComponent ) ).ParentGrid;
        }

        // A master grid is the previewed grid, so its columns must go into the persisted
        // GridControl.
        if( ( destinationComponent is DetailGrid )
        && this.IsMasterGrid( destinationComponent as DetailGrid ) )
        {
          // Everything selected in a master grid should actually be pasted into the
          // previewed grid, which is the real grid control.
          destinationComponent = this.PersistedGridControl;
        }

        if( !( destinationComponent is DetailGrid )
        && !( destinationComponent is GridControl ) )
          throw new Exception( "Cannot add a column to this element." );

        // Check if any column exists with the same fieldname as the column being pasted.
        Column newColumn = null;
        Column oldColumn = null;

        if( destinationComponent is DetailGrid )
        {
          newColumn = ( Column )e.Component;
          oldColumn = ( ( DetailGrid )destinationComponent ).Columns[ newColumn.FieldName ];
        }
        if( destinationComponent is GridControl )
        {
          newColumn = ( Column )e.Component;
          oldColumn = ( ( GridControl )( destinationComponent ) ).Columns[ newColumn.FieldName ];
        }

        if( oldColumn != null )
        {
          // Replacing an unlinked DataBoundColumn needs no confirmation; any other column with the
          // same FieldName does.
          if( !( oldColumn is DataBoundColumn ) || ( ( DataBoundColumn )( oldColumn ) ).Linked )
          {
            if( this.UIService.ShowMessage( "A column with the FieldName \""
              + newColumn.FieldName + "\" already exists and will be replaced by the new column." + Environment.NewLine + "Do you wish to continue?",
              "Confirmation", MessageBoxButtons.YesNo ) == DialogResult.No )
            {
              // This prevents the pasted column from being added to the selected grid.
              throw new Exception( "The existing column was not replaced by the new column." );
            }
          }
        }
      }

      if( e.Component is Cell )
      {
        Cell theCell = ( Cell )( e.Component );

        destinationComponent = this.SelectedComponent;

        if( destinationComponent is Cell )
        {
          destinationComponent = ( ( Cell )destinationComponent ).ParentRow;
        }

        // Check if we need a drill down in the event.
        if( !( destinationComponent is CellRow ) )
          throw new Exception( "A cell can only be added if a cell row or cell is selected." );

        CellRow destinationRow = destinationComponent as CellRow;

        // Ensure that the target contains the acceptable columns for the cell.   
        if( ( destinationRow.Cells[ theCell.FieldName ] == null )
        || ( destinationRow.ParentGrid.Columns[ theCell.FieldName ] == null ) )
        {
          this.DestroyComponent( theCell );
          throw new Exception( "Cannot paste cell here since the target does not have a corresponding column." );
        }

        // Also ensure that the types of the datacell is the same as the one 
        // on the row that's being pasted.
        if( theCell.GetType() != destinationRow.Cells[ theCell.FieldName ].GetType() )
          throw new Exception( "The data type of the cell is currently " + theCell.GetType().ToString() + "." +
            Environment.NewLine + "It must be " + ( ( CellRow )( destinationRow ) )
            .Cells[ theCell.FieldName ].GetType().ToString() + " to match its corresponding " +
            "column's data type" );

        // Ask confirmation to substitute the existing cell with the new one (if the type is
        // exactly the same.
        if( ( destinationRow.ParentGrid.Columns[ theCell.FieldName ] != null )
        && GridElementComponentExist( destinationRow.Cells[ theCell.FieldName ] )
        && this.UIService.ShowMessage( "A cell with the FieldName \""
        + theCell.FieldName
        + "\" already exists and will be replaced by the new cell." + Environment.NewLine + "Do you wish to continue?",
        "Confirmation", MessageBoxButtons.YesNo ) == DialogResult.No )
        {
          throw new Exception( "The existing cell was not replaced by the new cell." );
        }
      }

      // Ask confirmation to substitute the existing DataRowTemplate with the new one.
      if( ( e.Component is DataRow ) && GridElementComponentExist( this.PersistedGridControl.DataRowTemplate )
      && ( this.UIService.ShowMessage( "The existing DataRowTemplate will be replaced by the new DataRowTemplate." +
        Environment.NewLine + "Do you wish to continue?", "Confirmation",
        MessageBoxButtons.YesNo ) == DialogResult.No ) )
      {
        throw new Exception( "The existing DataRowTemplate was not replaced by the new DataRowTemplate." );
      }
    }

/// <exclude/>
    private void m_changeService_ComponentAdded( object sender,
      System.ComponentModel.Design.ComponentEventArgs e )
    {
      // Only grid elements and styles are of interest.
      if( !( e.Component is GridElement ) && !( e.Component is VisualGridElementStyle ) )
        return;

      // Test if we are in load mode.
      if( !m_loadCompleted || ( m_addingFromVerb > 0 ) )
        return;

      // The undo re-add marked in ComponentAdding is consumed here once and not attached again.
      if( e.Component == m_undoAddedElement )
      {
        m_undoAddedElement = null;
        return;
      }

      object destinationComponent = this.SelectedComponent;

      // - check destination allows the paste
      if( !IsChildComponent( destinationComponent )
      && !IsChildDetailComponent( destinationComponent ) )
      {
        return;
      }

      // Normalize destination on Grid, DetailGrid, GroupRow and DataRow.
      if( destinationComponent is GridElement )
        destinationComponent = ( ( GridElement )destinationComponent ).GridControl;

      // - check for the validity (pastability) of the destination.
      if( ( destinationComponent is GridControl )
      && ( destinationComponent != this.PersistedGridControl ) )
      {
        return;
      }

      // Do regular cast for row and cell since we don't want to paste a row
      // in a cell and vice-versa. Once the grid is in the design time record,
      // sloppy casts don't apply anymore.

      // Validate elements per element type ( columns, cells, groups, rows )
      if( e.Component is DataRow )
      {
        this.AttachAddedDataRow( ( DataRow )e.Component );
      }
      else if( e.Component is VisualGridElementStyle )
      {
        this.AttachAddedDataRowStyle( ( VisualGridElementStyle )e.Component );
      }
      else if( e.Component is Row )
      {
        this.AttachAddedRow( ( Row )e.Component );
      }
      else if( e.Component is Group )
      {
        this.AttachAddedGroup( ( Group )e.Component );
      }
      else if( e.Component is Column )
      {
        this.AttachAddedColumn( ( Column )e.Component );
      }
      else if( e.Component is Cell )
      {
        this.AttachAddedCell( ( Cell )e.Component );
      }
      else if( e.Component is DetailGrid )
      {
        throw new Exception( "Cannot paste a detailGrid." );
      }
      else
      {
        throw new Exception( "Internal error in the grid designer. (67)" );
      }
    }

/// <exclude/>
    private void InvokeComponentChanged( object component, String propertyName )
    {
      // Reentrancy guard: firing OnComponentChanged can call back into this method; a nested call
      // returns at once so one change is not reported twice.
      if( m_inInvokeComponentChanged )
        return;

      m_inInvokeComponentChanged = true;

      try
      {
        // Fire only if we're not already in a changing/changed operation
        if( m_changesQueues[ propertyName ] != null )
        {
          Queue oldValuesQueue = ( Queue )( m_changesQueues[ propertyName ] );

          // A Changed event is only raised when a matching Changing call queued an old value; a
          // Changed with no pending Changing is dropped.
          if( oldValuesQueue.Count > 0 )
          {
            PropertyDescriptor prop = TypeDescriptor.GetProperties( component )[ propertyName ];

            // Old values are dequeued first in, first out, so repeated Changing/Changed pairs on
            // one property match up in the order they were raised.
            this.ComponentChangeService.OnComponentChanged( component, prop,
              oldValuesQueue.Dequeue(), prop.GetValue( component ) );
          }
        }
      }
      finally
      {
        m_inInvokeComponentChanged = false;
      }
    }
    
/// <exclude/>
    private void InvokeComponentChanging( object component, String propertyName )
    {
      // Reentrancy guard: OnComponentChanging can raise the change service's ComponentChanging
      // event, which calls this method again for related properties.
      if( m_inInvokeComponentChanging )
        return;

      m_inInvokeComponentChanging = true;

      try
      {
        PropertyDescriptor prop = TypeDescriptor.GetProperties( component )[ propertyName ];

        // Queues are created lazily per property name and shared by every component, so the
        // pairing depends on Changing and Changed calls staying balanced.
        if( m_changesQueues[ propertyName ] == null )
          m_changesQueues.Add( propertyName, new Queue() );

        Queue oldValuesQueue = ( Queue )( m_changesQueues[ propertyName ] );

        if( oldValuesQueue != null )
        {
          // The old value is captured before OnComponentChanging, so the later Changed event
          // carries the value from before the edit.
          oldValuesQueue.Enqueue( prop.GetValue( component ) );
          this.ComponentChangeService.OnComponentChanging( component, prop );
        }

      }
      finally
      {
        m_inInvokeComponentChanging = false;
      }
    }

/// <exclude/>
    private void m_changeService_ComponentChanging( object sender,
      System.ComponentModel.Design.ComponentChangingEventArgs e )
    {
      // Unimportant component changing or modifiation.
      if( !IsChildComponent( e.Component ) && !IsChildDetailComponent( e.Component ) )
        return;

      if( e.Member != null )
      {
        if( e.Component is Row )
        {
          // By changing the minimum or maximum height, the computed height might
          // not be in the range anymore, so also force the signature of the
          // height property if needed.
          if( e.Member.Name == "MinHeight" )
          {
            InvokeComponentChanging( e.Component, "MaxHeight" );

            // Height is announced only when AutoHeightMode is None; otherwise it is computed and
            // not persisted as set.
            if( ( ( Row )( e.Component ) ).AutoHeightMode == AutoHeightMode.None )
              InvokeComponentChanging( e.Component, "Height" );
          }

          if( e.Member.Name == "MaxHeight" )
          {
            InvokeComponentChanging( e.Component, "MinHeight" );

            if( ( ( Row )( e.Component ) ).AutoHeightMode == AutoHeightMode.None )
              InvokeComponentChanging( e.Component, "Height" );
          }
        }
        else if( e.Component is Column )
        {
          // Width can be clamped by MinWidth or MaxWidth, so it is always announced along with the
          // opposite bound.
          if( e.Member.Name == "MinWidth" )
          {
            InvokeComponentChanging( e.Component, "MaxWidth" );
            InvokeComponentChanging( e.Component, "Width" );
          }

          if( e.Member.Name == "MaxWidth" )
          {
            InvokeComponentChanging( e.Component, "MinWidth" );
            InvokeComponentChanging( e.Component, "Width" );
          }
        }
      }
    }

/// <exclude/>
    private void m_changeService_ComponentChanged( object sender,
      System.ComponentModel.Design.ComponentChangedEventArgs e )
    {
      // Unimportant component changing or modification (important = built editor or 
      // editor of the component).
      if( !IsChildComponent( e.Component ) && !IsChildDetailComponent( e.Component ) )
        return;

      // Other handlers read this flag (IDEGridControl_SortedColumnsChanged) so a preview update
      // triggered here is not written back to the persisted grid.
      m_inComponentChanged = true;

      try
      {
        object builtEditor = GetBuiltEditorOf( e.Component as IComponent );
        object editor = GetTemplateEditorOf( e.Component as IComponent );

        // Check if the changed property has the ApplyToDesignerAttribute.

        PropertyDescriptorCollection applyProp = TypeDescriptor.GetProperties( e.Component,
          new Attribute[] { ApplyToDesignerAttribute.Yes } );
        PropertyDescriptor changedProp = null;

        // Only properties marked ApplyToDesignerAttribute.Yes are found here; a null changedProp
        // routes to the ApplyToDesigner-false path or a full reload.
        if( e.Member != null )
          changedProp = applyProp[ e.Member.Name ];

        // VisualGridElements.
        if( ( editor != null ) && ( e.Member != null ) )
        {
          if( changedProp == null )
          {
            ComponentChangedWithApplyToDesignerFalse( editor, builtEditor, e );
          }
          else
          {
            ComponentChangedWithApplyToDesignerTrue( editor, builtEditor, changedProp, e );
          }
        }
        // GridControl.
        else if( ( e.Component is GridControl )
        && ( e.Member != null ) )
        {
          GridControlChanged( changedProp, e );
        }
        else if( ( e.Component is DetailGrid )
        && ( e.Member != null ) )
        {
          DetailGridChanged( changedProp, ( DetailGrid )e.Component, editor as DetailGrid, e );
        }
        // GroupMargin.
        else if( ( e.Component is GroupMargin ) && ( changedProp != null ) )
        {
          UpdateEditorGroupMargin( ( GroupMargin )( e.Component ), changedProp );
          IDEGridControl.Invalidate( true );
        }
        // HeaderRow and FooterRow (DataRow property ApplyToDesigner == true).
        else if( ( e.Component is Row )
        && ( ( ( ( Row )e.Component ).Location == RowLocation.Header )
        || ( ( ( Row )e.Component ).Location == RowLocation.Footer ) )
        && ( changedProp != null ) )
        {
          UpdateEditorRow( ( Row )( e.Component ), changedProp );
          IDEGridControl.Invalidate( true );
        }
        // Special Case.
        else
        {
          // Any change no branch above handles rebuilds the whole preview grid.
          this.LoadIDEGrid();
        }
      }
      finally
      {
        m_inComponentChanged = false;
      }
    }
  }

}
