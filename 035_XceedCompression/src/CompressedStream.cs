using System;
using System.IO;
using Xceed.Utils.Exceptions;

namespace Xceed.Compression
{
  // The CompressedStream class inherits from the Stream class and
  // provides the same functionalities: reading, writing, flushing,
  // compressing, decompressing, changing the position in the
  // stream, etc.
  public class CompressedStream : Stream
  {
    // Public constructors ***************************************************

    public CompressedStream( System.IO.Stream inner )
      : this( inner, CompressionMethod.Deflated, CompressionLevel.Highest )
    {
    }

    /// <summary>
    /// Uses enforceFormatIntegrity = true; see the four-argument constructor for how method and
    /// level values are decoded.
    /// </summary>
    public CompressedStream( Stream inner, CompressionMethod method, CompressionLevel level )
      : this( inner, method, level, true )
    {
    }

    /// <summary>
    /// Method values of 1000 and above select the unsafe implementations and values above 127
    /// select zlib headers; a level above 127 also forces zlib headers.
    /// </summary>
    public CompressedStream( Stream inner, CompressionMethod method, CompressionLevel level, bool enforceFormatIntegrity )
      : this( inner, (Compressor)null, (Decompressor)null )
    {
      this.m_enforceFormatIntegrity = enforceFormatIntegrity;

      // Checked before the 127 test so that 1000 plus a method is not taken as a zlib variant; for
      // example 1008 becomes method 8 with unsafe versions.
      if( (int)method >= 1000 )
      {
        // User selected a specific version among the known unsafe implementations. 

        this.m_useUnsafeCompressionMethodVersions = true;
        method = (CompressionMethod)( (int)method - 1000 );
      }
      else if( (int)method > 127 )
      {
        // User selected one of the known methods (e.g. deflate), but with the 
        // zlib header and trailer
        this.m_useZlibHeaders = true;
        // For example 136 becomes method 8 with zlib headers; the method is validated only after
        // this offset is removed.
        method = (CompressionMethod)( (int)method - 128 );
      }

      // Must have zlib headers and default compression level if user has given a zlib CompressionMethod.
      bool mustUseZlibHeader = this.m_useZlibHeaders;

      // The high level bit only affects header handling; it is stripped so that later code sees a
      // plain level, e.g. 134 becomes 6.
      if( (int)level > 127 )
      {
        mustUseZlibHeader = true;
        level = (CompressionLevel)( (int)level - 128 );
      }

      // Validation happens after decoding, so an out-of-range value such as 1200 is rejected here
      // rather than when the first read or write happens.
      if( !Enum.IsDefined( typeof( CompressionMethod ), method ) )
        Xceed.Utils.Exceptions.ThrowException.ThrowArgumentOutOfRangeException( "method", method, "The compression method is not a valid CompressionMethod member." );

      this.m_compressionMethod = method;
      this.m_compressionLevel = level;

      // Must delay compressor/decompressor initialization until first read/write
      // because the caller can change the compression method and level dynamically.
      this.m_delayedInitialization = true;

      // By default we are compressing/decompressing so do not assume that this 
      // default compression is used unless there is really no other way to do 
      // before the first call to Read/Write which is when we call CreateCompressor/Decompressor.
      if( !mustUseZlibHeader )
        this.m_noCompression = !WillUseCompression( ref method, ref level );
    }

    public CompressedStream( Stream inner, Compressor compressor )
      : this( inner, compressor, (Decompressor)null )
    {
    }

    public CompressedStream( Stream inner, Decompressor decompressor )
      : this( inner, (Compressor)null, decompressor )
    {
    }

