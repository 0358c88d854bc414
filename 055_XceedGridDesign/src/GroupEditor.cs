/*
 * Editor-side copy of a persisted Group that keeps a reference to the group it mirrors. Its side
 * margin forwards mouse input to the enclosing GridControlEditor. Pressing selects the persisted
 * group, right-release opens the context menu, double-click runs the group designer's default
 * action, and hovering updates the selection glyph, tooltip and highlighted element. Cloning goes
 * through CreateInstance into the protected copy constructor, which carries the persisted
 * reference along.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel.Design;

namespace Xceed.Grid.Design
{
  internal class GroupEditor : Group
  {
    private Group m_persistedGroup;

    public GroupEditor( Group persistedGroup )
    {
      m_persistedGroup = persistedGroup;
    }

    public Group PersistedGroup
    {
      get
      {
        return m_persistedGroup;
      }
    }

    /// <summary>
    /// The margin handlers of the source instance are removed and this instance's are attached, so
    /// margin events on the copy reach the copy. Removing a handler that is not attached has no
    /// effect.
    /// </summary>
    protected GroupEditor( GroupEditor group )
      : base( group )
    {
      m_persistedGroup = group.PersistedGroup;

      this.SideMargin.MouseDown -= new MouseEventHandler( group.Margin_MouseDown );
      this.SideMargin.MouseUp -= new MouseEventHandler( group.Margin_MouseUp );
      this.SideMargin.MouseEnter -= new EventHandler( group.Margin_MouseEnter );
      this.SideMargin.MouseLeave -= new EventHandler( group.Margin_MouseLeave );
      this.SideMargin.DoubleClick -= new EventHandler( group.Margin_DoubleClick );

      this.SideMargin.MouseDown += new MouseEventHandler( this.Margin_MouseDown );
      this.SideMargin.MouseUp += new MouseEventHandler( this.Margin_MouseUp );
      this.SideMargin.MouseEnter += new EventHandler( this.Margin_MouseEnter );
      this.SideMargin.MouseLeave += new EventHandler( this.Margin_MouseLeave );
      this.SideMargin.DoubleClick += new EventHandler( this.Margin_DoubleClick );
    }

    protected override Group CreateInstance()
    {
      return new GroupEditor( this );
    }

    private void Margin_DoubleClick( object sender, EventArgs e )
    {
      GridControlEditor gridEditor = this.ParentGridEditor;
      if( gridEditor != null )
      {
        IDesigner designer = gridEditor.DesignerHost.GetDesigner( this.PersistedGroup );

        if( designer != null )
          designer.DoDefaultAction();
      }
    }

    private void Margin_MouseDown( object sender, MouseEventArgs e )
    {
      GridControlEditor gridEditor = this.ParentGridEditor;
      if( gridEditor != null )
        gridEditor.SelectComponent( this.m_persistedGroup, false );
    }

    private void Margin_MouseUp( object sender, MouseEventArgs e )
    {
      if( e.Button == MouseButtons.Right )
      {
        GridControlEditor gridEditor = this.ParentGridEditor;
        if( gridEditor != null )
          gridEditor.ShowContextMenu();
      }
    }

    private void Margin_MouseEnter( object sender, EventArgs e )
    {
      GridControlEditor gridEditor = this.ParentGridEditor;
      if( gridEditor != null )
      {
        gridEditor.ShowGridSelectionGlyph();
        gridEditor.SetTooltip( ( GridElement )this.m_persistedGroup, false );
        // The tooltip describes the persisted group, while the highlight marks the margin element
        // that raised the event.
        gridEditor.HighlightedElement = ( GridElement )sender;
      }
    }

    private void Margin_MouseLeave( object sender, EventArgs e )
    {
      GridControlEditor gridEditor = this.ParentGridEditor;
      if( gridEditor != null )
      {
        gridEditor.ShowGridSelectionGlyph();
        gridEditor.SetTooltip( string.Empty );
        gridEditor.HighlightedElement = null;
      }
    }

    /// <summary>
    /// Walks up from the group's grid control to the enclosing GridControlEditor. It yields null
    /// when the group has no grid or is not hosted in an editor, and the margin handlers then do
    /// nothing.
    /// </summary>
    private GridControlEditor ParentGridEditor
    {
      get
      {
        Control parent = this.GridControl;

        while( ( parent != null ) && ( !( parent is GridControlEditor ) ) )
          parent = parent.Parent;

        return parent as GridControlEditor;
      }
    }
  }
}
