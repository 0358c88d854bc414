/*
 * Encodes one block into the bzip2 bit stream. BZ2_compressBlock finalises the block CRC and folds
 * it into the combined CRC, then runs the block sort and writes the stream and block headers. It
 * then calls generateMTFValues and sendMTFValues in that order, because the second reads the mtfv
 * symbols and mtfFreq counts that the first fills. Every bit goes through bsW, which packs bits
 * most-significant-first into the 32-bit bsBuff and moves whole bytes into zbits at zbits_index +
 * numZ. bsFinishWrite pushes out what is left after the last block, and all state lives in the
 * EState passed by ref.
 */
using System;
using System.Runtime.CompilerServices;
namespace Xceed.Compression.CompressionEngine.Managed
{
    /// <summary>
    /// Summary description for Compress.
    /// </summary>
    internal class Compress
    {
        private const int BZ_LESSER_ICOST = 0;
        /// <summary>
        /// Starting code length for symbols outside a table's seed range in sendMTFValues, which
        /// makes the seeded table costly for them on the first pass.
        /// </summary>
        private const int BZ_GREATER_ICOST = 15;

        /// <summary>
        /// Empties the bit buffer; BZ2_compressBlock calls it before the first bit of block 1 is
        /// written.
        /// </summary>
        internal static void BZ2_bsInitWrite(ref BZLib.EState s)
        {
            s.bsLive = 0;
            s.bsBuff = 0;
        }

        /// <summary>
        /// Drains every pending bit, including a final partial byte, whose low bits come out as
        /// zeros because bsBuff is filled by left shifts.
        /// </summary>
        internal static void bsFinishWrite(ref BZLib.EState s)
        {
            while (s.bsLive > 0)
            {
                s.zbits.WriteByte(s.zbits_index + s.numZ, (byte)((s.bsBuff >> 24)));
                s.numZ++;
                s.bsBuff <<= 8;
                s.bsLive -= 8;
            }
        }

        /// <summary>
        /// Moves whole bytes off the top of bsBuff until fewer than 8 bits are pending, so up to 25
        /// more bits fit; bsW needs this for writes as wide as the 24-bit origPtr.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void bsNEEDW(int nz, ref BZLib.EState s)
        {
            while (s.bsLive >= 8)
            {
                s.zbits.WriteByte(s.zbits_index + s.numZ, (byte)((s.bsBuff >> 24)));
                s.numZ++;
                s.bsBuff <<= 8;
                s.bsLive -= 8;
            }
        }

        private static void BZ_FINALISE_CRC(ref uint crcVar)
        {
            crcVar = ~crcVar;
        }

        /// <summary>
        /// Places the low n bits of v just below the bsLive pending bits, e.g. bsLive 3, n 5 shifts
        /// v left by 24 into bits 28..24; v must be below 2^n or its extra bits corrupt the pending
        /// ones.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static void bsW(ref BZLib.EState s, int n, UInt32 v)
        {
            bsNEEDW(n, ref s);
            s.bsBuff |= (v << (32 - s.bsLive - n));
            s.bsLive += n;
        }

        /// <summary>
        /// Writes the four bytes most significant first.
        /// </summary>
        internal static void bsPutUInt32(ref BZLib.EState s, UInt32 u)
        {
            bsW(ref s, 8, (u >> 24) & 0xff);
            bsW(ref s, 8, (u >> 16) & 0xff);
            bsW(ref s, 8, (u >> 8) & 0xff);
            bsW(ref s, 8, u & 0xff);
        }

        internal static void bsPutUChar(ref BZLib.EState s, byte c)
        {
            bsW(ref s, 8, c);
        }

        /// <summary>
        /// Numbers the used byte values 0..nInUse-1 in ascending order, e.g. if only 97 and 99 are
        /// used, unseqToSeq[97] = 0, unseqToSeq[99] = 1, nInUse = 2.
        /// </summary>
        internal static void makeMaps_e(ref BZLib.EState s)
        {
            
            s.nInUse = 0;
            for (int i = 0; i < 256; i++)
                if (s.inUse[i])
                {
                    s.unseqToSeq[i] = (byte)s.nInUse;
                    s.nInUse++;
                }
        }

