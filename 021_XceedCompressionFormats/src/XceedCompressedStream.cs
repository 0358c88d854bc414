/*
 * Wraps an inner stream in a format that starts with one header byte recording the compression
 * method and whether and how the data is encrypted, then holds the compressed payload and, unless
 * AES is used, a 4-byte Adler-32 footer. On write, WriteHeader builds a chain of checksum,
 * compressor and optional ZipCrypto or AES layers over the inner stream and emits the header byte,
 * plus two strength bytes for AES; WriteFooter then appends the checksum. On read, ReadHeader
 * parses that byte to rebuild the matching decryption and decompression chain, records the
 * detected encryption in m_activeEncryptionMethod, and reserves the footer that ReadFooter later
 * checks. The static Compress and Decompress helpers run whole buffers through such a stream in
 * memory.
 */
using System;
using System.IO;
using System.Text;
using Xceed.Compression;
using Xceed.Compression.Formats;
using Xceed.Compression.LZMA;
using Xceed.Utils;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Streams;

namespace Xceed.Compression.Formats
{
  public class XceedCompressedStream : FormattedCompressedStream
  {
    #region Constants

    public const CompressionMethod DefaultCompressionMethod = CompressionMethod.Deflate;
    public const CompressionLevel DefaultCompressionLevel = CompressionLevel.Highest;
    public const StreamingEncryptionMethod DefaultEncryptionMethod = StreamingEncryptionMethod.ZipCrypto;
    /// <summary>
    /// Used whenever a constructor or helper omits the strength; the EncryptionStrength setter
    /// accepts only 128, 192 or 256.
    /// </summary>
    public const Int16 DefaultEncryptionStrength = 256;

    /// <summary>
    /// Method values at or above this base carry an extra flag: WriteHeader subtracts the base to
    /// find the real method and passes append as true to the Deflate and Deflate64 compressors, so
    /// Deflate's value plus 1000 means Deflate with append set.
    /// </summary>
    private const int CustomCompressionMethodBase = 1000;

    #endregion Constants

    #region Private Fields

    private CompressionMethod  m_method = XceedCompressedStream.DefaultCompressionMethod;
    /// <summary>
    /// The configured method, used only when writing. The next field holds the method found in the
    /// header when reading; there ZipCrypto also stands for unencrypted data, so ReadFooter checks
    /// the checksum in both cases.
    /// </summary>
    private StreamingEncryptionMethod m_encryptionMethod = XceedCompressedStream.DefaultEncryptionMethod;
    private StreamingEncryptionMethod m_activeEncryptionMethod = DefaultEncryptionMethod;
    private Int16 m_encryptionStrength = XceedCompressedStream.DefaultEncryptionStrength;
    private CompressionLevel   m_level = XceedCompressedStream.DefaultCompressionLevel;
    /// <summary>
    /// A null or empty password means no encryption: WriteHeader then leaves bit 0 of the header
    /// clear, and ReadHeader rejects any header that has it set.
    /// </summary>
    private string             m_encryptionPassword = String.Empty;

    #endregion Private Fields

    #region Internal constructors

