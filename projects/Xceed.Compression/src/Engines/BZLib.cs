using System;
using System.IO;
using ICSharpCode.SharpZipLib.BZip2;

namespace Xceed.Compression.CompressionEngine.Managed
{
  /// <summary>
  /// bzlib's compression entry points. BZip2 (bSmallSig 0) runs SharpZipLib's BZip2OutputStream.
  /// The BWT variant (bSmallSig != 0: no signatures or CRCs, which no package writes) runs the
  /// managed bzip2 port: this state machine (bzlib.c), Compress (block writer), BlockSort and
  /// Huffman. A flush cannot end a block early here: BZ_FLUSH works as BZ_RUN.
  /// </summary>
  internal static class BZLib
  {
    internal enum BZReturnValue
    {
      BZ_OK = 0,
      BZ_RUN_OK = 1,
      BZ_FLUSH_OK = 2,
      BZ_FINISH_OK = 3,
      BZ_STREAM_END = 4,
      BZ_SEQUENCE_ERROR = -1,
      BZ_PARAM_ERROR = -2,
      BZ_DATA_ERROR = -4,
      BZ_CONFIG_ERROR = -9
    }

    internal enum BZActions
    {
      BZ_RUN = 0,
      BZ_FLUSH = 1,
      BZ_FINISH = 2
    }

    internal class bz_stream
    {
      public byte[] next_in;
      public uint next_in_index;
      public uint avail_in;
      public ulong total_in;
      public byte[] next_out;
      public uint next_out_index;
      public uint avail_out;
      public ulong total_out;

      // BZip2: the encoder, the output it produced and how much of that was handed out.
      internal BZip2OutputStream encoder;
      internal MemoryStream encoded;
      internal int encodedOffset;

      // BWT: the port's state.
      internal EState state;
    }

    /// <summary>
    /// The compression state of the bzip2 port (bzlib's EState).
    /// </summary>
    internal class EState
    {
      public bz_stream strm;
      public int mode;
      public int state;
      public uint avail_in_expect;

      public uint[] arr1;
      public uint[] arr2;
      public uint[] ftab;
      public int origPtr;

      public DataStream block;
      public DataStream mtfv;
      public DataStream zbits;
      public int zbits_index;

      public int workFactor;
      public uint state_in_ch;
      public int state_in_len;

      public int nblock;
      public int nblockMAX;
      public int numZ;
      public int state_out_pos;

      public int nInUse;
      public bool[] inUse = new bool[ 256 ];
      public byte[] unseqToSeq = new byte[ 256 ];

      public uint bsBuff;
      public int bsLive;

      public uint blockCRC;
      public uint combinedCRC;

      public short verbosity;
      public int blockNo;
      public int blockSize100k;
      public char bSmallSig;

      public int nMTF;
      public int[] mtfFreq = new int[ BZ_MAX_ALPHA_SIZE ];
      public byte[] selector = new byte[ BZ_MAX_SELECTORS ];
      public byte[] selectorMtf = new byte[ BZ_MAX_SELECTORS ];

      public byte[][] len = NewTable<byte>( BZLibCommon.BZ_N_GROUPS, BZ_MAX_ALPHA_SIZE );
      public int[][] code = NewTable<int>( BZLibCommon.BZ_N_GROUPS, BZ_MAX_ALPHA_SIZE );
      public int[][] rfreq = NewTable<int>( BZLibCommon.BZ_N_GROUPS, BZ_MAX_ALPHA_SIZE );
      public uint[][] len_pack = NewTable<uint>( BZ_MAX_ALPHA_SIZE, 4 );

      public Huffman huffmanTable = new Huffman();
    }

    internal const int BZ_MAX_ALPHA_SIZE = 258;
    internal const int BZ_MAX_SELECTORS = 2 + ( 900000 / BZLibCommon.BZ_G_SIZE );
    private const int BZ_N_OVERSHOOT = 34;

    private const int BZ_M_IDLE = 1;
    private const int BZ_M_RUNNING = 2;
    private const int BZ_M_FLUSHING = 3;
    private const int BZ_M_FINISHING = 4;

    private const int BZ_S_OUTPUT = 1;
    private const int BZ_S_INPUT = 2;

