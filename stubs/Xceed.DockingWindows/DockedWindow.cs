// STAND-IN (README, Stand-ins): the group of tool windows of the docking core (docked on a side, floating or
// auto-hidden), its floating form, its auto-hide flyout and the drag of a torn-off tab. Plain: WinForms docking
// and forms do the layout; a drag shows 076's DockForm outline and floats the window where it is dropped.
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Xceed.DockingWindows.TabStrip;

namespace Xceed.DockingWindows
{
  /// <summary>
  /// Stand-in: tool windows shown one at a time, a tab each on the DockedWindowTabStrip below them.
  /// </summary>
  internal class DockedWindow : Control, IToolWindowHost, IDockable, IDockTarget
  {
    public DockedWindow( DockLayoutManager manager )
    {
      m_manager = manager;
      m_toolWindows = new ToolWindowCollection();
      m_toolWindows.ToolWindowAdded += new ToolWindowEventHandler( this.OnToolWindowAdded );
      m_toolWindows.ToolWindowRemoved += new ToolWindowEventHandler( this.OnToolWindowRemoved );
      m_toolWindows.ToolWindowOrderChanged += new ToolWindowEventHandler( this.OnToolWindowOrderChanged );
      m_tabStrip = new DockedWindowTabStrip();
      m_tabStrip.Height = 24;
      m_tabStrip.SelectedTabChanged += new EventHandler( this.OnTabStripSelectedTabChanged );
      this.Controls.Add( m_tabStrip );
      m_group = new ToolWindowGroup( this );
      m_layoutControl = new DockLayoutDockedWindow( manager, this );
    }

    public DockLayoutManager DockLayoutManager
    {
      get { return m_manager; }
    }

    public ToolWindowCollection ToolWindows
    {
      get { return m_toolWindows; }
    }

    public ToolWindow SelectedToolWindow
    {
      get { return m_selectedToolWindow; }
      set
      {
        this.SetSelectedToolWindowNoFocus( value );

        if( value != null )
          value.Focus();
      }
    }

    public ToolWindowState State
    {
      get
      {
        if( this.Parent is FloatingWindow )
          return ToolWindowState.Floating;

        if( m_autoHideWindow != null )
          return ToolWindowState.AutoHide;

        return ToolWindowState.Docked;
      }
    }

    internal ToolWindowGroup Group
    {
      get { return m_group; }
    }

    internal DockedWindowTabStrip TabStrip
    {
      get { return m_tabStrip; }
    }

    internal DockLayoutDockedWindow LayoutControl
    {
      get { return m_layoutControl; }
    }

    /// <summary>
    /// The side it is docked on (or was, while floating or auto-hidden).
    /// </summary>
    internal DockPosition Position
    {
      get { return m_position; }
      set { m_position = value; }
    }

    internal Size DockedSize
    {
      get
      {
        if( ( m_position == DockPosition.Top ) || ( m_position == DockPosition.Bottom ) )
          return new Size( 0, m_dockedLength );

        return new Size( m_dockedLength, 0 );
      }
    }

    internal Splitter Splitter
    {
      get { return m_splitter; }
      set { m_splitter = value; }
    }

    internal AutoHideWindow AutoHideWindow
    {
      get { return m_autoHideWindow; }
      set { m_autoHideWindow = value; }
    }

    public bool ContainsVisibleToolWindows()
    {
      return ( m_toolWindows.Count > 0 );
    }

    public void SetSelectedToolWindowNoFocus( ToolWindow toolWindow )
    {
      if( m_selectedToolWindow == toolWindow )
        return;

      if( m_selectedToolWindow != null )
        m_selectedToolWindow.Visible = false;

      m_selectedToolWindow = toolWindow;

      if( toolWindow != null )
      {
        toolWindow.Visible = true;
        toolWindow.BringToFront();

        foreach( DockedToolWindowTab tab in m_tabStrip.Tabs )
        {
          if( tab.ToolWindow == toolWindow )
            tab.Selected = true;
        }
      }
    }

    public void MakeAutoHide()
    {
      m_manager.AutoHide( this );
    }

    public void SaveXml( XmlWriter writer )
    {
      writer.WriteStartElement( "DockedWindow" );
      writer.WriteAttributeString( "State", this.State.ToString() );
      writer.WriteAttributeString( "Position", m_position.ToString() );

      if( this.State == ToolWindowState.Floating )
      {
        Rectangle bounds = this.Parent.Bounds;
        writer.WriteAttributeString( "Bounds", bounds.X + "," + bounds.Y + "," + bounds.Width + "," + bounds.Height );
      }
      else
        writer.WriteAttributeString( "Size", m_dockedLength.ToString() );

      foreach( ToolWindow toolWindow in m_toolWindows )
      {
        writer.WriteStartElement( "ToolWindow" );
        writer.WriteAttributeString( "Key", ( toolWindow.Key == null ) ? string.Empty : toolWindow.Key );
        writer.WriteAttributeString( "Text", toolWindow.Text );

        if( toolWindow == m_selectedToolWindow )
          writer.WriteAttributeString( "Selected", "true" );

        writer.WriteEndElement();
      }

      writer.WriteEndElement();
    }

