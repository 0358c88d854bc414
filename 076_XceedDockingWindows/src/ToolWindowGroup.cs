/*
 * Exposes a public handle onto an internal tool window host, letting callers read and change its
 * docking state, selected window and window order. Every public member first checks that the
 * handle still has a host; once Invalidate clears it, they throw InvalidOperationException.
 * Changing state or docking needs the host to implement IDockable, and auto-hide also needs a
 * DockedWindow host. The window list is cached as a read-only snapshot until a reorder through
 * this group discards it.
 */
using System;

namespace Xceed.DockingWindows
{
    public sealed class ToolWindowGroup
    {
        /// <summary>
        /// State that Layout reapplies when the suspended flag below is set.
        /// </summary>
        private ToolWindowState m_savedWindowState;
        private bool m_bIsLayoutSuspended;

        private IToolWindowHost m_host;
        private ReadOnlyToolWindowCollection m_toolWindows;


        /// <summary>
        /// Clears the suspended flag before reapplying the saved state through the State setter, so
        /// a second Layout call does nothing and a throwing setter does not leave the flag set.
        /// </summary>
        internal void Layout()
        {
            if( m_bIsLayoutSuspended )
            {
                m_bIsLayoutSuspended = false;
                this.State = m_savedWindowState;
            }
        }

        public ToolWindowState State
        {
            get
            {
                this.CheckIfValid();

                // The group's state is read from whichever window the host has selected.
                return m_host.SelectedToolWindow.State;
            }
            set
            {
                this.CheckIfValid();

                IDockable dockableHost = m_host as IDockable;

                if( dockableHost == null )
                {
                    throw new System.NotSupportedException( "This ToolWindowGroup's State cannot be changed." );
                }

                // Each state maps to one host call: Docked calls DockDefault, Floating passes
                // Rectangle.Empty as the bounds, and AutoHide acts only on DockedWindow hosts, so
                // other IDockable hosts silently ignore it.
                switch( value )
                {
                    case ToolWindowState.Docked:
                        {
                            dockableHost.DockDefault();
                            break;
                        }
                    case ToolWindowState.Floating:
                        {
                            dockableHost.Float( System.Drawing.Rectangle.Empty );
                            break;
                        }
                    case ToolWindowState.AutoHide:
                        {
                            DockedWindow dockedHost = m_host as DockedWindow;

                            if( dockedHost != null )
                            {
                                dockedHost.MakeAutoHide();
                            }
                            break;
                        }
                    default:
                        {
                            // Reached only by a value outside the three handled members, such as
                            // an integer cast to ToolWindowState.
                            throw new DockingWindowsInternalException( "An unexpected ToolWindowState value was encountered." );
                        }
                }
            }
        }

        public ReadOnlyToolWindowCollection ToolWindows
        {
            get
            {
                this.CheckIfValid();

                // The snapshot is taken once and reused; SetChildToolWindowIndex sets it back to
                // null so the next read rebuilds it in the new order.
                if( m_toolWindows == null )
                {
                    m_toolWindows = m_host.ToolWindows.AsReadOnly;
                }

                return m_toolWindows;
            }
        }

        public ToolWindow SelectedToolWindow
        {
            get
            {
                this.CheckIfValid();

                return m_host.SelectedToolWindow;
            }
            set
            {
                this.CheckIfValid();

                // Null passes this check, so clearing the selection is allowed, while a window not
                // in this host's collection throws.
                if( ( value != null ) && ( !m_host.ToolWindows.Contains( value ) ) )
                {
                    throw new System.ArgumentException( "The specified ToolWindow is not part of this group's ToolWindows collection.",
                        "SelectedToolWindow" );
                }

                // DockedWindow hosts change the selection without moving focus; any other host
                // goes through its SelectedToolWindow setter.
                DockedWindow dockedHost = m_host as DockedWindow;

                if( dockedHost != null )
                {
                    dockedHost.SetSelectedToolWindowNoFocus( value );
                }
                else
                {
                    m_host.SelectedToolWindow = value;
                }
            }
        }

        public void DockTo( ToolWindow targetWindow, DockPosition position )
        {
            this.CheckIfValid();

            // Both DockTo overloads need an IDockable host and throw NotSupportedException before
            // anything is moved otherwise.
            IDockable dockableHost = m_host as IDockable;

            if( dockableHost == null )
            {
                throw new System.NotSupportedException( "This ToolWindowGroup cannot be docked." );
            }

            dockableHost.DockTo( targetWindow, position );
        }

        public void DockTo( DockTargetHost targetHost, DockPosition position )
        {
            this.CheckIfValid();

            IDockable dockableHost = m_host as IDockable;

            if( dockableHost == null )
            {
                throw new System.NotSupportedException( "This ToolWindowGroup cannot be docked." );
            }

            dockableHost.DockTo( targetHost, position );
        }

        public void SetChildToolWindowIndex( ToolWindow child, int newIndex )
        {
            this.CheckIfValid();

            if( child == null )
            {
                throw new System.ArgumentNullException( "child" );
            }

            m_host.ToolWindows.SetChildIndex( child, newIndex );
            // Drops the cached snapshot so the ToolWindows property reflects the new order on its
            // next read.
            m_toolWindows = null;
        }

        internal ToolWindowGroup( IToolWindowHost host )
        {
            if( host == null )
            {
                throw new System.ArgumentNullException( "host" );
            }

            m_host = host;
        }

        /// <summary>
        /// Detaches the group from its host; afterward every public member fails in CheckIfValid.
        /// </summary>
        internal void Invalidate()
        {
            m_host = null;
        }

        private void CheckIfValid()
        {
            if( m_host == null )
            {
                throw new System.InvalidOperationException(
                    "An attempt was made to access a ToolWindowGroup that is no longer valid. It is recommended to always access a ToolWindowGroup via the ToolWindow.ParentGroup property and never cache this property value." );
            }
        }
    }
}
