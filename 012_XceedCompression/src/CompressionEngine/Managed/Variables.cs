/*
 * Holds fields only, with no behaviour: a return value, counters, three int arrays (null until
 * assigned) and several int scratch values.
 */
namespace Xceed.Compression.CompressionEngine.Managed
{
	/// <summary>
	/// Summary description for Variables.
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
}