        /// <summary>
        /// Reads the block in sorted-rotation order, maps each byte through unseqToSeq and applies
        /// move-to-front. Runs of front hits (position 0) are emitted as RUNA/RUNB digits, position
        /// j as j + 1, and EOB ends the stream. Symbols are written as 16-bit values into mtfv and
        /// counted in mtfFreq, and nMTF gets the total.
        /// </summary>
        internal static void generateMTFValues(ref BZLib.EState s)
        {
            byte[] yy = new byte[256];
            int i=0, j=0, zPend=0, RUNB = 1, RUNA=0;
            uint[] ptr = s.arr1;
            DataStream block = s.block;
            DataStream mtfv = s.mtfv;
            
            makeMaps_e(ref s);
            // Symbols are RUNA 0, RUNB 1, positions 1..nInUse-1 as 2..nInUse, and EOB nInUse+1,
            // which is why sendMTFValues uses an alphabet of nInUse + 2.
            int EOB = s.nInUse + 1;

            for (i = 0; i <= EOB; i++) 
                s.mtfFreq[i] = 0;
            
            int wr = 0;
            zPend = 0;

            // yy is the move-to-front list, starting in identity order.
            for (i = 0; i < s.nInUse; i++) 
                yy[i] = (byte)i;

            for (i = 0; i < s.nblock; i++) 
            {
                int ii;
                byte ll_i;
                // ptr[i] is the start of the i-th sorted rotation and the byte before it is the
                // output byte; a start of 0 gives ii = -1, which wraps to nblock - 1.
                ii = (int)(ptr[i]) - 1; 
                
                if (ii < 0) 
                    ii += s.nblock;

                ll_i = s.unseqToSeq[block.ReadByte(ii)];
                
                if (yy[0] == ll_i) 
                { 
                    zPend++;
                } 
                else 
                {
                    // Writes the run length in bijective base 2, least significant digit first,
                    // with RUNA worth 1 and RUNB worth 2 at each place. Trace: 1 gives RUNA, 2
                    // gives RUNB, 3 gives RUNA RUNA (1 + 2), and 4 gives RUNB RUNA (2 + 2).
                    if (zPend > 0) 
                    {
                        zPend--;
                        while (true) 
                        {
                            if ((zPend & 1) != 0) 
                            {
                                mtfv.WriteUInt16(wr, (ushort)RUNB);
                                wr++;
                                s.mtfFreq[RUNB] += 1;
                            } 
                            else 
                            {
                                mtfv.WriteUInt16(wr, (ushort)RUNA);
                                wr++;
                                s.mtfFreq[RUNA] += 1;
                            }
                            if (zPend < 2) break;
                            zPend = (zPend - 2) / 2;
                        };
                        zPend = 0;
                    }

                    // Shifts each entry ahead of ll_i back one slot until ll_i is found, then puts
                    // it at the front; j2 ends at its old position (at least 1 here), and the loop
                    // ends because every mapped byte is in yy.
                    byte rtmp = yy[1];
                    yy[1] = yy[0];
                    byte j2 = 1;
                    byte ryy_j = ll_i;
                    
                    while (ryy_j != rtmp) 
                    {
                        j2++;
                        byte rtmp2 = rtmp;
                        rtmp = yy[j2];
                        yy[j2] = rtmp2;
                    };
                    
                    yy[0] = rtmp;
                    j = j2;

                    // Adds 1 to the position because 0 and 1 are taken by RUNA and RUNB, e.g.
                    // position 1 is emitted as 2.
                    mtfv.WriteUInt16(wr, (ushort)(j + 1)); wr++;
                    s.mtfFreq[j + 1]++;
                }
            }
            
            // A run still pending at the end of the block is flushed with the same encoding.
            if (zPend > 0) 
            {
                zPend--;
                while (true) 
                {
                    if ((zPend & 1) != 0) 
                    {
                        mtfv.WriteUInt16(wr, (ushort)RUNB); 
                        wr++; 
                        s.mtfFreq[RUNB] += 1;
                    } 
                    else 
                    {
                        mtfv.WriteUInt16(wr, (ushort)RUNA); 
                        wr++; 
                        s.mtfFreq[RUNA] += 1;
                    }
                    if (zPend < 2) break;
                    zPend = (zPend - 2) / 2;
                };
                zPend = 0;
            }
            
            mtfv.WriteUInt16(wr, (ushort)EOB); wr++; 
            s.mtfFreq[EOB]++;

            s.nMTF = wr;
            
        } 

