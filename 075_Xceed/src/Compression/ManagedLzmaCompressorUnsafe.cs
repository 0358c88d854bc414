/*
 * Compresses with an LZMA encoder on the CoderCompressor base and writes an optional header in
 * front of the data. Every constructor ends in the options-and-header one, which checks the LZMA
 * license and substitutes default LZMAOptions for null. The level overloads then apply that
 * level's template to those options. The default is Normal level with a Properties header.
 */
using System;
using Xceed.Compression.LZMA;

namespace Xceed.Compression
{
  public partial class ManagedLzmaCompressorUnsafe : Coder.CoderCompressor, IManagedLzmaCompressor
  {
    protected const int LzmaZipHeaderSize = 4;
    protected const int LzmaPropertiesSize = 5;

    private LZMAOptions m_options;
    private LZMAHeaderType m_headerType;

    public ManagedLzmaCompressorUnsafe()
      : this( CompressionLevel.Normal )
    {
    }

    public ManagedLzmaCompressorUnsafe( CompressionLevel compressionLevel )
      : this( null, LZMAHeaderType.Properties )
    {
      m_options.SetTemplate( compressionLevel );
    }

    public ManagedLzmaCompressorUnsafe( CompressionLevel compressionLevel, LZMAHeaderType headerType )
      : this( null, headerType )
    {
      m_options.SetTemplate( compressionLevel );
    }

    public ManagedLzmaCompressorUnsafe( LZMAOptions options, LZMAHeaderType headerType )
    {
      Licenser.VerifyLicense( FeatureID.LZMA );

      if( options == null )
        options = new LZMAOptions();

      m_options = options;
      m_headerType = headerType;
    }

    protected override object CreateCoder()
    {
      return new NCompress.NLzma.CEncoder();
    }

    protected override void OnCoding()
    {
      Coder.CoderOutputStream outputStream = this.OutputStream;

      // Only the exact Zip header type writes two version bytes followed by a UInt16 property size
      // of 5, in the machine byte order BitConverter uses. The managed decompressor reads these
      // back as major version, minor version and property length.
      if( m_headerType == LZMAHeaderType.Zip )
      {
        outputStream.WriteByte( 9 );
        outputStream.WriteByte( 20 );

        UInt16 properties = LzmaPropertiesSize;
        outputStream.Write( BitConverter.GetBytes( properties ), 0, sizeof( UInt16 ) );
      }

      if( ( m_headerType & LZMAHeaderType.Properties ) != 0 )
      {
        this.WriteLZMAProperties( (ISequentialOutStream)outputStream );
      }
    }

    /// <summary>
    /// Returns the encoder's property bytes on their own by writing them into a temporary stream
    /// sized LzmaPropertiesSize.
    /// </summary>
    public byte[] WriteLZMAProperties()
    {
      byte[] properties;
      using( Coder.CoderOutputStream outputStream = new Coder.CoderOutputStream( LzmaPropertiesSize ) )
      {
        this.WriteLZMAProperties( (ISequentialOutStream)outputStream );
        properties = outputStream.ToArray();
      }

      return properties;
    }
  }
}
