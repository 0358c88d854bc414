using Xceed.Compression.LZMA;

namespace Xceed.Compression
{
  /// <summary>
  ///	 Creates instances of compressors.
  /// </summary>
  public static class CompressorFactory
  {
    /// <summary>
    ///	 Creates an LZMA compressor with the default compression level and LZMAHeaderType.RAW.
    /// </summary>
    /// <returns>An LZMA compressor associated with the current instance of the factory.</returns>
    public static Compressor CreateLzmaCompressor()
    {
      // Every factory method builds a ManagedLZMACompressor, whose base constructor runs the
      // licence check before any compression.
      return new ManagedLZMACompressor();
    }

    /// <summary>
    ///	 Creates an LZMA compressor with the specified level and LZMAHeaderType.RAW.
    /// </summary>
    /// <param name="compressionLevel">The compression level.</param>
    /// <returns>An LZMA compressor associated with the current instance of the factory.</returns>
    public static Compressor CreateLzmaCompressor( CompressionLevel compressionLevel )
    {
      return new ManagedLZMACompressor( compressionLevel );
    }

    /// <summary>
    ///	 Creates an LZMA compressor with the specified level and header.
    /// </summary>
    /// <param name="compressionLevel">The compression level.</param>
    /// <param name="headerType">The type of LZMA header.</param>
    /// <returns>A LZMA compressor associated with the current instance of the factory.</returns>
    public static Compressor CreateLzmaCompressor( CompressionLevel compressionLevel, LZMAHeaderType headerType )
    {
      return new ManagedLZMACompressor( compressionLevel, headerType );
    }

    /// <summary>
    /// Creates an LZMA compressor with the specified options and header.
    /// </summary>
    /// <param name="options">The full LZMA options.</param>
    /// <param name="headerType">The type of LZMA header.</param>
    /// <returns>An LZMA compressor associated with the current instance of the factory.</returns>
    public static Compressor CreateLzmaCompressor( LZMAOptions options, LZMAHeaderType headerType )
    {
      return new ManagedLZMACompressor( options, headerType );
    }
  }
}
