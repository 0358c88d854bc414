/*
 * Describes one font used by the document and writes it as a PDF font dictionary. An array-backed
 * list alongside it keeps such entries in order. The index gives the resource name. The optional
 * font, encoding, widths, Unicode map and descriptor decide which entries WriteBody emits, and the
 * last four are written as references to those separate objects. The list grows its own buffer and
 * shifts entries for inserts and removals, keeping its count apart from the array length.
 */
using System;
using Xceed.Pdf.Utils;
using Xceed.Pdf.Atoms;

namespace Xceed.Pdf
{
	public class FontReference : Object
	{
		private int _index;
		private Font _font;
		private FontDescriptor _fontDescriptor;
		private Encoding _encoding;
		private Widths _widths;
		private UnicodeMap _unicodeMap;

		public FontReference() : this( 0 )
		{
		}

		public FontReference( int index )
		{
			_index = index;
			_font = null;
			_fontDescriptor = null;
			_encoding = null;
			_widths = null;
			_unicodeMap = null;
		}

		public int Index
		{
			get{ return _index; }
			set{ _index = value; }
		}

		internal Font Font
		{
			get{ return _font; }
			set{ _font = value; }
		}

		internal FontDescriptor FontDescriptor
		{
			get{ return _fontDescriptor; }
			set{ _fontDescriptor = value; }
		}

		internal Encoding Encoding
		{
			get{ return _encoding; }
			set{ _encoding = value; }
		}

		internal Widths Widths
		{
			get{ return _widths; }
			set{ _widths = value; }
		}

		internal UnicodeMap UnicodeMap
		{
			get{ return _unicodeMap; }
			set{ _unicodeMap = value; }
		}

		/// <summary>
		/// Builds the name by prefixing the index with R, so index 3 gives "R3"; two entries
		/// sharing an index get the same name.
		/// </summary>
		public string ResourceName()
		{
			return( "R" + _index.ToString() );
		}

		protected override void WriteBody( IOutputStream stream )
		{
			Atoms.Dictionary dict = new Atoms.Dictionary();
			dict.WrapBound = 1;
			
			Atoms.Dictionary.EntryCollection ec = dict.Content;
			ec.Add( new Atoms.Name("Type"), new Atoms.Name("Font") );
			// Without a font, only Type and the optional references below are written: no Subtype,
			// BaseFont or character range.
			if( _font != null )
			{
				// A font type outside these four cases adds no Subtype entry.
				switch( _font.Type )
				{
					case FontType.Type0:
						ec.Add( new Atoms.Name("Subtype"), new Atoms.Name("Type0") );
						break;
					case FontType.Type1:
						ec.Add( new Atoms.Name("Subtype"), new Atoms.Name("Type1") );
						break;
					case FontType.TrueType:
						ec.Add( new Atoms.Name("Subtype"), new Atoms.Name("TrueType") );
						break;
					case FontType.Type3:
						ec.Add( new Atoms.Name("Subtype"), new Atoms.Name("Type3") );
						break;
				}

				// The internal name wins when it is non-empty; otherwise the plain font name is
				// used.
				ec.Add( new Atoms.Name("BaseFont"), new Atoms.Name(!string.IsNullOrEmpty(_font.InternalName) ? _font.InternalName : _font.Name) );

				// Symbolic fonts, and fonts with no encoding, skip the Encoding entry and claim
				// the full 0 to 255 code range instead.
				if( !_font.Symbolic && _encoding != null )
				{
					ec.Add( new Atoms.Name("FirstChar"), new Atoms.Integer(_encoding.FirstIndex) );
					ec.Add( new Atoms.Name("LastChar"), new Atoms.Integer(_encoding.LastIndex) );
					ec.Add( new Atoms.Name("Encoding"), new Atoms.Reference(_encoding) );
				}
				else
				{
					ec.Add( new Atoms.Name("FirstChar"), new Atoms.Integer(0) );
					ec.Add( new Atoms.Name("LastChar"), new Atoms.Integer(255) );
				}
			}
			if( _widths != null )
			{
				ec.Add( new Atoms.Name("Widths"), new Atoms.Reference(_widths) );
			}
			if( _unicodeMap != null )
			{
				ec.Add( new Atoms.Name("ToUnicode"), new Atoms.Reference(_unicodeMap));
			}
			if( _fontDescriptor != null )
			{
				ec.Add( new Atoms.Name("FontDescriptor"), new Atoms.Reference(_fontDescriptor) );
			}

			// write data
			dict.Write( stream );
		}
	}

	#region FontReferenceCollection class

	/// <summary>
	/// Growable list of font references over a plain array: Size counts the live entries, while the
	/// array length is the capacity.
	/// </summary>
	internal class FontReferenceCollection
	{
		private FontReference[] _buffer;
		private int _size;
		private int _capacity;
		/// <summary>
		/// Zero means double on each growth; any other value is added to the capacity each time.
		/// </summary>
		private int _growCapacity;

		internal FontReferenceCollection() : this(10)
		{
		}

		internal FontReferenceCollection( int capacity )
		{
			_capacity = capacity;
			_growCapacity = 0;
			_buffer = new FontReference[capacity];
			_size = 0;
		}

		/// <summary>
		/// Exposes the backing array itself; slots at or past Size are spare capacity.
		/// </summary>
		internal FontReference[] Buffer
		{
			get{ return( _buffer ); }
		}

