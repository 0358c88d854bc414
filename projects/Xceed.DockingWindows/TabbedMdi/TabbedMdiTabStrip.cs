using System;
using System.Drawing;
using System.Windows.Forms;
using Xceed.DockingWindows.TabStrip;

namespace Xceed.DockingWindows.TabbedMdi
{
  /// <summary>
  /// The tab strip of a tabbed-MDI group: a tab per form, scrolling when the tabs overflow. Selecting
  /// a tab brings its form up, the close button closes it, a right click opens the tab menu and a
  /// tab dropped outside the strip opens the drag menu (new horizontal/vertical group, move to the
  /// next/previous group).
  /// </summary>
  internal class TabbedMdiTabStrip : Xceed.DockingWindows.TabStrip.TabStrip
  {
    public TabbedMdiTabStrip( TabbedMdiTabGroup group )
    {
      if( group == null )
        throw new ArgumentNullException( "group" );

      m_group = group;

      this.Kind = TabStripKind.TabbedMdi;
      this.FitMode = FitMode.Scroll;
      this.Orientation = Orientation.Horizontal;
      this.ContentPosition = ContentPosition.Bottom;
      this.ShowCloseButton = true;
      this.AllowDrag = true;
      this.CloseButtonClick += new CloseButtonClickEventHandler( this.OnCloseButtonClickCloseForm );
    }

    public TabbedMdiTabGroup Group
    {
      get
      {
        return m_group;
      }
    }

    protected override void OnSelectedTabChanged( EventArgs e )
    {
      MdiChildTab tab = this.SelectedTab as MdiChildTab;
      TabbedMdiManager manager = m_group.Manager;

      if( ( tab != null ) && ( manager != null ) && ( manager.MdiClient != null ) )
      {
        Form form = tab.MdiChild;

        m_group.ResumeRedrawForm( form );

        // With no group selected yet (the manager has just been attached), this one becomes it
        if( manager.SelectedTabGroup == null )
          manager.SelectedTabGroup = m_group;

        if( ( manager.SelectedTabGroup == m_group ) && form.Visible && ( manager.MdiContainerForm.ActiveMdiChild != form ) )
          form.Activate();

        form.BringToFront();
      }

      base.OnSelectedTabChanged( e );
    }

    protected override void OnMouseDown( MouseEventArgs e )
    {
      base.OnMouseDown( e );

      m_pressedTab = this.GetTabAtPoint( e.X, e.Y ) as MdiChildTab;

      if( ( m_group.Manager != null ) && ( m_pressedTab != null ) )
        m_group.Manager.SelectedTabGroup = m_group;
    }

    protected override void OnMouseUp( MouseEventArgs e )
    {
      MdiChildTab pressedTab = m_pressedTab;
      m_pressedTab = null;

      base.OnMouseUp( e );

      if( ( pressedTab == null ) || ( m_group.Manager == null ) || !m_group.TabStrip.Tabs.Contains( pressedTab ) )
        return;

      if( e.Button == MouseButtons.Right )
        this.ShowMenu( pressedTab.MdiChild, false, new Point( e.X, e.Y ) );
      else if( ( e.Button == MouseButtons.Left ) && !this.ClientRectangle.Contains( e.X, e.Y ) && m_group.Manager.AllowModifications )
        this.ShowMenu( pressedTab.MdiChild, true, new Point( e.X, e.Y ) );
    }

    /// <summary>
    /// Builds the tab menu (a right click on a tab) or the drag menu (a tab dropped outside the
    /// strip) for the form, lets the manager's ShowingTabMenu/ShowingDragMenu handlers change or
    /// cancel it, then shows it at the point.
    /// </summary>
    internal void ShowMenu( Form form, bool dragMenu, Point location )
    {
      TabbedMdiManager manager = m_group.Manager;

      if( m_menu != null )
        m_menu.Dispose();

      ContextMenuStrip menu = new ContextMenuStrip();

      if( !dragMenu && manager.AllowClose )
      {
        this.AddMenuItem( menu, "&Close", delegate { form.Close(); } );
        menu.Items.Add( new ToolStripSeparator() );
      }

      if( m_group.CanCreateGroup( Orientation.Horizontal ) )
        this.AddMenuItem( menu, "New Hori&zontal Tab Group", delegate { m_group.CreateGroup( form, Orientation.Horizontal ); } );

      if( m_group.CanCreateGroup( Orientation.Vertical ) )
        this.AddMenuItem( menu, "New &Vertical Tab Group", delegate { m_group.CreateGroup( form, Orientation.Vertical ); } );

      TabbedMdiTabGroup next = m_group.GetNeighbour( 1 );
      TabbedMdiTabGroup previous = m_group.GetNeighbour( -1 );

      if( next != null )
        this.AddMenuItem( menu, "Move to Ne&xt Tab Group", delegate { next.MdiForms.Add( form ); } );

      if( previous != null )
        this.AddMenuItem( menu, "Move to &Previous Tab Group", delegate { previous.MdiForms.Add( form ); } );

      if( dragMenu )
      {
        if( menu.Items.Count == 0 )
          return;

        menu.Items.Add( new ToolStripSeparator() );
        this.AddMenuItem( menu, "C&ancel", delegate { } );
      }

      if( menu.Items.Count > 0 && menu.Items[ menu.Items.Count - 1 ] is ToolStripSeparator )
        menu.Items.RemoveAt( menu.Items.Count - 1 );

      ShowingMenuEventArgs e = new ShowingMenuEventArgs( menu );

      if( dragMenu )
        manager.OnShowingDragMenu( e );
      else
        manager.OnShowingTabMenu( e );

      m_menu = menu;

      if( e.Cancel || ( menu.Items.Count == 0 ) )
        return;

      menu.Show( this, location );
    }

    private void AddMenuItem( ContextMenuStrip menu, string text, EventHandler action )
    {
      ToolStripMenuItem item = new ToolStripMenuItem( text );
      item.Click += action;
      menu.Items.Add( item );
    }

    private void OnCloseButtonClickCloseForm( object sender, CloseButtonClickEventArgs e )
    {
      MdiChildTab tab = e.Tab as MdiChildTab;

      if( ( tab != null ) && ( tab.MdiChild != null ) )
        tab.MdiChild.Close();
    }

    private TabbedMdiTabGroup m_group;
    private MdiChildTab m_pressedTab;
    private ContextMenuStrip m_menu;
  }
}
