using System;
using System.IO;
using Xceed.Utils.Exceptions;

namespace Xceed.Compression
{
	public class UncompressedCompressor : Compressor
	{
		/// <summary>
		/// Copies the input unchanged. The endOfData argument has no effect.
		/// </summary>
		public override int Compress( byte[] buffer, int offset, int count, bool endOfData, out byte[] compressed )
		{
			//Array.Copy will throw the correct exceptions if offset, count or buffer are invalid.

			compressed = new byte[ count ];
			Array.Copy( buffer, offset, compressed, 0, count );
			return count;
		}

		public override Stream CreateCompressorStream( Stream stream )
		{
			return stream;
		}
	}
}
