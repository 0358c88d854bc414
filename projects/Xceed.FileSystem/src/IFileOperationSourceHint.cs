using System.IO;

namespace Xceed.FileSystem
{
  /// <summary>
  /// Implemented by files that can use the source file of a copy when opening their write stream
  /// (e.g. to copy compressed data as is), or open only the physical stream, or write into a
  /// given output stream.
  /// </summary>
  public interface IFileOperationSourceHint
  {
    Stream DoCreateWrite( FileSystemEventsSession session, AbstractFile sourceFileHint, FileShare share, FileOptions fileOptions, bool openPhysicalStreamOnly, Stream outputStream );

    Stream DoOpenWrite( FileSystemEventsSession session, bool overwrite, AbstractFile sourceFileHint, FileShare share, FileOptions fileOptions, bool openPhysicalStreamOnly, Stream outputStream );
  }
}
