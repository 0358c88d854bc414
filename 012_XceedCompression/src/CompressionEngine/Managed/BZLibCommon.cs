/*
 * Shared constants for the block-sorting compressor (alphabet size, code length cap, table count,
 * group size, refinement passes) plus debug helpers. Calls to the methods marked
 * Conditional("DEBUG") are dropped unless DEBUG is defined. Assert breaks into the debugger on a
 * false condition.
 */
using System;
using System.Diagnostics;

namespace Xceed.Compression.CompressionEngine.Managed
{
	/// <summary>
	/// Summary description for BZLibCommon.
	/// </summary>
	internal static class BZLibCommon
	{
		private const string BZ_VERSION = "1.0.1, 23-June-2000";
		private const int BZ_MAX_ALPHA_SIZE = 258;
		private const int BZ_MAX_CODE_LEN = 23;
		internal const int BZ_N_GROUPS = 6;
		internal const int BZ_G_SIZE = 50;
		internal const int BZ_N_ITERS = 4;
		/// <summary>
		/// One selector per 50-symbol group for the largest block: 2 + 900000 / 50 = 18002.
		/// </summary>
		private const int BZ_MAX_SELECTORS = (2 + (900000 / BZ_G_SIZE));

		[Conditional("DEBUG")]
		private static void Assert(bool bResult, string sTrace)
		{
			if (!bResult)
			{
				Debugger.Break();
			}
		}

		private static string BZ2_bzlibVersion()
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

		[Conditional("DEBUG")]
		public static void VPrintf(string zf, params object[] arg)
		{
			Console.WriteLine(zf, arg);
		}
    }
}
