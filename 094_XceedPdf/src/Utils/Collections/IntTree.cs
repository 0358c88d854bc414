using System;

namespace Xceed.Pdf.Utils.Collections
{
    ///<summary>
    /// IntTree implements a tree object that can contain other tree objects.
    /// IntTree is really a bunch of other classes. Each IntTree itself is a tree
    /// with a root container for all other tree objects that will eventually be it's child.
    ///</summary>
    internal class IntTree
    {
        ///<summary>
        /// Node class is the main part of the IntTree. Each node is in fact a whole tree by itself.
        /// Each node can have a parent (being itself potentially a parent for other node) or have no
        /// parent at all, in which case it is the root node of the tree.
        ///</summary>
        internal class Node
        {
            private IntTree _tree;
            private Node _parent;
            private int _value;
            private NodeCollection _content;


            internal Node()
            {
                _tree = null;
                _parent = null;
                _value = 0;
                _content = new NodeCollection();
                // The collection must know its owner so that Add, Insert and the indexer can set
                // Parent on the children they receive.
                _content.Owner = this;
            }


            internal IntTree Tree
            {
                get 
                {
                    // If this node does not have an overloaded tree,
                    // then it has the tree of its parent. It can be
                    // null if called before the Tree has been associated
                    // with a parent.

                    if (_tree != null)
                    {
                        return _tree;
                    }
                    else
                    {
                        if (_parent != null)
                        {
                            return _parent.Tree;
                        }
                        else
                        {
                            return null;
                        }
                    }
                }
                set
                {
                    _tree = value;
                }
            }

            internal Node Parent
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

            internal int Value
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

            internal NodeCollection Content
            {
                get
                {
                    return _content;
                }
            }


