/*
 * Deflate decompressor on the CoderDecompressor base that uses a CDeflateDecompressor as its
 * decoder. The default constructor passes -1 for both sizes.
 */
using sevenZip = Xceed.Compression.SevenZip.Cpp.Compress;

namespace Xceed.Compression
{
  public class ManagedDeflateDecompressorUnsafe : Coder.CoderDecompressor
  {
    public ManagedDeflateDecompressorUnsafe()
      : this( -1, -1 )
    {
    }

    public ManagedDeflateDecompressorUnsafe( long compressedSize, long uncompressedSize )
      : base( compressedSize, uncompressedSize )
    {
    }

    ~ManagedDeflateDecompressorUnsafe()
    {
      Dispose( false );
    }

    private sevenZip.NCompress.NDeflate.NDecoder.CDeflateDecompressor m_decoder;

    protected override object CreateDecoder()
    {
      m_decoder = new sevenZip.NCompress.NDeflate.NDecoder.CDeflateDecompressor();
      return m_decoder;
    }

    /// <summary>
    /// Reads from the decoder stored by CreateDecoder, so it depends on CreateDecoder having run
    /// first.
    /// </summary>
    protected override long GetProcessedSize()
    {
      return m_decoder.GetInputProcessedSize();
    }
  }
}
