/*
 * Declares a byte sink that exposes its accumulated buffer and size, carries an encryptor, a
 * format and a Unicode switch, and writes bytes, characters, text, numbers, booleans or another
 * stream.
 */
using Xceed.Pdf.Utils;

namespace Xceed.Pdf.Utils
{
	public interface IOutputStream
	{
		byte[] Buffer{ get; }
		int Size{ get; }
		Encryptor Encryptor{ get; set; }
		StreamFormat Format{ get; set; }
		bool Unicode{ get; set; }
		void Write( byte b );
		void Write( byte[] buffer );
		void Write( byte[] buffer, int size );
		void Write( byte[] buffer, int offset, int size );
		void Write( IOutputStream stream );
		void Write( char ch );
		void Write( char[] text );
		void Write( char[] text, int size );
		void Write( char[] text, int offset, int size );
		void Write( string text );
		void Write( int value );
		void Write( long value );
		void Write( ulong value );
		void Write( float value );
		void Write( bool value );
		/// <summary>
		/// The unchecked writes take the same arguments as the byte and stream Write overloads,
		/// with no char, text or number forms.
		/// </summary>
		void WriteUnchecked( byte[] buffer );
		void WriteUnchecked( byte[] buffer, int size );
		void WriteUnchecked( byte[] buffer, int offset, int size );
		void WriteUnchecked( IOutputStream stream );
		void Clear();
	}
}
