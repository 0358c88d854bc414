/*
 * Provides four small containers: a doubly linked string list with a cached cursor, an
 * array-backed string stack, and two trees whose children sit in array-backed node collections,
 * one tree holding strings and one holding objects. The list reaches an index by walking from
 * whichever of the cursor, head or tail is nearest, and First, Last, Next and Previous move that
 * same cursor, so inserts and removals reset it. The array containers double their capacity, or
 * add GrowCapacity when it is set, before writing past the end. Tree collections set each added
 * child's Parent to their owning node, and Scan walks those children level by level.
 */
using System;

namespace Xceed.Pdf.Utils.Collections
{
	/// <summary>
	/// m_item and m_index must describe the same position, so any change that shifts positions
	/// clears them.
	/// </summary>
	internal class StringList
	{
		private int m_size;
		private StringList.DataItem m_head;
		private StringList.DataItem m_tail;
		/// <summary>
		/// Cursor node shared by indexed access and by First, Last, Next and Previous; null means
		/// no cached position.
		/// </summary>
		private StringList.DataItem m_item;
		private int m_index;

		internal StringList()
		{
			m_size = 0;
			
			m_head = null;
			m_tail = null;
			
			m_item = null;
			m_index = 0;
		}
		
		/// <summary>
		/// List node linking to its neighbours; the head keeps a null Prev and the tail a null
		/// Next.
		/// </summary>
		private class DataItem
		{
			private string m_value;
			private StringList.DataItem m_next;
			private StringList.DataItem m_prev;

			internal DataItem() :
				this( null )
			{
			}
			
			internal DataItem( string value )
			{
				m_value = value;
				
				m_next = null;
				m_prev = null;
			}
			
			internal string Value
			{
				get
				{
					return m_value;
				}
				set
				{
					m_value = value;
				}
			}
			
			internal StringList.DataItem Next
			{
				get
				{
					return m_next;
				}
				set
				{
					m_next = value;
				}
			}
			
			internal StringList.DataItem Prev
			{
				get
				{
					return m_prev;
				}
				set
				{
					m_prev = value;
				}
			}
		}
		
		/// <summary>
		/// Picks the closest starting node and walks to index. The cursor is taken outright when
		/// fewer than 5 steps away; otherwise the head is tried, and taken outright if under 5
		/// steps away, and then the tail. Example with 100 items, cursor at 40, index 90: the
		/// cursor is 50 away, the head 90 and the tail 9, so the walk starts at the tail and steps
		/// back 9 times.
		/// </summary>
		private StringList.DataItem InternalItem( int index )
		{
			int best = 0;
			// With no cursor, max starts at m_size, so any head or tail distance below the list
			// length wins.
			int max = m_size;
			
			int bestIndex = 0;
			StringList.DataItem bestItem = null;
			
			int threshold = 5;
			
			bool bMust = false;
			
			bool bForward = true;
			
			if ( m_item != null )
			{
				int diff = index - m_index;
				best = System.Math.Abs( diff );
				max = best;
				
				bestIndex = m_index;
				bestItem = m_item;
				
				if ( diff < 0 )
				    bForward = false;
				
				if ( max < threshold )
					bMust = true;
			}
			
			if ( bMust == false )
			{
				best = System.Math.Abs( index );
				if ( max > best )
				{
					max = best;
					bestIndex = 0;
					bestItem = m_head;
					bForward = true;
					
					if ( max < threshold )
						bMust = true;
				}
			}
			
			if ( bMust == false )
			{		
				best = System.Math.Abs( index - ( m_size - 1 ) );
				if ( max > best )
				{
					max = best;
					bestIndex = m_size - 1;
					bestItem = m_tail;
					bForward = false;
				}
			}
			
			int scanIndex = -1;
			if ( bForward == true )
			{
				scanIndex = bestIndex;
				// Stopping at m_size lets an index past the end end the walk instead of following
				// null links.
				while ( ( scanIndex < index ) && ( scanIndex < m_size ) )
				{
					// Running off the chain before reaching index means the index is out of range.
					if ( bestItem != null )
						bestItem = bestItem.Next;
					else
						return null;
						
					scanIndex++;
				}
			}
			else
			{
				scanIndex = bestIndex;
				while ( ( scanIndex > index ) && ( scanIndex >= 0 ) )
				{
					if ( bestItem != null )
						bestItem = bestItem.Prev;
					else
						return null;
						
					scanIndex--;
				}
			}
			
			// The cursor moves only when the walk lands exactly on index; callers treat a null
			// result as out of range.
			if ( scanIndex == index )
			{
				m_item	= bestItem;
				m_index = index;
				return bestItem;
			}
			
			return null;
		}
		
