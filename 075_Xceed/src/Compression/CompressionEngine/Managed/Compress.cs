/*
 * Encodes one block of input into the bzip2 bit format inside a shared EState that is passed by
 * reference. BZ2_compressBlock finalises the block CRC, sorts the block, writes the stream header
 * on the first block and a block header. It then calls generateMTFValues, which turns the sorted
 * block into move-to-front symbols with run-length-coded zeros in s.mtfv. sendMTFValues then
 * builds between two and six Huffman tables and writes the mapping bitmap, the selectors, the code
 * lengths and the coded symbols. Every write goes through the 32-bit accumulator
 * s.bsBuff/s.bsLive, whose bytes are appended at s.zbits_index + s.numZ. Only the last block calls
 * bsFinishWrite to flush the final partial byte.
 */
using System;
using System.Resources;
using System.Runtime.CompilerServices;

namespace Xceed.Compression.CompressionEngine.Managed
{
    using BZLibException = Xceed.Compression.CompressionEngine.CompressionEngineException;

    internal class Compress
    {
        #region Constants

        private const int BZ_LESSER_ICOST = 0;

        /// <summary>
        /// Initial length given to every symbol outside a table's starting range, which makes that
        /// table expensive for those symbols until the first rebuild.
        /// </summary>
        private const int BZ_GREATER_ICOST = 15;



        /*-------------------------------------------------------------*/
        /*--- Compression machinery (not incl block sorting)        ---*/
        /*-------------------------------------------------------------*/

        /* Initialise bit stream writing. */
        internal static void BZ2_bsInitWrite(ref BZLib.EState s)
        {
            // Empties the accumulator; it is called only when the stream header is written, so
            // bits carried over from a previous block are kept.
            s.bsLive = 0;
            s.bsBuff = 0;
        }

        /// <summary>
        /// Drains every live bit, including a partial last byte. Because bsBuff is shifted left,
        /// the unused low bits are zero. For example, with bsLive = 3 one byte is written holding
        /// the 3 bits at its top, and bsLive drops to -5, which ends the loop.
        /// </summary>
        internal static void bsFinishWrite(ref BZLib.EState s)
        {
            while (s.bsLive > 0)
            {
                s.zbits.WriteByte(s.zbits_index + s.numZ, (byte)(s.bsBuff >> 24));
                s.numZ++;
                s.bsBuff <<= 8;
                s.bsLive -= 8;
            }
        }

        /// <summary>
        /// Moves whole bytes from the top of the accumulator into zbits until fewer than 8 bits
        /// remain, leaving room for the next write of up to 25 bits; the nz argument is not used.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void bsNEEDW(int nz, ref BZLib.EState s)
        {
            while (s.bsLive >= 8)
            {
                s.zbits.WriteByte(s.zbits_index + s.numZ, (byte)(s.bsBuff >> 24));
                s.numZ++;
                s.bsBuff <<= 8;
                s.bsLive -= 8;
            }
        }

        /// <summary>
        /// Complements the running CRC to produce the final value for the block.
        /// </summary>
        private static void BZ_FINALISE_CRC(ref uint crcVar)
        {
            crcVar = ~crcVar;
        }



        /*--- misc methods ---*/

        /*---------------------------------------------------*/
        /*--- The new, unrolled version of bsW.           ---*/
        /*---------------------------------------------------*/
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static void bsW(ref BZLib.EState s, int n, UInt32 v)
        {
            // Live bits are kept left-aligned in bsBuff, so v is shifted to sit just below them.
            // For example, with bsLive = 3 and n = 5, v is shifted by 32 - 3 - 5 = 24, landing in
            // bits 28..24, and bsLive becomes 8.
            bsNEEDW(n, ref s);
            s.bsBuff |= (uint)(v << 32 - s.bsLive - n);
            s.bsLive = s.bsLive + n;
        }

