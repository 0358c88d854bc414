/*
 * Wraps a stream in PPMd compression with a small fixed header in front of the compressed data.
 * The constructors settle three model settings (allocator size, maximum model order and
 * restoration method), either derived from a compression level or given directly. WriteHeader
 * writes these settings after a signature and a variant byte, then builds a compressor from them.
 * ReadHeader checks the signature and variant, reads the settings back into the same fields and
 * builds a matching decompressor. The static Compress and Decompress helpers run whole byte arrays
 * through an instance backed by memory streams, and no footer is written or read.
 */
using System;
using System.IO;
using Xceed.Cryptography;
using Xceed.Utils.Exceptions;

namespace Xceed.Compression.Formats
{
  public class PPMdCompressedStream : FormattedCompressedStream
  {
    #region Contruction

    public PPMdCompressedStream( Stream inner )
      : this( inner, CompressionLevel.Normal )
    {
    }

    /// <summary>
    /// The level is used only to derive the three model settings here; after that the stream
    /// behaves exactly as if the four-argument constructor had been given those values.
    /// </summary>
    public PPMdCompressedStream( Stream inner, CompressionLevel level )
      : base( inner )
    {
      int allocatorSize;
      byte maximumModelOrder;
      Xceed.Compression.PPMd.ModelRestorationMethod modelRestorationMethod;

      // This initializes the PPMd model's settings.
      ManagedPPMdCompressor.ComputePPMdOptions( level, out allocatorSize, out maximumModelOrder, out modelRestorationMethod );

      this.Initialize( allocatorSize, maximumModelOrder, modelRestorationMethod );
    }

    public PPMdCompressedStream( Stream inner, int allocatorSize, byte maximumModelOrder, Xceed.Compression.PPMd.ModelRestorationMethod modelRestorationMethod )
      : base( inner )
    {
      this.Initialize( allocatorSize, maximumModelOrder, modelRestorationMethod );
    }

    /// <summary>
    /// Shared by every constructor: the license check runs before any setting is stored.
    /// WriteHeader later writes the stored fields and builds its compressor from them, while
    /// ReadHeader overwrites them with the values found in the stream.
    /// </summary>
    private void Initialize( int allocatorSize, byte maximumModelOrder, Xceed.Compression.PPMd.ModelRestorationMethod modelRestorationMethod )
    {
      Licenser.VerifyLicense();

      m_allocatorSize = allocatorSize;
      m_modelOrder = maximumModelOrder;
      m_method = modelRestorationMethod;
    }
    #endregion

    #region Properties

    public override bool CanSeek
    {
      get
      {
        return false;
      }
    }

    #endregion

    #region Compress - Static Method

    /// <summary>
    /// A null buffer throws as soon as buffer.Length is read, before the overload's own null check.
    /// </summary>
    public static byte[] Compress( byte[] buffer )
    {
      return PPMdCompressedStream.Compress( buffer, 0, buffer.Length );
    }