        /// <summary>
        /// Builds 2 to 6 Huffman tables and refines them over BZ_N_ITERS passes. In each pass every
        /// 50-symbol group picks its cheapest table, and each table is then rebuilt from the
        /// symbols it won. It then writes the used-byte bitmap, the table count, the selectors
        /// (move-to-front coded, in unary), the delta-coded code lengths, and finally the coded
        /// symbols.
        /// </summary>
        internal static void sendMTFValues(ref BZLib.EState s)
        { 
            int v, t, i, j, gs, ge, totc, bt, bc, iter;
            int nSelectors = 0, alphaSize, minLen, maxLen, selCtr;
            int nGroups;

            ushort[] cost = new ushort[BZLibCommon.BZ_N_GROUPS];
            int[] fave = new int[BZLibCommon.BZ_N_GROUPS];
            DataStream mtfv = s.mtfv;
            short verb = s.verbosity;
            alphaSize = s.nInUse + 2;
            for (t = 0; t < BZLibCommon.BZ_N_GROUPS; t++)
                for (v = 0; v < alphaSize; v++)
                    s.len[t][v] = BZ_GREATER_ICOST;
            
            // Shorter blocks get fewer tables, e.g. nMTF 500 gives 3.
            if (s.nMTF < 200) nGroups = 2; else if (s.nMTF < 600) nGroups = 3; else if (s.nMTF < 1200) nGroups = 4;
            else if (s.nMTF < 2400) nGroups = 5; else nGroups = 6;

            // Seeds the tables from the highest index down. Each takes the next run of symbols
            // whose frequency reaches about remF / nPart, an equal share of what is left, and gets
            // length 0 inside that run and 15 outside.
            int nPart = nGroups;
            int remF = s.nMTF;
            gs = 0;
            while (nPart > 0) 
            {
                int tFreq = remF / nPart;
                ge = gs - 1;
                int aFreq = 0;
                while (aFreq < tFreq && ge < alphaSize-1)
                {
                    ge++;
                    aFreq += s.mtfFreq[ge];
                }
                // For alternate middle parts (nGroups - nPart odd), the run gives back its last
                // symbol, so that band ends just under its share rather than just over; ge > gs
                // keeps at least one symbol.
                if (ge > gs && nPart != nGroups && nPart != 1 && (((nGroups-nPart) % 2) == 1))
                {
                    aFreq -= s.mtfFreq[ge];
                    ge--;
                }
                
                short verb2 = s.verbosity;
                for (v = 0; v < alphaSize; v++)
                {
                    if (v >= gs && v <= ge)
                    {
                        s.len[nPart-1][v] = 0;
                    }
                    else
                    {
                        s.len[nPart-1][v] = BZ_GREATER_ICOST;
                    }
                }
                
                nPart--;
                gs = ge+1;
                remF -= aFreq;
            }

            uint check;
            int cost01, cost23, cost45;
            ushort mtfv_i, icv;

            for (iter = 0; iter < BZLibCommon.BZ_N_ITERS; iter++) 
            {
                for (t = 0; t < nGroups; t++) fave[t] = 0;
                for (t = 0; t < nGroups; t++)
                    for (v = 0; v < alphaSize; v++)
                        s.rfreq[t][v] = 0;
                
                #region Set up an auxiliary length table (case 6 only)
                // Packs two tables' lengths into one uint, odd table in the high half, so a sum
                // over 50 symbols yields two costs at once. This stays exact only while 50 lengths
                // sum below 65536, e.g. 50 × 15 = 750.
                if (nGroups == 6) {
                    for (v = 0; v < alphaSize; v++) {
                        s.len_pack[v][0] = (uint)(s.len[1][v] << 16) | s.len[0][v];
                        s.len_pack[v][1] = (uint)(s.len[3][v] << 16) | s.len[2][v];
                        s.len_pack[v][2] = (uint)(s.len[5][v] << 16) | s.len[4][v];
                    }
                }
                #endregion

                nSelectors = 0; totc = 0; gs = 0;
                while (true) 
                {
                    if (gs >= s.nMTF) 
                        break;

                    ge = gs + BZLibCommon.BZ_G_SIZE - 1; 
                    if (ge >= s.nMTF) 
                        ge = s.nMTF-1;

                    for (t = 0; t < nGroups; t++) 
                        cost[t] = 0;

                    #region Calculate the cost of this group as coded by each of the coding tables.
                    // The packed fast path applies only to full 50-symbol groups with 6 tables; a
                    // short last group or fewer tables take the general loop.
                    if (nGroups == 6 && 50 == ge-gs+1) 
                    {
                        check = 0;
                        cost01 = (int)check; cost23 = (int)check; cost45 = (int)check;

                        for (i = 0; i < 50; i++) 
                        {
                            mtfv_i = mtfv.ReadUInt16(gs+i);
                            cost01 += (int)s.len_pack[mtfv_i][0];
                            cost23 += (int)s.len_pack[mtfv_i][1];
                            cost45 += (int)s.len_pack[mtfv_i][2];
                        }
                        
                        cost[0] = (ushort)(cost01 & 0xffff); cost[1] = (ushort)(cost01 >> 16);
                        cost[2] = (ushort)(cost23 & 0xffff); cost[3] = (ushort)(cost23 >> 16);
                        cost[4] = (ushort)(cost45 & 0xffff); cost[5] = (ushort)(cost45 >> 16);
                    } 
                    else {    
                        for (i = gs; i <= ge; i++) { 
                            icv = mtfv.ReadUInt16(i); 
                            for (t = 0; t < nGroups; t++) cost[t] += s.len[t][icv];
                        }
                    }
                    #endregion
                    
                    #region Find the coding table which is best for this group, and record its identity in the selector table.
                    
                    // Picks the lowest cost, with ties going to the lower table index because the
                    // test is strict; since costs are ushort, bt is always set.
                    bc = 999999999; bt = -1;
                    for (t = 0; t < nGroups; t++)
                    {
                        if (cost[t] < bc) 
                        { 
                            bc = cost[t]; 
                            bt = t; 
                        }
                    }
                    
                    totc += bc;
                    fave[bt]++;
                    s.selector[nSelectors] = (byte)bt;
                    nSelectors++;
                    #endregion

                    #region Increment the symbol frequencies for the selected table.
                    // Symbol counts go only to the winning table, so the rebuild below tunes each
                    // table toward the groups that chose it.
                    if (nGroups == 6 && 50 == ge-gs+1) {
                        for (int xx=0; xx < 50; xx++) {
                            s.rfreq[bt][mtfv.ReadUInt16(gs+xx)]++; 
                        }
                    } else {    
                        for (i = gs; i <= ge; i++)
                            s.rfreq[bt][mtfv.ReadUInt16(i)]++;
                    }
                    #endregion

                    gs = ge+1;
                } 
                
                if (s.verbosity >= 3) 
                {
                    for (t = 0; t < nGroups; t++)
                    {
                    }
                }
                
                #region Recompute the tables based on the accumulated frequencies.
                // Replaces each table's len row with lengths built from its rfreq row, for the
                // next pass and the final output.
                for (t = 0; t < nGroups; t++)
                {
                    s.huffmanTable.BZ2_hbMakeCodeLengths(ref s.len, ref s.rfreq, alphaSize, 20, t);
                }
                #endregion
            } 

            // Move-to-front codes the selectors so that repeated choices become 0. Trace from
            // order 0..5 with selectors 2, 2, 0: the first 2 gives 2 (order becomes 2,0,1,...),
            // the second gives 0, and the 0 gives 1.
            byte[] pos = new byte[BZLibCommon.BZ_N_GROUPS];
            
            for (v = 0; v < nGroups; v++)
            {
                pos[v] = (byte)v;
            }
            
            for (i = 0; i < nSelectors; i++) 
            {
                byte ll_i, 
                    tmp, 
                    tmp2;

                ll_i = s.selector[i]; 
                j = 0; 
                tmp = pos[j];
                
                while (ll_i != tmp) 
                {
                    j++; 
                    tmp2 = tmp; 
                    tmp = pos[j]; 
                    pos[j] = tmp2;
                };
                pos[0] = tmp; 
                s.selectorMtf[i] = (byte)j;
            }
            
            // Each table's smallest and largest code length bound the canonical code assignment in
            // BZ2_hbAssignCodes.
            for (t = 0; t < nGroups; t++) 
            {
                minLen = 32; maxLen = 0;
                for (i = 0; i < alphaSize; i++) 
                {
                    if (s.len[t][i] > maxLen) maxLen = s.len[t][i];
                    if (s.len[t][i] < minLen) minLen = s.len[t][i];
                }
                Huffman.BZ2_hbAssignCodes(ref s.code, ref s.len, minLen, maxLen, alphaSize, t);
            }
            
            // Two-level bitmap: 16 bits flag which 16-byte ranges hold any used byte, then 16 bits
            // follow for each flagged range. E.g. using only bytes 97..122 flags ranges 6 and 7,
            // for 16 + 32 = 48 bits.
            bool[] inUse16 = new bool[16];
            
            for (i = 0; i < 16; i++)
            {
                inUse16[i] = false;
                for (j = 0; j < 16; j++)
                {
                    if (s.inUse[i * 16 + j])
                    {
                        inUse16[i] = true;
                    }
                }
            }
            int nBytes = s.numZ;
            
            for (i = 0; i < 16; i++)
            {
                if (inUse16[i])
                {
                    bsW(ref s, 1, 1);
                }
                else
                {
                    bsW(ref s, 1, 0);
                }
            }
                
            for (i = 0; i < 16; i++)
            {
                if (inUse16[i])
                {
                    for (j = 0; j < 16; j++)
                    {
                        if (s.inUse[i * 16 + j])
                        {
                            bsW(ref s, 1, 1);
                        }
                        else
                        {
                            bsW(ref s, 1, 0);
                        }
                    }
                }
            }
            
            short verb3 = s.verbosity;
            nBytes = s.numZ;
            // 3 bits hold nGroups (2..6); 15 bits hold the selector count, one per 50 symbols, at
            // most 18002 and below 32768.
            bsW(ref s, 3, (uint)nGroups);
            bsW(ref s, 15, (uint)nSelectors);

            for (i = 0; i < nSelectors; i++) 
            {
                // Unary code: selectorMtf[i] one bits, then a zero.
                for (j = 0; j < s.selectorMtf[i]; j++)
                {
                    bsW(ref s, 1, 1);
                }
                bsW(ref s, 1, 0);
            }
            
            short verb4 = s.verbosity;
            nBytes = s.numZ;
            
            // Each table is sent as a 5-bit first length, then for every symbol "10" per step up,
            // "11" per step down and "0" to close, e.g. from 5 to a length of 7: 10 10 0.
            for (t = 0; t < nGroups; t++) 
            {
                int curr = s.len[t][0];
                bsW(ref s, 5, (uint)curr);
                for (i = 0; i < alphaSize; i++) 
                {
                    while (curr < s.len[t][i]) { bsW(ref s, 2, 2); curr++; /* 10 */ };
                    while (curr > s.len[t][i]) { bsW(ref s, 2, 3); curr--; /* 11 */ };
                    bsW(ref s, 1, 0);
                }
            }
                
            short verb5 = s.verbosity;
            nBytes = s.numZ;
            gs = 0;
            selCtr = 0;
            
            // Codes each 50-symbol group with its selected table; selCtr advances once per group,
            // in the same grouping order as the selection passes.
            while (true) 
            {
                if (gs >= s.nMTF) 
                    break;
                
                ge = gs + BZLibCommon.BZ_G_SIZE - 1; 
                if (ge >= s.nMTF) 
                    ge = s.nMTF-1;

                #region Write the Huffman codes for this symbol group.
                if (nGroups == 6 && 50 == ge-gs+1) 
                {
                    int selector_selCtr = s.selector[selCtr];

                    for (i = 0; i < 50; i++) 
                    {
                        mtfv_i = mtfv.ReadUInt16(gs+i);
                        bsW(ref s, s.len[selector_selCtr][(int)mtfv_i], (uint)s.code[selector_selCtr][(int)mtfv_i]);
                    }
                } 
                else  
                {    
                    for (i = gs; i <= ge; i++) 
                    { 
                        bsW(ref s, s.len[s.selector[selCtr]][(int)mtfv.ReadUInt16(i)], (uint)s.code[(int)s.selector[selCtr]][(int)mtfv.ReadUInt16(i)]); 
                    }
                }
                #endregion

                gs = ge+1; 
                selCtr++;
            }
            short verb6 = s.verbosity;
        }


