using System;
using System.Diagnostics;
using System.IO;
using Xceed.Compression.PPMd;
using Xceed.Utils.Exceptions;

namespace Xceed.Compression
{
  /// <summary>
  /// Decodes PPMd data with a model sized and configured at construction. The parameterless
  /// constructor creates no model, so every Decompress call on such an instance only reports end of
  /// data.
  /// </summary>
  public class ManagedPPMdDecompressor : Decompressor, IDisposable
  {
    Xceed.Compression.PPMd.Model m_ppmd;
    int m_modelOrder;
    Xceed.Compression.PPMd.ModelRestorationMethod m_method;

    public ManagedPPMdDecompressor()
    {
    }

    public ManagedPPMdDecompressor(int allocatorSize, byte modelOrder, Xceed.Compression.PPMd.ModelRestorationMethod method)
    {
      // The license is checked before any argument, so an unlicensed caller gets the license
      // failure even when the arguments are also out of range.
      Licenser.VerifyLicense(FeatureID.PPMd);

      // verify that the modelOrder is within the required range.
      if (modelOrder < 2 || modelOrder > 16)
      {
        ThrowException.ThrowArgumentOutOfRangeException("modelOrder", modelOrder, String.Format("Model order ({2}) must be between {0} and {1} inclusively", 2, 16, modelOrder));
      }

      if (allocatorSize < 1 || allocatorSize > 256)
      {
        ThrowException.ThrowArgumentOutOfRangeException("allocatorSize", allocatorSize, String.Format("Allocator size ({2}) must be between {0} and {1} inclusively", 1, 256, allocatorSize));
      }

      m_modelOrder = modelOrder;
      m_method = method;
      m_ppmd = new Xceed.Compression.PPMd.Model(allocatorSize);
    }

    #region IDisposable members

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The model is disposed only on the explicit path; otherwise the reference is just cleared.
    /// Either way the model becomes null, and Decompress then reports end of data instead of
    /// throwing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (m_ppmd != null)
      {
        if (disposing)
        {
          m_ppmd.Dispose();
        }

        m_ppmd = null;
      }
    }

    #endregion

    /// <summary>
    /// The header is two bytes. The low nibble of byte 1 is the model order minus 1. The high
    /// nibble of byte 1 gives the low 4 bits of the allocator size minus 1, and byte 2 shifted left
    /// by 4 supplies the rest. The high nibble of byte 2 is the method. Example: 0x35, 0x02 gives
    /// order 6, allocator size 36 and method 0.
    /// </summary>
    public static bool ReadPPMdZipHeader(Stream stream, out int allocatorSize, out byte modelOrder,
      out Xceed.Compression.PPMd.ModelRestorationMethod method)
    {
      int header = stream.ReadByte(); // first byte

      modelOrder = (byte)((header & 0xf) + 1);

      allocatorSize = (int)(header >> 4);
      header = stream.ReadByte(); // second byte

      allocatorSize = ((int)((uint)(header & 0xf) << 4) | (int)(allocatorSize)) + 1;
      method = (Xceed.Compression.PPMd.ModelRestorationMethod)(header >> 4);

      // Only the second read is tested; false means it returned -1 at end of stream.
      return header >= 0;
    }

    public override int Decompress(byte[] buffer, int offset, int count, ref bool endOfData, out byte[] decompressed, out int remaining)
    {
      if (buffer == null)
      {
        throw new ArgumentNullException("buffer", "The buffer parameter cannot be null.");
      }

      if (offset < 0)
      {
        ThrowException.ThrowArgumentOutOfRangeException("offset", offset, "The offset parameter must be zero.");
      }

      if (count < 0)
      {
        ThrowException.ThrowArgumentOutOfRangeException("count", count, "The count parameter cannot be less than zero.");
      }

      if (count > (buffer.Length - offset))
      {
        ThrowException.ThrowArgumentOutOfRangeException("count", count, "The count parameter exceeds the buffer's remaining length after offset.");
      }

      try
      {
        long decompressedLength;
        // This stream's Position counts from offset, so count minus Position is the unread tail of
        // the segment.
        using (MemoryStream inputStream = new MemoryStream(buffer, offset, count, writable: false))
        using (MemoryStream outputStream = new MemoryStream())
        {
          // call the main Decompress()
          this.Decompress(inputStream, outputStream, ref endOfData);

          // get the length of decompressed data
          decompressedLength = outputStream.Length;

          if (decompressedLength > int.MaxValue)
          {
            throw new OverflowException("decompressed size " + decompressedLength + " > int.MaxValue");
          }

          // return a directly reference to the decompressed buffer
          decompressed = outputStream.GetBuffer();

          // how many bytes we did not consume
          remaining = count - (int)inputStream.Position;
        }

        // The decompressed array may be longer than this value; only the first decompressedLength
        // bytes are output.
        return (int)decompressedLength;  // return the length of decompressed data.
      }
      catch (CompressionException)
      {
        // a CompressionException is thrown when calling the stream-based Decompress() method.
        // we just need to pass it along.
        throw;
      }
      catch (Exception e)
      {
        // Public exception types pass through unchanged; anything else is wrapped in
        // CompressionInternalException.
        if (ExceptionFilter.IsPublicException(e))
        {
          throw;
        }

        throw new CompressionInternalException(e);
      }
    }

    public virtual void Decompress(Stream compressedStream, Stream decompressedStream, ref bool endOfData)
    {
      // if we are passed a null model,
      // this can means that we already did all the necessary decompression 
      // with a previous call to this method.
      if (m_ppmd == null)
      {
        endOfData = true;
        return;
      }

      try
      {
        // Initialization runs only on the first call; later calls keep decoding with the same
        // model state.
        if (m_ppmd.DecoderState == DecoderState.NotInitialized)
        {
          m_ppmd.InitializeDecode(compressedStream, m_modelOrder, m_method);
        }

        Debug.Assert(m_ppmd.DecoderState != DecoderState.NotInitialized);

        long outputPosition = decompressedStream.Position;

        if (m_ppmd.DecoderState != DecoderState.NotInitialized)
        {
          m_ppmd.Decode(decompressedStream, compressedStream, ref endOfData);
        }
      }
      catch (CompressionException)
      {
        // pass the exceptions from within the try block 
        // to the outer try-catch in Decompress(byte[], int, int, bool, out byte[], out int)
        throw;
      }
      catch (Exception e)
      {
        if (ExceptionFilter.IsPublicException(e))
        {
          throw;
        }

        throw new CompressionInternalException(e);
      }
    }
  }
}
