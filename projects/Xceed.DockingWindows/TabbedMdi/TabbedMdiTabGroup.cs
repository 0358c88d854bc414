using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Xceed.DockingWindows.TabStrip;

namespace Xceed.DockingWindows.TabbedMdi
{
  /// <summary>
  /// One tab group of a TabbedMdiManager: a rectangle of the MDI client holding a tab strip (a tab
  /// per form of MdiForms) and the forms themselves, laid out under (or over) the strip. Every
  /// group after the first starts with a splitter the user can drag.
  /// </summary>
  public class TabbedMdiTabGroup
  {
    internal const int SplitterSize = 5;

    public TabbedMdiTabGroup()
    {
      m_tabStrip = new TabbedMdiTabStrip( this );
      m_mdiForms = new MdiFormCollection( this );
    }

    [Browsable( false )]
    public TabbedMdiManager Manager
    {
      get
      {
        return m_manager;
      }
    }

    public MdiFormCollection MdiForms
    {
      get
      {
        return m_mdiForms;
      }
    }

    internal TabbedMdiTabStrip TabStrip
    {
      get
      {
        return m_tabStrip;
      }
    }

    /// <summary>
    /// The group's rectangle in the MDI client's coordinates, splitter included.
    /// </summary>
    public Rectangle Bounds
    {
      get
      {
        return m_bounds;
      }
    }

    internal Rectangle BoundsInternal
    {
      get
      {
        return m_bounds;
      }
      set
      {
        m_bounds = value;

        if( !m_ignoreResizeBounds )
          m_resizeBounds = value;

        this.Layout();
      }
    }

    /// <summary>
    /// The unrounded bounds the manager scales when the MDI client is resized.
    /// </summary>
    internal RectangleF ResizeBounds
    {
      get
      {
        return m_resizeBounds;
      }
      set
      {
        m_resizeBounds = value;
      }
    }

    internal bool IgnoreResizeBounds
    {
      get
      {
        return m_ignoreResizeBounds;
      }
      set
      {
        m_ignoreResizeBounds = value;
      }
    }

    /// <summary>
    /// The splitter at the group's leading edge; empty for the first group and outside a manager.
    /// </summary>
    internal Rectangle SplitterBounds
    {
      get
      {
        if( ( m_manager == null ) || ( m_manager.TabGroups.IndexOf( this ) <= 0 ) )
          return Rectangle.Empty;

        if( m_manager.IsHorizontal )
          return new Rectangle( m_bounds.X, m_bounds.Y, m_bounds.Width, SplitterSize );

        return new Rectangle( m_bounds.X, m_bounds.Y, SplitterSize, m_bounds.Height );
      }
    }

    [DefaultValue( MdiTabStripAlignment.Top )]
    public MdiTabStripAlignment TabStripAlignment
    {
      get
      {
        return m_alignment;
      }
      set
      {
        if( m_alignment == value )
          return;

        m_alignment = value;
        m_tabStrip.ContentPosition = ( value == MdiTabStripAlignment.Top ) ? ContentPosition.Bottom : ContentPosition.Top;
        this.Layout();
      }
    }

    [Browsable( false )]
    public bool IsSelected
    {
      get
      {
        return ( m_manager != null ) && ( m_manager.SelectedTabGroup == this );
      }
    }

    internal Form SelectedForm
    {
      get
      {
        MdiChildTab tab = m_tabStrip.SelectedTab as MdiChildTab;
        return ( tab == null ) ? null : tab.MdiChild;
      }
    }

    /// <summary>
    /// Puts the strip and the forms in the group's bounds: the strip on the side given by
    /// TabStripAlignment, the forms in the rest.
    /// </summary>
    public void Layout()
    {
      if( ( m_manager == null ) || ( m_manager.MdiClient == null ) )
        return;

      Rectangle content = this.GetContentBounds();
      int stripHeight = Math.Min( this.TabStripHeight, content.Height );
      Rectangle stripBounds = new Rectangle( content.X, ( m_alignment == MdiTabStripAlignment.Top ) ? content.Y : content.Bottom - stripHeight, content.Width, stripHeight );

      stripBounds.Offset( m_manager.MdiClient.Location );
      m_tabStrip.Bounds = stripBounds;

      foreach( Form form in m_mdiForms )
        this.LayoutMdiChild( form );
    }

    internal void LayoutMdiChild( Form form )
    {
      if( ( m_manager == null ) || ( m_manager.MdiClient == null ) )
        return;

      Rectangle content = this.GetContentBounds();
      int stripHeight = Math.Min( this.TabStripHeight, content.Height );

      content.Height -= stripHeight;

      if( m_alignment == MdiTabStripAlignment.Top )
        content.Y += stripHeight;

      if( form.WindowState != FormWindowState.Normal )
        form.WindowState = FormWindowState.Normal;

      form.Bounds = content;
    }

