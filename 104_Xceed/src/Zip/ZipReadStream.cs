/*
 * Narrows ZipStream to reading and adds only a public BinaryReader field. Both constructors hand
 * every argument to the base unchanged, and the field stays null until a caller sets it.
 */
using System.IO;
using Xceed.Compression.Formats;
using Xceed.FileSystem;
using Xceed.Utils.Streams;

namespace Xceed.Zip
{
	internal class ZipReadStream : ZipStream
	{
		public BinaryReader	BinaryReader;
		public ZipReadStream( FileSystemEventsSession session, ZipStorage storage, Stream readStream ) : base( session, storage, readStream )
		{}

		public ZipReadStream( FileSystemEventsSession session, ZipStorage storage, Stream stream, bool forWriting ) : base( session, storage, stream, forWriting )
		{}
	}
}