    /// <summary>
    /// Every other constructor ends here. All arguments are validated before any field is set, and
    /// the header is read at once only when readHeader is true, which requires a readable inner
    /// stream.
    /// </summary>
    internal XceedCompressedStream( Stream inner, CompressionMethod method, CompressionLevel level, bool readHeader, int initialAdler32, StreamingEncryptionMethod encryptionMethod, int encryptionStrength, string encryptionPassword ) : base( inner )
    {
      if ( inner == null )
        throw new ArgumentNullException("inner");

      // The custom base is removed only for validation, so Deflate plus 1000 passes the same
      // IsDefined check as Deflate; m_method keeps the full value for WriteHeader.
      CompressionMethod decompressionMethod = method;
      if ( ( int )decompressionMethod >= CustomCompressionMethodBase )
        decompressionMethod -= CustomCompressionMethodBase;

      if ( !Enum.IsDefined( typeof( CompressionMethod ), decompressionMethod ) )
        throw new ArgumentException( "An attempt was made to use an unknown compression method.", "method" );

      if ( !Enum.IsDefined( typeof( CompressionLevel ), level ) )
        throw new ArgumentException( "An attempt was made to use an unknown compression level.", "level" );

      if ( readHeader && !inner.CanRead )
        throw new ArgumentException( "An attempt was made to read the header while the inner stream was not readable.", "inner" );

      // Stored is refused as a configured method; reading is unaffected, since ReadHeader picks
      // the decoder from the header byte.
      if ( method == CompressionMethod.Stored )
        throw new NotSupportedException( "Stored CompressionMethod is not supported" );

      // A non-empty password requires the encryption license feature; otherwise the plain license
      // check runs.
      if ( !String.IsNullOrEmpty( encryptionPassword ) )
        Licenser.VerifyLicense( FeatureID.XceedCompressedStreamEncryption );
      else
        Licenser.VerifyLicense();

      m_method = method;
      m_level = level;
      m_encryptionMethod = encryptionMethod;
      m_encryptionStrength = ( Int16 )encryptionStrength;
      m_encryptionPassword = encryptionPassword;
      // Public constructors of this class pass 0 here. Both the read and the write checksum layers
      // are seeded with this value, so writer and reader must agree on it.
      m_initialAdler32 = initialAdler32;

      // With readHeader false, nothing is read from inner during construction.
      if ( readHeader )
        CheckReadHeader();
    }

    #endregion Internal constructors

    #region Public constructors

    public XceedCompressedStream( Stream inner )
      : this( inner, String.Empty )
    {
    }

    /// <summary>
    /// Defaults are Deflate at the Highest level, with ZipCrypto when the password is non-empty.
    /// For reading, the header decides the decoder, so these defaults only matter when writing.
    /// </summary>
    public XceedCompressedStream( Stream inner, string encryptionPassword )
      : this( inner, XceedCompressedStream.DefaultCompressionMethod, XceedCompressedStream.DefaultCompressionLevel, false, encryptionPassword )
    {
    }

    public XceedCompressedStream( Stream inner, CompressionMethod method, CompressionLevel level )
      : this( inner, method, level, false, String.Empty )
    {
    }

    public XceedCompressedStream( Stream inner, CompressionMethod method, CompressionLevel level, bool readHeader )
      : this( inner, method, level, readHeader, String.Empty )
    {
    }

    public XceedCompressedStream( Stream inner, CompressionMethod method, CompressionLevel level, string encryptionPassword )
      : this( inner, method, level, false, 0, encryptionPassword )
    {
    }

    /// <summary>
    /// The strength defaults to 256 when only an encryption method is given.
    /// </summary>
    public XceedCompressedStream( Stream inner, CompressionMethod method, CompressionLevel level, StreamingEncryptionMethod encryptionMethod, string encryptionPassword )
      : this( inner, method, level, false, 0, encryptionMethod, 256, encryptionPassword )
    {
    }

    public XceedCompressedStream( Stream inner, CompressionMethod method, CompressionLevel level, bool readHeader, string encryptionPassword )
      : this( inner, method, level, readHeader, 0, encryptionPassword )
    {
    }

    public XceedCompressedStream( Stream inner, CompressionMethod method, CompressionLevel level, bool readHeader, StreamingEncryptionMethod encryptionMethod, string encryptionPassword )
      : this( inner, method, level, readHeader, 0, encryptionMethod, 256, encryptionPassword )
    {
    }

    public XceedCompressedStream( Stream inner, CompressionMethod method, CompressionLevel level, bool readHeader, StreamingEncryptionMethod encryptionMethod, int encryptionStrength, string encryptionPassword )
      : this( inner, method, level, readHeader, 0, encryptionMethod, encryptionStrength, encryptionPassword )
    {
    }

    #endregion Public constructors

    #region Internal constructors

