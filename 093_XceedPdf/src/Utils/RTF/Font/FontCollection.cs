using System;

using Xceed.Pdf.Utils.Collections;

namespace Xceed.Pdf.Utils.RTF.Font
{
	/// <summary>
	/// Growable array of fonts with an optional lookup by font index. Only the first Size slots of
	/// Buffer hold live entries.
	/// </summary>
	internal class FontCollection
	{
		internal FontCollection()
			: this( 10 )
		{
		}

		internal FontCollection( int capacity )
		{
			_capacity	= capacity;
			_growCapacity	= 0;
			_buffer		= new Font[ capacity ];
			_size		= 0;
			_hash		= null;
		}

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

		/// <summary>
		/// Zero means each Grow doubles the capacity; any other value is added to the capacity on
		/// each Grow.
		/// </summary>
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
				_buffer[ index ] = (Font)value;
			}
		}

		/// <summary>
		/// Copies only the first _size entries into the larger array, so Buffer returns a new array
		/// after a grow.
		/// </summary>
		private	void	Grow()
		{
			if( _growCapacity == 0 )
				_capacity += Math.Max( _capacity, 1 );
			else
				_capacity += _growCapacity;
			Font[] tempBuffer = new Font[ _capacity ];
			for( int i = 0; i < _size; i++ )
				tempBuffer[ i ] = _buffer[ i ];
			_buffer = tempBuffer;
		}

		/// <summary>
		/// Walks from the last live entry backwards, so each entry moves into the gap at index
		/// before being overwritten. Vacated slots are set to null. The caller must already have
		/// room for _size + shift entries.
		/// </summary>
		private	void	ShiftRight( int index, int shift )
		{
			int i = 0;
			while( ( _size - i ) > index )
			{
				i++;
				_buffer[ _size + shift - i ] = _buffer[ _size - i ];
				_buffer[ _size - i ] = null;
			}
			_size += shift;
		}

		/// <summary>
		/// Moves entries from index onward down to index - shift, which drops the shift entries
		/// just below index. Example: Size 5, Remove(1) calls ShiftLeft(2, 1). Entries 2, 3 and 4
		/// move down by one, l is 3, and Size becomes 2 - 1 + 3 = 4.
		/// </summary>
		private	void	ShiftLeft( int index, int shift )
		{
			int i = index - shift;
			int j = index;
			int k = i;
			int l = 0;

			while( k < _size )
			{
				if( ( i >= 0 ) && ( i < _size ) &&
					( j >= 0 ) && ( j < _size ) )
				{
					_buffer[ i ] = _buffer[ j ];
					l++;
				}
				i++;
				j++;
				k++;
			}

			// Counts only the entries kept before index - shift plus those actually copied. The
			// value is clamped at zero for a negative start.
			_size = index - shift + l;
			if( _size < 0 )
				_size = 0;
		}

		// Add to end of FontCollection.
		internal	int	Add( Font value )
		{
			if( _size >= _capacity )
				Grow();
			_buffer[ _size ] = (Font)value;
			_size++;
			return _size - 1;
		}

		// Add buffer to end of FontCollection.
		// This merges the two buffers.
		internal	void	Add( Font[] buffer )
		{
			Add( buffer, 0, buffer.Length );
		}

		// Add buffer to end of FontCollection.
		// This merges the two buffers.
		internal	void	Add( Font[] buffer, int size )
		{
			Add( buffer, 0, size );
		}
		
		// Add buffer to end of FontCollection.
		// This merges the two buffers.
		internal	void	Add( Font[] buffer, int offset, int size )
		{
			// The end is clipped to buffer.Length. Example: a length of 4 with offset 1 and size
			// 10 copies items 1 to 3.
			int i = offset;
			int m = buffer.Length;
			if( m > ( offset + size ) )
				m = offset + size;
			// Grows as many times as needed, so a single call can grow the array several times.
			while( ( _size + m - i ) > _capacity )
				Grow();
			while( i < m )
			{
				_buffer[ _size ] = (Font)buffer[ i ];
				_size++;
				i++;
			}
		}

		// Insert into FontCollection at index.
		internal	void	Insert( Font value, int index )
		{
			// An index at or past the end appends instead of shifting.
			if( index >= _size )
			{
				Add( value );
				return;
			}
			// Grows before shifting, because ShiftRight writes one slot past the current size.
			if( _size >= _capacity )
				Grow();
			ShiftRight( index, 1 );
			_buffer[ index ] = (Font)value;
		}

		// Inset buffer into FontCollection (merge)
		// at index.
		internal	void	Insert( Font[] buffer, int index )
		{
			Insert( buffer, 0, buffer.Length, index );
		}

		// Inset buffer into FontCollection (merge)
		// at index.
		internal	void	Insert( Font[] buffer, int size, int index )
		{
			Insert( buffer, 0, size, index );
		}

		// Inset buffer into FontCollection (merge)
		// at index.
		internal	void	Insert( Font[] buffer, int offset, int size, int index )
		{
			if( index >= _size )
			{
				Add( buffer, offset, size );
				return;
			}
			int i = offset;
			int m = buffer.Length;
			if( m > ( offset + size ) )
				m = offset + size;
			// Makes room for the whole clipped run before opening the gap at index.
			while( ( _size + m - i ) > _capacity )
				Grow();
			ShiftRight( index, m - i );
			while( i < m )
			{
				_buffer[ index ] = (Font)buffer[ i ];
				index++;
				i++;
			}
		}

		// Remove the element at the specified index.
		internal	void	Remove( int index )
		{
			ShiftLeft( index + 1, 1 );
		}

		// Remove count elements at the specified index.
		internal	void	Remove( int index, int count )
		{
			ShiftLeft( index + count, count );
		}

		// Clear the FontCollection.
		internal	void	Clear()
		{
			for( int i = 0; i < _size; i++ )
				_buffer[ i ] = null;
			_size = 0;
		}

		// Refresh Hash of document.
		internal	void	UpdateHash()
		{
			_hash = new Hash( 25 );

			for( int i = 0; i < _size; i++ )
			{
				Font temp = (Font)_buffer[ i ];

				// Keyed by each font's Index property, not its position in the list.
				_hash.Add( temp.Index, temp );
			}
		}

		// Search Hash for string.
		internal	Font	HashItem( int index )
		{
			if( _hash != null ) 
				return (Font)_hash.Value( index );
			return null;
		}

		private	Font[]	_buffer;
		private	int		_size;
		private	int		_capacity;
		private	int		_growCapacity;

		private Hash	_hash;

	}
}
