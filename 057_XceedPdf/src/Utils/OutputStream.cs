/*
 * Accumulates PDF bytes in a growable array. Every formatted Write funnels into Write(byte), which
 * applies Format: Hex turns each byte into two hex digits, Escape puts a backslash before
 * parentheses, backslash and carriage return, and Default copies the byte unchanged. Characters
 * and strings pass through the Unicode flag first, and numbers are written as text. The
 * WriteUnchecked overloads bypass formatting entirely, and Clear rewinds Size so the buffer can be
 * reused.
 */
using System;
using Xceed.Pdf.Utils.Misc;

namespace Xceed.Pdf.Utils
{
  	public class OutputStream : IOutputStream
  	{
    		/// <summary>
    		/// Only the first _size bytes are data; the array's length is the capacity.
    		/// </summary>
    		private byte[] _buffer;
    		private int _size;
    		private int _capacity;

    		private Encryptor _encryptor;
    		private StreamFormat _format;
    		private bool _unicode;

    		#region constructors

    		internal OutputStream( ) : this( 128 )
    		{
    		}

    		internal OutputStream( int capacity )
    		{
      			_capacity = capacity;
      			_buffer = new byte[ capacity ];
      			_size = 0;
      			_encryptor = null;
      			_format = StreamFormat.Default;
      			_unicode = false;
    		}

    		#endregion constructors
    		#region public properties

    	/// <summary>
    	/// The live array, whose length is the capacity. Readers take Size bytes from it, and Grow
    	/// swaps it for a new array.
    	/// </summary>
    	public byte[] Buffer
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

    		#endregion public properties
    		#region private methods

    		/// <summary>
    		/// Doubles the capacity; a capacity of 0 grows to 1.
    		/// </summary>
    		private void Grow( )
    		{
      			_capacity = _capacity + Math.Max(_capacity, 1);

      			byte[] buffer = new byte[ _capacity ];

      			for( int i = 0; i < _size; i++ )
      			{
        				buffer[ i ] = _buffer[ i ];
      			}

      			_buffer = buffer;
    		}

    		#endregion private methods

    	public void Write( byte b )
    	{
      		// Room for two bytes is ensured because Hex and Escape can emit two bytes for one
      		// input byte.
      		while( _size + 2 > _capacity )
      		{
        			Grow( );
      		}

      		switch( _format )
      		{
        			case StreamFormat.Hex:
        				{
          					// The high nibble is written first, so 0xA7 picks the digits at 10 and
          					// 7 in the table.
          					byte highOrder = ( byte )( Defs.HexDigits[ b >> 4 ] );
          					byte lowOrder = ( byte )( Defs.HexDigits[ b & 0x0F ] );

          					_buffer[ _size++ ] = highOrder;
          					_buffer[ _size++ ] = lowOrder;

          					break;
        				}
        			case StreamFormat.Escape:
        				{
          					// Parentheses and backslash get a leading backslash, so ( becomes \( ;
          					// line feeds and all other bytes pass unchanged.
          					if( b == '(' )
            					_buffer[ _size++ ] = ( byte )'\\';

          					if( b == ')' )
            					_buffer[ _size++ ] = ( byte )'\\';

          					if( b == '\\' )
            					_buffer[ _size++ ] = ( byte )'\\';

          					// A carriage return is written as the two-byte escape \r.
          					if( b == '\r' )
          					{
            					_buffer[ _size++ ] = ( byte )'\\';
            					b = ( byte )'r';
          					}

          					_buffer[ _size++ ] = b;
          					break;
        				}
        			default:
        				{
          					_buffer[ _size++ ] = b;
          					break;
        				}
      		}
    	}

    	public void Write( byte[] buffer )
    	{
      		Write( buffer, 0, buffer.Length );
    	}

    	public void Write( byte[] buffer, int size )
    	{
      		Write( buffer, 0, size );
    	}

    	public void Write( byte[] buffer, int offset, int size )
    	{
      		int i = offset;
      		// The end is clamped to the array length: length 4, offset 1, size 10 writes bytes
      		// 1..3.
      		int s = buffer.Length;

      		if( s > offset + size )
      		{
        			s = offset + size;
      		}

      		while( i < s )
      		{
        			Write( buffer[ i ] );

        			i++;
      		}
    	}

    	/// <summary>
    	/// Unlike WriteUnchecked, this runs the other stream's used bytes through this stream's
    	/// Format again.
    	/// </summary>
    	public void Write( Xceed.Pdf.Utils.IOutputStream stream )
    	{
      		Write( stream.Buffer, stream.Size );
    	}

