// STAND-IN: the docking core of Xceed.DockingWindows (its layout engine of docked, floating and auto-hide tool
// windows) is in no folder of this code base. This plain stand-in (README, Stand-ins) docks each group of tool windows
// on a side of the host form with WinForms' own Dock and a splitter, floats it in a plain tool form and auto-hides it
// behind a tab anchor, so that 076's ToolWindowGroup, DockedWindowTabStrip, AutoHide pieces, layout records and
// ToolWindowCollection run on it.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Xceed.DockingWindows.TabStrip;

namespace Xceed.DockingWindows
{
  public enum DockingStyle
  {
    VS2003,
    VS2005
  }

  /// <summary>
  /// Stand-in: owns the tool windows of one host form. A tool window added to ToolWindows is docked
  /// on the left in a group of its own.
  /// </summary>
  public class DockLayoutManager : Component
  {
    public DockLayoutManager()
    {
      Licenser.VerifyLicense( FeatureID.NoFeatureSpecified );

      m_toolWindows = new ToolWindowCollection();
      m_toolWindows.ToolWindowAdded += new ToolWindowEventHandler( this.OnToolWindowAdded );
      m_toolWindows.ToolWindowRemoved += new ToolWindowEventHandler( this.OnToolWindowRemoved );
      m_autoHideFrameAppearance = new AutoHideFrameAppearance( this );
      m_root = new DockLayoutGroup( this );
      m_contextMenu = new ContextMenuStrip();
      m_contextMenu.Opening += new CancelEventHandler( this.OnContextMenuOpening );
      this.AddMenuItem( "&Floating", ToolWindowState.Floating );
      this.AddMenuItem( "Doc&kable", ToolWindowState.Docked );
      this.AddMenuItem( "&Auto Hide", ToolWindowState.AutoHide );
    }

    public DockLayoutManager( Form hostForm )
      : this()
    {
      if( hostForm == null )
        throw new ArgumentNullException( "hostForm" );

      m_hostForm = hostForm;
      m_clientHost = new DockLayoutClientHost( this, hostForm );
      m_root.Add( m_clientHost );
      m_hostForm.Layout += new LayoutEventHandler( this.OnHostFormLayout );
      m_messageFilter = new AutoHideMessageFilter( this );
      Application.AddMessageFilter( m_messageFilter );
      CtrlTabForm.Instanse.NeedFillDockingList += new EventHandler( this.OnCtrlTabFormNeedFillDockingList );
      CtrlTabForm.Instanse.DockingSelect += new EventHandler( this.OnCtrlTabFormDockingSelect );
    }

    public Form HostForm
    {
      get { return m_hostForm; }
    }

    public ToolWindowCollection ToolWindows
    {
      get { return m_toolWindows; }
    }

    [DefaultValue( DockingStyle.VS2003 )]
    public DockingStyle Style
    {
      get { return m_style; }
      set
      {
        if( value == DockingStyle.VS2005 )
          Licenser.VerifyLicense( FeatureID.VS2005Style );

        m_style = value;

        foreach( DockedWindow dockedWindow in m_dockedWindows )
          dockedWindow.TabStrip.Style = this.RenderStyle;

        this.OnAutoHideFrameVisualPropertyChanged();
      }
    }

    [DefaultValue( true )]
    public bool AllowFloating
    {
      get { return m_allowFloating; }
      set { m_allowFloating = value; }
    }

    public ContextMenuStrip ContextMenu
    {
      get { return m_contextMenu; }
    }

    [Browsable( false )]
    public DockLayoutManager MainDockManager
    {
      get { return this; }
    }

    public AutoHideFrameAppearance AutoHideFrameAppearance
    {
      get { return m_autoHideFrameAppearance; }
    }

    internal AutoHideWindow CurrentVisibleAutoHideWindow
    {
      get { return m_visibleAutoHideWindow; }
    }

    internal RenderStyle RenderStyle
    {
      get { return ( m_style == DockingStyle.VS2005 ) ? RenderStyle.VS2005 : RenderStyle.VS2003; }
    }