    /// <summary>
    /// Checks the licence before anything else, so an unlicensed call throws even when inner is
    /// null.
    /// </summary>
    public CompressedStream( Stream inner, Compressor compressor, Decompressor decompressor )
    {
      Licenser.VerifyLicense();

      if( inner == null )
        throw new ArgumentNullException( "inner", "The inner stream parameter cannot be null." );

      try
      {
        // Always true here; the four-argument constructor overwrites it after this constructor
        // returns.
        this.m_enforceFormatIntegrity = true;

        // Assign parameters.
        this.m_stream = inner;
        this.m_compressor = compressor;
        this.m_decompressor = decompressor;
      }
      catch( Exception e )
      {
        // Public exceptions pass through unchanged; any other failure is wrapped so callers only
        // see compression exception types.
        if( Xceed.Utils.Exceptions.ExceptionFilter.IsPublicException( e ) )
          throw;

        throw new CompressionInternalException( "An unexpected internal failure prevented the CompressedStream object from being initialized properly.", e );
      }
    }

    private CompressedStream()
    {
    }

    /// <summary>
    /// Set only once the end of data is reached while reading; it is zero or negative and gives the
    /// position, relative to the end of the last inner read, where data after the compressed stream
    /// starts.
    /// </summary>
    public int RemainingOffset
    {
      get { return m_remainingOffset; }
    }


    // Public properties ***********************************************************
    public override bool CanRead
    {
      get
      {
        this.CheckIfDisposed();

        // In pass-through mode every stream capability mirrors the inner stream.
        if( m_noCompression )
          return m_stream.CanRead;

        if( !m_stream.CanRead )
          return false;

        // We can always create compressors/decompressors be
        // we will throw appropriate exception if we fail to
        // do so.
        if( m_delayedInitialization )
          return true;

        // Only reached when a decompressor was supplied or built; a stream built with only a
        // compressor cannot read.
        return ( this.m_decompressor != null );
      }
    }

    public override bool CanSeek
    {
      get
      {
        this.CheckIfDisposed();

        if( m_noCompression )
          return m_stream.CanSeek;

        // Compressed data cannot be positioned, so seeking is refused whenever compression is in
        // use.
        return false;
      }
    }

    public override bool CanWrite
    {
      get
      {
        this.CheckIfDisposed();

        if( m_noCompression )
          return m_stream.CanWrite;

        if( !m_stream.CanWrite )
          return false;

        // We can always create compressors/decompressors be
        // we will throw appropriate exception if we fail to
        // do so.
        if( m_delayedInitialization )
          return true;

        // A stream built with only a decompressor reports that it cannot write.
        return ( this.m_compressor != null );
      }
    }

    public System.IO.Stream InnerStream
    {
      get { return this.m_stream; }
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
          m_stream.Position = value;
        else
          throw new NotSupportedException( "A CompressedStream object is not seekable." );
      }
    }

    /// <summary>
    /// When true, Dispose leaves the inner stream open.
    /// </summary>
    public bool Transient
    {
      get
      {
        this.CheckIfDisposed();
        return this.m_transient;
      }

      set
      {
        this.CheckIfDisposed();
        this.m_transient = value;
      }
    }

    /// <summary>
    /// When set, Dispose hands the compressor back to this cache instead of disposing it, and
    /// Deflated64 compressors may be taken from it.
    /// </summary>
    public IObjectCache<Compressor> CompressorCache
    {
      get
      {
        this.CheckIfDisposed();
        return this.m_compressorCache;
      }

      set
      {
        this.CheckIfDisposed();
        this.m_compressorCache = value;
      }
    }

    /// <summary>
    /// When set, Dispose hands the decompressor back to this cache instead of disposing it.
    /// </summary>
    public IObjectCache<Decompressor> DecompressorCache
    {
      get
      {
        this.CheckIfDisposed();
        return this.m_decompressorCache;
      }

      set
      {
        this.CheckIfDisposed();
        this.m_decompressorCache = value;
      }
    }


    // Public functions ************************************************************

