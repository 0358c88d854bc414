using System;
using System.Collections;
using System.Drawing;

namespace Xceed.DockingWindows.TabbedMdi
{
  /// <summary>
  /// The tab groups of a manager, in layout order (top to bottom, or left to right). Adding a group
  /// gives it half of the group it is inserted after; removing one gives its space to a neighbour.
  /// Both raise the manager's Adding/Added and Removing/Removed events; Adding and Removing can
  /// cancel.
  /// </summary>
  public class TabbedMdiTabGroupCollection : ICollection
  {
    internal TabbedMdiTabGroupCollection( TabbedMdiManager manager )
    {
      if( manager == null )
        throw new ArgumentNullException( "manager" );

      m_manager = manager;
    }

    public int Count
    {
      get
      {
        return m_groups.Count;
      }
    }

    public TabbedMdiTabGroup this[ int index ]
    {
      get
      {
        return ( TabbedMdiTabGroup )m_groups[ index ];
      }
    }

    public int IndexOf( TabbedMdiTabGroup group )
    {
      return m_groups.IndexOf( group );
    }

    public bool Contains( TabbedMdiTabGroup group )
    {
      return m_groups.Contains( group );
    }

    public void Add( TabbedMdiTabGroup group )
    {
      this.Insert( m_groups.Count, group );
    }

    public void Insert( int index, TabbedMdiTabGroup group )
    {
      if( group == null )
        throw new ArgumentNullException( "group" );

      if( ( index < 0 ) || ( index > m_groups.Count ) )
        throw new ArgumentOutOfRangeException( "index" );

      if( m_groups.Contains( group ) )
        throw new ArgumentException( "The tab group is already part of this collection.", "group" );

      AddingGroupEventArgs adding = new AddingGroupEventArgs( group, index );
      m_manager.OnAddingGroup( adding );

      if( adding.Cancel )
        return;

      Rectangle bounds = Rectangle.Empty;

      if( m_manager.MdiClient != null )
        bounds = m_manager.GetNextGroupBounds( index );

      m_groups.Insert( index, group );
      group.SetManager( m_manager );

      if( m_manager.MdiClient != null )
      {
        group.BoundsInternal = bounds;
        this.LayoutSplitters();
      }

      m_manager.OnGroupAdded( new GroupAddedEventArgs( group, index ) );
    }

    public void Remove( TabbedMdiTabGroup group )
    {
      int index = m_groups.IndexOf( group );

      if( index < 0 )
        return;

      RemovingGroupEventArgs removing = new RemovingGroupEventArgs( index );
      m_manager.OnRemovingGroup( removing );

      if( removing.Cancel )
        return;

      Rectangle freed = group.BoundsInternal;
      m_groups.RemoveAt( index );
      group.SetManager( null );

      if( m_groups.Count > 0 )
      {
        // The neighbour before takes the space; the first group's space goes to the new first one
        TabbedMdiTabGroup neighbour = this[ Math.Max( 0, index - 1 ) ];

        if( m_manager.MdiClient != null )
        {
          neighbour.BoundsInternal = Rectangle.Union( neighbour.BoundsInternal, freed );
          this.LayoutSplitters();
          m_manager.MdiClient.Invalidate();
        }

        if( m_manager.SelectedTabGroup == group )
          m_manager.SelectedTabGroup = neighbour;
      }

      m_manager.OnGroupRemoved( new GroupRemovedEventArgs( index ) );
    }

    /// <summary>
    /// Empties the collection without events and without detaching the groups (the manager
    /// adds them back to lay them out again).
    /// </summary>
    public void Clear()
    {
      m_groups.Clear();
    }

    public void CopyTo( Array array, int index )
    {
      m_groups.CopyTo( array, index );
    }

    bool ICollection.IsSynchronized
    {
      get
      {
        return false;
      }
    }

    object ICollection.SyncRoot
    {
      get
      {
        return m_groups;
      }
    }

    public IEnumerator GetEnumerator()
    {
      return m_groups.GetEnumerator();
    }

    /// <summary>
    /// Only the groups after the first have a splitter; their layout depends on their index.
    /// </summary>
    private void LayoutSplitters()
    {
      foreach( TabbedMdiTabGroup group in m_groups )
        group.Layout();
    }

    private TabbedMdiManager m_manager;
    private ArrayList m_groups = new ArrayList();
  }
}
