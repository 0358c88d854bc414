/*
 * Design-time designer for a grid row that offers one verb, "Insert row...". The verb shows a menu
 * of row kinds, and the chosen kind is passed with this row to the grid's GridControlEditor, which
 * inserts the new row. The menu is built on first use and reused, so each handler is subscribed
 * once. The editor is found through the shared AllEditors table keyed by the row's grid control,
 * so it can only be reached while the row belongs to a grid.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;

namespace Xceed.Grid.Design
{
  internal class RowDesigner : GridElementDesigner
  {
    public RowDesigner()
      : base()
    {
    }

    public override DesignerVerbCollection Verbs
    {
      get
      {
        // A new collection is built on every read, but each verb calls the same handler.
        return new DesignerVerbCollection( new DesignerVerb[] 
        {
          new DesignerVerb( "Insert row...", new EventHandler( this.RowDesigner_InsertRow ) )
        } );
      }
    }

    private GridControl GridControl
    {
      get
      {
        // The component is assumed to be a Row; the cast throws InvalidCastException for any other
        // component.
        return ( ( GridElement )( Xceed.Grid.Row )this.Component ).GridControl;
      }
    }

    [SuppressMessage( "Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "Xceed.Grid.Editors.AllEditors.Editors.get_Item(System.Object)" )]
    private GridControlEditor Editor
    {
      get
      {
        GridControl gridControl = this.GridControl;

        // A row not yet attached to a grid has no editor to reach, so this fails before the table
        // lookup.
        if( gridControl == null )
          throw new Exception( "Internal error in the grid designer. (69)" );

        // The as cast yields null when the table entry is not a GridControlEditor.
        return Xceed.Grid.Design.AllEditors.Editors[ gridControl ] as GridControlEditor;
      }
    }

    private void RowDesigner_InsertRow( object sender, EventArgs e )
    {
      // Built lazily once so repeated verb calls do not subscribe the handlers again.
      if( m_addRowMenu == null )
      {
        m_addRowMenu = new AddRowContextMenu( "Insert" );
        m_addRowMenu.AddColumnManagerRow += new EventHandler( AddColumnManagerRow_Click );
        m_addRowMenu.AddGroupByRow += new EventHandler( AddGroupByRow_Click );
        m_addRowMenu.AddGroupManagerRow += new EventHandler( AddGroupManagerRow_Click );
        m_addRowMenu.AddInsertionRow += new EventHandler( AddInsertionRow_Click );
        m_addRowMenu.AddTextRow += new EventHandler( AddTextRow_Click );
        m_addRowMenu.AddValueRow += new EventHandler( AddValueRow_Click );
        m_addRowMenu.AddSummaryRow += new EventHandler( AddSummaryRow_Click );
      }

      // The same menu instance is shown on every call, so a menu item selection always reaches
      // this designer's handlers.
      this.Editor.ShowContextMenu( m_addRowMenu );
    }

    private void AddTextRow_Click( object sender, EventArgs e )
    {
      // Each handler passes the row type to create plus this designed row as the reference
      // position.
      this.Editor.InsertRow( typeof( TextRow ), this.Component as Xceed.Grid.Row );
    }

    private void AddValueRow_Click( object sender, EventArgs e )
    {
      this.Editor.InsertRow( typeof( ValueRow ), this.Component as Xceed.Grid.Row );
    }

    private void AddInsertionRow_Click( object sender, EventArgs e )
    {
      this.Editor.InsertRow( typeof( InsertionRow ), this.Component as Xceed.Grid.Row );
    }

    private void AddGroupByRow_Click( object sender, EventArgs e )
    {
      this.Editor.InsertRow( typeof( GroupByRow ), this.Component as Xceed.Grid.Row );
    }

    private void AddColumnManagerRow_Click( object sender, EventArgs e )
    {
      this.Editor.InsertRow( typeof( ColumnManagerRow ), this.Component as Xceed.Grid.Row );
    }

    private void AddGroupManagerRow_Click( object sender, EventArgs e )
    {
      this.Editor.InsertRow( typeof( GroupManagerRow ), this.Component as Xceed.Grid.Row );
    }

    private void AddSummaryRow_Click( object sender, EventArgs e )
    {
      this.Editor.InsertRow( typeof( SummaryRow ), this.Component as Xceed.Grid.Row );
    }

    private AddRowContextMenu m_addRowMenu;
  }
}