    public override void Flush()
    {
      // A zero-length write is skipped until real data has been written, so flushing an unused
      // stream produces no compressed output.
      this.CheckIfDisposed();

      // Once data was written, an empty write makes the compressor
      // output its pending data.
      if( !this.m_noCompression && this.m_dataWritten && this.CanWrite )
        Write( new byte[ 0 ], 0, 0 );

      this.m_stream.Flush();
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
        m_stream.SetLength( value );
      else
        throw new NotSupportedException( "A CompressedStream object is not seekable." );
    }

    /// <summary>
    /// Fills the caller's buffer from leftover decompressed data first, then decompresses more
    /// input, until count is satisfied or the input is exhausted.
    /// </summary>
    public override int Read( byte[] buffer, int offset, int count )
    {
      this.CheckIfDisposed();
      if( m_noCompression )
        return m_stream.Read( buffer, offset, count );

      if( !this.CanRead )
        throw new NotSupportedException( "This CompressedStream object does not support reading or decompressing." );

      // The argument checks apply only when compression is active; pass-through mode leaves them
      // to the inner stream.
      if( buffer == null )
        throw new ArgumentNullException( "buffer", "The buffer parameter cannot be null." );

      if( offset < 0 )
        Xceed.Utils.Exceptions.ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset parameter cannot be less than zero." );

      if( count < 0 )
        Xceed.Utils.Exceptions.ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter cannot be less than zero." );

      if( count > ( buffer.Length - offset ) )
        Xceed.Utils.Exceptions.ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter exceeds the buffer's remaining length after offset." );

      int bytesDecompressed = 0;
      int decompressed;
      int compressed;

      try
      {
        // Handle delayed creation of compressor/decompressor.
        if( this.m_decompressor == null )
        {
          // Call may fail if m_compression is equal to CompressionMethod.Store or something unexpected.
          this.m_decompressor = this.CreateDecompressor();

          // CreateDecompressor returns null for a method it has no case for, such as Stored.
          if( this.m_decompressor == null )
            throw new CompressionInternalException( "Unknown CompressionMethod value" );
        }


        bytesDecompressed = 0;

        while( true )
        {
          // Move as much decompressed data to the output buffer as we can.
          if( this.m_decompressedCount > 0 )
          {
            // Copies only what is both available and requested; the rest stays in m_decompressed
            // for the next call.
            if( count <= this.m_decompressedCount )
              decompressed = count;
            else
              decompressed = this.m_decompressedCount;

            if( decompressed > 0 )
            {
              Buffer.BlockCopy( this.m_decompressed, this.m_decompressedOffset, buffer, offset, decompressed );

              this.m_decompressedOffset += decompressed;
              this.m_decompressedCount -= decompressed;

              offset += decompressed;
              count -= decompressed;
              bytesDecompressed += decompressed;

              // Dropping the array once it is drained lets the next Decompress call hand back a
              // new one.
              if( this.m_decompressedCount == 0 )
              {
                // Garbage collect the array
                this.m_decompressed = null;
                this.m_decompressedOffset = 0;
              }
            }
          }
          else if( this.m_decompressedCount == 0 )
          {
            // Garbage collect the array
            this.m_decompressed = null;
          }

          // The loop can end with a partly filled buffer; a return of zero means the end of the
          // data.
          if( ( count == 0 ) || this.m_endOfData )
            break;

          // Refill empty input buffer.
          if( this.m_compressedCount == 0 )
          {
            this.m_compressedOffset = 0;
            // m_compressedReadCount keeps the size of this read so that m_remainingOffset can be
            // measured from the end of the buffer.
            this.m_compressedReadCount = this.m_compressedCount = this.m_stream.Read( this.m_compressed, 0, this.m_compressed.Length );

            // A zero-byte read from the inner stream is the only thing that marks the end of input
            // here; the decompressor can also set it.
            this.m_endOfData = ( this.m_compressedCount == 0 );
          }

          // Input is fed in slices of at most 1024 bytes so that little input is consumed past the
          // end of the compressed data.
          if( this.m_compressedCount > 1024 )
            compressed = 1024;
          else
            compressed = this.m_compressedCount;

          // Decompress input data.
          int remaining = 0;

          // Replaces m_decompressed and its count; the offset is not reset here because it was set
          // to zero when the previous array was drained.
          this.m_decompressedCount = m_decompressor.Decompress(
              this.m_compressed,
              this.m_compressedOffset,
              compressed,
              ref m_endOfData,
              out m_decompressed,
              out remaining );

          // Store the data offset in case the caller needs it after the
          // compressed data, as we read blocks of 32KB so there may be data
          // for another file after the compressed stream.
          if( m_endOfData )
          {
            // Example: a 32768-byte read, a slice at offset 4096 of 1024 bytes with 200 left over
            // gives 4096+1024-200-32768 = -27848, the distance back from the end of the read.
            m_remainingOffset = this.m_compressedOffset + compressed - remaining;
            m_remainingOffset -= m_compressedReadCount;
          }

          this.m_compressedOffset += compressed;
          this.m_compressedCount -= compressed;
        }

        return bytesDecompressed;
      }
      catch( IOException )
      {
        // IO exceptions, including CompressionException, pass through without wrapping.
        throw;
      }
      catch( Exception e )
      {
        if( Xceed.Utils.Exceptions.ExceptionFilter.IsPublicException( e ) )
          throw;

        throw new CompressionInternalException( e );
      }
    }

