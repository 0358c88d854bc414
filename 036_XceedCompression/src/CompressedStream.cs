/*
 * Wraps an inner stream so that writes are compressed into it and reads are decompressed from it,
 * by a Compressor or Decompressor given directly or built from a method and level. With a method
 * and level, the codec is created on the first non-empty Write or the first Read. Some
 * method/level pairs switch the stream to pass-through mode, where reads, writes, seeking and
 * length go straight to the inner stream. Read carries leftover output and unread input across
 * calls in fields, with no locking. Flush and Dispose send an empty Write; Dispose first sets
 * end-of-data so the compressor can finish, then releases the codecs and the inner stream.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Xceed.Utils.Exceptions;

namespace Xceed.Compression
{
  public class CompressedStream : Stream
  {
    #region Constructors

    /// <summary>
    /// Defaults to Deflated at the Highest level with format integrity enforced; nothing is
    /// compressed or read until the first Read or Write.
    /// </summary>
    public CompressedStream( Stream inner )
      : this( inner, CompressionMethod.Deflated, CompressionLevel.Highest )
    {
    }

    public CompressedStream( Stream inner, CompressionMethod method, CompressionLevel level )
      : this( inner, method, level, true /*enforceFormatIntegrity*/ )
    {
    }

    /// <summary>
    /// Chains to the three-argument constructor with no codecs, so the license and null checks run
    /// first and both codec fields stay null until first use. Method and level may each carry 128
    /// added to a member value as a flag, which is stripped before validation and storage.
    /// </summary>
    public CompressedStream( Stream inner, CompressionMethod method, CompressionLevel level, bool enforceFormatIntegrity )
      : this( inner, null, null )
    {
      m_enforceFormatIntegrity = enforceFormatIntegrity;

      // Check if CompressionMethod Note: Is a ExtendedCompressionMethod
      if( ((int)method) > 127 )
      {
        // The method flag turns on zlib headers for the Deflated and Deflated64 codecs, for
        // Deflated64 cache matching and for the deflate implementation choice; a method value of
        // 130, for example, is stored as 2 with headers on.
        m_useZlibHeaders = true;
        method = (CompressionMethod)(((int)method) - 128);
      }

      // Check if CompressionLevel Note: Is a ExtendedCompressionLevel
      bool useZlibHeaders = m_useZlibHeaders;
      // The level flag only blocks the Stored shortcut below, for methods other than Stored. Unlike
      // the method flag, it does not set m_useZlibHeaders, so the codecs never see it.
      if( ((int)level) > 127 )
      {
        useZlibHeaders = true;
        level = (CompressionLevel)(((int)level) - 128);
      }

      if( !Enum.IsDefined( typeof( CompressionMethod ), method ) )
      {
        Xceed.Utils.Exceptions.ThrowException.ThrowArgumentOutOfRangeException( "method", method, "The compression method is not a valid CompressionMethod member." );
      }

      // These are stored before WillUseCompression runs, so the changes it makes to its ref
      // arguments reach only the locals and not these fields; in pass-through mode Read and Write
      // never use these fields.
      m_compressionMethod = method;
      m_compressionLevel = level;
      // Marks a stream whose codec is made on demand; CanRead and CanWrite then report true
      // whenever the inner stream allows the operation, even though no codec exists yet.
      m_delayedInitialization = true;

      // Store as non compressed stream if the option is set to NoCompression or
      // we are trying to compress a stream with Zlib headers
      if( !useZlibHeaders || ( !m_useZlibHeaders && ( method == CompressionMethod.Stored ) ) )
        m_noCompression = ( CompressedStream.WillUseCompression( ref method, ref level ) == false );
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
    /// Either codec may be null. m_delayedInitialization stays false here unless the
    /// method-and-level constructor sets it afterwards, so a null codec makes CanRead or CanWrite
    /// false for that direction. The license check runs before inner is checked for null.
    /// </summary>
    public CompressedStream( Stream inner, Compressor compressor, Decompressor decompressor )
    {
      Licenser.VerifyLicense();

      if( inner == null )
      {
        throw new ArgumentNullException( "inner", "The inner stream parameter cannot be null." );
      }

      try
      {
        // Enforcement defaults to on; the method-and-level constructor overwrites it after this
        // body returns.
        m_enforceFormatIntegrity = true;
        m_stream = inner;
        m_compressor = compressor;
        m_decompressor = decompressor;
      }
      catch( Exception ex )
      {
        if( Xceed.Utils.Exceptions.ExceptionFilter.IsPublicException( ex ) )
        {
          throw;
        }
        throw new CompressionInternalException( "An unexpected internal failure prevented the CompressedStream object from being initialized properly.", ex );
      }
    }

    #endregion Constructors

    #region Public Properties

    /// <summary>
    /// Zero until Read reaches end of data; then it holds the position where unconsumed input
    /// starts, measured back from the end of the last inner read (see the example in Read).
    /// </summary>
    public int RemainingOffset
    {
      get
      {
        return m_remainingOffset;
      }
    }

    /// <summary>
    /// In pass-through mode this mirrors the inner stream. Otherwise the inner stream must be
    /// readable, and a stream built from a method and level reports true before any decompressor
    /// exists.
    /// </summary>
    public override bool CanRead
    {
      get
      {
        this.CheckIfDisposed();

        if (m_noCompression)
          return m_stream.CanRead;

        if( !m_stream.CanRead )
        {
          return false;
        }

        if( m_delayedInitialization )
        {
          return true;
        }

        return m_decompressor != null;
      }
    }

    /// <summary>
    /// Only a pass-through stream over a seekable inner stream can seek; Length, Position, Seek and
    /// SetLength throw NotSupportedException in every other case.
    /// </summary>
    public override bool CanSeek
    {
      get
      {
        this.CheckIfDisposed();

        return (m_noCompression && m_stream.CanSeek); //we can seek only if we are NOT compressing.
      }
    }

    /// <summary>
    /// Same rules as CanRead for the write side; Flush checks it before sending its empty Write.
    /// </summary>
    public override bool CanWrite
    {
      get
      {
        this.CheckIfDisposed();

        if( m_noCompression )
          return m_stream.CanWrite;

        if( !m_stream.CanWrite )
        {
          return false;
        }

        if( m_delayedInitialization )
        {
          return true;
        }

        return m_compressor != null;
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
        if (m_noCompression)
          return m_stream.Length;

        throw new NotSupportedException( "A CompressedStream object is not seekable." );
      }
    }

    public override long Position
    {
      get
      {
        if (m_noCompression)
          return m_stream.Position;
        throw new NotSupportedException( "A CompressedStream object is not seekable." );
      }

      set
      {
        if (m_noCompression)
        {
          m_stream.Position = value; 	
          return;
        }
        throw new NotSupportedException( "A CompressedStream object is not seekable." );
      }
    }

    /// <summary>
    /// When true, Dispose leaves the inner stream undisposed; the codecs are still released.
    /// </summary>
    public bool Transient
    {
      get
      {
        this.CheckIfDisposed();
        return m_transient;
      }
      set
      {
        this.CheckIfDisposed();
        m_transient = value;
      }
    }

    /// <summary>
    /// When set, a Deflated64 compressor whose zlib-header setting matches is taken from this
    /// cache, and Dispose hands m_compressor back with ReleaseObject instead of disposing it.
    /// </summary>
    public IObjectCache<Compressor> CompressorCache
    {
      get
      {
        this.CheckIfDisposed();
        return m_compressorCache;
      }
      set
      {
        this.CheckIfDisposed();
        m_compressorCache = value;
      }
    }
    
    /// <summary>
    /// Read never acquires from this cache; only Dispose uses it, handing the decompressor back
    /// with ReleaseObject instead of disposing it.
    /// </summary>
    public IObjectCache<Decompressor> DecompressorCache
    {
      get
      {
        this.CheckIfDisposed();
        return m_decompressorCache;
      }
      set
      {
        this.CheckIfDisposed();
        m_decompressorCache = value;
      }
    }

    #endregion Public Properties

    #region Base Stream Overrides

    /// <summary>
    /// Once data has been written, an empty Write asks the compressor to emit what it holds; during
    /// Dispose m_endOfData is already true, so the same call makes it finish the stream. The inner
    /// stream is flushed only after that output has been written into it.
    /// </summary>
    public override void Flush()
    {
      this.CheckIfDisposed();

      // If NoCompression is not set and Data has been written we must close the stream.
      if( (!m_noCompression) && ( m_dataWritten ) && (this.CanWrite) )
      {
        // Make sure the stream contains the closing information.
        Write( new byte[ 0 ], 0, 0 );
      }
      m_stream.Flush();
    }

    public override long Seek( long offset, SeekOrigin origin )
    {
      if( m_noCompression )
      {
        return m_stream.Seek( offset, origin );
      }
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

    /// <summary>
    /// Hands out decompressed output left by earlier calls, then feeds compressed input to the
    /// decompressor in slices until count bytes are delivered or end of data is reached; the result
    /// may be less than count, and is 0 once all data is consumed.
    /// </summary>
    public override int Read( byte[] buffer, int offset, int count )
    {
      this.CheckIfDisposed();
      // Pass-through reads skip the argument checks below and leave validation to the inner
      // stream.
      if( m_noCompression )
      {
        return m_stream.Read( buffer, offset, count );
      }
      if( !this.CanRead )
      {
        throw new NotSupportedException( "This CompressedStream object does not support reading or decompressing." );
      }
      if( buffer == null )
      {
        throw new ArgumentNullException( "buffer", "The buffer parameter cannot be null." );
      }
      if( offset < 0 )
      {
        Utils.Exceptions.ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset parameter cannot be less than zero." );
      }
      if( count < 0 )
      {
        Utils.Exceptions.ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter cannot be less than zero." );
      }
      if( count > ( buffer.Length - offset ) )
      {
        Utils.Exceptions.ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter exceeds the buffer's remaining length after offset." );
      }
      try
      {
        // For PPMd, creating the decompressor reads a header from the inner stream, so this must
        // come before the first block is read into m_compressed.
        if( m_decompressor == null )
        {
          m_decompressor = this.CreateDecompressor();

          if( m_decompressor == null )
          {
            throw new CompressionInternalException( "Unknown CompressionMethod value" );
          }
        }

        int fillSize = 0;
        // Each pass copies out buffered output, then decides whether to stop, then decompresses
        // one more slice; output that does not fit in count stays in m_decompressed for the next
        // call.
        while( true )
        {
          if( m_decompressedCount > 0 )
          {
            // Still some data, feed it
            int readSize = ( count > m_decompressedCount ) ? m_decompressedCount : count;
            if( readSize > 0 )
            {
              System.Buffer.BlockCopy( m_decompressed, m_decompressedOffset, buffer, offset, readSize );
              m_decompressedOffset += readSize;
              m_decompressedCount -= readSize;
              offset += readSize;
              count -= readSize;
              fillSize += readSize;

              if( m_decompressedCount == 0 )
              {
                m_decompressed = null;
                m_decompressedOffset = 0;
              }
            }
          }
          else if( m_decompressedCount == 0 )
          {
            // This help free-up memory but not a big win
            m_decompressed = null;
          }

          // The test comes after the copy, so output from the final Decompress call is still
          // delivered before the loop stops.
          if( ( count == 0 ) || ( m_endOfData ) )
          {
            // We have enough now or we can't go any further
            break;
          }

          // When a refill returns 0 bytes, end of data is set and the decompressor is still called
          // with zero input and the flag set, so it can release any output it still holds.
          if( m_compressedCount == 0 )
          {
            // No more data, go get some
            m_compressedOffset = 0;
            int tempInt = m_stream.Read( m_compressed, 0, m_compressed.Length );
            // m_compressedReadCount keeps this read's size for the RemainingOffset calculation.
            m_compressedCount = m_compressedReadCount = tempInt;
            m_endOfData = ( m_compressedCount == 0 );
          }
          // Input goes in at most 1024 bytes at a time: a 3000-byte read is decompressed as 1024,
          // 1024 and 952, with output copied out between slices.
          int inLength = ( m_compressedCount > 1024 ) ? 1024 : m_compressedCount;
          int remainingBytes = 0;
          // The decompressor may set m_endOfData itself through the ref argument, which stops the
          // loop even when the inner stream has more bytes.
          m_decompressedCount = m_decompressor.Decompress( m_compressed, m_compressedOffset,
            inLength, ref m_endOfData, out m_decompressed, out remainingBytes );

          // If end of data, get remaining offset
          if( m_endOfData )
          {
            // Example: a 3000-byte read whose last slice starts at 2048 with length 952, with 100
            // bytes reported remaining, gives (2048 + 952 - 100) - 3000 = -100, that is 100 bytes
            // back from the end of that read.
            m_remainingOffset = (m_compressedOffset + inLength) - remainingBytes;
            m_remainingOffset -= m_compressedReadCount;
          }

          m_compressedOffset += inLength;
          m_compressedCount -= inLength;
        }
        
        return fillSize;
      }
      catch( IOException )
      {
        // An exception that is of type IOException should be re-thrown as is.
        throw;
      }
      catch( Exception ex )
      {
        if( Xceed.Utils.Exceptions.ExceptionFilter.IsPublicException( ex ) )
        {
          // An exception that is a public type of exception should be re-thrown as is.
          throw;
        }
        // CompressionException and CompressionInternalException derive from IOException, so they
        // leave through the first catch unchanged; only other non-public exceptions are wrapped
        // here.
        throw new CompressionInternalException( ex );
      }
    }

    /// <summary>
    /// Compresses the slice and writes any output the compressor returns directly to the inner
    /// stream; when it returns nothing, output lags input until a later Write, Flush or Dispose.
    /// </summary>
    public override void Write( byte[] buffer, int offset, int count )
    {
      this.CheckIfDisposed();

      // Pass-through writes go straight to the inner stream without the argument checks below.
      if( m_noCompression )
      {
        m_stream.Write( buffer, offset, count );
        return;
      }

      if( !this.CanWrite )
      {
        throw new NotSupportedException( "This CompressedStream object does not support writing or compressing." );
      }

      if( buffer == null )
      {
        throw new ArgumentNullException( "buffer", "The buffer parameter cannot be null." );
      }
      if( offset < 0 )
      {
        Utils.Exceptions.ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset parameter cannot be less than zero." );
      }
      if( count < 0 )
      {
        Utils.Exceptions.ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter cannot be less than zero." );
      }
      if( count > ( buffer.Length - offset ) )
      {
        Utils.Exceptions.ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter exceeds the buffer's remaining length after offset." );
      }

      try
      {
        // Latches true on the first non-empty write. Empty writes before that do nothing, so no
        // compressor is created and no PPMd header is written; after it, empty writes reach the
        // compressor as flush or finish requests.
        if( m_dataWritten == false )
        {
          m_dataWritten = ( count > 0 );
        }

        if( m_dataWritten == true )
        {
          if( m_compressor == null )
          {
            m_compressor = this.CreateCompressor();

            if( m_compressor == null )
            {
              throw new CompressionInternalException( "Unknown CompressionMethod value" );
            }
          }

          byte[] compressed = null;
          // m_endOfData is set by Dispose before its flush, or by Read on reaching end of data.
          int compressedCount = m_compressor.Compress( buffer, offset, count, m_endOfData, out compressed );

          if( compressedCount > 0 )
          {
            m_stream.Write( compressed, 0, compressedCount );
          }
        }
      }
      catch( IOException )
      {
        // An exception that is of type IOException should be re-thrown as is. 
        throw;
      }
      catch( NotSupportedException ex )
      {
        // The write-specific message replaces the original, which is kept as the inner exception.
        throw new NotSupportedException( "This CompressedStream object does not support writing or compressing.", ex );
      }
      catch( Exception ex )
      {
        if( Utils.Exceptions.ExceptionFilter.IsPublicException( ex ) )
        {
          throw;
        }
        throw new CompressionInternalException( ex );
      }
    }
    #endregion Base Stream Overrides

    #region Other Public Functions

    /// <summary>
    /// Reports whether a method and level need a real codec, and rewrites both ref arguments when
    /// they do not. Stored always gives false, with the level set to Normal. The Store level gives
    /// false for every method other than Deflated and Deflated64: BZip2 at Store, for example,
    /// becomes Stored at Normal.
    /// </summary>
    public static bool WillUseCompression( ref CompressionMethod method, ref CompressionLevel level )
    {
      // If method is none, then do not bother doing anything else.
      if( method == CompressionMethod.Stored )
      {
        level = CompressionLevel.Normal;
        return false;
      }

      // Level NoCompression (0) is not valid for any other compression method
      // than none (0x0): deflate, deflate64, bzip2 & bwt
      // If not valid, change method to none (0x0)
      // Note: it can delay initialization unnecessarily, but will be behave the same once created
      if( ( level == CompressionLevel.Store ) &&
        ( method != CompressionMethod.Deflated ) &&
        ( method != CompressionMethod.Deflated64 ) )
      {
        method = CompressionMethod.Stored;
        level = CompressionLevel.Normal;
        return false;
      }

      return true;
    }


    #endregion Other Public Functions

    #region Other Private Functions

    /// <summary>
    /// Builds a compressor for m_compressionMethod; an unmatched method gives null, which Write
    /// turns into a CompressionInternalException.
    /// </summary>
    private Compressor CreateCompressor()
    {
      switch( m_compressionMethod )
      {
        case CompressionMethod.Deflated:
          return CreateDeflateCompressor();
        case CompressionMethod.Deflated64:
        {
          ManagedDeflate64Compressor compressor = null;
          if( m_compressorCache != null )
          {
            // The delegate reads this instance's m_useZlibHeaders, so only a Deflated64 compressor
            // with the same header setting is taken from the cache.
            Predicate<Compressor> match =
              delegate( Compressor c )
              {
                ManagedDeflate64Compressor trialCompressor = c as ManagedDeflate64Compressor;
                if( trialCompressor != null )
                {
                  return ( trialCompressor.UseZLibHeaders == m_useZlibHeaders );
                }
                return false;
              };

            compressor = (ManagedDeflate64Compressor)m_compressorCache.AcquireObject( match );
            if( compressor != null )
            {
              // Reset it, we got a new compression level
              compressor.Reset( (int)m_compressionLevel );
            }
          }
          if ( compressor == null )
          {
            // Nothing in cache, create new one
            compressor = new ManagedDeflate64Compressor( (int)m_compressionLevel, m_useZlibHeaders );
          }
          return compressor;
        }
        case CompressionMethod.BZip2:
          return new ManagedBZip2Compressor( (int)m_compressionLevel );
        case CompressionMethod.BWT:
          return new ManagedBZip2Compressor( (int)m_compressionLevel, '\u0001' );
        case CompressionMethod.PPMd:
          // PPMd setup writes its parameter header to the inner stream now, ahead of the first
          // compressed bytes.
          return SetupPPMdCompression( m_stream, m_compressionLevel );

        case CompressionMethod.LZMA:
          return CompressorFactory.CreateLzmaCompressor( m_compressionLevel );

        default:
          return null;
      }
    }

    /// <summary>
    /// Uses the Xceed managed deflater unless the options name another implementation; Default
    /// resolves to the framework DeflateStream only without zlib headers and when the framework
    /// type can be loaded.
    /// </summary>
    private Compressor CreateDeflateCompressor()
    {
      Compressor compressor;

      DeflateImplementation deflateImplementation = DeflateImplementation.Xceed;
      if( m_compressedStreamOptions != null )
      {
        if( m_compressedStreamOptions.DeflateImplementation != null )
        {
          deflateImplementation = m_compressedStreamOptions.DeflateImplementation.Value;
        }
      }

      if( deflateImplementation == DeflateImplementation.Default )
      {
        // Determine implementation according to default value
        // If Type.GetType returns null, then it is not available.
        if( ( m_useZlibHeaders == false ) && ( System.Type.GetType( "System.IO.Compression.CompressionLevel" , false ) != null ) )
        {
          deflateImplementation = DeflateImplementation.SystemIOCompressionDeflateStream;
        }
        else
        {
          deflateImplementation = DeflateImplementation.Xceed;
        }
      }

      if( deflateImplementation == DeflateImplementation.SystemIOCompressionDeflateStream )
      {
        compressor = new FrameworkDeflateStreamCompressor( (int)m_compressionLevel );
      }
      else
      {
        compressor = new ManagedDeflateCompressor( (int)m_compressionLevel, m_useZlibHeaders );
      }

      return compressor;
    }

    /// <summary>
    /// Mirrors CreateCompressor for reading. The integrity flag reaches only the Deflated and
    /// Deflated64 decompressors, and an unmatched method gives null, which Read turns into an
    /// exception.
    /// </summary>
    private Decompressor CreateDecompressor()
    {
      switch( m_compressionMethod )
      {
        case CompressionMethod.Deflated:
          return new ManagedDeflateDecompressor( m_useZlibHeaders, m_enforceFormatIntegrity );
        case CompressionMethod.Deflated64:
          return new ManagedDeflate64Decompressor( m_useZlibHeaders, m_enforceFormatIntegrity );
        case CompressionMethod.BZip2:
          return new ManagedBZip2Decompressor();
        case CompressionMethod.BWT:
          return new ManagedBZip2Decompressor( '\u0001' );
        case CompressionMethod.PPMd:
          return SetupPPMdDecompression( m_stream );
        case CompressionMethod.LZMA:
          return DecompressorFactory.CreateLzmaDecompressor();
        default:
          return null;
      }
    }

    #endregion Other Private Functions

    #region Helper functions for compressing/uncompressing data
    /// <summary>
    /// Helper function to compress data
    /// </summary>
    public static ManagedPPMdCompressor SetupPPMdCompression( Stream compressedStream, CompressionLevel level )
    {
      int modelOrder;
      byte suballocSize;
      PPMd.ModelRestorationMethod modelRestorationMethod;
      // The same three derived values go into both the header and the compressor, so a
      // decompressor built from the header matches it.
      ManagedPPMdCompressor.ComputePPMdOptions( level, out modelOrder, out suballocSize, out modelRestorationMethod );

      ManagedPPMdCompressor.WritePPMdZipHeader( compressedStream, modelOrder, suballocSize, modelRestorationMethod );

      return new ManagedPPMdCompressor( modelOrder, suballocSize, modelRestorationMethod );
    }

    /// <summary>
    /// Helper function to uncompress data
    /// </summary>
    public static ManagedPPMdDecompressor SetupPPMdDecompression( Stream compressedStream )
    {
      ManagedPPMdDecompressor decompressor;

      int modelOrder;
      byte suballocSize;
      PPMd.ModelRestorationMethod modelRestorationMethod;
      // When a header is read, its values configure the decompressor, and values it rejects as out
      // of range are reported as corrupt data; otherwise the parameterless decompressor is used.
      if( ManagedPPMdDecompressor.ReadPPMdZipHeader( compressedStream, out modelOrder, out suballocSize,
        out modelRestorationMethod ) )
      {
        try
        {
          decompressor = new ManagedPPMdDecompressor( modelOrder, suballocSize, modelRestorationMethod );
        }
        catch( ArgumentOutOfRangeException ex )
        {
          throw new CompressionException( "Incorrect parameters read from the stream prevented the creation of the PPMd decompression engine. This is usually caused by invalid/corrupt stream data.", ex );
        }
      }
      else
      {
        decompressor = new ManagedPPMdDecompressor();
      }
      return decompressor;
    }
    #endregion

    #region IDisposable Members

    /// <summary>
    /// The finalizer path neither flushes nor touches the inner stream or the codecs; it only drops
    /// the stream reference and marks the object disposed.
    /// </summary>
    ~CompressedStream()
    {
      this.Dispose( false );
    }

    protected override void Dispose( bool disposing )
    {
      // Holds a failure from finishing so that the inner stream and the codecs are still released
      // before it is thrown.
      Exception exception = null;

      if( m_disposed == false )
      {
        try
        {
          if( disposing )
          {
            if( m_dataWritten )
            {
              // Setting end of data first makes the empty Write inside Flush the compressor's
              // final call.
              m_endOfData = true;
              // This flush is required by some implementations of the Compression module
              // and also in case of multi-threading or if a developer did not call flush before
              // disposing the CompressedStream object.
              this.Flush();
            }
          }
        }
        catch( NotSupportedException )
        {
          // The basic stream does not support writing, so we don't need to worry about finishing it
        }
        catch( Exception ex )
        {
          // Errors are recorded only on the explicit-dispose path; public types are kept as they
          // are, others wrapped.
          if( disposing )
          {
            if( Utils.Exceptions.ExceptionFilter.IsPublicException( ex ) )
            {
              exception = ex;
            }
            else
            {
              exception = new CompressionInternalException( ex );
            }
          }
        }

        if( disposing )
        {
          if( !m_transient )
          {
            m_stream.Dispose();
          }
          
          // With a cache the compressor is handed back to it; without one it is disposed if it
          // implements IDisposable.
          if( m_compressorCache != null )
          {
            m_compressorCache.ReleaseObject( m_compressor );
          }
          else
          {
            IDisposable disposableCompressor = m_compressor as IDisposable;
            if( disposableCompressor != null )
            {
              disposableCompressor.Dispose();
            }
          }
          
          if( m_decompressorCache != null )
          {
            m_decompressorCache.ReleaseObject( m_decompressor );
          }
          else
          {
            IDisposable disposableDecompressor = m_decompressor as IDisposable;
            if( disposableDecompressor != null )
            {
              disposableDecompressor.Dispose();
            }
          }
          m_compressor = null;
          m_decompressor = null;
        }

        m_stream = null;
        // Set before the held exception is thrown, so a later Dispose does nothing more.
        m_disposed = true;

        if( exception != null )
        {
          throw exception;
        }
      }
    }

    #endregion IDisposable Members

    #region Private Methods

    /// <summary>
    /// Parameterless constructor visible only inside the class; it leaves m_stream null.
    /// </summary>
    private CompressedStream()
    {
    }

    /// <summary>
    /// Throws ObjectDisposedException once Dispose has run.
    /// </summary>
    private void CheckIfDisposed()
    {
      if( m_disposed )
      {
        throw new ObjectDisposedException( "CompressedStream", "Cannot access a stream once it has been closed." );
      }
    }

    #endregion Private Methods

    #region Private Variables
    #region Instance Variables

    private Stream m_stream;
    private Compressor m_compressor;
    private Decompressor m_decompressor;

    /// <summary>
    /// True only for streams built from a method and level; lets CanRead and CanWrite report true
    /// before a codec exists.
    /// </summary>
    private bool m_delayedInitialization;

    private CompressionMethod m_compressionMethod;
    private CompressionLevel  m_compressionLevel;

    /// <summary>
    /// Output of the last Decompress call; m_decompressedOffset and m_decompressedCount mark the
    /// part not yet copied to a caller.
    /// </summary>
    private byte[] m_decompressed;
    private int m_decompressedCount;
    private int m_decompressedOffset;
    /// <summary>
    /// m_compressedOffset is where the next input slice starts and m_compressedCount how many bytes
    /// of the last inner read are still unfed.
    /// </summary>
    private int m_compressedCount;
    private int m_compressedOffset;
    /// <summary>
    /// Set by Read when the inner stream or the decompressor signals the end, and by Dispose before
    /// its final flush; Write passes it to the compressor.
    /// </summary>
    private bool m_endOfData;
    /// <summary>
    /// Size of m_compressed, and so the most Read asks the inner stream for in one call.
    /// </summary>
    private const int m_readSize = 32768;
    private byte[] m_compressed = new byte[ m_readSize ];
    private byte[] m_remainingBytes = new byte[ 0 ];
    #endregion Instance Variables

    #region Work Area

    private bool m_disposed = false;
    private bool m_transient  = false;
    /// <summary>
    /// Pass-through mode, decided in the method-and-level constructor and never changed afterwards.
    /// </summary>
    private bool m_noCompression = false;
    private int m_remainingOffset;
    /// <summary>
    /// Size of the last inner read into m_compressed; RemainingOffset is measured from its end.
    /// </summary>
    private int m_compressedReadCount;

    #endregion Work Area

    #region Algorithm Options

    private bool m_enforceFormatIntegrity;
    private bool m_useZlibHeaders = false;

    private IObjectCache<Compressor> m_compressorCache;

    private IObjectCache<Decompressor> m_decompressorCache;

    private CompressedStreamOptions m_compressedStreamOptions;

    #endregion

    /// <summary>
    /// Latches true at the first non-empty Write and is never reset; Flush and Dispose finish the
    /// compressor only when it is set.
    /// </summary>
    private bool m_dataWritten;

    #endregion Private Variables
  }
}
