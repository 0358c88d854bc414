namespace Xceed.Compression
{
  /// <summary>
  /// The compression methods, numbered as in the zip format.
  /// </summary>
  public enum CompressionMethod
  {
    Stored = 0,
    Deflated = 8,
    Deflated64 = 9,
    Deflate64 = 9,
    BZip2 = 12,
    LZMA = 14,
    BWT = 18,
    BZip2_BWT = 18,
    WavPack = 97,
    PPMd = 98
  }

  /// <summary>
  /// The compression levels; every engine reads the value as an int from 0 to 9.
  /// </summary>
  public enum CompressionLevel
  {
    None = 0,
    Stored = 0,
    NoCompression = 0,
    Lowest = 1,
    Normal = 6,
    Highest = 9,
    Best = 9
  }

  /// <summary>
  /// Which Deflate engine is used. Null means Xceed.
  /// </summary>
  public enum DeflateImplementation
  {
    Default = 0,
    DotNetFramework = 1,
    Xceed = 2
  }

  internal enum FeatureID
  {
    BZip2_BWT,
    Deflate64,
    PPMd,
    LZMA
  }
}
