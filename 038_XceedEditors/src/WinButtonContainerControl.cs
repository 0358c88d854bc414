/*
 * An abstract scrollable control that paints itself, lazily holds a collection of side buttons,
 * and keeps its child controls docked along an edge. A child added with Fill or None docking is
 * switched to Right, and a DockChanged handler stops later changes back to Fill or None. Removing
 * the child detaches the handler and clears its docking. Resizing repaints the control and its
 * children.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Security.Permissions;
using Xceed.UI;

namespace Xceed.Editors
{
  public abstract class WinButtonContainerControl : ThemedScrollableControl
  {
    /// <summary>
    /// Created on first read of SideButtons with this control as owner; the setter may replace it,
    /// even with null, which the next read swaps for a new empty collection.
    /// </summary>
    private WinButtonCollection m_sideButtons;

    protected WinButtonContainerControl()
    {
      this.Initialize();
    }

    protected WinButtonContainerControl( WinButtonContainerControl template )
      : base( template )
    {
      this.Initialize();
    }

    private void Initialize()
    {
      this.SetStyle( ControlStyles.UserPaint, true );
    }

    [Description( "A collection of buttons which are contained within the control." )]
    [Category( "Appearance" )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Editor( "Xceed.Editors.Design.WinButtonCollectionEditor", typeof( System.Drawing.Design.UITypeEditor ) )]
    public WinButtonCollection SideButtons
    {
      get
      {
        if( m_sideButtons == null )
        {
          m_sideButtons = new WinButtonCollection( this );
        }

        return m_sideButtons;
      }
      set
      {
        m_sideButtons = value;
      }
    }

    protected override void OnControlAdded( ControlEventArgs e )
    {
      Control control = e.Control;
      // Only children whose Parent is this control are adjusted; subclasses can exclude controls
      // by overriding CanDockingBeManagedForControl.
      if( this.IsDockingManagedForControl( control ) )
      {
        DockStyle controlDock = control.Dock;

        if( ( controlDock == DockStyle.Fill ) || ( controlDock == DockStyle.None ) )
        {
          control.Dock = DockStyle.Right;
        }

        // Attached once per add; OnControlRemoved detaches it again.
        control.DockChanged += new EventHandler( this.ContainedControl_DockChanged );
      }

      base.OnControlAdded( e );
    }

    protected override void OnControlRemoved( ControlEventArgs e )
    {
      Control control = e.Control;
      if( this.CanDockingBeManagedForControl( control ) )
      {
        control.DockChanged -= new EventHandler( this.ContainedControl_DockChanged );
        // Cleared only after unsubscribing, so the handler does not reject None.
        control.Dock = DockStyle.None;
      }

      base.OnControlRemoved( e );
    }

    protected override void OnResize( EventArgs e )
    {
      base.OnResize( e );
      // Passing true also invalidates the child controls.
      this.Invalidate( true );
    }

    protected override void OnCreateControl()
    {
      // Lays out docked children before the base creation logic runs.
      this.PerformLayout();
      base.OnCreateControl();
    }

    internal bool IsDockingManagedForControl( Control control )
    {
      return this.CanDockingBeManagedForControl( control ) && ( control.Parent == this );
    }

    internal virtual bool CanDockingBeManagedForControl( Control control )
    {
      // The base rule accepts any non-null control; overrides may narrow it.
      return ( control != null );
    }

    private void ContainedControl_DockChanged( object sender, EventArgs e )
    {
      Control control = sender as Control;
      DockStyle dock = control.Dock;

      if( this.IsDockingManagedForControl( control ) )
      {
        if( ( dock == DockStyle.Fill ) || ( dock == DockStyle.None ) )
        {
          // Dock goes back to Right before the exception is thrown, so the child stays docked even
          // though the caller sees the error; the nested DockChanged this raises sees Right and
          // returns quietly.
          control.Dock = DockStyle.Right;
          throw new InvalidOperationException( "Cannot set docking to " + dock.ToString() + " when it is contained within a " + this.GetType().ToString() + "." );
        }
      }
    }
  }
}