    /// <summary>
    /// Compresses count bytes starting at offset with the Normal level settings. The compressing
    /// stream is disposed before ms.ToArray runs, so all of its output is in the memory stream by
    /// then. ToArray also works on a MemoryStream that has already been closed.
    /// </summary>
    public static byte[] Compress( byte[] buffer, int offset, int count )
    {
      if( buffer == null )
        throw new ArgumentNullException( "buffer" );

      if( offset < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset parameter cannot be less than zero." );

      if( count < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter cannot be less than zero." );

      if( count > ( buffer.Length - offset ) )
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter exceeds the buffer's remaining length after offset." );

      byte[] compressedBytes;

      using( MemoryStream ms = new MemoryStream() )
      {
        using( PPMdCompressedStream compressedStream = new PPMdCompressedStream( ms ) )
        {
          compressedStream.Write( buffer, offset, count );
        }

        compressedBytes = ms.ToArray();
      }

      return compressedBytes;
    }
    #endregion

    #region Decompress - Static Method

    public static byte[] Decompress( byte[] buffer )
    {
      if( buffer == null )
        throw new ArgumentNullException( "buffer" );

      return PPMdCompressedStream.Decompress( buffer, 0, buffer.Length );
    }

    /// <summary>
    /// Reads the segment through a non-writable memory stream and copies the output in 64 KiB
    /// chunks until Read returns 0. The instance starts with the Normal settings, but ReadHeader
    /// replaces them with the ones stored in the data.
    /// </summary>
    public static byte[] Decompress( byte[] buffer, int offset, int count )
    {
      if( buffer == null )
        throw new ArgumentNullException( "buffer" );

      if( offset < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset parameter cannot be less than zero." );

      if( count < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter cannot be less than zero." );

      if( count > ( buffer.Length - offset ) )
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter exceeds the buffer's remaining length after offset." );

      byte[] decompressedBytes = new byte[ 0 ];

      using( MemoryStream msIn = new MemoryStream( buffer, offset, count, false ) )
      {
        using( MemoryStream msOut = new MemoryStream() )
        {
          using( PPMdCompressedStream deflateStream = new PPMdCompressedStream( msIn ) )
          {
            byte[] readBuffer = new byte[ 65536 ];
            int readCount = 0;

            while( ( readCount = deflateStream.Read( readBuffer, 0, readBuffer.Length ) ) > 0 )
            {
              msOut.Write( readBuffer, 0, readCount );
            }
          }

          decompressedBytes = msOut.ToArray();
        }
      }

      return decompressedBytes;
    }
    #endregion

    #region Format implementation

    /// <summary>
    /// Header layout: a 4-byte signature read little-endian by BinaryReader, one variant byte
    /// holding the letter's offset from 'A', then the decoder properties parsed by
    /// ReadPPMdZipHeader. A stream with no bytes at all counts as empty and gets a default
    /// decompressor. A stream with only 1 to 4 bytes throws an IOException.
    /// </summary>
    protected override Stream ReadHeader( Stream stream )
    {
      Decompressor decompressor;

      var header = new byte[ 5 ];
      var read = stream.Read( header, 0, header.Length );

      if( read != 0 )
      {
        if( read < header.Length )
          throw new IOException( String.Format( "Not enough data in the stream for the PPMd header. {0} bytes required, {1} read.", header.Length, read ) );

        uint signature;
        char variant;
        using( var reader = new BinaryReader( new MemoryStream( header, false ) ) )
        {
          signature = reader.ReadUInt32();

          if( signature != PPMdSignature )
            throw new IOException( String.Format( "Invalid PPMd signature in header. Expected {0:X8}, {1:X8} found.", PPMdSignature, signature ) );

          // Example: a stored byte of 8 becomes 8 + 'A' = 'I', which is the only variant accepted.
          variant = (char)( reader.ReadByte() + (byte)'A' );
          if( variant != PPMdVariantI )
            throw new IOException( String.Format( "Unsupported PPMd variant in header. Expected {0}, {1} found.", PPMdVariantI, variant ) );
        }

        // Fills the three settings fields from the stream, which is positioned right after the 5
        // bytes read above.
        if( ManagedPPMdDecompressor.ReadPPMdZipHeader( stream, out m_allocatorSize, out m_modelOrder, out m_method ) == false )
          throw new IOException( "Not enough data in the stream for the PPMd decoder properties." );

        decompressor = new ManagedPPMdDecompressor( m_allocatorSize, m_modelOrder, m_method );
      }
      else
      {
        // This is an empty compressed stream.
        decompressor = new ManagedPPMdDecompressor();
      }

      return new CompressedStream( stream, decompressor ) { Transient = true };
    }

    /// <summary>
    /// Builds the header in a memory buffer first: the signature as 4 little-endian bytes, the
    /// variant as 'I' - 'A' = 8, then the properties from WritePPMdZipHeader. The Flush makes sure
    /// the writer's bytes are in ms before WritePPMdZipHeader appends to the same stream.
    /// </summary>
    protected override Stream WriteHeader( Stream stream )
    {
      byte[] properties;
      using( var ms = new MemoryStream() )
      using( var writer = new BinaryWriter( ms ) )
      {
        // Write the signature.
        writer.Write( PPMdSignature );

        // Write the variant.
        writer.Write( (byte)( PPMdVariantI - 'A' ) );

        writer.Flush();

        ManagedPPMdCompressor.WritePPMdZipHeader( writer.BaseStream, m_allocatorSize, m_modelOrder, m_method );

        properties = ms.ToArray();
      }

      ManagedPPMdCompressor compressor = new ManagedPPMdCompressor( m_allocatorSize, m_modelOrder, m_method );

      // Write the signature, the variant and the decoder properties.
      stream.Write( properties, 0, 7 );

      return new CompressedStream( stream, compressor ) { Transient = true };
    }

    /// <summary>
    /// No footer in this format, so the compressed data runs to the end of the stream.
    /// </summary>
    protected override void ReadFooter( Stream stream )
    {
    }

    protected override void WriteFooter( Stream stream )
    {
    }
    #endregion

    #region Private Members

    /// <summary>
    /// ReadHeader compares this value with the first 4 bytes of every non-empty stream and throws
    /// on a mismatch.
    /// </summary>
    private const uint PPMdSignature = 0x84ACAF8F;
    private const char PPMdVariantI = 'I';

    /// <summary>
    /// Model settings shared by both directions: the constructors set them for writing, and
    /// ReadHeader overwrites them when reading.
    /// </summary>
    private int m_allocatorSize;
    private byte m_modelOrder;
    private Xceed.Compression.PPMd.ModelRestorationMethod m_method;
    #endregion
  }
}
