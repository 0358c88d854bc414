/*
 * Stages of writing an item, then the central directory, numbered from 0.
 */
namespace Xceed.Zip.ReaderWriter
{
  internal enum ZipWriterState : int
  {
    ACQUIRE_LOCAL_HEADER = 0,
    WRITE_LOCAL_HEADER,
    WRITE_DATA,
    WRITE_DATA_DESCRIPTOR,
    WRITE_CENTRAL_DIRECTORY,
  }
}
