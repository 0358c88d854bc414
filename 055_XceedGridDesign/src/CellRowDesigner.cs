/*
 * Designer for a CellRow that offers one verb to either restore or remove the row's cell
 * components. Which verb appears depends on whether every cell is still registered in the designer
 * host's container, checked through CellComponentExist. The chosen handler hands the work to the
 * GridControlEditor that AllEditors holds for the row's grid, then selects components again.
 * AssociatedComponents exposes the row's cells so the designer host treats them as belonging to
 * the row.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;


namespace Xceed.Grid.Design
{
  internal class CellRowDesigner : RowDesigner
  {
    public override DesignerVerbCollection Verbs
    {
      get
      {
        DesignerVerbCollection verbs = base.Verbs;

        // One cell missing from the container is enough to offer the restore verb, and the loop
        // stops at the first miss; a row with no cells gets the remove verb.
        bool cellComponentError = false;

        foreach( Cell cell in ( ( CellRow )this.Component ).Cells )
        {
          if( !this.CellComponentExist( cell ) )
          {
            cellComponentError = true;
            break;
          }
        }

        if( cellComponentError )
        {
          verbs.Add( new DesignerVerb( "Restore cell components",
            new EventHandler( this.CellDesigner_RestoreCellComponents ) ) );
        }
        else
        {
          verbs.Add( new DesignerVerb( "Remove cell components",
            new EventHandler( this.CellDesigner_RemoveCellComponents ) ) );
        }

        return verbs;
      }
    }

    public override System.Collections.ICollection AssociatedComponents
    {
      get
      {
        return ( ( CellRow )this.Component ).Cells;
      }
    }

    private bool CellComponentExist( Cell cell )
    {
      if( cell == null )
      {
        throw new ArgumentNullException( "cell" );
      }

      // Cells are compared by reference against every component in the host container, and this
      // scan runs for each cell, in order, each time Verbs is read until a cell is missing.
      foreach( IComponent component in ( ( IDesignerHost )this.GetService( typeof( IDesignerHost ) ) ).Container.Components )
      {
        if( component == cell )
          return true;
      }

      return false;
    }

    private GridControl GridControl
    {
      get
      {
        return ( ( GridElement )( CellRow )this.Component ).GridControl;
      }
    }

    protected GridControlEditor Editor
    {
      get
      {
        GridControl myGridControl = this.GridControl;
        // A row that is not attached to a GridControl makes every verb handler throw here instead
        // of looking up an editor for a null grid.
        if( myGridControl == null )
        {
          throw new Exception( "Internal error in the grid designer. (3)" );
        }

        // The "as" cast yields null when the stored editor is not a GridControlEditor.
        return AllEditors.Editors[ myGridControl ] as GridControlEditor;
      }
    }

    private void CellDesigner_AddColumn( object sender, EventArgs e )
    {
      DetailGrid detailGrid = ( ( Cell )this.Component ).ParentGrid;
      this.Editor.InsertColumn( detailGrid, null );
    }

    private void CellDesigner_RestoreCellComponents( object sender, EventArgs e )
    {
      this.Editor.RestoreCellComponents( ( CellRow )this.Component );
      this.Editor.SelectComponent( this.Component, true );
    }

    private void CellDesigner_RemoveCellComponents( object sender, EventArgs e )
    {
      this.Editor.RemoveCellComponents( ( CellRow )this.Component );
      // The grid is selected and then the row again, so the selection changes twice rather than
      // staying on the same row.
      this.Editor.SelectComponent( this.GridControl, true );
      this.Editor.SelectComponent( this.Component, true );
    }
  }
}