        /// <summary>
        /// Writes the value most significant byte first, one 8-bit write per byte.
        /// </summary>
        internal static void bsPutUInt32(ref BZLib.EState s, uint u)
        {
            bsW(ref s, 8, (u >> 24) & 0xff);
            bsW(ref s, 8, (u >> 16) & 0xff);
            bsW(ref s, 8, (u >> 8) & 0xff);
            bsW(ref s, 8, (u) & 0xff);
        }

        internal static void bsPutUChar(ref BZLib.EState s, byte c)
        {
            bsW(ref s, 8, c);
        }

        /// <summary>
        /// Assigns each byte value that occurs in the block a dense index in increasing byte order.
        /// For example, if only bytes 65 and 200 occur, unseqToSeq[65] = 0, unseqToSeq[200] = 1 and
        /// nInUse = 2.
        /// </summary>
        internal static void makeMaps_e(ref BZLib.EState s)
        {
            s.nInUse = 0;

            for (int i = 0; i < 256; i++)
            {
                if (s.inUse[i])
                {
                    s.unseqToSeq[i] = (byte)s.nInUse;
                    s.nInUse++;
                }
            }
        }

        /// <summary>
        /// Produces the symbol sequence that sendMTFValues encodes. The last column of the sorted
        /// block is passed through a move-to-front list, runs of front hits become RUNA/RUNB
        /// digits, and an EOB symbol is appended at the end; nMTF receives the count.
        /// </summary>
        internal static void generateMTFValues(ref BZLib.EState s)
        {
            byte[] yy = new byte[256];
            uint[] quadrant = s.arr1; //s.ptr
            DataStream block = s.block;
            DataStream mtfv = s.mtfv;

            // EOB is the highest symbol, nInUse + 1, so with nInUse used bytes the alphabet holds
            // nInUse + 2 symbols.
            makeMaps_e(ref s);
            int EOB = s.nInUse + 1;

            // Clears the frequencies of every symbol up to and including EOB, which are the only
            // ones counted below.
            for (int i = 0; i <= EOB; i++)
            {
                s.mtfFreq[i] = 0;
            }

            int wr = 0;
            int zPend = 0;
            for (int i = 0; i < s.nInUse; i++)
            {
                yy[i] = (byte)i;
            }

            // Walks the sorted rotations in order. For each one, the byte just before the
            // rotation's start is the next output character.
            for (int i = 0; i < s.nblock; i++)
            {
                // A rotation starting at 0 wraps to the block's last byte: -1 + nblock.
                int tmp = (int)quadrant[i] - 1; //s.ptr
                if (tmp < 0)
                {
                    tmp += s.nblock;
                }
                // The character is converted to its dense index, so the MTF list only holds used
                // symbols.
                byte ll_i = s.unseqToSeq[block.ReadByte(tmp)]; // s.block

                // A hit at the front of the list is not emitted yet; it only lengthens the pending
                // zero run.
                if (yy[0] == ll_i)
                {
                    zPend++;
                }
                else
                {
                    // Flushes the pending run as digits in bijective base 2, low digit first, with
                    // RUNA weighted 1 and RUNB weighted 2 at each place. For a run of 3: zPend 2
                    // gives RUNA, then (2 - 2) / 2 = 0 gives RUNA, so 1 + 2 = 3. For a run of 4:
                    // zPend 3 gives RUNB, then 0 gives RUNA, so 2 + 2 = 4.
                    if (zPend > 0)
                    {
                        zPend--;
                        while (true)
                        {
                            if ((zPend & 1) != 0)
                            {
                                mtfv.WriteUInt16(wr, (ushort)BZLib.BZMTF.BZ_RUNB);
                                wr++;
                                s.mtfFreq[(int)BZLib.BZMTF.BZ_RUNB]++;
                            }
                            else
                            {
                                mtfv.WriteUInt16(wr, (ushort)BZLib.BZMTF.BZ_RUNA);
                                wr++;
                                s.mtfFreq[(int)BZLib.BZMTF.BZ_RUNA]++;
                            }

                            if (zPend < 2)
                            {
                                break;
                            }

                            zPend = (zPend - 2) / 2;
                        };

                        zPend = 0;
                    }

                    // The symbol is not at the front, so the search starts at position 1 while the
                    // old front moves down. Each step shifts one entry back until ll_i is found;
                    // the loop ends because every used symbol is in the list.
                    byte rtmp = yy[1];
                    yy[1] = yy[0];
                    byte j = 1;
                    byte rll_i = ll_i;

                    while (rll_i != rtmp)
                    {
                        j++;
                        byte rtmp2 = rtmp;
                        rtmp = yy[j];
                        yy[j] = rtmp2;
                    }

                    yy[0] = rtmp;
                    tmp = j;
                    // The position j is at least 1 here, so the written symbol j + 1 is at least
                    // 2.
                    mtfv.WriteUInt16(wr, (ushort)(tmp + 1));
                    wr++;
                    s.mtfFreq[tmp + 1]++;
                }
            }

            // A run still pending at the end of the block is flushed the same way before EOB is
            // written.
            if (zPend > 0)
            {
                zPend--;
                while (true)
                {
                    if ((zPend & 1) != 0)
                    {
                        mtfv.WriteUInt16(wr, (ushort)BZLib.BZMTF.BZ_RUNB);
                        wr++;
                        s.mtfFreq[(int)BZLib.BZMTF.BZ_RUNB]++;
                    }
                    else
                    {
                        mtfv.WriteUInt16(wr, (ushort)BZLib.BZMTF.BZ_RUNA);
                        wr++;
                        s.mtfFreq[(int)BZLib.BZMTF.BZ_RUNA]++;
                    }

                    if (zPend < 2)
                    {
                        break;
                    }

                    zPend = (zPend - 2) / 2;
                };

                zPend = 0;
            }

            mtfv.WriteUInt16(wr, (ushort)EOB);
            wr++;
            s.mtfFreq[EOB]++;

            // nMTF counts every written symbol, including EOB, and bounds all later reads of mtfv.
            s.nMTF = wr;
        }

