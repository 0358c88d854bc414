/*
 * Adds newly created rows to the designed grid, rebuilds the IDE preview grid, and maps each
 * element of that preview back to the persisted component it stands for. AttachAddedRow picks the
 * target container and section from the current selection and the row's own location. It inserts
 * the row into the persisted container, mirrors it through AddRowEditor and finishes with
 * CompleteAddRow, which can request a delayed Build. Build runs a fixed sequence on
 * Application.Idle or at once, and ends with AssociateBuiltElements, which refills
 * m_builtEditorDictionary. Column insertion, cell cleanup, component naming, property copying and
 * drag auto-scroll share the same IDE grid and persisted grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;
using Xceed.Grid;
using Xceed.Utils.Collections;
using Xceed.UI;
using Group=Xceed.Grid.Group;

namespace Xceed.Grid.Design
{
  internal partial class GridControlEditor : ThemedControl
  {
    #region Private Methods

    /// <summary>
    /// Works out a container, a section (header or footer, fixed or not) and an insert index, then
    /// places the row in both trees. The selection sets the first guess. Where the row already sits
    /// in a grid, its own location overrides that guess. The persisted container only receives the
    /// row when the row is not already attached there. The IDE side is updated through AddRowEditor
    /// in every branch that does not throw.
    /// </summary>
    private void AttachAddedRow( Row persistedRow )
    {
      // Defaults mean "append to the non-fixed footer rows"; an index of -1 means Add rather than
      // Insert.
      bool isAddingToBottom = true;
      bool isAddingToFixed = false;
      int containerIndex = -1;

      object destinationContainer = this.SelectedComponent;

      // A selected cell is handled like its parent row, so the new row is placed next to that row.
      if( destinationContainer is Cell )
      {
        destinationContainer = ( ( Cell )destinationContainer ).ParentRow;
      }

      // A style only resolves to its grid when it is one of that grid's DataRowTemplateStyles.
      // Otherwise the container becomes null and the method ends in the exception at the bottom.
      if( destinationContainer is VisualGridElementStyle )
      {
        VisualGridElementStyle style = destinationContainer as VisualGridElementStyle;
        DetailGrid detailGrid = this.GetContainingDetailGridOf( style );

        if( this.IsMasterGrid( detailGrid ) )
        {
          destinationContainer = ( this.PersistedGridControl.DataRowTemplateStyles.Contains( ( VisualGridElementStyle )destinationContainer ) ) ?
            this.PersistedGridControl :
            null;
        }
        else
        {
          destinationContainer = ( detailGrid.DataRowTemplateStyles.Contains( ( VisualGridElementStyle )destinationContainer ) ) ?
            detailGrid :
            null;
        }
      }

      // A selected row puts the new row in the same section, just after the selected one.
      if( destinationContainer is Row )
      {
        isAddingToBottom = false;
        Row destinationRow = ( Row )destinationContainer;

        // For a row outside any group, the index is taken from the selected row, so the new row
        // lands right after it.
        if( destinationRow.ParentGroup == null )
        {
          // Locations not listed here leave the index at -1 and isAddingToBottom false, so the row
          // is appended to the header rows.
          switch( destinationRow.Location )
          {
            case RowLocation.FixedFooter:
              isAddingToFixed = true;
              isAddingToBottom = true;
              containerIndex = ( ( ( GridElement )destinationRow ).GridControl.FixedFooterRows.IndexOf( destinationRow ) );
              break;

            case RowLocation.FixedHeader:
              isAddingToFixed = true;
              isAddingToBottom = false;
              containerIndex = ( ( ( GridElement )destinationRow ).GridControl.FixedHeaderRows.IndexOf( destinationRow ) );
              break;

            case RowLocation.GroupFooter:
              containerIndex = ( ( ( GroupBase )( ( GridElement )destinationRow ).ParentGrid ).FooterRows.IndexOf( destinationRow ) );
              isAddingToFixed = false;
              isAddingToBottom = true;
              break;

            case RowLocation.GroupHeader:
              isAddingToFixed = false;
              isAddingToBottom = false;
              containerIndex = ( ( ( GroupBase )( ( GridElement )destinationRow ).ParentGrid ).HeaderRows.IndexOf( destinationRow ) );
              break;
          }

          // Rows of the master grid target the GridControl itself; rows of a detail grid target
          // that detail grid.
          if( this.IsMasterGrid( ( ( GridElement )destinationRow ).ParentGrid ) )
          {
            destinationContainer = ( ( GridElement )destinationRow ).GridControl;
          }
          else
          {
            destinationContainer = ( ( GridElement )destinationRow ).ParentGrid;
          }
        }
        else
        {
          isAddingToFixed = false;

          switch( destinationRow.Location )
          {
            case RowLocation.GroupHeader:
              isAddingToBottom = false;
              containerIndex = ( destinationRow.ParentGroup.HeaderRows.IndexOf( destinationRow ) );
              break;

            case RowLocation.GroupFooter:
              isAddingToBottom = true;
              containerIndex = ( destinationRow.ParentGroup.FooterRows.IndexOf( destinationRow ) );
              break;

            // Rows inside a group that are neither group headers nor group footers send the new
            // row to the end of the group's footer rows.
            default:
              isAddingToBottom = true;
              break;
          }

          if( this.IsMasterGrid( ( destinationRow.ParentGroup ) ) )
          {
            destinationContainer = ( ( GridElement )destinationRow ).GridControl;
          }
          else
          {
            destinationContainer = ( destinationRow.ParentGroup );
          }
        }

        // Shifts the index to just after the selected row. For example, a selected row at index 2
        // gives an insert at 3, while -1 stays -1 and still means append.
        if( containerIndex > -1 )
          containerIndex++;
      }
      else if( destinationContainer is Column )
      {
        // A selected column only chooses the grid; the section flags keep their defaults, so the
        // row is appended to the footer rows.
        Column destinationColumn = destinationContainer as Column;

        if( this.IsMasterGrid( ( ( GridElement )destinationColumn ).ParentGrid ) )
        {
          destinationContainer = ( ( GridElement )destinationColumn ).GridControl;
        }
        else
        {
          destinationContainer = ( ( GridElement )destinationColumn ).ParentGrid;
        }
      }

      // We have to fix the insertion position
      // for the additional Row that is inserted.
      if( ( persistedRow.ParentGroup != null )
        && ( !this.IsMasterGrid( persistedRow.ParentGroup.ParentGrid ) ) )
      {
        // A row already inside a group of a detail grid keeps its own position: first its footer
        // index, and if it is not a footer, its header index.
        containerIndex = persistedRow.ParentGroup.FooterRows.IndexOf( persistedRow );

        if( containerIndex <= -1 )
        {
          isAddingToBottom = false;
          containerIndex = persistedRow.ParentGroup.HeaderRows.IndexOf( persistedRow );
        }
      }
      else if( persistedRow.ParentGrid != null )
      {
        // A row already in a grid keeps its own section and index. Any other location leaves the
        // values taken from the selection.
        switch( persistedRow.Location )
        {
          case RowLocation.FixedFooter:
            isAddingToFixed = true;
            isAddingToBottom = true;
            containerIndex = ( ( ( GridElement )persistedRow ).GridControl.FixedFooterRows.IndexOf( persistedRow ) );
            break;

          case RowLocation.FixedHeader:
            isAddingToFixed = true;
            isAddingToBottom = false;
            containerIndex = ( ( ( GridElement )persistedRow ).GridControl.FixedHeaderRows.IndexOf( persistedRow ) );
            break;

          case RowLocation.GroupFooter:
            containerIndex = ( ( persistedRow.ParentGroup != null ) ? persistedRow.ParentGroup.FooterRows : ( ( GroupBase )( ( GridElement )persistedRow ).ParentGrid ).FooterRows ).IndexOf( persistedRow );
            isAddingToFixed = false;
            isAddingToBottom = true;
            break;

          case RowLocation.GroupHeader:
            isAddingToFixed = false;
            isAddingToBottom = false;
            containerIndex = ( ( persistedRow.ParentGroup != null ) ? persistedRow.ParentGroup.HeaderRows : ( ( GroupBase )( ( GridElement )persistedRow ).ParentGrid ).HeaderRows ).IndexOf( persistedRow );
            break;
        }
      }

      if( destinationContainer is GridControl )
      {
        if( isAddingToBottom )
        {
          if( isAddingToFixed )
          {
            // Inserting again is skipped when the row already belongs to this GridControl. The IDE
            // mirror below is still added with the same index.
            if( ( ( GridElement )persistedRow ).GridControl != ( GridControl )destinationContainer )
            {
              if( containerIndex > -1 )
              {
                ( ( GridControl )destinationContainer ).FixedFooterRows.Insert( containerIndex, persistedRow );
              }
              else
              {
                ( ( GridControl )destinationContainer ).FixedFooterRows.Add( persistedRow );
              }
            }

            AddRowEditor( containerIndex, this.IDEGridControl.FixedFooterRows, persistedRow );
          }
          else
          {
            if( ( ( GridElement )persistedRow ).GridControl != ( GridControl )destinationContainer )
            {
              if( containerIndex > -1 )
              {
                ( ( GridControl )destinationContainer ).FooterRows.Insert( containerIndex, persistedRow );
              }
              else
              {
                ( ( GridControl )destinationContainer ).FooterRows.Add( persistedRow );
              }
            }

            AddRowEditor( containerIndex, this.IDEGridControl.FooterRows, persistedRow );
          }
        }
        else
        {
          if( isAddingToFixed )
          {
            if( ( ( GridElement )persistedRow ).GridControl != ( GridControl )destinationContainer )
            {
              if( containerIndex > -1 )
              {
                ( ( GridControl )destinationContainer ).FixedHeaderRows.Insert( containerIndex, persistedRow );
              }
              else
              {
                ( ( GridControl )destinationContainer ).FixedHeaderRows.Add( persistedRow );
              }
            }

            AddRowEditor( containerIndex, this.IDEGridControl.FixedHeaderRows, persistedRow );
          }
          else
          {
            if( ( ( GridElement )persistedRow ).GridControl != ( GridControl )destinationContainer )
            {
              if( containerIndex > -1 )
              {
                ( ( GridControl )destinationContainer ).HeaderRows.Insert( containerIndex, persistedRow );
              }
              else
              {
                ( ( GridControl )destinationContainer ).HeaderRows.Add( persistedRow );
              }
            }

            AddRowEditor( containerIndex, this.IDEGridControl.HeaderRows, persistedRow );
          }
        }

        // Master-grid rows finish through the single-argument overload.
        this.CompleteAddRow( persistedRow );
      }
      else if( destinationContainer is DetailGrid )
      {
        DetailGrid persistedDestinationDetailGrid = destinationContainer as DetailGrid;
        // The IDE detail grid that mirrors the persisted one is looked up, so the row editor goes
        // into the matching IDE section.
        DetailGrid ideDestinationDetailGrid = this.GetTemplateEditorOf( persistedDestinationDetailGrid ) as DetailGrid;

        if( isAddingToBottom )
        {
          // Do not move a dynamic Row that is already located
          // in a Group or DetailGrid.
          if( ( ( GridElement )persistedRow ).ParentGrid != persistedDestinationDetailGrid.ParentGrid )
          {
            if( containerIndex > -1 )
            {
              persistedDestinationDetailGrid.FooterRows.Insert( containerIndex, persistedRow );
            }
            else
            {
              persistedDestinationDetailGrid.FooterRows.Add( persistedRow );
            }
          }

          AddRowEditor( containerIndex, ideDestinationDetailGrid.FooterRows, persistedRow );
        }
        else
        {
          // Do not move a dynamic Row that is already located
          // in a Group or DetailGrid.
          if( ( ( GridElement )persistedRow ).ParentGrid != persistedDestinationDetailGrid.ParentGrid )
          {
            if( containerIndex > -1 )
            {
              persistedDestinationDetailGrid.HeaderRows.Insert( containerIndex, persistedRow );
            }
            else
            {
              persistedDestinationDetailGrid.HeaderRows.Add( persistedRow );
            }
          }

          AddRowEditor( containerIndex, ideDestinationDetailGrid.HeaderRows, persistedRow );
        }

        // Completion for detail grids needs both the persisted grid and its IDE counterpart.
        this.CompleteAddRow( persistedDestinationDetailGrid, ideDestinationDetailGrid, persistedRow );
      }
      else if( destinationContainer is Group )
      {
        Group persistedDestinationGroup = ( Group )destinationContainer;
        Group ideDestinationGroup = this.GetTemplateEditorOf( persistedDestinationGroup ) as Group;

        if( isAddingToBottom )
        {
          // Do not move a dynamic Row that is already located
          // in a Group or DetailGrid.
          if( ( ( GridElement )persistedRow ).ParentGrid != persistedDestinationGroup.ParentGrid )
          {
            if( containerIndex > -1 )
            {
              persistedDestinationGroup.FooterRows.Insert( containerIndex, persistedRow );
            }
            else
            {
              persistedDestinationGroup.FooterRows.Add( persistedRow );
            }
          }

          AddRowEditor( containerIndex, ideDestinationGroup.FooterRows, persistedRow );
        }
        else
        {
          // Do not move a dynamic Row that is already located
          // in a Group or DetailGrid.
          if( ( ( GridElement )persistedRow ).ParentGrid != persistedDestinationGroup.ParentGrid )
          {
            if( containerIndex > -1 )
            {
              persistedDestinationGroup.HeaderRows.Insert( containerIndex, persistedRow );
            }
            else
            {
              persistedDestinationGroup.HeaderRows.Add( persistedRow );
            }
          }

          AddRowEditor( containerIndex, ideDestinationGroup.HeaderRows, persistedRow );
        }

        // Which CompleteAddRow overload runs depends on whether the row ends up in the master grid
        // or in the detail grid that owns the group.
        if( this.IsMasterGrid( ( ( GridElement )persistedRow ).ParentGrid ) )
        {
          CompleteAddRow( persistedRow );
        }
        else
        {
          DetailGrid persistedDestinationDetailGrid = persistedDestinationGroup.ParentGrid;
          DetailGrid ideDestinationDetailGrid = this.GetTemplateEditorOf( persistedDestinationDetailGrid ) as DetailGrid;

          this.CompleteAddRow( persistedDestinationDetailGrid, ideDestinationDetailGrid, persistedRow );
        }
      }
      else
      {
        // Reached when nothing usable was selected or a style did not resolve to a grid, leaving
        // the container null or of another type.
        throw new Exception( "Internal error in the grid designer. (31)" );
      }
    }

    /// <summary>
    /// A positive m_preventBuild blocks every rebuild. A delayed request registers one Idle
    /// handler, and later requests find it already set, so several calls before the next idle
    /// produce a single rebuild. A non-delayed call runs the rebuild at once.
    /// </summary>
    private void Build( bool delayed )
    {
      if( m_preventBuild > 0 )
        return;

      if( delayed )
      {
        if( m_delayedBuildHandler == null )
        {
          m_delayedBuildHandler = new EventHandler( this.m_delayedBuild_Idle );
          Application.Idle += m_delayedBuildHandler;
        }
      }
      else
      {
        this.m_delayedBuild_Idle( null, EventArgs.Empty );
      }
    }

    /// <summary>
    /// The handler detaches itself first, so it runs once per delayed request, and a direct call
    /// also cancels any pending delayed run. The order matters: invalid GroupBy values are cleared
    /// before grouping, data rows are cleared and re-added before grouping, and association runs
    /// last because it indexes into the rebuilt IDE rows, groups and detail grids.
    /// </summary>
    private void m_delayedBuild_Idle( object sender, EventArgs e )
    {
      // The previous highlight points at an element that the rebuild replaces.
      m_highlightedElement = null;

      if( m_delayedBuildHandler != null )
      {
        Application.Idle -= m_delayedBuildHandler;
        m_delayedBuildHandler = null;
      }

      if( ( m_preventBuild > 0 ) || ( this.PersistedGridControl == null ) )
        return;

      this.CheckInvalidGroupBy();

      this.CleanupDataRows();

      this.AddAllDataRows();

      this.UpdateGrouping( false );

      this.AssociateBuiltElements();

      this.UpdateEmptySections();
    }

    /// <summary>
    /// Maps the master's IDE data rows to the persisted data-row template, or to its styles. With
    /// no styles, the mapping happens only when exactly one IDE data row exists. With N styles, IDE
    /// data row i maps to style i, and cells always map to the DataRowTemplate's cells.
    /// </summary>
    private void AssociateDetailBuiltElements()
    {
      if( this.PersistedGridControl.DataRowTemplateStyles.Count == 0 )
      {
        if( this.IDEGridControl.DataRows.Count == 1 )
        {
          AddToBuiltEditorDictionary( this.IDEGridControl.DataRows[ 0 ], this.PersistedGridControl.DataRowTemplate );

          if( this.PersistedGridControl.Columns.Count > 0 )
          {
            AssociateCellList( this.IDEGridControl.DataRows[ 0 ], this.PersistedGridControl.DataRowTemplate );
          }
        }
      }
      else
      {
        for( int i = 0; i < this.PersistedGridControl.DataRowTemplateStyles.Count; i++ )
        {
          AddToBuiltEditorDictionary( this.IDEGridControl.DataRows[ i ], this.PersistedGridControl.DataRowTemplateStyles[ i ] );

          if( this.PersistedGridControl.Columns.Count > 0 )
          {
            AssociateCellList( this.IDEGridControl.DataRows[ i ], this.PersistedGridControl.DataRowTemplate );
          }
        }
      }

      // Only the detail grids of the last IDE data row are walked, as the representative built
      // detail grids.
      if( this.IDEGridControl.DataRows.Count > 0 )
      {
        int lastRowIndex = this.IDEGridControl.DataRows.Count - 1;

        for( int i = 0; i < ( this.IDEGridControl.DataRows[ lastRowIndex ].DetailGrids.Count ); i++ )
        {
          this.AssociateDetailBuiltElements( this.IDEGridControl.DataRows[ lastRowIndex ].DetailGrids[ i ] );
        }
      }
    }

    /// <summary>
    /// Finds the persisted template behind a built detail grid and maps the grid, its columns,
    /// header rows, group chain, footer rows and data rows. It then recurses into the detail grids
    /// of its last data row. Columns and data rows are paired by position, so the built grid needs
    /// at least as many of each as the template.
    /// </summary>
    private void AssociateDetailBuiltElements( DetailGrid ideBuiltDetailGrid )
    {
      DetailGrid ideDetailGridTemplate = this.GetGlobalIDEDetailGridTemplate( ideBuiltDetailGrid );
      DetailGrid persistedDetailGridTemplate = ( DetailGrid )this.GetComponentOfEditor( ideDetailGridTemplate );

      AddToBuiltEditorDictionary( ideBuiltDetailGrid, persistedDetailGridTemplate );

      for( int i = 0; i < persistedDetailGridTemplate.Columns.Count; i++ )
      {
        AddToBuiltEditorDictionary( ideBuiltDetailGrid.Columns[ i ], persistedDetailGridTemplate.Columns[ i ] );
      }

      this.AssociateRowList( ideBuiltDetailGrid.HeaderRows, persistedDetailGridTemplate.HeaderRows );

      if( ideBuiltDetailGrid.Groups.Count > 0 )
      {
        this.AssociateGroup( 0, ideBuiltDetailGrid.Groups[ 0 ] );
      }

      this.AssociateRowList( ideBuiltDetailGrid.FooterRows, persistedDetailGridTemplate.FooterRows );

      if( ideBuiltDetailGrid.DataRows.Count > 0 )
      {
        if( ideBuiltDetailGrid.DataRowTemplateStyles.Count == 0 )
        {
          AddToBuiltEditorDictionary( ideBuiltDetailGrid.DataRows[ 0 ], persistedDetailGridTemplate.DataRowTemplate );

          if( persistedDetailGridTemplate.Columns.Count > 0 )
          {
            AssociateCellList( ideBuiltDetailGrid.DataRows[ 0 ], persistedDetailGridTemplate.DataRowTemplate );
          }
        }
        else
        {
          for( int i = 0; i < persistedDetailGridTemplate.DataRowTemplateStyles.Count; i++ )
          {
            AddToBuiltEditorDictionary( ideBuiltDetailGrid.DataRows[ i ], persistedDetailGridTemplate.DataRowTemplateStyles[ i ] );

            if( persistedDetailGridTemplate.Columns.Count > 0 )
            {
              AssociateCellList( ideBuiltDetailGrid.DataRows[ i ], persistedDetailGridTemplate.DataRowTemplate );
            }
          }
        }
      }

      if( ideBuiltDetailGrid.DataRows.Count > 0 )
      {
        int lastRowIndex = ideBuiltDetailGrid.DataRows.Count - 1;

        for( int i = 0; i < ( ideBuiltDetailGrid.DataRows[ lastRowIndex ].DetailGrids.Count ); i++ )
        {
          this.AssociateDetailBuiltElements( ideBuiltDetailGrid.DataRows[ lastRowIndex ].DetailGrids[ i ] );
        }
      }
    }

    /// <summary>
    /// Master columns are paired by position. The row selector panes are paired directly, and fixed
    /// and non-fixed header and footer rows are resolved through m_templateEditorDictionary.
    /// </summary>
    private void AssociateMasterBuiltElements()
    {
      for( int i = 0; i < this.PersistedGridControl.Columns.Count; i++ )
      {
        AddToBuiltEditorDictionary( this.IDEGridControl.Columns[ i ], this.PersistedGridControl.Columns[ i ] );
      }

      AddToBuiltEditorDictionary( this.IDEGridControl.RowSelectorPane, this.PersistedGridControl.RowSelectorPane );
      this.AssociateStaticRowList( this.IDEGridControl.FixedHeaderRows );
      this.AssociateStaticRowList( this.IDEGridControl.HeaderRows );

      if( this.IDEGridControl.Groups.Count > 0 )
      {
        this.AssociateGroup( 0, this.IDEGridControl.Groups[ 0 ] );
      }

      this.AssociateStaticRowList( this.IDEGridControl.FooterRows );
      this.AssociateStaticRowList( this.IDEGridControl.FixedFooterRows );
    }

    /// <summary>
    /// Clearing first drops mappings to elements replaced by the last rebuild; the master grid is
    /// associated before the detail grids.
    /// </summary>
    public void AssociateBuiltElements()
    {
      m_builtEditorDictionary.Clear();

      AssociateMasterBuiltElements();
      AssociateDetailBuiltElements();
    }

    /// <summary>
    /// groupIndex is the nesting depth. A built group at depth d maps to GroupTemplates[d] of its
    /// grid, and only its first subgroup is followed, at depth d + 1. For example, the top group
    /// maps to template 0 and its Groups[0] maps to template 1. For the master grid, the persisted
    /// RowSelectorPane's ParentGrid supplies the templates.
    /// </summary>
    private void AssociateGroup( int groupIndex, Group builtGroup )
    {
      DetailGrid detailGridWrapper = null;

      if( this.IsMasterGrid( builtGroup.ParentGrid ) )
      {
        detailGridWrapper = this.PersistedGridControl.RowSelectorPane.ParentGrid;
      }
      else
      {
        detailGridWrapper = this.GetComponentOfEditor( builtGroup.ParentGrid ) as DetailGrid;
      }

      // Associate to the corresponding group definition template in the GridControl
      AddToBuiltEditorDictionary( builtGroup, detailGridWrapper.GroupTemplates[ groupIndex ] );

      // Associate the rows
      AssociateRowList( builtGroup.HeaderRows, detailGridWrapper.GroupTemplates[ groupIndex ].HeaderRows );
      AssociateRowList( builtGroup.FooterRows, detailGridWrapper.GroupTemplates[ groupIndex ].FooterRows );

      if( builtGroup.Groups.Count > 0 )
      {
        this.AssociateGroup( groupIndex + 1, builtGroup.Groups[ 0 ] );
      }
    }

    /// <summary>
    /// Rows are paired by position. The first EmptySectionRow ends the walk, so later rows are left
    /// unmapped.
    /// </summary>
    private void AssociateRowList( Xceed.Grid.Collections.RowList builtRowList, Xceed.Grid.Collections.RowList persistedRowList )
    {
      for( int i = 0; i < builtRowList.Count; i++ )
      {
        // When an exception was thrown, the editor may only contained an empty section.
        if( builtRowList[ i ] is EmptySectionRow )
          return;

        AddToBuiltEditorDictionary( builtRowList[ i ], persistedRowList[ i ] );

        // Cells are only paired when the persisted row's grid has columns.
        if( persistedRowList[ i ].ParentGrid.Columns.Count > 0 )
          AssociateCellList( builtRowList[ i ], persistedRowList[ i ] );
      }
    }

    /// <summary>
    /// Unlike AssociateRowList, the persisted row comes from m_templateEditorDictionary rather than
    /// from position, and an EmptySectionRow is skipped instead of ending the loop.
    /// </summary>
    private void AssociateStaticRowList( Xceed.Grid.Collections.RowList ideRowList )
    {
      foreach( Row rowIDE in ideRowList )
      {
        // When an exception was thrown, the editor may only contained an empty section.
        if( rowIDE is EmptySectionRow )
          continue;

        AddToBuiltEditorDictionary( rowIDE, this.m_templateEditorDictionary[ rowIDE ] );

        Row persistedRow = this.m_templateEditorDictionary[ rowIDE ] as Row;

        if( persistedRow.ParentGrid.Columns.Count > 0 )
          AssociateCellList( rowIDE, persistedRow );
      }
    }

    /// <summary>
    /// Cells are paired by FieldName; a cell named "NoColumns" stops the walk. A built cell whose
    /// persisted counterpart does not exist as a component gets the deleted appearance, and the
    /// others get the normal one.
    /// </summary>
    private void AssociateCellList( Row builtRow, Row persistedRow )
    {
      // Do not associate a Cell that is not instanciated because the user just
      // added a Column, but did not refresh.
      if( ( builtRow is CellRow ) && ( persistedRow is CellRow ) )
      {
        foreach( Xceed.Grid.Cell builtCell in ( ( CellRow )builtRow ).Cells )
        {
          if( builtCell.FieldName == "NoColumns" )
            return;

          AddToBuiltEditorDictionary( builtCell, ( ( CellRow )persistedRow ).Cells[ builtCell.FieldName ] );

          if( this.GridElementComponentExist( ( ( CellRow )persistedRow ).Cells[ builtCell.FieldName ] ) )
          {
            SetDeletedCellAppearance( builtCell, false );
          }
          else
          {
            SetDeletedCellAppearance( builtCell, true );
          }
        }
      }
    }

    /// <summary>
    /// Copies only the properties marked ApplyToDesignerAttribute.Yes on the source that also exist
    /// by name on the destination. A property is reset instead of copied when the source would not
    /// serialize it, or when a matching Is&lt;Name&gt;Defined property returns false. For example,
    /// a "Font" property checks "IsFontDefined". A null argument makes the call do nothing.
    /// </summary>
    private void CopyComponentProperties( IComponent sourceElement, IComponent destinationElement )
    {
      if( ( sourceElement == null ) || ( destinationElement == null ) )
        return;

      PropertyDescriptorCollection properties = TypeDescriptor.GetProperties( sourceElement, new Attribute[] { ApplyToDesignerAttribute.Yes } );

      foreach( PropertyDescriptor propDesc in properties )
      {
        PropertyDescriptor targetDesc = TypeDescriptor.GetProperties( destinationElement )[ propDesc.Name ];
        if( targetDesc != null )
        {
          bool removedProperty = false;
          if( !propDesc.ShouldSerializeValue( sourceElement ) )
          {
            targetDesc.ResetValue( destinationElement );
            removedProperty = true;
          }

          PropertyDescriptor isDefinedDesc = TypeDescriptor.GetProperties( sourceElement )[ String.Concat( "Is", propDesc.Name, "Defined" ) ];
          if( ( isDefinedDesc != null ) && ( ( bool )isDefinedDesc.GetValue( sourceElement ) == false ) )
          {
            targetDesc.ResetValue( destinationElement );
            removedProperty = true;
          }

          if( !removedProperty )
          {
            targetDesc.SetValue( destinationElement, propDesc.GetValue( sourceElement ) );
          }
        }
      }
    }

    /// <summary>
    /// The IDE grid fills the editor, accepts drops and stays read-only. It is then subscribed to
    /// events, added to Controls and brought to the front.
    /// </summary>
    private void AddGridComponents()
    {
      this.IDEGridControl.Dock = DockStyle.Fill;
      this.IDEGridControl.AllowDrop = true;

      this.IDEGridControl.ReadOnly = true;

      this.SubscribeToGridEvents( this.IDEGridControl, true );

      this.Controls.Add( this.IDEGridControl );
      this.IDEGridControl.BringToFront();
    }

    /// <summary>
    /// Works in screen coordinates. A drag point inside the band just below the last fixed header
    /// row scrolls up. A point just above the first fixed footer row, or above the grid's bottom
    /// when there are none, scrolls down. m_dragScrollStart equals DateTime.MaxValue while the
    /// point is outside both bands. Entering a band only records the time, and a scroll happens
    /// after more than 400 ms in the band and then at most once every 400 ms.
    /// </summary>
    private void CheckForAutoScroll( Point dragPoint )
    {
      int scrollZone = GridControlEditor.AutomaticScrollZone;

      // With no fixed header rows the band starts at screen Y 0; for example, with a zone of 20
      // that is Y 1 to 19.
      int fixedHeaderRowBottom = 0;

      if( this.IDEGridControl.FixedHeaderRows.Count > 0 )
      {
        VisualGridElement staticRow = ( VisualGridElement )this.IDEGridControl.FixedHeaderRows[ this.IDEGridControl.FixedHeaderRows.Count - 1 ];
        fixedHeaderRowBottom = staticRow.RectangleToScreen( staticRow.ClientRectangle ).Bottom;
      }

      if( ( dragPoint.Y > fixedHeaderRowBottom )
      && ( dragPoint.Y < ( fixedHeaderRowBottom + scrollZone ) ) )
      {
        if( m_dragScrollStart == DateTime.MaxValue )
        {
          m_dragScrollStart = DateTime.Now;
        }
        else
        {
          if( ( DateTime.Now - m_dragScrollStart ).TotalMilliseconds > 400 )
          {
            m_dragScrollStart = DateTime.Now;
            this.IDEGridControl.Scroll( ScrollDirection.Up );
          }
        }
      }
      else
      {
        // The same variable is reused here for the top edge of the lower band.
        fixedHeaderRowBottom = this.IDEGridControl.RectangleToScreen( this.IDEGridControl.ClientRectangle ).Bottom;

        if( this.IDEGridControl.FixedFooterRows.Count > 0 )
        {
          VisualGridElement staticRow = ( VisualGridElement )this.IDEGridControl.FixedFooterRows[ 0 ];
          fixedHeaderRowBottom = staticRow.RectangleToScreen( staticRow.ClientRectangle ).Top;
        }

        if( ( dragPoint.Y < fixedHeaderRowBottom )
          && ( dragPoint.Y > ( fixedHeaderRowBottom - scrollZone ) ) )
        {
          if( m_dragScrollStart == DateTime.MaxValue )
          {
            m_dragScrollStart = DateTime.Now;
          }
          else
          {
            if( ( DateTime.Now - m_dragScrollStart ).TotalMilliseconds > 400 )
            {
              m_dragScrollStart = DateTime.Now;
              this.IDEGridControl.Scroll( ScrollDirection.Down );
            }
          }
        }
        else
        {
          // Leaving both bands resets the timer, so re-entering waits the full 400 ms again.
          m_dragScrollStart = DateTime.MaxValue;
        }
      }
    }

    /// <summary>
    /// A GroupBy naming a column that does not exist, or one that cannot be grouped, is cleared on
    /// both the group editor and its persisted group. The check then recurses into every nested
    /// detail-grid template.
    /// </summary>
    private void CheckInvalidGroupBy(
      DetailGrid ideDetailGridTemplate )
    {
      foreach( GroupEditor groupEditor in ideDetailGridTemplate.GroupTemplates )
      {
        if( groupEditor.GroupBy != String.Empty )
        {
          Column ideColumn = ideDetailGridTemplate.Columns[ groupEditor.GroupBy ];
          if( ( ideColumn == null ) || ( !ideColumn.CanBeGrouped ) )
          {
            groupEditor.GroupBy = "";
            groupEditor.PersistedGroup.GroupBy = "";
          }
        }
      }

      for( int i = 0; i < ideDetailGridTemplate.DetailGridTemplates.Count; i++ )
      {
        this.CheckInvalidGroupBy( ideDetailGridTemplate.DetailGridTemplates[ i ] );
      }
    }

    /// <summary>
    /// Starts at the IDE master grid's wrapper, reached through its RowSelectorPane.
    /// </summary>
    private void CheckInvalidGroupBy()
    {
      this.CheckInvalidGroupBy( this.IDEGridControl.RowSelectorPane.ParentGrid );
    }

    private void CleanupDataRows()
    {
      this.IDEGridControl.DataRows.Clear();
    }

    /// <summary>
    /// Covers the master's four row sections, its data-row template, and the header and footer rows
    /// of each group template. Cell components of these rows whose ParentColumn is null are
    /// destroyed.
    /// </summary>
    private void CleanupUnusedCellComponents()
    {
      GridControl gridControl = this.PersistedGridControl;

      this.CleanupUnusedCellComponents( gridControl.FixedHeaderRows );
      this.CleanupUnusedCellComponents( gridControl.HeaderRows );
      this.CleanupUnusedCellComponents( gridControl.FooterRows );
      this.CleanupUnusedCellComponents( gridControl.FixedFooterRows );

      this.CleanupUnusedCellComponents( ( CellRow )gridControl.DataRowTemplate );

      foreach( Group group in gridControl.GroupTemplates )
      {
        this.CleanupUnusedCellComponents( group.HeaderRows );
        this.CleanupUnusedCellComponents( group.FooterRows );
      }
    }

    private void CleanupUnusedCellComponents( Xceed.Grid.Collections.RowList rowList )
    {
      foreach( Row row in rowList )
      {
        if( row is CellRow )
        {
          this.CleanupUnusedCellComponents( ( CellRow )row );
        }
      }
    }

    private void CleanupUnusedCellComponents( CellRow row )
    {
      // Walks backwards so that if destroying a cell removes it from Cells, the indexes still to
      // be visited do not shift.
      for( int i = row.Cells.Count - 1; i >= 0; i-- )
      {
        if( ( GridElementComponentExist( row.Cells[ i ] ) )
            && ( row.Cells[ i ].ParentColumn == null ) )
        {
          this.DestroyComponent( row.Cells[ i ] );
        }
      }
    }

    /// <summary>
    /// Produces a component name that is not yet in the designer container. The valid name gets a
    /// lowercase first letter. Then numbers are added: without trailingNumber, "headerRow" is tried
    /// first and then "headerRow1", "headerRow2", and so on. With trailingNumber, the first try is
    /// "headerRow1", then "headerRow2".
    /// </summary>
    private string CreateComponentName(
      string baseName,
      bool trailingNumber )
    {
      if( baseName == null )
      {
        throw new ArgumentNullException( "baseName" );
      }

      if( this.DesignerHost == null )
      {
        throw new Exception( "Internal error in the grid designer. (33)" );
      }

      // Make sure this is a valid name
      string name = MakeValidName( baseName );

      // Make sure we have valid input
      if( name.Length == 0 )
      {
        throw new Exception( "Internal error in the grid designer. (34)" );
      }

      // Make sure the first character is lowercase
      if( char.IsLetter( name, 0 ) && char.IsUpper( name, 0 ) )
      {
        // Lowercasing with the invariant culture keeps generated names the same whatever the
        // current culture is.
        name = name.Substring( 0, 1 ).ToLower( System.Globalization.CultureInfo.InvariantCulture ) + name.Substring( 1 );
      }

      // First try the base name (add the numbers only if any conflicts)
      string composedName = name;
      int count = 0;

      if( trailingNumber )
      {
        composedName += "1";
        count = 1;
      }

      // The container's name indexer gives null for an unused name, which ends the loop.
      while( this.DesignerHost.Container.Components[ composedName ] != null )
      {
        // Didn't work, so strat adding numbers
        count++;
        composedName = name + count.ToString( System.Globalization.CultureInfo.InvariantCulture );
      }

      return composedName;
    }

    /// <summary>
    /// The new persisted column takes the VisibleIndex of the column it is inserted before.
    /// Everything else only runs for columns that are not data-bound or are linked. A helper IDE
    /// column is created, and any existing column with the same FieldName is removed from the IDE
    /// grid and destroyed as a component. The persisted column is added between change
    /// notifications, then cells are created and cell events are subscribed.
    /// </summary>
    private void InsertColumnCore(
      DetailGrid persistedDetailGrid,
      DetailGrid ideDetailGrid,
      Column newPersistedCol,
      Column nextPersistedCol )
    {
      int orignialVisibleIndex = -1;

      if( nextPersistedCol != null )
      {
        orignialVisibleIndex = ( nextPersistedCol.VisibleIndex );
      }

      if( orignialVisibleIndex >= 0 )
      {
        newPersistedCol.VisibleIndex = orignialVisibleIndex;
      }

      bool masterGrid = this.IsMasterGrid( persistedDetailGrid );


      if( ( !( newPersistedCol is DataBoundColumn ) )
      || ( ( ( DataBoundColumn )newPersistedCol ).Linked ) )
      {
        // Create an IDE-bound Column helper object.
        Column ideCol = new Column( newPersistedCol.FieldName, newPersistedCol.DataType );
        ideCol.CellViewer = null;

        // Original index should not have changed when the data type got changed.
        if( orignialVisibleIndex >= 0 )
        {
          ideCol.VisibleIndex = orignialVisibleIndex;
        }

        if( masterGrid )
        {
          Column tempCol = this.PersistedGridControl.Columns[ newPersistedCol.FieldName ];
          if( tempCol != null )
          {
            this.IDEGridControl.Columns.Remove( this.IDEGridControl.Columns[ newPersistedCol.FieldName ] );
            this.DestroyComponent( tempCol );
          }
        }
        else
        {
          Column tempCol = persistedDetailGrid.Columns[ newPersistedCol.FieldName ];
          if( tempCol != null )
          {
            ideDetailGrid.Columns.Remove( ideDetailGrid.Columns[ newPersistedCol.FieldName ] );
            this.DestroyComponent( tempCol );
          }
        }

        // Recreate the Columns to avoid the change of all the VisualIndexes.
        if( persistedDetailGrid.Columns.Count == 0 )
        {
          if( masterGrid )
          {
            this.IDEGridControl.Columns.Clear();
            this.IDEGridControl.UpdateDetailGrids();
            // UpdateDetailGrids can replace the master wrapper, so the local is refreshed before
            // columns are added through it.
            ideDetailGrid = this.IDEGridControl.RowSelectorPane.ParentGrid;
          }
          else
          {
            ideDetailGrid.Columns.Clear();
            ideDetailGrid.UpdateDetailGrids();
          }
        }

        if( masterGrid )
        {
          this.IDEGridControl.Columns.Add( ideCol );
        }
        else
        {
          ideDetailGrid.Columns.Add( ideCol );
        }

        this.AddToTemplateEditorDictionary( ideCol, newPersistedCol );
        this.SubscribeToColumnEvents( ideCol, true );

        // Add the column editor to the temporary designer editor, and then synchronize the VisibleIndex.
        PropertyDescriptor columnProp = TypeDescriptor.GetProperties( this.PersistedGridControl )[ "Columns" ];

        if( masterGrid )
        {
          // Wrapping the Add in OnComponentChanging and OnComponentChanged lets the designer
          // record the change to the Columns property.
          this.ComponentChangeService.OnComponentChanging( this.PersistedGridControl, columnProp );

          // This will attach the database Column object. Internally, a Column object cannot
          // be shared between two grid control, but the following instruction fixes it.
          this.PersistedGridControl.Columns.Add( newPersistedCol );
          this.ComponentChangeService.OnComponentChanged( this.PersistedGridControl, columnProp, null, null );
        }
        else
        {
          columnProp = TypeDescriptor.GetProperties( persistedDetailGrid )[ "Columns" ];
          this.ComponentChangeService.OnComponentChanging( persistedDetailGrid, columnProp );
          persistedDetailGrid.Columns.Add( newPersistedCol );
          this.ComponentChangeService.OnComponentChanged( persistedDetailGrid, columnProp, null, null );
        }

        if( masterGrid )
        {
          this.CreateColumnCells( persistedDetailGrid, this.IDEGridControl.RowSelectorPane.ParentGrid, newPersistedCol );
        }
        else
        {
          this.CreateColumnCells( persistedDetailGrid, ideDetailGrid, newPersistedCol );
        }

        // Only the first group at each nesting level is walked, following the same chain that
        // AssociateGroup uses.
        Group group = null;

        if( ideDetailGrid.Groups.Count > 0 )
        {
          group = ideDetailGrid.Groups[ 0 ];
        }

        while( group != null )
        {
          // Subscribe to the cell events of added cells to be able to know when
          // the HeaderRow/FooterRow/DataRow got added.
          foreach( Row row in group.HeaderRows )
          {
            if( row is CellRow )
            {
              this.SubscribeToCellEvents( ( ( CellRow )row ).Cells[ ideCol.FieldName ], true );
            }
          }

          foreach( Row row in group.FooterRows )
          {
            if( row is CellRow )
            {
              this.SubscribeToCellEvents( ( ( CellRow )row ).Cells[ ideCol.FieldName ], true );
            }
          }

          if( group.Groups.Count > 0 )
          {
            group = group.Groups[ 0 ];
          }
          else
          {
            group = null;
          }
        }

        foreach( DataRow row in ideDetailGrid.DataRows )
        {
          this.SubscribeToCellEvents( row.Cells[ ideCol.FieldName ], true );

          // Synchronize the DataType between the helper Column and the persisted Column.
          // If we did not do this, the helper Column would not be able to detect that 
          // the data has changed.
          if( newPersistedCol.DataType != null )
          {
            // Each data-row cell of the new column holds the column's DataType converted to a
            // string by DataTypeConverter.
            row.Cells[ newPersistedCol.FieldName ].Value = new DataTypeConverter().
              ConvertTo( newPersistedCol.DataType, typeof( string ) );
          }
        }

      }

    }

    /// <summary>
    /// m_addingFromVerb stays raised only while UpdateRowCells runs; the finally block restores it
    /// even if that call throws. A delayed rebuild is only requested once a previous build has
    /// associated elements.
    /// </summary>
    private void CompleteAddRow( Row persistedRow )
    {
      try
      {
        m_addingFromVerb++;
        this.UpdateRowCells( persistedRow, true );
      }
      finally
      {
        m_addingFromVerb--;
      }

      if( this.m_builtEditorDictionary.Count > 0 )
      {
        this.Build( true );
      }
    }

    /// <summary>
    /// Same pattern as the other overload, for a row placed in a detail grid or in one of its
    /// groups.
    /// </summary>
    private void CompleteAddRow( DetailGrid persistedDetailGrid, DetailGrid ideDetailGrid, Row persistedRow )
    {
      try
      {
        m_addingFromVerb++;
        this.UpdateRowCells( persistedDetailGrid, ideDetailGrid, persistedRow, true );
      }
      finally
      {
        m_addingFromVerb--;
      }

      if( this.m_builtEditorDictionary.Count > 0 )
      {
        this.Build( true );
      }
    }

    /// <summary>
    /// The base name joins "cell", the row's component name and the column's FieldName. The name is
    /// requested without a trailing number, so a number is only added on a clash.
    /// </summary>
    private string CreateCellComponentName( Row rowComponent, Xceed.Grid.Column column )
    {
      if( rowComponent == null )
      {
        throw new ArgumentNullException( "rowComponent" );
      }

      if( column == null )
      {
        throw new ArgumentNullException( "column" );
      }

      string rowName =
        TypeDescriptor.GetComponentName( rowComponent );

      return this.CreateComponentName(
        "cell" + rowName + column.FieldName,
        false );
    }
    #endregion Private Methods
  }
}
