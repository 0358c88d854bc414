/*
 * Compresses or decompresses one byte range in a single call, using the method the caller picks.
 * The short public overloads fill in defaults (the whole buffer, Deflated, Normal level, format
 * integrity enforced) and forward to one full Compress and one full Decompress. Each of those
 * checks its arguments, then switches on the method and builds a new engine for that call alone.
 * The whole range goes in at once as the final data, and the result is cut down to its exact size.
 * Nothing is shared between calls; PPMd works through memory streams and the CompressedStream
 * setup helpers, and Stored is a plain copy.
 */
using System;
using System.IO;
using Xceed.Utils.Exceptions;

namespace Xceed.Compression
{
  /// <summary>
  /// Every member is static, and the private constructor at the end means no instance can be
  /// created.
  /// </summary>
  public class QuickCompression
  {
    #region Compress

    #region Overloads
    /// <summary>
    /// Compresses the whole buffer with Deflated at Normal level; the array returned has exactly
    /// the compressed length.
    /// </summary>
    public static byte[] Compress(byte[] buffer)
    {
      if (buffer == null)
      {
        throw new ArgumentNullException("buffer");
      }

      return QuickCompression.Compress(buffer, 0, buffer.Length, CompressionMethod.Deflated, CompressionLevel.Normal);
    }

    /// <summary>
    /// The returned array can be longer than compressedSize, because the Deflated branch of the
    /// full overload returns the engine's array without trimming it; only the first compressedSize
    /// bytes are valid.
    /// </summary>
    public static byte[] Compress(byte[] buffer, out int compressedSize)
    {
      if (buffer == null)
      {
        throw new ArgumentNullException("buffer");
      }

      return QuickCompression.Compress(buffer, 0, buffer.Length, out compressedSize, CompressionMethod.Deflated, CompressionLevel.Normal);
    }

    public static byte[] Compress(byte[] buffer, CompressionMethod method, CompressionLevel level)
    {
      if (buffer == null)
      {
        throw new ArgumentNullException("buffer");
      }

      return Compress(buffer, 0, buffer.Length, method, level);
    }

    /// <summary>
    /// There is no null check here; a null buffer reaches the full overload, which throws
    /// ArgumentNullException.
    /// </summary>
    public static byte[] Compress(byte[] buffer, int offset, int count, CompressionMethod method, CompressionLevel level)
    {
      int compressedSize;
      byte[] compressed = QuickCompression.Compress(buffer, offset, count, out compressedSize, method, level);

      // Copies the output into an array of exact length when the engine's array is larger. For
      // example, a 4096-byte array holding 1000 valid bytes becomes a new 1000-byte array.
      if (compressedSize < compressed.Length)
      {
        byte[] trimmedBuffer = new byte[compressedSize];

        Buffer.BlockCopy(compressed, 0, trimmedBuffer, 0, compressedSize);

        compressed = trimmedBuffer;
      }

      return compressed;
    }
    #endregion

