/*
 * Decodes PPMd-compressed data through a Model object, taking either a byte-array chunk or a pair
 * of streams. The array overload wraps its input and output in MemoryStreams and delegates to the
 * stream overload. That overload starts the decoder lazily on its first call, using the model
 * order and restoration method fixed in the constructor. A static helper reads those settings from
 * a two-byte header so a caller can build a matching decompressor. After disposal, decompress
 * calls only report end of data.
 */
using System;
using System.IO;

using Xceed.Compression.PPMd;
using Xceed.Utils.Exceptions;

namespace Xceed.Compression
{
  public class ManagedPPMdDecompressor : Decompressor, IDisposable
  {
    /// <summary>
    /// Leaves the model null, so every Decompress call just sets endOfData and returns.
    /// </summary>
    public ManagedPPMdDecompressor( )
    {
    }

    public ManagedPPMdDecompressor( int allocatorSize, byte modelOrder, ModelRestorationMethod method )
    {
      // The license check comes before any argument validation.
      Licenser.VerifyLicense( FeatureID.PPMd );

      if( ( modelOrder < 2 ) || ( modelOrder > 16 ) )
      {
        ThrowException.ThrowArgumentOutOfRangeException( "modelOrder", modelOrder,
          String.Format( "Model order ({2}) must be between {0} and {1} inclusively", 2, 16, modelOrder ) );
      }

      if( ( allocatorSize < 1 ) || ( allocatorSize > 256 ) )
      {
        ThrowException.ThrowArgumentOutOfRangeException( "allocatorSize", allocatorSize,
          String.Format( "Allocator size ({2}) must be between {0} and {1} inclusively", 1, 256, allocatorSize ) );
      }

      this.m_modelOrder = modelOrder;
      this.m_method = method;
      // The model is created here, but decoding is initialized only on the first Decompress call.
      this.m_ppmd = new Model( allocatorSize );
    }

    #region IDisposable members

    public void Dispose( )
    {
      this.Dispose( true );
      GC.SuppressFinalize( this );
    }

    /// <summary>
    /// Disposes the model only when called from Dispose(). Either way the reference is cleared,
    /// which turns later Decompress calls into no-ops.
    /// </summary>
    protected virtual void Dispose( bool disposing )
    {
      if( this.m_ppmd != null )
      {
        if( disposing )
        {
          this.m_ppmd.Dispose( );
        }

        this.m_ppmd = null;
      }
    }

    #endregion


    #region Public static methods

    /// <summary>
    /// Reads the settings from two bytes. The first byte's low nibble plus one is the model order.
    /// The first byte's high nibble and the second byte's low nibble form an eight-bit value that,
    /// plus one, is the allocator size. The second byte's high nibble is the restoration method.
    /// For bytes 0x57 and 0x03 this gives order 8, allocator 0x35+1 = 54 and method 0.
    /// </summary>
    public static bool ReadPPMdZipHeader( Stream stream, out int allocatorSize, out byte modelOrder, out ModelRestorationMethod method )
    {
      int firstByte = stream.ReadByte( );

      // Get the model order
      modelOrder = (byte)( 1 + ( firstByte & 0xF ) );

      // Get the allocator size
      allocatorSize = firstByte >> 4;

      // Read the second byte to get the allocator size and model restoration method
      firstByte = stream.ReadByte( );

      allocatorSize = ( ( ( ( firstByte & 0xF ) << 4 ) | allocatorSize ) + 1 );

      method = (ModelRestorationMethod)( firstByte >> 4 );

      // The result reflects only whether the second read got a byte, since ReadByte returns -1 at
      // end of stream.
      return firstByte >= 0;
    }

    #endregion


    #region Public methods

    public override int Decompress( byte[] buffer, int offset, int count, ref bool endOfData, out byte[] decompressed, out int remaining )
    {
      if( buffer == null )
      {
        throw new ArgumentNullException( "buffer", "The buffer parameter cannot be null." );
      }

      if( offset < 0 )
      {
        ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset parameter must be zero." );
      }

      if( count < 0 )
      {
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter cannot be less than zero." );
      }

      if( count > buffer.Length - offset )
      {
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter exceeds the buffer's remaining length after offset." );
      }

      try
      {
        // After decoding, the read-only input stream's Position measures how much of the chunk was
        // consumed, which yields remaining.
        using( MemoryStream compressedStream = new MemoryStream( buffer, offset, count, false ) )
        using( MemoryStream decompressedStream = new MemoryStream( ) )
        {
          this.Decompress( compressedStream, decompressedStream, ref endOfData );

          long decompressedSize = decompressedStream.Length;

          if( decompressedSize > int.MaxValue )
          {
            throw new OverflowException( "decompressed size " + decompressedSize + " > int.MaxValue" );
          }

          // GetBuffer returns the stream's backing array, which can be longer than its content, so
          // only the returned count of bytes is valid.
          decompressed = decompressedStream.GetBuffer( );

          remaining = ( count - (int)( compressedStream.Position ) );
          return (int)decompressedSize;
        }
      }
      catch( CompressionException )
      {
        throw;
      }
      catch( System.Exception ex )
      {
        if( ExceptionFilter.IsPublicException( ex ) )
          throw;

        throw new CompressionInternalException( ex );
      }
    }

    public virtual void Decompress( Stream compressedStream, Stream decompressedStream, ref bool endOfData )
    {
      if( this.m_ppmd == null )
      {
        endOfData = true;
        return;
      }

      try
      {
        // The first call on a stopped decoder initializes it against this compressed stream, and
        // later calls continue the same decode.
        if( this.m_ppmd.DecoderState == DecoderState.Stopped )
        {
          this.m_ppmd.InitializeDecode( compressedStream, this.m_modelOrder, this.m_method );
        }

        long streamPosition = decompressedStream.Position;

        if( this.m_ppmd.DecoderState != DecoderState.Stopped )
        {
          this.m_ppmd.Decode( decompressedStream, compressedStream, ref endOfData );
        }
      }
      catch( CompressionException )
      {
        throw;
      }
      catch( System.Exception ex )
      {
        if( ExceptionFilter.IsPublicException( ex ) )
          throw;

        throw new CompressionInternalException( ex );
      }
    }

    #endregion


    #region Member variables

    /// <summary>
    /// Null when the parameterless constructor was used or after disposal.
    /// </summary>
    private Model m_ppmd;
    /// <summary>
    /// Validated to lie between 2 and 16 and passed to the decoder when it is initialized.
    /// </summary>
    private int m_modelOrder;
    private ModelRestorationMethod m_method;

    #endregion

  }
}