    /// <summary>
    /// Writes the layout: the docked window groups (docked, auto-hidden or floating) and the
    /// client area, in docking order.
    /// </summary>
    public void SaveLayout( XmlWriter writer )
    {
      if( writer == null )
        throw new ArgumentNullException( "writer" );

      writer.WriteStartElement( "DockLayout" );
      writer.WriteAttributeString( "Style", m_style.ToString() );
      m_root.SaveXml( writer );
      writer.WriteEndElement();
    }

    /// <summary>
    /// Shows the auto-hidden window beside its anchor (null hides the one shown).
    /// </summary>
    internal void SetCurrentVisibleAutoHideWindow( AutoHideWindow autoHideWindow, bool immediate )
    {
      if( m_visibleAutoHideWindow == autoHideWindow )
        return;

      if( m_visibleAutoHideWindow != null )
        m_visibleAutoHideWindow.Visible = false;

      m_visibleAutoHideWindow = autoHideWindow;

      if( autoHideWindow != null )
      {
        this.PlaceAutoHideWindow( autoHideWindow );
        autoHideWindow.Visible = true;
        autoHideWindow.BringToFront();
      }
    }

    internal void OnAutoHideFrameLayoutPropertyChanged()
    {
      foreach( AutoHideAnchor anchor in m_anchors.Values )
        this.SizeAnchor( anchor );
    }

    internal void OnAutoHideFrameVisualPropertyChanged()
    {
      foreach( AutoHideAnchor anchor in m_anchors.Values )
      {
        anchor.BackColor = m_autoHideFrameAppearance.BackColor;

        foreach( Control control in anchor.Controls )
        {
          TabStrip.TabStrip strip = control as TabStrip.TabStrip;

          if( strip == null )
            continue;

          strip.Style = this.RenderStyle;
          strip.BackColor = m_autoHideFrameAppearance.BackColor;
          strip.TabBackColor = m_autoHideFrameAppearance.TabBackColor;
          strip.TabForeColor = m_autoHideFrameAppearance.TabForeColor;
          strip.TabBorderColor = m_autoHideFrameAppearance.TabBorderColor;
          strip.SelectedTabBackColor = m_autoHideFrameAppearance.SelectedTabBackColor;
          strip.SelectedTabForeColor = m_autoHideFrameAppearance.SelectedTabForeColor;
          strip.Font = m_autoHideFrameAppearance.TabFont;
          strip.SelectedTabFont = m_autoHideFrameAppearance.SelectedTabFont;
        }
      }
    }

    /// <summary>
    /// Takes the docked window out of where it is (a side of the form, a floating form, an
    /// auto-hide anchor).
    /// </summary>
    internal void Detach( DockedWindow dockedWindow )
    {
      if( dockedWindow.Splitter != null )
      {
        dockedWindow.Splitter.Parent = null;
        dockedWindow.Splitter.Dispose();
        dockedWindow.Splitter = null;
      }

      FloatingWindow floatingWindow = dockedWindow.Parent as FloatingWindow;

      if( dockedWindow.AutoHideWindow != null )
      {
        AutoHideWindow autoHideWindow = dockedWindow.AutoHideWindow;

        if( m_visibleAutoHideWindow == autoHideWindow )
          this.SetCurrentVisibleAutoHideWindow( null, true );

        dockedWindow.AutoHideWindow = null;
        dockedWindow.Parent = null;
        autoHideWindow.Parent = null;
        autoHideWindow.Dispose();
        this.RemoveAnchorTabs( dockedWindow );
      }

      dockedWindow.Parent = null;

      if( floatingWindow != null )
      {
        floatingWindow.Controls.Clear();
        floatingWindow.Dispose();
      }
    }

    internal void Dock( DockedWindow dockedWindow, DockPosition position )
    {
      if( ( position == DockPosition.Group ) || ( m_hostForm == null ) )
        position = DockPosition.Left;

      this.Detach( dockedWindow );
      dockedWindow.Position = position;

      Splitter splitter = new Splitter();
      splitter.Dock = ToDockStyle( position );
      dockedWindow.Dock = ToDockStyle( position );
      dockedWindow.Size = dockedWindow.DockedSize;

      // Outermost first: the window at the end of the z-order, its splitter just before it
      m_hostForm.Controls.Add( splitter );
      splitter.SendToBack();
      m_hostForm.Controls.Add( dockedWindow );
      dockedWindow.SendToBack();
      dockedWindow.Splitter = splitter;
      dockedWindow.Visible = true;
    }