    public static byte[] Compress(byte[] buffer, int offset, int count, out int compressedSize, CompressionMethod method, CompressionLevel level)
    {
      compressedSize = 0;

      if (buffer == null)
      {
        throw new ArgumentNullException("buffer");
      }

      if (offset < 0)
      {
        ThrowException.ThrowArgumentOutOfRangeException("offset", offset, "The offset parameter cannot be less than zero.");
      }

      if (count < 0)
      {
        ThrowException.ThrowArgumentOutOfRangeException("count", count, "The count parameter cannot be less than zero.");
      }

      // Comparing against buffer.Length - offset avoids the int overflow that offset + count could
      // cause. With Length 10, offset 8 and count 3, the test is 3 > 2, so it throws; an offset
      // beyond the end makes the right side negative, so any count throws.
      if (count > (buffer.Length - offset))
      {
        ThrowException.ThrowArgumentOutOfRangeException("count", count, "The count parameter exceeds the buffer's remaining length after offset.");
      }

      // Rejects integers cast to CompressionMethod that are not declared members, so the default
      // branch below is reached only by declared members that have no case.
      if (!Enum.IsDefined(typeof(CompressionMethod), method))
      {
        ThrowException.ThrowArgumentOutOfRangeException("method", method, "The compression method is not a valid CompressionMethod member.");
      }

      switch (method)
      {
        case CompressionMethod.Deflated:
          byte[] compressedDeflate;

          // The level is passed to the engine as its int value. The true argument hands over the
          // range as the last data, so the engine emits the complete stream in this one call.
          Compressor deflateCompressor = new ManagedDeflateCompressor((int)level);
          compressedSize = deflateCompressor.Compress(buffer, offset, count, true, out compressedDeflate);

          return compressedDeflate;

        case CompressionMethod.Deflated64:
          byte[] compressedDeflate64;

          Compressor deflate64Compressor = new ManagedDeflate64Compressor((int)level);
          // The chained assignment sets both the out parameter and the local that drives the
          // trimming.
          int compressedDeflate64Size = compressedSize = deflate64Compressor.Compress(buffer, offset, count, true, out compressedDeflate64);

          if (compressedDeflate64Size < compressedDeflate64.Length)
          {
            byte[] trimmedBuffer = new byte[compressedDeflate64Size];

            Buffer.BlockCopy(compressedDeflate64, 0, trimmedBuffer, 0, compressedDeflate64Size);

            compressedDeflate64 = trimmedBuffer;
          }

          return compressedDeflate64;

        case CompressionMethod.BWT:
          byte[] compressedBWT;

          // BWT and BZip2 use the same compressor class and differ only in this char argument,
          // which must match the one given to the decompressor for the same method.
          Compressor bwtCompressor = new ManagedBZip2Compressor((int)level, '\x01');
          int compressedBWTSize = compressedSize = bwtCompressor.Compress(buffer, offset, count, true, out compressedBWT);

          if (compressedBWTSize < compressedBWT.Length)
          {
            byte[] trimmedBuffer = new byte[compressedBWTSize];

            Buffer.BlockCopy(compressedBWT, 0, trimmedBuffer, 0, compressedBWTSize);

            compressedBWT = trimmedBuffer;
          }

          return compressedBWT;

        case CompressionMethod.BZip2:
          byte[] compressedBzip2;

          Compressor bzip2Compressor = new ManagedBZip2Compressor((int)level, '\x00');
          int compressedBzip2Size = compressedSize = bzip2Compressor.Compress(buffer, offset, count, true, out compressedBzip2);

          if (compressedBzip2Size < compressedBzip2.Length)
          {
            byte[] trimmedBuffer = new byte[compressedBzip2Size];

            Buffer.BlockCopy(compressedBzip2, 0, trimmedBuffer, 0, compressedBzip2Size);

            compressedBzip2 = trimmedBuffer;
          }

          return compressedBzip2;

        case CompressionMethod.PPMd:
          byte[] compressedBytes;

          // The compressor is set up on the same stream it writes into, and both are disposed when
          // this block ends.
          using (MemoryStream compressedStream = new MemoryStream())
          using (ManagedPPMdCompressor compressor = CompressedStream.SetupPPMdCompression(compressedStream, level))
          {
            compressor.Compress(buffer, offset, count, true, compressedStream);

            long length = compressedStream.Length;

            // MemoryStream reports a long length, but the size is returned as an int, so anything
            // above int.MaxValue is refused rather than truncated.
            if (length > int.MaxValue)
            {
              throw new OverflowException("compressed size " + length + " > int.MaxValue");
            }

            // GetBuffer returns the stream's internal array, which can be larger than Length;
            // Array.Resize replaces it with a copy of exactly length bytes.
            compressedBytes = compressedStream.GetBuffer();
            Array.Resize(ref compressedBytes, (int)length);
            compressedSize = (int)length;
          }

          return compressedBytes;

        case CompressionMethod.LZMA:

          byte[] compressedLzma;
          // The factory takes only the level; the size is trimmed the same way as in the other
          // branches.
          Compressor lzmaCompressor = CompressorFactory.CreateLzmaCompressor(level);
          int compressedLzmaSize = compressedSize = lzmaCompressor.Compress(buffer, offset, count, true, out compressedLzma);

          if (compressedLzmaSize < compressedLzma.Length)
          {
            byte[] trimmedBuffer = new byte[compressedLzmaSize];

            Buffer.BlockCopy(compressedLzma, 0, trimmedBuffer, 0, compressedLzmaSize);

            compressedLzma = trimmedBuffer;
          }

          return compressedLzma;

        case CompressionMethod.Stored:
          // Stored copies the range unchanged, so compressedSize equals count; a count of 0 gives
          // an empty array.
          byte[] storedBytes = new byte[count];
          compressedSize = count;
          Array.Copy(buffer, offset, storedBytes, 0, count);
          return storedBytes;

        default:
          throw new CompressionInternalException("An attempt was made to use an unsupported compression method.");
      }
    }
    #endregion

