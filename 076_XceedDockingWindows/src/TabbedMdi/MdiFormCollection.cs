using System;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using Xceed.DockingWindows.TabStrip;

namespace Xceed.DockingWindows.TabbedMdi
{
  /// <summary>
  /// Form list of one tab group; every insert or remove is mirrored as a tab in the group's
  /// TabStrip.
  /// </summary>
  public class MdiFormCollection : Collection<Form>
  {
    private TabbedMdiTabGroup m_group;

    internal MdiFormCollection( TabbedMdiTabGroup group )
    {
      if( group == null )
        throw new ArgumentNullException( "group");

      m_group = group;
    }

    new public Form this[ int index ]
    {
      get{ return base[ index ]; }
    }

    /// <summary>
    /// A form may belong to only one group, so it is removed from any other group before being
    /// added here.
    /// </summary>
    private void RemoveDublicatForms( Form form )
    {
      if( m_group.Manager != null )
      {
        TabbedMdiTabGroup tabGroup = m_group.Manager.GetTabGroup( form );
        if( tabGroup != null && tabGroup != m_group )
          tabGroup.MdiForms.Remove( form );
      }
    } //RemoveDublicatForms

    #region Overriden Methods ( InsertItem, RemoveItem, ClearItems )

    // all changes of this collection should be follow by reflection in TabStrip:
    // Inserting or deleting
    #region Insert/Clear/Remove methods
    protected override void InsertItem( int index, Form item )
    {
      if( ( index < 0 ) || ( index > this.Count ) )
        throw new ArgumentOutOfRangeException( "index" );

      if( item == null )
        throw new ArgumentNullException( "item" );       

      // Must run before the tab is created, or the form would show as a tab in two groups.
      this.RemoveDublicatForms( item );   
      MdiChildTab tabMdiChild = new MdiChildTab( item, this.m_group.TabStrip );
      tabMdiChild.Text = item.Text;
      tabMdiChild.RefreshFormImage();
      this.m_group.TabStrip.Tabs.Insert( index, tabMdiChild );

      if( this.m_group.Manager != null )
      {
        // Inserting a form makes its group the selected one and selects the new tab.
        this.m_group.Manager.SelectedTabGroup = m_group;
        this.m_group.Manager.ConfigureForm( item );
        this.m_group.TabStrip.SelectedTab = tabMdiChild;
        this.m_group.LayoutMdiChild( item );
      }

      base.InsertItem( index, item );

      // Must be done at the end, since every clue of MdiForms have to be inserted in order to select the proper tab   
      if( this.m_group.Manager != null )
        this.m_group.Manager.AddTabInLog( tabMdiChild );

      // If the MDI Child was not selected (when the parent form is not visible for instance)
      // Then we need to suspend it redrawing to avoid weird redraw bugs.
      m_group.SuspendRedrawInvisibleForm( item );
    } //InsertItem

    /// <summary>
    /// Removes one at a time so each form's tab is taken off the strip and disposed too.
    /// </summary>
    protected override void ClearItems()
    {
      while( this.Count > 0 )
        this.RemoveAt( 0 );

      base.ClearItems();
    } //ClearItems

    protected override void RemoveItem( int index )
    {
      // Validated before the tab search, since it indexes this[index].
      if( ( index < 0 ) || ( index >= this.Count ) )
        throw new ArgumentOutOfRangeException( "index" );

      // The tab is found by matching its form; only the first match is removed and disposed.
      foreach( MdiChildTab tabMdiChild in this.m_group.TabStrip.Tabs )
      {
        if( tabMdiChild.MdiChild == this[ index ] )
        {
          if( this.m_group.Manager != null )
            this.m_group.Manager.RemoveTabFromLog( tabMdiChild );     
          this.m_group.TabStrip.Tabs.Remove( tabMdiChild );
          tabMdiChild.Dispose();
          break;
        }
      }

      base.RemoveItem( index );

      // A group left empty is removed from the manager, so removing the last form also drops its
      // group.
      if( ( this.m_group.Manager != null ) && ( this.Count == 0 ) )
        this.m_group.Manager.TabGroups.Remove( this.m_group );
    } //RemoveItem

    /// <summary>
    /// Replacing an item is not allowed; callers must remove and insert.
    /// </summary>
    protected override void SetItem( int index, Form item )
    {
      throw new NotSupportedException( "This collection not supported set methods" );
    }
    #endregion
    #endregion
  }
}
