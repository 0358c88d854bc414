using System;

namespace Xceed.Compression.LZMA
{
  /// <summary>
  /// What precedes the LZMA data. The Properties bit means the 5 property bytes come first; Zip adds
  /// the 4-byte version/size prefix of the zip format before them. HeaderNotContiguous means the
  /// properties are written or set apart from the data.
  /// Header_13_Bytes and SevenZip, read and written by the streaming zip reader/writer for zip method
  /// 14, stand for the same zip layout.
  /// </summary>
  [Flags]
  public enum LZMAHeaderType
  {
    HeaderNotContiguous = 0,
    Properties = 1,
    HeaderContiguousToData = 1,
    Zip = 3,
    Header_13_Bytes = 3,
    SevenZip = 3
  }

  /// <summary>
  /// Options of the LZMA compressor.
  /// </summary>
  public class LZMAOptions
  {
    public LZMAOptions()
    {
    }

    /// <summary>
    /// Whether the compressed data ends with an end-of-stream marker, which lets a reader that does
    /// not know the uncompressed size find the end.
    /// </summary>
    public bool UseEndOfStreamMarker
    {
      get;
      set;
    }
  }

  public interface IManagedLzmaDecompressor
  {
    void SetLZMAProperties( byte[] properties );

    long UncompressedSize
    {
      get;
      set;
    }
  }

  public interface IManagedLzmaCompressor
  {
    /// <summary>
    /// The 5 LZMA property bytes of this compressor.
    /// </summary>
    byte[] WriteLZMAProperties();
  }
}
