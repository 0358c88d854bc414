/*
 * Deflate compressor on the CoderCompressor base that uses a deflate CEncoder as its coder. Before
 * coding starts, OnCoding passes the compression level, which defaults to Optimal, to that encoder
 * as the value of property ID 15, using the enum's numeric value.
 */
using System;
using sevenZip = Xceed.Compression.SevenZip.Cpp.Compress;

namespace Xceed.Compression
{
  public class ManagedDeflateCompressorUnsafe : Coder.CoderCompressor
  {
    private CompressionLevel m_compressionLevel;

    public ManagedDeflateCompressorUnsafe()
      : this( CompressionLevel.Optimal )
    {
    }

    public ManagedDeflateCompressorUnsafe( CompressionLevel compressionLevel )
    {
      m_compressionLevel = compressionLevel;
    }

    protected override object CreateCoder()
    {
      return new sevenZip.NCompress.NDeflate.NEncoder.CEncoder();
    }

    protected override void OnCoding()
    {
      Coder.CoderOutputStream outputStream = this.OutputStream;
      sevenZip.NCompress.NDeflate.NEncoder.CEncoder encoder = (sevenZip.NCompress.NDeflate.NEncoder.CEncoder)base.Encoder;

      uint[] propIDs = new uint[] { 15 };
      uint[] properties = new uint[] { (uint)m_compressionLevel };

      encoder.SetCoderProperties( propIDs, properties, (UInt32)propIDs.Length );
    }
  }
}