    internal void Float( DockedWindow dockedWindow, Rectangle screenBounds )
    {
      this.Detach( dockedWindow );

      if( screenBounds.IsEmpty && ( dockedWindow.SelectedToolWindow != null ) )
        screenBounds = dockedWindow.SelectedToolWindow.FloatingWindowBounds;

      FloatingWindow floatingWindow = new FloatingWindow( this );
      floatingWindow.Bounds = screenBounds;
      dockedWindow.Dock = DockStyle.Fill;
      floatingWindow.Controls.Add( dockedWindow );
      dockedWindow.Visible = true;

      if( m_hostForm != null )
        floatingWindow.Owner = m_hostForm;

      floatingWindow.Show();
    }

    /// <summary>
    /// Replaces the docked window by a tab per tool window on the anchor of its side; the window
    /// itself moves into an AutoHideWindow shown when a tab is hovered or clicked.
    /// </summary>
    internal void AutoHide( DockedWindow dockedWindow )
    {
      if( m_hostForm == null )
        return;

      DockPosition position = dockedWindow.Position;

      if( position == DockPosition.Group )
        position = DockPosition.Left;

      this.Detach( dockedWindow );
      dockedWindow.Position = position;

      AutoHideWindow autoHideWindow = new AutoHideWindow( dockedWindow );
      dockedWindow.Dock = DockStyle.Fill;
      autoHideWindow.Controls.Add( dockedWindow );
      autoHideWindow.Visible = false;
      dockedWindow.AutoHideWindow = autoHideWindow;
      m_hostForm.Controls.Add( autoHideWindow );

      AutoHideAnchor anchor = this.GetAnchor( ( AutoHidePosition )( int )position );
      TabStrip.TabStrip strip = ( TabStrip.TabStrip )anchor.Controls[ 0 ];

      foreach( ToolWindow toolWindow in dockedWindow.ToolWindows )
        strip.Tabs.Add( new DockedToolWindowTab( strip, toolWindow ) );

      anchor.Visible = true;
    }

    internal void OnDockedWindowEmpty( DockedWindow dockedWindow )
    {
      this.Detach( dockedWindow );
      m_dockedWindows.Remove( dockedWindow );
      m_root.Remove( dockedWindow.LayoutControl );
      dockedWindow.Group.Invalidate();
      dockedWindow.Dispose();
    }

    internal DockedWindow CreateDockedWindow()
    {
      DockedWindow dockedWindow = new DockedWindow( this );
      dockedWindow.TabStrip.Style = this.RenderStyle;
      m_dockedWindows.Add( dockedWindow );
      m_root.Insert( m_root.Count - ( ( m_clientHost == null ) ? 0 : 1 ), dockedWindow.LayoutControl );
      return dockedWindow;
    }

    protected override void Dispose( bool disposing )
    {
      if( disposing && ( m_messageFilter != null ) )
      {
        Application.RemoveMessageFilter( m_messageFilter );
        m_messageFilter = null;
        CtrlTabForm.Instanse.NeedFillDockingList -= new EventHandler( this.OnCtrlTabFormNeedFillDockingList );
        CtrlTabForm.Instanse.DockingSelect -= new EventHandler( this.OnCtrlTabFormDockingSelect );
      }

      base.Dispose( disposing );
    }

    private void OnToolWindowAdded( object sender, ToolWindowEventArgs e )
    {
      e.ToolWindow.DockLayoutManager = this;

      DockedWindow dockedWindow = this.CreateDockedWindow();
      dockedWindow.ToolWindows.Add( e.ToolWindow );
      this.Dock( dockedWindow, DockPosition.Left );
    }

    private void OnToolWindowRemoved( object sender, ToolWindowEventArgs e )
    {
      DockedWindow host = e.ToolWindow.Host as DockedWindow;

      if( host != null )
        host.ToolWindows.Remove( e.ToolWindow );

      e.ToolWindow.DockLayoutManager = null;
    }

