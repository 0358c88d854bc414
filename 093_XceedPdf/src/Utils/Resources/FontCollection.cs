using System;

namespace Xceed.Pdf.Utils.Resources
{
	/// <summary>
	/// Growable array of fonts. An out-of-range read returns the first entry instead of throwing.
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
				// Any index outside 0 to Size - 1 falls back to slot 0. On an empty collection
				// that slot is null.
				if( index < 0 || index >= _size )
				       return _buffer[ 0 ];
				return _buffer[ index ];
			}
			set
			{
				_buffer[ index ] = value;
			}
		}

		/// <summary>
		/// Doubles when GrowCapacity is zero, otherwise adds GrowCapacity. Only live entries are
		/// copied.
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
		/// Copies backwards from the end. Vacated slots become null, and the caller must have room
		/// for _size + shift.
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
		/// Removes the shift entries below index. Example: Size 5, Remove(1) gives ShiftLeft(2, 1)
		/// and Size 4.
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

			_size = index - shift + l;
			if( _size < 0 )
				_size = 0;
		}

		// Add to end of FontCollection.
		internal	int	Add( Font value )
		{
			if( _size >= _capacity )
				Grow();
			_buffer[ _size ] = value;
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
			// The copied range runs to offset + size, clipped to buffer.Length.
			int i = offset;
			int m = buffer.Length;
			if( m > ( offset + size ) )
				m = offset + size;
			while( ( _size + m - i ) > _capacity )
				Grow();
			while( i < m )
			{
				_buffer[ _size ] = buffer[ i ];
				_size++;
				i++;
			}
		}

		// Insert into FontCollection at index.
		internal	void	Insert( Font value, int index )
		{
			if( index >= _size )
			{
				Add( value );
				return;
			}
			// Grows first, because ShiftRight writes one slot past the current size.
			if( _size >= _capacity )
				Grow();
			ShiftRight( index, 1 );
			_buffer[ index ] = value;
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
			// An index at or past the end appends the run.
			if( index >= _size )
			{
				Add( buffer, offset, size );
				return;
			}
			int i = offset;
			int m = buffer.Length;
			if( m > ( offset + size ) )
				m = offset + size;
			// Grows until the whole clipped run fits.
			while( ( _size + m - i ) > _capacity )
				Grow();
			ShiftRight( index, m - i );
			while( i < m )
			{
				_buffer[ index ] = buffer[ i ];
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

		private	Font[]	_buffer;
		private	int		_size;
		private	int		_capacity;
		private	int		_growCapacity;

	}
}
