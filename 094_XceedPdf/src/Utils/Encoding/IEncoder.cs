/*
 * Declares encoding of a whole buffer, a prefix or a slice into a ByteArray.
 */
using Xceed.Pdf.Utils.Collections;

namespace Xceed.Pdf.Utils.Encoding
{
	public interface IEncoder
	{
		ByteArray Encode( byte[] buffer );
		ByteArray Encode( byte[] buffer, int size );
		ByteArray Encode( byte[] buffer, int offset, int size );
	}
}
