/*
 * Empty internal class holding no state, with only a parameterless constructor.
 */
namespace Xceed.Compression
{
  internal class ManagedDeflateCompressorCache
  {
    public ManagedDeflateCompressorCache() { }
  }
}
