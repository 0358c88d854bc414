/*
 * Declares decoding of a whole buffer, a prefix or a slice into a ByteArray.
 */
using Xceed.Pdf.Utils.Collections;

namespace Xceed.Pdf.Utils.Encoding
{
	public interface IDecoder
	{
		ByteArray Decode( byte[] buffer );
		ByteArray Decode( byte[] buffer, int size );
		ByteArray Decode( byte[] buffer, int offset, int size );
	}
}