    /// <summary>
    /// Bytes may be buffered inside the compressor; they only reach the inner stream after a flush
    /// or dispose.
    /// </summary>
    public override void Write( byte[] buffer, int offset, int count )
    {
      this.CheckIfDisposed();
      if( m_noCompression )
      {
        this.m_stream.Write( buffer, offset, count );
        return;
      }

      if( !this.CanWrite )
        throw new NotSupportedException( "This CompressedStream object does not support writing or compressing." );

      if( buffer == null )
        throw new ArgumentNullException( "buffer", "The buffer parameter cannot be null." );

      if( offset < 0 )
        Xceed.Utils.Exceptions.ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset parameter cannot be less than zero." );

      if( count < 0 )
        Xceed.Utils.Exceptions.ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter cannot be less than zero." );

      if( count > ( buffer.Length - offset ) )
        Xceed.Utils.Exceptions.ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter exceeds the buffer's remaining length after offset." );

      try
      {
        // detects when Flush is called first. 
        if( !m_dataWritten )
          m_dataWritten = ( count > 0 );

        if( m_dataWritten )
        {
          // Handle delayed creation of compressor/decompressor.
          if( this.m_compressor == null )
          {
            // Call may fail if m_compression is equal to CompressionMethod.Store or something unexpected.
            this.m_compressor = this.CreateCompressor();

            if( this.m_compressor == null )
              throw new CompressionInternalException( "Unknown CompressionMethod value" );
          }

          byte[] output = null;
          // m_endOfData is true only while Dispose flushes, which tells the compressor to write
          // out its final block.
          int count_out = this.m_compressor.Compress( buffer, offset, count, m_endOfData, out output );

          if( count_out > 0 )
            this.m_stream.Write( output, 0, count_out );
        }
      }
      catch( IOException )
      {
        throw;
      }
      catch( NotSupportedException e )
      {
        // Rethrows with the stream's own message and keeps the original as the inner exception.
        throw new NotSupportedException( "This CompressedStream object does not support writing or compressing.", e );
      }
      catch( Exception e )
      {
        if( Xceed.Utils.Exceptions.ExceptionFilter.IsPublicException( e ) )
          throw;

        throw new CompressionInternalException( e );
      }
    }

    // Release all resources allocated to us, including the inner stream
    // and the compressor/decompressor.
    ~CompressedStream()
    {
      // The finalizer runs with disposing false, so it never flushes, disposes the inner stream or
      // releases the compressor and decompressor.
      this.Dispose( false );
    }

