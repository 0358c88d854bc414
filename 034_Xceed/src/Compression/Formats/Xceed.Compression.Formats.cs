/*
 * Provides three stream wrappers that compress data as it is written and decompress it as it is
 * read. Each one writes its own header in front of the compressed data and parses it back when
 * reading: an LZMA stream, a PPMd stream and a multi-method stream with optional encryption and a
 * checksum. Each class overrides the FormattedCompressedStream hooks ReadHeader, WriteHeader,
 * ReadFooter and WriteFooter. The header hooks return the stream that the payload actually flows
 * through. Each class also offers static Compress and Decompress helpers that run whole byte
 * arrays through a MemoryStream.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Xceed.Compression;
using Xceed.Compression.Formats;
using Xceed.Compression.LZMA;
using Xceed.Compression.PPMd;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Streams;

namespace Xceed.Compression.Formats
{
    /// <summary>
    /// Writes a 13-byte LZMA header: the coder properties followed by an 8-byte uncompressed size
    /// that is always -1 on output. The compressed data comes next and is terminated by an
    /// end-of-stream marker rather than by a known length.
    /// </summary>
    public class LZMACompressedStream : FormattedCompressedStream
    {
        /// <summary>
        /// Options passed to the LZMA compressor in WriteHeader; they are never consulted when
        /// reading, because ReadHeader takes its settings from the stream.
        /// </summary>
        private LZMAOptions m_options;

        public LZMACompressedStream( Stream inner )
            : this( inner, null )
        {
        }

        /// <summary>
        /// A null options argument is replaced by a fresh LZMAOptions, so m_options is never null
        /// once construction ends.
        /// </summary>
        public LZMACompressedStream( Stream inner, LZMAOptions options )
          : base( inner )
        {
            Licenser.VerifyLicense();
            if( options == null )
                options = new LZMAOptions();

            m_options = options;
        }

        #region Properties

        public override bool CanSeek
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region Compression/Decompression Functions

        public static byte[] Compress( byte[] buffer )
        {
            return Compress( buffer, 0, buffer.Length );
        }

        /// <summary>
        /// Validates the range before any stream is built: offset 2 and count 9 on a 10-byte buffer
        /// throw, since 10 - 2 = 8 &lt; 9.
        /// </summary>
        public static byte[] Compress( byte[] buffer, int offset, int count )
        {
            #region Parameters checking
            if( buffer == null )
                throw new ArgumentNullException( "buffer" );

            if( offset < 0 )
                ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset parameter cannot be less than zero." );

            if( count < 0 )
                ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter cannot be less than zero." );

            if( count > ( buffer.Length - offset ) )
                ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter exceeds the buffer's remaining length after offset." );
            #endregion

            // Not wrapped in a using block, because MemoryStream.ToArray still returns the
            // contents after the stream has been closed by the disposal of lzmaStream.
            MemoryStream outStream = new MemoryStream();

            // Closing the LZMAStream will close the underlying stream
            using( LZMACompressedStream lzmaStream = new LZMACompressedStream( outStream ) )
            {
                // The first write triggers WriteHeader through the base class, so the header
                // precedes the compressed bytes in outStream.
                lzmaStream.Write( buffer, offset, count );
                lzmaStream.Transient = true;
            }

            // Runs after the using block, so the disposal of lzmaStream has already flushed the
            // compressed data and end marker into outStream.
            return outStream.ToArray();
        }

        public static byte[] Decompress( byte[] buffer )
        {
            if( buffer == null )
                throw new ArgumentNullException( "buffer" );

            return Decompress( buffer, 0, buffer.Length );
        }

        /// <summary>
        /// Range checks mirror Compress; the input segment is then decompressed in 64 KiB reads
        /// until the stream reports no more data.
        /// </summary>
        public static byte[] Decompress( byte[] buffer, int offset, int count )
        {
            #region Parameters checking
            if( buffer == null )
                throw new ArgumentNullException( "buffer" );

            if( offset < 0 )
                ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset parameter cannot be less than zero." );

            if( count < 0 )
                ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter cannot be less than zero." );

            if( count > ( buffer.Length - offset ) )
                ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter exceeds the buffer's remaining length after offset." );
            #endregion

            byte[] outArray = new byte[0];

            // Wraps the caller's segment directly, so reading starts at offset and stops after
            // count bytes.
            using( MemoryStream inStream = new MemoryStream( buffer, offset, count ) )
            {
                using( MemoryStream resultStream = new MemoryStream() )
                {
                    using( LZMACompressedStream lzmaStream = new LZMACompressedStream( inStream ) )
                    {
                        byte[] tempArray = new byte[65536];
                        int read = 0;

                        // A zero return ends the loop; this happens both at the true end of data
                        // and for an empty input segment, which yields an empty array.
                        while( ( read = lzmaStream.Read( tempArray, 0, tempArray.Length ) ) > 0 )
                            resultStream.Write( tempArray, 0, read );
                    }

                    outArray = resultStream.ToArray();
                }
            }

            return outArray;
        }
        #endregion

        #region FormattedCompressedStream Members

        /// <summary>
        /// Layout expected: 5 property bytes at indexes 0–4, then 8 size bytes at indexes 5–12 read
        /// with BitConverter in the machine's byte order, matching how WriteHeader produced them.
        /// </summary>
        protected override Stream ReadHeader( Stream stream )
        {
            byte[] lzmaHeaderData = new byte[13];
            int read = Read( stream, lzmaHeaderData, 0, 5 );
            // Zero bytes means an empty source, and the raw stream is returned unchanged so reads
            // simply end; 1 to 4 bytes is a truncated header and throws.
            if( read > 0 )
            {
                if( read < 5 )
                    throw new IOException( "There is not enough data in the stream to read a proper LZMA header." );

                // Both size arguments are -1 here; the real properties and uncompressed size are
                // applied from the header on the next lines.
                Decompressor decompressor = DecompressorFactory.CreateLzmaDecompressor( -1, -1, LZMAHeaderType.HeaderNotContiguous );
                IManagedLzmaDecompressor managedLzmaDecompressor = ( IManagedLzmaDecompressor )decompressor;

                // Only the first five bytes of the array have been filled at this point, and those
                // are the properties.
                managedLzmaDecompressor.SetLZMAProperties( lzmaHeaderData );

                read = Read( stream, lzmaHeaderData, 5, 8 );
                // For streams produced by WriteHeader this value is -1, so the decompressor must
                // rely on the end-of-stream marker.
                managedLzmaDecompressor.UncompressedSize = BitConverter.ToInt64( lzmaHeaderData, 5 );

                // The returned CompressedStream sits over the position just past the 13-byte
                // header, so decompression starts at the first payload byte.
                CompressedStream compressedStream = new CompressedStream( stream, decompressor );
                compressedStream.Transient = true;
                return compressedStream;
            }
            else
                return stream;
        }

        /// <summary>
        /// Produces the same 13-byte layout that ReadHeader parses and returns a CompressedStream
        /// that compresses everything written after it.
        /// </summary>
        protected override Stream WriteHeader( Stream stream )
        {
            // Forced on because the header below records an unknown size; this changes the
            // caller-supplied options object itself.
            m_options.UseEndOfStreamMarker = true;

            byte[] lzmaHeaderData = { };

            // We specify -1 for the uncompressed size because we'll use the end of stream marker to notified the decompressor that we're at the end of the stream
            Compressor compressor = CompressorFactory.CreateLzmaCompressor( m_options, LZMAHeaderType.HeaderNotContiguous );
            IManagedLzmaCompressor managedLzmaCompressor = compressor as IManagedLzmaCompressor;

            // Get the LZMA header from the compressor by triggering its initialization with an empty buffer
            compressor.Compress( null, 0, 0, false, out lzmaHeaderData );

            // The properties written here must be the five bytes that ReadHeader reads first,
            // since the reader has no other source for them.
            byte[] headerData = managedLzmaCompressor.WriteLZMAProperties();
            stream.Write( headerData, 0, headerData.Length );

            // -1 is written as eight bytes (all 0xFF), telling the reader the length is unknown.
            long uncompressedSize = -1;
            lzmaHeaderData = BitConverter.GetBytes( uncompressedSize );
            stream.Write( lzmaHeaderData, 0, lzmaHeaderData.Length );

            CompressedStream compressedStream = new CompressedStream( stream, compressor );
            compressedStream.Transient = true;
            return compressedStream;
        }

        /// <summary>
        /// The LZMA format here has no trailer; the end-of-stream marker inside the compressed data
        /// closes it.
        /// </summary>
        protected override void ReadFooter( Stream stream )
        {
        }

        protected override void WriteFooter( Stream stream )
        {
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Loops because Stream.Read may return fewer bytes than asked; returns the number actually
        /// read, which is less than length only when the stream ends early.
        /// </summary>
        private int Read( Stream stream, byte[] data, int offset, int length )
        {
            int readSoFar = 0;
            while( readSoFar < length )
            {
                int read = stream.Read( data, offset, length - readSoFar );
                if( read <= 0 )
                    return readSoFar;

                offset += read;
                readSoFar += read;
            }

            return readSoFar;
        }
        #endregion
    }

    /// <summary>
    /// Writes a header with a four-byte signature, a variant byte and PPMd parameters, then the
    /// PPMd-compressed data; reading checks the signature and variant and takes the parameters from
    /// the stream.
    /// </summary>
    public class PPMdCompressedStream : FormattedCompressedStream
    {
        /// <summary>
        /// Allocator size, maximum model order and restoration method used to build the compressor;
        /// ReadHeader overwrites all three with values found in the stream.
        /// </summary>
        private int m_allocatorSize;
        private byte m_modelOrder;
        private ModelRestorationMethod m_method;

        public PPMdCompressedStream( Stream inner )
           : this( inner, CompressionLevel.Normal )
        {
        }

        /// <summary>
        /// Converts a compression level into the three PPMd parameters, so this path and the
        /// explicit-parameter constructor both end in Initialize.
        /// </summary>
        public PPMdCompressedStream( Stream inner, CompressionLevel level )
        : base( inner )
        {
            int allocatorSize;
            byte modelOrder;
            ModelRestorationMethod method;

            ManagedPPMdCompressor.ComputePPMdOptions( level, out allocatorSize, out modelOrder, out method );

            this.Initialize( allocatorSize, modelOrder, method );
        }

        public PPMdCompressedStream( Stream inner, int allocatorSize, byte maximumModelOrder, ModelRestorationMethod modelRestorationMethod )
           : base( inner )
        {
            this.Initialize( allocatorSize, maximumModelOrder, modelRestorationMethod );
        }

        /// <summary>
        /// Shared by both public constructors so the license check and field assignment happen
        /// once, in the same order, on either path.
        /// </summary>
        private void Initialize( int allocatorSize, byte maximumModelOrder, ModelRestorationMethod modelRestorationMethod )
        {
            Licenser.VerifyLicense();
            m_allocatorSize = allocatorSize;
            m_modelOrder = maximumModelOrder;
            m_method = modelRestorationMethod;
        }

        #region Properties

        public override bool CanSeek
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region Compression/Decompression Functions

        public static byte[] Compress( byte[] buffer )
        {
            return Compress( buffer, 0, buffer.Length );
        }

        public static byte[] Compress( byte[] buffer, int offset, int count )
        {
            #region Parameters checking
            if( buffer == null )
                throw new ArgumentNullException( "buffer" );

            if( offset < 0 )
                ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset parameter cannot be less than zero." );

            if( count < 0 )
                ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter cannot be less than zero." );

            if( count > ( buffer.Length - offset ) )
                ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter exceeds the buffer's remaining length after offset." );
            #endregion

            // ToArray is called inside the outer using but after ppmdStream is disposed, so the
            // compressed data has been fully written by then.
            using( MemoryStream outStream = new MemoryStream() )
            {
                using( PPMdCompressedStream ppmdStream = new PPMdCompressedStream( outStream ) )
                {
                    ppmdStream.Write( buffer, offset, count );
                }

                return outStream.ToArray();
            }
        }

        public static byte[] Decompress( byte[] buffer )
        {
            if( buffer == null )
                throw new ArgumentNullException( "buffer" );

            return Decompress( buffer, 0, buffer.Length );
        }

        public static byte[] Decompress( byte[] buffer, int offset, int count )
        {
            #region Parameters checking
            if( buffer == null )
                throw new ArgumentNullException( "buffer" );

            if( offset < 0 )
                ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset parameter cannot be less than zero." );

            if( count < 0 )
                ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter cannot be less than zero." );

            if( count > ( buffer.Length - offset ) )
                ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter exceeds the buffer's remaining length after offset." );
            #endregion

            byte[] outArray = new byte[0];

            // The final false makes the wrapper read-only; decompression only needs to read it.
            using( MemoryStream inStream = new MemoryStream( buffer, offset, count, false ) )
            {
                using( MemoryStream resultStream = new MemoryStream() )
                {
                    using( PPMdCompressedStream ppmdStream = new PPMdCompressedStream( inStream ) )
                    {
                        byte[] tempArray = new byte[65536];
                        int read = 0;

                        while( ( read = ppmdStream.Read( tempArray, 0, tempArray.Length ) ) > 0 )
                            resultStream.Write( tempArray, 0, read );
                    }

                    outArray = resultStream.ToArray();
                }
            }

            return outArray;
        }
        #endregion

        #region FormattedCompressedStream Members

        /// <summary>
        /// Reads five bytes (signature plus variant), validates them, then lets ReadPPMdZipHeader
        /// read the parameter bytes that follow.
        /// </summary>
        protected override Stream ReadHeader( Stream stream )
        {
            ManagedPPMdDecompressor decompressor;

            byte[] ppmdHeaderData = new byte[5];
            // A single Read call is used, so a source that returns fewer than five bytes at once
            // is treated as a short header.
            int readCount = stream.Read( ppmdHeaderData, 0, ppmdHeaderData.Length );

            // Zero bytes read means an empty source; a default decompressor is used so reads
            // return nothing instead of failing.
            if( readCount != 0 )
            {
                if( readCount < ppmdHeaderData.Length )
                    throw new IOException( string.Format( "Not enough data in the stream for the PPMd header. {0} bytes required, {1} read.", ppmdHeaderData.Length, readCount ) );

                MemoryStream readStream = new MemoryStream( ppmdHeaderData, false );

                using( BinaryReader reader = new BinaryReader( readStream ) )
                {
                    // BinaryReader reads little-endian, so the four bytes must appear in the same
                    // order that WriteHeader's BinaryWriter produced.
                    uint signature = reader.ReadUInt32();
                    const uint ExpectedSignature = 0x8FAFAC53;

                    if( signature != ExpectedSignature )
                        throw new IOException( string.Format( "Invalid PPMd signature in header. Expected {0:X8}, {1:X8} found.", unchecked( (int)ExpectedSignature ), signature ) );

                    // The variant is stored as an offset from 'A': a byte of 8 becomes 'I', the
                    // only variant accepted.
                    char variant = (char)( reader.ReadByte() + 'A' );

                    const char ExpectedVariant = 'I';

                    if( variant != ExpectedVariant )
                        throw new IOException( string.Format( "Unsupported PPMd variant in header. Expected {0}, {1} found.", ExpectedVariant, variant ) );
                }

                // WinZip 12.1 doesn't write the max. model order like the documentation state
                const bool WinZip12_1Mode = true;

                // Fills the three parameter fields from the stream, so the values chosen at
                // construction are replaced by whatever the writer used.
                if( ManagedPPMdDecompressor.ReadPPMdZipHeader( stream, out m_allocatorSize, out m_modelOrder, out m_method ) )
                {
                    decompressor = new ManagedPPMdDecompressor( m_allocatorSize, m_modelOrder, m_method );
                }
                else
                    throw new IOException( "Not enough data in the stream for the PPMd decoder properties." );
            }
            else
                decompressor = new ManagedPPMdDecompressor();

            CompressedStream compressedStream = new CompressedStream( stream, decompressor );
            compressedStream.Transient = true;
            return compressedStream;
        }

        /// <summary>
        /// Assembles the header in memory first, then copies a fixed prefix of it to the output
        /// before returning a compressing stream.
        /// </summary>
        protected override Stream WriteHeader( Stream stream )
        {
            ManagedPPMdCompressor compressor;

            MemoryStream memoryStream = new MemoryStream();

            using( BinaryWriter writer = new BinaryWriter( memoryStream ) )
            {
                writer.Write( (uint)0x8FAFAC53 ); // Signature
                // Writes 8, which ReadHeader turns back into 'I' by adding 'A'.
                writer.Write( (byte)( 'I' - 'A' ) ); // Variant
                writer.Flush();

                // Writes through writer.BaseStream after the Flush above, so these bytes follow
                // the signature and variant in memoryStream.
                ManagedPPMdCompressor.WritePPMdZipHeader( writer.BaseStream, m_allocatorSize, m_modelOrder, m_method );

                compressor = new ManagedPPMdCompressor( m_allocatorSize, m_modelOrder, m_method );
            }

            // Copies exactly seven bytes: four of signature, one of variant, and the first two
            // produced by WritePPMdZipHeader.
            stream.Write( memoryStream.GetBuffer(), 0, 7 );

            CompressedStream compressedStream = new CompressedStream( stream, compressor );
            compressedStream.Transient = true;
            return compressedStream;
        }

        protected override void ReadFooter( Stream stream )
        {
        }

        protected override void WriteFooter( Stream stream )
        {
        }
        #endregion
    }

    /// <summary>
    /// Writes one header byte that encodes the compression method and encryption choice. With AES
    /// it adds two strength bytes, and without AES it appends a 4-byte Adler-32 footer. Reading
    /// decodes the same byte to rebuild the decryption and decompression layers.
    /// </summary>
    public class XceedCompressedStream : FormattedCompressedStream
    {
        /// <summary>
        /// Starting value for the Adler-32 ChecksumStream, passed through the internal
        /// constructors; the public ones use USER_SEED, which is 0.
        /// </summary>
        private int m_initialAdler32;
        public const CompressionMethod DefaultCompressionMethod = CompressionMethod.Deflated;
        public const CompressionLevel DefaultCompressionLevel = CompressionLevel.Highest;
        public const StreamingEncryptionMethod DefaultEncryptionMethod = StreamingEncryptionMethod.Zip20;
        public const short DefaultEncryptionStrength = 256;
        private const int USER_SEED = 0;

        /// <summary>
        /// Kept in a field only when AES is in use; otherwise it stays null.
        /// </summary>
        private AesEncryptionStream m_aesEncryptionStream;

        /// <summary>
        /// All public constructors funnel into the internal eight-argument constructor, filling
        /// unspecified options with Deflated, Highest, Zip20, strength 256 and no password.
        /// </summary>
        public XceedCompressedStream( Stream inner )
          : this( inner, string.Empty )
        {
        }

        public XceedCompressedStream( Stream inner, string encryptionPassword )
          : this( inner, CompressionMethod.Deflated, CompressionLevel.Highest, false, encryptionPassword )
        {
        }

        public XceedCompressedStream( Stream inner, CompressionMethod method, CompressionLevel level )
            : this( inner, method, level, false, string.Empty )
        {
        }

        public XceedCompressedStream( Stream inner, CompressionMethod method, CompressionLevel level, bool readHeader )
            : this( inner, method, level, readHeader, string.Empty )
        {
        }

        public XceedCompressedStream( Stream inner, CompressionMethod method, CompressionLevel level, string encryptionPassword )
            : this( inner, method, level, false, USER_SEED, encryptionPassword )
        {
        }

        public XceedCompressedStream( Stream inner, CompressionMethod method, CompressionLevel level, StreamingEncryptionMethod encryptionMethod, string encryptionPassword )
            : this( inner, method, level, false, USER_SEED, encryptionMethod, DefaultEncryptionStrength, encryptionPassword )
        {
        }

        public XceedCompressedStream( Stream inner, CompressionMethod method, CompressionLevel level, bool readHeader, string encryptionPassword )
            : this( inner, method, level, readHeader, USER_SEED, encryptionPassword )
        {
        }

        public XceedCompressedStream( Stream inner, CompressionMethod method, CompressionLevel level, bool readHeader, StreamingEncryptionMethod encryptionMethod, string encryptionPassword )
            : this( inner, method, level, readHeader, USER_SEED, encryptionMethod, DefaultEncryptionStrength, encryptionPassword )
        {
        }

        public XceedCompressedStream( Stream inner, CompressionMethod method, CompressionLevel level, bool readHeader, StreamingEncryptionMethod encryptionMethod, int encryptionStrength, string encryptionPassword )
            : this( inner, method, level, readHeader, USER_SEED, encryptionMethod, encryptionStrength, encryptionPassword )
        {
        }

        internal XceedCompressedStream( Stream inner, CompressionMethod method, CompressionLevel level, bool readHeader, int initialAdler32 )
            : this( inner, method, level, readHeader, initialAdler32, string.Empty )
        {
        }

        internal XceedCompressedStream( Stream inner, CompressionMethod method, CompressionLevel level, bool readHeader, int initialAdler32, string encryptionPassword )
            : this( inner, method, level, readHeader, initialAdler32, StreamingEncryptionMethod.Zip20, DefaultEncryptionStrength, encryptionPassword )
        {
        }

        private CompressionMethod m_method = DefaultCompressionMethod;
        private StreamingEncryptionMethod m_encryptionMethod = DefaultEncryptionMethod;
        private StreamingEncryptionMethod m_activeEncryptionMethod = DefaultEncryptionMethod;
        private short m_encryptionStrength = DefaultEncryptionStrength;
        private CompressionLevel m_level = DefaultCompressionLevel;
        private string m_encryptionPassword = string.Empty;

        /// <summary>
        /// Validates the arguments, checks the license and stores the settings. Nothing is written
        /// here, and the header is parsed now only when readHeader is true.
        /// </summary>
        internal XceedCompressedStream( Stream inner, CompressionMethod method, CompressionLevel level, bool readHeader, int initialAdler32, StreamingEncryptionMethod encryptionMethod, int encryptionStrength, string encryptionPassword )
          : base( inner )
        {
            if( inner == null )
                throw new ArgumentNullException( "inner" );

            // Values of 1000 or more are shifted down by 1000 only for the enum check; m_method
            // keeps the original value, and WriteHeader applies the same shift.
            CompressionMethod deflate64Fixed = method;
            if( deflate64Fixed >= (CompressionMethod)1000 )
                deflate64Fixed -= 1000;

            if( !Enum.IsDefined( typeof( CompressionMethod ), deflate64Fixed ) )
                throw new ArgumentException( "An attempt was made to use an unknown compression method.", "method" );

            if( !Enum.IsDefined( typeof( CompressionLevel ), level ) )
                throw new ArgumentException( "An attempt was made to use an unknown compression level.", "level" );

            // Reading the header at construction needs a readable inner stream, so this fails
            // early rather than during CheckReadHeader.
            if( ( readHeader == true ) && ( inner.CanRead == false ) )
                throw new ArgumentException( "An attempt was made to read the header while the inner stream was not readable.", "inner" );
            // If the inner stream is not readable, the user should set the CompressionMethod to Stored from the start.

            if( method == CompressionMethod.Stored )
                throw new NotSupportedException( "Stored CompressionMethod is not supported" );

            // A non-empty password requires the encryption license feature; an empty or null
            // password uses the basic check.
            if( !string.IsNullOrEmpty( encryptionPassword ) )
            {
                Licenser.VerifyLicense( FeatureID.XceedCompressedStreamEncryption );
            }
            else
            {
                Licenser.VerifyLicense();
            }

            // Stored has already been rejected above for writing, but ReadHeader still accepts
            // method code 1 from existing data.
            m_method = method;
            m_level = level;

            m_encryptionMethod = encryptionMethod;
            m_encryptionStrength = (short)encryptionStrength;
            m_encryptionPassword = encryptionPassword;

            m_initialAdler32 = initialAdler32;

            // With readHeader false, the header is handled later through the base class, using
            // whatever field values are current at that time.
            if( readHeader )
                CheckReadHeader();
        }

        #region Properties

        /// <summary>
        /// These settings are read only when ReadHeader or WriteHeader runs, so changes take effect
        /// only if made before the header is processed.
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

        /// <summary>
        /// Only this setter restricts strength to 128, 192 or 256; the constructor stores its
        /// argument after a plain cast to short.
        /// </summary>
        public int EncryptionStrength
        {
            get
            {
                return m_encryptionStrength;
            }
            set
            {
                switch( value )
                {
                    case ( 128 ):
                    case ( 192 ):
                    case ( 256 ):
                        m_encryptionStrength = (short)value;
                        return;

                    default:
                        throw new ArgumentException( "Invalid encryption strength. Possible values are 128, 192 and 256." );
                }
            }
        }

        public override bool CanSeek
        {
            get
            {
                return false;
            }
        }
        #endregion

        #region Compression/Decompression Functions

        /// <summary>
        /// Every overload fills in defaults and ends in the nine-argument Compress, which builds an
        /// XceedCompressedStream over a MemoryStream.
        /// </summary>
        public static byte[] Compress( byte[] buffer )
        {
            return Compress( buffer, string.Empty );
        }

        public static byte[] Compress( byte[] buffer, string encryptionPassword )
        {
            return Compress( buffer, CompressionMethod.Deflated, CompressionLevel.Highest, encryptionPassword );
        }

        public static byte[] Compress( byte[] buffer, StreamingEncryptionMethod encryptionMethod, string encryptionPassword )
        {
            return Compress( buffer, 0, buffer.Length, CompressionMethod.Deflated, CompressionLevel.Highest, encryptionMethod, encryptionPassword );
        }

        public static byte[] Compress( byte[] buffer, CompressionMethod method, CompressionLevel level )
        {
            return Compress( buffer, method, level, string.Empty );
        }

        public static byte[] Compress( byte[] buffer, CompressionMethod method, CompressionLevel level, string encryptionPassword )
        {
            return Compress( buffer, 0, buffer.Length, method, level, encryptionPassword );
        }

        public static byte[] Compress( byte[] buffer, CompressionMethod method, CompressionLevel level, StreamingEncryptionMethod encryptionMethod, string encryptionPassword )
        {
            return Compress( buffer, 0, buffer.Length, method, level, encryptionMethod, encryptionPassword );
        }

        public static byte[] Compress( byte[] buffer, int offset, int count, CompressionMethod method, CompressionLevel level )
        {
            return Compress( buffer, offset, count, method, level, string.Empty );
        }

        public static byte[] Compress( byte[] buffer, int offset, int count, CompressionMethod method, CompressionLevel level, string encryptionPassword )
        {
            return Compress( buffer, offset, count, method, level, StreamingEncryptionMethod.Zip20, DefaultEncryptionStrength, encryptionPassword );
        }

        public static byte[] Compress( byte[] buffer, int offset, int count, CompressionMethod method, CompressionLevel level, StreamingEncryptionMethod encryptionMethod, string encryptionPassword )
        {
            return Compress( buffer, offset, count, method, level, encryptionMethod, DefaultEncryptionStrength, encryptionPassword );
        }

        /// <summary>
        /// Repeats the constructor's method check, including the 1000 shift, but reports an unknown
        /// method as ArgumentOutOfRangeException instead of ArgumentException.
        /// </summary>
        public static byte[] Compress( byte[] buffer, int offset, int count, CompressionMethod method, CompressionLevel level, StreamingEncryptionMethod encryptionMethod, int encryptionStrength, string encryptionPassword )
        {
            #region Parameters checking
            if( buffer == null )
                throw new ArgumentNullException( "buffer" );

            if( offset < 0 )
                ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset parameter cannot be less than zero." );

            if( count < 0 )
                ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter cannot be less than zero." );

            if( count > ( buffer.Length - offset ) )
                ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter exceeds the buffer's remaining length after offset." );

            CompressionMethod deflate64Fixed = method;
            if( deflate64Fixed >= (CompressionMethod)1000 )
                deflate64Fixed -= 1000;

            if( !Enum.IsDefined( typeof( CompressionMethod ), deflate64Fixed ) )
                ThrowException.ThrowArgumentOutOfRangeException( "method", deflate64Fixed, "An attempt was made to use an unknown compression method." );
            #endregion

            MemoryStream outStream = new MemoryStream();

            // Closing the XceedCompressStream will close the underlying stream
            using( XceedCompressedStream xceedStream = new XceedCompressedStream( outStream, method, level, false, encryptionMethod, encryptionStrength, encryptionPassword ) )
            {
                // The header byte, any AES strength bytes and the footer are produced by the
                // stream around this write, so the output is self-describing for Decompress.
                xceedStream.Write( buffer, offset, count );
            }

            return outStream.ToArray();
        }

        public static byte[] Decompress( byte[] buffer )
        {
            return Decompress( buffer, string.Empty );
        }

        public static byte[] Decompress( byte[] buffer, string encryptionPassword )
        {
            return Decompress( buffer, 0, buffer.Length, encryptionPassword );
        }

        public static byte[] Decompress( byte[] buffer, int offset, int count )
        {
            return Decompress( buffer, offset, count, string.Empty );
        }

        /// <summary>
        /// Method and encryption type come from the header byte, so only the password is needed;
        /// the method and level used by the convenience constructor do not decide how data is
        /// decoded.
        /// </summary>
        public static byte[] Decompress( byte[] buffer, int offset, int count, string encryptionPassword )
        {
            #region Parameters checking
            if( buffer == null )
                throw new ArgumentNullException( "buffer" );

            if( offset < 0 )
                ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset parameter cannot be less than zero." );

            if( count < 0 )
                ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter cannot be less than zero." );

            if( count > ( buffer.Length - offset ) )
                ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter exceeds the buffer's remaining length after offset." );
            #endregion

            byte[] outArray = new byte[0];

            using( MemoryStream inStream = new MemoryStream( buffer, offset, count ) )
            {
                using( MemoryStream resultStream = new MemoryStream() )
                {
                    // This will close the Memory Stream.
                    using( XceedCompressedStream xceedStream = new XceedCompressedStream( inStream, encryptionPassword ) )
                    {
                        // Size of each chunk copied from the decompressing stream to resultStream;
                        // the loop ends when Read returns 0.
                        byte[] tempArray = new byte[32786];
                        int read = 0;

                        while( ( read = xceedStream.Read( tempArray, 0, tempArray.Length ) ) > 0 )
                            resultStream.Write( tempArray, 0, read );
                    }

                    outArray = resultStream.ToArray();
                }
            }

            return outArray;
        }
        #endregion // Compress/Decompress methods

        #region FormattedCompressedStream members

        /// <summary>
        /// Decodes the header byte as follows: bit 0 is encryption on, bit 1 selects Zip20 (0) or
        /// AES (1), bits 2–3 must be zero and bits 4–7 give the method code. It then builds
        /// decryption, decompression and checksum layers in that order.
        /// </summary>
        protected override Stream ReadHeader( Stream stream )
        {
            int readByte = -1;
            try
            {
                readByte = stream.ReadByte();
            }
            catch { throw; }

            // An empty source is not an error; the returned TransientStream lets reads end
            // immediately.
            if( readByte == -1 )
            {
                //if no byte is available, pretend the stream is empty 
                return new TransientStream( stream );
            }

            // Encrypted data needs a password; the check happens before any decryption object is
            // created, so an absent password throws EncryptionException.
            if( ( readByte & 1 ) != 0 ) // we have an encrypted stream
            {
                if( string.IsNullOrEmpty( m_encryptionPassword ) )
                    throw new EncryptionException( "Password was not provided for encrypted data" );

                // Bit 1 holds the encryption type: 0x03 gives 1 (AES), 0x01 gives 0 (Zip20).
                int encryptionMethod = ( ( readByte >> 1 ) & 0x01 );

                switch( encryptionMethod )
                {
                    case ( 0 ):
                        m_activeEncryptionMethod = StreamingEncryptionMethod.Zip20;
                        ZCryptStream zcryptStream = new ZCryptStream( stream, m_encryptionPassword, 0, false );
                        zcryptStream.Transient = true;
                        stream = zcryptStream;
                        break;

                    case ( 1 ):
                        m_activeEncryptionMethod = StreamingEncryptionMethod.Aes;
                        int encryptionStrength = 0;
                        try
                        {
                            // Two bytes, low byte first: 0x00 then 0x01 gives 256, 0x80 then 0x00
                            // gives 128.
                            encryptionStrength = stream.ReadByte();
                            encryptionStrength |= ( stream.ReadByte() << 8 );
                        }
                        catch
                        {
                            throw new IOException( "Stream ended before the AES header could be read" );
                        }

						// Replaces stream so that every later layer reads decrypted bytes.
						stream = m_aesEncryptionStream = new AesEncryptionStream( stream, m_encryptionPassword, encryptionStrength, false );
                        m_aesEncryptionStream.Transient = true;
                        break;

                    default:
                        throw new EncryptionException( "Invalid or unsupported encryption method specified: {0}", m_encryptionMethod );
                }
            }
            else
            {
                // Unencrypted data is tracked as Zip20 so that, like Zip20 data, it gets the four
                // reserved footer bytes and the checksum check in ReadFooter; only AES skips both.
                m_activeEncryptionMethod = StreamingEncryptionMethod.Zip20;
            }

            // Reserve space for encryption footer if Zip 2.0 is used. 
            if( m_activeEncryptionMethod != StreamingEncryptionMethod.Aes )
                SetReservedFooter( 4 );

            // Mask 12 tests bits 2 and 3; any header byte with either set is rejected, for example
            // 0x04.
            if( ( readByte & 12 ) != 0 )
                throw new NotSupportedException( "The XceedCompressedStream does not support having data written in its reserved bits." );

            CompressedStream outStream = null;

            // The high nibble selects the method, so the values run from 0 to 15; codes 7 and up
            // reach the default case and throw.
            int method = ( readByte >> 4 );

            switch( method )
            {
                // Stored
                case ( 1 ):
                    outStream = new CompressedStream( stream, CompressionMethod.Stored, m_level );
                    break;

                // Deflated
                case ( 0 ):
                    outStream = new CompressedStream( stream, CompressionMethod.Deflated, m_level );
                    break;

                // WavPack
                case ( 2 ):
                    outStream = new CompressedStream( stream, CompressionMethod.WavPack, m_level );
                    break;

                // Deflate64
                case ( 3 ):
                    outStream = new CompressedStream( stream, CompressionMethod.Deflated64, m_level );
                    break;

                // BZip2
                case ( 4 ):
                    outStream = new CompressedStream( stream, CompressionMethod.BZip2, m_level );
                    break;

                // LZMA
                case ( 5 ):
                    // LZMA uses a factory decompressor with contiguous header data, matching the
                    // compressor WriteHeader creates for code 5, rather than the level-based
                    // constructor the other codes use.
                    outStream = new CompressedStream( stream, DecompressorFactory.CreateLzmaDecompressor( LZMAHeaderType.HeaderContiguousToData ) );
                    break;

                // PPMd
                case ( 6 ):
                    outStream = new CompressedStream( stream, CompressionMethod.PPMd, m_level );
                    break;

                default:
                    throw new NotSupportedException( "An attempt was made to use an unsupported compression method." );
            }

            // Transient is set only when there is no password, matching the same rule in
            // WriteHeader.
            if( string.IsNullOrEmpty( m_encryptionPassword ) )
                outStream.Transient = true;
            	
            // AES data carries no Adler-32 footer, so the checksum wrapper is left out.
            if( m_activeEncryptionMethod == StreamingEncryptionMethod.Aes )
				return outStream;
			
			// The checksum layer sits above decompression, so it sees the uncompressed bytes,
			// seeded with m_initialAdler32 as in WriteHeader.
			return new ChecksumStream(outStream, ( Xceed.Utils.Streams.ChecksumType )ChecksumType.Adler32, USER_SEED, m_initialAdler32 );            
        }

        /// <summary>
        /// Mirrors ReadHeader. It maps the method to a code, wraps the raw stream in encryption and
        /// then compression, and writes the header byte and AES strength unencrypted to the raw
        /// stream. Without AES, it adds a checksum layer on top.
        /// </summary>
        protected override Stream WriteHeader( Stream stream )
        {
            int readByte = 0;
            int method = 0;

            Stream outStream = null;
            Compressor lzmaCompressor = null;

            // Same 1000 shift as the constructor, so a value of 1000 plus a defined member selects
            // that member's code.
            CompressionMethod deflate64Fixed = m_method;
            if( deflate64Fixed >= (CompressionMethod)1000 )
                deflate64Fixed -= 1000;

            switch( deflate64Fixed )
            {
                case ( CompressionMethod.Deflated ):
                    method = 0;
                    break;

                case ( CompressionMethod.Stored ):
                    method = 1;
                    break;

                case ( CompressionMethod.WavPack ):
                    method = 2;
                    break;

                case ( CompressionMethod.Deflated64 ):
                    method = 3;
                    break;

                case ( CompressionMethod.BZip2 ):
                    method = 4;
                    break;

                case ( CompressionMethod.LZMA ):
                    // LZMA alone needs a prebuilt compressor with contiguous header data; every
                    // other method is built from m_method and m_level below.
                    lzmaCompressor = CompressorFactory.CreateLzmaCompressor( m_level, LZMAHeaderType.HeaderContiguousToData );
                    method = 5;
                    break;

                case ( CompressionMethod.PPMd ):
                    method = 6;
                    break;

                default:
                    throw new NotSupportedException( "An attempt was made to use an unsupported compression method (" + deflate64Fixed.ToString() + ")." );
            }

            // Bit 0 marks encryption; it is set for both Zip20 and AES, and AES also sets bit 1.
            if( !string.IsNullOrEmpty( m_encryptionPassword ) )
            {
                readByte |= 1;

                switch( m_encryptionMethod )
                {
                    case ( StreamingEncryptionMethod.Zip20 ):
                        ZCryptStream zcryptStream = new ZCryptStream( stream, m_encryptionPassword, 0, true );
                        zcryptStream.Transient = true;
                        outStream = zcryptStream;
                        break;

                    case ( StreamingEncryptionMethod.Aes ):
                        // Together with bit 0 this gives 0x03 in the low bits, which ReadHeader
                        // decodes as AES.
                        readByte |= 2;
                        outStream = m_aesEncryptionStream = new AesEncryptionStream( stream, m_encryptionPassword, m_encryptionStrength, true );
                        m_aesEncryptionStream.Transient = true;
                        break;

                    default:
                        throw new EncryptionException( "Invalid or unsupported encryption method specified: {0}", m_encryptionMethod );
                }
            }
            else
            {
                outStream = stream;
            }

            // Compression wraps the encryption layer, so data is compressed first and the
            // compressed bytes are then encrypted.
            CompressedStream compStream = ( lzmaCompressor != null ) ? new CompressedStream( outStream, lzmaCompressor ) : new CompressedStream( outStream, m_method, m_level );

            if( string.IsNullOrEmpty( m_encryptionPassword ) )
                compStream.Transient = true;

            outStream = compStream;

            // Example: AES with LZMA gives 1 | 2 | (5 << 4) = 0x53, and unencrypted Deflated gives
            // 0x00.
            readByte |= ( method << 4 );
            stream.WriteByte( (byte)( readByte & 255 ) );

            if( ( !string.IsNullOrEmpty( m_encryptionPassword ) ) && ( m_encryptionMethod == StreamingEncryptionMethod.Aes ) )
            {
                // Strength is written low byte first, so 256 becomes 0x00, 0x01, the order
                // ReadHeader reassembles.
                stream.WriteByte( (byte)m_encryptionStrength );
                stream.WriteByte( (byte)( m_encryptionStrength >> 8 ) );
            }


            // Same condition that WriteFooter negates, so a ChecksumStream is returned exactly
            // when a checksum footer will be written.
            if( ( !string.IsNullOrEmpty( m_encryptionPassword ) ) && ( m_encryptionMethod == StreamingEncryptionMethod.Aes ) )
                return outStream;
            else
                return new ChecksumStream( outStream, ( Xceed.Utils.Streams.ChecksumType )ChecksumType.Adler32, USER_SEED, m_initialAdler32 );
        }

        /// <summary>
        /// Checks only when the base class has collected footer bytes; AES streams reserve none, so
        /// they are skipped.
        /// </summary>
        protected override void ReadFooter( Stream stream )
        {
            if( FooterSize > 0 )
            {
                if( m_activeEncryptionMethod == StreamingEncryptionMethod.Zip20 )
                {
                    byte[] crcBytes = new byte[4];
                    GetFooter( crcBytes, 0 );

                    // BitConverter uses the machine's byte order on both sides, matching how
                    // WriteFooter produced the bytes.
                    uint crc = BitConverter.ToUInt32( crcBytes, 0 );
                    ChecksumStream checksumStream = InnerStream as ChecksumStream;

                    // Expects InnerStream to be the ChecksumStream built by ReadHeader; a mismatch
                    // between stored and computed Adler-32 throws IOException.
                    if( (int)crc != checksumStream.Checksum )
                        throw new IOException( "The calculated checksum differs from the stored checksum." );
                }
            }
        }

        /// <summary>
        /// Writes the four-byte Adler-32 footer for unencrypted and Zip20 streams, the same cases
        /// in which WriteHeader added the ChecksumStream.
        /// </summary>
        protected override void WriteFooter( Stream stream )
        {

            if( ( string.IsNullOrEmpty( m_encryptionPassword ) ) || ( m_encryptionMethod == StreamingEncryptionMethod.Zip20 ) )
            {
                ChecksumStream checksumStream = InnerStream as ChecksumStream;
                // BitConverter.GetBytes on an int always yields four bytes, the size ReadHeader
                // reserves for the footer.
                stream.Write( BitConverter.GetBytes( checksumStream.Checksum ), 0, 4 );
            }
        }
        #endregion
    }
}
