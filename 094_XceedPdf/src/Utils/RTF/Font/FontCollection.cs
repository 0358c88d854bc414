/*
 * The same packed, growable list as for colors, here holding Font references, with an optional
 * lookup built over them. UpdateHash snapshots the current items keyed by each font's Index. Later
 * adds, inserts or removals are not reflected until it runs again, and HashItem returns null
 * before the first build.
 */
using System;
using Xceed.Pdf.Utils.Collections;

namespace Xceed.Pdf.Utils.RTF.Font
{
	internal class FontCollection
	{
		internal FontCollection() : this( 10 )
		{
		}

		internal FontCollection( int capacity )
		{
			_capacity = capacity;
			_growCapacity = 0;
			_buffer = new Font[capacity];
			_size = 0;
			_hash = null;
		}

		/// <summary>
		/// The backing array itself; only slots below Size are live, and Grow swaps it out.
		/// </summary>
		internal Font[] Buffer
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

		internal Font this[ int index ]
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

		private void Grow()
		{
			// A zero step doubles the capacity, so 10 grows to 20; Math.Max keeps an empty array
			// from staying at 0.
			if( _growCapacity == 0 ) _capacity += Math.Max( _capacity, 1 );
			else _capacity += _growCapacity;

			Font[] newBuffer = new Font[_capacity];
			for( int o=0; o<_size; o++ )
			{
				newBuffer[o] = _buffer[o];
			}

			_buffer = newBuffer;
		}

		/// <summary>
		/// Copies the tail up by shift starting from the last item and nulls each source slot,
		/// leaving a gap at index; capacity must already be big enough.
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
		/// Slides items from index onward down by shift and sets Size to where the last copy
		/// landed. Remove(1,2) on five items copies two and leaves three.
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

		internal int Add( Font value )
		{
			if( _size >= _capacity ) Grow();
			_buffer[_size] = value;
			_size++;
			return _size-1;
		}

		internal void Add( Font[] buffer )
		{
			Add( buffer , 0 , buffer.Length );
		}

		internal void Add( Font[] buffer , int size )
		{
			Add( buffer , 0 , size );
		}

		internal void Add( Font[] buffer , int offset , int size )
		{
			int index = offset;
			int length = buffer.Length;
			// Clamps the end to the source length, so an oversized count copies only what exists.
			if( length > offset + size ) length = offset + size;

			while( _size + length - index > _capacity ) Grow();
			for( ; index<length; index++ )
			{
				_buffer[_size] = buffer[index];
				_size++;
			}
		}

		internal void Insert( Font value , int index )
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

		internal void Insert( Font[] buffer , int index )
		{
			Insert( buffer , 0 , buffer.Length , index );
		}

		internal void Insert( Font[] buffer , int size , int index )
		{
			Insert( buffer , 0 , size , index );
		}

		internal void Insert( Font[] buffer , int offset , int size , int index )
		{
			// Inserting at or past Size is an append.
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

		/// <summary>
		/// Reads Index from every slot below Size, so each slot must hold a font.
		/// </summary>
		internal void UpdateHash()
		{
			_hash = new Hash( 25 );
			for( int o=0; o<_size; o++ )
			{
				Font tmp = _buffer[o];
				_hash.Add( tmp.Index , tmp );
			}
		}

		internal Font HashItem( int index )
		{
			if( _hash != null ) return (Font)(_hash.Value( index ));
			else return null;
		}

		private Font[] _buffer;
		private int    _size;
		private int    _capacity;
		private int    _growCapacity;
		private Hash   _hash;
	};
}
