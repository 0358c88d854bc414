using System;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Zip.Compression;

namespace Xceed.Compression.CompressionEngine.Managed
{
  internal enum ReturnCode
  {
    Z_OK = 0,
    Z_STREAM_END = 1,
    Z_DATA_ERROR = -3,
    Z_BUF_ERROR = -5
  }

  internal enum FlushValue
  {
    Z_NO_FLUSH = 0,
    Z_SYNC_FLUSH = 2,
    Z_FINISH = 4
  }

  /// <summary>
  /// The zlib stream state the managed Deflate decompressor drives: input and output windows and
  /// their totals, as in zlib's z_stream.
  /// </summary>
  internal class z_stream_s
  {
    public byte[] next_in;
    public uint next_in_index;
    public uint avail_in;
    public byte[] next_out;
    public uint next_out_index;
    public uint avail_out;
    public ulong total_in;
    public ulong total_out;

    // The inflater, and the input it was last given (array and end index).
    internal Inflater inflater;
    internal byte[] fedArray;
    internal uint fedEnd;
  }

  /// <summary>
  /// zlib's inflate entry points over SharpZipLib's Inflater.
  /// </summary>
  internal static class XZLib
  {
    /// <summary>
    /// Negative window bits mean raw Deflate data, positive ones zlib headers and Adler-32 trailer.
    /// Only the Deflate method (8) with a 32 KB window is served.
    /// </summary>
    public static ReturnCode InflateInit2( ref z_stream_s z, int method, int windowBits )
    {
      if( ( method != ( int )CompressionMethod.Deflated ) || ( Math.Abs( windowBits ) > 15 ) )
        return ReturnCode.Z_DATA_ERROR;

      z.inflater = new Inflater( windowBits < 0 );
      z.fedArray = null;
      z.fedEnd = 0;
      return ReturnCode.Z_OK;
    }

    public static ReturnCode Inflate( ref z_stream_s z, FlushValue flush )
    {
      Inflater inflater = z.inflater;
      bool fed = false;

      if( inflater.IsFinished )
        return ReturnCode.Z_STREAM_END;

      // Input left from an earlier call stays with the inflater, which then needs none: only an
      // inflater that used all it was given takes the input (avail_in was set to 0 after it).
      if( ( z.avail_in > 0 ) && inflater.IsNeedingInput )
      {
        inflater.SetInput( z.next_in, ( int )z.next_in_index, ( int )z.avail_in );
        z.fedArray = z.next_in;
        z.fedEnd = z.next_in_index + z.avail_in;
        fed = true;
      }

      int produced;

      try
      {
        produced = ( z.avail_out > 0 ) ? inflater.Inflate( z.next_out, ( int )z.next_out_index, ( int )z.avail_out ) : 0;
      }
      catch( SharpZipBaseException )
      {
        return ReturnCode.Z_DATA_ERROR;
      }

      z.next_out_index += ( uint )produced;
      z.avail_out -= ( uint )produced;
      z.total_out += ( ulong )produced;
      z.total_in = ( ulong )inflater.TotalIn;

      uint before = z.avail_in;

      if( inflater.IsFinished )
      {
        // What the inflater did not use follows the Deflate data.
        uint remaining = ( uint )Math.Min( inflater.RemainingInput, ( int )z.fedEnd );
        SetAvailableInput( z, remaining );
        return ReturnCode.Z_STREAM_END;
      }

      if( inflater.IsNeedingInput )
        SetAvailableInput( z, 0 );
      else
        SetAvailableInput( z, ( uint )inflater.RemainingInput );

      if( ( produced == 0 ) && !fed && ( z.avail_in == before ) )
        return ReturnCode.Z_BUF_ERROR;

      return ReturnCode.Z_OK;
    }

    private static void SetAvailableInput( z_stream_s z, uint available )
    {
      if( z.fedArray == null )
        return;

      z.next_in = z.fedArray;
      z.avail_in = available;
      z.next_in_index = z.fedEnd - available;
    }
  }
}