		/// <summary>
		/// Linear search from the head for the first node whose value equals value; value must be
		/// non-null because Equals is called on it.
		/// </summary>
		private StringList.DataItem InternalItem( string value )
		{
			StringList.DataItem item = m_head;
			while ( item != null )
				if ( value.Equals( item.Value  ) == true )
					return item;
				else
					item = item.Next;
			
			return null;
		}
		
		
		
		internal int Size
		{
			get
			{
				return m_size;
			}
		}
		
		/// <summary>
		/// Out-of-range reads return null and out-of-range writes are ignored, since both rely on
		/// InternalItem returning null; a successful access also moves the cursor to index.
		/// </summary>
		internal string this[int index]
		{		
			get
			{
				StringList.DataItem item = InternalItem( index );
				if ( item != null )
					return item.Value;
				
				return null;
			}
			set
			{
				StringList.DataItem item = InternalItem( index );
				if ( item != null )
					item.Value = value;
			}
		}
		
		/// <summary>
		/// Places the cursor at the head so Next can walk forward; returns null on an empty list.
		/// </summary>
		internal string First()
		{
			if ( m_head != null )
			{
				m_item	= m_head;
				m_index = 0;
				return m_head.Value;
			}
			
			return null;
		}
		
		/// <summary>
		/// Places the cursor at the tail so Previous can walk backward.
		/// </summary>
		internal string Last()
		{
			if ( m_tail != null )
			{
				m_item	= m_tail;
				m_index = m_size - 1;
				return m_tail.Value;
			}
			
			return null;
		}
		
		internal string Current()
		{
			if ( m_item != null )
				return m_item.Value;
				
			return null;
		}
		
		/// <summary>
		/// After stepping past the tail the cursor becomes null, so later Next or Previous calls
		/// return null until First or Last set it again; m_index still advances, but InternalItem
		/// ignores it while the cursor is null.
		/// </summary>
		internal string Next()
		{
			if ( m_item != null )
			{
				m_item = m_item.Next;
				m_index++;
			}
			
			if ( m_item != null )
				return m_item.Value;
			
			return null;
		}
		
		internal string Previous()
		{
			if ( m_item != null )
			{
				m_item = m_item.Prev;
				m_index--;
			}
			
			if ( m_item != null )
				return m_item.Value;
			
			return null;
		}
		
		/// <summary>
		/// value must not be null, since Equals is invoked on it; stored null entries never match.
		/// </summary>
		internal bool Contains( string value )
		{
			StringList.DataItem item = m_head;
			while ( item != null )
			{
				if ( value.Equals( item.Value  ) == true )
					return true;
				
				item = item.Next;
			}
			
			return false;
		}
		
		/// <summary>
		/// Returns the position of the first equal entry, or -1, by a linear scan that does not
		/// touch the cursor.
		/// </summary>
		internal int IndexOf( string value )
		{
			int index = 0;
			StringList.DataItem item = m_head;
			while ( item != null )
			{
				if ( value.Equals( item.Value  ) == true )
					return index;
				
				item = item.Next;
				index++;
			}
			
			return -1;
		}
		
