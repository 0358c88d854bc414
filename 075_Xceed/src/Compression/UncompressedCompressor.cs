using System;
using System.IO;

namespace Xceed.Compression
{

	/// <summary>

	/// Creates uncompressed data blocks.

	/// </summary>

public class UncompressedCompressor : Compressor

{

	/// <summary>

	/// Creates and returns a stream that can be used to receive data that is

	/// to be compressed.

	/// </summary>

	public override Stream CreateCompressorStream(Stream stream)

	{

        // The caller's stream is returned as is, so disposing the result disposes it too.
        return stream;

	}



	/// <summary>

	/// Compresses the specified buffer.

	/// </summary>

	/// <param name="buffer">The buffer.</param>

	/// <param name="offset">The offset.</param>

	/// <param name="count">The count.</param>

	/// <param name="endOfData">if set to <c>true</c> [end of data].</param>

	/// <param name="compressed">The compressed.</param>

	/// <returns></returns>

	public override int Compress(byte[] buffer, int offset, int count, bool endOfData, out byte[] compressed)

	{

		// The data is copied, so the caller may reuse buffer; endOfData has no effect.
		compressed = new byte[ count ];

		Array.Copy( buffer, offset, compressed, 0, count );



		return count;

	}

}

}
