namespace Xceed.Compression.CompressionEngine.Managed
{
  /// <summary>
  /// bzip2's Huffman code building (huffman.c) for table t of the length, frequency and code
  /// tables.
  /// </summary>
  internal class Huffman
  {
    internal const int BZ_MAX_CODE_LEN = 23;

    private int[] m_heap = new int[ BZLib.BZ_MAX_ALPHA_SIZE + 2 ];
    private int[] m_weight = new int[ BZLib.BZ_MAX_ALPHA_SIZE * 2 ];
    private int[] m_parent = new int[ BZLib.BZ_MAX_ALPHA_SIZE * 2 ];

    /// <summary>
    /// Code lengths of at most maxLen bits for the symbol frequencies (a zero frequency counts 1).
    /// </summary>
    public void BZ2_hbMakeCodeLengths( ref byte[][] len, ref int[][] freq, int alphaSize, int maxLen, int t )
    {
      int[] heap = m_heap;
      int[] weight = m_weight;
      int[] parent = m_parent;

      for( int i = 0; i < alphaSize; i++ )
        weight[ i + 1 ] = ( freq[ t ][ i ] == 0 ? 1 : freq[ t ][ i ] ) << 8;

      while( true )
      {
        int nNodes = alphaSize;
        int nHeap = 0;

        // Index 0 with weight 0 is the heap sentinel that stops UpHeap at the root.
        heap[ 0 ] = 0;
        weight[ 0 ] = 0;
        parent[ 0 ] = -2;

        for( int i = 1; i <= alphaSize; i++ )
        {
          parent[ i ] = -1;
          nHeap++;
          heap[ nHeap ] = i;
          UpHeap( nHeap );
        }

        while( nHeap > 1 )
        {
          int n1 = heap[ 1 ];
          heap[ 1 ] = heap[ nHeap ];
          nHeap--;
          DownHeap( 1, nHeap );

          int n2 = heap[ 1 ];
          heap[ 1 ] = heap[ nHeap ];
          nHeap--;
          DownHeap( 1, nHeap );

          nNodes++;
          parent[ n1 ] = parent[ n2 ] = nNodes;
          // Frequencies add and the depth becomes one more than the deeper child, so equal
          // frequencies prefer the shallower subtree.
          weight[ nNodes ] = ( int )( ( weight[ n1 ] & 0xffffff00 ) + ( weight[ n2 ] & 0xffffff00 ) )
            | ( 1 + System.Math.Max( weight[ n1 ] & 0xff, weight[ n2 ] & 0xff ) );
          parent[ nNodes ] = -1;
          nHeap++;
          heap[ nHeap ] = nNodes;
          UpHeap( nHeap );
        }

        bool tooLong = false;

        for( int i = 1; i <= alphaSize; i++ )
        {
          int j = 0;
          int k = i;

          while( parent[ k ] >= 0 )
          {
            k = parent[ k ];
            j++;
          }

          len[ t ][ i - 1 ] = ( byte )j;

          if( j > maxLen )
            tooLong = true;
        }

        if( !tooLong )
          break;

        // Flatten the frequencies and try again.
        for( int i = 1; i <= alphaSize; i++ )
        {
          // Halving plus one flattens the tree, e.g. 10 becomes 6 and 1 stays 1; repeated until no
          // length exceeds maxLen.
          int j = weight[ i ] >> 8;
          j = 1 + ( j / 2 );
          weight[ i ] = j << 8;
        }
      }
    }

    private void UpHeap( int z )
    {
      int[] heap = m_heap;
      int[] weight = m_weight;
      int zz = z;
      int tmp = heap[ zz ];

      while( weight[ tmp ] < weight[ heap[ zz >> 1 ] ] )
      {
        heap[ zz ] = heap[ zz >> 1 ];
        zz >>= 1;
      }

      heap[ zz ] = tmp;
    }

    private void DownHeap( int z, int nHeap )
    {
      int[] heap = m_heap;
      int[] weight = m_weight;
      int zz = z;
      int tmp = heap[ zz ];

      while( true )
      {
        int yy = zz << 1;

        if( yy > nHeap )
          break;

        if( ( yy < nHeap ) && ( weight[ heap[ yy + 1 ] ] < weight[ heap[ yy ] ] ) )
          yy++;

        if( weight[ tmp ] < weight[ heap[ yy ] ] )
          break;

        heap[ zz ] = heap[ yy ];
        zz = yy;
      }

      heap[ zz ] = tmp;
    }

    /// <summary>
    /// Canonical codes for the lengths of table t.
    /// </summary>
    public static void BZ2_hbAssignCodes( ref int[][] code, ref byte[][] length, int minLen, int maxLen, int alphaSize, int t )
    {
      int vec = 0;

      for( int n = minLen; n <= maxLen; n++ )
      {
        for( int i = 0; i < alphaSize; i++ )
        {
          if( length[ t ][ i ] == n )
          {
            code[ t ][ i ] = vec;
            vec++;
          }
        }

        // Codes rise by one within a length in symbol order and double between lengths; lengths
        // {2,1,2} give codes 2, 0, 3.
        vec <<= 1;
      }
    }

    /// <summary>
    /// The decoding tables of canonical codes with the given lengths.
    /// </summary>
    public static void BZ2_hbCreateDecodeTables( int[] limit, int[] baseTable, int[] perm, byte[] length, int minLen, int maxLen, int alphaSize )
    {
      int pp = 0;

      for( int i = minLen; i <= maxLen; i++ )
        for( int j = 0; j < alphaSize; j++ )
          if( length[ j ] == i )
            perm[ pp++ ] = j;

      for( int i = 0; i < BZ_MAX_CODE_LEN; i++ )
        baseTable[ i ] = 0;

      // After the prefix sum, baseTable[i] is the number of symbols shorter than i.
      for( int i = 0; i < alphaSize; i++ )
        baseTable[ length[ i ] + 1 ]++;

      for( int i = 1; i < BZ_MAX_CODE_LEN; i++ )
        baseTable[ i ] += baseTable[ i - 1 ];

      for( int i = 0; i < BZ_MAX_CODE_LEN; i++ )
        limit[ i ] = 0;

      int vec = 0;

      for( int i = minLen; i <= maxLen; i++ )
      {
        vec += ( baseTable[ i + 1 ] - baseTable[ i ] );
        // limit[i] is the largest code of length i.
        limit[ i ] = vec - 1;
        vec <<= 1;
      }

      for( int i = minLen + 1; i <= maxLen; i++ )
        baseTable[ i ] = ( ( limit[ i - 1 ] + 1 ) << 1 ) - baseTable[ i ];
    }
  }
}
