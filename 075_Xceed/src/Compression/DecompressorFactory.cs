/*
 * Static entry points that build LZMA decompressors. Each overload returns a new
 * ManagedLzmaDecompressorUnsafe with its arguments forwarded, so the header type given here must
 * match the one the compressed data was written with.
 */
using sevenzipic = Xceed.Compression.SevenZip.Cpp.Compress;
using Xceed.Compression.LZMA;

namespace Xceed.Compression
{
  public static class DecompressorFactory
  {
    public static Decompressor CreateLzmaDecompressor()
    {
      return new ManagedLzmaDecompressorUnsafe();
    }

    public static Decompressor CreateLzmaDecompressor( LZMAHeaderType headerType )
    {
      return new ManagedLzmaDecompressorUnsafe( headerType );
    }

    public static Decompressor CreateLzmaDecompressor( long compressedSize, long uncompressedSize, LZMAHeaderType headerType )
    {
      return new ManagedLzmaDecompressorUnsafe( compressedSize, uncompressedSize, headerType );
    }
  }
}
