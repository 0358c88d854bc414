// STAND-IN (README, Stand-ins): the tool window of the docking core, the read-only list 076's ToolWindowCollection
// derives from and the tab a docked group shows for it. Plain: a tool window is a control shown in its host group.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Utils.Collections;

namespace Xceed.DockingWindows
{
  /// <summary>
  /// Stand-in: a window of tools, docked, floating or auto-hidden in a group of tool windows.
  /// </summary>
  public class ToolWindow : Control, IDockable
  {
    public ToolWindow()
    {
    }

    public ToolWindow( string key, string text )
    {
      m_key = key;
      this.Text = text;
    }

    public string Key
    {
      get { return m_key; }
      set { m_key = value; }
    }

    [Browsable( false )]
    public ToolWindowState State
    {
      get
      {
        DockedWindow host = m_host as DockedWindow;

        if( host == null )
          return ToolWindowState.Docked;

        return host.State;
      }
    }

    /// <summary>
    /// The group holding this tool window (read it each time: it changes as the window moves).
    /// </summary>
    [Browsable( false )]
    public ToolWindowGroup ParentGroup
    {
      get
      {
        DockedWindow host = m_host as DockedWindow;
        return ( host == null ) ? null : host.Group;
      }
    }

    public Rectangle FloatingWindowBounds
    {
      get
      {
        if( m_floatingWindowBounds.IsEmpty )
        {
          Point location = ( m_manager != null && m_manager.HostForm != null ) ? m_manager.HostForm.Location + new Size( 60, 60 ) : new Point( 100, 100 );
          return new Rectangle( location, new Size( 220, 280 ) );
        }

        return m_floatingWindowBounds;
      }
      set { m_floatingWindowBounds = value; }
    }

    [Browsable( false )]
    public DockLayoutManager DockLayoutManager
    {
      get { return m_manager; }
      internal set { m_manager = value; }
    }

    internal FloatingWindow FloatingWindow
    {
      get
      {
        Control host = m_host as Control;
        return ( host == null ) ? null : host.Parent as FloatingWindow;
      }
    }

    internal IToolWindowHost Host
    {
      get { return m_host; }
      set { m_host = value; }
    }

    /// <summary>
    /// This tool window alone in a group of its own (taken out of its group when it shares it).
    /// </summary>
    private DockedWindow GetOwnHost()
    {
      DockedWindow host = m_host as DockedWindow;

      if( ( host != null ) && ( host.ToolWindows.Count == 1 ) )
        return host;

      if( host != null )
        host.ToolWindows.Remove( this );

      DockedWindow own = m_manager.CreateDockedWindow();
      own.ToolWindows.Add( this );
      return own;
    }

    void IDockable.DockTo( ToolWindow targetWindow, DockPosition position )
    {
      ( ( IDockable )this.GetOwnHost() ).DockTo( targetWindow, position );
    }

    void IDockable.DockTo( DockTargetHost targetHost, DockPosition position )
    {
      ( ( IDockable )this.GetOwnHost() ).DockTo( targetHost, position );
    }

    bool IDockable.CanDockTo( Control target )
    {
      return ( target is DockedWindow ) && ( target != m_host );
    }

    void IDockable.DockDefault()
    {
      ( ( IDockable )this.GetOwnHost() ).DockDefault();
    }

    void IDockable.Float( Rectangle screenBounds )
    {
      ( ( IDockable )this.GetOwnHost() ).Float( screenBounds );
    }

    bool IDockable.DragCanDock
    {
      get { return true; }
    }

    bool IDockable.DragCanFloat
    {
      get { return ( m_manager != null ) && m_manager.AllowFloating; }
    }

    Rectangle IDockable.FloatingWindowBounds
    {
      get { return this.FloatingWindowBounds; }
    }

    void IDockable.DragBegan()
    {
    }

    void IDockable.DragEnded()
    {
    }

    private string m_key;
    private IToolWindowHost m_host;
    private DockLayoutManager m_manager;
    private Rectangle m_floatingWindowBounds = Rectangle.Empty;
  }

  /// <summary>
  /// Stand-in: a list of tool windows callers may read, not change.
  /// </summary>
  public class ReadOnlyToolWindowCollection : ListBase
  {
    internal ReadOnlyToolWindowCollection()
    {
    }

    public ToolWindow this[ int index ]
    {
      get { return ( ToolWindow )this.ListGetItem( index ); }
    }

    public bool Contains( ToolWindow toolWindow )
    {
      return this.ListContains( toolWindow );
    }

    public int IndexOf( ToolWindow toolWindow )
    {
      return this.ListIndexOf( toolWindow );
    }

    public override bool IsReadOnly
    {
      get { return true; }
    }

    public override bool IsFixedSize
    {
      get { return true; }
    }

    internal void InternalAdd( ToolWindow toolWindow )
    {
      object[] items = this.Array;
      object[] newItems = new object[ items.Length + 1 ];
      items.CopyTo( newItems, 0 );
      newItems[ items.Length ] = toolWindow;
      this.ArrayInit( newItems );
    }

    /// <summary>
    /// Moves a tool window of the list to newIndex; false when it is not in the list or already there.
    /// </summary>
    internal bool ArraySetChildIndex( ToolWindow child, int newIndex )
    {
      int index = this.ListIndexOf( child );

      if( ( index < 0 ) || ( newIndex < 0 ) || ( newIndex >= this.Count ) || ( index == newIndex ) )
        return false;

      System.Collections.ArrayList items = new System.Collections.ArrayList( this.Array );
      items.RemoveAt( index );
      items.Insert( newIndex, child );
      this.ArrayInit( items.ToArray() );
      return true;
    }

    protected override void OnValidate( object value )
    {
      base.OnValidate( value );

      if( !( value is ToolWindow ) )
        throw new ArgumentException( "Only ToolWindow objects can be added.", "value" );
    }
  }

  /// <summary>
  /// Stand-in: the tab a docked group or an auto-hide anchor shows for a tool window.
  /// </summary>
  internal class DockedToolWindowTab : TabStrip.Tab
  {
    public DockedToolWindowTab( TabStrip.TabStrip tabStrip, ToolWindow toolWindow )
      : base( tabStrip )
    {
      m_toolWindow = toolWindow;
      this.Text = toolWindow.Text;
    }

    public ToolWindow ToolWindow
    {
      get { return m_toolWindow; }
    }

    private ToolWindow m_toolWindow;
  }
}