    internal void SetManager( TabbedMdiManager manager )
    {
      if( m_manager == manager )
        return;

      if( m_manager != null && m_tabStrip.Parent != null )
        m_tabStrip.Parent.Controls.Remove( m_tabStrip );

      m_manager = manager;

      if( m_manager == null )
        return;

      if( m_manager.MdiContainerForm != null )
      {
        m_manager.MdiContainerForm.Controls.Add( m_tabStrip );
        m_tabStrip.BringToFront();
      }

      this.ApplyTabStripAppearance();

      if( m_manager.MdiClient != null )
      {
        foreach( Form form in m_mdiForms )
          m_manager.ConfigureForm( form );
      }
    }

    internal void ApplyTabStripAppearance()
    {
      if( m_manager == null )
        return;

      m_tabStrip.Style = m_manager.Style;
      m_tabStrip.ShowCloseButton = m_manager.AllowClose;
      m_manager.TabStripAppearance.ApplyTo( m_tabStrip );
      this.Layout();
    }

    /// <summary>
    /// A form added behind the selected one (its tab not selected) is kept from painting until its
    /// tab is selected.
    /// </summary>
    internal void SuspendRedrawInvisibleForm( Form form )
    {
      if( ( m_manager == null ) || ( this.SelectedForm == form ) || !form.IsHandleCreated )
        return;

      m_manager.SuspendRedraw( form );
      m_suspendedForms.Add( form );
    }

    internal void ResumeRedrawForm( Form form )
    {
      if( !m_suspendedForms.Contains( form ) )
        return;

      m_suspendedForms.Remove( form );

      if( ( m_manager != null ) && !form.IsDisposed )
        m_manager.ResumeRedraw( form, true );
    }

    /// <summary>
    /// A new group may split this one only when it has more than one form, modifications are
    /// allowed and the groups are not already split the other way.
    /// </summary>
    internal bool CanCreateGroup( Orientation orientation )
    {
      return ( m_manager != null ) && m_manager.AllowModifications && ( m_mdiForms.Count > 1 )
        && ( ( m_manager.TabGroups.Count == 1 ) || ( m_manager.TabGroupOrientation == orientation ) );
    }

    /// <summary>
    /// Splits this group in two: the new group, after this one, takes the form.
    /// </summary>
    internal TabbedMdiTabGroup CreateGroup( Form form, Orientation orientation )
    {
      if( !this.CanCreateGroup( orientation ) )
        return null;

      if( m_manager.TabGroups.Count == 1 )
        m_manager.TabGroupOrientation = orientation;

      TabbedMdiTabGroup group = new TabbedMdiTabGroup();
      int index = m_manager.TabGroups.IndexOf( this ) + 1;

      m_manager.InsertIntoGroup = this;
      m_manager.TabGroups.Insert( index, group );

      if( !m_manager.TabGroups.Contains( group ) )
        return null;

      group.MdiForms.Add( form );
      return group;
    }

    /// <summary>
    /// The group step places away (1 next, -1 previous), or null.
    /// </summary>
    internal TabbedMdiTabGroup GetNeighbour( int step )
    {
      if( ( m_manager == null ) || !m_manager.AllowModifications )
        return null;

      int index = m_manager.TabGroups.IndexOf( this ) + step;

      if( ( index < 0 ) || ( index >= m_manager.TabGroups.Count ) )
        return null;

      return m_manager.TabGroups[ index ];
    }

    private int TabStripHeight
    {
      get
      {
        return Math.Max( 20, m_tabStrip.Font.Height + 9 );
      }
    }

    private Rectangle GetContentBounds()
    {
      Rectangle content = m_bounds;
      Rectangle splitter = this.SplitterBounds;

      if( !splitter.IsEmpty )
      {
        if( m_manager.IsHorizontal )
        {
          content.Y += splitter.Height;
          content.Height -= splitter.Height;
        }
        else
        {
          content.X += splitter.Width;
          content.Width -= splitter.Width;
        }
      }

      // The manager sizes the groups by the client's bounds; the strip and forms stay inside its edge.
      content.Intersect( m_manager.MdiClient.ClientRectangle );

      if( content.Width < 0 )
        content.Width = 0;

      if( content.Height < 0 )
        content.Height = 0;

      return content;
    }

    private TabbedMdiManager m_manager;
    private MdiFormCollection m_mdiForms;
    private TabbedMdiTabStrip m_tabStrip;
    private Rectangle m_bounds;
    private RectangleF m_resizeBounds;
    private bool m_ignoreResizeBounds;
    private MdiTabStripAlignment m_alignment = MdiTabStripAlignment.Top;
    private ArrayList m_suspendedForms = new ArrayList();
  }
}
