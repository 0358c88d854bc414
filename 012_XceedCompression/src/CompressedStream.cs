using System;
using System.IO;
using Xceed.Utils.Exceptions;
using Xceed.Compression.LZMA;
using Xceed.Compression.PPMd;

namespace Xceed.Compression
{
  /// <summary>
  /// Stream wrapper that compresses on Write and decompresses on Read. The engine is created on the
  /// first Read or Write, so a stream used only one way never builds the other engine.
  /// </summary>
  public class CompressedStream : Stream
  {
    #region Private Data Members

    private Stream m_stream;
    private Compressor m_compressor;
    private Decompressor m_decompressor;
    private Stream m_processStream;
    private bool m_delayedInitialization;
    private CompressionMethod m_compressionMethod;
    private CompressionLevel m_compressionLevel;

    // decompression
    private byte[] m_decompressed;
    private int m_decompressedCount;
    private int m_decompressedOffset;
    private int m_compressedCount;
    private int m_compressedOffset;
    private bool m_endOfData;
    /// <summary>
    /// Read buffer for compressed input; it is filled m_readSize bytes at a time but fed to the
    /// decompressor in chunks of at most 1024.
    /// </summary>
    private byte[] m_compressed = new byte[ m_readSize ];

    private const int m_readSize = 32768;
    private bool m_transient;
    private byte[] m_remainingBytes = new byte[ 0 ];
    private bool m_noCompression;
    private int m_remainingOffset;
    private int m_compressedReadCount;
    private bool m_enforceFormatIntegrity;

    private bool m_useZlibHeaders;
    private IObjectCache<Compressor> m_compressorCache;
    private IObjectCache<Decompressor> m_decompressorCache;

    private bool m_disposed;

    private bool m_dataWritten;

    #endregion

    #region Constructors

    public CompressedStream( Stream inner )
      : this( inner, CompressionMethod.Deflated, CompressionLevel.Highest )
    {
    }

    public CompressedStream( Stream inner, CompressionMethod method, CompressionLevel level )
      : this( inner, method, level, true )
    {
    }

    public CompressedStream( Stream inner, CompressionMethod method, CompressionLevel level, bool enforceFormatIntegrity )
      : this( inner, null, null )
    {
      m_enforceFormatIntegrity = enforceFormatIntegrity;

      // Values of 128 and above act as flags: on the method they turn on zlib headers; on the
      // level they turn on the zlib checksum only. For example, method 128 + Deflated gives
      // Deflated with zlib headers.
      if( ( int )method >= 128 )
      {
        m_useZlibHeaders = true;
        method -= 128;
      }

      bool zlibCheckSum = m_useZlibHeaders;

      if( ( int )level >= 128 )
      {
        zlibCheckSum = true;
        level -= 128;
      }

      if( !Enum.IsDefined( typeof( CompressionMethod ), method ) )
        ThrowException.ThrowArgumentOutOfRangeException( "method", method, "The compression method is not a valid CompressionMethod member." );

      m_compressionMethod = method;
      m_compressionLevel = level;
      m_delayedInitialization = true;

      // With a zlib checksum the data must always go through an engine, so the pass-through
      // shortcut is only taken without one, or for Stored (no engine) flagged on the level only.
      if( !zlibCheckSum || ( !m_useZlibHeaders && ( method == CompressionMethod.Stored ) ) )
      {
        // no need for back latching of the stream
        if( !WillUseCompression( ref method, ref level ) )
          m_noCompression = true;
      }
    }

    public CompressedStream( Stream inner, Compressor compressor )
      : this( inner, compressor, null )
    {
    }

    public CompressedStream( Stream inner, Decompressor decompressor )
      : this( inner, null, decompressor )
    {
    }

