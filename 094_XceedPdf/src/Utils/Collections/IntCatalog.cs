using System;

namespace Xceed.Pdf.Utils.Collections {
	/// <summary>
	/// Sorted dictionary. The dictionary keys are strings. A key can only appear once.
	/// </summary>
	internal class IntCatalog {

		/// <summary>
		/// Data item structure.
		/// </summary>
		internal class DataItem {
			private string _key;
			private int _value;

			internal DataItem() : this( null, 0 ) {
			}
			internal DataItem( string key, int value ) {
				_key = key;
				_value = value;
			}

			internal string Key {
				get{ return _key; }
				set{ _key = value; }
			}
			internal int Value {
				get{ return _value; }
				set{ _value = value; }
			}
		}

		/// <summary>
		/// Holds DataItem entries. Key order holds only if entries are added through Insert. Add
		/// appends unsorted, and the binary searches in FindIndex and SeekIndex rely on the order.
		/// </summary>
		private Array _buffer;
		private bool _keepUnique;

		internal IntCatalog() : this( 10 ) {
		}
		internal IntCatalog( int capacity ) {
			_buffer = new Array( capacity );
			_keepUnique = false;
		}

		/// <summary>
		/// Returns the buffer allocated as the data container. Direct access to
		/// the data container can be faster than using the indexer.
		/// </summary>
		/// <returns>The data container.</returns>
		internal Array Buffer {
			get{ return _buffer; }
		}
		/// <summary>
		/// Returns the number elements containted in the catalog.
		/// </summary>
		/// <returns>Number of elements.</returns>
		internal int Size {
			get{ return _buffer.Size; }
		}

		/// <summary>
		/// Indicates if each key must be unique. When adding a key
		/// if this property is true, then the new value must replace
		/// any other value previously associated with that key. The
		/// default value is false.
		/// </summary>
		internal bool KeepUnique {
			get{ return _keepUnique; }
			set{ _keepUnique = value; }
		}

		/// <summary>
		/// Returns the key at a specific position in the catalog.
		/// </summary>
		/// <param name="index">The position of the key.</param>
		/// <returns>The key at the specified position.</returns>
		internal string Key( int index ) {
			return ((IntCatalog.DataItem)_buffer[index]).Key;
		}

		/// <summary>
		/// Returns the value at a specific position in the catalog.
		/// </summary>
		/// <param name="index">The position of the value.</param>
		/// <returns>The value at the specified position.</returns>
		internal int Value( int index ) {
			return ((IntCatalog.DataItem)_buffer[index]).Value;
		}

		/// <summary>
		/// Returns the value associated with a specific key.
		/// </summary>
		/// <param name="key">The key associated with the value.</param>
		/// <returns>The value associated with the specified key.
		/// If no value exists for that key, then 0 is returned.</returns>
		internal int Value( string key ) {
			int index = FindIndex( key );
			if ( index >= 0 ) {
				return ((IntCatalog.DataItem)_buffer[index]).Value;
			}
			return 0;
		}

		/// <summary>
		/// Adds a key and its value to the end of the catalog.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <param name="value">The value.</param>
		/// <returns>The position where the key is added.</returns>
		internal int Add( string key, int value ) {
			// Does not check key order or duplicates.
			IntCatalog.DataItem curr_data_item = new IntCatalog.DataItem( key, value );
			_buffer.Add( curr_data_item );
			return _buffer.Size - 1;
		}

		/// <summary>
		/// Adds a key and its value into the catalog. The key will be inserted
		/// so that the whole catalog follows an ascending sort.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <param name="value">The value.</param>
		/// <returns>The position where the key is added.</returns>
		internal int Insert( string key, int value ) {
			// With KeepUnique, an exact match has its entry replaced in place. Otherwise the new
			// entry is inserted at the match position, so it lands before equal keys already
			// present.
			IntCatalog.DataItem curr_data_item = new IntCatalog.DataItem( key, value );
			bool exact = false;
			int index = SeekIndex( key, ref exact );
			if ( index >= 0 ) {
				if ( _keepUnique ) {
					if ( exact ) {
						_buffer[index] = curr_data_item;
					} else {
						_buffer.Insert( curr_data_item, index );
					}
				} else {
					_buffer.Insert( curr_data_item, index );
				}
			}
			return index;
		}