		/// <summary>
		/// Appends after the tail without walking, and leaves the cursor valid because no existing
		/// index changes; returns the new item's index.
		/// </summary>
		internal int Add( string value )
		{
			StringList.DataItem item = new StringList.DataItem( value );
			
			if ( m_size == 0 )
			{
				m_head = item;
				m_tail = item;
			}
			else
			{
				m_tail.Next = item;
				item.Prev = m_tail;

				m_tail = item;	
			}
			
			m_size++;
			
			return ( m_size - 1 );
		}
		
		/// <summary>
		/// Links the new node before the item now at index, so the new value takes that index.
		/// Example: inserting X at 1 into A, B, C gives A, X, B, C. A negative index, or one at or
		/// past Size, makes InternalItem return null, and the value is appended instead.
		/// </summary>
		internal void Insert( string value, int index )
		{
			StringList.DataItem item = InternalItem( index );
			if ( item != null )
			{
				StringList.DataItem prevItem = item.Prev;
				StringList.DataItem insertItem = new StringList.DataItem( value );
				
				insertItem.Prev = prevItem;
				insertItem.Next = item;

				if ( prevItem != null )
					prevItem.Next = insertItem;

				item.Prev = insertItem;


				// Only index 0 has no predecessor, so only then does the head change; the tail
				// never changes because the new node always precedes an existing one.
				if ( index == 0 )
					m_head = insertItem;

				// Every later item's index grows by one, so a cached cursor index would no longer
				// match its node.
				m_size++;
                // Disable cache
                m_item = null;
                m_index = 0;
			}
			else
			{
				Add( value );
			}
		}
		
		/// <summary>
		/// Removes only the first equal entry; IndexOf followed by Remove(int) walks the list
		/// twice.
		/// </summary>
		internal void Remove( string value )
		{
			int index = IndexOf( value );
			if ( index != -1 )
				Remove( index );
		}

		/// <summary>
		/// Unlinks the node at index; an out-of-range index changes nothing.
		/// </summary>
		internal void Remove( int index )
		{
			StringList.DataItem item = InternalItem( index );
			if ( item != null )
			{
				StringList.DataItem prevItem = item.Prev;
				StringList.DataItem nextItem = item.Next;
				
				if ( prevItem != null )
					prevItem.Next = nextItem;

				if ( nextItem != null )
					nextItem.Prev = prevItem;

				// Head and tail are fixed by position rather than by null neighbours; for a single
				// item both apply, and the size-zero check below clears them again.
				if ( index == 0 )
					m_head = nextItem;

				if ( index == ( m_size - 1 ) )
					m_tail = prevItem;

				m_size--;
                // Disable cache
                m_item = null;
                m_index = 0;
				
				if ( m_size == 0 )
				{
					m_head = null;
					m_tail = null;
				}
			}
		}
		
		/// <summary>
		/// Removes index 0; on an empty list nothing is found and nothing changes.
		/// </summary>
		internal void RemoveFist()
		{
			Remove( 0 );
		}
		
		internal void RemoveLast()
		{
			// On an empty list this asks for index -1, which InternalItem does not find, so
			// nothing changes.
			Remove( m_size - 1 );
		}
		
		/// <summary>
		/// Dropping head and tail releases the whole chain at once; nodes are not unlinked one by
		/// one.
		/// </summary>
		internal void Clear()
		{
			m_head = null;
			m_tail = null;
			m_size = 0;

            // Disable cache
            m_item = null;
            m_index = 0;
		}
	}
    /// <summary>
    /// Array-backed LIFO of strings: Push writes at m_size and Pop reads from m_size - 1.
    /// </summary>
    internal class StringStack
    {
        private string [] m_buffer;
        private int m_size;
        private int m_capacity;
        private int m_growCapacity;

        internal StringStack()
            : this( 10 )
        {

        }

        internal StringStack( int capacity )
        {
            m_capacity = capacity;
            m_growCapacity = 0;

            m_buffer = new string[ capacity ];

            m_size = 0;
        }

        internal string [] Buffer
        {
            get
            {
                return m_buffer;
            }
        }