    protected override void Dispose( bool disposing )
    {
      System.Exception ex = null;

      if( !m_disposed )
      {
        try
        {
          if( disposing )
          {
            // The final flush only runs when data was written; m_endOfData set first makes that
            // flush the last block.
            if( m_dataWritten )
            {
              this.m_endOfData = true;
              this.Flush();
            }
          }
        }
        catch( NotSupportedException )
        {
          // Attempting to flush the stream raised NotSupportedException.
        }
        catch( Exception e )
        {
          // The error is held until cleanup below is done, so the inner stream and engines are
          // still released.
          if( disposing )
          {
            if( Xceed.Utils.Exceptions.ExceptionFilter.IsPublicException( e ) )
              ex = e;
            else
              ex = new CompressionInternalException( e );
          }
        }

        if( disposing )
        {
          // The inner stream is disposed even when the final flush failed.
          if( !this.m_transient )
            this.m_stream.Dispose();

          // The cache gets the compressor even when it is null because none was ever created.
          if( this.m_compressorCache != null )
            this.m_compressorCache.ReleaseObject( this.m_compressor );
          else
          {
            IDisposable disposable = this.m_compressor as IDisposable;

            if( disposable != null )
              disposable.Dispose();
          }

          if( this.m_decompressorCache != null )
            this.m_decompressorCache.ReleaseObject( this.m_decompressor );
          else
          {
            IDisposable disposable = this.m_decompressor as IDisposable;

            if( disposable != null )
              disposable.Dispose();
          }

          this.m_compressor = null;
          this.m_decompressor = null;
        }

        // Cleared for both dispose paths, so any later use of a disposed stream fails at
        // CheckIfDisposed or on a null stream.
        this.m_stream = null;

        m_disposed = true;

        // Must be done AFTER m_disposed = true or Base Stream class will attempt to 
        // call Dispose() again EVER if we throw the exception.

        if( ex != null )
          throw ex;
      }
    }

    void CheckIfDisposed()
    {
      if( m_disposed )
      {
        throw new System.ObjectDisposedException( "CompressedStream", "Cannot access a stream once it has been closed." );
      }
    }

    /// <summary>
    /// Normalises the pair for store-only cases: when it returns false, method is Stored and level
    /// is Normal.
    /// </summary>
    public static bool WillUseCompression( ref CompressionMethod method, ref CompressionLevel level )
    {
      if( method == CompressionMethod.Stored )
      {
        level = CompressionLevel.Normal;
        return false;
      }

      // Deflated and Deflated64 keep level Stored because they write stored blocks themselves; any
      // other method switches to Stored.
      if( ( level == CompressionLevel.Stored ) && ( ( method != CompressionMethod.Deflated ) && ( method != CompressionMethod.Deflated64 ) ) )
      {
        // Compression level Store should implies using Store, 
        // but only if it's not Deflate, which has it's own way 
        // to specify pure Stored blocks.
        method = CompressionMethod.Stored;
        level = CompressionLevel.Normal;
        return false;
      }

      return true;
    }

