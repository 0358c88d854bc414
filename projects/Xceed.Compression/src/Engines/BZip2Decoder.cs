using System;
using System.IO;

namespace Xceed.Compression.CompressionEngine.Managed
{
  /// <summary>
  /// The decoding side of the bzip2 port (decompress.c, for whole input): decodes bzip2 data, or,
  /// with smallSig, the BWT variant written without the "BZh" signature, block and end
  /// signatures and CRCs.
  /// </summary>
  internal class BZip2Decoder
  {
    /// <summary>
    /// Symbols 0 and 1 of every Huffman alphabet are the run digits, so MTF position k is sent as
    /// symbol k + 1.
    /// </summary>
    private const int RUNA = 0;
    private const int RUNB = 1;
    /// <summary>
    /// Largest code length the stream may declare; the tables below are sized to
    /// Huffman.BZ_MAX_CODE_LEN (23), which leaves room for index length + 1.
    /// </summary>
    private const int MaxCodeLen = 20;

    public BZip2Decoder( bool smallSig )
    {
      m_smallSig = smallSig;
    }

    /// <summary>
    /// Decodes the data to output and returns the number of input bytes used.
    /// </summary>
    public int Decode( byte[] input, int offset, int count, Stream output )
    {
      m_input = input;
      m_position = offset;
      m_end = offset + count;
      m_bitBuffer = 0;
      m_bitCount = 0;

      if( !m_smallSig )
      {
        if( ( GetBits( 8 ) != 'B' ) || ( GetBits( 8 ) != 'Z' ) || ( GetBits( 8 ) != 'h' ) )
          throw new CompressionException( "BZIP2: The data has no bzip2 signature." );
      }

      // The block size digit is read in both modes, as ASCII '1'..'9'; with smallSig it is the
      // first byte of the data.
      int blockSize100k = GetBits( 8 ) - '0';

      if( ( blockSize100k < 1 ) || ( blockSize100k > 9 ) )
        throw new CompressionException( "BZIP2: Invalid block size." );

      // One block's worth of entries, e.g. digit 9 gives 900000; allocated once and reused for
      // every block, which relies on DecodeBlock clearing it.
      m_tt = new int[ blockSize100k * 100000 ];
      uint combinedCrc = 0;

      while( true )
      {
        // The first byte tells an end of stream from a block; with smallSig it is the only
        // signature byte present.
        int magic = GetBits( 8 );

        if( magic == 0x17 )
        {
          if( !m_smallSig )
          {
            CheckMagic( 0x72, 0x45, 0x38, 0x50, 0x90 );
            uint storedCrc = ( uint )GetBits( 32 );

            if( storedCrc != combinedCrc )
              throw new CompressionException( "BZIP2: The combined CRC does not match the data." );
          }

          break;
        }

        if( magic != 0x31 )
          throw new CompressionException( "BZIP2: Invalid block signature." );

        uint blockCrc = 0;

        if( !m_smallSig )
        {
          CheckMagic( 0x41, 0x59, 0x26, 0x53, 0x59 );
          blockCrc = ( uint )GetBits( 32 );
        }

        uint computedCrc = this.DecodeBlock( output );

        if( !m_smallSig && ( computedCrc != blockCrc ) )
          throw new CompressionException( "BZIP2: The block CRC does not match the data." );

        // The combined CRC is rotated left by one before each block CRC is XORed in, so block
        // order changes the result.
        combinedCrc = ( ( combinedCrc << 1 ) | ( combinedCrc >> 31 ) ) ^ computedCrc;
      }

      // The partial last byte belongs to the data.
      return m_position - offset;
    }

