/*
 * Holds optional settings as nullable values, where null means not set; of these, CompressedStream
 * reads only DeflateImplementation, when it picks a deflate compressor.
 */
namespace Xceed.Compression
{
  public class CompressedStreamOptions
  {
    public System.Nullable<CompressionMethod> CompressionMethod { get; set; }
    public System.Nullable<CompressionLevel> CompressionLevel { get; set; }
    public System.Nullable<DeflateImplementation> DeflateImplementation { get; set; }
    public System.Nullable<bool> EnforceFormatIntegrity { get; set; }
    public System.Nullable<bool> UseZlibHeaders { get; set; }

    public CompressedStreamOptions()
    {
    }
  }
}
