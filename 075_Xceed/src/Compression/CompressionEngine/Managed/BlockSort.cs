/*
 * Sorts every cyclic rotation of a block of bytes, as the Burrows-Wheeler transform needs, and
 * leaves their start positions in sorted order in the state's arr1. BZ2_blockSort chooses the
 * route: blocks under 10000 bytes go to fallbackSort, which refines byte buckets by doubling the
 * compared prefix length. Larger blocks go to mainSort, which buckets by the first two bytes and
 * sorts each bucket with mainQSort3 and mainSimpleSort under a shared comparison budget. If that
 * budget goes negative, fallbackSort reruns on the same block. The main route keeps a quadrant
 * area of 16-bit ranks beside the block and copies the block's first bytes past its end, so that
 * comparisons need no wrap checks for a while.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Xceed.Compression.CompressionEngine.Managed
{
	internal static class BlockSort
	{
		#region Private Constants
		/// <summary>
		/// Ranges with hi - lo below this are left to fallbackSimpleSort instead of being
		/// partitioned.
		/// </summary>
		private const int FALLBACK_QSORT_SMALL_THRESH = 10;
		private const int FALLBACK_QSORT_STACK_SIZE = 100;

		/// <summary>
		/// Ranges with hi - lo below this, or deeper than MAIN_QSORT_DEPTH_THRESH compared bytes,
		/// go to mainSimpleSort.
		/// </summary>
		private const int MAIN_QSORT_SMALL_THRESH = 20;
		/// <summary>
		/// Depth limit of 14; because mainQSort3 pushes d + 1 only from a popped d of at most 14, d
		/// never exceeds 15.
		/// </summary>
		private const int MAIN_QSORT_DEPTH_THRESH = ( 2 + 12 );
		private const int MAIN_QSORT_STACK_SIZE = 100;

		/// <summary>
		/// Bit 21 flags an ftab entry whose small bucket is already sorted; it stays apart from the
		/// bucket start only while every start is below 2^21.
		/// </summary>
		private const int SETMASK = ( 1 << 21 );
		private const int CLEARMASK = ( ~(SETMASK) );

		private const int BZ_N_RADIX = 2;
		private const int BZ_N_QSORT = 12;
		private const int BZ_N_SHELL = 18;
		/// <summary>
		/// 34 bytes: the number of leading block bytes (and zeroed quadrant slots) mirrored past
		/// nblock so that reads running off the end see the wrapped data.
		/// </summary>
		private const int BZ_N_OVERSHOOT = ( BZ_N_RADIX + BZ_N_QSORT + BZ_N_SHELL + 2 );
		#endregion

		#region Macros

		#region Fallback Macros

		/// <summary>
		/// Swaps two entries of the fallback suffix map.
		/// </summary>
		[MethodImpl( MethodImplOptions.AggressiveInlining )]
		private static void fswap( ref UInt32 zz1, ref UInt32 zz2 )
		{
			UInt32 zztmp = zz1;
			zz1 = zz2;
			zz2 = zztmp;
		}

		/// <summary>
		/// Swaps two runs of zzn entries, fmap[zzp1..] with fmap[zzp2..]; the partition step uses
		/// it to move the runs equal to the pivot from the range ends into the middle.
		/// </summary>
		[MethodImpl( MethodImplOptions.AggressiveInlining )]
		private static void fvswap( Int32 zzp1, Int32 zzp2, Int32 zzn, ref UInt32[] fmap )
		{
			Int32 yyp1 = zzp1;
			Int32 yyp2 = zzp2;
			Int32 yyn = zzn;

			while ( yyn > 0 )
			{
				fswap( ref fmap[ yyp1 ], ref fmap[ yyp2 ] );
				yyp1++; yyp2++; yyn--;
			}
		}

		[MethodImpl( MethodImplOptions.AggressiveInlining )]
		private static int fmin( int a, int b )
		{
			return ( ( a < b ) ? a : b );
		}

		/// <summary>
		/// Explicit stack of pending (lo, hi) ranges, which replaces recursion; it holds
		/// FALLBACK_QSORT_STACK_SIZE entries and is not bounds-checked here.
		/// </summary>
		[MethodImpl( MethodImplOptions.AggressiveInlining )]
		private static void fpush( int lz, int hz, ref int sp, ref int[] stackLo, ref int[] stackHi )
		{
			stackLo[ sp ] = lz;
			stackHi[ sp ] = hz;
			++sp;
		}

		[MethodImpl( MethodImplOptions.AggressiveInlining )]
		private static void fpop( ref int lz, ref int hz, ref int sp, ref int[] stackLo, ref int[] stackHi )
		{
			--sp;
			lz = stackLo[ sp ];
			hz = stackHi[ sp ];
		}
		#endregion

		#region Bucket Macros

		/// <summary>
		/// The bucket bit table stores position zz in word zz &gt;&gt; 5 at bit zz &amp; 31, so
		/// position 37 is bit 5 of word 1.
		/// </summary>
		[MethodImpl( MethodImplOptions.AggressiveInlining )]
		private static void SET_BH( int zz, ref UInt32[] bhtab )
		{
			bhtab[ ( zz ) >> 5 ] |= ( 1u << ( ( zz ) & 31 ) );
		}

		[MethodImpl( MethodImplOptions.AggressiveInlining )]
		private static void CLEAR_BH( int zz, ref UInt32[] bhtab )
		{
			bhtab[ ( zz ) >> 5 ] &= ~( 1u << ( ( zz ) & 31 ) );
		}

		/// <summary>
		/// Compares against a 64-bit mask; only the low 32 bits can match a word of the table.
		/// </summary>
		[MethodImpl( MethodImplOptions.AggressiveInlining )]
		private static bool ISSET_BH( int zz, ref UInt32[] bhtab )
		{
			return ( ( ( bhtab[ ( zz ) >> 5 ] ) & ( 1UL << ( ( zz ) & 31 ) ) ) != 0 );
		}

		/// <summary>
		/// Returns the whole 32-bit word holding zz, which lets scans skip 32 positions at once
		/// when every bit is set or every bit is clear.
		/// </summary>
		[MethodImpl( MethodImplOptions.AggressiveInlining )]
		private static UInt32 WORD_BH( int zz, ref UInt32[] bhtab )
		{
			return bhtab[ ( zz ) >> 5 ];
		}

		/// <summary>
		/// True unless zz is a multiple of 32; scans step bit by bit until they reach a word
		/// boundary and then switch to WORD_BH.
		/// </summary>
		private static bool UNALIGNED_BH( int zz )
		{
			return ( ( zz ) & 0x01f ) != 0;
		}
		#endregion

		#region Main Sort Macros

		[MethodImpl( MethodImplOptions.AggressiveInlining )]
		private static void mswap( ref UInt32 zz1, ref UInt32 zz2 )
		{
			UInt32 zztmp = zz1;
			zz1 = zz2;
			zz2 = zztmp;
		}

		/// <summary>
		/// Swaps two equal-length runs of ptr entries, the main-sort counterpart of fvswap.
		/// </summary>
		[MethodImpl( MethodImplOptions.AggressiveInlining )]
		private static void mvswap( Int32 zzp1, Int32 zzp2, Int32 zzn, ref UInt32[] ptr )
		{
			Int32 yyp1 = zzp1;
			Int32 yyp2 = zzp2;
			Int32 yyn = zzn;

			while ( yyn > 0 )
			{
				mswap( ref ptr[ yyp1 ], ref ptr[ yyp2 ] );
				yyp1++; yyp2++; yyn--;
			}
		}

        /// <summary>
        /// Median of three bytes: for (5,2,9) the first swap gives a=2, b=5, and 5 &lt;= 9 returns
        /// 5; for (9,7,3), a=7 and b=9, then b becomes 3 and is raised back to a, returning 7.
        /// </summary>
        [MethodImpl( MethodImplOptions.AggressiveInlining )]
        private static Byte mmed3( Byte a, Byte b, Byte c )
        {
          Byte t;
          if (a > b) { t = a; a = b; b = t; };
          if (b > c) {
	          b = c;
	          if (a > b) b = a;
          }
          return b;
        }
        
		[MethodImpl( MethodImplOptions.AggressiveInlining )]
		private static int mmin( int a, int b )
		{
			return ( ( a < b ) ? a : b );
		}

		/// <summary>
		/// Pushes a pending range together with its compare depth d onto a stack of
		/// MAIN_QSORT_STACK_SIZE entries.
		/// </summary>
		[MethodImpl( MethodImplOptions.AggressiveInlining )]
		private static void mpush( int lz, int hz, int dz, ref int[] stackLo, ref int[] stackHi, ref int[] stackD, ref int sp )
		{
			stackLo[ sp ] = lz;
			stackHi[ sp ] = hz;
			stackD[ sp ] = dz;
			++sp;
		}

		[MethodImpl( MethodImplOptions.AggressiveInlining )]
        private static void mpop( ref int lz, ref int hz, ref int dz, ref int sp, Int32[] stackLo, Int32[] stackHi, Int32[] stackD )
		{
			--sp;
			lz = stackLo[ sp ];
			hz = stackHi[ sp ];
			dz = stackD[ sp ];
		}

		/// <summary>
		/// Size of candidate subrange az, measured as hi - lo; the three candidates are ordered by
		/// this before being pushed.
		/// </summary>
		[MethodImpl( MethodImplOptions.AggressiveInlining )]
		private static int mnextsize( int az, ref int[] nextLo, ref int[] nextHi )
		{
			return ( nextHi[ az ] - nextLo[ az ] );
		}

		/// <summary>
		/// Swaps all three fields of two candidate subranges so that lo, hi and d stay together.
		/// </summary>
		[MethodImpl( MethodImplOptions.AggressiveInlining )]
		private static void mnextswap( int az, int bz, ref int[] nextLo, ref int[] nextHi, ref int[] nextD )
		{
			int tmp;
			tmp = nextLo[ az ];
			nextLo[ az ] = nextLo[ bz ];
			nextLo[ bz ] = tmp;
			tmp = nextHi[ az ];
			nextHi[ az ] = nextHi[ bz ];
			nextHi[ bz ] = tmp;
			tmp = nextD[ az ];
			nextD[ az ] = nextD[ bz ];
			nextD[ bz ] = tmp;
		}
		#endregion

		#region Shared Sort Macros

		/// <summary>
		/// Counts the positions whose first byte is b, as the distance between the starts of the
		/// two-byte buckets (b,0) and (b+1,0); it reads ftab without masking and is used only
		/// before SETMASK bits are set.
		/// </summary>
		[MethodImpl( MethodImplOptions.AggressiveInlining )]
		private static UInt32 BIGFREQ( int b, UInt32[] ftab )
		{
			return ( ftab[ ( ( b + 1 ) << 8 ) ] - ftab[ ( ( b ) << 8 ) ] );
        }
		#endregion
		#endregion

		
		#region CTOR
		// Empty ( Pure static class )
		#endregion

		// fallbackSort
		#region Main
        internal static void fallbackSimpleSort( ref UInt32[] fmap,
            ref UInt32[] eclass,
            Int32 lo, Int32 hi )
        {
            // Sorts fmap[lo..hi] by eclass[fmap[i]] with insertion sort, using a gap-4 pass when
            // the range holds more than four entries and then a gap-1 pass; for lo=0, hi=5 the
            // gap-4 pass places fmap[1] against fmap[5] and fmap[0] against fmap[4].
            Int32 j, tmp;
	        UInt32	ec_tmp;

	        if (lo == hi) return;

	        // The gap-4 pass moves far-out-of-place entries cheaply, so the final gap-1 pass
	        // shifts less.
	        if (hi - lo > 3) {
		        for (int i = hi-4; i >= lo; i--) {
			        tmp = (int)fmap[i];
			        ec_tmp = eclass[ tmp ];
			        for (j = i+4; j <= hi && ec_tmp > eclass[ (int)fmap[j] ]; j += 4)
				        fmap[ j-4 ] = fmap[ j ];
			        fmap[ j-4 ] = (UInt32)tmp;
		        }
	        }

	        for (int i = hi-1; i >= lo; i--) {
		        tmp = (int)fmap[i];
		        ec_tmp = eclass[ tmp ];
		        for (j = i+1; j <= hi && ec_tmp > eclass[ (int)fmap[j] ]; j++)
			        fmap[ j-1 ] = fmap[ j ];
		        fmap[ j-1 ] = (UInt32)tmp;
	        }
        }

		/// <summary>
		/// Three-way quicksort of fmap[loSt..hiSt] keyed on eclass ranks, driven by an explicit
		/// stack rather than recursion.
		/// </summary>
		internal static void fallbackQSort3( ref UInt32[] fmap,
            ref UInt32[] eclass,
            int loSt, int hiSt )
		{
			int lo = 0, hi = 0;
			int[] stackLo = new int[ FALLBACK_QSORT_STACK_SIZE ];
			int[] stackHi = new int[ FALLBACK_QSORT_STACK_SIZE ];
			UInt32 r = 0;
			UInt32 yyMed;
			int sp = 0;

			fpush( loSt, hiSt, ref sp, ref stackLo, ref stackHi );

			while ( sp > 0 )
			{
				fpop( ref lo, ref hi, ref sp, ref stackLo, ref stackHi );

				if ( ( hi - lo ) < FALLBACK_QSORT_SMALL_THRESH )
				{
					fallbackSimpleSort( ref fmap, ref eclass, lo, hi );
					continue;
				}

				// Random partitioning.  Median of 3 sometimes fails to
				// avoid bad cases.  Median of 9 seems to help but 
				// looks rather expensive.  This too seems to work but
				// is cheaper.  Guidance for the magic constants 
				// 7621 and 32768 is taken from Sedgewick's algorithms
				// book, chapter 35.
				r = ( ( r * 7621 ) + 1 ) % 32768;
				// The pseudo-random r picks the pivot from lo, the midpoint or hi in turn, as the
				// comment above explains.
				UInt32 zz = r % 3;
				if ( zz == 0 )
				{
					yyMed = eclass[ (int)fmap[ lo ] ];
				}
				else if ( zz == 1 )
				{
					yyMed = eclass[ (int)fmap[ ( lo + hi ) >> 1 ] ];
				}
				else
				{
					yyMed = eclass[ (int)fmap[ hi ] ];
				}

				int unLo = lo, ltLo = unLo;
				int unHi = hi, ltHi = unHi;

				while ( true )
				{
					while ( true )
					{
						if ( unLo > unHi )
							break;
						// The unsigned difference is read as signed; this orders correctly while
						// both ranks stay below 2^31, and ranks here are bucket starts below
						// nblock.
						int n = (int)( eclass[ (int)fmap[ unLo ] ] - yyMed );
						if ( n == 0 )
						{
							// Entries equal to the pivot are parked at the left end (ltLo) so they
							// can be swapped into the middle afterwards.
							fswap( ref fmap[ unLo ], ref fmap[ ltLo ] );
							ltLo++; unLo++;
							continue;
						}
						if ( n > 0 )
							break;
						unLo++;
					}

					while ( true )
					{
						if ( unLo > unHi )
							break;
						int n = (int)( eclass[ (int)fmap[ unHi ] ] - yyMed );
						if ( n == 0 )
						{
							fswap( ref fmap[ unHi ], ref fmap[ ltHi ] );
							ltHi--; unHi--;
							continue;
						}
						if ( n < 0 )
							break;
						unHi--;
					}

					if ( unLo > unHi )
						break;

					fswap( ref fmap[ unLo ], ref fmap[ unHi ] );
					unLo++; unHi--;
				}

				// Both equal zones meeting means every entry equals the pivot; they already tie at
				// this depth, so nothing is pushed.
				if ( ltHi < ltLo )
					continue;

				// Moves the two equal runs from the ends into the middle; afterwards [lo, n2]
				// holds smaller keys and [m, hi] larger keys.
				int n2 = fmin( ltLo - lo, unLo - ltLo );
				fvswap( lo, unLo - n2, n2, ref fmap );
				int m = fmin( hi - ltHi, ltHi - unHi );
				fvswap( unLo, hi - m + 1, m, ref fmap );

				n2 = lo + unLo - ltLo - 1;
				m = hi - ( ltHi - unHi ) + 1;

				// Pushes the larger side first so the smaller one is popped next, which keeps the
				// stack shallow; the equal middle is not pushed because ties are split later
				// through the bucket bits.
				if ( ( n2 - lo ) > ( hi - m ) )
				{
					fpush( lo, n2, ref sp, ref stackLo, ref stackHi );
					fpush( m, hi, ref sp, ref stackLo, ref stackHi );
				}
				else
				{
					fpush( m, hi, ref sp, ref stackLo, ref stackHi );
					fpush( lo, n2, ref sp, ref stackLo, ref stackHi );
				}             
            }     
        }

        /// <summary>
        /// The eclass array starts out holding the block bytes through a DataStream view, serves as
        /// the rank array while sorting, and gets the bytes back at the end; fmap ends up as the
        /// sorted rotation starts.
        /// </summary>
        internal static void fallbackSort( ref UInt32[] fmap,
            ref UInt32[] eclass,
            ref UInt32[] bhtab,
            int nblock,
            int verb )
        {
            int[] ftab = new int[ 257 ];
            int[] ftabCopy = new int[ 256 ];
			DataStream block = new DataStream( ref eclass );	

            // Initial 1-char radix sort to generate
            // initial fmap and initial BH bits.            
            for ( int i = 0; i < ( 257 ); i++ )
            {
                ftab[ i ] = 0;
            }

            for ( int i = 0; i < nblock; i++ )
            {
                // Counts each byte value; ftabCopy keeps these counts to rebuild the bytes once
                // eclass has been overwritten with ranks.
                ftab[ block.ReadByte( i ) ] += 1;
            }

            for ( int i = 0; i < ( 256 ); i++ )
            {
                ftabCopy[ i ] = ftab[ i ];
            }

            for ( int i = 1; i < ( 257 ); i++ )
            {
                ftab[ i ] += ftab[ i - 1 ];
            }

            // Fills fmap from the counts' running totals by decrementing each total, so positions
            // are grouped by first byte and ftab[c] ends as the start of bucket c.
            for ( int i = 0; i < nblock; i++ )
            {
				Int32 j = block.ReadByte( i );
                Int32 zz = ( ftab[ j ] ) - 1;
                ftab[ j ] = zz;
                fmap[ zz ] = (UInt32)i;
            }

            // Clears enough words for nblock bits plus the 64 sentinel bits set below.
            Int32 M = 2 + ( nblock / 32 );
            for ( int i = 0; i < M; i++ )
            {
                bhtab[ i ] = 0;
            }

            // Marks the start of each first-byte bucket; empty byte values share a start with the
            // next bucket and set the same bit again.
            for ( int i = 0; i < 256; i++ )
            {
                SET_BH( ftab[ i ], ref bhtab );
            }

            // Sentinel bits past the end of the block.
            for ( int i = 0; i < 32; i++ )
            {
                // Alternating set and clear bits past nblock make the bucket scans below stop at
                // or before nblock + 64 whichever bit they seek.
                SET_BH( nblock + 2 * i, ref bhtab );
                CLEAR_BH( nblock + 2 * i + 1, ref bhtab );
            }

            // Inductively refine the buckets.  Kind-of an
            // "exponential radix sort" (!), inspired by the
            // Manber-Myers suffix array construction algorithm.
            // 1. Set h = 1
            // 2. Repeat until bucket sizes are less than or equal to 1:
            //     a. Sort each bucket by the ranking of the
            //        suffixes h chars ahead of each one.
            //     b. Subdivide each bucket so that suffixes with equal
            //        ranks of their h-speed-up appear in the same
            //        bucket.
            //     c. Let h = h * 2.

            // eclass is the ranking array at depth h.
            // fmap contains the suffixes sorted by their
            // h-speed-up values.

            // The BH bit array holds one bit per position, stored in
            // bhtab[i / 32] at bit (i % 32).  Each bucket is delimited
            // by a 1 bit at its start; the remaining bits are 0, until
            // the start of the next bucket.

            int ftabIndex = 1;
            Int32 numQSorted;
            do
            {
                Int32 k = 0;    // Avoid incorrect "used before set" compiler warning
                // Gives every position the bucket start of the suffix ftabIndex places after it,
                // wrapping past the end, so that sorting a bucket by eclass sorts by the next
                // ftabIndex bytes.
                for ( Int32 i = 0; i < nblock; i++ )
                {
                    if ( ISSET_BH( i, ref bhtab ) )
                    {
                        k = i;
                    }
                    Int32 zz = (int)fmap[ i ] - ftabIndex;
                    if ( zz < 0 )
                    {
                        zz += nblock;
                    }
                    eclass[ zz ] = (UInt32)k;
                }

                numQSorted = 0;

                Int32 zz1 = -1;
                Int32 zz2;
                // Each pass finds the next bucket of two or more entries: first it skips set bits,
                // which are singleton buckets, then it runs to the next set bit, which ends the
                // bucket.
                while ( true )
                {
                    zz2 = zz1 + 1;
                    while ( ISSET_BH( zz2, ref bhtab ) && UNALIGNED_BH( zz2 ) )
                        zz2++;
                    if ( ISSET_BH( zz2, ref bhtab ) )
                    {
                        while ( WORD_BH( zz2, ref bhtab ) == 0xffffFFFF )
                            zz2 += 32;
                        while ( ISSET_BH( zz2, ref bhtab ) )
                            zz2++;
                    }

                    Int32 lo = zz2 - 1;
                    // Reaching the sentinel area means no unsorted bucket remains in this round.
                    if ( lo >= nblock )
                        break; 
                    while ( !ISSET_BH( zz2, ref bhtab ) && UNALIGNED_BH( zz2 ) )
                        zz2++;
                    if ( !ISSET_BH( zz2, ref bhtab ) )
                    {
                        while ( WORD_BH( zz2, ref bhtab ) == 0x00000000 )
                            zz2 += 32;
                        while ( !ISSET_BH( zz2, ref bhtab ) )
                            zz2++;
                    }

                    zz1 = zz2 - 1;          
                    
                    if ( zz1 >= nblock )
                        break;
                    if ( zz1 > lo )
                    {
                        numQSorted += ( zz1 - lo + 1 );
                        fallbackQSort3( ref fmap, ref eclass, lo, zz1 );

                        // After sorting, a bit is set wherever the rank changes, splitting the
                        // bucket into groups that still tie.
                        Int32 yyLastLoSt = -1;
                        for ( Int32 i = lo; i <= zz1; i++ )
                        {
                            Int32 yyr3;
                            if ( yyLastLoSt != ( yyr3 = ( (int)eclass[ (int)fmap[ i ] ] ) ) )
                            {
                                SET_BH( i, ref bhtab );
                                yyLastLoSt = yyr3;
                            }
                        }
                    }
                }

                ftabIndex = ftabIndex * 2;
            } while ( ftabIndex <= nblock && numQSorted != 0 );

            // Reconstruct the original block in eclass8 .
            Int32 j2 = 0;
            // fmap is now sorted, so its i-th entry starts with the byte whose saved count covers
            // i; with counts a:2 and b:1, i=0 and 1 get a and i=2 gets b.
            for ( Int32 i = 0; i < nblock; i++ )
            {
                while ( ftabCopy[ j2 ] == 0 )
                    j2++;
                ftabCopy[ j2 ]--;
                block.WriteByte( (int)fmap[ i ], (Byte)j2 );
            }
        }
		#endregion
		// mainSort
		#region Main

		[MethodImpl( MethodImplOptions.AggressiveInlining )]
		internal static bool mainGtU( Int32 i1, Int32 i2, DataStream block, Int32 quadrantPos, Int32 nblock, ref Int32 budget )
		{
			// Returns whether the rotation at i1 sorts after the one at i2; 12 bytes are compared
			// unrolled, then blocks of 8 bytes with quadrant ranks breaking ties. With i1 up to
			// nblock+14 (a start below nblock plus d of at most 15), reads before the first wrap
			// reach at most nblock+33, inside the overshoot copy.
			Byte c1, c2;
			UInt16 s1, s2;

			c1 = block.ReadByte( i1 ); c2 = block.ReadByte( i2 );

			if ( c1 != c2 ) return ( c1 > c2 );
			i1++; i2++;
			c1 = block.ReadByte( i1 ); c2 = block.ReadByte( i2 );

			if ( c1 != c2 ) return ( c1 > c2 );
			i1++; i2++;
			c1 = block.ReadByte( i1 ); c2 = block.ReadByte( i2 );

			if ( c1 != c2 ) return ( c1 > c2 );
			i1++; i2++;
			c1 = block.ReadByte( i1 ); c2 = block.ReadByte( i2 );

			if ( c1 != c2 ) return ( c1 > c2 );
			i1++; i2++;
			c1 = block.ReadByte( i1 ); c2 = block.ReadByte( i2 );

			if ( c1 != c2 ) return ( c1 > c2 );
			i1++; i2++;
			c1 = block.ReadByte( i1 ); c2 = block.ReadByte( i2 );

			if ( c1 != c2 ) return ( c1 > c2 );
			i1++; i2++;
			c1 = block.ReadByte( i1 ); c2 = block.ReadByte( i2 );

			if ( c1 != c2 ) return ( c1 > c2 );
			i1++; i2++;
			c1 = block.ReadByte( i1 ); c2 = block.ReadByte( i2 );

			if ( c1 != c2 ) return ( c1 > c2 );
			i1++; i2++;
			c1 = block.ReadByte( i1 ); c2 = block.ReadByte( i2 );

			if ( c1 != c2 ) return ( c1 > c2 );
			i1++; i2++;
			c1 = block.ReadByte( i1 ); c2 = block.ReadByte( i2 );

			if ( c1 != c2 ) return ( c1 > c2 );
			i1++; i2++;
			c1 = block.ReadByte( i1 ); c2 = block.ReadByte( i2 );

			if ( c1 != c2 ) return ( c1 > c2 );
			i1++; i2++;
			c1 = block.ReadByte( i1 ); c2 = block.ReadByte( i2 );

			if ( c1 != c2 ) return ( c1 > c2 );
			i1++; i2++;

			// Roughly nblock/8 + 1 blocks of 8 cover the whole rotation; identical rotations end
			// with false.
			int k = nblock + 8;

			do
			{
				c1 = block.ReadByte( i1 ); c2 = block.ReadByte( i2 );

				if ( c1 != c2 ) return ( c1 > c2 );
				s1 = block.ReadUInt16( i1 + quadrantPos ); s2 = block.ReadUInt16( i2 + quadrantPos );

				if ( s1 != s2 ) return ( s1 > s2 );
				i1++; i2++;

				c1 = block.ReadByte( i1 ); c2 = block.ReadByte( i2 );

				if ( c1 != c2 ) return ( c1 > c2 );
				s1 = block.ReadUInt16( i1 + quadrantPos ); s2 = block.ReadUInt16( i2 + quadrantPos );

				if ( s1 != s2 ) return ( s1 > s2 );
				i1++; i2++;

				c1 = block.ReadByte( i1 ); c2 = block.ReadByte( i2 );

				if ( c1 != c2 ) return ( c1 > c2 );
				s1 = block.ReadUInt16( i1 + quadrantPos ); s2 = block.ReadUInt16( i2 + quadrantPos );

				if ( s1 != s2 ) return ( s1 > s2 );
				i1++; i2++;

				c1 = block.ReadByte( i1 ); c2 = block.ReadByte( i2 );

				if ( c1 != c2 ) return ( c1 > c2 );
				s1 = block.ReadUInt16( i1 + quadrantPos ); s2 = block.ReadUInt16( i2 + quadrantPos );

				if ( s1 != s2 ) return ( s1 > s2 );
				i1++; i2++;

				c1 = block.ReadByte( i1 ); c2 = block.ReadByte( i2 );

				if ( c1 != c2 ) return ( c1 > c2 );
				s1 = block.ReadUInt16( i1 + quadrantPos ); s2 = block.ReadUInt16( i2 + quadrantPos );

				if ( s1 != s2 ) return ( s1 > s2 );
				i1++; i2++;

				c1 = block.ReadByte( i1 ); c2 = block.ReadByte( i2 );

				if ( c1 != c2 ) return ( c1 > c2 );
				s1 = block.ReadUInt16( i1 + quadrantPos ); s2 = block.ReadUInt16( i2 + quadrantPos );

				if ( s1 != s2 ) return ( s1 > s2 );
				i1++; i2++;

				c1 = block.ReadByte( i1 ); c2 = block.ReadByte( i2 );

				if ( c1 != c2 ) return ( c1 > c2 );
				s1 = block.ReadUInt16( i1 + quadrantPos ); s2 = block.ReadUInt16( i2 + quadrantPos );

				if ( s1 != s2 ) return ( s1 > s2 );
				i1++; i2++;

				c1 = block.ReadByte( i1 ); c2 = block.ReadByte( i2 );

				if ( c1 != c2 ) return ( c1 > c2 );
				s1 = block.ReadUInt16( i1 + quadrantPos ); s2 = block.ReadUInt16( i2 + quadrantPos );

				if ( s1 != s2 ) return ( s1 > s2 );
				i1++; i2++;



				// Wraps back into the block; after the first wrap, indices stay well below nblock.
				if ( i1 >= nblock ) i1 -= nblock;
				if ( i2 >= nblock ) i2 -= nblock;


				k -= 8;
				// Each 8-byte block costs one budget unit; callers abandon sorting once the budget
				// drops below zero.
				budget--;
			} while ( k >= 0 );

			return false;
		}

		/// <summary>
		/// Shell sort of ptr[lo..hi] comparing whole rotations from depth d with mainGtU, taking
		/// increments from incs; for 15 entries it stops at 40, steps back and uses 13, 4, 1.
		/// </summary>
		[MethodImpl( MethodImplOptions.AggressiveInlining )]
		internal static void mainSimpleSort( ref UInt32[] ptr,
            DataStream block,
			Int32 quadrantPos,
			Int32 nblock,
			Int32 lo, Int32 hi, Int32 d, ref Int32 budget )
		{
			int bigN, hp;
			UInt32 v;

			bigN = hi - lo + 1;
			if ( bigN < 2 )
				return;

			hp = 0;
			while ( incs[ hp ] < bigN )
				hp++;
			hp--;

			for ( ; hp >= 0; hp-- )
			{
				int h = incs[ hp ];

				int i = lo + h;
				while ( true )
				{
					if ( i > hi )
						break;
					v = ptr[ i ];

					int j = i;
					// The (long) cast keeps ptr + d from overflowing before it narrows back to
					// int.
					while ( mainGtU( (int)( (long)ptr[ j - h ] + d ), (int)( (long)v + d ), block, quadrantPos, nblock, ref budget ) )
					{
						ptr[ j ] = ptr[ j - h ];
						j = j - h;
						// Stops once j is in the first gap of the range, so ptr[j - h] never reads
						// below lo.
						if ( j <= ( lo + h - 1 ) ) break;

					}
					ptr[ j ] = v;
					i++;

					// here we go again
					if ( i > hi )
						break;
					v = ptr[ i ];

					j = i;
					while ( mainGtU( (int)( (long)ptr[ j - h ] + d ), (int)( (long)v + d ), block, quadrantPos, nblock, ref budget ) )
					{
						ptr[ j ] = ptr[ j - h ];
						j = j - h;
						if ( j <= ( lo + h - 1 ) )
							break;
					}
					ptr[ j ] = v;
					i++;

					// and once again
					if ( i > hi )
						break;

					v = ptr[ i ];

					j = i;
					while ( mainGtU( (int)( (long)ptr[ j - h ] + d ), (int)( (long)v + d ), block, quadrantPos, nblock, ref budget ) )
					{
						ptr[ j ] = ptr[ j - h ];
						j = j - h;
						if ( j <= ( lo + h - 1 ) )
							break;
					}
					ptr[ j ] = v;
					i++;

					// Jump out if diff budget exceeded
					if ( budget < 0 )
						return;
				}
			}
		}
		/// <summary>
		/// Three-way radix quicksort on the byte at depth d, pushing (lo, hi, d) triples; small or
		/// deep ranges go to mainSimpleSort, and a negative budget stops all work.
		/// </summary>
		internal static void mainQSort3( ref UInt32[] ptr,
			ref DataStream block,
			ref Int32 quadrantPos,
			Int32 nblock,
            Int32 loSt, Int32 hiSt, Int32 dSt, ref Int32 budget )
		{
			int unLo, unHi, ltLo, ltHi, n, m, yp1, yp2;
			int lo = 0, hi = 0, d = 0;
			int[] stackLo = new Int32[ MAIN_QSORT_STACK_SIZE ], stackHi = new Int32[ MAIN_QSORT_STACK_SIZE ], stackD = new Int32[ MAIN_QSORT_STACK_SIZE ];
            int[] nextLo = new Int32[ 3 ], nextHi = new Int32[ 3 ], nextD = new Int32[ 3 ];
			Byte mediansChar3,
				 mediansChar2,
				 mediansChar1;
			int sp = 0;

			mpush( loSt, hiSt, dSt, ref stackLo, ref stackHi, ref stackD, ref sp );

			while ( sp > 0 )
			{                
				mpop( ref lo, ref hi, ref d, ref sp, stackLo, stackHi, stackD );				

				if ( ( ( hi - lo ) < MAIN_QSORT_SMALL_THRESH ) || ( d > MAIN_QSORT_DEPTH_THRESH ) )
				{
					mainSimpleSort( ref ptr, block, quadrantPos, nblock, lo, hi, d, ref budget );
					if ( budget < 0 ) 
						break;
					else
						continue;
				}
			
				// Motto: this is a 3-way quicksort of 
				// the suffixes starting at ptr[lo] to ptr [hi].
				mediansChar3 = block.ReadByte( (int)ptr[ lo ] + d );
				mediansChar2 = block.ReadByte( (int)ptr[ hi ] + d );
				mediansChar1 = block.ReadByte( (int)ptr[ lo + hi >> 1 ] + d );

				Byte medianChar = mmed3( mediansChar1, mediansChar2, mediansChar3 );
				
				// The 3-way partitioning phase.
				unLo = lo; ltLo = unLo;
				unHi = hi; ltHi = unHi;

				while ( true )
				{
					while ( true )
					{
						if ( unLo > unHi )
							break;
						n = block.ReadByte( (int)ptr[ unLo ] + d ) - medianChar;
						if ( n == 0 )
						{
							mswap( ref ptr[ unLo ], ref ptr[ ltLo ] );
							ltLo++; unLo++;
							continue;
						}
						if ( n > 0 )
							break;
						unLo++;
					}

					while ( true )
					{
						if ( unLo > unHi )
							break;
						n = block.ReadByte( (int)ptr[ unHi ] + d ) - medianChar;
						if ( n == 0 )
						{
							mswap( ref ptr[ unHi ], ref ptr[ ltHi ] );
							ltHi--; unHi--;
							continue;
						}
						if ( n < 0 )
							break;
						unHi--;
					}

					if ( unLo > unHi )
					{
						break;
					}

					mswap( ref ptr[ unLo ], ref ptr[ unHi ] );
					unLo++; unHi--;
				}

				// Every entry shares the pivot byte, so the whole range is retried one byte
				// deeper.
				if ( ltHi < ltLo )
				{
					mpush( lo, hi, d + 1, ref stackLo, ref stackHi, ref stackD, ref sp );
					continue;
				}

				n = mmin( ltLo - lo, unLo - ltLo );
				mvswap( lo, unLo - n, n, ref ptr );
				m = mmin( hi - ltHi, ltHi - unHi );
				mvswap( unLo, hi - m + 1, m, ref ptr );

				n = lo + unLo - ltLo - 1;
				m = hi - ( ltHi - unHi ) + 1;

                // Three subranges: smaller bytes [lo, n] and larger bytes [m, hi] at the same
                // depth, and the equal middle [n+1, m-1] at depth d + 1.
                nextLo[ 0 ] = lo; nextLo[ 1 ] = m; nextLo[ 2 ] = n + 1;
                nextHi[ 0 ] = n; nextHi[ 1 ] = hi; nextHi[ 2 ] = m - 1;
                nextD[ 0 ] = d; nextD[ 1 ] = d; nextD[ 2 ] = d + 1;

				// Three compare-swaps order the candidates by size, largest first, so the smallest
				// is pushed last and popped next.
				yp1 = mnextsize( 0, ref nextLo, ref nextHi );
                yp2 = mnextsize( 1, ref nextLo, ref nextHi );
				if ( yp1 < yp2 )
				{
                    mnextswap( 0, 1, ref nextLo, ref nextHi, ref nextD );
				}
				yp1 = mnextsize( 1, ref nextLo, ref nextHi );
                yp2 = mnextsize( 2, ref nextLo, ref nextHi );
				if ( yp1 < yp2 )
				{
                    mnextswap( 1, 2, ref nextLo, ref nextHi, ref nextD );
				}
                yp1 = mnextsize( 0, ref nextLo, ref nextHi );
                yp2 = mnextsize( 1, ref nextLo, ref nextHi );
				if ( yp1 < yp2 )
				{
                    mnextswap( 0, 1, ref nextLo, ref nextHi, ref nextD );
				}

				mpush( nextLo[ 0 ], nextHi[ 0 ], nextD[ 0 ], ref stackLo, ref stackHi, ref stackD, ref sp );
				mpush( nextLo[ 1 ], nextHi[ 1 ], nextD[ 1 ], ref stackLo, ref stackHi, ref stackD, ref sp );
				mpush( nextLo[ 2 ], nextHi[ 2 ], nextD[ 2 ], ref stackLo, ref stackHi, ref stackD, ref sp );
			}
		}

		/// <summary>
		/// Sorts the block through 65536 two-byte buckets in ftab (65537 entries, the last holding
		/// nblock), handling first bytes from the least to the most frequent, and fills the
		/// quadrant with ranks that mainGtU uses as tie-breakers.
		/// </summary>
		internal static void mainSort( ref UInt32[] ptr,
            ref DataStream block,
			ref Int32 quadrantPos,
			ref UInt32[] ftab,
			Int32 nblock,
			int verb,
            ref Int32 budget )
		{
			Int32[] bigDone = new Int32[ 256 ];
            bool[] bigDoneBool = new bool[ 256 ];
            int[] copyStart = new Int32[ 256 ];
			int[] copyEnd = new Int32[ 256 ];
			
			int i;

			for ( i = 0; i <= 65536; i++ )
			{
				ftab[ i ] = 0;
			}

			// c1 holds two bytes; walking backward, (c1 >> 8) | byte[i] << 8 yields byte[i] then
			// byte[i+1], and starting from byte[0] makes the pair at nblock-1 wrap to the front.
			Int32 c1 = block.ReadByte( 0 ) << 8;

			// Loop 1 - Caluclate initial ftab values
			for ( i = nblock - 1; i >= 3; i -= 4 )
			{
				// Clears every quadrant slot while counting, since mainGtU reads them before any
				// rank is written.
				block.WriteUInt16( i + quadrantPos, 0 );

				c1 = ( c1 >> 8 ) | ( block.ReadByte( i ) << 8 );
				ftab[ c1 ]++;

				block.WriteUInt16( ( i - 1 ) + quadrantPos, 0 );

				c1 = ( c1 >> 8 ) | ( block.ReadByte( i - 1 ) << 8 );
				ftab[ c1 ]++;

				block.WriteUInt16( ( i - 2 ) + quadrantPos, 0 );

				c1 = ( c1 >> 8 ) | ( block.ReadByte( i - 2 ) << 8 );
				ftab[ c1 ]++;

				block.WriteUInt16( ( i - 3 ) + quadrantPos, 0 );

				c1 = ( c1 >> 8 ) | ( block.ReadByte( i - 3 ) << 8 );
				ftab[ c1 ]++;
			}


			for ( ; i >= 0; i-- )
			{
				block.WriteUInt16( i + quadrantPos, 0 );
				c1 = ( c1 >> 8 ) | ( block.ReadByte( i ) << 8 );
				ftab[ c1 ]++;
			}

			// Loop 2, copy first BZ_N_OVERSHOOT bytes to end of block and quadrant
			for ( i = 0; i < BZ_N_OVERSHOOT; i++ )
			{
				// Mirrors leading bytes past the end and zeroes their quadrant slots for
				// comparisons that run off the block.
				block.WriteByte( nblock + i, block.ReadByte( i ) );
				block.WriteUInt16( nblock + i + quadrantPos, 0 );
			}

			// Loop 3 - Calculate cumulative values
			for ( i = 1; i <= 65536; i++ )
			{
				ftab[ i ] += ftab[ i - 1 ];
			}

			// Loop 4 - fill the ptr array
			c1 = (UInt16)( block.ReadByte( 0 ) << 8 );

			i = nblock - 1;
			for ( ; i >= 3; i -= 4 )
			{
				c1 = (UInt16)( ( c1 >> 8 ) | ( block.ReadByte( i ) << 8 ) );
				Int32 c = (int)ftab[ c1 ] - 1;
				ftab[ c1 ] = (UInt32)c;
				ptr[ c ] = (UInt32)i;

				c1 = (UInt16)( ( c1 >> 8 ) | ( block.ReadByte( i - 1 ) << 8 ) );
				c = (int)ftab[ c1 ] - 1;
				ftab[ c1 ] = (UInt32)c;
				ptr[ c ] = (UInt32)( i - 1 );

				c1 = (UInt16)( ( c1 >> 8 ) | ( block.ReadByte( i - 2 ) << 8 ) );
				c = (int)ftab[ c1 ] - 1;
				ftab[ c1 ] = (UInt32)c;
				ptr[ c ] = (UInt32)( i - 2 );

				c1 = (UInt16)( ( c1 >> 8 ) | ( block.ReadByte( i - 3 ) << 8 ) );
				c = (int)ftab[ c1 ] - 1;
				ftab[ c1 ] = (UInt32)c;
				ptr[ c ] = (UInt32)( i - 3 );
			}

			for ( ; i >= 0; i-- )
			{
				c1 = (UInt16)( ( c1 >> 8 ) | ( block.ReadByte( i ) << 8 ) );
				Int32 j = (int)ftab[ c1 ] - 1;
				ftab[ c1 ] = (UInt32)j;
				ptr[ j ] = (UInt32)i;
			}

            for ( int j = 0; j <= 255; j++ )
            {
                bigDoneBool[ j ] = false;
                bigDone[ j ] = j;
            }

            // hp initial order value -> loop reduces increments
            int hpInt = 1;
            do
            {
                hpInt = 3 * hpInt + 1;
            } while ( hpInt <= 256 );

            // Order the big buckets from smallest to largest
            do
            {
                hpInt = hpInt / 3;
                for ( i = hpInt; i <= 255; i++ )
                {
                    int vv = bigDone[ i ];
                    int j = i;

                    // Orders byte values by BIGFREQ, smallest first; the break at j <= hpInt - 1
                    // keeps j - hpInt in range.
                    while ( BIGFREQ( bigDone[ j - hpInt ], ftab ) > BIGFREQ( vv, ftab ) )
                    {
                        bigDone[ j ] = bigDone[ j - hpInt ];
                        j = j - hpInt;
                        if ( j <= ( hpInt - 1 ) )
                            break;
                    }

                    bigDone[ j ] = vv;
                }
            } while ( hpInt != 1 );

            Int32 numQSorted = 0;
            // Sort each one
			for (i = 0; i <= 255; i++)
			{
				int ss = bigDone[i];
				int j;
				for (j = 0; j <= 255; j++)
				{
					// Bucket (ss, ss) is skipped here; the copy steps below fill it from the
					// already-sorted neighbours.
					if (j != ss)
					{
						int sb = (ss << 8) + j;
						if ((ftab[sb] & SETMASK) == 0)
						{
							int lo = (int)(ftab[sb] & CLEARMASK);
							int hi = (int)((ftab[sb+1] & CLEARMASK) - 1);
							if (hi > lo)
							{                                
                                // Depth 2, because all entries of a two-byte bucket already share
                                // their first two bytes.
                                mainQSort3(ref ptr, ref block, ref quadrantPos, nblock, lo, hi, 2, ref budget);
                                numQSorted += (hi - lo + 1);
                                if (budget < 0) return;
							}
						}
						ftab[sb] |= SETMASK;
					}
				}                
				for (j = 0; j <= 255; j++)
				{
					// copyStart and copyEnd mark the free start and end of each bucket (j, ss),
					// ready to be filled from big bucket ss.
					copyStart[j]  = (int)(ftab[(j << 8) + ss] & CLEARMASK);
					copyEnd[j]    = (int)((ftab[(j << 8) + ss + 1] & CLEARMASK) - 1);
				}
				
				// Scanning the sorted entries of big bucket ss before (ss, ss), each predecessor
				// position starts with (d, ss) and arrives in sorted order, so it is appended to
				// bucket (d, ss); the bound rereads copyStart[ss], so entries added to (ss, ss)
				// are scanned too.
				for ( j = (int)( ftab[ ss << 8 ] & CLEARMASK );
					j < copyStart[ ss ];
					j++ )
				{
					Int32 tmp;
					// Predecessor of position 0 wraps to nblock - 1.
					if ( ptr[ j ] > 0 ) tmp = (int)ptr[ j ] - 1; else tmp = nblock - 1;
					Byte d = block.ReadByte( tmp );
					if ( !bigDoneBool[ d ] )
					{
						ptr[ copyStart[ d ] ] = (UInt32)tmp;
						copyStart[ d ]++;
                    }
				}

                // Same idea from the top of big bucket ss downward, filling buckets (d, ss) from
                // their ends.
                if ((long)(ftab[(ss + 1) << 8] & CLEARMASK) > 0)
				{
					j = ((int)ftab[(ss + 1) << 8] & CLEARMASK) - 1;
					for (; j > copyEnd[ss]; j--)
					{
						Int32 tmp;
						if (ptr[j] > 0) tmp = (int)ptr[j] - 1; else tmp = nblock - 1;
						Byte d = block.ReadByte(tmp);
                        if ( !bigDoneBool[ d ] )
						{
							ptr[copyEnd[d]] = (UInt32)tmp;
							copyEnd[d]--;
						}
					}
				}

				// Every bucket ending in byte ss is now sorted, so it is flagged and skipped when
				// its own big bucket comes up.
				for (j = 0; j <= 255; j++)
				{
					ftab[(j << 8) + ss] |= SETMASK;
				}
				bigDoneBool[ss] = true;

                // Writes each position's rank within big bucket ss into the quadrant, shifted
                // right until it fits 16 bits (at most 65534); the last big bucket is skipped
                // because no later comparison needs it.
                if ( i < 255 )
                {
                    int yyBb = (int)( ftab[ ss << 8 ] & CLEARMASK );
                    int yyHp = (int)( ftab[ ( ss + 1 ) << 8 ] & CLEARMASK ) - yyBb;
                    Int32 shifts = 0;

                    while ( yyHp >> shifts > 65534 )
                        shifts++;

                    for ( j = yyHp - 1; j >= 0; j-- )
                    {
                        int t = (int)ptr[ yyBb + j ];
                        UInt16 v = (UInt16)( j >> shifts );
                        block.WriteUInt16( t + quadrantPos, v );
                        // Positions mirrored in the overshoot area get the same rank at their
                        // copy.
                        if ( t < BZ_N_OVERSHOOT )
                            block.WriteUInt16( t + nblock + quadrantPos, v );
                    }
                }
			}
		}
		#endregion
		// BZ2_blockSort
		#region Main
		internal static void BZ2_blockSort( ref BZLib.EState s )
		{
			// ptr aliases s.arr1, so whichever sort runs, the sorted rotation starts end up in the
			// state.
			UInt32[] ptr = s.arr1;
			DataStream block = s.block;
			UInt32[] ftab = s.ftab;
			Int32 nblock = s.nblock;
			int verb = s.verbosity;
			Int32 wfact = s.workFactor;
			Int32 nblockPP;

			// Small blocks go straight to fallbackSort; s.ftab is passed as its bucket bit table.
			if ( nblock < 10000 )
			{
                fallbackSort(ref s.arr1, ref s.arr2, ref ftab, nblock, verb);
			}
			else
			{
				// Padded length: nblock plus the overshoot, rounded up to even; for nblock 10001
				// this is 10036, giving quadrantPos 5018.
				nblockPP = nblock + BZ_N_OVERSHOOT;
				if ( ( nblockPP & 1 ) != 0 )
					nblockPP++;  // Make divisable by 2
			
				Int32 quadrantPos = ( nblockPP ) >> 1;

				if (wfact < 1 ) 
					wfact = 1;
				if (wfact > 100)
					wfact = 100;

				// Budget is nblock times (workFactor - 1) / 3 in integer division, so workFactor
				// 30 allows 9 * nblock units and workFactor 1 to 3 allows none.
				int workPPLimit = nblock * ((wfact - 1) / 3);

				mainSort(ref ptr, ref block, ref quadrantPos, ref ftab, nblock, verb, ref workPPLimit); 

                // A negative budget means mainSort stopped early, so fallbackSort redoes the whole
                // block.
                if (workPPLimit < 0)
				{
					/* failed to sort -- use the backup algorithm */
					fallbackSort(ref s.arr1, ref s.arr2, ref ftab, nblock, verb );
				}
			}

			// origPtr is the sorted index of the rotation starting at position 0, or -1 if none is
			// found.
			s.origPtr = -1;
			for ( int i = 0; i < s.nblock; i++ )
			{
				if ( ptr[ i ] == 0 )
				{
					s.origPtr = i;
					break;
				}
			}            
		}
		#endregion

		#region Shared Static Readonly Variables
		/// <summary>
		/// Shell-sort increments, each three times the previous plus one; mainSimpleSort starts
		/// from the largest increment below the range size.
		/// </summary>
		internal static Int32[] incs = { 1, 4, 13, 40, 121, 364, 1093, 3280,
								9841, 29524, 88573, 265720,
								797161, 2391484 };
		#endregion
	}
}
