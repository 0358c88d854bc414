/*
 * Holds optional settings, each nullable so null means unset; CompressedStream reads
 * DeflateImplementation, when set, to choose its Deflate compressor.
 */
using System;

namespace Xceed.Compression
{
  public class CompressedStreamOptions
  {
    public CompressedStreamOptions()
    {
    }

    public Nullable<CompressionMethod> CompressionMethod { get; set; }
    public Nullable<CompressionLevel> CompressionLevel { get; set; }
    public Nullable<DeflateImplementation> DeflateImplementation { get; set; }
    public Nullable<bool> EnforceFormatIntegrity { get; set; }
    public Nullable<bool> UseZlibHeaders { get; set; }
  }
}
