/*
 * Designer for a ColumnManagerRow that puts an "Add column (unbound)" verb ahead of the inherited
 * restore or remove verb. The new verb inserts a column into the row's parent grid through the
 * grid editor.
 */
using System;
using System.ComponentModel.Design;


namespace Xceed.Grid.Design
{
  internal class ColumnManagerRowDesigner : CellRowDesigner
  {
    public override DesignerVerbCollection Verbs
    {
      get
      {
        DesignerVerbCollection verbs = base.Verbs;

        verbs.Insert( 0, new DesignerVerb( "Add column (unbound)",
          new EventHandler( this.CellDesigner_AddColumn ) ) );

        return verbs;
      }
    }

    private void CellDesigner_AddColumn( object sender, EventArgs e )
    {
      DetailGrid detailGrid = ( ( ColumnManagerRow )this.Component ).ParentGrid;
      this.Editor.InsertColumn( detailGrid, null );
    }
  }
}
