/*
 * Carries refresh state on top of ZipReadStream: the end header, the disk and offset of the first
 * header, noname folder naming, and a count of headers read.
 */
using System.IO;
using Xceed.FileSystem;
using Xceed.Utils.Streams;

namespace Xceed.Zip
{
	internal class ZipRefreshStream : ZipReadStream
	{
		/// <summary>
		/// The constructors set none of these fields, so they start at null or zero until callers
		/// fill them.
		/// </summary>
		public EndHeader	EndHeader;
		public uint			FirstHeaderDisk;
		public long			FirstHeaderOffset;
		public string		NonameFolder;
		public int			NonameIndex;
		public ulong		NumHeadersRead;
		
		public ZipRefreshStream( FileSystemEventsSession session, ZipStorage storage, Stream readStream ) : base( session, storage, readStream )
		{}

		public ZipRefreshStream( FileSystemEventsSession session, ZipStorage storage, Stream stream, bool forWriting ) : base( session, storage, stream, forWriting )
		{}
	}
}