    #region IDockable

    public void DockTo( ToolWindow targetWindow, DockPosition position )
    {
      if( targetWindow == null )
        throw new ArgumentNullException( "targetWindow" );

      DockedWindow target = targetWindow.Host as DockedWindow;

      if( ( position != DockPosition.Group ) || ( target == null ) || ( target == this ) )
      {
        this.DockTo( DockTargetHost.DockHost, position );
        return;
      }

      // Joins the target's group: every tool window moves over, this group goes away
      ToolWindow[] toolWindows = new ToolWindow[ m_toolWindows.Count ];
      ( ( System.Collections.ICollection )m_toolWindows ).CopyTo( toolWindows, 0 );

      foreach( ToolWindow toolWindow in toolWindows )
        target.ToolWindows.Add( toolWindow );
    }

    public void DockTo( DockTargetHost targetHost, DockPosition position )
    {
      m_manager.Dock( this, position );
    }

    public bool CanDockTo( Control target )
    {
      return ( target is DockedWindow ) && ( target != this );
    }

    public void DockDefault()
    {
      m_manager.Dock( this, m_position );
    }

    public void Float( Rectangle screenBounds )
    {
      m_manager.Float( this, screenBounds );
    }

    public bool DragCanDock
    {
      get { return true; }
    }

    public bool DragCanFloat
    {
      get { return m_manager.AllowFloating; }
    }

    public Rectangle FloatingWindowBounds
    {
      get { return ( m_selectedToolWindow == null ) ? Rectangle.Empty : m_selectedToolWindow.FloatingWindowBounds; }
    }

    public void DragBegan()
    {
    }

    public void DragEnded()
    {
    }

    #endregion

    public bool IsDockingPoint( Point mousePosition, ref Control dockTarget, out DockPosition dockPosition )
    {
      dockPosition = DockPosition.Group;
      dockTarget = this;
      return this.ClientRectangle.Contains( mousePosition );
    }

    protected override void OnLayout( LayoutEventArgs levent )
    {
      Rectangle content = this.ClientRectangle;
      m_tabStrip.Bounds = new Rectangle( content.X, content.Bottom - m_tabStrip.Height, content.Width, m_tabStrip.Height );
      content.Height -= m_tabStrip.Height;

      foreach( ToolWindow toolWindow in m_toolWindows )
        toolWindow.Bounds = content;

      base.OnLayout( levent );
    }

    protected override void OnSizeChanged( EventArgs e )
    {
      base.OnSizeChanged( e );

      // The docked length follows the splitter while docked
      if( ( this.State == ToolWindowState.Docked ) && ( this.Parent != null ) )
      {
        int length = ( ( m_position == DockPosition.Top ) || ( m_position == DockPosition.Bottom ) ) ? this.Height : this.Width;

        if( length > 0 )
          m_dockedLength = length;
      }
    }

    private void OnToolWindowAdded( object sender, ToolWindowEventArgs e )
    {
      ToolWindow toolWindow = e.ToolWindow;
      DockedWindow oldHost = toolWindow.Host as DockedWindow;

      if( ( oldHost != null ) && ( oldHost != this ) )
        oldHost.ToolWindows.Remove( toolWindow );

      toolWindow.Host = this;
      toolWindow.DockLayoutManager = m_manager;
      toolWindow.Visible = false;
      this.Controls.Add( toolWindow );
      m_tabStrip.Tabs.Add( new DockedToolWindowTab( m_tabStrip, toolWindow ) );
      this.PerformLayout();
      this.SetSelectedToolWindowNoFocus( toolWindow );
    }

    private void OnToolWindowRemoved( object sender, ToolWindowEventArgs e )
    {
      ToolWindow toolWindow = e.ToolWindow;

      foreach( DockedToolWindowTab tab in m_tabStrip.Tabs )
      {
        if( tab.ToolWindow == toolWindow )
        {
          m_tabStrip.Tabs.Remove( tab );
          break;
        }
      }

      if( toolWindow.Host == this )
        toolWindow.Host = null;

      this.Controls.Remove( toolWindow );

      if( m_selectedToolWindow == toolWindow )
      {
        m_selectedToolWindow = null;
        this.SetSelectedToolWindowNoFocus( ( m_toolWindows.Count > 0 ) ? ( ToolWindow )( ( System.Collections.IList )m_toolWindows )[ 0 ] : null );
      }

      if( m_toolWindows.Count == 0 )
        m_manager.OnDockedWindowEmpty( this );
    }

    private void OnToolWindowOrderChanged( object sender, ToolWindowEventArgs e )
    {
      foreach( DockedToolWindowTab tab in m_tabStrip.Tabs )
      {
        if( tab.ToolWindow == e.ToolWindow )
        {
          m_tabStrip.Tabs.SetChildIndex( tab, m_toolWindows.IndexOf( e.ToolWindow ) );
          break;
        }
      }
    }

    private void OnTabStripSelectedTabChanged( object sender, EventArgs e )
    {
      DockedToolWindowTab tab = m_tabStrip.SelectedTab as DockedToolWindowTab;

      if( tab != null )
        this.SetSelectedToolWindowNoFocus( tab.ToolWindow );
    }

