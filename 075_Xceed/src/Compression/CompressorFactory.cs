/*
 * Static entry points that build LZMA compressors. Every overload returns a new
 * ManagedLzmaCompressorUnsafe with its arguments passed through unchanged, so the level, options
 * or header type chosen here decide how that compressor configures itself and what header it
 * writes.
 */
using sevenzipic = Xceed.Compression.SevenZip.Cpp.Compress;
using Xceed.Compression.LZMA;

namespace Xceed.Compression
{
  public static class CompressorFactory
  {
    public static Compressor CreateLzmaCompressor()
    {
      return new ManagedLzmaCompressorUnsafe();
    }

    public static Compressor CreateLzmaCompressor( CompressionLevel compressionLevel )
    {
      return new ManagedLzmaCompressorUnsafe( compressionLevel );
    }

    public static Compressor CreateLzmaCompressor( CompressionLevel compressionLevel, LZMAHeaderType headerType )
    {
      return new ManagedLzmaCompressorUnsafe( compressionLevel, headerType );
    }

    public static Compressor CreateLzmaCompressor( LZMAOptions options, LZMAHeaderType headerType )
    {
      return new ManagedLzmaCompressorUnsafe( options, headerType );
    }
  }
}