    private uint DecodeBlock( Stream output )
    {
      if( GetBits( 1 ) != 0 )
        throw new CompressionException( "BZIP2: Randomised blocks are not supported." );

      int origPtr = GetBits( 24 );

      // The byte values in use.
      bool[] inUse16 = new bool[ 16 ];
      byte[] seqToUnseq = new byte[ 256 ];
      int nInUse = 0;

      // Two-level bitmap: 16 bits mark the 16-value ranges present, then 16 bits for each marked
      // range; seqToUnseq lists the used byte values in ascending order.
      for( int i = 0; i < 16; i++ )
        inUse16[ i ] = ( GetBits( 1 ) == 1 );

      for( int i = 0; i < 16; i++ )
      {
        if( !inUse16[ i ] )
          continue;

        for( int j = 0; j < 16; j++ )
          if( GetBits( 1 ) == 1 )
            seqToUnseq[ nInUse++ ] = ( byte )( i * 16 + j );
      }

      if( nInUse == 0 )
        throw new CompressionException( "BZIP2: The block uses no byte value." );

      // RUNA, RUNB, MTF positions 1..nInUse-1 as symbols 2..nInUse, and EOB; e.g. nInUse 3 gives
      // symbols 0..4 with EOB 4.
      int alphaSize = nInUse + 2;
      int nGroups = GetBits( 3 );
      int nSelectors = GetBits( 15 );

      if( ( nGroups < 2 ) || ( nGroups > 6 ) || ( nSelectors < 1 ) )
        throw new CompressionException( "BZIP2: Invalid Huffman table count." );

      // Selectors, move-to-front coded.
      byte[] pos = new byte[ 6 ];
      byte[] selector = new byte[ nSelectors ];

      for( int v = 0; v < nGroups; v++ )
        pos[ v ] = ( byte )v;

      for( int i = 0; i < nSelectors; i++ )
      {
        int j = 0;

        // Unary index: the count of 1 bits before a 0, which must stay below nGroups.
        while( GetBits( 1 ) == 1 )
        {
          j++;

          if( j >= nGroups )
            throw new CompressionException( "BZIP2: Invalid selector." );
        }

        byte tmp = pos[ j ];

        for( ; j > 0; j-- )
          pos[ j ] = pos[ j - 1 ];

        pos[ 0 ] = tmp;
        selector[ i ] = tmp;
      }

      // Code lengths, delta coded, and the decoding tables.
      int[][] limit = new int[ nGroups ][];
      int[][] baseTable = new int[ nGroups ][];
      int[][] perm = new int[ nGroups ][];
      int[] minLens = new int[ nGroups ];

      for( int t = 0; t < nGroups; t++ )
      {
        byte[] length = new byte[ alphaSize ];
        // A 5-bit start, then per symbol "10" adds one, "11" subtracts one and "0" ends; the check
        // runs before each read, so every stored length is 1..20.
        int curr = GetBits( 5 );

        for( int i = 0; i < alphaSize; i++ )
        {
          while( true )
          {
            if( ( curr < 1 ) || ( curr > MaxCodeLen ) )
              throw new CompressionException( "BZIP2: Invalid code length." );

            if( GetBits( 1 ) == 0 )
              break;

            curr += ( GetBits( 1 ) == 0 ) ? 1 : -1;
          }

          length[ i ] = ( byte )curr;
        }

        int minLen = 32, maxLen = 0;

        for( int i = 0; i < alphaSize; i++ )
        {
          maxLen = Math.Max( maxLen, length[ i ] );
          minLen = Math.Min( minLen, length[ i ] );
        }

        limit[ t ] = new int[ Huffman.BZ_MAX_CODE_LEN ];
        baseTable[ t ] = new int[ Huffman.BZ_MAX_CODE_LEN ];
        perm[ t ] = new int[ BZLib.BZ_MAX_ALPHA_SIZE ];
        Huffman.BZ2_hbCreateDecodeTables( limit[ t ], baseTable[ t ], perm[ t ], length, minLen, maxLen, alphaSize );
        minLens[ t ] = minLen;
      }

      // The move-to-front values, with runs of the front symbol coded in RUNA/RUNB.
      int eob = nInUse + 1;
      int[] unzftab = new int[ 256 ];
      byte[] yy = new byte[ 256 ];
      int nblock = 0;
      int groupNo = -1;
      int groupPos = 0;
      int[] tt = m_tt;

      for( int i = 0; i < 256; i++ )
        yy[ i ] = ( byte )i;

      int nextSym = this.GetSymbol( selector, limit, baseTable, perm, minLens, ref groupNo, ref groupPos );

      while( nextSym != eob )
      {
        if( ( nextSym == RUNA ) || ( nextSym == RUNB ) )
        {
          // Bijective base 2: at weight n (1, 2, 4, ...) RUNA adds n and RUNB adds 2n; RUNA,RUNB
          // gives 1 + 4 = 5 copies.
          int es = -1;
          int n = 1;

          do
          {
            es += ( nextSym == RUNA ) ? n : 2 * n;
            n *= 2;

            // Caps the digits so es cannot overflow before the block size check below.
            if( n >= 2 * 1024 * 1024 )
              throw new CompressionException( "BZIP2: Invalid run length." );

            nextSym = this.GetSymbol( selector, limit, baseTable, perm, minLens, ref groupNo, ref groupPos );
          }
          while( ( nextSym == RUNA ) || ( nextSym == RUNB ) );

          es++;
          // A run repeats the front MTF entry without reordering the list.
          byte uc = seqToUnseq[ yy[ 0 ] ];
          unzftab[ uc ] += es;

          if( nblock + es > tt.Length )
            throw new CompressionException( "BZIP2: The block is larger than its block size." );

          for( ; es > 0; es-- )
            tt[ nblock++ ] = uc;

          continue;
        }

        int nn = nextSym - 1;

        if( ( nn < 0 ) || ( nn >= nInUse ) )
          throw new CompressionException( "BZIP2: Invalid symbol." );

        byte value = yy[ nn ];

        for( ; nn > 0; nn-- )
          yy[ nn ] = yy[ nn - 1 ];

        yy[ 0 ] = value;

        byte symbol = seqToUnseq[ value ];
        unzftab[ symbol ]++;

        if( nblock >= tt.Length )
          throw new CompressionException( "BZIP2: The block is larger than its block size." );

        tt[ nblock++ ] = symbol;
        nextSym = this.GetSymbol( selector, limit, baseTable, perm, minLens, ref groupNo, ref groupPos );
      }

      if( ( origPtr < 0 ) || ( origPtr >= nblock ) )
        throw new CompressionException( "BZIP2: Invalid block origin." );

      // Inverse Burrows-Wheeler transform.
      int[] cftab = new int[ 257 ];

      for( int i = 1; i <= 256; i++ )
        cftab[ i ] = cftab[ i - 1 ] + unzftab[ i - 1 ];

      for( int i = 0; i < nblock; i++ )
      {
        int uc = tt[ i ] & 0xff;
        // The low byte keeps the block byte and the upper bits take the link; a 900000-entry block
        // needs 20 bits, so i << 8 fits in an int.
        tt[ cftab[ uc ] ] |= ( i << 8 );
        cftab[ uc ]++;
      }

      // Undo the first run-length stage while writing out: 4 equal bytes are followed by a count.
      byte[] buffer = new byte[ 65536 ];
      int buffered = 0;
      uint crc = 0xffffffff;
      // Each step follows the link chain from origPtr to the next byte in original order.
      int tPos = tt[ origPtr ] >> 8;
      int runLength = 0;
      int last = -1;

      for( int k = 0; k < nblock; k++ )
      {
        tPos = tt[ tPos ];
        byte ch = ( byte )( tPos & 0xff );
        tPos >>= 8;

        int repeat = 1;

        // After four equal bytes the next byte is a count (0..255) of extra copies of the last
        // one; a count of 0 writes nothing.
        if( runLength == 4 )
        {
          repeat = ch;
          ch = ( byte )last;
          runLength = 0;
        }
        else if( ch == last )
        {
          runLength++;
        }
        else
        {
          runLength = 1;
          last = ch;
        }

        for( int r = 0; r < repeat; r++ )
        {
          crc = BZLib.UpdateCrc( crc, ch );
          buffer[ buffered++ ] = ch;

          if( buffered == buffer.Length )
          {
            output.Write( buffer, 0, buffered );
            buffered = 0;
          }
        }

        // After a count, last is forgotten so an equal following byte starts a new run instead of
        // ending one.
        if( runLength == 0 )
          last = -1;
      }

      output.Write( buffer, 0, buffered );

      // Clear the block for the next one.
      Array.Clear( tt, 0, nblock );
      return ~crc;
    }

