/*
 * Builds a tree of byte-valued nodes in which each Node owns a NodeCollection of children whose
 * Owner is that node. Adding or setting a child through the collection makes the owner its Parent.
 * A node finds its ByteTree by following Parent links up to a node holding the tree reference,
 * which the Root setter assigns. Scan collects every node at one depth, breadth-first, and
 * restores each child's Parent along the way. NodeCollection keeps children in an array that grows
 * by doubling or by GrowCapacity and shifts entries for insertion and removal.
 */
using System;

namespace Xceed.Pdf.Utils.Collections
{
    internal class ByteTree
    {
        private ByteTree.Node _root;


        internal ByteTree()
        {
            _root = null;
        }

        internal ByteTree.Node Root
        {
            get
            {
                return _root;
            }
            set
            {
                _root = value;
                if (_root != null)
                    _root.Tree = this;
            }
        }


        /// <summary>
        /// Depth 0 gives a collection holding only the root, depth 1 its children, and so on; a
        /// depth beyond the deepest leaf gives an empty collection. Example: if the root has
        /// children A and B, and A has child C, then Scan(1) returns A and B, and Scan(2) returns
        /// C. Root must be set first, because Add assigns Parent on the node it receives.
        /// </summary>
        internal ByteTree.NodeCollection Scan(int level)
        {
            ByteTree.NodeCollection current = new ByteTree.NodeCollection();
            ByteTree.NodeCollection previous = new ByteTree.NodeCollection();
            // This collection has no Owner, so Add sets the root's Parent to null.
            previous.Add(_root);
            for (int index = 0; index < level; index++)
            {
                int index2 = 0;
                int previousSize = previous.Size;
                if (previousSize == 0)
                    break;

                while (index2 < previousSize)
                {
                    ByteTree.NodeCollection nodeContent = previous[index2].Content;
                    for (int i = 0, s = nodeContent.Size; i < s; i++)
                    {
                        current.Add(nodeContent[i]);
                        // Adding the child to the ownerless current collection cleared its Parent,
                        // so here it is set back to the node whose content it came from.
                        nodeContent[i].Parent = nodeContent.Owner;
                    }

                    index2++;
                }

                previous = current;
                current = new ByteTree.NodeCollection();
            }

            current = previous;
            return current;
        }


        internal class Node
        {
            /// <summary>
            /// Only the root gets this through ByteTree.Root; other nodes reach the tree through
            /// their parents.
            /// </summary>
            private ByteTree _tree;
            private ByteTree.Node _parent;
            private byte _value;
            private ByteTree.NodeCollection _content;


            internal Node()
            {
                _tree = null;
                _parent = null;
                _value = (byte)0;
                _content = new ByteTree.NodeCollection();
                _content.Owner = this;
            }

            /// <summary>
            /// Recurses up the Parent chain. A detached node that has no tree reference gives null.
            /// </summary>
            internal ByteTree Tree
            {
                get
                {
                    if (_tree != null)
                        return _tree;

                    if (_parent != null)
                        return _parent.Tree;

                    return null;
                }
                set
                {
                    _tree = value;
                }
            }

            internal ByteTree.Node Parent
            {
                get
                {
                    return _parent;
                }
                set
                {
                    _parent = value;
                }
            }

            internal byte Value
            {
                get
                {
                    return _value;
                }
                set
                {
                    _value = value;
                }
            }

            internal ByteTree.NodeCollection Content
            {
                get
                {
                    return _content;
                }
            }

            /// <summary>
            /// Decided only by a missing Parent, not by whether this node is the tree's Root.
            /// </summary>
            internal bool IsRoot()
            {
                if (_parent == null)
                    return true;

                return false;
            }

            internal bool IsLeaf()
            {
                if (_content.Size == 0)
                    return true;

                return false;
            }

        }  // Node


        internal class NodeCollection
        {
            private ByteTree.Node _owner;
            private ByteTree.Node[] _buffer;
            private int _size;
            private int _capacity;
            private int _growCapacity;


            internal NodeCollection()
                : this(10)
            {
            }