    /// <summary>
    /// Only one of compressor and decompressor may supply its own process stream, because both
    /// would share m_processStream.
    /// </summary>
    public CompressedStream( Stream inner, Compressor compressor, Decompressor decompressor )
    {
      Licenser.VerifyLicense();

      if( inner == null )
        throw new ArgumentNullException( "inner", "The inner stream parameter cannot be null." );

      try
      {
        // setup the process stream, if to be used
        if( compressor != null )
        {
          m_processStream = compressor.CreateCompressorStream( inner );
        }

        if( decompressor != null )
        {
          if( m_processStream != null )
          {
            throw new NotSupportedException( "CompressedStream does not support storing a compressor and decompressor at the same time that both implement the Stream interface" );
          }

          m_processStream = decompressor.CreateDecompressorStream( inner );
        }

        // The two-argument engine path always enforces format integrity; the public constructor
        // above overwrites this value after chaining here.
        m_enforceFormatIntegrity = true;

        // now assigns it all
        m_stream = inner;
        m_compressor = compressor;
        m_decompressor = decompressor;
        // A PPMd engine writes its header when created: its end mark must follow, even with no data.
        m_dataWritten = compressor is ManagedPPMdCompressor;
      }
      catch( Exception e )
      {
        // Exceptions already meant for callers pass through unchanged; anything else is wrapped so
        // callers see a single compression exception type.
        if( ExceptionFilter.IsPublicException( e ) )
          throw;

        throw new CompressionInternalException( "An unexpected internal failure prevented the CompressedStream object from being initialized properly.", e );
      }

    }

    #endregion

    #region Public Properties

    /// <summary>
    /// After end of data, the number of bytes read from the inner stream beyond the compressed
    /// payload, as a negative count relative to the last buffer read; it is only updated on the
    /// non-stream engine path.
    /// </summary>
    public int RemainingOffset
    {
      get
      {
        return m_remainingOffset;
      }
    }

    public override bool CanRead
    {
      get
      {
        CheckIfDisposed();

        // no need for delayed init if no compression, as it creates an actual stream
        if( m_noCompression )
          return m_stream.CanRead;


        // we need to make a call to Read() to know for sure if we can read
        // it must be delayed whenever possible to avoid reading the stream's
        // data beforehand
        if( !m_stream.CanRead )
          return false;

        // Before the first Read the engine is not built yet, so reading is reported as possible
        // when the inner stream allows it.
        if( m_delayedInitialization )
          return true;

        // if we have a decompressor, we can read so return true
        // if we don't, we don't know until we get the first call to Read()
        // so we return false
        return ( m_decompressor != null );
      }
    }

    public override bool CanSeek
    {
      get
      {
        CheckIfDisposed();

        // if compression was used, the CompressedStream is not seekable,
        // no matter what the inner stream return
        return ( m_noCompression && m_stream.CanSeek );
      }
    }

    public override bool CanWrite
    {
      get
      {
        CheckIfDisposed();

        // no need for delayed init if no compression, as it creates an actual stream
        if( m_noCompression )
          return m_stream.CanWrite;

        // as with CanRead, we need to make a call to Write() to know for sure if we
        // can writes, without writting any actual data.
        if( !m_stream.CanWrite )
          return false;

        if( m_delayedInitialization )
          return true;

        // if we have a compressor, we can write so return true
        // if we don't, we don't know until we get the first call to Write()
        // so we return false
        return ( m_compressor != null );
      }
    }

    public Stream InnerStream
    {
      get
      {
        return m_stream;
      }
    }

    public override long Length
    {
      get
      {
        if( m_noCompression )
          return m_stream.Length;

        throw new NotSupportedException( "A CompressedStream object is not seekable." );
      }
    }

    public override long Position
    {
      get
      {
        if( m_noCompression )
          return m_stream.Position;

        throw new NotSupportedException( "A CompressedStream object is not seekable." );
      }
      set
      {
        if( m_noCompression )
        {
          m_stream.Position = value;
          return;
        }

        throw new NotSupportedException( "A CompressedStream object is not seekable." );
      }
    }

    public bool Transient
    {
      get
      {
        CheckIfDisposed();
        return m_transient;
      }
      set
      {
        CheckIfDisposed();
        m_transient = value;
      }
    }

    /// <summary>
    /// This Compressor cache will be used to acquire a Compressor for when possible.
    /// The cache will ensure proper handling of the Compressor when it is no
    /// longer needed.
    /// If left null, because the CompressedStream cannot cache Compressor instances
    /// it will have to generate actual instances as needed.
    /// </summary>
    public IObjectCache<Compressor> CompressorCache
    {
      get
      {
        CheckIfDisposed();
        return m_compressorCache;
      }

      set
      {
        CheckIfDisposed();
        m_compressorCache = value;
      }
    }