    internal XceedCompressedStream( Stream inner, CompressionMethod method, CompressionLevel level, bool readHeader, int initialAdler32 )
      : this( inner, method, level, readHeader, initialAdler32, String.Empty )
    {
    }

    /// <summary>
    /// Keeps ZipCrypto and strength 256 as defaults while letting callers inside the assembly
    /// choose the Adler-32 seed.
    /// </summary>
    internal XceedCompressedStream( Stream inner, CompressionMethod method, CompressionLevel level, bool readHeader, int initialAdler32, string encryptionPassword )
      : this( inner, method, level, readHeader, initialAdler32, StreamingEncryptionMethod.ZipCrypto, 256, encryptionPassword )
    {
    }

    #endregion Internal constructors

    #region Public properties

    /// <summary>
    /// ReadHeader, WriteHeader and WriteFooter read this value at the time each of them runs.
    /// </summary>
    public string EncryptionPassword
    {
      get
      {
        return m_encryptionPassword;
      }
      set
      {
        m_encryptionPassword = value;
      }
    }

    /// <summary>
    /// Only WriteHeader and WriteFooter consult this; reading follows the header bits instead.
    /// </summary>
    public StreamingEncryptionMethod EncryptionMethod
    {
      get
      {
        return m_encryptionMethod;
      }
      set
      {
        m_encryptionMethod = value;
      }
    }

    public int EncryptionStrength
    {
      get
      {
        return m_encryptionStrength;
      }
      set
      {
        // Accepts only the three AES key sizes. Any other value, such as 512, throws
        // ArgumentException and leaves the field unchanged.
        switch ( value )
        {
          case 128:
          case 192:
          case 256:
            m_encryptionStrength = ( Int16 )value;
            break;

          default:
            throw new System.ArgumentException( "Invalid encryption strength. Possible values are 128, 192 and 256." );
        }
      }
    }

    #endregion Public properties

    /// <summary>
    /// Data passes strictly forward through header, payload and footer, so seeking is not offered.
    /// </summary>
    public override bool CanSeek
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// These overloads fill in defaults (Deflate, Highest, ZipCrypto, strength 256, empty password
    /// meaning no encryption) and all funnel into the full Compress overload.
    /// </summary>
    public static byte[] Compress( byte[] buffer )
    {
      return XceedCompressedStream.Compress( buffer, string.Empty );
    }

    public static byte[] Compress( byte[] buffer, string encryptionPassword )
    {
      return Compress( buffer, DefaultCompressionMethod, DefaultCompressionLevel, encryptionPassword );
    }

    public static byte[] Compress( byte[] buffer, StreamingEncryptionMethod encryptionMethod, string encryptionPassword )
    {
      return Compress( buffer, DefaultCompressionMethod, DefaultCompressionLevel, encryptionMethod, encryptionPassword );
    }

    public static byte[] Compress( byte[] buffer, CompressionMethod method, CompressionLevel level )
    {
      return XceedCompressedStream.Compress( buffer, method, level, string.Empty );
    }

    public static byte[] Compress( byte[] buffer, CompressionMethod method, CompressionLevel level, string encryptionPassword )
    {
      return XceedCompressedStream.Compress( buffer, 0, buffer.Length, method, level, encryptionPassword );
    }

    public static byte[] Compress( byte[] buffer, CompressionMethod method, CompressionLevel level, StreamingEncryptionMethod encryptionMethod, string encryptionPassword )
    {
      return XceedCompressedStream.Compress( buffer, 0, buffer.Length, method, level, encryptionMethod, encryptionPassword );
    }

    public static byte[] Compress( byte[] buffer, int offset, int count, CompressionMethod method, CompressionLevel level )
    {
      return XceedCompressedStream.Compress( buffer, offset, count, method, level, string.Empty );
    }

    public static byte[] Compress( byte[] buffer, int offset, int count, CompressionMethod method, CompressionLevel level, string encryptionPassword )
    {
      return Compress( buffer, offset, count, method, level, StreamingEncryptionMethod.ZipCrypto, 256, encryptionPassword );
    }

