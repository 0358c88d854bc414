using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using Xceed.Editors;

namespace Xceed.Editors
{
  /// <summary>
  /// Abstract themed, scrollable control that keeps its child controls docked to an edge, never
  /// filled or undocked, and holds a collection of side buttons.
  /// </summary>
  public abstract class WinButtonContainerControl : Xceed.UI.ThemedScrollableControl
  {
    protected
      WinButtonContainerControl()
      : base()
    {
      this.Initialize();
    }


    protected
      WinButtonContainerControl( WinButtonContainerControl template )
      : base( template )
    {
      this.Initialize();
    }

    private void Initialize()
    {
      // Both constructors call Initialize, so a control built from a template also paints itself.
      this.SetStyle( ControlStyles.UserPaint, true );
    }

    [Description( "A collection of buttons which are contained within the control." )]
    [Category( "Appearance" )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Editor( "Xceed.Editors.Design.WinButtonCollectionEditor", typeof( UITypeEditor ) )]
    public WinButtonCollection SideButtons
    {
      get
      {
        // The collection is created on first read and bound to this control; setting null makes
        // the next read build a new, empty one.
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


    protected override void
      OnControlAdded( ControlEventArgs e )
    {
      Control control = e.Control;
      // Children of this control that dock as Fill or None are moved to Right; the handler then
      // keeps them off those two styles.
      if( this.IsDockingManagedForControl( control ) )
      {
        DockStyle dockStyle = control.Dock;

        if( ( dockStyle == DockStyle.Fill ) || ( dockStyle == DockStyle.None ) )
        {
          control.Dock = DockStyle.Right;
        }

        control.DockChanged += new EventHandler( this.ContainedControl_DockChanged );
      }

      base.OnControlAdded( e );
    }

    protected override void
      OnControlRemoved( ControlEventArgs e )
    {
      Control control = e.Control;
      // This uses the looser check, so the parent need not still be this control. The handler is
      // detached before Dock is reset to None, so that reset cannot trigger the exception.
      if( this.CanDockingBeManagedForControl( control ) )
      {
        control.DockChanged -= new EventHandler( this.ContainedControl_DockChanged );
        control.Dock = DockStyle.None;
      }

      base.OnControlRemoved( e );
    }

    protected override void
      OnResize( EventArgs e )
    {
      base.OnResize( e );
      // Passing true repaints the children as well as this control.
      base.Invalidate( true );
    }

    protected override void
      OnCreateControl( )
    {
      this.PerformLayout();
      base.OnCreateControl();
    }

    internal bool IsDockingManagedForControl( Control control )
    {
      return CanDockingBeManagedForControl( control )
        && ( control.Parent == this );
    }

    /// <summary>
    /// Subclasses can override this to leave some controls undocked; here any non-null control
    /// qualifies.
    /// </summary>
    internal virtual bool CanDockingBeManagedForControl( Control control )
    {
      return ( control != null );
    }

    private void
      ContainedControl_DockChanged( object sender, EventArgs e )
    {
      Control control = sender as Control;
      DockStyle dockStyle = control.Dock;

      if( this.IsDockingManagedForControl( control ) )
      {
        if( ( dockStyle == DockStyle.Fill ) || ( dockStyle == DockStyle.None ) )
        {
          // Dock is set back to Right before throwing, so setting Fill leaves it Right. The change
          // back raises DockChanged again but passes the check.
          control.Dock = DockStyle.Right;
          throw new InvalidOperationException( "Cannot set docking to " + dockStyle.ToString() + " when it is contained within a " + this.GetType().ToString() + "." );
        }

      }
    }


    private WinButtonCollection m_sideButtons = null;

  }
}