    /// <summary>
    /// This Decompressor cache will be used to acquire a Decompressor for when possible.
    /// The cache will ensure proper handling of the Decompressor when it is no
    /// longer needed.
    /// If left null, because the CompressedStream cannot cache Decompressor instances
    /// it will have to generate actual instances as needed.
    /// </summary>
    public IObjectCache<Decompressor> DecompressorCache
    {
      get
      {
        CheckIfDisposed();
        return m_decompressorCache;
      }
      set
      {
        CheckIfDisposed();
        m_decompressorCache = value;
      }
    }


    #endregion

    #region Public Methods

    public override void Flush()
    {
      CheckIfDisposed();

      // A zero-length Write pushes pending compressed output through the engine, and once Dispose
      // has set m_endOfData it finishes the compressed stream. It is skipped when nothing was
      // written, so an empty stream gets no trailer.
      if( !m_noCompression && m_dataWritten && this.CanWrite )
        this.Write( new byte[ 0 ], 0, 0 );

      if( m_processStream == null )
      {
        m_stream.Flush();
      }
      else
      {
        m_processStream.Flush();
      }
    }

    public override long Seek( long offset, SeekOrigin origin )
    {
      if( m_noCompression )
        return m_stream.Seek( offset, origin );

      throw new NotSupportedException( "A CompressedStream object is not seekable." );

    }

    public override void SetLength( long value )
    {
      if( m_noCompression )
      {
        m_stream.SetLength( value );
        return;
      }

      throw new NotSupportedException( "A CompressedStream object is not seekable." );
    }