    public static byte[] Compress( byte[] buffer, int offset, int count, CompressionMethod method, CompressionLevel level, StreamingEncryptionMethod encryptionMethod, string encryptionPassword )
    {
      return Compress( buffer, offset, count, method, level, encryptionMethod, 256, encryptionPassword );
    }

    /// <summary>
    /// Validates the slice, then writes it through a new stream over a MemoryStream. For example,
    /// offset 2 and count 5 on a 10-byte buffer pass, since 5 ≤ 10 − 2, while count 9 throws.
    /// </summary>
    public static byte[] Compress( byte[] buffer, int offset, int count, CompressionMethod method, CompressionLevel level, StreamingEncryptionMethod encryptionMethod, int encryptionStrength, string encryptionPassword )
    {
      #region Parameter Validation

      if ( buffer == null )
        throw new ArgumentNullException( "buffer" );

      if ( offset < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset parameter cannot be less than zero." );

      if ( count < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter cannot be less than zero." );

      // Written as count > Length − offset, so the sum offset + count is never formed and cannot
      // overflow once offset is known to be non-negative.
      if ( count > buffer.Length - offset )
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter exceeds the buffer's remaining length after offset." );

      #endregion Parameter Validation

      CompressionMethod decompressionMethod = method;
      if ( ( int )decompressionMethod >= CustomCompressionMethodBase )
        decompressionMethod -= CustomCompressionMethodBase;

      if ( !Enum.IsDefined( typeof( CompressionMethod ), decompressionMethod ) )
        ThrowException.ThrowArgumentOutOfRangeException( "method", decompressionMethod, "An attempt was made to use an unknown compression method." );

      MemoryStream compressed = new MemoryStream();

      // The using block must end before ToArray so that output the stream writes when disposed,
      // such as the footer, is included; MemoryStream.ToArray still works after the stream has
      // been closed.
      using ( XceedCompressedStream cs = new XceedCompressedStream( compressed, method, level, false, encryptionMethod, encryptionStrength, encryptionPassword ) )
      {
        cs.Write( buffer, offset, count );
      }

      return compressed.ToArray();
    }

    public static byte[] Decompress( byte[] buffer )
    {
      return XceedCompressedStream.Decompress( buffer, String.Empty );
    }

    public static byte[] Decompress( byte[] buffer, string encryptionPassword )
    {
      return XceedCompressedStream.Decompress( buffer, 0, buffer.Length, encryptionPassword );
    }

    public static byte[] Decompress( byte[] buffer, int offset, int count )
    {
      return XceedCompressedStream.Decompress( buffer, offset, count, String.Empty );
    }

    /// <summary>
    /// Opens the slice with only a password, so the header written at compression time selects
    /// method and encryption. Encrypted data with an empty password makes ReadHeader throw
    /// EncryptionException.
    /// </summary>
    public static byte[] Decompress( byte[] buffer, int offset, int count, string encryptionPassword )
    {
      #region Parameter Validation

      if ( buffer == null )
        throw new ArgumentNullException( "buffer" );

      if ( offset < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset parameter cannot be less than zero." );

      if ( count < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter cannot be less than zero." );

      if ( count > buffer.Length - offset )
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter exceeds the buffer's remaining length after offset." );

      #endregion Parameter Validation

      byte[] result = new byte[ 0 ];

      using ( MemoryStream mem = new MemoryStream( buffer, offset, count ) )
      {
        using ( MemoryStream uncompressed = new MemoryStream() )
        {
          using ( XceedCompressedStream cs = new XceedCompressedStream( mem, encryptionPassword ) )
          {
            byte[] data = new byte[ 32786 ];
            int read = 0;
            // Reads until Read returns 0. A chunk may be shorter than the buffer, so only the
            // bytes actually read are copied.
            while ( ( read = cs.Read( data, 0, data.Length ) ) > 0 )
            {
              uncompressed.Write( data, 0, read );
            }
          }
          result = uncompressed.ToArray();
        }
      }

      return result;
    }

    /// <summary>
    /// Rebuilds the decoding chain from the first byte: bit 0 set means encrypted, bit 1 then picks
    /// AES over ZipCrypto, bits 2 and 3 must be zero, and the bits from 4 up give the method code.
    /// For example, 35 = 1 + 2 + (2 &lt;&lt; 4) is AES-encrypted BZip2.
    /// </summary>
    protected override Stream ReadHeader( System.IO.Stream stream )
    {
      int header = -1;
      try
      {
        header = stream.ReadByte();
      }
      catch ( Exception )
      {
        throw;
      }

      // ReadByte returns -1 when the inner stream has no bytes. Empty input therefore gets a
      // pass-through stream with no checksum layer and no reserved footer.
      if ( header == -1 )
      {
        return new TransientStream( stream );
      }

      ///////////////////////////////////
      // Encryption method

      if ( ( header & 1 ) != 0 )
      {
        // Encrypted data cannot be decoded without a password, so this fails before any layer is
        // built.
        if ( String.IsNullOrEmpty( m_encryptionPassword ) )
          throw new EncryptionException( "Password was not provided for encrypted data" );

        int pwEncMethod = ( ( header >> 1 ) & 1 );

        switch ( pwEncMethod )
        {
          // ZipCrypto
          case 0:
            m_activeEncryptionMethod = StreamingEncryptionMethod.ZipCrypto;
            stream = new ZCryptStream( stream, m_encryptionPassword, 0, false ) { Transient = true };
            break;

          // AES encryption
          case 1:
            m_activeEncryptionMethod = StreamingEncryptionMethod.AES;
            Int16 strength;
            try
            {
              // The AES strength follows the header byte as two bytes, low byte first, matching
              // WriteHeader; the bytes 0x00 and 0x01 give 256.
              int read = stream.ReadByte();
              strength = ( Int16 )read;
              read = stream.ReadByte();
              strength |= ( Int16 )( read << 8 );
            }
            catch ( Exception )
            {
              throw new IOException( "Stream ended before the AES header could be read" );
            }

            // The AES stream is kept in a field so its Transient flag can be set; the decompressor
            // built below reads through it.
            stream = m_aesEncryptionStream = new AesEncryptionStream( stream, m_encryptionPassword, strength, false );
            m_aesEncryptionStream.Transient = true;
            break;

          default:
            throw new EncryptionException( "Invalid or unsupported encryption method specified: {0}", m_encryptionMethod );
        }
      }
      else
      {
        // Unencrypted data is recorded as ZipCrypto, because both carry the Adler-32 footer and
        // are checked alike.
        m_activeEncryptionMethod = StreamingEncryptionMethod.ZipCrypto;
      }

      // Asks the base class to hold back the last 4 bytes as the footer that ReadFooter later
      // fetches with GetFooter. AES data has no footer, so nothing is reserved for it.
      if ( m_activeEncryptionMethod != StreamingEncryptionMethod.AES )
      {
        SetReservedFooter( 4 );
      }

      ///////////////////////////////////
      // Compression method

      if ( ( header & 12 ) != 0 )
        throw new System.NotSupportedException( "The XceedCompressedStream does not support having data written in its reserved bits." );

      CompressedStream cStream = null;
      // Codes 0 to 6 mirror the methodHeader values written by WriteHeader; any higher code, up to
      // 15, throws.
      switch ( header >> 4 )
      {
        case 0:
          Decompressor deflateDecompressor = CompressedStream.CreateDeflateDecompressor( DeflateImplementation.Managed, stream, false, false, false, null );
          cStream = new CompressedStream( stream, deflateDecompressor );
          break;

        case 1:
          cStream = new CompressedStream( stream, CompressionMethod.Stored, m_level );
          break;

        case 2:
          cStream = new CompressedStream( stream, CompressionMethod.BZip2, m_level );
          break;

        case 3:
          Decompressor deflate64Decompressor = CompressedStream.CreateDeflate64Decompressor( false, false, false, null );
          cStream = new CompressedStream( stream, deflate64Decompressor );
          break;

        case 4:
          cStream = new CompressedStream( stream, CompressionMethod.PPMd, m_level );
          break;

        case 5:
          cStream = new CompressedStream( stream, DecompressorFactory.CreateLzmaDecompressor( LZMAHeaderType.Xceed ) );
          break;

        case 6:
          cStream = new CompressedStream( stream, CompressionMethod.DeflateAsar, m_level );
          break;

        default:
          throw new NotSupportedException( "An attempt was made to use an unsupported compression method." );
      }

      // Only an unencrypted chain marks the decompression stream Transient; encrypted chains set
      // the flag on the encryption layer instead.
      if ( String.IsNullOrEmpty( m_encryptionPassword ) )
        cStream.Transient = true;

      // AES-encrypted data carries no Adler-32 checksum.
      if( m_activeEncryptionMethod == StreamingEncryptionMethod.AES )
      {
        return cStream;
      }
      else
      {
        // The checksum layer is outermost, so it sees the decompressed bytes. Its seed must match
        // the writer's m_initialAdler32 for ReadFooter's comparison to pass.
        return new ChecksumStream( cStream, ChecksumType.Adler32, 0, m_initialAdler32 );
      }
    }

    /// <summary>
    /// Builds the write chain from the inside out (raw stream, optional encryption, compressor,
    /// then checksum) and writes the header straight to the raw stream. For example, Lzma with AES
    /// gives header 1 | 2 | (5 &lt;&lt; 4) = 83, followed by the two strength bytes.
    /// </summary>
    protected override Stream WriteHeader( Stream stream )
    {
      int header = 0;

      int methodHeader = 0;
      Stream inner = null;
      Compressor comp = null;

      CompressionMethod compressionMethod = m_method;
      bool append = false;
      if ( ( int )compressionMethod >= CustomCompressionMethodBase )
      {
        append = true;
        compressionMethod -= CustomCompressionMethodBase;
      }

      // Only Deflate, Deflate64 and Lzma get an explicit compressor; the other methods just choose
      // a header code and are built from m_method and m_level below.
      switch ( compressionMethod )
      {
        case CompressionMethod.Deflate:
          {
            comp = CompressedStream.CreateDeflateCompressor( m_level, DeflateImplementation.Managed, stream, false, append, true, null );
            methodHeader = 0;
            break;
          }

        case CompressionMethod.Stored:
          methodHeader = 1;
          break;

        case CompressionMethod.BZip2:
          methodHeader = 2;
          break;

        case CompressionMethod.Deflate64:
          {
            comp = CompressedStream.CreateDeflate64Compressor( m_level, false, append, true, null );
            methodHeader = 3;
            break;
          }

        case CompressionMethod.PPMd:
          methodHeader = 4;
          break;

        case CompressionMethod.Lzma:
          comp = CompressorFactory.CreateLzmaCompressor( m_level, LZMAHeaderType.Xceed );
          methodHeader = 5;
          break;

        case CompressionMethod.DeflateAsar:
          methodHeader = 6;
          break;

        default:
          throw new NotSupportedException( "An attempt was made to use an unsupported compression method (" + compressionMethod.ToString() + ")." );
      } // switch m_method

      //////////////////////////////////
      // Encryption method

      if ( !String.IsNullOrEmpty( m_encryptionPassword ) )
      {
        header |= 1;
        switch ( m_encryptionMethod )
        {
          case StreamingEncryptionMethod.ZipCrypto:
            inner = new ZCryptStream( stream, m_encryptionPassword, 0, true ) { Transient = true };
            break;

          case StreamingEncryptionMethod.AES:
            // Bit 1 is set only for AES, so ZipCrypto output has bits 0 and 1 equal to 1 and 0.
            header |= ( 1 << 1 );
            inner = m_aesEncryptionStream = new AesEncryptionStream( stream, m_encryptionPassword, m_encryptionStrength, true );
            m_aesEncryptionStream.Transient = true;
            break;

          default:
            throw new EncryptionException( "Invalid or unsupported encryption method specified: {0}", m_encryptionMethod );
        }
      }
      else
      {
        inner = stream;
      }

      CompressedStream compressedStream;
      if ( comp != null )
        compressedStream = new CompressedStream( inner, comp );
      else
        compressedStream = new CompressedStream( inner, m_method, m_level );

      if ( String.IsNullOrEmpty( m_encryptionPassword ) )
        compressedStream.Transient = true;

      inner = compressedStream;

      //////////////////////////////////
      // Compression method

      header |= methodHeader << 4;

      // Written to the raw stream rather than through the encryption or compression layers, so a
      // reader can parse it before building any decoding layer.
      stream.WriteByte( ( byte )( header & 255 ) );

      //Strength is only used for AES encryption
      if ( !String.IsNullOrEmpty( m_encryptionPassword ) && m_encryptionMethod == StreamingEncryptionMethod.AES )
      {
        // Low byte first, then high byte; 192 is written as 0xC0, 0x00.
        stream.WriteByte( ( byte )m_encryptionStrength );
        stream.WriteByte( ( byte )( m_encryptionStrength >> 8 ) );
      }

      // AES-encrypted data carries no Adler-32 checksum.
      if( !String.IsNullOrEmpty( m_encryptionPassword ) && m_encryptionMethod == StreamingEncryptionMethod.AES )
      {
        // This condition matches WriteFooter's, so a checksum footer is appended exactly when this
        // method returned a ChecksumStream.
        return inner;
      }
      else
      {
        return new ChecksumStream( inner, ChecksumType.Adler32, 0, m_initialAdler32 );
      }
    }

    /// <summary>
    /// Compares the stored footer with the checksum of the data actually decoded and throws
    /// IOException on a mismatch. When no footer was reserved, as for AES or empty input, it
    /// returns without checking.
    /// </summary>
    protected override void ReadFooter( Stream stream )
    {
      if ( FooterSize <= 0 )
        return;

      if ( m_activeEncryptionMethod == StreamingEncryptionMethod.ZipCrypto )
      {
        // If this is a non-encrypted or ZipCrypto stream, verify the checksum

        byte[] checksumBytes = new byte[ 4 ];
        GetFooter( checksumBytes, 0 );

        // BitConverter uses the platform's byte order, just as WriteFooter does when it stores the
        // value.
        uint checksum = BitConverter.ToUInt32( checksumBytes, 0 );

        ChecksumStream cs = InnerStream as ChecksumStream;
        // Relies on InnerStream being the ChecksumStream that ReadHeader returns for every non-AES
        // header. The unsigned footer is cast to int so it matches the int Checksum bit for bit.
        if ( ( int )checksum != cs.Checksum )
          throw new System.IO.IOException( "The calculated checksum differs from the stored checksum." );
      }
    }

    /// <summary>
    /// Appends the Adler-32 of all data written, as 4 bytes in BitConverter's order, for
    /// unencrypted and ZipCrypto output; AES output ends without a footer.
    /// </summary>
    protected override void WriteFooter( Stream stream )
    {
      if ( String.IsNullOrEmpty( m_encryptionPassword ) || m_encryptionMethod == StreamingEncryptionMethod.ZipCrypto )
      {
        ChecksumStream cs = InnerStream as ChecksumStream;
        stream.Write( BitConverter.GetBytes( ( uint )cs.Checksum ), 0, 4 );
      }
    }

    #region Fields

    //AES encryption stream, used here to set the Transient flag on each chained stream the AES header reading added
    private AesEncryptionStream m_aesEncryptionStream = null;

    /// <summary>
    /// Seed for both ChecksumStream layers: 0 from this class's public constructors, 1 from
    /// XceedCompressedStreamEx.
    /// </summary>
    private int m_initialAdler32;

    private const int USER_SEED = 0;
    #endregion
  }
}
