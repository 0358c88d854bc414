/*
 * Floating window that paints a row of image tabs side by side and turns raw mouse events into
 * per-tab events. It does this by mapping an x coordinate onto TabWidths and DistanceBetweenTabs.
 * Changing Images or DistanceBetweenTabs recomputes the tab widths and the window size from the
 * images. The hovered tab index is tracked so enter and leave events come in pairs and tooltips
 * follow the mouse. A delayed hide runs a timer that hides the window only after two ticks in a
 * row with the mouse outside; calling ShowWindow on a visible window cancels it.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using Xceed.Utils.Windows;
using System.Diagnostics.CodeAnalysis;

namespace Xceed.Grid.Design
{
  internal class SelectionTab : FloatingWindow
  {
    public SelectionTab( Form owner )
      : base( owner )
    {
      m_tabToolTip = new Xceed.Utils.Windows.XceedToolTip( 20, this.Owner );
    }

    /// <summary>
    /// Read only when the hide timer is created, so a change does not affect a timer already
    /// running. Zero or less makes delayed hiding immediate.
    /// </summary>
    public int HidingDelay
    {
      get
      {
        return m_hidingDelay;
      }
      set
      {
        m_hidingDelay = value;
      }
    }

    public int DistanceBetweenTabs
    {
      get
      {
        return m_distanceBetweenTabs;
      }
      set
      {
        if( m_distanceBetweenTabs == value )
          return;

        m_distanceBetweenTabs = value;
        // The gap affects both the total width and hit testing, so the metrics are rebuilt.
        this.SetMetricsFromImages();
      }
    }

    public Image[] Images
    {
      get
      {
        return m_images;
      }
      set
      {
        m_images = value;
        // This replaces TabWidths with the image widths whenever their total width is positive,
        // overwriting widths set directly.
        this.SetMetricsFromImages();
      }
    }

    public int[] TabWidths
    {
      get
      {
        return m_tabWidths;
      }
      set
      {
        // Used only for hit testing; painting advances by each image's own width.
        m_tabWidths = value;
      }
    }

    public String[] ToolTips
    {
      get
      {
        return m_tooltips;
      }
      set
      {
        m_tooltips = value;
      }
    }

    public event TabEventHandler TabClick;
    public event TabEventHandler TabMouseDown;
    public event TabEventHandler TabMouseUp;
    public event TabEventHandler TabMouseEnter;
    public event TabEventHandler TabMouseLeave;

    public void HideWindow( bool delayed )
    {
      if( ( delayed == true ) && ( m_hidingDelay > 0 ) )
      {
        // Resetting the flag means a full tick with the mouse outside must pass before the
        // following tick hides the window.
        m_closeOnNextTick = false;

        // A timer already running is left alone, keeping its schedule rather than restarting.
        if( m_hideSelectionTab == null )
        {
          m_hideSelectionTab = new Timer();
          m_hideSelectionTab.Interval = m_hidingDelay;
          m_hideSelectionTab.Tick += new EventHandler( this.m_hideSelectionTab_Tick );
          m_hideSelectionTab.Start();
        }
      }
      else
      {
        this.HideWindow();
      }
    }

    public override void HideWindow()
    {
      if( m_hideSelectionTab != null )
      {
        // The timer is torn down before hiding so no stale tick can hide the window again later.
        m_hideSelectionTab.Tick -= new EventHandler( this.m_hideSelectionTab_Tick );
        m_hideSelectionTab.Stop();
        m_hideSelectionTab.Dispose();
        m_hideSelectionTab = null;
      }

      base.HideWindow();
    }

    public override void ShowWindow()
    {
      // An already visible window only cancels a pending delayed hide, so hovering back in keeps
      // it open.
      if( this.IsVisible == true )
      {
        if( m_hideSelectionTab != null )
        {
          m_hideSelectionTab.Tick -= new EventHandler( this.m_hideSelectionTab_Tick );
          m_hideSelectionTab.Stop();
          m_hideSelectionTab.Dispose();
          m_hideSelectionTab = null;
        }
      }
      else
      {
        base.ShowWindow();
      }
    }

    protected override void Dispose( bool disposing )
    {
      if( disposing == true )
      {
        if( m_tabToolTip != null )
        {
          m_tabToolTip.Close();
          m_tabToolTip.Dispose();
        }

        if( m_hideSelectionTab != null )
        {
          m_hideSelectionTab.Stop();
          m_hideSelectionTab.Dispose();
        }
      }

      base.Dispose( disposing );
    }

    protected override void OnClick( EventArgs e )
    {
      base.OnClick( e );

      // Click carries no coordinates, so the current screen cursor position is converted to client
      // space.
      int tab = this.GetTabIndexAtX( this.PointToClient( Control.MousePosition ).X );

      if( tab >= 0 )
        this.OnTabClick( new TabEventArgs( tab, MouseButtons.None ) );
    }

    protected override void OnMouseDown( MouseEventArgs e )
    {
      // Tab events are raised before the base handler so subscribers see them first.
      int tab = this.GetTabIndexAtX( e.X );

      if( tab >= 0 )
        this.OnTabMouseDown( new TabEventArgs( tab, e.Button ) );

      base.OnMouseDown( e );
    }

    protected override void OnMouseUp( MouseEventArgs e )
    {
      int tab = this.GetTabIndexAtX( e.X );

      if( tab >= 0 )
        this.OnTabMouseUp( new TabEventArgs( tab, e.Button ) );

      base.OnMouseUp( e );
    }

    protected override void OnMouseEnter( EventArgs e )
    {
      base.OnMouseEnter( e );

      int tab = this.GetTabIndexAtX( this.PointToClient( Control.MousePosition ).X );

      if( tab >= 0 )
      {
        m_currentMouseOver = tab;
        this.OnTabMouseEnter( new TabEventArgs( tab, MouseButtons.None ) );

        // A tooltip is set only when the array has an entry for this tab.
        if( ( m_tooltips != null ) && ( tab < m_tooltips.Length ) )
          m_tabToolTip.SetToolTip( m_tooltips[ tab ] );
      }
    }

    protected override void OnMouseLeave( EventArgs e )
    {
      base.OnMouseLeave( e );

      // Clears the tooltip whether or not a tab was hovered.
      m_tabToolTip.SetToolTip( "" );

      if( m_currentMouseOver > -1 )
      {
        this.OnTabMouseLeave( new TabEventArgs( m_currentMouseOver, MouseButtons.None ) );
        m_currentMouseOver = -1;
      }
    }

    protected override void OnMouseMove( MouseEventArgs e )
    {
      base.OnMouseMove( e );

      int tab = this.GetTabIndexAtX( e.X );

      // Events fire only when the hovered index changes. Moving into a gap between tabs gives -1,
      // which raises leave without enter.
      if( tab != m_currentMouseOver )
      {
        if( m_currentMouseOver > -1 )
          this.OnTabMouseLeave( new TabEventArgs( m_currentMouseOver, e.Button ) );

        m_currentMouseOver = tab;

        if( tab >= 0 )
        {
          this.OnTabMouseEnter( new TabEventArgs( tab, e.Button ) );

          if( ( m_tooltips != null ) && ( tab < m_tooltips.Length ) )
            m_tabToolTip.SetToolTip( m_tooltips[ tab ] );
        }
      }
    }

    protected override void OnPaint( PaintEventArgs e )
    {
      if( ( m_images != null ) && ( m_images.Length > 0 ) )
      {
        int offset = 0;

        foreach( Image image in m_images )
        {
          e.Graphics.DrawImage( image, offset, 0 );
          // Images are laid out left to right with the configured gap between them, matching
          // GetTabIndexAtX.
          offset += image.Width + m_distanceBetweenTabs;
        }
      }

      base.OnPaint( e );
    }

    protected virtual void OnTabClick( TabEventArgs e )
    {
      if( this.TabClick != null )
        this.TabClick( this, e );
    }

    protected virtual void OnTabMouseDown( TabEventArgs e )
    {
      if( this.TabMouseDown != null )
        this.TabMouseDown( this, e );
    }

    protected virtual void OnTabMouseUp( TabEventArgs e )
    {
      if( this.TabMouseUp != null )
        this.TabMouseUp( this, e );
    }

    protected virtual void OnTabMouseEnter( TabEventArgs e )
    {
      if( this.TabMouseEnter != null )
        this.TabMouseEnter( this, e );
    }

    protected virtual void OnTabMouseLeave( TabEventArgs e )
    {
      if( this.TabMouseLeave != null )
        this.TabMouseLeave( this, e );
    }

    private Point GetClientPoint( int x, int y )
    {
      // When there is no owner, this floating window is the parent so
      // .PointToClient returns a point below and to the right of the
      // form... (0,0) from Point becomes (-Location.X, -Location.Y)
      // from PointToClient, which isn't exactly what we want.
      if( this.Owner == null )
        return new Point( x, y );

      return this.PointToClient( new Point( x, y ) );
    }

    /// <summary>
    /// Returns the index of the tab under x, or -1 over a gap, past the last tab or with no widths.
    /// Example: widths { 16, 16 } with gap 4 give tab 0 over 0..16 and tab 1 over 20..36. So x = 18
    /// gives -1 and x = 16 gives 0, since both ends are inclusive.
    /// </summary>
    private int GetTabIndexAtX( int xToSearch )
    {
      if( ( m_tabWidths == null ) || ( m_tabWidths.Length == 0 ) )
        return -1;

      int idealStart = 0;
      int idealEnd = 0;

      for( int tab = 0; tab < m_tabWidths.Length; tab++ )
      {
        idealStart = idealEnd;
        idealEnd += m_tabWidths[ tab ];

        if( ( xToSearch >= idealStart ) && ( xToSearch <= idealEnd ) )
          return tab;

        // The gap is skipped after each tab so the next tab starts past it.
        idealEnd += m_distanceBetweenTabs;
      }

      return -1;
    }

    /// <summary>
    /// Example: images 16x16 and 20x24 with gap 4 give widths { 16, 20 }, a window width of 16 + 20
    /// + 4 = 40 and a height of 24.
    /// </summary>
    private void SetMetricsFromImages()
    {
      if( m_images == null )
        return;

      int[] widths = new int[ m_images.Length ];
      int cumulWidth = 0;
      int maxHeight = 0;
      int i = 0;

      foreach( Image image in m_images )
      {
        if( image.Height > maxHeight )
          maxHeight = image.Height;

        cumulWidth += image.Width;
        widths[ i ] = image.Width;

        i++;
      }

      // Add the Distance between Tabs
      cumulWidth += ( ( m_images.Length - 1 ) * m_distanceBetweenTabs );

      // When the total width is not positive, the previous TabWidths are kept.
      if( cumulWidth > 0 )
        this.TabWidths = widths;

      this.Width = cumulWidth;
      this.Height = maxHeight;
    }

    private void m_hideSelectionTab_Tick( object sender, EventArgs e )
    {
      // Any tick with the mouse inside restarts the two-tick count.
      if( this.Bounds.Contains( System.Windows.Forms.Control.MousePosition ) == true )
      {
        m_closeOnNextTick = false;
        return;
      }

      // With the default 500 ms interval, the window hides at the second tick, about one second
      // after the mouse leaves.
      if( m_closeOnNextTick == true )
      {
        this.HideWindow();
      }
      else
      {
        m_closeOnNextTick = true;
      }
    }

    private Image[] m_images = null;
    private int[] m_tabWidths = null;
    private String[] m_tooltips = null;

    private XceedToolTip m_tabToolTip = null;

    /// <summary>
    /// -1 means no tab is currently hovered.
    /// </summary>
    private int m_currentMouseOver = -1;

    private int m_hidingDelay = 500;
    private Timer m_hideSelectionTab = null;

    private bool m_closeOnNextTick = false;
    private int m_distanceBetweenTabs = 0;
  }
}