        internal int Size
        {
            get
            {
                return m_size;
            }
        }

        internal int GrowCapacity
        {
            get
            {
                return m_growCapacity;
            }
            set
            {
                m_growCapacity = value;
            }
        }

        internal string this[ int index ]
        {
            get
            {
                return m_buffer[ index ];
            }
            set
            {
                m_buffer[ index ] = value;
            }
        }

        /// <summary>
        /// Example: capacity 10 grows to 20 by default, a capacity of 0 grows to 1 through
        /// Math.Max, and with GrowCapacity 4 it grows from 10 to 14.
        /// </summary>
        private void Grow()
        {
            if ( m_growCapacity == 0 )
                m_capacity += Math.Max( m_capacity, 1 );
            else
            {
                m_capacity += m_growCapacity;
            }


            string [] buffer = new string[ m_capacity ];
            for( int index = 0; index < m_size; index++ )
                buffer[ index ] = m_buffer[ index ];

            m_buffer = buffer;
        }

        internal int Push( string value )
        {
            if ( m_size >= m_capacity )
                Grow();

            m_buffer[ m_size ] = value;
            m_size++;

            return ( m_size - 1 );
        }

        /// <summary>
        /// Returns null on an empty stack, so a null result does not tell an empty stack from a
        /// pushed null.
        /// </summary>
        internal string Pop()
        {
            if ( m_size > 0 )
            {
                m_size--;

				// Do not set Null to avoid GC.

                return m_buffer[ m_size ];
            }

            return null;
        }

        internal string Peek()
        {
            if ( m_size > 0 )
                return m_buffer[ m_size - 1 ];

            return null;
        }

        /// <summary>
        /// Resets only the count; the array keeps its references until later pushes overwrite them.
        /// </summary>
        internal void Clear()
        {
            m_size = 0;
        }
    }
	/// <summary>
	/// Only the root stores the tree reference; other nodes find it through their parents.
	/// </summary>
	internal class StringTree
	{
		private StringTree.Node m_root;

		internal StringTree()
		{
			m_root = null;
		}

		internal class Node
		{
			private StringTree m_tree;
			private StringTree.Node m_parent;
			private string m_value;
			private NodeCollection m_content;

			internal Node()
			{
				m_tree = null;
				m_parent = null;
                m_value = null;
                m_content = new NodeCollection();
                m_content.Owner = this;
            }

			/// <summary>
			/// Walks up the Parent chain to the nearest node with an explicit tree, normally the
			/// root set through Root; a node with no such ancestor yields null.
			/// </summary>
			internal StringTree Tree
			{
				get 
				{
					if ( m_tree != null )
						return m_tree;

					if ( m_parent != null )
						return m_parent.Tree;

					return null;
				}
				set
				{
					m_tree = value;
				}
			}

			internal StringTree.Node Parent
			{
				get 
				{
					return m_parent;
				}
				set
				{
					m_parent = value;
				}
			}

			internal string Value
            {
				get 
				{
					return m_value;
				}
				set
				{
					m_value = value;
				}
			}

			internal NodeCollection Content
			{
				get 
				{
					return m_content;
				}
			}

			internal bool IsRoot()
			{
				if ( m_parent == null )
					return true;

				return false;
			}

			internal bool IsLeaf()
			{
				if ( m_content.Size == 0 )
					return true;

				return false;
			}
		}
		
		/// <summary>
		/// Child list of a node. Adding, inserting or assigning through the indexer sets the
		/// child's Parent to m_owner, so a node's Parent follows the collection it was last placed
		/// in.
		/// </summary>
		internal class NodeCollection
		{
			private StringTree.Node m_owner;
			private StringTree.Node[] m_buffer;
			private int m_size;
			private int m_capacity;
			private int m_growCapacity;

			internal NodeCollection() : this( 10 )
			{
			}

			internal NodeCollection( int capacity )
			{
                m_owner = null;
                m_capacity = capacity;
                m_growCapacity = 0;

				m_buffer = new StringTree.Node[ capacity ];

				m_size = 0;
			}

