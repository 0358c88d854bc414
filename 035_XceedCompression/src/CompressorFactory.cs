using Xceed.Compression.LZMA;

namespace Xceed.Compression
{
  /// <summary>
  /// Every overload returns the unsafe managed LZMA compressor; none of them returns null.
  /// </summary>
  public static class CompressorFactory
  {
    /// <summary>
    /// Creates a managed LZMA compressor, which can be used to compress LZMA streams and optionally feed the compression output to another stream.
    /// </summary>
    /// <remarks>
    /// The CompressorFactory class is designed to be capable of supporting to LZMA-compatible compression method in
    /// the future, enabling a similar interface for each compatible stream.
    /// </remarks>
    /// <returns>A valid instance of a compressor, or a null if the parameters are invalid or if the compressor cannot be created.</returns>
    public static Compressor CreateLzmaCompressor()
    {
      return new ManagedLzmaCompressorUnsafe();
    }

    /// <summary>
    /// Creates a managed LZMA compressor, which can be used to compress LZMA streams and optionally feed the compression output to another stream.
    /// </summary>
    /// <remarks>
    /// The CompressorFactory class is designed to be capable of supporting to LZMA-compatible compression method in
    /// the future, enabling a similar interface for each compatible stream.
    /// </remarks>
    /// <param name="compressionLevel">The level of compression being applied by the returned compressor. Valid ranges are from Stored to Highest.</param>
    /// <returns>A valid instance of a compressor, or a null if the parameters are invalid or if the compressor cannot be created.</returns>
    public static Compressor CreateLzmaCompressor( CompressionLevel compressionLevel )
    {
      return new ManagedLzmaCompressorUnsafe( compressionLevel );
    }

    /// <summary>
    /// Creates a managed LZMA compressor, which can be used to compress LZMA streams and optionally feed the compression output to another stream.
    /// </summary>
    /// <remarks>
    /// The CompressorFactory class is designed to be capable of supporting to LZMA-compatible compression method in
    /// the future, enabling a similar interface for each compatible stream.
    /// </remarks>
    /// <param name="compressionLevel">The level of compression being applied by the returned compressor. Valid ranges are from Stored to Highest.</param>
    /// <param name="headerType">The LZMA header type</param>
    /// <returns>A valid instance of a compressor, or a null if the parameters are invalid or if the compressor cannot be created.</returns>
    public static Compressor CreateLzmaCompressor( CompressionLevel compressionLevel, LZMAHeaderType headerType )
    {
      return new ManagedLzmaCompressorUnsafe( compressionLevel, headerType );
    }

    /// <summary>
    /// Creates a managed LZMA compressor, which can be used to compress LZMA streams and optionally feed the compression output to another stream.
    /// </summary>
    /// <remarks>
    /// The CompressorFactory class is designed to be capable of supporting to LZMA-compatible compression method in
    /// the future, enabling a similar interface for each compatible stream.
    /// </remarks>
    /// <param name="options">The LZMA options for compression</param>
    /// <param name="headerType">The LZMA header type</param>
    /// <returns>A valid instance of a compressor, or a null if the parameters are invalid or if the compressor cannot be created.</returns>
    public static Compressor CreateLzmaCompressor( LZMAOptions options, LZMAHeaderType headerType )
    {
      return new ManagedLzmaCompressorUnsafe( options, headerType );
    }
  }
}