    internal static BZReturnValue BZ2_bzCompressInit( ref bz_stream s, int blockSize100k, int verbosity, int workFactor, char bSmallSig )
    {
      if( ( blockSize100k < 1 ) || ( blockSize100k > 9 ) || ( workFactor < 0 ) || ( workFactor > 250 ) )
        return BZReturnValue.BZ_PARAM_ERROR;

      if( bSmallSig == '\0' )
      {
        s.encoded = new MemoryStream();
        s.encodedOffset = 0;
        s.encoder = new BZip2OutputStream( s.encoded, blockSize100k );
        // The encoder must not close the MemoryStream when it is disposed on finish, because the
        // stream's last bytes are still drained from it afterwards.
        s.encoder.IsStreamOwner = false;
        return BZReturnValue.BZ_OK;
      }

      // A work factor of 0 picks the default of 30.
      if( workFactor == 0 )
        workFactor = 30;

      EState state = new EState();
      int n = 100000 * blockSize100k;

      state.strm = s;
      state.arr1 = new uint[ n ];
      state.arr2 = new uint[ n + BZ_N_OVERSHOOT ];
      state.ftab = new uint[ 65537 ];
      state.blockNo = 0;
      state.state = BZ_S_INPUT;
      state.mode = BZ_M_RUNNING;
      state.combinedCRC = 0;
      state.blockSize100k = blockSize100k;
      // The slack lets a block run past nblockMAX. The limit is checked once per input byte, but
      // one byte can write up to five, and FlushRL adds up to five more. For blockSize100k 9, n is
      // 900000 and nblockMAX is 899981.
      state.nblockMAX = n - 19;
      state.verbosity = ( short )verbosity;
      state.workFactor = workFactor;
      state.bSmallSig = bSmallSig;
      state.block = new DataStream( ref state.arr2 );
      // zbits uses the same DataStream as block, so the compressed bits and the block share arr2.
      state.zbits = state.block;
      state.mtfv = new DataStream( ref state.arr1 );

      s.state = state;
      s.total_in = 0;
      s.total_out = 0;

      InitRL( state );
      PrepareNewBlock( state );
      return BZReturnValue.BZ_OK;
    }

    internal static BZReturnValue BZ2_bzCompress( ref bz_stream s, BZActions action )
    {
      // A nonzero bSmallSig at init means a port state exists, and BZ_FLUSH is handled as BZ_RUN
      // there.
      if( s.state != null )
        return PortCompress( s, ( action == BZActions.BZ_FLUSH ) ? BZActions.BZ_RUN : action );

      // Neither field is set before init or after BZ2_bzCompressEnd.
      if( ( s.encoder == null ) && ( s.encoded == null ) )
        return BZReturnValue.BZ_PARAM_ERROR;

      if( s.avail_in > 0 )
      {
        // The encoder takes all the input at once, so avail_in is always 0 when this method
        // returns.
        s.encoder.Write( s.next_in, ( int )s.next_in_index, ( int )s.avail_in );
        s.total_in += s.avail_in;
        s.next_in_index += s.avail_in;
        s.avail_in = 0;
      }

      if( ( action == BZActions.BZ_FINISH ) && ( s.encoder != null ) )
      {
        // Disposing writes the stream's trailer into encoded. Later FINISH calls only drain what
        // is left.
        s.encoder.Dispose();
        s.encoder = null;
      }

      // For example, 1000 encoded bytes with avail_out 300 copy 300, leave 700 pending and return
      // BZ_FINISH_OK, so the caller calls again.
      int pending = ( int )s.encoded.Length - s.encodedOffset;
      int copy = Math.Min( pending, ( int )s.avail_out );

      if( copy > 0 )
      {
        // GetBuffer gives the stream's own array, and only the bytes below Length are valid.
        Buffer.BlockCopy( s.encoded.GetBuffer(), s.encodedOffset, s.next_out, ( int )s.next_out_index, copy );
        s.encodedOffset += copy;
        s.next_out_index += ( uint )copy;
        s.avail_out -= ( uint )copy;
        s.total_out += ( ulong )copy;
        pending -= copy;
      }

      if( pending == 0 )
      {
        // The buffer is emptied only once it is fully handed out, so encodedOffset never points
        // past what remains.
        s.encoded.SetLength( 0 );
        s.encodedOffset = 0;
      }

      if( action == BZActions.BZ_FINISH )
        return ( pending > 0 ) ? BZReturnValue.BZ_FINISH_OK : BZReturnValue.BZ_STREAM_END;

      // BZ_RUN and BZ_FLUSH both return BZ_RUN_OK, even when output is still pending.
      return BZReturnValue.BZ_RUN_OK;
    }

