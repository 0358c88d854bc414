/*
 * Supplies the cache with UTF-8 BinaryWriters over fixed 64 KB in-memory buffers, rewound for
 * reuse.
 */
using System.IO;

namespace Xceed.Zip
{
	internal class ZipHeaderBinaryWriterCache : Xceed.Utils.Collections.ObjectCache<BinaryWriter>
	{
		protected override BinaryWriter CreateObject()
		{
			byte[] memoryBuffer = new byte[ 65536 ];
			return new BinaryWriter( new MemoryStream( memoryBuffer, 0, memoryBuffer.Length, true, true ), System.Text.Encoding.UTF8 );
		}

		protected override void ResetObject( BinaryWriter writer )
		{
			// Only the position rewinds, so bytes from earlier use remain beyond it.
			writer.BaseStream.Position = 0;
		}
	}
}
