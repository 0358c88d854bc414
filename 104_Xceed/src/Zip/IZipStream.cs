/*
 * Declares what zip streams add to pass-through and transient streams: a break flag, an event
 * session, writes with no break, a current disk number, locking, and disk changes with a reason.
 */
using System.IO;
using Xceed.FileSystem;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Streams;

namespace Xceed.Zip
{
	internal interface IZipStream : IPassThroughStream, ITransientStream
	{
		bool				AllowBreak { get; set; }
		FileSystemEventsSession Session { get; }

		void WriteNoBreak( Stream outerStream, byte[] buffer, int offset, int count );

		uint DiskNumber { get; }

		void Lock( long lockCount );

		void ChangeDisk( uint diskNumber, DiskRequiredReason reason );
	}
}