    	public void Write( char ch )
    	{
      		// In Unicode mode the char goes out big-endian, so 0x00E9 becomes 0x00 then 0xE9, and
      		// each byte is formatted by Write(byte), so Hex gives four digits. Without Unicode the
      		// cast keeps only the low byte, so 0x0141 becomes 0x41.
      		if( _unicode == true )
      		{
        			byte highOrder = ( byte )( ch >> 8 );
        			byte lowOrder = ( byte )( ch );

        			Write( highOrder );
        			Write( lowOrder );
      		}
      		else
      		{
        			Write( ( byte )ch );
      		}
    	}

    	public void Write( char[] text )
    	{
      		Write( text, 0, text.Length );
    	}

    	public void Write( char[] text, int size )
    	{
      		Write( text, 0, size );
    	}

    	public void Write( char[] text, int offset, int size )
    	{
      		int i = offset;
      		int c = text.Length;

      		// Clamped the same way as the byte overload: the end stops at the array length.
      		if( c > offset + size )
      		{
        			c = offset + size;
      		}

      		if( _unicode == true )
      		{
        			while( i < c )
        			{
          				char ch = text[ i ];

          				byte highOrder = ( byte )( ch >> 8 );
          				byte lowOrder = ( byte )( ch );

          				Write( highOrder );
          				Write( lowOrder );

          				i++;
        			}
      		}
      		else
      		{
        			while( i < c )
        			{
          				Write( ( byte )text[ i ] );

          				i++;
        			}
      		}
    	}

    	public void Write( string text )
    	{
      		int i = 0;
      		int c = text.Length;

      		if( _unicode == true )
      		{
        			while( i < c )
        			{
          				char ch = text[ i ];

          				byte highOrder = ( byte )( ch >> 8 );
          				byte lowOrder = ( byte )( ch );

          				Write( highOrder );
          				Write( lowOrder );

          				i++;
        			}
      		}
      		else
      		{
        			while( i < c )
        			{
          				Write( ( byte )text[ i ] );

          				i++;
        			}
      		}
    	}

    	public void Write( int value )
    	{
      		Write( value.ToString( ) );
    	}

    	public void Write( long value )
    	{
      		Write( value.ToString( ) );
    	}

    	public void Write( ulong value )
    	{
      		Write( value.ToString( ) );
    	}

    	/// <summary>
    	/// Floats go through Converter.ToString with 3 as its second argument, then are written as
    	/// text like any other string.
    	/// </summary>
    	public void Write( float value )
    	{
      		Write( Converter.ToString( value, 3 ) );
    	}

    	/// <summary>
    	/// Booleans become the lowercase words true and false, which are the PDF keywords.
    	/// </summary>
    	public void Write( bool value )
    	{
      		if( value == true )
      		{
        			Write( "true" );
      		}
      		else
      		{
        			Write( "false" );
      		}
    	}

    	/// <summary>
    	/// Like the overload with an offset, these two overloads copy bytes with no formatting.
    	/// </summary>
    	public void WriteUnchecked( byte[] buffer )
    	{
      		WriteUnchecked( buffer, 0, buffer.Length );
    	}

    	public void WriteUnchecked( byte[] buffer, int size )
    	{
      		WriteUnchecked( buffer, 0, size );
    	}

    	/// <summary>
    	/// Grows up front until the whole chunk fits, then copies the bytes as they are.
    	/// </summary>
    	public void WriteUnchecked( byte[] buffer, int offset, int size )
    	{
      		int i = offset;
      		int c = buffer.Length;

      		if( c > offset + size )
      		{
        			c = offset + size;
      		}

      		while( ( _size + c - i ) > _capacity )
      		{
        			Grow( );
      		}

      		while( i < c )
      		{
        			_buffer[ _size ] = buffer[ i ];
        			_size++;

        			i++;
      		}
    	}

    	/// <summary>
    	/// Copies the source's first Size bytes raw; Format, Unicode and Encryptor play no part.
    	/// </summary>
    	public void WriteUnchecked( Xceed.Pdf.Utils.IOutputStream stream )
    	{
      		byte[] buffer = stream.Buffer;

      		int i = 0;
      		int c = stream.Size;

      		while( ( _size + c ) > _capacity )
      		{
        			Grow( );
      		}

      		while( i < c )
      		{
        			_buffer[ _size ] = buffer[ i ];
        			_size++;

        			i++;
      		}
    	}

    	/// <summary>
    	/// Only rewinds Size. The capacity and old bytes stay, so the array is reused and stale
    	/// bytes past Size remain in Buffer until they are overwritten.
    	/// </summary>
    	public void Clear( )
    	{
      		_size = 0;
    	}
  	}
}