    internal static BZReturnValue BZ2_bzCompressEnd( ref bz_stream s )
    {
      if( s.encoder != null )
      {
        s.encoder.Dispose();
        s.encoder = null;
      }

      s.encoded = null;
      s.state = null;
      return BZReturnValue.BZ_OK;
    }

    #region bzip2 port (bzlib.c)

    private static BZReturnValue PortCompress( bz_stream strm, BZActions action )
    {
      EState s = strm.state;

      while( true )
      {
        switch( s.mode )
        {
          case BZ_M_IDLE:
            return BZReturnValue.BZ_SEQUENCE_ERROR;

          case BZ_M_RUNNING:
            if( action == BZActions.BZ_RUN )
              return HandleCompress( strm ) ? BZReturnValue.BZ_RUN_OK : BZReturnValue.BZ_PARAM_ERROR;

            // The first FINISH records the input left. Each later FINISH must pass the same
            // avail_in, or it gets BZ_SEQUENCE_ERROR.
            s.avail_in_expect = strm.avail_in;
            s.mode = BZ_M_FINISHING;
            continue;

          // This branch covers finishing only: BZ_FLUSH arrives here as BZ_RUN, so flushing mode
          // is never entered.
          default:
            if( action != BZActions.BZ_FINISH )
              return BZReturnValue.BZ_SEQUENCE_ERROR;

            if( s.avail_in_expect != strm.avail_in )
              return BZReturnValue.BZ_SEQUENCE_ERROR;

            // A FINISH call that moves no byte in or out returns BZ_SEQUENCE_ERROR.
            if( !HandleCompress( strm ) )
              return BZReturnValue.BZ_SEQUENCE_ERROR;

            // Compression is done only when the expected input is consumed, no run is pending and
            // the last block is fully handed out.
            if( ( s.avail_in_expect > 0 ) || !IsEmptyRL( s ) || ( s.state_out_pos < s.numZ ) )
              return BZReturnValue.BZ_FINISH_OK;

            s.mode = BZ_M_IDLE;
            return BZReturnValue.BZ_STREAM_END;
        }
      }
    }

    private static bool HandleCompress( bz_stream strm )
    {
      bool progressIn = false;
      bool progressOut = false;
      EState s = strm.state;

      while( true )
      {
        if( s.state == BZ_S_OUTPUT )
        {
          progressOut |= CopyOutputUntilStop( s );

          // The caller's output buffer is full, so the block's remaining bytes go out on the next
          // call.
          if( s.state_out_pos < s.numZ )
            break;

          if( ( s.mode == BZ_M_FINISHING ) && ( s.avail_in_expect == 0 ) && IsEmptyRL( s ) )
            break;

          PrepareNewBlock( s );
          s.state = BZ_S_INPUT;
        }

        if( s.state == BZ_S_INPUT )
        {
          progressIn |= CopyInputUntilStop( s );

          // Once finishing has begun and all expected input is taken, the open run is flushed and
          // the last block is compressed with its final flag.
          if( ( s.mode != BZ_M_RUNNING ) && ( s.avail_in_expect == 0 ) )
          {
            FlushRL( s );
            Compress.BZ2_compressBlock( ref s, s.mode == BZ_M_FINISHING );
            s.state = BZ_S_OUTPUT;
          }
          else if( s.nblock >= s.nblockMAX )
          {
            Compress.BZ2_compressBlock( ref s, false );
            s.state = BZ_S_OUTPUT;
          }
          else if( s.strm.avail_in == 0 )
          {
            // More input is needed to fill the block.
            break;
          }
        }
      }

      return progressIn || progressOut;
    }

    private static bool CopyInputUntilStop( EState s )
    {
      bool progress = false;
      bz_stream strm = s.strm;

      while( ( s.nblock < s.nblockMAX ) && ( strm.avail_in > 0 ) )
      {
        // In finishing mode, no byte beyond the count recorded at the first FINISH is taken.
        if( ( s.mode != BZ_M_RUNNING ) && ( s.avail_in_expect == 0 ) )
          break;

        progress = true;
        AddCharToBlock( s, strm.next_in[ strm.next_in_index ] );
        strm.next_in_index++;
        strm.avail_in--;
        strm.total_in++;

        if( s.mode != BZ_M_RUNNING )
          s.avail_in_expect--;
      }

      return progress;
    }

