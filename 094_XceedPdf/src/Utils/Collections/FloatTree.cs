namespace Xceed.Pdf.Utils.Collections {
	/// <summary>
	/// This class implements a simple tree of floats.
	/// </summary>
	internal class FloatTree {

		/// <summary>
		/// The tree node class.
		/// </summary>
		internal class Node {
			/// <summary>
			/// _tree is set only on a node assigned as Root. Other nodes find their tree through
			/// their parents.
			/// </summary>
			private FloatTree 		_tree;
			private FloatTree.Node 			_parent;
			private float 						_value;
			private FloatTree.NodeCollection 	_content;

			internal Node() {
				_tree 	 = null;
				_parent  = null;
				_value   = 0.0f;
				_content = new FloatTree.NodeCollection();
				_content.Owner = this;
			}

			/// <summary>
			/// Returns the node's tree.
			/// </summary>
			/// <returns>The tree.</returns>
			internal FloatTree Tree {
				// Walks up the parent chain, so the cost grows with the node's depth.
				get{ 
					if ( _tree != null ) {
						return _tree;
					}
					if ( _parent != null ) {
						return _parent.Tree;
					}
					return null;
				}
				set{ _tree = value; }
			}

			/// <summary>
			/// Returns the node's parent.
			/// </summary>
			/// <returns>The parent (or null).</returns>
			internal FloatTree.Node Parent {
				get{ return _parent; }
				set{ _parent = value; }
			}

			/// <summary>
			/// Returns the node's float value.
			/// </summary>
			/// <returns>The float value.</returns>
			internal float Value {
				get{ return _value; }
				set{ _value = value; }
			}

			/// <summary>
			/// Returns the node's content (children).
			/// </summary>
			/// <returns>The node's children.</returns>
			internal FloatTree.NodeCollection Content {
				get{ return _content; }
			}

			/// <summary>
			/// Checks if the node is the root of the tree.
			/// </summary>
			/// <returns>True if the node is the tree's root, false otherwise.</returns>
			internal bool IsRoot() {
				// A node that was never added to a collection also counts as a root.
				if ( _parent == null ) {
					return true;
				}
				return false;
			}

			/// <summary>
			/// Checks if the node is a leaf of the tree.
			/// </summary>
			/// <returns>True if the node is a tree's leaf, false otherwise.</returns>
			internal bool IsLeaf() {
				if ( _content.Size == 0 ) {
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// The node collection storage class.
		/// </summary>
		internal class NodeCollection {
			/// <summary>
			/// Owner is set by the Node constructor. Add, Insert and the indexer setter set each
			/// stored node's Parent to Owner. They do not remove the node from any other
			/// collection.
			/// </summary>
			private FloatTree.Node	 _owner;
			private FloatTree.Node[] _buffer;
			private int 		_size;
			private int 		_capacity;
			private int 		_growCapacity;

			/// <summary>
			/// Creates an empty NodeCollection container with
			/// a default capacity of 10.
			/// </summary>
			internal NodeCollection() : this( 10 ) {
			}

			/// <summary>
			/// Creates an empty NodeCollection container with
			/// a specific capacity.
			/// </summary>
			/// <param name="capacity">The container capacity.</param>
			internal NodeCollection( int capacity ) {
				_owner = null;
				_capacity = capacity;
				_growCapacity = 0;
				_buffer = new FloatTree.Node[capacity];
				_size = 0;
			}

			/// <summary>
			/// Returns the collection's owner node.
			/// </summary>
			/// <returns>The owner node.</returns>
			internal FloatTree.Node Owner {
				get{ return _owner; }
				set{ _owner = value; }
			}
			/// <summary>
			/// Returns the buffer allocated as the data container. Direct access to
			/// the data container can be faster than using the indexer.
			/// </summary>
			/// <returns>The data container.</returns>
			internal FloatTree.Node[] Buffer {
				get{ return _buffer; }
			}

			/// <summary>
			/// Returns the number elements containted in the NodeCollection.
			/// </summary>
			/// <returns>Number of elements.</returns>
			internal int Size {
				get{ return _size; }
			}

			/// <summary>
			/// Gets or sets the growth rate of the NodeCollection (i.e. the number
			/// of elements by which the NodeCollection is grown when the NodeCollection is
			/// full. If the value is 0, then the NodeCollection is incremented by a factor
			/// of 2 each time it is full. The default grow capacity is 0.
			/// </summary>
			internal int GrowCapacity {
				get{ return _growCapacity; }
				set{ _growCapacity = value; }
			}
			/// <summary>
			/// Gets or sets an element at a specific position. This is the fastest
			/// way to access the elements.
			/// </summary>
			/// <param name="index">The index of the element.</param>
			/// <returns>The element at the specified position.</returns>
			internal FloatTree.Node this[int index] {
				get{ return _buffer[index]; }
				set{ value.Parent = _owner; _buffer[index] = value; }
			}

			private void Grow() {
				if ( _growCapacity == 0 ) {
					_capacity = System.Math.Max( _capacity * 2, 1 );
				} else {
					_capacity = _capacity + _growCapacity;
				}
				//create a new buffer
				FloatTree.Node[] new_buffer = new FloatTree.Node[_capacity];
				//copy
				for ( int i = 0; i < _size; i++ ) {
					new_buffer[i] = _buffer[i];
				}
				//replace old buffer now
				_buffer = new_buffer;
			}

			/// <summary>
			/// Moves the slots from index to _size up by shift and clears the vacated slots. The
			/// caller must ensure capacity is at least _size + shift. Example: size 3, index 1,
			/// shift 1 moves slots 1 and 2 to 2 and 3, giving size 4.
			/// </summary>
			private void ShiftRight( int index, int shift ) {
				int i = 0;
				while ( _size - i > index ) {
					i++;
					_buffer[_size + shift - i] = _buffer[_size - i];
					_buffer[_size - i] = default(FloatTree.Node);
				}
				_size += shift;
			}
			/// <summary>
			/// Moves the slots from index onward down to index - shift. The size becomes index -
			/// shift plus the number of slots moved. Example: size 5 and Remove(1) calls
			/// ShiftLeft(2, 1), copying slots 2..4 to 1..3, so size = 1 + 3 = 4. The old last slot
			/// keeps its reference.
			/// </summary>
			private void ShiftLeft( int index, int shift ) {
				int j = index - shift;
				int k = index;
				int i = j;
				int count = 0;
				while ( i < _size ) {
					if ( j >= 0 && j < _size ){
						if ( k >= 0 && k < _size ) {
							_buffer[j] = _buffer[k];
							count++;
						}
					}
					j++;
					k++;
					i++;
				}
				_size = index - shift + count;
				if ( _size < 0 ) {
					_size = 0;
				}
			}

			/// <summary>
			/// Adds an element at the end of the NodeCollection.
			/// </summary>
			/// <param name="value">The element to add.</param>
			/// <returns>The position of the added element.</returns>
			internal int Add( FloatTree.Node value ) {
				if ( _size >= _capacity ) {
					this.Grow();
				}
				value.Parent = _owner;
				_buffer[_size] = value;
				_size++;
				return _size - 1;
			}

			/// <summary>
			/// Adds an element or inserts at a specific position.
			/// </summary>
			/// <param name="value">The element to add or insert.</param>
			/// <param name="index">The position where the element is to be added or inserted.</param>
			internal void Insert( FloatTree.Node value, int index ) {
				// Grows before shifting, because ShiftRight writes to slot _size.
				if ( index < _size ) {
					if ( _size >= _capacity ) {
						this.Grow();
					}
					this.ShiftRight( index, 1 );
					value.Parent = _owner;
					_buffer[index] = value;
				} else { //the index is out of bounds, so add the element at the end
					this.Add( value );
				}
			}

			/// <summary>
			/// Removes an element at a specific position.
			/// </summary>
			/// <param name="index">The index of the element to remove.</param>
			internal void Remove( int index ) {
				//the element is located between 0 and size - 1. Beware
				//that if we removed an element at the max index, nothing
				//really need to be done, because that element is automatically
				//removed by the fact the the size is one less after the removal.
				this.ShiftLeft( index + 1, 1 );
			}

			/// <summary>
			/// Removes a number of elements starting at a specific position.
			/// </summary>
			/// <param name="index">The starting index.</param>
			/// <param name="count">The number of elements to remove.</param>
			internal void Remove( int index, int count ) {
				// Example: size 6 and Remove(1, 2) calls ShiftLeft(3, 2), copying slots 3..5 to
				// 1..3, so size = 1 + 3 = 4.
				this.ShiftLeft( index + count, count );
			}

			/// <summary>
			/// Removes all elements from the NodeCollection.
			/// </summary>
			internal void Clear() {
				//to have the objects garbage collected faster, we
				//dereference them explicitely instead of just setting
				//the size to 0.
				for ( int i = 0; i < _size; i++ ) {
					_buffer[i] = default(FloatTree.Node);
				}
				_size = 0;
			}
		}

		private FloatTree.Node _root;

		internal FloatTree() {
			_root = null;
		}

		/// <summary>
		/// Gets or sets the tree root.
		/// </summary>
		/// <returns>The root if available, null otherwise.</returns>
		internal FloatTree.Node Root {
			get{ return _root; }
			set{ 
				_root = value;
				if ( _root != null ) {
					_root.Tree = this;
				}
			}
		}

		/// <summary>
		/// Returns all nodes at a specific level.
		/// </summary>
		/// <param name="level">The level to scan.</param>
		/// <returns>A NodeCollection container with the nodes at that level.</returns>
		internal FloatTree.NodeCollection Scan( int level ) {
			// Level 0 returns a collection holding only the root. A level deeper than the tree
			// returns an empty collection. These temporary collections have a null Owner, and Add
			// assigns that Owner to each collected node's Parent, so each child's Parent is then
			// set back to the Owner of the collection it came from.
			FloatTree.NodeCollection current_content = new FloatTree.NodeCollection();
			FloatTree.NodeCollection next_content = new FloatTree.NodeCollection();
			next_content.Add( _root );
			for ( int i = 0; i < level; i++ ) {
				for ( int j = 0, size = next_content.Size; j  < size; j++ ) {
					FloatTree.NodeCollection children = next_content[j].Content;
					for ( int k = 0, size_k = children.Size; k < size_k; k++ ) {
						current_content.Add( children[k] );
						children[k].Parent = children.Owner;
					}
				}
				// Each pass replaces the frontier with the children of all nodes at the previous
				// level.
				next_content = current_content;
				current_content = new FloatTree.NodeCollection();
			}
			current_content = next_content;
			return current_content;
		}
	}
}
