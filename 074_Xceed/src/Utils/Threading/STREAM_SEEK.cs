/*
 * Seek origins numbered 0 to 2, the same values as SeekOrigin's Begin, Current and End.
 */
namespace Xceed.Utils.Threading
{
  internal enum STREAM_SEEK
  {
    STREAM_SEEK_SET = 0,
    STREAM_SEEK_CUR = 1,
    STREAM_SEEK_END = 2
  }
}
