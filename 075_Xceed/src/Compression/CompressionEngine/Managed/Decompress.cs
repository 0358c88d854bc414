/*
 * Decodes bzip2 data in steps that can stop whenever input runs out and be resumed later. GET_BITS
 * pulls input bytes into the s.bsBuff/s.bsLive accumulator and records the caller's resume state
 * in s.state before each attempt. GET_MTF_VAL decodes one Huffman symbol using the table selected
 * for the current 50-symbol group. Its in-progress values live in a Variables object, so a later
 * call with forceLabel set to the recorded state can continue at the same read. makeMaps_d
 * rebuilds the dense-index-to-byte mapping from the used-byte flags.
 */
using System.Resources;
using System.Runtime.CompilerServices;

namespace Xceed.Compression.CompressionEngine.Managed
{
    using BZLibException = Xceed.Compression.CompressionEngine.CompressionEngineException;

    /// <summary>
    /// Holds the decoder's working values between resumable calls: the current group, its selected
    /// table's limit/base/perm arrays, and the partly read code (zn bits read so far, value zvec).
    /// </summary>
    internal class Variables
    {
        public int groupPos;
        public int groupNo;
        public BZLib.BZReturnValue retVal;
        public int nSelectors;
        public int gSel;
        public int gMinlen;
        public int[] gLimit;
        public int[] gBase;
        public int[] gPerm;
        public int zt;
        public int zn;
        public int zvec;
        public int zj;
    }

    internal class Decompress
    {
        #region Queue Methods

        /// <summary>
        /// Reverses the compressor's mapping by listing used byte values in increasing order. For
        /// example, with only bytes 97 and 99 used, seqToUnseq[0] = 97, seqToUnseq[1] = 99 and
        /// nInUse = 2.
        /// </summary>
        internal static void makeMaps_d(ref BZLib.DState s)
        {
            s.nInUse = 0;
            for (int i = 0; i < 256; i++)
            {
                if (s.inUse[i])
                {
                    s.seqToUnseq[s.nInUse] = (byte)i;
                    s.nInUse++;
                }
            }
        }

        /// <summary>
        /// Reads a number of bits from the input stream.
        /// </summary>
        /// <param name="vars">Decoding variables</param>
        /// <param name="state">State to record</param>
        /// <param name="vVV">Receives the bits read</param>
        /// <param name="nNN">Number of bits to read</param>
        /// <param name="s">Decompression state</param>
        /// <returns>false when more input is needed</returns>
        private static bool GET_BITS(Variables vars, BZLib.BZDecompressionState state, ref int vVV, int nNN, ref BZLib.DState s)
        {
            // The state is recorded before any attempt, so a caller that gets false knows where to
            // resume.
            s.state = state;

            while (true)
            {
                if (s.bsLive >= nNN)
                {
                    // Takes the top nNN of the live bits. For example, with bsLive = 10 and nNN =
                    // 3, the buffer is shifted right by 7 and masked with 7.
                    vVV = (int)(((long)((ulong)(s.bsBuff >> (s.bsLive - nNN))) & ((1 << nNN) - 1)));
                    s.bsLive -= nNN; // consume n bits
                    break;
                }

                // Running out of input is not an error: retVal is set to BZ_OK and false tells the
                // caller to wait for more input; bits already buffered stay in bsBuff.
                if (s.strm.avail_in == 0)
                {
                    vars.retVal = BZLib.BZReturnValue.BZ_OK;
                    return false;
                }
                // Each refill appends one byte below the live bits and advances the input position
                // and counters together.
                s.bsBuff = (s.bsBuff << 8) | s.strm.next_in[(int)s.strm.next_in_index];
                s.bsLive += 8;
                s.strm.next_in_index++;
                s.strm.avail_in--;
                s.strm.total_in++;
            }

            return true;
        }