    private static bool CopyOutputUntilStop( EState s )
    {
      bool progress = false;
      bz_stream strm = s.strm;

      while( ( strm.avail_out > 0 ) && ( s.state_out_pos < s.numZ ) )
      {
        progress = true;
        strm.next_out[ strm.next_out_index ] = s.zbits.ReadByte( s.zbits_index + s.state_out_pos );
        s.state_out_pos++;
        strm.avail_out--;
        strm.next_out_index++;
        strm.total_out++;
      }

      return progress;
    }

    private static void PrepareNewBlock( EState s )
    {
      s.nblock = 0;
      s.numZ = 0;
      s.state_out_pos = 0;
      // The CRC starts from all ones for each block.
      s.blockCRC = 0xffffffff;

      for( int i = 0; i < 256; i++ )
        s.inUse[ i ] = false;

      s.blockNo++;
    }

    private static void InitRL( EState s )
    {
      // 256 lies outside the byte range and marks that no run is open.
      s.state_in_ch = 256;
      s.state_in_len = 0;
    }

    private static bool IsEmptyRL( EState s )
    {
      return !( ( s.state_in_ch < 256 ) && ( s.state_in_len > 0 ) );
    }

    private static void FlushRL( EState s )
    {
      if( s.state_in_ch < 256 )
        AddPairToBlock( s );

      InitRL( s );
    }

    // The first run-length stage: a run of 4 to 255 bytes becomes 4 bytes and a count.
    private static void AddPairToBlock( EState s )
    {
      byte ch = ( byte )s.state_in_ch;

      for( int i = 0; i < s.state_in_len; i++ )
        s.blockCRC = UpdateCrc( s.blockCRC, ch );

      s.inUse[ s.state_in_ch ] = true;

      // A run of up to 3 bytes is written as it is. A run of 4 to 255 writes 4 bytes followed by
      // the extra count; for example, 7 equal bytes become 4 of them and then the byte 3.
      int count = Math.Min( s.state_in_len, 4 );

      for( int i = 0; i < count; i++ )
        s.block.WriteByte( s.nblock++, ch );

      if( s.state_in_len >= 4 )
      {
        // The count byte is a block symbol too, so its value is marked as in use.
        s.inUse[ s.state_in_len - 4 ] = true;
        s.block.WriteByte( s.nblock++, ( byte )( s.state_in_len - 4 ) );
      }
    }

    private static void AddCharToBlock( EState s, byte value )
    {
      uint ch = value;

      // When the open run is only one byte long, that byte goes straight into the block without a
      // count.
      if( ( ch != s.state_in_ch ) && ( s.state_in_len == 1 ) )
      {
        byte previous = ( byte )s.state_in_ch;
        s.blockCRC = UpdateCrc( s.blockCRC, previous );
        s.inUse[ s.state_in_ch ] = true;
        s.block.WriteByte( s.nblock++, previous );
        s.state_in_ch = ch;
      }
      else if( ( ch != s.state_in_ch ) || ( s.state_in_len == 255 ) )
      {
        if( s.state_in_ch < 256 )
          AddPairToBlock( s );

        s.state_in_ch = ch;
        s.state_in_len = 1;
      }
      else
      {
        s.state_in_len++;
      }
    }

    /// <summary>
    /// bzip2's CRC-32 (most significant bit first).
    /// </summary>
    internal static uint UpdateCrc( uint crc, byte value )
    {
      return ( crc << 8 ) ^ CrcTable[ ( crc >> 24 ) ^ value ];
    }

    private static readonly uint[] CrcTable = CreateCrcTable();

    private static uint[] CreateCrcTable()
    {
      uint[] table = new uint[ 256 ];

      for( uint i = 0; i < 256; i++ )
      {
        uint c = i << 24;

        for( int k = 0; k < 8; k++ )
          c = ( ( c & 0x80000000 ) != 0 ) ? ( ( c << 1 ) ^ 0x04c11db7 ) : ( c << 1 );

        table[ i ] = c;
      }

      return table;
    }

    private static T[][] NewTable<T>( int rows, int columns )
    {
      T[][] table = new T[ rows ][];

      for( int i = 0; i < rows; i++ )
        table[ i ] = new T[ columns ];

      return table;
    }

    #endregion
  }
}
