/*
 * Provides a mutable list of tool windows on top of the read-only collection type. Public add,
 * insert, remove and clear calls are passed to the base class's List methods. The insert and
 * remove completion hooks turn each change into an internal ToolWindowAdded or ToolWindowRemoved
 * event, and SetChildIndex reports reorders. AsReadOnly copies the current contents into a
 * separate read-only collection.
 */
namespace Xceed.DockingWindows
{
    public class ToolWindowCollection : ReadOnlyToolWindowCollection
    {
        public void RemoveAt( int index )
        {
            this.ListRemoveAt( index );
        }

        public void Insert( int index, ToolWindow toolWindow )
        {
            this.ListInsert( index, toolWindow );
        }

        public void Remove( ToolWindow toolWindow )
        {
            this.ListRemove( toolWindow );
        }

        public void Clear()
        {
            this.ListClear();
        }

        public int Add( ToolWindow toolWindow )
        {
            return this.ListAdd( toolWindow );
        }

        /// <summary>
        /// Overridden to false so the list reports itself as growable; IsReadOnly below likewise
        /// reports false so it reads as writable.
        /// </summary>
        public override bool IsFixedSize
        {
            get
            {
                return false;
            }
        }

        public override bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The base hook runs first, then ToolWindowAdded is raised only if a handler is attached;
        /// value must be a ToolWindow or the cast throws.
        /// </summary>
        protected override void OnInsertComplete( int index, object value )
        {
            base.OnInsertComplete( index, value );

            ToolWindow toolWindow = ( ToolWindow )value;

            if( this.ToolWindowAdded != null )
            {
                this.ToolWindowAdded( this, new ToolWindowEventArgs( toolWindow ) );
            }
        }

        /// <summary>
        /// Unlike insertion, ToolWindowRemoved is raised before the base hook runs, so subscribers
        /// are notified ahead of the base class's own removal handling.
        /// </summary>
        protected override void OnRemoveComplete( int index, object value )
        {
            ToolWindow toolWindow = ( ToolWindow )value;

            if( this.ToolWindowRemoved != null )
            {
                this.ToolWindowRemoved( this, new ToolWindowEventArgs( toolWindow ) );
            }

            base.OnRemoveComplete( index, value );
        }

        internal ToolWindowCollection() : base()
        {
        }

        /// <summary>
        /// Builds a new read-only collection on every get, so a copy already taken does not follow
        /// later changes; for example, a window removed afterward stays in that copy.
        /// </summary>
        internal ReadOnlyToolWindowCollection AsReadOnly
        {
            get
            {
                ReadOnlyToolWindowCollection readOnlyList = new ReadOnlyToolWindowCollection();

                foreach( ToolWindow toolWindow in this )
                {
                    readOnlyList.InternalAdd( toolWindow );
                }

                return readOnlyList;
            }
        }

        /// <summary>
        /// ToolWindowOrderChanged fires only when ArraySetChildIndex returns true, so a move it
        /// rejects raises no event.
        /// </summary>
        internal void SetChildIndex( ToolWindow child, int newIndex )
        {
            bool success = this.ArraySetChildIndex( child, newIndex );

            if( success && this.ToolWindowOrderChanged != null )
            {
                this.ToolWindowOrderChanged( this, new ToolWindowEventArgs( child ) );
            }
        }

        internal event ToolWindowEventHandler ToolWindowAdded;
        internal event ToolWindowEventHandler ToolWindowRemoved;
        internal event ToolWindowEventHandler ToolWindowOrderChanged;
    }

    /// <summary>
    /// Carries the single ToolWindow affected by an add, remove or reorder notification.
    /// </summary>
    internal class ToolWindowEventArgs : System.EventArgs
    {
        private ToolWindow m_toolWindow;

        public ToolWindowEventArgs( ToolWindow toolWindow )
        {
            m_toolWindow = toolWindow;
        }

        public ToolWindow ToolWindow
        {
            get
            {
                return m_toolWindow;
            }
        }
    }
}