    private DockLayoutManager m_manager;
    private ToolWindowCollection m_toolWindows;
    private ToolWindow m_selectedToolWindow;
    private DockedWindowTabStrip m_tabStrip;
    private ToolWindowGroup m_group;
    private DockLayoutDockedWindow m_layoutControl;
    private DockPosition m_position = DockPosition.Left;
    private int m_dockedLength = 200;
    private Splitter m_splitter;
    private AutoHideWindow m_autoHideWindow;
  }

  /// <summary>
  /// Stand-in: the form a floating group lives in. StartDragging moves it with the mouse until the
  /// button is released.
  /// </summary>
  internal class FloatingWindow : Form
  {
    public FloatingWindow( DockLayoutManager manager )
    {
      m_manager = manager;
      this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
      this.StartPosition = FormStartPosition.Manual;
      this.ShowInTaskbar = false;
    }

    public void StartDragging( Point initialMousePosition )
    {
      m_dragOffset = new Size( Control.MousePosition.X - this.Left, Control.MousePosition.Y - this.Top );
      m_dragging = true;
      this.Capture = true;
    }

    internal bool Dragging
    {
      get { return m_dragging; }
    }

    protected override void OnMouseMove( MouseEventArgs e )
    {
      if( m_dragging )
        this.Location = Control.MousePosition - m_dragOffset;

      base.OnMouseMove( e );
    }

    protected override void OnMouseUp( MouseEventArgs e )
    {
      m_dragging = false;
      this.Capture = false;
      base.OnMouseUp( e );
    }

    /// <summary>
    /// Closing a floating group hides it; its tool windows stay in it.
    /// </summary>
    protected override void OnFormClosing( FormClosingEventArgs e )
    {
      if( e.CloseReason == CloseReason.UserClosing )
      {
        e.Cancel = true;
        this.Hide();
      }

      base.OnFormClosing( e );
    }

    private DockLayoutManager m_manager;
    private bool m_dragging;
    private Size m_dragOffset;
  }

  /// <summary>
  /// Stand-in: the flyout an auto-hidden group is shown in beside its anchor.
  /// </summary>
  internal class AutoHideWindow : Control
  {
    public AutoHideWindow( DockedWindow dockedWindow )
    {
      m_dockedWindow = dockedWindow;
    }

    public DockedWindow DockedWindow
    {
      get { return m_dockedWindow; }
    }

    private DockedWindow m_dockedWindow;
  }

  /// <summary>
  /// Stand-in: the VS2003 drag of a tab torn off its group: an outline (076's DockForm) follows the
  /// mouse; dropped on another group's strip the tool window joins that group, elsewhere it floats.
  /// </summary>
  internal class DockDragManager
  {
    public bool Dragging
    {
      get { return m_toolWindow != null; }
    }

    public void BeginDrag( Point mousePosition, ToolWindow toolWindow )
    {
      m_toolWindow = toolWindow;
      m_outline = new DockForm();
      this.Drag( mousePosition );
      m_outline.Show();
    }

    public void Drag( Point screenPosition )
    {
      if( m_outline == null )
        return;

      Rectangle bounds = m_toolWindow.FloatingWindowBounds;
      bounds.Location = screenPosition;
      m_outline.Bounds = bounds;

      Rectangle inner = new Rectangle( Point.Empty, bounds.Size );
      inner.Inflate( -3, -3 );

      Region region = new Region( new Rectangle( Point.Empty, bounds.Size ) );
      region.Exclude( inner );
      m_outline.Region = region;
    }

    public void EndDrag( Point screenPosition )
    {
      ToolWindow toolWindow = m_toolWindow;
      this.CancelDrag();

      if( toolWindow == null )
        return;

      DockedWindow target = FindDockedWindow( screenPosition );

      if( ( target != null ) && ( target != toolWindow.Host ) )
      {
        target.ToolWindows.Add( toolWindow );
        return;
      }

      Rectangle bounds = toolWindow.FloatingWindowBounds;
      bounds.Location = screenPosition;
      toolWindow.FloatingWindowBounds = bounds;
      ( ( IDockable )toolWindow ).Float( bounds );
    }

    public void CancelDrag()
    {
      m_toolWindow = null;

      if( m_outline != null )
      {
        m_outline.Dispose();
        m_outline = null;
      }
    }

    private static DockedWindow FindDockedWindow( Point screenPosition )
    {
      foreach( Form form in Application.OpenForms )
      {
        if( !form.Visible || !form.Bounds.Contains( screenPosition ) || ( form is DockForm ) )
          continue;

        Control control = form;

        while( control != null )
        {
          IDockTarget target = control as IDockTarget;
          Control dockTarget = control;
          DockPosition position;

          if( ( target != null ) && target.IsDockingPoint( control.PointToClient( screenPosition ), ref dockTarget, out position ) )
            return dockTarget as DockedWindow;

          control = control.GetChildAtPoint( control.PointToClient( screenPosition ) );
        }
      }

      return null;
    }

    private ToolWindow m_toolWindow;
    private DockForm m_outline;
  }
}