        /// <summary>
        /// An empty block (nblock 0) writes no block header; with is_last_block it still gets the
        /// stream header on block 1 and the trailer.
        /// </summary>
        internal static void BZ2_compressBlock(ref BZLib.EState s, bool is_last_block)
        {
            if (s.nblock > 0) 
            {
                BZ_FINALISE_CRC(ref s.blockCRC);
                // Rotates the combined CRC left by one, then XORs in the block CRC, e.g.
                // 0x80000001 rotates to 0x00000003.
                s.combinedCRC = (s.combinedCRC << 1) | (s.combinedCRC >> 31);
                s.combinedCRC ^= s.blockCRC;
                // From the second block on numZ restarts at 0, so this block's output starts again
                // at zbits_index.
                if (s.blockNo > 1) 
                {
                    s.numZ = 0;
                }
                
                short verb = s.verbosity;
                BlockSort.BZ2_blockSort(ref s);
            }

            // Output bytes are placed in zbits starting at position nblock.
            s.zbits_index = s.nblock;

            #region if (s.blockNo == 1) {
            if (s.blockNo == 1) 
            {
                BZ2_bsInitWrite(ref s);
                // A nonzero bSmallSig leaves out the 'BZh' signature and, below, all but the first
                // marker byte and the CRCs.
                if (s.bSmallSig == 0) 
                {
                    bsPutUChar(ref s, (byte)'B');
                    bsPutUChar(ref s, (byte)'Z');
                    bsPutUChar(ref s, (byte)'h');
                }
                // The block size is written as an ASCII digit, e.g. 9 gives '9'.
                bsPutUChar(ref s, (byte)('0' + s.blockSize100k));
            }
            #endregion

            if (s.nblock > 0) 
            {
                // Block header: marker bytes, then the block CRC when the full signature is used.
                bsPutUChar(ref s, (byte)0x31); 
                if (s.bSmallSig == 0) 
                {
                    bsPutUChar(ref s, (byte)0x41);
                    bsPutUChar(ref s, (byte)0x59); 
                    bsPutUChar(ref s, (byte)0x26); 
                    bsPutUChar(ref s, (byte)0x53); 
                    bsPutUChar(ref s, (byte)0x59);
                    bsPutUInt32(ref s, s.blockCRC);
                }
                // One zero bit, then origPtr from the block sort in 24 bits; 900000 fits in 24
                // bits.
                bsW(ref s, 1, 0);
                bsW(ref s, 24, (uint)s.origPtr);
                generateMTFValues(ref s);
                sendMTFValues(ref s);
            }

            #region if (is_last_block) {
            // Trailer: marker bytes and the combined CRC, then a flush of the remaining bits,
            // padding the last byte.
            if (is_last_block) 
            {

                bsPutUChar(ref s, (byte)0x17); 
                if (s.bSmallSig == 0) 
                {
                    bsPutUChar(ref s, (byte)0x72); 
                    bsPutUChar(ref s, (byte)0x45);
                    bsPutUChar(ref s, (byte)0x38); 
                    bsPutUChar(ref s, (byte)0x50); 
                    bsPutUChar(ref s, (byte)0x90);
                    bsPutUInt32(ref s, s.combinedCRC);
                    short verb = s.verbosity;
                }
                bsFinishWrite(ref s);
            }
            #endregion
        }
    }
}