    /// <summary>
    /// Ctrl+Tab in the host form (active, or holding the focus) lists its tool windows in the window
    /// list's docking column.
    /// </summary>
    private void OnCtrlTabFormNeedFillDockingList( object sender, EventArgs e )
    {
      if( ( Form.ActiveForm != m_hostForm ) && !m_hostForm.ContainsFocus )
        return;

      foreach( ToolWindow toolWindow in m_toolWindows )
      {
        CtrlTabListItem item = new CtrlTabListItem( toolWindow.Text, null );
        item.Tag = toolWindow;
        CtrlTabForm.Instanse.DockingList.Items.Add( item );
      }
    }

    /// <summary>
    /// The tool window picked in the list is brought up in its group (an auto-hidden group is shown).
    /// </summary>
    private void OnCtrlTabFormDockingSelect( object sender, EventArgs e )
    {
      ToolWindow toolWindow = CtrlTabForm.Instanse.DockingList.SelectedItem.Tag as ToolWindow;
      DockedWindow host = ( toolWindow == null ) ? null : toolWindow.Host as DockedWindow;

      if( ( host == null ) || !m_toolWindows.Contains( toolWindow ) )
        return;

      host.SetSelectedToolWindowNoFocus( toolWindow );

      if( host.AutoHideWindow != null )
        this.SetCurrentVisibleAutoHideWindow( host.AutoHideWindow, false );

      toolWindow.Focus();
    }

    private void OnHostFormLayout( object sender, LayoutEventArgs e )
    {
      m_root.LayOut( new DockLayoutContext( this ) );
    }

    private AutoHideAnchor GetAnchor( AutoHidePosition position )
    {
      AutoHideAnchor anchor = ( AutoHideAnchor )m_anchors[ position ];

      if( anchor != null )
        return anchor;

      anchor = new AutoHideAnchor( position );
      anchor.Dock = ToDockStyle( ( DockPosition )( int )position );

      TabStrip.TabStrip strip = new AutoHideTabStrip( this );
      strip.Kind = TabStripKind.AutoHideAnchor;
      strip.FitMode = FitMode.Clip;
      strip.AllowDrag = false;
      strip.Orientation = ( ( position == AutoHidePosition.Left ) || ( position == AutoHidePosition.Right ) ) ? Orientation.Vertical : Orientation.Horizontal;
      strip.ContentPosition = ( ( position == AutoHidePosition.Left ) || ( position == AutoHidePosition.Top ) ) ? ContentPosition.Bottom : ContentPosition.Top;
      strip.Dock = DockStyle.Fill;
      anchor.Controls.Add( strip );

      m_anchors[ position ] = anchor;
      m_hostForm.Controls.Add( anchor );
      anchor.SendToBack();
      this.SizeAnchor( anchor );
      this.OnAutoHideFrameVisualPropertyChanged();
      return anchor;
    }

    private void SizeAnchor( AutoHideAnchor anchor )
    {
      if( ( anchor.AutoHidePosition == AutoHidePosition.Left ) || ( anchor.AutoHidePosition == AutoHidePosition.Right ) )
        anchor.Width = m_autoHideFrameAppearance.LeftRightWidth;
      else
        anchor.Height = m_autoHideFrameAppearance.TopBottomHeight;
    }

    private void RemoveAnchorTabs( DockedWindow dockedWindow )
    {
      foreach( AutoHideAnchor anchor in m_anchors.Values )
      {
        TabStrip.TabStrip strip = ( TabStrip.TabStrip )anchor.Controls[ 0 ];
        ArrayList tabs = new ArrayList( strip.Tabs );

        foreach( DockedToolWindowTab tab in tabs )
        {
          if( dockedWindow.ToolWindows.Contains( tab.ToolWindow ) )
            strip.Tabs.Remove( tab );
        }

        anchor.Visible = ( strip.Tabs.Count > 0 );
      }
    }

    /// <summary>
    /// An anchor's tab under the mouse: its tool window is selected and its group shown.
    /// </summary>
    internal void ShowAutoHideTab( DockedToolWindowTab tab )
    {
      DockedWindow host = tab.ToolWindow.Host as DockedWindow;

      if( ( host == null ) || ( host.AutoHideWindow == null ) )
        return;

      tab.Selected = true;
      host.SetSelectedToolWindowNoFocus( tab.ToolWindow );
      this.SetCurrentVisibleAutoHideWindow( host.AutoHideWindow, false );
    }