    // This function uses the desired method and compression level and returns the 
    // corresponding managed compressor object.
    //
    private Compressor CreateCompressor()
    {
      switch( this.m_compressionMethod )
      {
        case ( CompressionMethod.Deflated ):
          {
            // With unsafe versions selected, zlib headers are not passed to the compressor.
            if( this.m_useUnsafeCompressionMethodVersions )
              return new ManagedDeflateCompressorUnsafe( this.m_compressionLevel );

            return CreateDeflateCompressor();
          }

        case ( CompressionMethod.Deflated64 ):
          {
            ManagedDeflate64Compressor managedDeflate64 = null;
            if( this.m_compressorCache != null )
            {
              // Only a cached compressor with the same zlib header setting is reused; it is reset
              // to the current level before use.
              managedDeflate64 = (ManagedDeflate64Compressor)this.m_compressorCache.AcquireObject(
                      delegate( Compressor o )
                      {
                        ManagedDeflate64Compressor deflate64 = o as ManagedDeflate64Compressor;

                        if( deflate64 != null )
                          return ( deflate64.UseZLibHeaders == this.m_useZlibHeaders );
                        return false;
                      } );

              if( managedDeflate64 != null )
                managedDeflate64.Reset( (int)this.m_compressionLevel );
            }

            if( managedDeflate64 == null )
              managedDeflate64 = new ManagedDeflate64Compressor( (int)this.m_compressionLevel, this.m_useZlibHeaders );

            return managedDeflate64;
          }

        case ( CompressionMethod.BZip2 ):
          {
            return new ManagedBZip2Compressor( (int)this.m_compressionLevel );
          }

        case ( CompressionMethod.BWT ):
          {
            // BWT is the BZip2 engine built with an extra character argument.
            return new ManagedBZip2Compressor( (int)this.m_compressionLevel, '\u0001' );
          }

        case ( CompressionMethod.Lzma ):
          {
            return CompressorFactory.CreateLzmaCompressor( this.m_compressionLevel );
          }

        case ( CompressionMethod.PPMd ):
          {
            // Writes the PPMd parameter header to the inner stream as soon as the compressor is
            // made, before any compressed data.
            return SetupPPMdCompression( this.m_stream, this.m_compressionLevel );
          }

        default:
          {
            // Unknown CompressionMethod value.
            return null;
          }
      }
    }

    /// <summary>
    /// The Xceed implementation is the default; the framework stream is used only when selected, or
    /// when Default is chosen, headers are not zlib and the framework type exists.
    /// </summary>
    private Compressor CreateDeflateCompressor()
    {
      // Default value.
      DeflateImplementation deflateImplementation = DeflateImplementation.Xceed;

      if( ( this.m_compressedStreamOptions != null ) && ( this.m_compressedStreamOptions.DeflateImplementation.HasValue ) )
        deflateImplementation = this.m_compressedStreamOptions.DeflateImplementation.Value;

      if( deflateImplementation == DeflateImplementation.Default )
      {
        // Determine which DeflateImplementation we need to use based of current
        // environement.

        // Check if the framework's version supports using it's own
        // compression level and if we need one compatible with zlib.
        if( ( this.m_useZlibHeaders == false )
          && ( Type.GetType( "System.IO.Compression.CompressionLevel", false ) != null ) )
        {
          // Use the DeflateStream of .Net 4.5 for better performance.
          deflateImplementation = DeflateImplementation.SystemIOCompressionDeflateStream;
        }
        else
        {
          deflateImplementation = DeflateImplementation.Xceed;
        }
      }

      // The framework compressor ignores m_useZlibHeaders.
      if( deflateImplementation == DeflateImplementation.SystemIOCompressionDeflateStream )
        return new FrameworkDeflateStreamCompressor( (int)this.m_compressionLevel );

      return new ManagedDeflateCompressor( (int)this.m_compressionLevel, this.m_useZlibHeaders );
    }

    private Decompressor CreateDecompressor()
    {
      switch( this.m_compressionMethod )
      {
        case ( CompressionMethod.Deflated ):
          {
            if( this.m_useUnsafeCompressionMethodVersions )
              return new ManagedDeflateDecompressorUnsafe( -1L, -1L );

            return new ManagedDeflateDecompressor( this.m_useZlibHeaders, this.m_enforceFormatIntegrity );
          }

        case ( CompressionMethod.Deflated64 ):
          {
            return new ManagedDeflate64Decompressor( this.m_useZlibHeaders, this.m_enforceFormatIntegrity );
          }

        case ( CompressionMethod.BZip2 ):
          {
            return new ManagedBZip2Decompressor();
          }

        case ( CompressionMethod.BWT ):
          {
            return new ManagedBZip2Decompressor( '\u0001' );
          }

        case ( CompressionMethod.Lzma ):
          {
            return DecompressorFactory.CreateLzmaDecompressor();
          }

        case ( CompressionMethod.PPMd ):
          {
            // Reads the PPMd parameter header from the inner stream first; this happens on the
            // first Read.
            return SetupPPMdDecompression( this.m_stream );
          }

        default:
          {
            // Unknown CompressionMethod value.
            return null;
          }
      }
    }

