using System;

namespace Xceed.Pdf.Utils.RTF.Color
{
	/// <summary>
	/// Summary description for ColorCollection.
	/// </summary>
	internal class ColorCollection
	{
		internal ColorCollection()
			: this( 10 )
		{
		}

		internal ColorCollection( int capacity )
		{
			_capacity	= capacity;
			_growCapacity	= 0;
			_buffer		= new Color[ capacity ];
			_size		= 0;
		}

		internal Color[] Buffer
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
		/// Zero means each Grow doubles the capacity; any other value is added on each Grow.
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

		internal Color this[ int index ]
		{
			get
			{
				return _buffer[ index ];
			}
			set
			{
				_buffer[ index ] = (Color)value;
			}
		}

		private	void	Grow()
		{
			if( _growCapacity == 0 )
				_capacity += Math.Max( _capacity, 1 );
			else
				_capacity += _growCapacity;
			Color[] tempBuffer = new Color[ _capacity ];
			for( int i = 0; i < _size; i++ )
				tempBuffer[ i ] = _buffer[ i ];
			_buffer = tempBuffer;
		}

		/// <summary>
		/// Moves entries backwards from the end so none is overwritten before it is copied. Vacated
		/// slots become null, and the caller must have room for _size + shift.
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
		/// Drops the shift entries below index by moving the rest down. Example: Size 5, Remove(1)
		/// gives ShiftLeft(2, 1) and a new Size of 4.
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

		// Add to end of ColorCollection.
		internal	int	Add( Color value )
		{
			if( _size >= _capacity )
				Grow();
			_buffer[ _size ] = (Color)value;
			_size++;
			return _size - 1;
		}

		// Add buffer to end of ColorCollection.
		// This merges the two buffers.
		internal	void	Add( Color[] buffer )
		{
			Add( buffer, 0, buffer.Length );
		}

		// Add buffer to end of ColorCollection.
		// This merges the two buffers.
		internal	void	Add( Color[] buffer, int size )
		{
			Add( buffer, 0, size );
		}
		
		// Add buffer to end of ColorCollection.
		// This merges the two buffers.
		internal	void	Add( Color[] buffer, int offset, int size )
		{
			// Copies up to offset + size, clipped to buffer.Length.
			int i = offset;
			int m = buffer.Length;
			if( m > ( offset + size ) )
				m = offset + size;
			while( ( _size + m - i ) > _capacity )
				Grow();
			while( i < m )
			{
				_buffer[ _size ] = (Color)buffer[ i ];
				_size++;
				i++;
			}
		}


		// Insert into ColorCollection at index.
		internal	void	Insert( Color value, int index )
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
			_buffer[ index ] = (Color)value;
		}

		// Inset buffer into ColorCollection (merge)
		// at index.
		internal	void	Insert( Color[] buffer, int index )
		{
			Insert( buffer, 0, buffer.Length, index );
		}

		// Inset buffer into ColorCollection (merge)
		// at index.
		internal	void	Insert( Color[] buffer, int size, int index )
		{
			Insert( buffer, 0, size, index );
		}

		// Inset buffer into ColorCollection (merge)
		// at index.
		internal	void	Insert( Color[] buffer, int offset, int size, int index )
		{
			// An index at or past the end appends the run instead.
			if( index >= _size )
			{
				Add( buffer, offset, size );
				return;
			}
			int i = offset;
			int m = buffer.Length;
			if( m > ( offset + size ) )
				m = offset + size;
			// Makes room for the whole clipped run before shifting.
			while( ( _size + m - i ) > _capacity )
				Grow();
			ShiftRight( index, m - i );
			while( i < m )
			{
				_buffer[ index ] = (Color)buffer[ i ];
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

		// Clear the ColorCollection.
		internal	void	Clear()
		{
			for( int i = 0; i < _size; i++ )
				_buffer[ i ] = null;
			_size = 0;
		}

		private	Color[]		_buffer;
		private	int			_size;
		private	int			_capacity;
		private	int			_growCapacity;
	}
}
