using System;

namespace Xceed.Pdf.Utils.Resources
{
	/// <summary>
	/// Growable array of brushes. An out-of-range read returns the first entry instead of throwing.
	/// </summary>
	internal class BrushCollection
	{
		internal BrushCollection()
			: this( 10 )
		{
		}

		internal BrushCollection( int capacity )
		{
			_capacity	= capacity;
			_growCapacity	= 0;
			_buffer		= new Xceed.Drawing.Brush[ capacity ];
			_size		= 0;
		}

		internal Xceed.Drawing.Brush[] Buffer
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

		internal Xceed.Drawing.Brush this[ int index ]
		{
			get
			{
				// Any index below zero or at or past Size falls back to slot 0. On an empty
				// collection that slot is null.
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
			Xceed.Drawing.Brush[] tempBuffer = new Xceed.Drawing.Brush[ _capacity ];
			for( int i = 0; i < _size; i++ )
				tempBuffer[ i ] = _buffer[ i ];
			_buffer = tempBuffer;
		}

		/// <summary>
		/// Copies backwards from the end so none is overwritten early. Vacated slots become null,
		/// and the caller must have room for _size + shift.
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
		/// Removes the shift entries below index by moving the tail down. Example: Size 5,
		/// Remove(1) gives ShiftLeft(2, 1) and Size 4.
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

		// Add to end of BrushCollection.
		internal	int	Add( Xceed.Drawing.Brush value )
		{
			if( _size >= _capacity )
				Grow();
			_buffer[ _size ] = value;
			_size++;
			return _size - 1;
		}

		// Add buffer to end of BrushCollection.
		// This merges the two buffers.
		internal	void	Add( Xceed.Drawing.Brush[] buffer )
		{
			Add( buffer, 0, buffer.Length );
		}

		// Add buffer to end of BrushCollection.
		// This merges the two buffers.
		internal	void	Add( Xceed.Drawing.Brush[] buffer, int size )
		{
			Add( buffer, 0, size );
		}
		
		// Add buffer to end of BrushCollection.
		// This merges the two buffers.
		internal	void	Add( Xceed.Drawing.Brush[] buffer, int offset, int size )
		{
			// The copied range is offset up to offset + size, clipped to buffer.Length.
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


		// Insert into BrushCollection at index.
		internal	void	Insert( Xceed.Drawing.Brush value, int index )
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

		// Inset buffer into BrushCollection (merge)
		// at index.
		internal	void	Insert( Xceed.Drawing.Brush[] buffer, int index )
		{
			Insert( buffer, 0, buffer.Length, index );
		}

		// Inset buffer into BrushCollection (merge)
		// at index.
		internal	void	Insert( Xceed.Drawing.Brush[] buffer, int size, int index )
		{
			Insert( buffer, 0, size, index );
		}

		// Inset buffer into BrushCollection (merge)
		// at index.
		internal	void	Insert( Xceed.Drawing.Brush[] buffer, int offset, int size, int index )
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

		// Clear the BrushCollection.
		internal	void	Clear()
		{
			for( int i = 0; i < _size; i++ )
				_buffer[ i ] = null;
			_size = 0;
		}

		private	Xceed.Drawing.Brush[]	_buffer;
		private	int			_size;
		private	int			_capacity;
		private	int			_growCapacity;
	}
}