    #region Decompress

    #region Overloads
    /// <summary>
    /// Decompresses the whole buffer as Deflated, with format integrity enforced.
    /// </summary>
    public static byte[] Decompress(byte[] buffer)
    {
      if (buffer == null)
      {
        throw new ArgumentNullException("buffer");
      }

      return Decompress(buffer, 0, buffer.Length, CompressionMethod.Deflated);
    }

    public static byte[] Decompress(byte[] buffer, CompressionMethod method)
    {
      if (buffer == null)
      {
        throw new ArgumentNullException("buffer");
      }

      return Decompress(buffer, 0, buffer.Length, method);
    }

    /// <summary>
    /// Forwards with enforceFormatIntegrity set to true.
    /// </summary>
    public static byte[] Decompress(byte[] buffer, int offset, int count, CompressionMethod method)
    {
      return Decompress(buffer, offset, count, method, true);
    }
    #endregion

    /// <summary>
    /// Uses the same argument checks as Compress, then builds one decompressor for this call. The
    /// remaining-input count from each engine is never read, so unconsumed input bytes are not
    /// reported to the caller.
    /// </summary>
    public static byte[] Decompress(byte[] buffer, int offset, int count, CompressionMethod method, bool enforceFormatIntegrity)
    {
      if (buffer == null)
      {
        throw new ArgumentNullException("buffer");
      }

      if (offset < 0)
      {
        ThrowException.ThrowArgumentOutOfRangeException("offset", offset, "The offset parameter cannot be less than zero.");
      }

      if (count < 0)
      {
        ThrowException.ThrowArgumentOutOfRangeException("count", count, "The count parameter cannot be less than zero.");
      }

      if (count > (buffer.Length - offset))
      {
        ThrowException.ThrowArgumentOutOfRangeException("count", count, "The count parameter exceeds the buffer's remaining length after offset.");
      }

      if (!Enum.IsDefined(typeof(CompressionMethod), method))
      {
        ThrowException.ThrowArgumentOutOfRangeException("method", method, "The compression method is not a valid DecompressionMethod member.");
      }

      switch (method)
      {
        case CompressionMethod.Deflated:
          byte[] decompressedDeflate;

          Decompressor deflateDecompressor = new ManagedDeflateDecompressor(false, enforceFormatIntegrity);
          // endOfData starts as true to tell the decompressor the whole compressed stream is in
          // this range.
          bool endOfDataDeflate = true;
          int remainingLengthDeflate = 0;

          int decompressedDeflateSize = deflateDecompressor.Decompress(buffer, offset,
            count, ref endOfDataDeflate, out decompressedDeflate, out remainingLengthDeflate);

          // The decompressor's array can be larger than its output, so it is copied into an array
          // of exact length.
          if (decompressedDeflateSize < decompressedDeflate.Length)
          {
            byte[] trimmedBuffer = new byte[decompressedDeflateSize];

            Buffer.BlockCopy(decompressedDeflate, 0, trimmedBuffer, 0, decompressedDeflateSize);

            decompressedDeflate = trimmedBuffer;
          }

          return decompressedDeflate;

        case CompressionMethod.Deflated64:
          byte[] decompressedDeflate64;

          Decompressor deflate64Decompressor = new ManagedDeflate64Decompressor(false, enforceFormatIntegrity);
          bool endOfDataDeflate64 = true;
          int remainingLengthDeflate64 = 0;

          int decompressedDeflate64Size = deflate64Decompressor.Decompress(buffer, offset,
            count, ref endOfDataDeflate64, out decompressedDeflate64, out remainingLengthDeflate64);

          if (decompressedDeflate64Size < decompressedDeflate64.Length)
          {
            byte[] trimmedBuffer = new byte[decompressedDeflate64Size];

            Buffer.BlockCopy(decompressedDeflate64, 0, trimmedBuffer, 0, decompressedDeflate64Size);

            decompressedDeflate64 = trimmedBuffer;
          }

          return decompressedDeflate64;

        case CompressionMethod.BWT:
          byte[] decompressedBWT;

          // The '\x01' argument matches the one given to the BWT compressor, and '\x00' below
          // matches BZip2.
          Decompressor BWTDecompressor = new ManagedBZip2Decompressor('\x01');
          bool endOfDataBWT = true;
          int remainingLengthBWT = 0;

          int decompressedBWTSize = BWTDecompressor.Decompress(buffer, offset, count,
            ref endOfDataBWT, out decompressedBWT, out remainingLengthBWT);

          if (decompressedBWTSize < decompressedBWT.Length)
          {
            byte[] trimmedBuffer = new byte[decompressedBWTSize];

            Buffer.BlockCopy(decompressedBWT, 0, trimmedBuffer, 0, decompressedBWTSize);

            decompressedBWT = trimmedBuffer;
          }

          return decompressedBWT;

        case CompressionMethod.BZip2:
          byte[] decompressedBZip2;

          Decompressor BZip2Decompressor = new ManagedBZip2Decompressor('\x00');
          bool endOfDataBZip2 = true;
          int remainingLengthBZip2 = 0;

          int decompressedBZip2Size = BZip2Decompressor.Decompress(buffer, offset,
            count, ref endOfDataBZip2, out decompressedBZip2, out remainingLengthBZip2);

          if (decompressedBZip2Size < decompressedBZip2.Length)
          {
            byte[] trimmedBuffer = new byte[decompressedBZip2Size];

            Buffer.BlockCopy(decompressedBZip2, 0, trimmedBuffer, 0, decompressedBZip2Size);

            decompressedBZip2 = trimmedBuffer;
          }

          return decompressedBZip2;

        case CompressionMethod.PPMd:
          byte[] decompressedBytes;

          using (MemoryStream inputStream = new MemoryStream(buffer, offset, count, writable: false))
          using (MemoryStream outputStream = new MemoryStream())
          using (ManagedPPMdDecompressor PPMdDecompressor = CompressedStream.SetupPPMdDecompression(inputStream))
          {
            bool endOfData = true;
            // The stream-based Decompress starts the decoder on its first use with the stored
            // model order and restoration method, then decodes into outputStream.
            PPMdDecompressor.Decompress(inputStream, outputStream, ref endOfData);

            long length = outputStream.Length;

            if (length > int.MaxValue)
            {
              throw new OverflowException("decompressed size " + length + " > int.MaxValue");
            }

            // As in compression, the internal buffer is resized to the real output length so no
            // trailing zero bytes are returned.
            decompressedBytes = outputStream.GetBuffer();
            Array.Resize(ref decompressedBytes, (int)length);
          }

          return decompressedBytes;

        case CompressionMethod.LZMA:

          byte[] decompressedLzma;
          // The LZMA decompressor takes no level; its output is trimmed like the other branches.
          Decompressor lzmaDecompressor = DecompressorFactory.CreateLzmaDecompressor();
          bool endOfDataLzma = true;
          int remainingLengthLzma = 0;

          int decompressedLzmaSize = lzmaDecompressor.Decompress(buffer, offset,
            count, ref endOfDataLzma, out decompressedLzma, out remainingLengthLzma);

          if (decompressedLzmaSize < decompressedLzma.Length)
          {
            byte[] trimmedBuffer = new byte[decompressedLzmaSize];

            Buffer.BlockCopy(decompressedLzma, 0, trimmedBuffer, 0, decompressedLzmaSize);

            decompressedLzma = trimmedBuffer;
          }

          return decompressedLzma;

        case CompressionMethod.Stored:
          // Stored returns a copy of the range, never the caller's own array.
          byte[] storedBytes = new byte[count];
          Array.Copy(buffer, offset, storedBytes, 0, count);
          return storedBytes;

        default:
          throw new CompressionInternalException("An attempt was made to use an unsupported compression method.");
      }
    }
    #endregion

    #region Constructors
    /// <summary>
    /// Private, so callers can only use the static methods.
    /// </summary>
    private QuickCompression()
    {
    }
    #endregion
  }
}