			internal StringTree.Node Owner
			{
				get
				{
					return m_owner;
				}
				set
				{
					m_owner = value;
				}
			}

			internal StringTree.Node[] Buffer
			{
				get
				{
					return m_buffer;
				}
			}
        	
			internal int Size
			{
				get
				{
					return m_size;
				}
			}

			internal int GrowCapacity
			{
				get
				{
					return m_growCapacity;
				}
				set
				{
					m_growCapacity = value;
				}
			}

            internal StringTree.Node this[int index]
            {
				get 
				{
					return m_buffer[ index ];
				}
				set 
				{
					value.Parent = m_owner;
					m_buffer[ index ] = value;
				}
			}

			private void Grow()
			{
				if ( m_growCapacity == 0 )
					m_capacity += Math.Max( m_capacity, 1 );
				else
				{
					m_capacity += m_growCapacity;
				}


				StringTree.Node[] buffer = new StringTree.Node[ m_capacity ];
				for( int index = 0; index < m_size; index++ )
					buffer[ index ] = m_buffer[ index ];

				m_buffer = buffer;
			}

			/// <summary>
			/// Copies from the end backwards so no item is overwritten before it moves; the caller
			/// must have grown the buffer to hold m_size + shift. Example: size 3, ShiftRight(1, 2)
			/// moves slot 2 to 4 and slot 1 to 3, leaving slots 1 and 2 null and size 5.
			/// </summary>
			private void ShiftRight( int index, int shift )
			{
				int count = 0;
				while ( ( m_size - count ) > index )
				{
					count++;
					m_buffer[ m_size + shift - count ] = m_buffer[ m_size - count ];
					m_buffer[ m_size - count ] = null;
				}

				m_size += shift;
			}

			/// <summary>
			/// Pulls items from index down to index - shift and sets size to the items kept.
			/// Example: size 5, Remove(1) calls ShiftLeft(2, 1), copying slots 2..4 into 1..3,
			/// counting 3 copies and giving size 2 - 1 + 3 = 4.
			/// </summary>
			private void ShiftLeft( int index, int shift )
			{
				int write = index - shift;
				int read = index;
				
				int scan = write;
				int valid = 0;
				while( scan < m_size )
				{
					if ( ( write < m_size ) && ( write >= 0 )
						&& ( read < m_size ) && ( read >= 0 ) )
					{
						m_buffer[ write ] = m_buffer[ read ];
						valid++;
					}

					write++;
					read++;
					scan++;
				}

				m_size = index - shift + valid;
				if ( m_size < 0 )
					m_size = 0;
			}
			
			internal int Add( StringTree.Node value )
			{
				if ( m_size >= m_capacity )
					Grow();

				value.Parent = m_owner;
				m_buffer[ m_size ] = value;
				m_size++;

				return ( m_size - 1 );
			}

			internal void Insert( StringTree.Node value, int index )
			{
				if ( index < m_size )
				{
					if ( m_size >= m_capacity )
						Grow();

					ShiftRight( index, 1 );

					value.Parent = m_owner;
					m_buffer[ index ] = value;
				}
				else
				{
					Add( value );
				}
			}

			internal void Remove( int index )
			{
				ShiftLeft( index + 1, 1 );
			}

			internal void Remove( int index, int count )
			{
				ShiftLeft( index + count, count );
			}

			internal void Clear()
			{
				// Set all item to null to release memeory Garbage collection
				for( int index = 0; index < m_size; index++ )
					m_buffer[ index ] = null;

				m_size = 0;
			}
		}

		internal StringTree.Node Root
		{
			get 
			{
				return m_root;
			}
			// Storing the tree on the root lets every attached descendant reach it through
			// Node.Tree.
			set 
			{
				m_root = value;
                if( m_root != null )
                    m_root.Tree = this;
			}
		}