		/// <summary>
		/// Removes a key and its associated value at a specific position.
		/// </summary>
		/// <param name="index">The position of the key and its value to remove.</param>
		internal void Remove( int index ) {
			_buffer.Remove( index );
		}

		/// <summary>
		/// Removes a key and its associated value.
		/// </summary>
		/// <param name="key">The key.</param>
		internal void Remove( string key ) {
			int index = FindIndex( key );
			if ( index >= 0 ) {
				_buffer.Remove( index );
			}
		}

		/// <summary>
		/// Removes all key and value pairs from the Catalog.
		/// </summary>
		internal void Clear() {
			_buffer.Clear();
		}

		/// <summary>
		/// Checks if a key is present in the catalog.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns>True if the key is present, false otherwise.</returns>
		internal bool Contains( string key ) {
			int index = FindIndex( key );
			if ( index < 0 ) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Search the entry with a specific key. If the key is not found, -1 is returned.
		/// </summary>
		/// <param name="key">The key to look for.</param>
		/// <returns>The position of the entry. -1 if the key is not found.</returns>
		private int FindIndex( string key ) {
			// Binary search for an exact key match, using string.CompareTo, which is
			// culture-sensitive. The comparison sign is reduced to -1, 0 or 1 for the switch.
			int index = -1;
			IntCatalog.DataItem curr_data_item;
			int curr_key;
			int max = _buffer.Size;
			if ( max > 0 ) {
				int min = 0;
				max--;
				bool matchFound = false;
				while ( ! matchFound ) {
					index = ( min + max ) / 2;
					curr_data_item = (IntCatalog.DataItem)_buffer[index];
					curr_key = key.CompareTo( curr_data_item.Key );
					if ( curr_key < 0 ) {
						curr_key = -1;
					}
					if ( curr_key > 0 ) {
						curr_key = 1;
					}
					switch ( curr_key ) {
						case -1:
							max = index - 1;
							break;
						case 0:
							matchFound = true;
							break;
						case 1:
							min = index + 1;
							break;
						case 2:
							matchFound = true;
							index = -1;
							break;
					}
					if ( max < min ) {
						matchFound = true;
						index = -1;
					}
				}
			}
			return index;
		}

		/// <summary>
		/// Searches an entry with a key. This method always returns an index.
		/// If there is an exact match, then 'matchFound' is set to true.
		/// </summary>
		/// <param name="key">The key being looked for.</param>
		/// <param name="matchFound">A bool indicating that there was an exact match.</param>
		/// <returns>the index where the key can be inserted into the catalog.</returns>
		private int SeekIndex( string key, ref bool matchFound ) {
			// Binary search that returns the insertion point. Example: keys "b" and "d" with key
			// "c". "b" < "c" moves min to 1 and index to 1. "d" > "c" sets max to 0, which ends
			// the loop with index 1, between them.
			int index = -1;
			matchFound = false;
			IntCatalog.DataItem curr_data_item;
			int curr_key;
			int max = _buffer.Size;
			if ( max > 0 ) {
				int min = 0;
				max--;
				bool found = false;
				while ( ! found ) {
					index = ( min + max ) / 2;
					curr_data_item = (IntCatalog.DataItem)_buffer[index];
					curr_key = key.CompareTo( curr_data_item.Key );
					if ( curr_key < 0 ) {
						curr_key = -1;
					}
					if ( curr_key > 0 ) {
						curr_key = 1;
					}
					switch ( curr_key ) {
						case -1:
							if ( max != index ) {
								max = index;
							} else {
								max = index - 1;
							}
							break;
						case 0:
							found = true;
							matchFound = true;
							break;
						case 1:
							if ( min != index ) {
								min = index;
							} else {
								min = index + 1;
							}
							index++;
							break;
						case 2:
							found = true;
							index = -1;
							break;
					}
					if ( max < min ) {
						found = true;
						if ( index < 0 ) {
							index = 0;
						}
					}
				}
			} else { //no elements at the moment.
				// For an empty catalog the insertion point is 0.
				index = 0;
			}
			return index;
		}
	}
}