    private int GetSymbol( byte[] selector, int[][] limit, int[][] baseTable, int[][] perm, int[] minLens, ref int groupNo, ref int groupPos )
    {
      // Every BZ_G_SIZE symbols switch to the table named by the next selector.
      if( groupPos == 0 )
      {
        groupNo++;

        if( groupNo >= selector.Length )
          throw new CompressionException( "BZIP2: More symbol groups than selectors." );

        groupPos = BZLibCommon.BZ_G_SIZE;
      }

      groupPos--;

      int table = selector[ groupNo ];
      int zn = minLens[ table ];
      int zvec = GetBits( zn );

      // Canonical decoding: extend the code one bit at a time until it is no larger than the last
      // code of its length.
      while( zvec > limit[ table ][ zn ] )
      {
        zn++;

        if( zn > MaxCodeLen )
          throw new CompressionException( "BZIP2: Invalid Huffman code." );

        zvec = ( zvec << 1 ) | GetBits( 1 );
      }

      int index = zvec - baseTable[ table ][ zn ];

      if( ( index < 0 ) || ( index >= BZLib.BZ_MAX_ALPHA_SIZE ) )
        throw new CompressionException( "BZIP2: Invalid Huffman code." );

      return perm[ table ][ index ];
    }

    private void CheckMagic( params int[] bytes )
    {
      foreach( int value in bytes )
        if( GetBits( 8 ) != value )
          throw new CompressionException( "BZIP2: Invalid signature." );
    }

    /// <summary>
    /// MSB-first; at most 32 bits plus 7 spare fit in the 64-bit buffer, and bits already consumed
    /// are masked off.
    /// </summary>
    private int GetBits( int count )
    {
      while( m_bitCount < count )
      {
        if( m_position >= m_end )
          throw new CompressionException( "BZIP2: Unexpected end of data." );

        m_bitBuffer = ( m_bitBuffer << 8 ) | m_input[ m_position++ ];
        m_bitCount += 8;
      }

      m_bitCount -= count;
      return ( int )( ( m_bitBuffer >> m_bitCount ) & ( ( 1UL << count ) - 1 ) );
    }

    private bool m_smallSig;
    private byte[] m_input;
    private int m_position;
    private int m_end;
    private ulong m_bitBuffer;
    private int m_bitCount;
    private int[] m_tt;
  }
}