    private void PlaceAutoHideWindow( AutoHideWindow autoHideWindow )
    {
      DockedWindow dockedWindow = autoHideWindow.DockedWindow;
      AutoHideAnchor anchor = ( AutoHideAnchor )m_anchors[ ( AutoHidePosition )( int )dockedWindow.Position ];
      Rectangle area = m_hostForm.DisplayRectangle;
      Size size = dockedWindow.DockedSize;

      if( anchor != null )
      {
        switch( anchor.AutoHidePosition )
        {
          case AutoHidePosition.Left:
            area = new Rectangle( anchor.Right, anchor.Top, size.Width, anchor.Height );
            break;
          case AutoHidePosition.Right:
            area = new Rectangle( anchor.Left - size.Width, anchor.Top, size.Width, anchor.Height );
            break;
          case AutoHidePosition.Top:
            area = new Rectangle( anchor.Left, anchor.Bottom, anchor.Width, size.Height );
            break;
          default:
            area = new Rectangle( anchor.Left, anchor.Top - size.Height, anchor.Width, size.Height );
            break;
        }
      }

      autoHideWindow.Bounds = area;
    }

    private void AddMenuItem( string text, ToolWindowState state )
    {
      ToolStripMenuItem item = new ToolStripMenuItem( text );
      item.Tag = state;
      item.Click += new EventHandler( this.OnContextMenuItemClick );
      m_contextMenu.Items.Add( item );
    }

    /// <summary>
    /// Keeps the tab strip the menu opens on: Mono leaves SourceControl null for a menu shown by Show( control, point ),
    /// so the strip under the mouse is taken.
    /// </summary>
    private void OnContextMenuOpening( object sender, CancelEventArgs e )
    {
      m_menuSource = m_contextMenu.SourceControl;
      if( m_menuSource != null )
        return;

      foreach( DockedWindow dockedWindow in m_dockedWindows )
      {
        if( dockedWindow.TabStrip.Visible && dockedWindow.TabStrip.RectangleToScreen( dockedWindow.TabStrip.ClientRectangle ).Contains( Control.MousePosition ) )
        {
          m_menuSource = dockedWindow.TabStrip;
          return;
        }
      }
    }

    /// <summary>
    /// The context menu of a docked window's tab strip sets the state of that window's group.
    /// </summary>
    private void OnContextMenuItemClick( object sender, EventArgs e )
    {
      Control source = m_menuSource;
      DockedWindow dockedWindow = ( source == null ) ? null : source.Parent as DockedWindow;

      if( dockedWindow != null )
        dockedWindow.Group.State = ( ToolWindowState )( ( ToolStripMenuItem )sender ).Tag;
    }

    internal static DockStyle ToDockStyle( DockPosition position )
    {
      switch( position )
      {
        case DockPosition.Top:
          return DockStyle.Top;
        case DockPosition.Right:
          return DockStyle.Right;
        case DockPosition.Bottom:
          return DockStyle.Bottom;
        default:
          return DockStyle.Left;
      }
    }

    private Form m_hostForm;
    private DockingStyle m_style = DockingStyle.VS2003;
    private bool m_allowFloating = true;
    private ContextMenuStrip m_contextMenu;
    private Control m_menuSource;
    private ToolWindowCollection m_toolWindows;
    private AutoHideFrameAppearance m_autoHideFrameAppearance;
    private AutoHideMessageFilter m_messageFilter;
    private AutoHideWindow m_visibleAutoHideWindow;
    private ArrayList m_dockedWindows = new ArrayList();
    private Hashtable m_anchors = new Hashtable();
    private DockLayoutGroup m_root;
    private DockLayoutClientHost m_clientHost;
  }

  /// <summary>
  /// Stand-in: the strip of an auto-hide anchor; the mouse over a tab shows that tab's group.
  /// </summary>
  internal class AutoHideTabStrip : TabStrip.TabStrip
  {
    public AutoHideTabStrip( DockLayoutManager manager )
    {
      m_manager = manager;
    }

    protected override void OnMouseMove( MouseEventArgs e )
    {
      base.OnMouseMove( e );

      DockedToolWindowTab tab = this.GetTabAtPoint( e.Location ) as DockedToolWindowTab;

      if( tab != null )
        m_manager.ShowAutoHideTab( tab );
    }

    private DockLayoutManager m_manager;
  }
}
