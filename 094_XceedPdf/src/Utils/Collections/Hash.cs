using System;

namespace Xceed.Pdf.Utils.Collections {
	/// <summary>
	/// This class implements a hash table of objects.
	/// </summary>
	internal class Hash {

		/// <summary>
		/// Data item structure.
		/// </summary>
		internal class DataItem {
			/// <summary>
			/// Bucket head nodes are reused. A head with Key -1 marks an empty bucket, while
			/// chained nodes always hold a real key.
			/// </summary>
			private int 		_key;
			private object 		_value;
			private Hash.DataItem 	_next;

			internal DataItem() : this( -1, null ) {
			}
			internal DataItem( int key, object value ) {
				_key = key;
				_value = value;
				_next = null;
			}

			internal int Key {
				get{ return _key; }
				set{ _key = value; }
			}
			internal object Value {
				get{ return _value; }
				set{ _value = value; }
			}
			internal Hash.DataItem Next {
				get{ return _next; }
				set{ _next = value; }
			}
		}

		private Hash.DataItem[] _buffer;
		private int _size;
		private int _capacity;

		internal Hash() : this( 10 ) {
		}
		internal Hash( int capacity ) {
			_capacity = capacity;		//keep track of max number of hashes
			_buffer = new Hash.DataItem[capacity];	//allocate the array
			_size = 0;					//clean the size
		}

		/// <summary>
		/// Returns the buffer allocated as the data container. Direct access to
		/// the data container can be faster than using the indexer.
		/// </summary>
		/// <returns>The data container.</returns>
		internal Hash.DataItem[] Buffer {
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
		/// <returns>A pointer to a value, null if the value isn't available.</returns>
		internal object Value( int key ) {
			// The bucket is key % capacity, for example key 23 with capacity 10 goes to bucket 3.
			// Capacity never changes and there is no rehash, so chains simply grow longer.
			int hak = key % _capacity;
			Hash.DataItem di = _buffer[hak];
			if ( di == null ) {
				return null;
			}
			if ( di.Key >= 0 ) {
				while ( di != null ) {
					if ( key == di.Key ) {
						return di.Value;
					}
					di = di.Next;
				}
			}
			return null;
		}

		/// <summary>
		/// Adds a key and a value to the list.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <param name="value">The value.</param>
		internal void Add( int key, object value ) {
			int hak = key % _capacity;
			Hash.DataItem di = _buffer[hak];
			// An empty bucket first gets a placeholder head with Key -1, which the else branch
			// below fills in.
			if ( di == null ) {
				di = new Hash.DataItem();
				_buffer[hak] = di;
			}
			Hash.DataItem pdi = null;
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
					Hash.DataItem new_di = new Hash.DataItem( key, value );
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
			Hash.DataItem di = _buffer[hak];
			if ( di == null ) {
				return;
			}
			Hash.DataItem pdi = null;
			if ( di.Key >= 0 ) { //there is a pair key/value at this hash
				bool found = false;
				Hash.DataItem lod = di;
				while ( ! found && lod != null ) {
					if ( key == lod.Key ) {
						found = true;
					} else {
						pdi = lod;
						lod = lod.Next;
					}
				}
				if ( found ) {
					// Removing the head copies the second node into it, so the array slot keeps
					// the same object.
					if ( lod != di ) {
						pdi.Next = lod.Next;
						// Clears the value so the removed entry no longer references it.
						lod.Value = null;
					} else {
						lod = di.Next;
						if ( lod != null ) {
							di.Key = lod.Key;
							di.Value = lod.Value;
							di.Next = lod.Next;
							lod.Value = null;
						} else {
							di.Key = -1;
							di.Value = null;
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
			// Head nodes stay in place as empty placeholders. Chained nodes are detached and their
			// values cleared.
			Hash.DataItem di;
			Hash.DataItem pdi;
			Hash.DataItem lod;
			for ( int i = 0; i < _capacity; i++ ) {
				di = _buffer[i];
				if ( di != null ) {
					if ( di.Key >= 0 ) {
						pdi = null;
						lod = di.Next;
						di.Key = -1;
						di.Value = null;
						di.Next = null;
						while ( lod != null ) {
							pdi = lod;
							lod = lod.Next;
							pdi.Value = null;
						}
					}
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
			Hash.DataItem di = _buffer[hak];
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
			// Keys come out in bucket order, not insertion or sorted order. The 10 extra slots are
			// only spare capacity.
			IntArray keys = new IntArray( _size + 10 );
			for ( int i = 0; i < _capacity; i++ ) {
				Hash.DataItem di = _buffer[i];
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
		/// Returns an Array with all values.
		/// </summary>
		/// <returns>An Array with the values.</returns>
		internal Array Values() {
			// Values come out in the same bucket order that Keys uses, so the two results line up
			// by position.
			Array values = new Array( _size + 10 );
			for ( int i = 0; i < _capacity; i++ ) {
				Hash.DataItem di = _buffer[i];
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