        /// <summary>
        /// Chooses the Huffman tables and writes everything after the block header. It seeds
        /// nGroups tables by splitting the alphabet by frequency, then runs four refinement passes.
        /// Each pass assigns every 50-symbol group to its cheapest table and rebuilds the lengths
        /// from what each table was assigned. Finally it writes the used-byte bitmap, the MTF-coded
        /// selectors, the delta-coded lengths and the symbol codes.
        /// </summary>
        internal static void sendMTFValues(ref BZLib.EState s)
        {
            int gs;
            int ge;
            int totc;
            int bt;
            int bc;
            int iter;
            int nSelectors = 0;
            int alphaSize;
            int minLen;
            int maxLen;
            bool[] inUse16 = new bool[16];

            ushort[] cost = new ushort[6];
            int[] fave = new int[6];

            DataStream mtfv = s.mtfv;

            // The alphabet size covers the dense byte indices plus the two extra symbols; the
            // largest value, nInUse + 1, is EOB.
            alphaSize = s.nInUse + 2;
            for (int t = 0; t < 6; t++)
            {
                for (int v = 0; v < alphaSize; v++)
                {
                    // All six tables are filled, even when fewer are used later.
                    s.len[t][v] = BZ_GREATER_ICOST;
                }
            }

            // More symbols justify more tables. For example, nMTF = 500 gives 3 tables and nMTF =
            // 5000 gives 6.
            int nGroups;
            /*--- Decide how many coding tables to use ---*/
            if (s.nMTF < 200)
            {
                nGroups = 2;
            }
            else if (s.nMTF < 600)
            {
                nGroups = 3;
            }
            else if (s.nMTF < 1200)
            {
                nGroups = 4;
            }
            else if (s.nMTF < 2400)
            {
                nGroups = 5;
            }
            else
            {
                nGroups = 6;
            }

            /*--- Generate an initial set of coding tables ---*/
            maxLen = nGroups;
            // Splits the alphabet into nGroups contiguous symbol ranges of roughly equal total
            // frequency, working down from the last table. Each range takes about an equal share
            // (totc / maxLen) of the symbols still unassigned. For example, nMTF = 100 with 2
            // tables gives a first target of 50, and symbols are added until their frequencies
            // reach at least 50.
            totc = s.nMTF;
            minLen = 0;
            while (maxLen > 0)
            {
                int nPart = totc / maxLen;
                ge = minLen - 1;
                bc = 0;
                while (bc < nPart && ge < alphaSize - 1)
                {
                    ge++;
                    bc += s.mtfFreq[ge];
                }

                // On alternate middle partitions the last symbol that pushed the total past the
                // target is given back, so the overshoot does not always fall the same way.
                if (ge > minLen && maxLen != nGroups && maxLen != 1 && ((nGroups - maxLen) % 2 == 1))
                {
                    bc -= s.mtfFreq[ge];
                    ge--;
                }

                // The table gets length 0 (free) inside its range and the high cost outside it, so
                // each table initially favours its own symbols.
                for (int v = 0; v < alphaSize; v++)
                {
                    if ((v >= minLen) && (v <= ge))
                    {
                        s.len[maxLen - 1][v] = 0;
                    }
                    else
                    {
                        s.len[maxLen - 1][v] = BZ_GREATER_ICOST;
                    }
                }

                maxLen--;
                minLen = ge + 1;
                totc -= bc;
            }

            /*--- Iterate up to BZ_N_ITERS(4) times to improve the tables. ---*/
            for (iter = 0; iter < 4; iter++)
            {
                // fave counts how often each table wins; it is reset each pass and not read
                // afterwards in this method.
                for (int t = 0; t < nGroups; t++)
                {
                    fave[t] = 0;
                }

                for (int t = 0; t < nGroups; t++)
                {
                    for (int v = 0; v < alphaSize; v++)
                    {
                        s.rfreq[t][v] = 0;
                    }
                }

                // With six tables, two 16-bit lengths are packed into each uint so that one
                // addition sums the costs for two tables. The halves cannot carry into each other:
                // 50 symbols at most 20 bits each total 1000, well under 65536.
                if (nGroups == 6)
                {
                    for (int v = 0; v < alphaSize; v++)
                    {
                        s.len_pack[v][0] = ((uint)s.len[1][v] << 16) | (s.len[0][v]); // there shouldn't be negative lengths in s.len[x][v]
                        s.len_pack[v][1] = ((uint)s.len[3][v] << 16) | (s.len[2][v]);
                        s.len_pack[v][2] = ((uint)s.len[5][v] << 16) | (s.len[4][v]);
                    }
                }

                nSelectors = 0;
                totc = 0;
                gs = 0;
                while (true)
                {
                    /*--- Set group start & end marks. --*/
                    if (gs >= s.nMTF)
                    {
                        break;
                    }

                    // Groups are 50 symbols long; the last group is cut short at nMTF - 1.
                    ge = gs + Constants.BZ_G_SIZE - 1;
                    if (ge >= s.nMTF)
                    {
                        ge = s.nMTF - 1;
                    }

                    /*-- 
                        Calculate the cost of this group as coded
                        by each of the coding tables.
                    --*/
                    for (int t = 0; t < nGroups; t++)
                    {
                        cost[t] = 0;
                    }

                    // The packed fast path is used only for a full 50-symbol group with six
                    // tables; other cases sum the lengths table by table.
                    if ((nGroups == 6) && (50 == ((ge - gs) + 1)))
                    {
                        uint cost01;
                        uint cost23;
                        uint cost45;
                        cost23 = cost01 = cost45 = 0;

                        {
                            for (int i = 0; i < Constants.BZ_G_SIZE; i++)
                            {
                                ushort icv = mtfv.ReadUInt16(gs + i);
                                cost01 += s.len_pack[icv][0];
                                cost23 += s.len_pack[icv][1];
                                cost45 += s.len_pack[icv][2];
                            }
                        }

                        cost[0] = (ushort)(cost01 & 0xffff);
                        cost[1] = (ushort)(cost01 >> 16);
                        cost[2] = (ushort)(cost23 & 0xffff);
                        cost[3] = (ushort)(cost23 >> 16);
                        cost[4] = (ushort)(cost45 & 0xffff);
                        cost[5] = (ushort)(cost45 >> 16);
                    }
                    else
                    {
                        for (int i = gs; i <= ge; i++)
                        {
                            ushort icv = mtfv.ReadUInt16(i);
                            for (int t = 0; t < nGroups; t++)
                            {
                                cost[t] += (ushort)s.len[t][icv];
                            }
                        }
                    }

                    /*-- 
                        Find the coding table which is best for this group, 
                        and record its identity in the selector table.
                    --*/
                    int bc2 = 999999999;
                    // On a tie the lower-numbered table wins, because the comparison is strict.
                    bt = -1;
                    for (int t = 0; t < nGroups; t++)
                    {
                        if (cost[t] < bc2)
                        {
                            bc2 = cost[t];
                            bt = t;
                        }
                    }

                    // The selector records which table codes this group. Its position in
                    // s.selector matches the group's order, which the final output loop relies on.
                    totc += bc2;
                    fave[bt]++;
                    s.selector[nSelectors] = (byte)bt;
                    nSelectors++;

                    /*-- 
                        Increment the symbol frequencies for the selected table.
                    --*/
                    if ((nGroups == 6) && (50 == ((ge - gs) + 1)))
                    {
                        // Only the winning table's frequencies grow, so the next rebuild shapes
                        // each table toward the groups it already wins.
                        for (int i = 0; i < Constants.BZ_G_SIZE; i++)
                        {
                            s.rfreq[bt][mtfv.ReadUInt16(gs + i)]++;
                        }
                    }
                    else
                    {
                        for (int i = gs; i <= ge; i++)
                        {
                            s.rfreq[bt][mtfv.ReadUInt16(i)]++;
                        }
                    }

                    gs = ge + 1;
                }

                /*-- 
                    Recompute the tables based on the accumulated frequencies.
                --*/
                for (int t = 0; t < nGroups; t++)
                {
                    // Rebuilds each table's code lengths from its accumulated frequencies with a
                    // length limit of 20; this limit is what keeps the packed 16-bit costs from
                    // overflowing.
                    s.huffmanTable.BZ2_hbMakeCodeLengths(ref s.len, ref s.rfreq, alphaSize, 20, t);
                }
            }

            // Selectors are move-to-front coded against a list of table numbers, so repeated use
            // of the same table costs one bit each time.
            byte[] pos = new byte[Constants.BZ_N_GROUPS];
            for (int i = 0; i < nGroups; i++)
            {
                pos[i] = (byte)i;
            }

            for (int i = 0; i < nSelectors; i++)
            {
                byte ll_i = s.selector[i];
                int j = 0;
                byte tmp = pos[j];

                // Finds the selector's position j and shifts the earlier entries back by one. For
                // example, with pos = [0,1,2] and selector 2, j = 2 and pos becomes [2,0,1].
                while (ll_i != tmp)
                {
                    j++;
                    byte tmp2 = tmp;
                    tmp = pos[j];
                    pos[j] = tmp2;
                }

                pos[0] = tmp;
                // j is later written in unary as j one-bits followed by a zero bit.
                s.selectorMtf[i] = (byte)j;
            }

            /*--- Assign actual codes for the tables. --*/
            for (int t = 0; t < nGroups; t++)
            {
                // The minimum and maximum length of each table bound the code assignment in
                // BZ2_hbAssignCodes.
                minLen = 32;
                maxLen = 0;
                for (int v = 0; v < alphaSize; v++)
                {
                    if (s.len[t][v] > maxLen)
                    {
                        maxLen = s.len[t][v];
                    }

                    if (s.len[t][v] < minLen)
                    {
                        minLen = s.len[t][v];
                    }
                }

                Huffman.BZ2_hbAssignCodes(ref s.code, ref s.len, minLen, maxLen, alphaSize, t);
            }

            /*--- Transmit the mapping table. ---*/
            for (int i = 0; i < 16; i++)
            {
                // Each of the 16 flags says whether any byte in one 16-value range occurs. For
                // example, if only 0x41 and 0x42 occur, only range 4 is flagged.
                inUse16[i] = false;
                for (int j = 0; j < 16; j++)
                {
                    if (s.inUse[i * 16 + j])
                    {
                        inUse16[i] = true;
                    }
                }
            }

            // The 16 range flags are written first.
            for (int i = 0; i < 16; i++)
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

            // Then, for each flagged range only, 16 bits mark which of its bytes occur, so the
            // reader can rebuild inUse and nInUse.
            for (int i = 0; i < 16; i++)
            {
                if (inUse16[i])
                {
                    for (int j = 0; j < 16; j++)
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

            // The table count of 2 to 6 fits in 3 bits. The selector count fits in 15 bits because
            // at most 18002 groups occur, which is below 32768.
            bsW(ref s, 3, (uint)nGroups);
            bsW(ref s, 15, (uint)nSelectors);
            for (int i = 0; i < nSelectors; i++)
            {
                for (int j = 0; j < s.selectorMtf[i]; j++)
                {
                    bsW(ref s, 1, 1);
                }
                bsW(ref s, 1, 0);
            }

            /*--- Now the coding tables. ---*/

            for (int t = 0; t < nGroups; t++)
            {
                // Each table's lengths are delta coded. A 5-bit start value is followed, for every
                // symbol, by "10" for +1, "11" for -1 and "0" to accept the length. For example,
                // going from 5 to 7 writes 10 10 0.
                int curr = s.len[t][0];
                bsW(ref s, 5, (uint)curr);
                for (int i = 0; i < alphaSize; i++)
                {
                    while (curr < s.len[t][i])
                    {
                        bsW(ref s, 2, 2);
                        curr++; /* 10 */
                    }

                    while (curr > s.len[t][i])
                    {
                        bsW(ref s, 2, 3);
                        curr--; /* 11 */
                    }

                    bsW(ref s, 1, 0);  /* 0 */
                }

            }

            /*--- And finally, the block data proper ---*/
            int selCtr = 0;
            // selCtr steps through the selectors in the same group order used when they were
            // chosen.
            gs = 0;

            while (true)
            {
                if (gs >= s.nMTF)
                {
                    break;
                }

                ge = gs + Constants.BZ_G_SIZE - 1;
                if (ge >= s.nMTF)
                {
                    ge = s.nMTF - 1;
                }

                // Each symbol is written with the length and code of the table its group selected.
                if ((nGroups == 6) && (50 == ((ge - gs) + 1)))
                {
                    int ind0 = 0;
                    int ind1 = 0;
                    for (int i = 0; i < Constants.BZ_G_SIZE; i++)
                    {
                        ushort mtfv_i = mtfv.ReadUInt16(gs + i);
                        bsW(ref s,
                            s.len[s.selector[selCtr]][mtfv_i + ind0],
                            (uint)s.code[s.selector[selCtr]][mtfv_i + ind1]);
                    }
                }
                else
                {
                    for (int i = gs; i <= ge; i++)
                    {
                        bsW(ref s,
                            s.len[s.selector[selCtr]][mtfv.ReadUInt16(i)],
                            (uint)s.code[s.selector[selCtr]][mtfv.ReadUInt16(i)]);
                    }
                }

                gs = ge + 1;
                selCtr++;
            }
        }

        /*---------------------------------------------------*/
        /*--- the main compress function.                 ---*/
        /*---  Compress a block of dataToCompress.          ---*/
        /*---------------------------------------------------*/

        internal static void BZ2_compressBlock(ref BZLib.EState s, bool is_last_block)
        {
            // An empty block skips the CRC update and the sort, and later writes no block header.
            if (s.nblock > 0)
            {
                BZ_FINALISE_CRC(ref s.blockCRC);
                // The stream CRC is rotated left by one bit and then XORed with the block CRC. For
                // example, a stream CRC of 0x80000001 rotates to 0x00000003 before the XOR.
                s.combinedCRC = ((s.combinedCRC << 1) | (s.combinedCRC >> 31));
                s.combinedCRC ^= s.blockCRC;
                // numZ is reset only from the second block on.
                if (s.blockNo > 1)
                {
                    s.numZ = 0;
                }

                /*-- sort the block and establish posn of original string --*/
                BlockSort.BZ2_blockSort(ref s);
            }

            // Compressed bytes are placed starting at byte offset nblock in zbits.
            s.zbits_index = s.nblock;

            /*-- 
                If this is the first block, create the stream header.
            --*/
            if (s.blockNo == 1)
            {
                // The accumulator is cleared only for the first block; later blocks continue from
                // the bits left by the previous block.
                BZ2_bsInitWrite(ref s);
                if (s.bSmallSig == 0)
                {
                    bsPutUChar(ref s, 0x42);  /* 'B' */
                    bsPutUChar(ref s, 0x5a);  /* 'Z' */
                    bsPutUChar(ref s, 0x68);  /* 'h' */
                }
                // Adding the block size to 0x30 produces its ASCII digit; for example, 9 gives
                // '9'.
                bsPutUChar(ref s, (byte)(0x30 + s.blockSize100k));
            }

            if (s.nblock > 0)
            {
                // The block header bytes and the 32-bit block CRC are written whole; when
                // bSmallSig is nonzero only the first byte is written.
                bsPutUChar(ref s, 0x31);
                if (s.bSmallSig == 0)
                {
                    bsPutUChar(ref s, 0x41);
                    bsPutUChar(ref s, 0x59);
                    bsPutUChar(ref s, 0x26);
                    bsPutUChar(ref s, 0x53);
                    bsPutUChar(ref s, 0x59);
                    bsPutUInt32(ref s, s.blockCRC);
                }

                /*-- Now a single bit indicating randomisation. --*/
                bsW(ref s, 1, 0);
                // The randomisation bit is always 0. It is followed by the 24-bit position of the
                // original string in the sorted order, which BZ2_blockSort set.
                bsW(ref s, 24, (uint)s.origPtr);

                /*-- Now the code tables. --*/
                generateMTFValues(ref s);

                /*-- And finally, the block data itself. --*/
                sendMTFValues(ref s);
            }

            /*-- 
                If this is the last block, create the stream trailer.
            --*/
            if (is_last_block)
            {
                // The trailer bytes and the combined CRC of all blocks come next; when bSmallSig
                // is nonzero only the first trailer byte is written.
                bsPutUChar(ref s, 0x17);
                if (s.bSmallSig == 0)
                {
                    bsPutUChar(ref s, 0x72);
                    bsPutUChar(ref s, 0x45);
                    bsPutUChar(ref s, 0x38);
                    bsPutUChar(ref s, 0x50);
                    bsPutUChar(ref s, 0x90);
                    bsPutUInt32(ref s, s.combinedCRC);
                }
                // Only the last block flushes the accumulator, padding the final byte with zero
                // bits.
                bsFinishWrite(ref s);
            }
        }
        #endregion Queue Methods
    }
}
