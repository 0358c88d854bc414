namespace Xceed.Utils.Threading
{
  /// <summary>
  /// A sequential write stream that can also seek.
  /// </summary>
  internal interface IWriteStream : ISequentialWriteStream, ISeekStream
  {
  }
}