		/// <summary>
		/// Returns the nodes exactly level steps below the root, breadth first in child order;
		/// level 0 gives the root alone. Example: root with children A and B, and C under A:
		/// Scan(1) gives A, B; Scan(2) gives C; Scan(3) gives an empty collection because the loop
		/// stops once a level has no nodes.
		/// </summary>
		internal StringTree.NodeCollection Scan( int level )
		{
			StringTree.NodeCollection outCollection = new StringTree.NodeCollection();
			StringTree.NodeCollection workCollection = new StringTree.NodeCollection();
			// Add sets Parent to the collection's owner, which is null for these scratch
			// collections. Gathered children below get their Parent restored after Add.
			workCollection.Add( m_root );
				
			for (int scan = 0; scan < level; scan++)
			{
				int scanItem = 0;
				int size = workCollection.Size;
				if (size == 0)
					break;

				while ( scanItem < size )
				{
					StringTree.NodeCollection content = workCollection[ scanItem ].Content;

					for (int scanContent = 0, sizeContent = content.Size; scanContent < sizeContent; scanContent++)
					{
						outCollection.Add( content[ scanContent ] );
						content[ scanContent ].Parent = content.Owner;
					}

					scanItem++;
				}

				// The gathered level becomes the input of the next pass, and a fresh collection
				// collects the level after it.
				workCollection = outCollection;
				outCollection = new StringTree.NodeCollection();
			}

			outCollection = workCollection;

			return outCollection;
		}
	}
    /// <summary>
    /// Same structure as StringTree, but each node holds an object value; nodes of one tree class
    /// cannot be placed in the other.
    /// </summary>
    internal class Tree
    {
        private Tree.Node m_root;

        internal Tree()
        {
            m_root = null;
        }

        internal class Node
        {
            private Tree m_tree;
            private Tree.Node m_parent;
            private object m_value;
            private NodeCollection m_content;

            internal Node()
            {
                m_tree = null;
                m_parent = null;
                m_value = null;
                m_content = new NodeCollection();
                m_content.Owner = this;
            }

            internal Tree Tree
            {
                get
                {
                    if (m_tree != null)
                        return m_tree;

                    if (m_parent != null)
                        return m_parent.Tree;

                    return null;
                }
                set
                {
                    m_tree = value;
                }
            }

            internal Tree.Node Parent
            {
                get
                {
                    return m_parent;
                }
                set
                {
                    m_parent = value;
                }
            }

            internal object Value
            {
                get
                {
                    return m_value;
                }
                set
                {
                    m_value = value;
                }
            }

            internal NodeCollection Content
            {
                get
                {
                    return m_content;
                }
            }

            internal bool IsRoot()
            {
                if (m_parent == null)
                    return true;

                return false;
            }

