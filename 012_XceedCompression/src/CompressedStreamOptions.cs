/*
 * Holds optional compression settings as nullable properties, so each stays null until assigned
 * and a caller can tell an unset option from a chosen one.
 */
namespace Xceed.Compression
{
  public class CompressedStreamOptions
  {
    public CompressionMethod? CompressionMethod { get; set; }
    public CompressionLevel? CompressionLevel { get; set; }
    public DeflateImplementation? DeflateImplementation { get; set; }
    public bool? UseZlibHeaders { get; set; }
    public bool? EnforceFormatIntegrity { get; set; }
    public bool? AllowUncompressedData { get; set; }
  }
}
