// STAND-IN (README, Stand-ins): the layout records of the docking core. Plain: one group holds a record per docked
// window and one for the client area, in docking order; each is told its bounds after the host form's layout and
// writes itself to the saved layout.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace Xceed.DockingWindows
{
  /// <summary>
  /// Stand-in: one record of the layout, bound to the control it lays out.
  /// </summary>
  internal abstract class DockLayoutControl
  {
    protected DockLayoutControl( DockLayoutManager dockLayoutManager, Control control )
    {
      m_manager = dockLayoutManager;
      m_control = control;
    }

    public DockLayoutManager DockLayoutManager
    {
      get { return m_manager; }
    }

    public Control Control
    {
      get { return m_control; }
      set { m_control = value; }
    }

    public virtual bool Visible
    {
      get { return ( m_control != null ) && m_control.Visible; }
    }

    public DockLayoutGroup ParentGroup
    {
      get { return m_parentGroup; }
      internal set { m_parentGroup = value; }
    }

    /// <summary>
    /// Where the last layout put the control.
    /// </summary>
    public Rectangle Bounds
    {
      get { return m_bounds; }
    }

    internal void LayOut( DockLayoutContext layoutContext )
    {
      Rectangle bounds = ( m_control == null ) ? Rectangle.Empty : m_control.Bounds;
      this.LaidOut( bounds, layoutContext );
    }

    protected virtual void LaidOut( Rectangle bounds, DockLayoutContext layoutContext )
    {
      m_bounds = bounds;
    }

    public abstract bool IsFixedSize();

    public abstract void SaveXml( XmlWriter writer );

    private DockLayoutManager m_manager;
    private Control m_control;
    private DockLayoutGroup m_parentGroup;
    private Rectangle m_bounds;
  }

  /// <summary>
  /// Stand-in: the records of a layout, in docking order.
  /// </summary>
  internal class DockLayoutGroup : DockLayoutControl
  {
    public DockLayoutGroup( DockLayoutManager dockLayoutManager )
      : base( dockLayoutManager, null )
    {
    }

    public int Count
    {
      get { return m_children.Count; }
    }

    public override bool Visible
    {
      get
      {
        foreach( DockLayoutControl child in m_children )
        {
          if( child.Visible )
            return true;
        }

        return false;
      }
    }

    public void Add( DockLayoutControl child )
    {
      this.Insert( m_children.Count, child );
    }

    public void Insert( int index, DockLayoutControl child )
    {
      m_children.Insert( Math.Max( 0, index ), child );
      child.ParentGroup = this;
    }

    public void Remove( DockLayoutControl child )
    {
      m_children.Remove( child );
      child.ParentGroup = null;
    }

    /// <summary>
    /// Whether the client area is one of the records (recursive: also in the groups below).
    /// </summary>
    public bool ContainsClientHost( bool recursive )
    {
      foreach( DockLayoutControl child in m_children )
      {
        if( child is DockLayoutClientHost )
          return true;

        DockLayoutGroup group = child as DockLayoutGroup;

        if( recursive && ( group != null ) && group.ContainsClientHost( true ) )
          return true;
      }

      return false;
    }

    public override bool IsFixedSize()
    {
      foreach( DockLayoutControl child in m_children )
      {
        if( !child.IsFixedSize() )
          return false;
      }

      return true;
    }

    protected override void LaidOut( Rectangle bounds, DockLayoutContext layoutContext )
    {
      base.LaidOut( bounds, layoutContext );

      foreach( DockLayoutControl child in m_children )
        child.LayOut( layoutContext );
    }

    public override void SaveXml( XmlWriter writer )
    {
      writer.WriteStartElement( "Group" );

      foreach( DockLayoutControl child in m_children )
      {
        if( child.Visible || ( child is DockLayoutClientHost ) )
          child.SaveXml( writer );
      }

      writer.WriteEndElement();
    }

    private ArrayList m_children = new ArrayList();
  }

  /// <summary>
  /// Stand-in: what one layout pass hands each record.
  /// </summary>
  internal class DockLayoutContext
  {
    public DockLayoutContext( DockLayoutManager dockLayoutManager )
    {
      m_manager = dockLayoutManager;
    }

    public DockLayoutManager DockLayoutManager
    {
      get { return m_manager; }
    }

    private DockLayoutManager m_manager;
  }

  /// <summary>
  /// Stand-in: the arguments of 076's SplitterMovedEventHandler (nothing raises it here).
  /// </summary>
  internal class SplitterMovedEventArgs : EventArgs
  {
  }
}