        private static bool GET_UCHAR(Variables vars, BZLib.BZDecompressionState state, ref byte uuu, ref BZLib.DState s)
        {
            int iii = 0;
            bool result = GET_BITS(vars, state, ref iii, 8, ref s);
            uuu = (byte)iii;
            return result;
        }

        private static bool GET_BIT(Variables vars, BZLib.BZDecompressionState state, ref byte uuu, ref BZLib.DState s)
        {
            int iii = 0;
            bool result = GET_BITS(vars, state, ref iii, 1, ref s);
            uuu = (byte)iii;
            return result;
        }

        /// <summary>
        /// Decodes one symbol from the canonical Huffman table of the current group. It starts with
        /// gMinlen bits and appends one bit at a time until the code value is within limit[zn]. The
        /// symbol is then perm[zvec - base[zn]]. label1 and label2 name the two reads that may
        /// suspend; passing one of them as forceLabel resumes at that read.
        /// </summary>
        private static bool GET_MTF_VAL(Variables vars,
                                        ref BZLib.BZDecompressionState forceLabel,
                                        BZLib.BZDecompressionState label1,
                                        BZLib.BZDecompressionState label2,
                                        ref int lval,
                                        ref BZLib.DState s)
        {
            if (forceLabel == BZLib.BZDecompressionState.None)
            {
                // When the current group's 50 symbols are used up, the next selector picks the
                // table. More groups than selectors is a data error.
                if (vars.groupPos == 0)
                {
                    vars.groupNo++;
                    if (vars.groupNo >= vars.nSelectors)
                    {
                        vars.retVal = BZLib.BZReturnValue.BZ_DATA_ERROR;
                        return false;
                    }
                    vars.groupPos = Constants.BZ_G_SIZE;
                    vars.gSel = s.selector[vars.groupNo];
                    vars.gMinlen = s.minLens[vars.gSel];
                    vars.gLimit = s.limit[vars.gSel];
                    vars.gPerm = s.perm[vars.gSel];
                    vars.gBase = s.m_base[vars.gSel];
                }
                vars.groupPos--;
                vars.zn = vars.gMinlen;
            }

            // A fresh call, or a resume at label1, reads the initial gMinlen bits; forceLabel is
            // cleared first so later steps run normally.
            if (forceLabel == BZLib.BZDecompressionState.None || forceLabel == label1)
            {
                forceLabel = BZLib.BZDecompressionState.None;
                if (!GET_BITS(vars, label1, ref vars.zvec, vars.zn, ref s))
                {
                    return false;
                }
            }

            while (true)
            {
                if (forceLabel == BZLib.BZDecompressionState.None)
                {
                    // Codes never exceed 20 bits, matching the compressor's length limit, so a
                    // longer code is rejected.
                    if (vars.zn > 20)
                    {
                        vars.retVal = BZLib.BZReturnValue.BZ_DATA_ERROR;
                        return false;
                    }

                    if (vars.zvec <= vars.gLimit[vars.zn])
                    {
                        break;
                    }
                    vars.zn++;
                }

                // After a resume at label2, the limit check is skipped on this pass and the
                // pending extra bit is read first.
                if (forceLabel == BZLib.BZDecompressionState.None || forceLabel == label2)
                {
                    forceLabel = BZLib.BZDecompressionState.None;
                    if (!GET_BITS(vars, label2, ref vars.zj, 1, ref s))
                    {
                        return false;
                    }
                    vars.zvec = (vars.zvec << 1) | vars.zj;
                }
                else
                {
                    return false;
                }
            }

            // The offset into perm must lie within the largest alphabet of 258 symbols, or the
            // data is rejected.
            if (vars.zvec - vars.gBase[vars.zn] < 0
                || (vars.zvec - vars.gBase[vars.zn] >= Constants.BZ_MAX_ALPHA_SIZE))
            {
                vars.retVal = BZLib.BZReturnValue.BZ_DATA_ERROR;
                return false;
            }
            lval = vars.gPerm[vars.zvec - vars.gBase[vars.zn]];

            return true;
        }
        #endregion Queue Methods
    }
}
