using System;
using System.IO;

namespace Xceed.Compression
{
	public class UncompressedDecompressor : Decompressor
	{
		/// <summary>
		/// Copies the input unchanged and reports nothing left over, because every byte counts as
		/// output.
		/// </summary>
		public override int Decompress( byte[] buffer, int offset, int count, ref bool endOfData, out byte[] decompressed, out int remaining )
		{
			//Array.Copy will throw the correct exceptions if offset, count or buffer are invalid.

			decompressed = new byte[ count ];
			Array.Copy( buffer, offset, decompressed, 0, count );
			remaining = 0;
			return count;
		}

		public override Stream CreateDecompressorStream( Stream stream )
		{
			return stream;
		}
	}
}
