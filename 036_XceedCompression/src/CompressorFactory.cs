/*
 * Static factory for LZMA compressors; each overload creates a ManagedLZMACompressor with the
 * given level, header type or options. CompressedStream uses the level-only overload.
 */
namespace Xceed.Compression
{
  public static class CompressorFactory
  {
    public static Compressor CreateLzmaCompressor()
    {
      return new ManagedLZMACompressor();
    }

    public static Compressor CreateLzmaCompressor( CompressionLevel compressionLevel )
    {
      return new ManagedLZMACompressor( compressionLevel );
    }

    public static Compressor CreateLzmaCompressor( CompressionLevel compressionLevel, LZMA.LZMAHeaderType headerType )
    {
      return new ManagedLZMACompressor( compressionLevel, headerType );
    }

    public static Compressor CreateLzmaCompressor( LZMA.LZMAOptions options, LZMA.LZMAHeaderType headerType )
    {
      return new ManagedLZMACompressor( options, headerType );
    }
  }
}
