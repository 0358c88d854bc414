/*
 * Decompresses LZMA data on the CoderDecompressor base, first reading whatever header the chosen
 * LZMAHeaderType says comes before the data. OnDecoding parses that header, passes any property
 * bytes to SetLZMAProperties, and returns how many input bytes it consumed. The header type
 * defaults to Properties. It can be changed through HeaderType, but it is read only when
 * OnDecoding runs.
 */
using System;
using Xceed.Compression.LZMA;

namespace Xceed.Compression
{
  public partial class ManagedLzmaDecompressorUnsafe : Coder.CoderDecompressor, IManagedLzmaDecompressor
  {
    protected const int LzmaZipHeaderSize = 4;
    protected const int LzmaPropertiesSize = 5;

    public ManagedLzmaDecompressorUnsafe()
      : this( -1, -1, LZMAHeaderType.Properties )
    {
    }

    public ManagedLzmaDecompressorUnsafe( LZMAHeaderType headerType )
      : this( -1, -1, headerType )
    {
    }

    public ManagedLzmaDecompressorUnsafe( long compressedSize, long uncompressedSize, LZMAHeaderType headerType )
      : base( compressedSize, uncompressedSize )
    {
      Licenser.VerifyLicense( FeatureID.LZMA );

      m_headerType = headerType;
    }

    ~ManagedLzmaDecompressorUnsafe()
    {
      Dispose( false );
    }

    private LZMAHeaderType m_headerType;
    public LZMAHeaderType HeaderType
    {
      get
      {
        return m_headerType;
      }

      set
      {
        m_headerType = value;
      }
    }

    private NCompress.NLzma.CDecoder m_decoder;

    protected override long OnDecoding()
    {
      long inBytes = 0;

      Coder.CoderInputStream inputStream = this.InputStream;
      byte[] bytes;
      byte majorVersion;
      byte minorVersion;
      UInt16 properties;
      // A Zip header is 4 bytes: major version, minor version and a UInt16 property length. A
      // header written by the managed compressor reads as 9, 20 and 5. Any major version above 9
      // is rejected.
      if( m_headerType == LZMAHeaderType.Zip )
      {
        bytes = new byte[ LzmaZipHeaderSize ];
        this.Read( inputStream, bytes, 0, LzmaZipHeaderSize );
        inBytes += LzmaZipHeaderSize;

        // Lzma version (only the first two digits, e.g. 9.2)
        majorVersion = bytes[ 0 ];
        minorVersion = bytes[ 1 ];
        properties = BitConverter.ToUInt16( bytes, 2 );

        if( majorVersion > 9 )
          throw new NotSupportedException( String.Format( "LZMA version {0}.{1} is not supported.", majorVersion, minorVersion ) );
      }
      else
      {
        // Without a Zip header, the property length is fixed at LzmaPropertiesSize.
        properties = LzmaPropertiesSize;
      }

      if( ( m_headerType & LZMAHeaderType.Properties ) != 0 )
      {
        bytes = new byte[ properties ];
        this.Read( inputStream, bytes, 0, properties );
        // inBytes counts both header and property bytes, for example 4 + 5 = 9 for a Zip header
        // followed by properties.
        inBytes += properties;

        this.SetLZMAProperties( bytes, 0, properties );
      }

      return inBytes;
    }

    public void SetLZMAProperties( byte[] properties )
    {
      // A null array throws here when its Length is read.
      this.SetLZMAProperties( properties, 0, properties.Length );
    }

    protected override object CreateDecoder()
    {
      m_decoder = new NCompress.NLzma.CDecoder();
      return m_decoder;
    }

    /// <summary>
    /// Uses the decoder saved by CreateDecoder, so CreateDecoder must have run first.
    /// </summary>
    protected override long GetProcessedSize()
    {
      return m_decoder.GetInputProcessedSize();
    }
  }
}