            internal NodeCollection(int capacity)
            {
                _owner = null;
                _capacity = capacity;
                _growCapacity = 0;
                _buffer = new ByteTree.Node[capacity];
                _size = 0;
            }

            internal ByteTree.Node Owner
            {
                get
                {
                    return _owner;
                }
                set
                {
                    _owner = value;
                }
            }

            internal ByteTree.Node[] Buffer
            {
                get
                {
                    return _buffer;
                }
            }

            internal int Size
            {
                get
                {
                    return _size;
                }
            }

            internal int GrowCapacity
            {
                get
                {
                    return _growCapacity;
                }
                set
                {
                    _growCapacity = value;
                }
            }

            internal ByteTree.Node this[int index]
            {
                get
                {
                    return _buffer[index];
                }
                set
                {
                    // Replacing a slot re-parents the incoming node, while the node it displaces
                    // keeps its Parent.
                    value.Parent = _owner;
                    _buffer[index] = value;
                }
            }

            private void Grow()
            {
                if (_growCapacity == 0)
                    _capacity += Math.Max(_capacity, 1);  	// doubles the capacity
                else
                    _capacity += _growCapacity;

                ByteTree.Node[] buffer = new ByteTree.Node[_capacity];
                for (int index = 0; index < _size; index++)
                    buffer[index] = _buffer[index];

                _buffer = buffer;
            }

            /// <summary>
            /// Moves the entries from index to the end up by shift, starting with the last one so
            /// nothing is overwritten before it is copied. The buffer needs shift free slots;
            /// Insert grows once for its single slot. Example: size 3, index 1, shift 1 copies slot
            /// 2 to 3 and slot 1 to 2, leaves slot 1 null and sets size to 4.
            /// </summary>
            private void ShiftRight(int index, int shift)
            {
                int i = 0;
                while (_size - i > index)
                {
                    i++;
                    _buffer[_size + shift - i] = _buffer[_size - i];
                    _buffer[_size - i] = null;
                }

                _size += shift;
            }

            /// <summary>
            /// Moves the entries at index and after down by shift, covering the shift entries just
            /// before index. Example: with size 5, Remove(1) calls ShiftLeft(2, 1), which copies
            /// slots 2, 3 and 4 to 1, 2 and 3; counter ends at 3, so size becomes 2 - 1 + 3 = 4.
            /// </summary>
            private void ShiftLeft(int index, int shift)
            {
                int index1 = index - shift;
                int index2 = index;
                int i = index1;
                int counter = 0;
                while (i < _size)
                {
                    // A copy is skipped when either position lies outside 0 to _size - 1, so
                    // counter counts only the entries actually moved.
                    if (((index1 >= 0) && (index1 < _size)) && ((index2 >= 0) && (index2 < _size)))
                    {
                        _buffer[index1] = _buffer[index2];
                        counter++;
                    }

                    index1++;
                    index2++;
                    i++;
                }

                _size = index - shift + counter;
                // Clamped for the case where index - shift is negative.
                if (_size < 0)
                    _size = 0;
            }

            internal int Add(ByteTree.Node value)
            {
                if (_size >= _capacity)
                    Grow();

                value.Parent = _owner;
                _buffer[_size] = value;
                _size++;
                return _size - 1;
            }

            internal void Insert(ByteTree.Node value, int index)
            {
                // An index at or past the end falls through to Add.
                if (index < _size)
                {
                    if (_size >= _capacity)
                        Grow();

                    ShiftRight(index, 1);
                    value.Parent = _owner;
                    _buffer[index] = value;
                    return;
                }

                Add(value);
            }

            internal void Remove(int index)
            {
                ShiftLeft(index + 1, 1);
            }

            internal void Remove(int index, int count)
            {
                ShiftLeft(index + count, count);
            }

            /// <summary>
            /// Each used slot is nulled so the buffer no longer references removed nodes.
            /// </summary>
            internal void Clear()
            {
                for (int index = 0; index < _size; index++)
                    _buffer[index] = null;

                _size = 0;
            }


        }  // NodeCollection

    }
}
