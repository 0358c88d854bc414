/*
 * Supplies the ObjectCache base with UTF-8 BinaryWriters over fixed 64 KiB memory buffers, and
 * rewinds a writer to position zero when the base resets it.
 */
using System.Text;
using System.IO;

using Xceed.Utils.Streams;
using Xceed.Utils.Collections;

namespace Xceed.Zip
{
  internal class ZipHeaderBinaryWriterCache : ObjectCache<BinaryWriter>
  {
    #region protected methods

    protected override BinaryWriter CreateObject()
    {
			// The MemoryStream over this array cannot grow, so writes past 65536 bytes throw.
			byte[] buffer = new byte[ 65536 ];
      return new BinaryWriter( new MemoryStream( buffer, 0, buffer.Length, true, true ), Encoding.UTF8 );
    }

    protected override void ResetObject( BinaryWriter writer )
    {
      writer.BaseStream.Position = 0;
    }

    #endregion protected methods
  }
}