		internal int Size
		{
			get{ return _size; }
		}

		internal int GrowCapacity
		{
			get{ return _growCapacity; }
			set{ _growCapacity = value; }
		}

		/// <summary>
		/// Checks only the array bounds, not Size, so an index between Size and the capacity reads
		/// or writes a spare slot.
		/// </summary>
		internal FontReference this[int index]
		{
			get{ return _buffer[index]; }
			set{ _buffer[index] = value; }
		}

		private void Grow()
		{
			if( _growCapacity == 0 )
			{
				// Doubling; Max keeps a zero capacity moving, from 0 to 1.
				_capacity += Math.Max( _capacity, 1 );
			}
			else
			{
				_capacity += _growCapacity;
			}
			FontReference[] tempBuffer = new FontReference[_capacity];
			// Only the first Size entries are copied into the fresh array.
			for( int i = 0; i< _size; i++ )
			{
				tempBuffer[i] = _buffer[i]; 
			}
			_buffer = tempBuffer;
		}

		// shift buffer content to the right from index 
		// shift indicate how many units we must shift to
		private void ShiftRight( int index, int shift )
		{
			int i = 0;
			// Walks from the last entry down to index, moving each one shift places right and
			// clearing its old slot. With Size 3, index 1 and shift 1, entry 2 goes to 3, then 1
			// goes to 2, and Size becomes 4. The buffer must already hold Size plus shift slots.
			while(_size-i > index )
			{
				i++;
				_buffer[_size+shift-i] = _buffer[_size-i];
				_buffer[_size-i] = null;
			}
			_size += shift;
		}

		// shift the element at index to the left 
		private void ShiftLeft( int index, int shift )
		{
			int source = index - shift;
			int destination = index;
			int i = source;
			int j = 0;
			// Copies each entry from index onward into the slot shift places to its left; source
			// is the slot written and destination the slot read.
			while(i < _size )
			{
				if( ( source >= 0 )&&( source < _size ) &&
					( destination >= 0 )&& ( destination < _size ) )
				{
					_buffer[source] = _buffer[destination];
					j++;
				}
				source++;
				destination++;
				i++;
			}
			// The new size is the first vacated slot plus the entries moved. Removing index 1 from
			// four entries copies 2 to 1 and 3 to 2, so j is 2 and Size is 2 - 1 + 2 = 3.
			_size = index - shift + j;
			if(  _size < 0 )
			{
				// A negative result clamps to an empty list.
				_size = 0;
			}
		}

		internal int Add( FontReference value )
		{
			if( _size >= _capacity )
			{
				Grow();
			}
			_buffer[_size] = value;
			_size++;
			// Returns the position where the value was stored.
			return( _size - 1 );
		}

		internal void Add( FontReference[] buffer )
		{
			Add( buffer, 0, buffer.Length );
		}

		internal void Add( FontReference[] buffer, int size )
		{
			Add( buffer, 0, size );
		}

		internal void Add( FontReference[] buffer, int offset, int size )
		{
			int i = offset;
			int s = buffer.Length;
			// The copy stops at the end of the source array or at offset plus size, whichever
			// comes first.
			if( s > (offset + size) )
			{
				s = offset+size;
			}
			// A large batch may need several rounds of growth.
			while( _size + (s - i) > _capacity )
			{
				Grow();
			}
			for(; i < s; i++ )
			{
				_buffer[_size] = buffer[i]; 
				_size++;
			}
		}

		internal void Insert( FontReference value, int index )
		{
			// An index at or past the end appends instead of shifting.
			if( index >= _size )
			{
				Add( value );
				return;
			}
			// One free slot is enough for ShiftRight by one.
			if( _size >= _capacity )
			{
				Grow();
			}
			ShiftRight( index, 1 );
			_buffer[index] = value;
		}

		internal void Insert( FontReference[] buffer, int index )
		{
			Insert( buffer, 0, buffer.Length, index );
		}

		internal void Insert( FontReference[] buffer, int size, int index )
		{
			Insert( buffer, 0, size, index );
		}

		internal void Insert( FontReference[] buffer, int offset, int size, int index )
		{
			if( index >= _size )
			{
				Add( buffer, offset, size );
				return;
			}
			int i = offset;
			int s = buffer.Length;
			if( s > (offset + size) )
			{
				s = offset+size;
			}
			while( _size + (s - i) > _capacity )
			{
				Grow();
			}
			// An empty range shifts nothing and leaves the list unchanged.
			if( s > i )
			{
				ShiftRight( index, s - i );
			}
			for(; i < s; i++ )
			{
				_buffer[index] = buffer[i];
				index++;
			}
		}

		internal void Remove( int index )
		{
			// Pulls every entry after index one place left, over it.
			ShiftLeft( index+1, 1 );
		}

		internal void Remove( int index, int count )
		{
			// When index is inside the list but index plus count runs past the end, nothing is
			// copied and Size drops to index.
			ShiftLeft( index + count, count );
		}

		internal void Clear()
		{
			// Nulls the used slots so removed references are no longer held; the capacity is kept.
			for( int i = 0 ; i < _size; i++ )
			{
				_buffer[i] = null;
			}
			_size = 0;
		}
	}
	#endregion
}
