/*
 * Declares an internal class with only an empty constructor and no other members.
 */
namespace Xceed.Compression
{
  internal class ManagedDeflateCompressorCache
  {
    public ManagedDeflateCompressorCache()
    {
    }
  }
}
