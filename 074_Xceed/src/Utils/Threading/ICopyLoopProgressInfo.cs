/*
 * Receives progress as a pair of sizes, one for input and one for output.
 */
namespace Xceed.Utils.Threading
{
  internal interface ICopyLoopProgressInfo
  {
    void SetRatioInfo( ulong inSize, ulong outSize );
  }
}
