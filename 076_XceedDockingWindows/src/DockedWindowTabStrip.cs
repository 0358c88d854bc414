/*
 * Serves as the tab strip of a docked window group: it reports itself as a group drop target and
 * turns dragging a tool-window tab off the strip into a drag of that window. Mouse down captures
 * the mouse and records the screen position. Each mouse move goes through ProcessDragging, which,
 * once the pointer leaves the client area and floating is allowed, either starts a drag-manager
 * drag (VS2003 style outside Vista) or floats the window and hands the drag to its floating
 * window. Mouse up, leave and cancel mode end or reset that state.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

using Xceed.DockingWindows;
using Xceed.DockingWindows.TabStrip;
using Xceed.Utils.Environment;

namespace Xceed.DockingWindows
{
	#region DockedWindowTabStip Class

	[ToolboxItem( false )]
  internal class DockedWindowTabStrip : TabStrip.TabStrip, IDockTarget
  {

    #region DockDragManager Member

    /// <summary>
    /// Used only by the VS2003 style outside Vista; its Dragging flag is checked by mouse move,
    /// mouse up and cancel mode.
    /// </summary>
    private DockDragManager m_dragManager = new DockDragManager();

    #endregion

    #region m_initialMousePos Private Member

    /// <summary>
    /// Screen position recorded at mouse down; Point.Empty means no press is pending, so
    /// ProcessDragging starts no new drag.
    /// </summary>
    private Point m_initialMousePos = Point.Empty;

    #endregion

    #region Constructors

    public DockedWindowTabStrip()
    {
      this.Dock = DockStyle.Bottom;
      this.CollapseUnselectedTabs = false;
      this.FitMode = FitMode.Shrink;

      this.Kind = TabStripKind.DockedWindowGroup;

      this.TabMargin = 5;

      this.Orientation = Orientation.Horizontal;
      this.ContentPosition = ContentPosition.Top;
      this.AllowDrag = true;
    }

    #endregion

    #region Public Methods

    #region IDockTarget Implementation

    /// <summary>
    /// A hit makes the parent control the target with group position; on a miss dockTarget keeps
    /// its incoming value, while the out parameter must still be assigned.
    /// </summary>
    public bool IsDockingPoint( Point mousePosition, ref Control dockTarget, out DockPosition dockPosition )
    {
      if( !this.ClientRectangle.Contains( mousePosition ) )
      {
        dockPosition = DockPosition.Group;
        return false;
      }

      // Use the DockedWindow
      dockTarget = this.Parent;
      dockPosition = DockPosition.Group;

      return true;
    }

    #endregion

    #region DockLayoutManager Property

    /// <summary>
    /// Null when the strip's parent is not a DockedWindow.
    /// </summary>
    public DockLayoutManager DockLayoutManager
    {
      get
      {
        DockedWindow dockedWindow = this.Parent as DockedWindow;

        if( dockedWindow == null )
        {
          return null;
        }

        return dockedWindow.DockLayoutManager;
      }
    }
    #endregion

    #endregion

    #region Protected Methods

    protected override void ApplyRenderStyle()
    {
      // VS2003 keeps the 5-pixel margin set in the constructor, other styles use none; the margin
      // is set before the base method runs.
      if( this.Style == Xceed.DockingWindows.TabStrip.RenderStyle.VS2003 )
        this.TabMargin = 5;
      else
        this.TabMargin = 0;

      base.ApplyRenderStyle();
    }

    protected override void OnMouseDown( MouseEventArgs e )
    {
      base.OnMouseDown( e );

      // Capture keeps mouse moves arriving after the pointer leaves the strip, which lets
      // ProcessDragging see a position outside the client rectangle.
      this.Capture = true;
      m_initialMousePos = Control.MousePosition;
    }

    protected override void OnMouseUp( MouseEventArgs e )
    {
      if( e.Button == MouseButtons.Left )
      {
        // Only a drag-manager drag ends here; on the floating-window path capture was already
        // released and the floating window runs the drag.
        if( ( this.Style == Xceed.DockingWindows.TabStrip.RenderStyle.VS2003 ) && m_dragManager.Dragging )
        {
          this.Capture = false;
          m_dragManager.EndDrag( PointToScreen( new Point( e.X, e.Y ) ) );
        }
      }
      else
      {
        if( e.Button == MouseButtons.Right )
        {
          if( this.DockLayoutManager != null )
          {
            DockLayoutManager dlm = this.DockLayoutManager.MainDockManager;
            // The menu belongs to the main dock manager and is placed at the cursor in client
            // coordinates.
            dlm.ContextMenu.Show( this, this.PointToClient( Control.MousePosition ) );
          }
        }
      }

      base.OnMouseUp( e );
      m_initialMousePos = Point.Empty;
    }

    protected override void OnMouseLeave( EventArgs e )
    {
      base.OnMouseLeave( e );
      m_initialMousePos = Point.Empty;
    }

    protected override void OnMouseMove( MouseEventArgs e )
    {
      base.OnMouseMove( e );

      Point mousePos = new Point( e.X, e.Y );
      ProcessDragging( mousePos );
    }

    internal override void OnCancelMode()
    {
      base.OnCancelMode();

      switch( this.Style )
      {
        case RenderStyle.VS2003:
          {
            if( ( m_dragManager != null ) && m_dragManager.Dragging )
            {
              m_dragManager.CancelDrag();
            }
          }
          break;
      }
    }
    #endregion

    #region Private Methods

    private void ProcessDragging( Point mousePos )
    {
      // Only tool-window tabs can be torn off; for other tabs even a drag in progress is not
      // forwarded.
      if( this.SelectedTab is DockedToolWindowTab )
      {
        ToolWindow tw = ( (DockedToolWindowTab)this.SelectedTab ).ToolWindow;

        if( tw != null && ( m_initialMousePos != Point.Empty ) && ( this.SelectedTab != null ) )
        {
          // mousePos is client-relative, so any negative coordinate or one past the strip's size
          // counts as leaving.
          if( !this.ClientRectangle.Contains( mousePos ) && this.DockLayoutManager.AllowFloating )
          {
            this.StartDragging( tw, mousePos );

            // Clearing the start position makes the tear-off fire once per press.
            m_initialMousePos = Point.Empty;
            return;
          }
        }

        if( m_dragManager.Dragging )
        {
          m_dragManager.Drag( this.PointToScreen( mousePos ) );
        }
      }
    }

    private void StartDragging( ToolWindow toolWindow, Point mousePos )
    {
      // Ends the base strip's own tab drag before the window drag starts.
      base.CancelTabDrag();

      switch( this.Style )
      {
        case RenderStyle.VS2003:
          {
            // On Vista the VS2003 style also takes the floating-window path.
            if( XceedSystemInformation.IsVista == true )
            {
              this.ProcessMouseMoveVS2005( toolWindow );
            }
            else
            {
              m_dragManager.BeginDrag( this.PointToScreen( mousePos ), toolWindow );
            }
            break;
          }
        case RenderStyle.VS2005:
          {
            this.ProcessMouseMoveVS2005( toolWindow );
            break;
          }
      }
    }

    private void ProcessMouseMoveVS2005( ToolWindow toolWindow )
    {
      Rectangle r = toolWindow.FloatingWindowBounds;
      // Example: a 300x200 rectangle with the cursor at (500,400) moves to (350,380), centred
      // under the cursor and 20 pixels above it.
      r.Location = Control.MousePosition;
      r.Offset( -r.Width / 2, -20 );

      toolWindow.FloatingWindowBounds = r;

      ( (IDockable)toolWindow ).Float( toolWindow.FloatingWindowBounds );

      // The position handed over is still the one recorded at mouse down, because ProcessDragging
      // clears it only after this call returns.
      this.Capture = false;
      toolWindow.FloatingWindow.StartDragging( m_initialMousePos );
    }
    #endregion
  }
  #endregion
}
