/*
 * Debug-only helpers and fixed limits of the bzip2 block format. Because the helpers are marked
 * Conditional("DEBUG"), calls to them, including evaluation of their arguments, are removed
 * entirely from builds where DEBUG is not defined. The constants size the Huffman and selector
 * tables used by the compressor and decompressor.
 */
using System;
using System.Diagnostics;
using System.Resources;

namespace Xceed.Compression.CompressionEngine.Managed
{
    using BZLibException = Xceed.Compression.CompressionEngine.CompressionEngineException;

    internal static class BZLibCommon
    {
        /// <summary>
        /// Breaks into an attached debugger when the condition is false; the trace text is not
        /// used.
        /// </summary>
        [Conditional("DEBUG")]
        static void Assert(bool bResult, string sTrace)
        {
            if (!bResult)
            {
                System.Diagnostics.Debugger.Break();
            }
        }

        static string BZ2_bzlibVersion()
        {
            return BZ_VERSION;
        }

        [Conditional("DEBUG")]
        private static void BZ2_bz__AssertH__fail(int errcode)
        {
        }

        [Conditional("DEBUG")]
        public static void AssertH(bool cond, int errcode)
        {
        }

        [Conditional("DEBUG")]
        public static void AssertD(bool cond, string msg)
        {
        }

        /// <summary>
        /// Forwards a composite format string and its arguments to Console.WriteLine, so
        /// "{0}"-style placeholders apply.
        /// </summary>
        [Conditional("DEBUG")]
        public static void VPrintf(string zf, params object[] arg)
        {
            Console.WriteLine(zf, arg);
        }

        /// <summary>
        /// The largest alphabet is 256 byte values plus two extra symbols, matching alphaSize =
        /// nInUse + 2 in the compressor.
        /// </summary>
        private const int BZ_MAX_ALPHA_SIZE = 258;
        private const int BZ_MAX_CODE_LEN = 23;
        private const int BZ_N_GROUPS = 6;
        private const int BZ_G_SIZE = 50;
        private const int BZ_N_ITERS = 4;
        /// <summary>
        /// One selector per 50-symbol group: 900000 / 50 = 18000 groups, plus two, gives 18002.
        /// </summary>
        private const int BZ_MAX_SELECTORS = (2 + (900000 / BZ_G_SIZE));
        private const string BZ_VERSION = "1.0.1, 23-June-2000";
    }
}