            internal bool IsLeaf()
            {
                if (m_content.Size == 0)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Child array with the same growth, shift and Parent rules as StringTree.NodeCollection.
        /// </summary>
        internal class NodeCollection
        {
            private Tree.Node m_owner;
            private Tree.Node[] m_buffer;
            private int m_size;
            private int m_capacity;
            private int m_growCapacity;

            internal NodeCollection() : this(10)
            {
            }

            internal NodeCollection(int capacity)
            {
                m_owner = null;
                m_capacity = capacity;
                m_growCapacity = 0;

                m_buffer = new Tree.Node[capacity];

                m_size = 0;
            }

            internal Tree.Node Owner
            {
                get
                {
                    return m_owner;
                }
                set
                {
                    m_owner = value;
                }
            }

            internal Tree.Node[] Buffer
            {
                get
                {
                    return m_buffer;
                }
            }

            internal int Size
            {
                get
                {
                    return m_size;
                }
            }

            internal int GrowCapacity
            {
                get
                {
                    return m_growCapacity;
                }
                set
                {
                    m_growCapacity = value;
                }
            }

            internal Tree.Node this[int index]
            {
                get
                {
                    return m_buffer[index];
                }
                set
                {
                    value.Parent = m_owner;
                    m_buffer[index] = value;
                }
            }

            private void Grow()
            {
                if (m_growCapacity == 0)
                    m_capacity += Math.Max(m_capacity, 1);
                else
                {
                    m_capacity += m_growCapacity;
                }


                Tree.Node[] buffer = new Tree.Node[m_capacity];
                for (int index = 0; index < m_size; index++)
                    buffer[index] = m_buffer[index];

                m_buffer = buffer;
            }

            /// <summary>
            /// Requires capacity of at least m_size + shift; Insert grows once before shifting by
            /// one.
            /// </summary>
            private void ShiftRight(int index, int shift)
            {
                int count = 0;
                while ((m_size - count) > index)
                {
                    count++;
                    m_buffer[m_size + shift - count] = m_buffer[m_size - count];
                    m_buffer[m_size - count] = null;
                }

                m_size += shift;
            }

            /// <summary>
            /// The bounds test lets index + count run past the end: no items are kept and size
            /// becomes index - shift. Example: size 5, Remove(3, 4) copies nothing and leaves size
            /// 3.
            /// </summary>
            private void ShiftLeft(int index, int shift)
            {
                int write = index - shift;
                int read = index;

                int scan = write;
                int valid = 0;
                while (scan < m_size)
                {
                    if ((write < m_size) && (write >= 0)
                        && (read < m_size) && (read >= 0))
                    {
                        m_buffer[write] = m_buffer[read];
                        valid++;
                    }

                    write++;
                    read++;
                    scan++;
                }

                m_size = index - shift + valid;
                if (m_size < 0)
                    m_size = 0;
            }

            internal int Add(Tree.Node value)
            {
                if (m_size >= m_capacity)
                    Grow();

                value.Parent = m_owner;
                m_buffer[m_size] = value;
                m_size++;

                return (m_size - 1);
            }

            /// <summary>
            /// An index at or past Size appends, so the node lands at Size rather than at index.
            /// </summary>
            internal void Insert(Tree.Node value, int index)
            {
                if (index < m_size)
                {
                    if (m_size >= m_capacity)
                        Grow();

                    ShiftRight(index, 1);

                    value.Parent = m_owner;
                    m_buffer[index] = value;
                }
                else
                {
                    Add(value);
                }
            }

            internal void Remove(int index)
            {
                ShiftLeft(index + 1, 1);
            }

            internal void Remove(int index, int count)
            {
                ShiftLeft(index + count, count);
            }

            internal void Clear()
            {
                // Set all item to null to release memeory Garbage collection
                for (int index = 0; index < m_size; index++)
                    m_buffer[index] = null;

                m_size = 0;
            }
        }

        internal Tree.Node Root
        {
            get
            {
                return m_root;
            }
            set
            {
                m_root = value;
                if (m_root != null)
                    m_root.Tree = this; 
            }
        }

        /// <summary>
        /// Same level-by-level descent as StringTree.Scan; Root must be set, because Add writes
        /// Parent on the node it is given.
        /// </summary>
        internal Tree.NodeCollection Scan(int level)
        {
            Tree.NodeCollection outCollection = new Tree.NodeCollection();
            Tree.NodeCollection workCollection = new Tree.NodeCollection();
            workCollection.Add(m_root);

            for (int scan = 0; scan < level; scan++)
            {
                int scanItem = 0;
                int size = workCollection.Size;
                if (size == 0)
                    break;

                while (scanItem < size)
                {
                    Tree.NodeCollection content = workCollection[scanItem].Content;

                    for (int scanContent = 0, sizeContent = content.Size; scanContent < sizeContent; scanContent++)
                    {
                        outCollection.Add(content[scanContent]);
                        // Restores the owner that outCollection.Add replaced with the scratch
                        // collection's null owner.
                        content[scanContent].Parent = content.Owner;
                    }

                    scanItem++;
                }

                workCollection = outCollection;
                outCollection = new Tree.NodeCollection();
            }

            outCollection = workCollection;

            return outCollection;
        }
    }
}