    public override int Read( byte[] buffer, int offset, int count )
    {
      CheckIfDisposed();

      // the read operation is different whether the data is compressed or not

      // no need to depend on the Decompressor if there is no compression
      if( m_noCompression )
        return m_stream.Read( buffer, offset, count );

      if( !this.CanRead )
        throw new NotSupportedException( "This CompressedStream object does not support reading or decompressing." );

      if( buffer == null )
        throw new ArgumentNullException( "buffer", "The buffer parameter cannot be null." );

      if( offset < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset parameter cannot be less than zero." );

      if( count < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter cannot be less than zero." );

      if( count > ( buffer.Length - offset ) )
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter exceeds the buffer's remaining length after offset." );

      try
      {
        if( m_decompressor == null )
        {
          m_decompressor = CreateDecompressor();

          if( m_decompressor == null )
            throw new CompressionInternalException( "Unknown CompressionMethod value" );

          m_processStream = m_decompressor.CreateDecompressorStream( m_stream );
        }

        int decompressedOffset;

        if( m_processStream != null )
        {
          // Stream-based engines handle buffering themselves, so the chunked loop below is only
          // for block-style decompressors.
          return m_processStream.Read( buffer, offset, count );
        }

        int index = 0;

        // begin the decompressing process
        while( true )
        {
          // see if we have decompressed data available
          if( m_decompressedCount > 0 )
          {
            int copyCount = ( ( count > m_decompressedCount ) ? m_decompressedCount : count );

            if( copyCount > 0 )
            {
              System.Buffer.BlockCopy( m_decompressed, m_decompressedOffset, buffer, offset, copyCount );

              m_decompressedOffset += copyCount;
              m_decompressedCount -= copyCount;

              offset += copyCount;
              count -= copyCount;
              index += copyCount;

              // reset the decompressed values if there are no more bytes decompressed
              if( m_decompressedCount == 0 )
              {
                m_decompressed = null;
                m_decompressedOffset = 0;
              }
            }
          }
          else if( m_decompressedCount == 0 )
          {
            m_decompressed = null;
          }

          // check if we are done reading from the stream, or if we have no more
          // compressed data but said end-of-data. stop in any of those case
          if( ( count == 0 ) || m_endOfData )
            break;

          // if there is no pending compressed data, read from the stream
          if( m_compressedCount == 0 )
          {
            m_compressedOffset = 0;

            m_compressedReadCount = m_compressedCount = m_stream.Read( m_compressed, 0, m_compressed.Length );
            // A zero-byte read from the inner stream marks end of data, which tells the
            // decompressor to flush its last output.
            m_endOfData = ( m_compressedCount == 0 );
          }

          // At most 1024 compressed bytes go to each Decompress call, so each call yields a
          // bounded output. For example, a 32768-byte read takes 32 iterations.
          int compressedCount = ( ( m_compressedCount > 1024 ) ? 1024 : m_compressedCount );

          decompressedOffset = 0;
          m_decompressedCount = m_decompressor.Decompress( m_compressed, m_compressedOffset, compressedCount, ref m_endOfData, out m_decompressed, out decompressedOffset );

          if( m_endOfData )
          {
            // compute how many remaining bytes we got passed our expected end of data
            m_remainingOffset = ( m_compressedOffset + compressedCount ) - decompressedOffset;
            m_remainingOffset -= m_compressedReadCount;
          }

          m_compressedOffset += compressedCount;
          m_compressedCount -= compressedCount;
        }

        return index;
      }
      catch( IOException )
      {
        throw;
      }
      catch( Exception e )
      {
        if( ExceptionFilter.IsPublicException( e ) ) throw;
        throw new CompressionInternalException( e );
      }
    }

    public override void Write( byte[] buffer, int offset, int count )
    {
      CheckIfDisposed();

      // without compression, this is just a basic stream copy
      if( m_noCompression )
      {
        m_stream.Write( buffer, offset, count );
        return;
      }

      if( !this.CanWrite )
        throw new NotSupportedException( "This CompressedStream object does not support writing or compressing." );

      if( buffer == null )
        throw new ArgumentNullException( "buffer", "The buffer parameter cannot be null." );

      if( offset < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset parameter cannot be less than zero." );

      if( count < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter cannot be less than zero." );

      if( count > ( buffer.Length - offset ) )
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter exceeds the buffer's remaining length after offset." );

      try
      {
        // Latches to true on the first non-empty write; an empty write beforehand neither creates
        // an engine nor counts as data.
        if( !m_dataWritten )
          m_dataWritten = ( count > 0 );

        if( m_dataWritten )
        {
          if( m_compressor == null )
          {
            m_compressor = CreateCompressor();

            if( m_compressor == null )
              throw new CompressionInternalException( "Unknown CompressionMethod value" );

            m_processStream = m_compressor.CreateCompressorStream( m_stream );
          }

          if( m_processStream != null )
          {
            m_processStream.Write( buffer, offset, count );
            return;
          }

          byte[] compressed = null;
          // Passes m_endOfData so that the final Flush from Dispose makes the compressor emit its
          // closing block.
          int compressedCount = m_compressor.Compress( buffer, offset, count, m_endOfData, out compressed );

          if( compressedCount > 0 )
          {
            m_stream.Write( compressed, 0, compressedCount );
          }
        }
      }
      catch( IOException )
      {
        throw;
      }
      catch( NotSupportedException e )
      {
        // A NotSupportedException from the engine or inner stream is rethrown with a
        // CompressedStream message, keeping the original as the inner exception.
        throw new NotSupportedException( "This CompressedStream object does not support writing or compressing.", e );
      }
      catch( Exception e )
      {
        if( ExceptionFilter.IsPublicException( e ) ) throw;
        throw new CompressionInternalException( e );
      }
    }

    #endregion

    #region Internal Methods

    /// <summary>
    /// Returns false when the data will be stored as is, and rewrites method to Stored and level to
    /// Normal. Deflated and Deflated64 at level Stored still use an engine, since their format can
    /// hold stored blocks.
    /// </summary>
    public static bool WillUseCompression( ref CompressionMethod method, ref CompressionLevel level )
    {
      // no compression, no compression ratio
      if( method == CompressionMethod.Stored )
      {
        level = CompressionLevel.Normal;
        return false;
      }

      // Deflated and Deflated64 can support a compression level of 0, because they can
      // can contain uncompressed data. So the above check is not good enough
      if( ( level == CompressionLevel.Stored ) &&
          ( method != CompressionMethod.Deflated ) &&
          ( method != CompressionMethod.Deflated64 ) )
      {
        // same as above
        method = CompressionMethod.Stored;
        level = CompressionLevel.Normal;
        return false;
      }

      return true;
    }

    #endregion

    #region Private Methods

    private Compressor CreateCompressor()
    {
      Compressor compressor;

      switch( m_compressionMethod )
      {
        case CompressionMethod.Deflated:
          compressor = CreateDeflateCompressor( m_compressionLevel, null, m_stream, m_useZlibHeaders, false, null, m_compressorCache );
          break;

        case CompressionMethod.Deflated64:
          compressor = CreateDeflate64Compressor( m_compressionLevel, m_useZlibHeaders, false, null, m_compressorCache );
          break;

        case CompressionMethod.BZip2:
          compressor = CreateBZip2Compressor( m_compressionLevel, m_compressorCache );
          break;

        case CompressionMethod.BWT:
          compressor = CreateBwtCompressor( m_compressionLevel, m_compressorCache );
          break;

        case CompressionMethod.PPMd:
          compressor = CreatePPMdCompressor( m_compressionLevel, m_stream, m_compressorCache );
          break;

        case CompressionMethod.LZMA:
          compressor = CreateLzmaCompressor( m_compressionLevel, null, null, m_compressorCache );
          break;

        default:
          compressor = null;
          break;
      }

      return compressor;
    }

    public static Compressor CreateDeflateCompressor( CompressionLevel compressionLevel, DeflateImplementation? deflateImplementation,
      Stream innerStream, bool? useZlibHeaders, bool? useUnsafeCompressionMethodVersions, bool? allowUncompressedData,
      IObjectCache<Compressor> compressorCache )
    {
      deflateImplementation = deflateImplementation ?? Xceed.Compression.DeflateImplementation.Xceed;
      useZlibHeaders = useZlibHeaders ?? false;
      useUnsafeCompressionMethodVersions = useUnsafeCompressionMethodVersions ?? false;

      Compressor compressor;

      // assumes the only time to use the zlib checksum method is to latch a compressed stream onto another
      // see if we can do an uncompressed copy of the stream
      bool allowUncompressedMethod = useZlibHeaders.Value;

      if( allowUncompressedData != null )
        allowUncompressedMethod = ( bool )allowUncompressedData;

      if( !allowUncompressedMethod )
      {
        var tempMethod = CompressionMethod.Deflated;
        if( !CompressedStream.WillUseCompression( ref tempMethod, ref compressionLevel ) )
        {
          compressor = new UncompressedCompressor();
          return compressor;
        }
      }

      // set the default implementation based on the type of data to be Deflated
      if( deflateImplementation == Compression.DeflateImplementation.Default )
      {
        // zlib headers indicate we will latch the stream, that is something
        // native deflate streams cannot handle.
        if( !useZlibHeaders.Value && ( Type.GetType( "System.IO.Compression.CompressionLevel, System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" ) != null ) )
        {
          // DotNetFramework is supported.  Use it
          deflateImplementation = DeflateImplementation.DotNetFramework;
        }
        else
        {
          // DotNetFramework is not supported in this version. Use the managed Xceed implementation
          deflateImplementation = DeflateImplementation.Xceed;
        }
      }

      if( deflateImplementation == DeflateImplementation.DotNetFramework )
      {
        compressor = new FrameworkDeflateStreamCompressor( ( int )compressionLevel );
      }
      else
      {
        compressor = new ManagedDeflateCompressor( ( int )compressionLevel, useZlibHeaders.Value );
      }

      return compressor;
    }

    public static Compressor CreateDeflate64Compressor( CompressionLevel compressionLevel, bool? useZlibHeaders,
      bool? useUnsafeCompressionMethodVersions, bool? allowUncompressedData,
      IObjectCache<Compressor> compressorCache )
    {
      useZlibHeaders = useZlibHeaders ?? false;
      useUnsafeCompressionMethodVersions = useUnsafeCompressionMethodVersions ?? false;

      // assumes the only time to use the zlib checksum method is to latch a compressed stream onto another
      // see if we can do an uncompressed copy of the stream
      bool allowUncompressedMethod = useZlibHeaders.Value;

      if( allowUncompressedData != null )
        allowUncompressedMethod = ( bool )allowUncompressedData;

      if( !allowUncompressedMethod )
      {
        var tempMethod = CompressionMethod.Deflated64;
        if( !CompressedStream.WillUseCompression( ref tempMethod, ref compressionLevel ) )
          return new UncompressedCompressor();
      }

      // see if caching is possible
      ManagedDeflate64Compressor compressor = null;

      // A cached engine is reused only if its zlib header setting matches, and it is reset to the
      // requested level before use.
      if( compressorCache != null )
      {
        Predicate<Compressor> compressorMatcher = o =>
        {
          var compr = o as ManagedDeflate64Compressor;

          return ( compr != null ) && ( compr.UseZLibHeaders == useZlibHeaders.Value );
        };

        compressor = ( ManagedDeflate64Compressor )( compressorCache.AcquireObject( compressorMatcher ) );

        if( compressor != null )
          compressor.Reset( ( int )compressionLevel );
      }

      // see if we need to create a new one
      if( compressor == null )
      {
        compressor = new ManagedDeflate64Compressor( ( int )compressionLevel, useZlibHeaders.Value );
      }

      return compressor;
    }


    public static Compressor CreateBZip2Compressor( CompressionLevel compressionLevel, IObjectCache<Compressor> compressorCache )
    {
      return new ManagedBZip2Compressor( ( int )compressionLevel );
    }

    public static Compressor CreateBwtCompressor( CompressionLevel compressionLevel, IObjectCache<Compressor> compressorCache )
    {
      // The extra argument selects the BWT variant of the BZip2 engine; the same value appears in
      // the matching decompressor.
      return new ManagedBZip2Compressor( ( int )compressionLevel, ( char )1 );
    }

    public static Compressor CreatePPMdCompressor( CompressionLevel compressionLevel, Stream stream, IObjectCache<Compressor> compressorCache )
    {
      // The PPMd header is written to the stream immediately, when the compressor is created on
      // the first non-empty Write.
      return CompressedStream.SetupPPMdCompression( stream, compressionLevel );
    }

    public static Compressor CreateLzmaCompressor( CompressionLevel compressionLevel, LZMAOptions lzmaOptions,
      LZMAHeaderType? headerType,
      IObjectCache<Compressor> compressorCache )
    {
      headerType = headerType ?? LZMAHeaderType.Properties;

      Compressor compressor;

      if( lzmaOptions == null )
      {
        compressor = CompressorFactory.CreateLzmaCompressor( compressionLevel, ( LZMAHeaderType ) headerType );
      }
      else
      {
        compressor = CompressorFactory.CreateLzmaCompressor( lzmaOptions, ( LZMAHeaderType )headerType );
      }

      return compressor;
    }

    private Decompressor CreateDecompressor()
    {
      Decompressor decompressor;

      switch( m_compressionMethod )
      {
        case CompressionMethod.Deflated:
          decompressor = CreateDeflateDecompressor( null, m_stream, m_useZlibHeaders, false, m_enforceFormatIntegrity, m_decompressorCache );
          break;

        case CompressionMethod.Deflated64:
          decompressor = CreateDeflate64Decompressor( m_useZlibHeaders, false, m_enforceFormatIntegrity, m_decompressorCache );
          break;

        case CompressionMethod.BZip2:
          decompressor = new ManagedBZip2Decompressor();
          break;

        case CompressionMethod.BWT:
          decompressor = new ManagedBZip2Decompressor( ( char )1 );
          break;

        case CompressionMethod.PPMd:
          decompressor = SetupPPMdDecompression( m_stream );
          break;

        case CompressionMethod.LZMA:
          decompressor = DecompressorFactory.CreateLzmaDecompressor();
          break;

        default:
          decompressor = null;
          break;
      }

      return decompressor;
    }

    public static Decompressor CreateDeflateDecompressor( DeflateImplementation? deflateImplementation,
      Stream innerStream, bool? useZlibHeaders, bool? useUnsafeCompressionMethodVersions, bool? enforceFormatIntegrity,
      IObjectCache<Decompressor> decompressorCache )
    {
      deflateImplementation = deflateImplementation ?? Xceed.Compression.DeflateImplementation.Xceed;
      useZlibHeaders = useZlibHeaders ?? false;
      useUnsafeCompressionMethodVersions = useUnsafeCompressionMethodVersions ?? false;
      enforceFormatIntegrity = enforceFormatIntegrity ?? true;

      // set the default implementation based on the type of data to be Deflated
      if( deflateImplementation == Compression.DeflateImplementation.Default )
      {
        // zlib headers indicate we will latch the stream, that is something
        // native deflate streams cannot handle.
        if( !useZlibHeaders.Value && ( Type.GetType( "System.IO.Compression.CompressionLevel" ) != null ) )
        {
          // DotNetFramework is supported.  Use it
          deflateImplementation = DeflateImplementation.DotNetFramework;
        }
        else
        {
          // DotNetFramework is not supported in this version. Use the managed Xceed implementation
          deflateImplementation = DeflateImplementation.Xceed;
        }
      }

      Decompressor decompressor;

      if( deflateImplementation == DeflateImplementation.DotNetFramework )
      {
        decompressor = new FrameworkDeflateStreamDecompressor();
      }
      else
      {
        decompressor = new ManagedDeflateDecompressor( useZlibHeaders.Value, enforceFormatIntegrity.Value );
      }

      return decompressor;
    }

    public static Decompressor CreateDeflate64Decompressor( bool? useZlibHeaders,
      bool? useUnsafeCompressionMethodVersions, bool? enforceFormatIntegrity, IObjectCache<Decompressor> decompressorCache )
    {
      useZlibHeaders = useZlibHeaders ?? false;
      useUnsafeCompressionMethodVersions = useUnsafeCompressionMethodVersions ?? false;
      enforceFormatIntegrity = enforceFormatIntegrity ?? true;

      return new ManagedDeflate64Decompressor( useZlibHeaders.Value, enforceFormatIntegrity.Value );
    }

    public static ManagedPPMdCompressor SetupPPMdCompression( Stream compressedStream, CompressionLevel level )
    {
      int maximumOrder;
      byte allocatedMemorySize;
      ModelRestorationMethod modelRestorationMethod;

      ManagedPPMdCompressor.ComputePPMdOptions( level, out maximumOrder, out allocatedMemorySize, out modelRestorationMethod );

      ManagedPPMdCompressor.WritePPMdZipHeader( compressedStream, maximumOrder, allocatedMemorySize, modelRestorationMethod );

      return new ManagedPPMdCompressor( maximumOrder, allocatedMemorySize, modelRestorationMethod );
    }

    public static ManagedPPMdDecompressor SetupPPMdDecompression( Stream compressedStream )
    {
      ManagedPPMdDecompressor decompressor;

      int maximumOrder;
      byte allocatedMemorySize;
      ModelRestorationMethod modelRestorationMethod;

      // If the stream holds no PPMd header, default parameters are used. Out-of-range values read
      // from the header are reported as corrupt data.
      if( ManagedPPMdDecompressor.ReadPPMdZipHeader( compressedStream, out maximumOrder, out allocatedMemorySize, out modelRestorationMethod ) )
      {
        try
        {
          decompressor = new ManagedPPMdDecompressor( maximumOrder, allocatedMemorySize, modelRestorationMethod );
        }
        catch( ArgumentOutOfRangeException e )
        {
          throw new CompressionException( "Incorrect parameters read from the stream prevented the creation of the PPMd decompression engine. This is usually caused by invalid/corrupt stream data.", e );
        }
      }
      else
      {
        // default to these parameters
        decompressor = new ManagedPPMdDecompressor();
      }

      return decompressor;
    }

    #endregion

    #region IDisposable Implementation

    private CompressedStream()
    {

    }

    ~CompressedStream()
    {
      Dispose( false );
    }

    /// <summary>
    /// Pending data is finished before the engines and inner stream are released. A failure is
    /// saved and thrown only after the cleanup, so resources are still released.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      Exception savedException = null;

      if( !m_disposed )
      {
        if( disposing )
        {
          try
          {
            // only write the end of data if the stream is being closed normally.
            if( disposing && m_dataWritten )
            {
              m_endOfData = true;
              this.Flush();
            }
          }
          catch( NotSupportedException )
          {
          }
          catch( Exception ex )
          {
            if( disposing )
            {
              if( ExceptionFilter.IsPublicException( ex ) )
                savedException = ex;
              else
                savedException = new CompressionInternalException( ex );
            }
          }

          // we should now cleanup internal data and we obey the Transient property
          // to close the underlying stream or not

          // get rid of the compressor/decompressor
          if( m_compressorCache != null )
            m_compressorCache.ReleaseObject( m_compressor );
          else
          {
            // if it follows IDisposable, simply dispose of it
            if( m_compressor is IDisposable )
              ( ( IDisposable )m_compressor ).Dispose();
          }

          if( m_decompressorCache != null )
            m_decompressorCache.ReleaseObject( m_decompressor );
          else
          {
            // if it follows IDisposable, simply dispose of it
            if( m_decompressor is IDisposable )
              ( ( IDisposable )m_decompressor ).Dispose();
          }

          if( m_processStream != null )
            m_processStream.Close();

          m_compressor = null;
          m_decompressor = null;
          m_processStream = null;

          // close the inner stream if we are not transient
          if( !m_transient )
            m_stream.Dispose();
        }

        m_stream = null;
        m_disposed = true;

        // raise exception only if nothing prevented us to dispose
        if( savedException != null )
          throw savedException;
      }
    }

    private void CheckIfDisposed()
    {
      if( m_disposed )
        throw new ObjectDisposedException( "CompressedStream", "Cannot access a stream once it has been closed." );
    }

    #endregion
  }

}
