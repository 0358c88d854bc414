/*
 * Copies from a sequential reader to a sequential writer, with sizes and a progress receiver.
 */
namespace Xceed.Utils.Threading
{
  internal interface ICopyLoop
  {
    void CopyLoop( ISequentialReadStream inStream, ISequentialWriteStream outStream, ulong inSize, ulong outSize, ICopyLoopProgressInfo progress );
  }
}
