/*
 * Group-by row for the design surface that sends group insert, move and remove requests on the
 * displayed grid to the persisted grid being designed. It goes through the GridControlEditor found
 * among the grid's parent controls. For the master grid the target is the persisted GridControl's
 * RowSelectorPane parent grid; for a detail grid it is the DetailGridEditor's persisted template.
 * Each operation asks the editor to synchronize the design group templates. IsOverCell reports
 * whether a point lies inside any group-by cell.
 */
using System;
using System.Windows.Forms;


namespace Xceed.Grid.Design
{
  internal class DesignGroupByRow : GroupByRow
  {
    public DesignGroupByRow()
      : base( new DesignGroupByRowSelector() )
    {
    }

    /// <summary>
    /// Checks the point against each cell's display rectangle; with no cells it returns false.
    /// </summary>
    public bool IsOverCell( int x, int y )
    {
      foreach( GroupByRow.GroupByCell cell in this.GetCells() )
      {
        if( cell.DisplayRectangle.Contains( x, y ) )
          return true;
      }

      return false;
    }

    protected DesignGroupByRow( GroupByRow template )
      : base( template )
    {
    }

    protected override Row CreateInstance()
    {
      return new DesignGroupByRow( this );
    }

    protected override void InsertGroupCore( DetailGrid detailGrid, int index, string fieldName )
    {
      DetailGrid persistedDetailGrid = null;
      DetailGridEditor editor = detailGrid as DetailGridEditor;
      if( !ParentGridEditor.IsMasterGrid( detailGrid ) )
      {
        persistedDetailGrid = editor.PersistedDetailGridTemplate;
      }
      else
      {
        persistedDetailGrid = ParentGridEditor.PersistedGridControl.RowSelectorPane.ParentGrid;
      }
      // An index of -1 means append: with three group templates the new group goes in at index 3.
      if( index == -1 )
        index = persistedDetailGrid.GroupTemplates.Count;
      
      ParentGridEditor.SynchronizeDesignGroupTemplates();
     
      ParentGridEditor.InsertGroup( persistedDetailGrid, index, fieldName );
    }

    protected override void MoveGroupCore( DetailGrid detailGrid, int index, int insertAt )
    {
      ParentGridEditor.SynchronizeDesignGroupTemplates();
      DetailGrid persistedDetailGrid = null;
      DetailGridEditor editor = detailGrid as DetailGridEditor;
      if( !ParentGridEditor.IsMasterGrid( detailGrid ) )
      {
        persistedDetailGrid = editor.PersistedDetailGridTemplate;
      }
      else
      {
        persistedDetailGrid = ParentGridEditor.PersistedGridControl.RowSelectorPane.ParentGrid;
      }
      ParentGridEditor.MoveGroup( persistedDetailGrid, index, insertAt );
    }

    protected override void RemoveGroupCore( DetailGrid detailGrid, int index )
    {     
      ParentGridEditor.SynchronizeDesignGroupTemplates();

      if( ParentGridEditor.IsMasterGrid( detailGrid ) )
      {
        ParentGridEditor.RemoveGroup( ParentGridEditor.PersistedGridControl.RowSelectorPane.ParentGrid, index );
      }
      else
      {
        DetailGridEditor editor = detailGrid as DetailGridEditor;
        ParentGridEditor.RemoveGroup( editor.PersistedDetailGridTemplate, index );
      }

      
    }

    private GridControlEditor ParentGridEditor
    {
      get
      {
        Control ctl = this.GridControl;
        while( ( ctl != null ) && ( !( ctl is GridControlEditor ) ) )
        {
          ctl = ctl.Parent;
        }

        return ctl as GridControlEditor;
      }
    }
  }
}
