/*
 * Collects bytes in a growable array. The Write overloads turn characters, strings, numbers and
 * booleans into bytes and pass each byte through Write(byte), which applies Format: Hex writes two
 * digits per byte, Escape adds backslashes, and Default copies the byte. With Unicode set, every
 * character becomes two bytes, high byte first. WriteUnchecked copies raw bytes with no
 * formatting, and Clear resets the length so the buffer can be reused.
 */
using System;
using Xceed.Pdf.Utils.Misc;
using Xceed.Pdf.Utils.Misc.Assert;

namespace Xceed.Pdf.Utils
{
	public class OutputStream: IOutputStream
	{
		// Constructors
		internal OutputStream(): this( 128 )
		{
		}

		internal OutputStream( int capacity )
		{
			_capacity = capacity;
			_buffer = new byte [ capacity ];
			_size = 0;
			_encryptor = null;
			_format = StreamFormat.Default;
			_unicode = false;
		}


		// Properties
		public byte [] Buffer
		{
			// Returns the backing array itself; only the first Size bytes are written data.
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

		public Encryptor Encryptor
		{
			get
			{
				return _encryptor;
			}
			set
			{
				  _encryptor = value;
			}
		}

		public StreamFormat Format
		{
			get
			{
				return _format;
			}
			set
			{
				_format = value;
			}
		}

		public bool Unicode
		{
			get
			{
				return _unicode;
			}
			set
			{
				_unicode = value;
			}
		}


		// Methods 
		private void Grow()
		{
			// Doubles capacity, with Max giving 1 when capacity is 0, and copies the used bytes to
			// the new array.
			_capacity = _capacity + Math.Max(_capacity, 1);
			byte[] tmp = new byte[ _capacity ];

			for ( int count = 0; count < _size; ++count )
				tmp[ count ] = _buffer[ count ];

			_buffer = tmp;
		}

		public void Write( byte b )
		{
			// Every format writes at most two bytes per input byte, so making room for two first
			// keeps every branch in bounds.
			while ( _size + 2 > _capacity )
				Grow();

			switch( _format )
			{
				case StreamFormat.Hex:
				{
					// Each nibble indexes Defs.HexDigits, so 0xAB writes the entries at 10 and
					// then 11.
					byte high = ( byte ) ( Defs.HexDigits[ b >> 4 ] );
					byte low = ( byte ) ( Defs.HexDigits[ b & 0x0F ] );

					_buffer[ _size++ ] = high ;
					_buffer[ _size++ ] = low;
					return;
				}
                
				// Parentheses and backslash are preceded by a backslash, and a carriage return
				// becomes \r; all other bytes pass through unchanged.
				case StreamFormat.Escape:
				{
					if ( b == ( byte ) '(' ) 
						_buffer[ _size++ ] = ( byte ) '\\';

					if ( b == ( byte ) ')' ) 
						_buffer[ _size++ ] = ( byte ) '\\';

					if ( b == ( byte ) '\\' ) 
						_buffer[ _size++ ] = ( byte ) '\\';

					// A carriage return is written as the two-byte escape \r.
					if ( b == ( byte ) '\r' )
					{
						_buffer[ _size++ ] = ( byte ) '\\';
						b = ( byte ) 'r';
					}

					_buffer[ _size++ ] = b;
					return;
				}

				default:
				{
					_buffer[ _size++ ] = b;
					return;
				}
			}
		}

		public void Write( byte [] buffer )
		{			
			Write( buffer, 0, buffer.Length );
		}

		public void Write( byte [] buffer, int size )
		{
			Write( buffer, 0, size );
		}

		public void Write( byte [] buffer, int offset, int size )
		{
			int readPosition = offset;
			int length = buffer.Length;

			// The end is clipped to the array length, so offset 2 and size 10 on five bytes write
			// three, and each byte still goes through Format.
			if ( length > ( offset + size ) )
				length = offset + size;

			while ( readPosition < length )
			{
				Write( buffer[ readPosition ] );
				++readPosition;
			}
		}

		public void Write( IOutputStream stream )
		{
			// Unlike WriteUnchecked, this overload passes the other stream's bytes through Format.
			Write( stream.Buffer, stream.Size );
		}

		public void Write( char ch )
		{
			if ( _unicode == true )
			{
				// The char is split big-endian: 0x0141 writes 0x01 then 0x41, while without
				// Unicode the cast keeps only 0x41.
				byte high = ( byte ) ( ch >> 8 );
				byte low = ( byte ) ( ch );

				Write( high );
				Write( low );
			}
			else
				Write( ( byte ) ch );
		}

		public void Write( char [] text )
		{
			Write( text, 0, text.Length );
		}

		public void Write( char [] text, int size )
		{
			Write( text, 0, size );
		}

		public void Write( char [] text, int offset, int size )
		{
			int readPosition = offset;
			int length = text.Length;

			if ( length > ( offset + size ) )
				length = offset + size;

			if ( _unicode == true )
			{
				while ( readPosition < length )
				{
					char ch = text[ readPosition ];

					byte high = ( byte ) ( ch >> 8 );
					byte low = ( byte ) ( ch );

					Write( high );
					Write( low );
					++readPosition;
				}
			}
			else
			{
				while ( readPosition < length )
				{
					Write( ( byte  ) text[ readPosition ] );
					++readPosition;
				}
			}
		}

		public void Write( string text )		 
		{
			int count = 0;
			int limit = text.Length;

			if ( _unicode == true )
			{
				while ( count < limit )
				{
					char ch = text[ count ];

					byte high = ( byte ) ( ch >> 8 );
					byte low = ( byte ) ( ch );

					Write( high );
					Write( low );
					++count;
				}
			}
			else
			{
				while ( count < limit )
				{
					Write( ( byte  ) text[ count ] );
					++count;
				}
			}
		}

		public void Write( int value )
		{
			// Numbers are written as their ToString text, one byte per character, or two bytes per
			// character with Unicode.
			Write( value.ToString() );
		}

		public void Write( long value )
		{
			Write( value.ToString() );
		}

		public void Write( ulong value )
		{
			Write( value.ToString() );
		}

		public void Write( float value )
		{
			Write( Converter.ToString( value, 3 ) );
		}

		public void Write( bool value )
		{
			if ( value )
				Write( "true" );
			else
				Write( "false" );
		}

		/// <summary>
		/// Like WriteUnchecked with an offset, these two overloads copy raw bytes and so skip the Hex
		/// or Escape format.
		/// </summary>
		public void WriteUnchecked( byte [] buffer )
		{			  
			WriteUnchecked( buffer, 0, buffer.Length );
		}

		public void WriteUnchecked( byte [] buffer, int size )
		{
			WriteUnchecked( buffer, 0, size );
		}

		public void WriteUnchecked( byte [] buffer, int offset, int size )
		{
			int readPosition = offset;
			int length = buffer.Length;

			if ( length > ( offset + size ) )
				length = offset + size;

			// Grows until the whole clipped range fits, then copies the bytes as they are,
			// bypassing both Format and Unicode.
			while( ( _size + ( length - readPosition ) ) > _capacity )
				Grow();

			while ( readPosition < length )
			{
				_buffer[ _size ] = buffer[ readPosition ];

				++_size;
				++readPosition;
			}
		}

		public void WriteUnchecked( IOutputStream stream )
		{
			// Copies the first Size bytes of the other stream's buffer.
			byte [] buffer = stream.Buffer;
			int readPosition = 0;
			int size =  stream.Size;

			while( ( _size + size ) > _capacity )
				Grow();

			while ( readPosition < size )
			{
				_buffer[ _size ] = buffer[ readPosition ];

				++_size;
				++readPosition;
			}
		}

		public void Clear()
		{
			// Only the length resets; capacity and old bytes stay, and the next write overwrites
			// them.
			_size = 0;
		}

		//variables
		private byte [] _buffer;
		private int _size;
		private int _capacity;
		private Encryptor _encryptor;
		private StreamFormat _format;
		private bool _unicode;
	};
}