    // This procedure reads the parameters from a stream and use them to create a PPMd 
    // decompressed stream from a compressed stream.
    // 
    // Returns a ManagedPPMdDecompressor object reflecting the parameters stored in the stream.
    public static ManagedPPMdDecompressor SetupPPMdDecompression( Stream compressedStream )
    {
      int modelMemoryMB;
      byte modelOrder;
      Xceed.Compression.PPMd.ModelRestorationMethod modelRestorationMethod;
      // If no header is found, a decompressor with default parameters is returned instead of
      // failing.
      if( ManagedPPMdDecompressor.ReadPPMdZipHeader(
          compressedStream,
          out modelMemoryMB,
          out modelOrder,
          out modelRestorationMethod ) )
      {
        try
        {
          return new ManagedPPMdDecompressor( modelMemoryMB, modelOrder, modelRestorationMethod );
        }
        catch( ArgumentOutOfRangeException ex )
        {
          // Out-of-range header values are reported as corrupt data, not as an argument error.
          throw new CompressionException( "Incorrect parameters read from the stream prevented the creation of the PPMd decompression engine. This is usually caused by invalid/corrupt stream data.", ex );
        }
      }

      return new ManagedPPMdDecompressor();
    }

    // This procedure creates the managed PPMd compressed stream
    // based on parameter's values and also writes those values to
    // the stream to be able to decompress it.

    // Returns a ManagedPPMdCompressor object reflecting the parameters stored in the stream.
    public static ManagedPPMdCompressor SetupPPMdCompression( Stream compressedStream, CompressionLevel level )
    {
      int modelMemoryMB;
      byte modelOrder;
      Xceed.Compression.PPMd.ModelRestorationMethod modelRestorationMethod;

      // Translate the compression level to the PPMd parameters
      ManagedPPMdCompressor.ComputePPMdOptions( level, out modelMemoryMB, out modelOrder, out modelRestorationMethod );

      // Write the parameters in the stream
      ManagedPPMdCompressor.WritePPMdZipHeader( compressedStream, modelMemoryMB, modelOrder, modelRestorationMethod );

      // Setup the PPMd compress with the calculated parameter
      return new ManagedPPMdCompressor( modelMemoryMB, modelOrder, modelRestorationMethod );
    }

    // Private fields **************************************************************

    private System.IO.Stream m_stream;
    private Compressor m_compressor;
    private Decompressor m_decompressor;
    private bool m_delayedInitialization;
    private CompressionMethod m_compressionMethod;
    private CompressionLevel m_compressionLevel;
    private byte[] m_decompressed;
    private int m_decompressedCount;
    private int m_decompressedOffset;
    private int m_compressedCount;
    private int m_compressedOffset;
    private bool m_endOfData;
    /// <summary>
    /// Size of the input buffer; each inner-stream read asks for up to this many bytes.
    /// </summary>
    private const int m_readSize = 32768;
    private bool m_transient;
    private bool m_noCompression;
    private int m_remainingOffset;
    private int m_compressedReadCount;
    private bool m_enforceFormatIntegrity;
    private bool m_useZlibHeaders;
    private bool m_useUnsafeCompressionMethodVersions;
    private IObjectCache<Compressor> m_compressorCache;
    private IObjectCache<Decompressor> m_decompressorCache;
    private CompressedStreamOptions m_compressedStreamOptions;
    private bool m_disposed;
    private bool m_dataWritten;
    private byte[] m_compressed = new byte[ m_readSize ];
    private byte[] m_remainingBytes = new byte[ 0 ];
  }
}
