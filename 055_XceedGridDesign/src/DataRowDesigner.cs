/*
 * Designer for a DataRow that puts two verbs ahead of the inherited cell-component verb. Each is
 * inserted at index 0, so "Add detail grid" ends up first and "Add column (unbound)" second.
 */
using System;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;


namespace Xceed.Grid.Design
{
  internal class DataRowDesigner : CellRowDesigner
  {
    public override System.ComponentModel.Design.DesignerVerbCollection Verbs
    {
      get
      {
        DesignerVerbCollection verbs = base.Verbs;

        verbs.Insert( 0, new DesignerVerb( "Add column (unbound)",
          new EventHandler( this.CellDesigner_AddColumn ) ) );

        verbs.Insert( 0, new DesignerVerb( "Add detail grid",
          new EventHandler( this.CellDesigner_AddDetailGrid ) ) );
        return verbs;
      }
    }

    /// <summary>
    /// Both handlers hand the work to the grid editor; a new column goes into the row's parent
    /// grid.
    /// </summary>
    private void CellDesigner_AddColumn( object sender, EventArgs e )
    {
      DetailGrid detailGrid = ( ( DataRow )this.Component ).ParentGrid;
      this.Editor.InsertColumn( detailGrid, null );
    }

    private void CellDesigner_AddDetailGrid( object sender, EventArgs e )
    {
      this.Editor.AddDetailGrid();
    }
  }
}