            internal bool IsRoot()
            {
                // Node is the root of a tree only if it does not have a parent

                if (_parent == null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            internal bool IsLeaf()
            {
                // Node is a leaf of a tree if it does not contain any other node.

                if (_content.Size == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }


        ///<summary>
        /// NodeCollection implements a collection of Node objects. When a Node has
        /// Nodes as their content, the "content" is a NodeCollection of objects.
        ///</summary>
        internal class NodeCollection
        {
            private Node _owner;
            /// <summary>
            /// Array-backed list of child nodes. Slots 0.._size-1 are live and in order.
            /// </summary>
            private Node[] _buffer;
            private int _size;
            private int _capacity;
            private int _growCapacity;
    

            ///<summary>
            /// Constructor using all defaults values. Default capacity is very small.
            ///</summary>
            internal NodeCollection()
                :
                this(10)
            {
            }

            ///<summary>
            /// Constructor with a custom capacity.
            ///</summary>
            ///<param name="capacity">
            /// Capacity of the NodeCollection (capacity can grow as needed, it is not an upper limit).
            ///</param>
            internal NodeCollection(int capacity)
            {
                _owner = null;
                _capacity = capacity;
                _growCapacity = 0;
                _buffer = new Node[capacity];
                _size = 0;
            }
    

            ///<summary>
            /// Owner read-write property will allow you to specify the owner
            /// node of the collection.
            ///</summary>
            internal Node Owner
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
    
            ///<summary>
            /// Buffer read-only property will give you access to the buffer used to store
            /// the Node objects. Be careful, manipulating the content of the buffer can easily
            /// mess up the stack state! It does not guarantee integrity of the collection.
            ///</summary>
            internal Node[] Buffer
            {
                get
                {
                    return _buffer;
                }
            }

            ///<summary>
            /// Size read-only property will give you access to the number of
            /// Node in the collection. You must treat e this number as the number
            /// of valid element if the buffer.
            ///</summary>
            internal int Size
            {
                get
                {
                    return _size;
                }
            }

            ///<summary>
            /// GrowCapacity read-write property will allow you to setup a custom grow
            /// capacity for the collection. The collection is not limited in term of capacity.
            /// Recommanded value is between 5 and 10.
            ///</summary>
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
    

            ///<summary>
            /// Indexer lets you read and write values directly into the internal
            /// buffer. Be carefull with direct manipulations, they can mess up
            /// the stack state.
            ///</summary>
            internal Node this[int index]
            {
                get
                {
                    return _buffer[index];
                }
                set
                {
                    // Assigning through the indexer re-parents the node, but it does not change
                    // Size and does not clear the Parent of the node it replaces.
                    value.Parent = _owner;
                    _buffer[index] = value;
                }
            }


            ///<summary>
            /// Grow private member function grow the internal buffer capacity as needed.
            /// It is called only by the Add and Insert functions.
            ///</summary>
            private void Grow()
            {
                if (_growCapacity == 0)
                {
                    // Growth rule: with GrowCapacity 0 the capacity doubles, so 10 becomes 20;
                    // otherwise GrowCapacity is added.
                    _capacity += Math.Max(_capacity, 1);
                }
                else
                {
                    _capacity += _growCapacity;
                }

                Node[] newBuffer = new Node[_capacity];

                for (int i = 0; i < _size; i++)
                {
                    newBuffer[i] = _buffer[i];
                }

                _buffer = newBuffer;
            }


            ///<summary>
            /// ShiftRight private member function is used by the insert function
            /// to move data toward the right out of the way (to make room for new
            /// elements at a wanted location. This function does not manage the
            /// internal buffer size, it only takes care of the data shift.
            ///</summary>
            ///<param name="index">
            /// This in the index of the elements we want to make room for. All
            /// elements from the index to the end of the array will be shifted toward
            /// the end.
            ///</param>
            ///<param name="shift">
            /// This is the number of elements to make room for.
            ///</param>
            private void ShiftRight(int index, int shift)
            {
                int shiftIndex = 0;
                // Moves entries from the end backwards so that none is overwritten before it is
                // copied. Example: with size 4, index 1 and shift 1, the moves are 3→4, 2→3, 1→2
                // and the size becomes 5. The caller must already have room for shift more slots.
                while (_size - shiftIndex > index)
                {
                    shiftIndex++;
                    // We are shifting from the end to "size - 1" toward the end (from inclusive to inclusive)
                    _buffer[_size + shift - shiftIndex] = _buffer[_size - shiftIndex];
                    _buffer[_size - shiftIndex] = null;
                }

                _size += shift;
            }

            ///<summary>
            /// ShiftLeft private member function is used by the remove function
            /// to move data toward the left, overwriting elements to be deleted.
            /// This function does not manage the internal buffer size, it only
            /// takes care of the data shift.
            ///</summary>
            ///<param name="index">
            /// This in the index of the elements we want to remove. All
            /// elements from this index to the end of the array will be shifted toward
            /// the begining (and will overwrite the elements to remove).
            ///</param>
            ///<param name="shift">
            /// This is the number of elements to remove.
            ///</param>
            private void ShiftLeft(int index, int shift)
            {
                // index is the first entry kept after the removed run, and shift is the run
                // length. Entries from index onward move down by shift.
                int toIndex = index - shift;

                int fromIndex = index;
                int i = toIndex;
                int nbRemoved = 0;
                for ( ; i < _size; i++)
                {
                    if (toIndex >= 0 && toIndex < _size &&
                        fromIndex >= 0 && fromIndex < _size)
                    {
                        _buffer[toIndex] = _buffer[fromIndex];
                        nbRemoved++;
                    }

                    toIndex++;
                    fromIndex++;
                }

                // New size = start of the removed run + number of entries moved. Example:
                // Remove(1) on 5 items calls ShiftLeft(2,1), moves entries 2..4 to 1..3, and gives
                // 1 + 3 = 4.
                _size = index - shift + nbRemoved;

                // If the run starts below 0 and nothing can be moved, the size would come out
                // negative, so it is clamped to empty.
                if (_size < 0)
                {
                    _size = 0;
                }
            }



            ///<summary>
            /// Add member function appends a Node to the collection.
            ///</summary>
            ///<param name="value">
            /// This is the Node to add to the collection.
            ///</param>
            ///<returns>
            /// Return the index at which the Node has been added into the collection.
            ///</returns>
            internal int Add(Node value)
            {
                if (_size >= _capacity)
                {
                    Grow();
                }

                // Adding a node sets its parent to this collection's owner. A node added to a
                // second collection is re-parented, but it is not removed from the first.
                value.Parent = _owner;
                _buffer[_size] = value;
                _size++;

                return _size - 1;
            }


            ///<summary>
            /// Insert member function inserts a new Node to the collection at a specified
            /// location.
            ///</summary>
            ///<param name="index">
            /// This in the index @ which the given node has to be inserted. It has to be
            /// a valid index (GreaterOrEqual to 0 and less than the collection Size).
            ///</param>
            ///<param name="value">
            /// This the Node to insert in the collection.
            ///</param>
            internal void Insert(Node value, int index)
            {
                // An index at or past Size appends instead of inserting.
                if (index < _size)
                {
                    // Room is made before the shift, because ShiftRight writes one slot past the
                    // current end.
                    if (_size >= _capacity)
                    {
                        Grow();
                    }

                    ShiftRight(index, 1);

                    value.Parent = _owner;
                    _buffer[index] = value;
                }
                else
                {
                    Add(value);
                }
            }


            ///<summary>
            /// Remove member function removes the Node at the given index from the collection.
            ///</summary>
            ///<param name="index">
            /// This in the index of the Node to remove. It has to be
            /// a valid index (GreaterOrEqual to 0 and less than the collection Size).
            ///</param>
            internal void Remove(int index)
            {
                // ShiftLeft takes the index just after the removed run, so removing one node at
                // index i passes i + 1.
                ShiftLeft(index + 1, 1);
            }

            ///<summary>
            /// Remove member function removes as many Nodes in the collection as
            /// specified starting at a given index.
            ///</summary>
            ///<param name="index">
            /// This is the index which the Nodes will be removed from the index.
            ///</param>
            ///<param name="count">
            /// This is the number of Nodes to remove from the collection. Remove will
            /// remove not more items that exists in the source buffer.
            ///</param>
            internal void Remove(int index, int count)
            {
                // Example: on 6 items, Remove(1, 2) calls ShiftLeft(3, 2); entries 3..5 move to
                // 1..3 and the size becomes 4.
                ShiftLeft(index + count, count);
            }


            ///<summary>
            /// Clear member function allows you to clear the collection. All
            /// elements are discarded but the memory is not freed (until the
            /// NodeCollection object is released).
            ///</summary>
            internal void Clear()
            {
                // For the tree structure to work properly we have to dereference
                // every node in the collection.
                for (int i = 0; i < _size; i++)
                {
                    // The slots are nulled so the collection no longer holds the removed nodes.
                    // Their Parent links are left as they were.
                    _buffer[i] = null;
                }

                _size = 0;
            }
        }


        private Node _root;


        ///<summary>
        /// Constructor only initialize the object without setting up a root node.
        /// The root node will be created later when the tree is loaded.
        ///</summary>
        internal IntTree()
        {
            _root = null;
        }


        ///<summary>
        /// Root property read and write access to the Node that is the root of the tree structure.
        /// No traversal of the tree is done when you change the root node, it is up to you to make sure
        /// that the root node is the actual root node and that you have already cleaned the previous
        /// root node data.
        ///</summary>
        internal Node Root
        {
            get
            {
                return _root;
            }
            set
            {
                _root = value;
                if (_root != null)
                {
                    // Setting the root stamps this tree on it. Every descendant then reaches the
                    // tree through its Parent links.
                    _root.Tree = this;
                }
            }
        }


        ///<summary>
        /// Scan member function allows you to do a level based scan of the nodes of the
        /// tree instead of a simple linear scan. This allow you to and the nodes of the
        /// tree in level, based on the level specified. Each returned node will have
        /// as many parents as needed until the root node of the tree.
        ///</summary>
        internal NodeCollection Scan(int level)
        {
            // Breadth-wise walk: each pass replaces the current set with all children of that set.
            // Level 0 returns a collection holding just the root, and level 2 returns the
            // grandchildren.
            NodeCollection results = new NodeCollection();
            NodeCollection current = new NodeCollection();

            // With no root set, this adds a null entry, and any level above 0 will fail when it
            // reads that entry's Content.
            current.Add(_root);

            for (int i = 0; i < level; i++)
            {
                int curIndex = 0;
                int curEndIndex = current.Size;

                // When a level has no nodes, the deeper levels are empty too, so the loop stops
                // early and returns the empty set.
                if (curEndIndex == 0)
                {
                    break;
                }

                for ( ; curIndex < curEndIndex; curIndex++)
                {
                    NodeCollection levelNodes = current[curIndex].Content;

                    int levelNodesSize = levelNodes.Size;
                    for (int levelNodesIndex = 0; levelNodesIndex < levelNodesSize; levelNodesIndex++)
                    {
                        Node scanned = levelNodes[levelNodesIndex];
                        Node scannedParent = scanned.Parent;
                        results.Add(scanned);
                        scanned.Parent = scannedParent;
                    }
                }

                // Results become the next level's input, and a fresh collection collects the
                // following level.
                current = results;
                results = new NodeCollection();
            }

            results = current;


            return results;
        }
    }
}
