using System;
using System.IO;
namespace Xceed.Compression
{

	/// <summary>

	/// Reads uncompressed data blocks.

	/// </summary>

public class UncompressedDecompressor : Decompressor

{

	/// <summary>

	/// Reads uncompressed data.

	/// </summary>

	public override Stream CreateDecompressorStream(Stream stream)

    {

        // The caller's stream is returned as is, so closing the result closes it too.
        return stream;

	}

	/// <summary>

	/// Decompressed the specified buffer.

	/// </summary>

	/// <param name="buffer">The buffer.</param>

	/// <param name="offset">The offset.</param>

	/// <param name="count">The count.</param>

	/// <param name="endOfData">if set to <c>true</c> [end of data].</param>

	/// <param name="decompressed">The decompressed.</param>

	/// <param name="remaining">The remaining.</param>

	/// <returns></returns>

	public override int Decompress(byte[] buffer, int offset, int count, ref bool endOfData, out byte[] decompressed, out int remaining)

	{

		// The output is always a copy of exactly count bytes; endOfData is left unchanged.
		decompressed = new byte[ count ];

		Array.Copy( buffer, offset, decompressed, 0, count );

		// All input is consumed, so nothing is ever left over.
		remaining = 0;



		return count;

	}

}

}
