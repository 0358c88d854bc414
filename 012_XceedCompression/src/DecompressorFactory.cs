using Xceed.Compression.LZMA;

namespace Xceed.Compression
{
  /// <summary>
  ///	 Creates instances of decompressors.
  /// </summary>
  public static class DecompressorFactory
  {
    /// <summary>
    ///	 Creates an LZMA decompressor which assumes the default LZMAHeaderType of RAW.
    /// </summary>
    /// <returns>An LZMA decompressor associated with the current instance of the factory.</returns>
    public static Decompressor CreateLzmaDecompressor()
    {
      // Every factory method builds a ManagedLZMADecompressor, whose base constructor runs the
      // licence check.
      return new ManagedLZMADecompressor();
    }

    /// <summary>
    ///	 Creates an LZMA decompressor with the specified header type.
    /// </summary>
    /// <param name="headerType">The type of LZMA header.</param>
    /// <returns>An LZMA decompressor associated with the current instance of the factory.</returns>
    public static Decompressor CreateLzmaDecompressor( LZMAHeaderType headerType )
    {
      return new ManagedLZMADecompressor( headerType );
    }

    /// <summary>
    ///	 Creates an LZMA decompressor with the specified parameters.
    /// </summary>
    /// <param name="compressedSize">The compressed size of the data.</param>
    /// <param name="uncompressedSize">The uncompressed size of the data.</param>
    /// <param name="headerType">The type of LZMA header.</param>
    /// <returns>An LZMA decompressor associated with the current instance of the factory.</returns>
    public static Decompressor CreateLzmaDecompressor( long compressedSize, long uncompressedSize, LZMAHeaderType headerType )
    {
      return new ManagedLZMADecompressor( compressedSize, uncompressedSize, headerType );
    }
  }
}
