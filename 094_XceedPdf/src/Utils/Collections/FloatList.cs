using System;

namespace Xceed.Pdf.Utils.Collections {
	/// <summary>
	/// This class implements a doubly linked list of floats.
	/// </summary>
	internal class FloatList {
		/// <summary>
		/// Node of the doubly linked list. The head's Prev and the tail's Next are always null.
		/// </summary>
		private class DataItem {
			private float _value;
			private FloatList.DataItem _next;
			private FloatList.DataItem _prev;

			internal DataItem() : this( 0.0f )
			{
			}
			internal DataItem( float value ) {
				_value = value;
				_next  = null;
				_prev  = null;
			}

			internal float Value {
				get{ return _value; }
				set{ _value = value; }
			}
			internal FloatList.DataItem Next {
				get{ return _next; }
				set{ _next = value; }
			}
			internal FloatList.DataItem Prev {
				get{ return _prev; }
				set{ _prev = value; }
			}
		}

		private int 				_size;
		private FloatList.DataItem 	_head;
		private FloatList.DataItem 	_tail;
		/// <summary>
		/// Cursor cache. _item is the node at position _index, or null when there is no cursor.
		/// InternalItem, First, Last, Next and Previous move it. Insert and Remove reset it because
		/// positions after the change shift.
		/// </summary>
		private FloatList.DataItem  _item;
		private int 				_index;

		/// <summary>
		/// Creates an empty list.
		/// </summary>
		internal FloatList() {
			_size  = 0;
			_head  = null;
			_tail  = null;
			_item  = null;
			_index = 0;
		}

		/// <summary>
		/// Finds the node at an index by walking from the closest of the cursor, the head or the
		/// tail. If the cursor or the head is fewer than 5 steps away, the tail is not considered.
		/// Example: size 100 and cursor at 40. Index 42 walks 2 steps forward from the cursor.
		/// Index 95 walks 4 steps back from the tail. Returns null for an out-of-range index and
		/// moves the cursor only on success.
		/// </summary>
		private FloatList.DataItem InternalItem( int index ) {
			int dist 		= 0;
			int min_dist 	= _size;
			int curr_index 	= 0;
			FloatList.DataItem curr_item 	= null;
			int max_dist 	= 5;
			bool max_found 	= false;
			bool back 		= true;
			
			if ( _item != null ) {
				int dif = index - _index;
				dist = Math.Abs( dif );
				min_dist = dist;
				curr_index = _index;
				curr_item = _item;
				if ( dif < 0 ) {
					back = false;
				}
				if ( min_dist < max_dist ) {
					max_found = true;
				}
			}
			// Only reached when the cursor is missing or at least max_dist away.
			if ( ! max_found ) {
				dist = Math.Abs( index );
				if ( min_dist > dist ) {
					min_dist = dist;
					curr_index = 0;
					curr_item = _head;
					back = true;
					if ( min_dist < max_dist ) {
						max_found = true;
					}
				}
			}
			if ( ! max_found ) {
				dist = Math.Abs( index - ( _size - 1 ) );
				if ( min_dist > dist ) {
					min_dist = dist;
					curr_index = _size - 1;
					curr_item = _tail;
					back = false;
				}
			}
			// If the walk stops at a list bound before reaching the index, i differs from index
			// and null is returned.
			int i = -1;
			if ( back ) {
				for ( i = curr_index; ( i < index ) && ( i < _size ); i++ ) {
					if ( curr_item != null ) {
						curr_item = curr_item.Next;
					} else {
						return null;
					}
				}
			} else {
				for ( i = curr_index; ( i > index ) && ( i >= 0 ); i-- ) {
					if ( curr_item != null ) {
						curr_item = curr_item.Prev;
					} else {
						return null;
					}
				}
			}
			if ( i == index ) {
				_item = curr_item;
				_index = index;
				return curr_item;
			}
			return null;
		}

		/// <summary>
		/// Returns the number elements containted in the list.
		/// </summary>
		/// <returns>Number of elements.</returns>
		internal int Size {
			get{ return _size; }
		}

		/// <summary>
		/// Returns the element at a specified position into the list (not very efficient).
		/// </summary>
		/// <param name="index">The index of the element.</param>
		/// <returns>The element at the specified position.</returns>
		internal float this[int index] {
			// An out-of-range index reads as 0, which looks the same as a stored 0.
			get{
				FloatList.DataItem d = InternalItem( index );
				if ( d != null ) {
					return d.Value;
				}
				return 0.0f;
			}
			// Writing to an out-of-range index is silently ignored.
			set {
				FloatList.DataItem d = InternalItem( index );
				if ( d != null ) {
					d.Value = value;
				}
			}
		}

		/// <summary>
		/// Moves the cursor to the first element and returns it.
		/// </summary>
		/// <returns>The first element.</returns>
		internal float First() {
			if ( _head == null ) {
				return 0.0f;
			}
			_item = _head;
			_index = 0;
			return _head.Value;
		}

		/// <summary>
		/// Moves the cursor to the last element and returns it.
		/// </summary>
		/// <returns>The last element.</returns>
		internal float Last() {
			if ( _tail == null ) {
				return 0.0f;
			}
			_item = _tail;
			_index = _size - 1;
			return _tail.Value;
		}

