/*
 * Pairs a source string with an Image and keeps such pairs in a growable array that supports
 * appending, insertion and removal by shifting entries. The collection can also hold a Hashtable
 * keyed by Source, which is built only by UpdateHash. Edits made later do not update it, so
 * HashItem returns null until UpdateHash has run and otherwise reflects the contents as they were
 * at the last rebuild.
 */
using System;
using System.Drawing;

namespace Xceed.Pdf.Utils.Resources
{
  // ImageLink
  public class ImageLink
	{
  #region Protected Members

		protected string _source;
		protected System.Drawing.Image _image;

  #endregion

  #region Constructors

		public ImageLink()
		{
			_source = "";
			_image = null;
		}

  #endregion

  #region Public Properties

		public string Source
		{
			get
			{
				return _source;
			}
			set
			{
				_source = value;
			}
		}

		public System.Drawing.Image Image
		{
			get
			{
				return _image;
			}
			set
			{
				_image = value;
			}
		}

  #endregion

  #region Public Methods

		/// <summary>
		/// An overload, not an override; it returns false when the source is null.
		/// </summary>
		public bool Equals( string source )
		{
			if( _source != null && _source.Equals( source ) )
				return true;

			return false;
		}

  #endregion
	}

  // ImageLinkCollection
	public class ImageLinkCollection
	{
  #region Private Members

		private ImageLink[] _buffer;
		private int _size;
		private int _capacity;
		private int _growCapacity;
		private System.Collections.Hashtable _hash;

  #endregion

  #region Constructors

		public ImageLinkCollection() : this(10)
		{
		}

		public ImageLinkCollection( int capacity )
		{
			_capacity = capacity;
			_growCapacity = 0;
			_buffer = new ImageLink[capacity];
			_size = 0;
			_hash = null;
		}

  #endregion

  #region Public Properties

		/// <summary>
		/// The array's length is the capacity; only the first Size entries are in use.
		/// </summary>
		public ImageLink[] Buffer
		{
			get
			{
				return _buffer;
			}
		}

		public int Size
		{
			get
			{
				return _size;
			}
		}

		public int GrowCapacity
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

		/// <summary>
		/// Index checks are made only against the array length, not against Size.
		/// </summary>
		public ImageLink this[int index]
		{
			get
			{
				return _buffer[index];
			}
			set
			{
				_buffer[index] = value;
			}
		}

  #endregion

  #region Private Methods
		
		// part of implicit grow
		private void Grow()
		{
			// With no step set, the capacity doubles (0 becomes 1, 10 becomes 20); otherwise it
			// grows by GrowCapacity.
			if( _growCapacity == 0 )
				_capacity = ( _capacity == 0 ) ? 1 : _capacity + _capacity;
			else
				_capacity += _growCapacity;

			ImageLink[] temp = new ImageLink[_capacity];
			for( int i = 0; i < _size; i++ )
				temp[i] = _buffer[i];
			_buffer = temp;
		}

		// insert item in the middle (ok for at the beginning too)
		private void ShiftRight( int index, int shift )
		{
			int j = 0;
			while( _size - j > index )
			{
				j++;
				_buffer[_size + shift - j]	= _buffer[_size - j];
				// remove item, so that it will be collected by GC
				// since there is no more reference to this item because
				// it has been overwritten by the item above
				_buffer[_size - j] = null;
			}

			_size += shift;
		}

		// remove item in the middle and at the beginning too
		private void ShiftLeft( int index, int shift )
		{
			int j = index - shift;
			int k = index;
			int i = j;
			int l = 0;

			for( ; i < _size; i++ )
			{
				if( j >= 0 && j < _size && k >= 0 && k < _size )
				{
					_buffer[j] = _buffer[k];

					++l;
				}

				++j;
				++k;
			}

			_size = index - shift + l;

			if( _size < 0 )
				_size = 0;
		}

  #endregion

  #region Public Methods

		public int Add( ImageLink value )
		{
			if( _size >= _capacity )
				Grow();

			_buffer[_size]	= value;
			++_size;

			return (_size - 1);
		}

		public void Add( ImageLink[] buffer )
		{
			Add( buffer, 0, buffer.Length );
		}

		public void Add( ImageLink[] buffer, int size )
		{
			Add( buffer, 0, size );
		}

		/// <summary>
		/// The end is clamped to the source length: offset 2 and size 5 on a 4-element array copy 2
		/// items.
		/// </summary>
		public void Add( ImageLink[] buffer, int offset, int size )
		{
			int mul = offset;
			int end = buffer.Length;

			if( end > offset + size )
				end = ( offset + size );

			while( ( _size + end - mul ) > _capacity )
				Grow();

			for( ; mul < end; mul++ )
			{
				_buffer[_size]	= buffer[mul];
				++_size;
			}
		}

		// inserting item to the middle:
		public void Insert( ImageLink value, int index )
		{
			// An index at or past the end appends.
			if( index >= _size )
			{
				Add( value );
				return;
			}

			if( _size >= _capacity )
				Grow();

			ShiftRight( index, 1 );
			_buffer[index] = value;
		}

		public void Insert( ImageLink[] buffer, int index )
		{
			Insert( buffer, 0 , buffer.Length, index );
		}

		public void Insert( ImageLink[] buffer, int size, int index )
		{
			Insert( buffer, 0 , size, index );
		}

		public void Insert( ImageLink[] buffer, int offset, int size, int index )
		{
			if( index >= _size )
			{
				Add( buffer, offset, size );
				return;
			}

			int mul = offset;
			int end = buffer.Length;

			if( end > offset + size )
				end = ( offset + size );

			while( ( _size + end - mul ) > _capacity  )
				Grow();

			ShiftRight( index, end - mul );

			for( ; mul < end; mul++ )
			{
				_buffer[index]	= buffer[mul];
				++index;
			}
		}

		public void Remove( int index )
		{
			ShiftLeft( (index + 1), 1 );
		}

		public void Remove( int index, int count )
		{
			// Removes count items starting at index by pulling the tail down over them.
			ShiftLeft( (index + count), count );
		}

		/// <summary>
		/// Nulls only the used slots; the capacity stays the same.
		/// </summary>
		public void Clear()
		{
			for( int i = 0; i < _size; i++ )
				_buffer[i] = null;

			_size = 0;
		}

		// Hash API

		public void UpdateHash()
		{
			_hash = new System.Collections.Hashtable( 25 );

			for( int i = 0; i < _size; i++ )
			{
				ImageLink temp = _buffer[i];

				if( temp.Source != null )
				{
					// Entries with a null Source are skipped, and for a duplicate Source the last
					// one wins.
					if( !_hash.ContainsKey( temp.Source ) )
						_hash.Add( temp.Source, temp );
					else
						_hash[temp.Source] = temp;
				}
			}
		}

		public ImageLink HashItem( string source )
		{
			if( _hash != null )
				return (ImageLink) _hash[source];

			return null;
		}

  #endregion
	}

}
