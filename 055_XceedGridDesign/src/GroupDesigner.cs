/*
 * Designer for groups. It exposes "Add group" and "Add row..." verbs, which call into the
 * GridControlEditor registered in AllEditors.Editors for the group's grid. It reports the group's
 * header and footer rows as associated components so they are treated together with the group.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;

namespace Xceed.Grid.Design
{
  internal class GroupDesigner : GridElementDesigner
  {
    private AddRowContextMenu m_addRowMenu;

    /// <summary>
    /// A new verb collection is built on each read.
    /// </summary>
    public override DesignerVerbCollection Verbs
    {
      get
      {
        DesignerVerbCollection coll = new DesignerVerbCollection();
        coll.AddRange( new DesignerVerb[] {
        new DesignerVerb( "Add group", new EventHandler( this.GroupDesigner_AddGroupVerb )),
        new DesignerVerb( "Add row...", new EventHandler( this.GroupDesigner_AddRowVerb )) } );
        return coll;
      }
    }

    public override ICollection AssociatedComponents
    {
      get
      {
        ArrayList associated = new ArrayList();

        associated.AddRange( ( ( GroupBase )this.Component ).HeaderRows );
        associated.AddRange( ( ( GroupBase )this.Component ).FooterRows );

        return associated;
      }
    }

    private GridControl GridControl
    {
      get
      {
        return ( ( Group )this.Component ).GridControl;
      }
    }

    /// <summary>
    /// Throws when the group has no grid. It yields null when no editor is registered for that grid
    /// or the registered one is not a GridControlEditor.
    /// </summary>
    private GridControlEditor Editor
    {
      get
      {
        GridControl grid = this.GridControl;

        if( grid == null )
        {
          throw new Exception( "Internal error in the grid designer. (68)" );
        }

        return ( AllEditors.Editors[ grid ] ) as GridControlEditor;
      }
    }

    private void GroupDesigner_AddGroupVerb( object sender, EventArgs e )
    {
      this.Editor.AddGroup();
    }

    private void GroupDesigner_AddRowVerb( object sender, EventArgs e )
    {
      // The menu is created once per designer and reused. Its editor is assigned only at creation.
      if( m_addRowMenu == null )
      {
        m_addRowMenu = new AddRowContextMenu();
        m_addRowMenu.GridControlEditor = this.Editor;
      }

      this.Editor.ShowContextMenu( m_addRowMenu );
    }
  }
}
