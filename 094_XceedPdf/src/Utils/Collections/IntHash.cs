using System;

namespace Xceed.Pdf.Utils.Collections {
	/// <summary>
	/// This class implements a hash table of Integers.
	/// </summary>
	internal class IntHash {

		/// <summary>
		/// Data item structure.
		/// </summary>
		internal class DataItem {
			/// <summary>
			/// Bucket head nodes are reused. A head with Key -1 marks an empty bucket.
			/// </summary>
			private int 		_key;
			private int 		_value;
			private IntHash.DataItem 	_next;

			internal DataItem() : this( -1, 0 ) {
			}
			internal DataItem( int key, int value ) {
				_key = key;
				_value = value;
				_next = null;
			}

			internal int Key {
				get{ return _key; }
				set{ _key = value; }
			}
			internal int Value {
				get{ return _value; }
				set{ _value = value; }
			}
			internal IntHash.DataItem Next {
				get{ return _next; }
				set{ _next = value; }
			}
		}

		private IntHash.DataItem[] _buffer;
		private int _size;
		private int _capacity;

		internal IntHash() : this( 10 ) {
		}
		internal IntHash( int capacity ) {
			_capacity = capacity;		//keep track of max number of hashes
			_buffer = new IntHash.DataItem[capacity];	//allocate the array
			_size = 0;					//clean the size
		}

		/// <summary>
		/// Returns the buffer allocated as the data container. Direct access to
		/// the data container can be faster than using the indexer.
		/// </summary>
		/// <returns>The data container.</returns>
		internal IntHash.DataItem[] Buffer {
			get{ return _buffer; }
		}

		/// <summary>
		/// Returns the number of hashes containted in the array.
		/// </summary>
		/// <returns>Number of hashes.</returns>
		internal int Size {
			get{ return _size; }
		}

		/// <summary>
		/// Gets a value associated with a key.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns>The value, 0 if the value isn't available.</returns>
		internal int Value( int key ) {
			// Same bucket rule as Hash. A missing key returns 0, which looks the same as a stored
			// 0.
			int hak = key % _capacity;
			IntHash.DataItem di = _buffer[hak];
			if ( di == null ) {
				return 0;
			}
			if ( di.Key >= 0 ) {
				while ( di != null ) {
					if ( key == di.Key ) {
						return di.Value;
					}
					di = di.Next;
				}
			}
			return 0;
		}

		/// <summary>
		/// Adds a key and a value to the list.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <param name="value">The value.</param>
		internal void Add( int key, int value ) {
			int hak = key % _capacity;
			IntHash.DataItem di = _buffer[hak];
			if ( di == null ) {
				// An empty bucket gets a placeholder head that the else branch below fills in.
				di = new IntHash.DataItem();
				_buffer[hak] = di;
			}
			IntHash.DataItem pdi = null;
			if ( di.Key >= 0 ) {
				bool found = false;
				while ( !found && di != null ) {
					if ( key == di.Key ) {
						found = true;
					} else {
						pdi = di;
						di = di.Next;
					}
				}
				if ( found ) {
					di.Value = value;
				} else {
					IntHash.DataItem new_di = new IntHash.DataItem( key, value );
					// pdi is non-null here, because the head was already compared and skipped.
					pdi.Next = new_di;
					_size++;
				}
			} else {
				di.Key = key;
				di.Value = value;
				_size++;
			}
		}

		/// <summary>
		/// Removes a key and its associated value from the list.
		/// </summary>
		/// <param name="key">The key.</param>
		internal void Remove( int key ) {
			int hak = key % _capacity;
			IntHash.DataItem di = _buffer[hak];
			if ( di == null ) {
				return;
			}
			IntHash.DataItem pdi = null;
			if ( di.Key >= 0 ) { //there is a pair key/value at this hash
				bool found = false;
				IntHash.DataItem lod = di;
				while ( ! found && lod != null ) {
					if ( key == lod.Key ) {
						found = true;
					} else {
						pdi = lod;
						lod = lod.Next;
					}
				}
				if ( found ) {
					if ( lod != di ) {
						pdi.Next = lod.Next;
					} else {
						// Removing the head copies the second node into it, so the array slot
						// keeps the same object.
						lod = di.Next;
						if ( lod != null ) {
							di.Key = lod.Key;
							di.Value = lod.Value;
							di.Next = lod.Next;
						} else {
							di.Key = -1;
							di.Value = 0;
							di.Next = null;
						}
					}
					_size--;
				}
			}
		}

		/// <summary>
		/// Removes all association from the hash table.
		/// </summary>
		internal void Clear() {
			// Only head nodes are reset. Cutting Next drops the chained nodes.
			IntHash.DataItem di;
			for ( int i = 0; i < _capacity; i++ ) {
				di = _buffer[i];
				if ( di != null ) {
					di.Key = -1;
					di.Value = 0;
					di.Next = null;
				}
			}
			_size = 0;
		}

		/// <summary>
		/// Checks if a key is present.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns>True if the key is associated with a value, false otherwise.</returns>
		internal bool Contains( int key ) {
			int hak = key % _capacity;
			IntHash.DataItem di = _buffer[hak];
			if ( di == null ) {
				return false;
			}
			if ( di.Key >= 0 ) {
				while ( di != null ) {
					if ( key == di.Key ) {
						return true;
					}
					di = di.Next;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns an Integer array with all hash keys.
		/// </summary>
		/// <returns>An Integer array with the keys.</returns>
		internal IntArray Keys() {
			// Keys come out in bucket order. Values returns its values in the same order, so the
			// two line up by position.
			IntArray keys = new IntArray( _size + 10 );
			for ( int i = 0; i < _capacity; i++ ) {
				IntHash.DataItem di = _buffer[i];
				if ( di	!= null ) {
					if ( di.Key >= 0 ) {
						keys.Add( di.Key );
						di = di.Next;
						while ( di != null ) {
							keys.Add( di.Key );
							di = di.Next;
						}
					}
				}
			}
			return keys;
		}

		/// <summary>
		/// Returns an Integer array with all values.
		/// </summary>
		/// <returns>An Integer array with the values.</returns>
		internal IntArray Values() {
			IntArray values = new IntArray( _size + 10 );
			for ( int i = 0; i < _capacity; i++ ) {
				IntHash.DataItem di = _buffer[i];
				if ( di	!= null ) {
					if ( di.Key >= 0 ) {
						values.Add( di.Value );
						di = di.Next;
						while ( di != null ) {
							values.Add( di.Value );
							di = di.Next;
						}
					}
				}
			}
			return values;
		}
	}
}