		/// <summary>
		/// Returns the elements at the cursor position.
		/// </summary>
		/// <returns>The element at the cursor position.</returns>
		internal float Current() {
			if ( _item != null ) {
				return _item.Value;
			}
			return 0.0f;
		}

		/// <summary>
		/// Moves the cursor to the next element and returns it.
		/// </summary>
		/// <returns>The element at the new cursor position.</returns>
		internal float Next() {
			// Stepping past the tail leaves the cursor null while _index still changes. After
			// that, Current returns 0 until First or Last is called.
			if ( _item != null ) {
				_item = _item.Next;
				_index++;
			}
			if ( _item != null ) {
				return _item.Value;
			}
			return 0.0f;
		}

		/// <summary>
		/// Moves the cursor to the previous element and returns it.
		/// </summary>
		/// <returns>The element at the new cursor position.</returns>
		internal float Previous() {
			if ( _item != null ) {
				_item = _item.Prev;
				_index--;
			}
			if ( _item != null ) {
				return _item.Value;
			}
			return 0.0f;
		}

		/// <summary>
		/// Checks if an element is present into the list.
		/// </summary>
		/// <param name="value">The element to look for.</param>
		/// <returns>True if the element is present.</returns>
		internal bool Contains( float value ) {
			for ( FloatList.DataItem d = _head; d != null; d = d.Next ) {
				if ( value == d.Value ) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the index of an element into the list. 
		/// </summary>
		/// <param name="value">The element.</param>
		/// <returns>The element index.</returns>
		internal int IndexOf( float value ) {
			int i = 0;
			FloatList.DataItem d = _head;
			while ( d != null ) {
				if ( value == d.Value ) {
					return i;
				}
				d = d.Next;
				i++;
			}
			return -1;
		}

		/// <summary>
		/// Adds an element at the end of the list.
		/// </summary>
		/// <param name="value">The element to add.</param>
		/// <returns>The index of the inserted element.</returns>
		internal int Add( float value ) {
			// The cursor is left alone because the positions of existing nodes do not change.
			FloatList.DataItem new_data_item = new FloatList.DataItem( value );
			if ( _size == 0 ) { //the list is empty
				_head = new_data_item;
				_tail = new_data_item;
			} else { //there are already some items into the list
				_tail.Next = new_data_item;
				new_data_item.Prev = _tail;
				_tail = new_data_item;
			}
			_size++;
			return _size - 1;
		}

		/// <summary>
		/// Adds or inserts an element at a specific position.
		/// </summary>
		/// <param name="value">The element to add or insert.</param>
		/// <param name="index">The index where the element is to be added or inserted.</param>
		internal void Insert( float value, int index ) {
			// The new element goes before the node now at index. An index equal to or past Size
			// appends it instead.
			FloatList.DataItem curr_data_item = InternalItem( index );
			if ( curr_data_item != null ) { //insert the element
				FloatList.DataItem prev_data_item = curr_data_item.Prev;
				FloatList.DataItem new_data_item = new FloatList.DataItem( value );
				new_data_item.Prev = prev_data_item;
				new_data_item.Next = curr_data_item;
				if ( prev_data_item != null ) {
					prev_data_item.Next = new_data_item;
				}
				curr_data_item.Prev = new_data_item;
				// Only the head can change here. The tail does not, because the new node always
				// has a successor.
				if ( index == 0 ) {
					_head = new_data_item;
				}
				_size++;
				// Positions from index onward have shifted, so the cached cursor is dropped.
				_item = null;
				_index = 0;
			} else { //the index is out of bounds, just add the element.
				this.Add( value );
			}
		}

		/// <summary>
		/// Removes an element at a specific position.
		/// </summary>
		/// <param name="index">The index of the element to remove.</param>
		internal void Remove( int index ) {
			// An out-of-range index removes nothing.
			FloatList.DataItem curr_data_item = InternalItem( index );
			if ( curr_data_item != null ) {
				FloatList.DataItem prev_data_item = curr_data_item.Prev;
				FloatList.DataItem next_data_item = curr_data_item.Next;
				if ( prev_data_item != null ) {
					prev_data_item.Next = next_data_item;
				}
				if ( next_data_item != null ) {
					next_data_item.Prev = prev_data_item;
				}
				if ( index == 0 ) {
					_head = next_data_item;
				}
				// Uses the size before the decrement, so the last node is detected correctly.
				if ( index == _size - 1 ) {
					_tail = prev_data_item;
				}
				_size--;
				_item = null;
				_index = 0;
				if ( _size == 0 ) {
					_head = null;
					_tail = null;
				}
			}
		}

		/// <summary>
		/// Removes the first element from the list.
		/// </summary>
		internal void RemoveFist() {
			this.Remove( 0 );
		}

		/// <summary>
		/// Removes the last element from the list.
		/// </summary>
		internal void RemoveLast() {
			// On an empty list the index is -1, which InternalItem rejects, so nothing is removed.
			this.Remove( _size - 1 );
		}

		/// <summary>
		/// Removes all elements from the list.
		/// </summary>
		internal void Clear() {
			_head = null;
			_tail = null;
			_size = 0;
			_item = null;
			_index = 0;
		}
	}
}
