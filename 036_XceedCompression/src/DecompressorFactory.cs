/*
 * Static factory for LZMA decompressors; each overload creates a ManagedLZMADecompressor,
 * optionally with a header type and known compressed and uncompressed sizes.
 */
namespace Xceed.Compression
{
  public static class DecompressorFactory
  {
    public static Decompressor CreateLzmaDecompressor()
    {
      return new ManagedLZMADecompressor();
    }

    public static Decompressor CreateLzmaDecompressor( LZMA.LZMAHeaderType headerType )
    {
      return new ManagedLZMADecompressor( headerType );
    }

    public static Decompressor CreateLzmaDecompressor( long compressedSize, long uncompressedSize, LZMA.LZMAHeaderType headerType )
    {
      return new ManagedLZMADecompressor( compressedSize, uncompressedSize, headerType );
    }
  }
}
