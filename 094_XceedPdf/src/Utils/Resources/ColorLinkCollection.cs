/*
 * Stores ColorLink references in a packed, growable array and can build a name lookup over them
 * with a Hashtable. UpdateHash copies the current items into a fresh table, skipping any whose
 * Name is null and letting a later duplicate name replace an earlier one. The table is a snapshot,
 * so changes to the list need another UpdateHash before HashItem sees them.
 */
using System;
using System.Collections;

namespace Xceed.Pdf.Utils.Resources
{
	internal class ColorLinkCollection
	{
		internal ColorLinkCollection() : this( 10 )
		{
		}

		internal ColorLinkCollection( int capacity )
		{
			_capacity = capacity;
			_growCapacity = 0;
			_buffer = new ColorLink[capacity];
			_size = 0;
			_hash = null;
		}

		/// <summary>
		/// Hands out the internal array; entries at Size and above are not part of the list.
		/// </summary>
		internal ColorLink[] Buffer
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

		internal ColorLink this[ int index ]
		{
			get
			{
				return _buffer[ index ];
			}
			set
			{
				_buffer[ index ] = value;
			}
		}

		/// <summary>
		/// With no step set, capacity 10 grows to 20, and a capacity of 0 grows to 1.
		/// </summary>
		private void Grow()
		{
			if( _growCapacity == 0 ) _capacity += Math.Max( _capacity, 1 );
			else _capacity += _growCapacity;

			ColorLink[] newBuffer = new ColorLink[_capacity];
			for( int o=0; o<_size; o++ )
			{
				newBuffer[o] = _buffer[o];
			}

			_buffer = newBuffer;
		}

		/// <summary>
		/// Opens a gap of shift slots at index by moving the tail upward from the end and nulling
		/// the moved-from slots; callers grow the array first.
		/// </summary>
		private void ShiftRight( int index , int shift )
		{
			int written = 0;
			while( _size-written > index )
			{
				written++;
				_buffer[_size+shift-written] = _buffer[_size-written];
				_buffer[_size-written] = null;
			}

			_size += shift;
		}

		/// <summary>
		/// Pulls the tail down by shift. Size becomes index-shift plus the copies made, so removing
		/// past the end just truncates.
		/// </summary>
		private void ShiftLeft( int index , int shift )
		{
			int dest = index-shift;
			int source = index;

			int size = 0;
			for( int o=dest; o<_size; o++ )
			{
				if( dest < 0 || dest >= _size ) {}
				else
				{
					if( source < 0 || source >= _size ) {}
					else
					{
						_buffer[dest] = _buffer[source];
						size++;
					}
				}

				dest++;
				source++;
			}

			_size = index - shift + size;
			if( _size < 0 ) _size = 0;
		}

		internal int Add( ColorLink value )
		{
			if( _size >= _capacity ) Grow();
			_buffer[_size] = value;
			_size++;
			return _size-1;
		}

		internal void Add( ColorLink[] buffer )
		{
			Add( buffer , 0 , buffer.Length );
		}

		internal void Add( ColorLink[] buffer , int size )
		{
			Add( buffer , 0 , size );
		}

		internal void Add( ColorLink[] buffer , int offset , int size )
		{
			int index = offset;
			int length = buffer.Length;
			if( length > offset + size ) length = offset + size;

			while( _size + length - index > _capacity ) Grow();
			for( ; index<length; index++ )
			{
				_buffer[_size] = buffer[index];
				_size++;
			}
		}

		internal void Insert( ColorLink value , int index )
		{
			if( index >= _size )
			{
				Add( value );
				return;
			}

			if( _size >= _capacity ) Grow();
			ShiftRight( index , 1 );
			_buffer[index] = value;
		}

		internal void Insert( ColorLink[] buffer , int index )
		{
			Insert( buffer , 0 , buffer.Length , index );
		}

		internal void Insert( ColorLink[] buffer , int size , int index )
		{
			Insert( buffer , 0 , size , index );
		}

		internal void Insert( ColorLink[] buffer , int offset , int size , int index )
		{
			// Positions at or past Size append rather than insert.
			if( index >= _size )
			{
				Add( buffer , offset , size );
				return;
			}

			int sourceIndex = offset; 
			int length      = buffer.Length;
			if( length > offset + size ) length = offset + size;

			while( _size + length - sourceIndex > _capacity ) Grow();

			ShiftRight( index , length - sourceIndex );
			for( ; sourceIndex<length; sourceIndex++ )
			{
				_buffer[index] = buffer[sourceIndex];
				index++;
			}
		}

		internal void Remove( int index )
		{
			ShiftLeft( index+1 , 1 );
		}

		internal void Remove( int index , int count )
		{
			ShiftLeft( index+count , count );
		}

		internal void Clear()
		{
			for( int o=0 ; o<_size ; o++ ) _buffer[o] = null;
			_size = 0;
		}

		internal void UpdateHash()
		{
			_hash = new Hashtable( 25 );
			for( int o=0; o<_size; o++ )
			{
				ColorLink tmp = _buffer[o];
				// Items with a null Name are skipped, since Hashtable rejects null keys.
				if( tmp.Name != null ) {
					// For a repeated name, the later item overwrites the earlier one.
					if( !_hash.ContainsKey( tmp.Name ) )
						_hash.Add( tmp.Name , tmp );
					else
						_hash[ tmp.Name ] = tmp;
				}
			}
		}

		/// <summary>
		/// Returns null before the first UpdateHash and, through Hashtable's indexer, for a name
		/// not in the table; a null name throws.
		/// </summary>
		internal ColorLink HashItem( string name )
		{
			if( _hash != null ) return (ColorLink)(_hash[name]);
			else return null;
		}

		private ColorLink[] _buffer;
		private int    _size;
		private int    _capacity;
		private int    _growCapacity;
		private Hashtable _hash;
	}
}
