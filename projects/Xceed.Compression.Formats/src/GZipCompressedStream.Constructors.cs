using System.IO;
using Xceed.Utils.Streams;

namespace Xceed.Compression.Formats
{
  /// <summary>
  /// The constructors of GZipCompressedStream. The inner stream is read through a
  /// SlidingWindowStream, so that ReadFooter can step back over the bytes the decompressor read
  /// beyond the Deflate data.
  /// </summary>
  public partial class GZipCompressedStream
  {
    /// <summary>
    /// With concatenateSegments, reading goes on through the members that follow the first one.
    /// </summary>
    public GZipCompressedStream( Stream inner, bool concatenateSegments, bool enforceFormatIntegrity )
      : this( new SlidingWindowStream( inner ), CompressionLevel.Normal, concatenateSegments, enforceFormatIntegrity, new GZipHeader() )
    {
    }

    public GZipCompressedStream( Stream inner, CompressionLevel level, bool readHeader, bool enforceFormatIntegrity )
      : this( new SlidingWindowStream( inner ), level, false, enforceFormatIntegrity, new GZipHeader() )
    {
      if( readHeader )
        this.CheckReadHeader();
    }

    public GZipCompressedStream( Stream inner, CompressionLevel level )
      : this( inner, level, false, true )
    {
    }

    private GZipCompressedStream( SlidingWindowStream window, CompressionLevel level, bool concatenateSegments, bool enforceFormatIntegrity, GZipHeader header )
      : base( window )
    {
      Licenser.VerifyLicense();

      m_slidingWindowStream = window;
      m_level = level;
      m_concatenateSegments = concatenateSegments;
      m_enforceFormatIntegrity = enforceFormatIntegrity;
      m_gzipHeader = header;
    }
  }
}
